// Stand-in for the discovery part of the Evvovik service library (not available): finds the
// registration server of the Logging Forwarder Service by a UDP query. The multicast group that
// the caller names is not called: the query goes to the appSettings value "DiscoveryEndPoint"
// (host:port), else to 127.0.0.1 on the group's port. Query "DISCOVER <fingerprint>", answer the
// registration server's base address.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Evvovik.Discovery.Configuration;
using Evvovik.HardwareInfo;
using Evvovik.Net;
using Evvovik.Threading;
using Thinktecture.Net.NetworkInformation.Adapters;

namespace Evvovik.Discovery.Configuration
{
    public class InMemoryDiscoveryConfiguration
    {
        public InMemoryDiscoveryConfiguration(IPEndPoint multicastEndPoint, TimeSpan queryInterval, TimeSpan timeout)
        {
            string setting = ConfigurationManager.AppSettings["DiscoveryEndPoint"];
            int colon = setting == null ? -1 : setting.LastIndexOf(':');
            EndPoint = colon < 0
                ? new IPEndPoint(IPAddress.Loopback, multicastEndPoint.Port)
                : new IPEndPoint(IPAddress.Parse(setting.Substring(0, colon)), int.Parse(setting.Substring(colon + 1)));
            QueryInterval = queryInterval;
            Timeout = timeout;
        }

        public IPEndPoint EndPoint { get; }
        public TimeSpan QueryInterval { get; }
        public TimeSpan Timeout { get; }
    }
}

namespace Evvovik.Discovery
{
    public class NetworkInterfaceAddressInformation
    {
        public NetworkInterfaceAddressInformation(PeriodicTaskFactory periodicTaskFactory, NetworkInterfaceInformation networkInterfaceInformation)
        {
        }
    }

    public class MulticastClientFactory
    {
        private readonly SocketFactory _socketFactory;

        public MulticastClientFactory(ILogger logger, SocketFactory socketFactory, NetworkInterfaceAddressInformation addressInformation)
        {
            _socketFactory = socketFactory;
        }

        public UdpClient Create()
        {
            return _socketFactory.CreateUdpClient();
        }
    }

    public class DiscoveryMember
    {
        public const string QueryPrefix = "DISCOVER ";
        private readonly InMemoryDiscoveryConfiguration _configuration;
        private readonly HardwareFingerprint _fingerprint;
        private readonly MulticastClientFactory _clientFactory;

        public DiscoveryMember(ILogger logger, Subnet subnet, InMemoryDiscoveryConfiguration configuration, HardwareFingerprint fingerprint,
            MulticastClientFactory clientFactory, NetworkInterfaceInformation networkInterfaceInformation, NetworkInterfaceAddressInformation addressInformation)
        {
            _configuration = configuration;
            _fingerprint = fingerprint;
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// Sends one query and returns the answering registration server, or null when none answers within the query interval.
        /// </summary>
        public Uri Query()
        {
            using (UdpClient client = _clientFactory.Create())
            {
                client.Client.ReceiveTimeout = (int)_configuration.QueryInterval.TotalMilliseconds;
                byte[] query = Encoding.UTF8.GetBytes(QueryPrefix + _fingerprint.Value);
                try
                {
                    client.Send(query, query.Length, _configuration.EndPoint);
                    IPEndPoint from = null;
                    return new Uri(Encoding.UTF8.GetString(client.Receive(ref from)));
                }
                catch (SocketException)
                {
                    return null;
                }
            }
        }
    }

    public class DiscoveryClient
    {
        private readonly ILogger _logger;
        private readonly DiscoveryMember _member;
        private readonly InMemoryDiscoveryConfiguration _configuration;
        private readonly ThreadingUtility _threadingUtility;

        public DiscoveryClient(ILogger logger, DiscoveryMember member, InMemoryDiscoveryConfiguration configuration, ThreadingUtility threadingUtility)
        {
            _logger = logger;
            _member = member;
            _configuration = configuration;
            _threadingUtility = threadingUtility;
        }

        /// <summary>
        /// Queries until a registration server answers or the timeout has passed.
        /// </summary>
        public Task<IList<Uri>> DiscoverAsync(CancellationToken cancellationToken)
        {
            return _threadingUtility.Run<IList<Uri>>(() =>
            {
                DateTime end = DateTime.UtcNow + _configuration.Timeout;
                do
                {
                    Uri found = _member.Query();
                    if (found != null)
                        return new[] { found };
                } while (DateTime.UtcNow < end && !cancellationToken.IsCancellationRequested);

                _logger.LogDebug("Discovery: no registration server answered on {EndPoint}", _configuration.EndPoint);
                return new Uri[0];
            });
        }
    }
}
