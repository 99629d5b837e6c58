/*
 * Hosts an ASP.NET Core pipeline on Kestrel at one URL, in the background. Start builds a fresh
 * host on each call and runs it on a separate task. It then returns a handle whose disposal
 * cancels the token the host runs with, which stops that host.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;

namespace Evvovik.Net.Http
{
    public class HttpListener
    {
        private readonly string _url;
        private readonly Action<IApplicationBuilder> _startup;

        public HttpListener(string url, Action<IApplicationBuilder> startup = null)
        {
            if (url == null)
                throw new ArgumentNullException(nameof(url));

            _url = url;
            _startup = startup;
        }

        public IDisposable Start()
        {
            var host = new WebHostBuilder()
                .UseKestrel()
                .UseUrls(_url)
                .Configure(appBuilder =>
                {
                    // With no startup action, the pipeline has no middleware.
                    _startup?.Invoke(appBuilder);
                })
                .Build();

            var cts = new CancellationTokenSource();

            // host.Run with a token blocks until that token is cancelled, so it runs on its own
            // task and Start returns at once.
            Task.Factory.StartNew(
                () => { host.Run(cts.Token); },
                cts.Token);

            return new Handle(cts);
        }

        private class Handle : IDisposable
        {
            private readonly CancellationTokenSource _cts;

            public Handle(CancellationTokenSource cts)
            {
                _cts = cts;
            }

            public void Dispose()
            {
                _cts.Cancel();
            }
        }
    }
}
