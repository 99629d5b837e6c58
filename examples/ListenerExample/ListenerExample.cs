/*
 * Example: the host's part for 016's HTTP listener, log-level proxy and reachability check (Mono).
 * Starts the listener on the given local address with one route, Server/IsService, which answers
 * true for the given service name; checks it with ServiceConnectivity, stops the listener by
 * disposing its handle and checks again. Loggers come through LoggerFactoryProxy, which caps the
 * levels of non-Evvovik categories (the route's Warning shows as Information).
 * Start: ListenerExample.exe <address, e.g. http://127.0.0.1:5080> [service name, default Example]
 */
using System;
using System.Net.Http;
using System.Threading;
using Evvovik.Logging;
using Evvovik.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using EvvovikHttpListener = Evvovik.Net.Http.HttpListener;

static class ListenerExample
{
    static void Main(string[] args)
    {
        var address = new Uri(args[0]);
        var serviceName = args.Length > 1 ? args[1] : "Example";
        using (var loggers = new LoggerFactoryProxy(LoggerFactory.Create(builder => builder.AddConsole().SetMinimumLevel(LogLevel.Trace)),
                                                    new LoggerFactoryProxyOptions { NonEvvovikMaxLogLevel = LogLevel.Information }))
        {
            var routeLog = loggers.CreateLogger("ListenerExample.Route");
            var connectivity = new ServiceConnectivity(loggers.CreateLogger(typeof(ServiceConnectivity).FullName),
                new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>());
            Func<bool> isReachable = () => connectivity.IsReachable(address, serviceName, "example-fingerprint", CancellationToken.None).GetAwaiter().GetResult();

            var listener = new EvvovikHttpListener(address.ToString(), app => app.Map("/Server/IsService", route => route.Run(context =>
            {
                routeLog.LogWarning("Asked for {ServiceName}", context.Request.Query["serviceName"]);
                return context.Response.WriteAsync(context.Request.Query["serviceName"] == serviceName ? "true" : "false");
            })));
            var handle = listener.Start();
            var reachable = false;
            for (int i = 0; i < 50 && !reachable; i++)
            {
                reachable = isReachable();
                if (!reachable)
                    Thread.Sleep(100);
            }
            Console.WriteLine("{0} on {1} reachable: {2}", serviceName, address, reachable);

            handle.Dispose();
            Thread.Sleep(500);
            Console.WriteLine("{0} on {1} reachable after the handle is disposed: {2}", serviceName, address, isReachable());
        }
    }
}
