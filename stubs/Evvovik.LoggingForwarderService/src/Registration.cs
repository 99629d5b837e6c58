// Stand-in for the registration part of the Evvovik service library (not available): asks each
// discovered registration server for the services of a name (GET Registration/Services, answer
// [{"Address":…,"Fingerprint":…}]) and keeps those that answer as that service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Evvovik.Discovery;
using Evvovik.Net;
using Evvovik.Net.Http;

namespace Evvovik.Registration
{
    public class ServiceRegistration
    {
        public Uri Address { get; set; }
        public string Fingerprint { get; set; }
    }

    public class RegistrationClientFactory
    {
        private readonly IHttpClientFactory _httpClientFactory;

        public RegistrationClientFactory(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        public async Task<List<ServiceRegistration>> QueryServicesAsync(Uri registrationServer, string serviceName, CancellationToken cancellationToken)
        {
            using (var client = _httpClientFactory.CreateClient())
            using (var response = await client.GetAsync(new Uri(registrationServer, "Registration/Services?serviceName=" + Uri.EscapeDataString(serviceName)), cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsJsonAsync<List<ServiceRegistration>>();
            }
        }
    }

    public class ServiceConsumer
    {
        private readonly ILogger _logger;
        private readonly DiscoveryClient _discoveryClient;
        private readonly IServiceConnectivity _serviceConnectivity;
        private readonly RegistrationClientFactory _registrationClientFactory;

        public ServiceConsumer(ILogger logger, DiscoveryClient discoveryClient, IServiceConnectivity serviceConnectivity, RegistrationClientFactory registrationClientFactory)
        {
            _logger = logger;
            _discoveryClient = discoveryClient;
            _serviceConnectivity = serviceConnectivity;
            _registrationClientFactory = registrationClientFactory;
        }

        /// <summary>
        /// Addresses of the reachable services of that name and scheme.
        /// </summary>
        public async Task<IList<Uri>> GetServicesAsync(string serviceName, string scheme, CancellationToken cancellationToken)
        {
            var services = new List<Uri>();
            foreach (Uri registrationServer in await _discoveryClient.DiscoverAsync(cancellationToken))
            {
                try
                {
                    foreach (ServiceRegistration service in await _registrationClientFactory.QueryServicesAsync(registrationServer, serviceName, cancellationToken))
                    {
                        if (service.Address.Scheme == scheme && await _serviceConnectivity.IsReachable(service.Address, serviceName, service.Fingerprint, cancellationToken))
                            services.Add(service.Address);
                    }
                }
                catch (HttpRequestException ex)
                {
                    _logger.LogDebug(0, ex, "Registration server {Address} cannot be asked", registrationServer);
                }
            }
            return services;
        }
    }

    public class ServiceClientFactory
    {
        private readonly IHttpClientFactory _httpClientFactory;

        public ServiceClientFactory(ILogger logger, IServiceConnectivity serviceConnectivity, IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        public HttpClient CreateClient(Uri serviceAddress)
        {
            HttpClient client = _httpClientFactory.CreateClient();
            client.BaseAddress = serviceAddress;
            return client;
        }
    }
}
