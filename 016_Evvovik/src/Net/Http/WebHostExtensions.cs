using System.Threading;
using Microsoft.AspNetCore.Hosting;

namespace Evvovik.Net.Http
{
    public static class WebHostExtensions
    {
        /// <summary>
        /// Runs the host and blocks until the token is cancelled.
        /// </summary>
        public static void Run(this IWebHost host, CancellationToken token)
        {
            host.RunAsync(token).GetAwaiter().GetResult();
        }
    }
}
