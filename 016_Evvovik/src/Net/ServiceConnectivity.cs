/*
 * Asks a remote API whether a named service with a given fingerprint can be reached there. It does
 * this by requesting Server/IsService relative to the base URL and reading a JSON boolean from the
 * response. Every failure during the request (cancellation, transport errors, non-success status
 * codes and anything else) is caught, logged at a level chosen by its cause, and reported as
 * false. Only the null-argument checks throw to the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Evvovik.Net.Http;

namespace Evvovik.Net
{
    public class ServiceConnectivity : IServiceConnectivity
    {
        private readonly ILogger _logger;
        private readonly IHttpClientFactory _clientFactory;

        public ServiceConnectivity(ILogger logger, IHttpClientFactory clientFactory)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));
            if (clientFactory == null)
                throw new ArgumentNullException(nameof(clientFactory));

            _logger = logger;
            _clientFactory = clientFactory;
        }

        public async Task<bool> IsReachable(Uri apiBaseUrl, string serviceName, string fingerprint, CancellationToken cancellationToken)
        {
            if (apiBaseUrl == null)
                throw new ArgumentNullException(nameof(apiBaseUrl));
            if (serviceName == null)
                throw new ArgumentNullException(nameof(serviceName));
            if (fingerprint == null)
                throw new ArgumentNullException(nameof(fingerprint));

            // QueryString.Add URL-encodes each value and yields text starting with '?', for
            // example "?serviceName=api&fingerprint=ab12", which is appended straight after the
            // path.
            var queryParams = new QueryString().Add("serviceName", serviceName).Add("fingerprint", fingerprint);
            var service = new Uri(apiBaseUrl, $"Server/IsService{queryParams}");

            try
            {
                // A new client is created and disposed for each check.
                using (var client = _clientFactory.CreateClient())
                using (var response = await client.GetAsync(service, cancellationToken))
                {
                    // A non-success status throws HttpRequestException, which the handler below
                    // logs and turns into false.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsJsonAsync<bool>();
                }
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation, whether from the caller's token or from a client timeout, is
                // logged only at Trace and is not rethrown.
                _logger.LogTrace(
                    0,
                    ex,
                    "Task has been cancelled during checking reachability of the {ServiceName} on {Address}",
                    serviceName, apiBaseUrl);
            }
            catch (HttpRequestException ex)
            {
                const int windows10002 = 0x2EE2; // ERROR_INTERNET_TIMEOUT
                const int windows10013 = 0x2EFD; // ERROR_INTERNET_CANNOT_CONNECT

                // The mask keeps the low 16 bits of the HResult, where a Win32 error code sits
                // once it is wrapped as an HRESULT, so the codes below can be compared directly.
                switch (ex.HResult & 0xFFFF)
                {
                    case windows10013:
                        _logger.LogDebug("{ServiceName} cannot be reached on {Address}", serviceName, apiBaseUrl);
                        break;

                    case windows10002:
                        _logger.LogDebug("Timeout during trying to reach {ServiceName} on {Address}", serviceName, apiBaseUrl);
                        break;

                    default:
                        // Other failures are logged at Debug when the inner exception is a
                        // WebException (with its status) or an IOException. Only anything else
                        // reaches LogError.
                        var innerException = ex.InnerException as WebException;
                        if (innerException != null)
                        {
                            _logger.LogDebug("Connection to {ServiceName} failed on {Address}. Status: {Status}", serviceName, apiBaseUrl, innerException.Status);
                            break;
                        }

                        if (ex.InnerException is IOException)
                        {
                            _logger.LogDebug(
                                0,
                                ex,
                                "IOException during reachability check, probably another valid IP has been found and this call has been cancelled. Connection to {ServiceName} failed on {Address}.",
                                serviceName, apiBaseUrl);
                            break;
                        }

                        _logger.LogError(
                            0,
                            ex,
                            "Error during checking whether {Service} can be reached on {Address}",
                            serviceName, apiBaseUrl);
                        break;
                }
            }
            catch (Exception unexpectedException)
            {
                _logger.LogError(
                    0,
                    unexpectedException,
                    "Error during checking whether {Service} can be reached on {Address}",
                    serviceName, apiBaseUrl);
            }

            return false;
        }
    }
}
