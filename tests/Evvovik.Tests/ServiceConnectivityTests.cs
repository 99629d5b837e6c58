using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Claims;
using System.Threading;
using Evvovik;
using Evvovik.Logging;
using Evvovik.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NUnit.Framework;
using EvvovikHttpListener = Evvovik.Net.Http.HttpListener;

namespace Evvovik.Tests
{
    [TestFixture]
    public class ServiceConnectivityTests
    {
        private static IHttpClientFactory ClientFactory()
        {
            return new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private static bool IsReachable(Uri apiBase, string serviceName)
        {
            var connectivity = new ServiceConnectivity(NullLogger.Instance, ClientFactory());
            return connectivity.IsReachable(apiBase, serviceName, "ab:cd", CancellationToken.None).GetAwaiter().GetResult();
        }

        [Test]
        public void ListenerAnswersTheReachabilityCheck()
        {
            var port = FreePort();
            string query = null;
            using (new EvvovikHttpListener("http://127.0.0.1:" + port, app => app.Run(context =>
            {
                query = context.Request.Path + context.Request.QueryString;
                return context.Response.WriteAsync(context.Request.Query["serviceName"] == "Forwarder" ? "true" : "false");
            })).Start())
            {
                var apiBase = new Uri("http://127.0.0.1:" + port + "/api/");
                var reachable = false;
                for (var i = 0; i < 50 && !reachable; i++)
                {
                    reachable = IsReachable(apiBase, "Forwarder");
                    if (!reachable)
                        Thread.Sleep(100);
                }

                Assert.That(reachable, Is.True);
                Assert.That(query, Is.EqualTo("/api/Server/IsService?serviceName=Forwarder&fingerprint=ab%3Acd"));
                Assert.That(IsReachable(apiBase, "Other"), Is.False);
            }
        }

        private static bool Answers(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 2000;
            request.KeepAlive = false;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static bool Within5s(Func<bool> condition)
        {
            for (var i = 0; i < 50; i++, Thread.Sleep(100))
                if (condition())
                    return true;
            return false;
        }

        [Test]
        public void DisposingTheStartedListenerStopsTheHost()
        {
            var url = "http://127.0.0.1:" + FreePort() + "/";
            var handle = new EvvovikHttpListener(url, app => app.Run(context => context.Response.WriteAsync("ok"))).Start();
            Assert.That(Within5s(() => Answers(url)), Is.True);

            handle.Dispose();

            Assert.That(Within5s(() => !Answers(url)), Is.True);
        }

        [Test]
        public void ClosedPortIsNotReachableAndNullArgumentsThrow()
        {
            Assert.That(IsReachable(new Uri("http://127.0.0.1:" + FreePort() + "/"), "Forwarder"), Is.False);

            var connectivity = new ServiceConnectivity(NullLogger.Instance, ClientFactory());
            Assert.ThrowsAsync<ArgumentNullException>(() => connectivity.IsReachable(null, "s", "f", CancellationToken.None));
            Assert.Throws<ArgumentNullException>(() => new ServiceConnectivity(null, ClientFactory()));
        }

        private class RecordingLogger : ILogger, ILoggerFactory
        {
            public LogLevel Last = LogLevel.None;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) { Last = logLevel; }
            public bool IsEnabled(LogLevel logLevel) { return true; }
            public IDisposable BeginScope<TState>(TState state) { return null; }
            public ILogger CreateLogger(string categoryName) { return this; }
            public void AddProvider(ILoggerProvider provider) { }
            public void Dispose() { }
        }

        [Test]
        public void LoggerFactoryProxyClampsOnlyForeignCategories()
        {
            var inner = new RecordingLogger();
            var factory = new LoggerFactoryProxy(inner, new LoggerFactoryProxyOptions { NonEvvovikMaxLogLevel = LogLevel.Information });

            factory.CreateLogger("Evvovik.Net").LogWarning("w");
            Assert.That(inner.Last, Is.EqualTo(LogLevel.Warning));

            factory.CreateLogger("Microsoft.AspNetCore").LogWarning("w");
            Assert.That(inner.Last, Is.EqualTo(LogLevel.Information));
            factory.CreateLogger("Microsoft.AspNetCore").LogError("e");
            Assert.That(inner.Last, Is.EqualTo(LogLevel.Error));

            factory.CreateLogger("Microsoft.EntityFrameworkCore.Query").LogDebug("d");
            Assert.That(inner.Last, Is.EqualTo(LogLevel.Trace));
        }

        [Test]
        public void ClaimsGiveUserIdAndName()
        {
            var id = Guid.NewGuid();
            var principal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("sub", id.ToString()), new Claim("name", "alice") }));

            Assert.That(principal.GetUserId(), Is.EqualTo(id));
            Assert.That(principal.TryGetUserName(), Is.EqualTo("alice"));
            Assert.Throws<InvalidOperationException>(() => new ClaimsPrincipal(new ClaimsIdentity()).GetUserId());
        }
    }
}
