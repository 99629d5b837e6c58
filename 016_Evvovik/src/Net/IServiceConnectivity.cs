using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Net
{
    public interface IServiceConnectivity
    {
        Task<bool> IsReachable(Uri apiBaseUrl, string serviceName, string fingerprint, CancellationToken cancellationToken);
    }
}
