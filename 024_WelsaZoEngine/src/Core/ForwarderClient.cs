/*
 * Uploads one file to a logging forwarder service over HTTPS, with every connection built from a
 * factory that pins the server key in _PUBLIC_KEY. The constructor assembles a discovery stack
 * through GetLfsDiscovery, asks it for clients using the API key and an optional fixed address,
 * and keeps the first one. If none comes back, it logs and throws, so a constructed instance
 * always holds a client. DoForwardFile then starts a progress-tracked upload on that client and
 * blocks until it ends, returning the id the service reports. Dispose only marks the instance as
 * disposed.
 */
using NLog;
using NLog.Common;
using Evvovik.LoggingForwarderService;
using Evvovik.LoggingForwarderService.Net.Http;
using Evvovik.Net;
using Evvovik.Net.Http;
using Evvovik.Registration;
using Evvovik.Threading;
using Evvovik.Web;
using WelsaZo.Engine.Logging;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace WelsaZo.Engine.Core
{
    /// <summary>
    /// Client for forwarding files to Evvovik service
    /// </summary>
    internal class ForwarderClient : IDisposable
    {
        //api key for forwarding service
        private string _apiKey;
        //client instance for forwarding service
        private ILoggingForwarderClient _client;
        //forwarding service external address
        private string _serverAddress;
        //forwarding service external port
        private int _serverPort;
        /// <summary>
        /// Set the first time Dispose(bool) runs; later calls find it true and do nothing.
        /// </summary>
        private bool disposedValue = false;
        //fingerprint needed for certificate validation,
        //because of this you can only send logs to the designated forwarding service
        private const string _PUBLIC_KEY = "MIIBCgKCAQEA9t3xCDV7g1Bz4Y6cp2D3ziYHutSi1mX+XpHJnYIUR2Pahdejg2GsQWp2fI9Eg2pFbp41XkCb8GrTge382jvo/06Mjf/RPtM1z2pVGJbrhz9qM/elU6eXHGsM/R4p+THTJVSzqn9iTVz79TsUSkLSDh7nhJH48ygPa9pORsPL5/oJIZv88baHRC8g5Alzjf/BLxr0uShxsK8DEqpyqEwetVh4tJpCtLPTEJ5TyRledBRDFy0IT4A0XIhJK05FjdVIfpdKKZJ66sRjNPcQQkqIPU3HIgTQ0Rs2j12kVho4v6iYY/ywwQKavMOO1c09g7aU86SXtdGuN2MJqDgn1G7f0wIDAQAB";

        /// <summary>
        /// Initializes instance of Evvovik forwarding client
        /// </summary>
        /// <param name="serverAddress">Foreign address</param>
        /// <param name="serverPort">Foreign port</param>
        /// <param name="ApiKey">api key for forwarding service</param>
        public ForwarderClient(string serverAddress, int serverPort, string ApiKey)
        {
            _serverAddress = serverAddress;
            _serverPort = serverPort;
            _apiKey = ApiKey;

            NLogInternalLoggerWrapper loggerWrapper = new NLogInternalLoggerWrapper();
            // This one factory instance is passed on to connectivity checks, registration, service
            // clients and the discovery object built in GetLfsDiscovery, so all of them share the
            // pinning set up with _PUBLIC_KEY.
            ServerCertificatePinningHttpClientFactory serverCertificatePinningHttpClientFactory = new ServerCertificatePinningHttpClientFactory(_PUBLIC_KEY);
            MimeTypeLookup mimeTypeLookup = new MimeTypeLookup();

            //activate discovery of servers (UDP multicast)
            Evvovik.LoggingForwarderService.LoggingForwarderServiceDiscovery lfsDiscovery = ForwarderClient.GetLfsDiscovery(loggerWrapper, serverCertificatePinningHttpClientFactory, mimeTypeLookup);

            //get client instance from discovery, or from the configured address
            _client = lfsDiscovery.GetClients(_apiKey, "https", true,
                string.IsNullOrEmpty(serverAddress) ? null : new UriBuilder(serverAddress) { Port = serverPort }.Uri).Result.FirstOrDefault();

            // GetClients is waited on synchronously through .Result. An empty address passes null
            // instead of a Uri built from the address with its port replaced. FirstOrDefault
            // leaves _client null when no client was produced.
            if (_client == null)
            {
                var message = string.Format("AnalyticsV2Client: initialization failed. Could not find a running log forwarder service " +
                        "either via discovery or the configured address '{0}' and port '{1}'", serverAddress, serverPort);

                // The failure goes to NLog's internal logger before the throw, so it is recorded
                // even if a caller discards the exception.
                InternalLogger.Error(message);

                // TypeInitializationException is the type LoggerEngine.GetForwarder catches, which
                // turns a missing service into a null forwarder instead of a crash.
                throw new TypeInitializationException(nameof(ForwarderClient), new Exception(message));
            }
        }
        /// <summary>
        /// Does the actual file upload to log server
        /// </summary>
        /// <param name="dumpFileInfo"></param>
        /// <returns>Forwarding Task Guid</returns>
        public Guid? DoForwardFile(FileInfo dumpFileInfo)
        {
            // A fresh watcher for each call receives the size, byte counts and state that the
            // upload reports; this method does not read it afterwards.
            ProgressableWorkerWatcher taskWatcher = new ProgressableWorkerWatcher();
            //trigger upload
            if(_client != null)
            {
                SiCLogger.LogWithLoggerName(SiELogLevel.Debug, "Entry", "Process: Extended Info Forwarding->Runned");

                // Starts the upload of the file by its full path at Information level; the file is
                // addressed by path, so it must still exist when the upload reads it.
                var forwardingTask = _client.LogFileProgressable(dumpFileInfo.FullName, taskWatcher, Microsoft.Extensions.Logging.LogLevel.Information);

                try
                {
                    Task.Run(async () => await forwardingTask);

                    // Wait blocks the calling thread until the upload ends; a faulted upload is
                    // rethrown as AggregateException, which reaches the caller after the finally
                    // block has run.
                    forwardingTask.Wait();

                    SiCLogger.LogWithLoggerName(SiELogLevel.Debug, "Entry", "Process: Extended Info Forwarding->Completed");

                    SiCLogger.LogWithLoggerName(SiELogLevel.Debug, "Entry", "Process: Extended Info Cleanup");

                    // Reading Result after Wait does not block again; the value is the forwarding
                    // id handed back to LoggerEngine.ForwardFile.
                    return forwardingTask.Result;
                }
                finally
                {
                    //dispose task manually to make sure that all resources will be cleaned up immediately
                    forwardingTask.Dispose();
                }
                
            }

            return null;
        }
        /// <summary>
        /// Copy of Evvovik LoggingForwarderServiceProvider.GetLfsDiscovery() with additional httpClientFactory argument
        /// </summary>
        /// <param name="logger">internal logger instance</param>
        /// <param name="httpClientFactory">HttpClient factory instance</param>
        /// <param name="mimeTypeLookup">MimeTypeLookup instance</param>
        /// <returns></returns>
        private static LoggingForwarderServiceDiscovery GetLfsDiscovery(NLogInternalLoggerWrapper logger, ServerCertificatePinningHttpClientFactory httpClientFactory, MimeTypeLookup mimeTypeLookup)
        {
            var discoveryConfig = new Evvovik.Discovery.Configuration.InMemoryDiscoveryConfiguration(
                new IPEndPoint(IPAddress.Parse("239.0.0.222"), 2222),
                TimeSpan.FromSeconds(1),
                TimeSpan.FromSeconds(5));

            // One network-interface reader is shared by the subnet lookup, hardware fingerprint,
            // address information and discovery member, so they all work from the same adapter
            // data.
            var nwInterfaceInfo = new Thinktecture.Net.NetworkInformation.Adapters.NetworkInterfaceInformation();
            var subnets = new Subnet(nwInterfaceInfo);
            var hardwareFingerprint = new Evvovik.HardwareInfo.HardwareFingerprint(nwInterfaceInfo);
            var serviceConnectivity = new ServiceConnectivity(logger, httpClientFactory);
            var socketFactory = new SocketFactory();
            var threadingUtility = new ThreadingUtility();
            var networkInterfaceAddressInformation = new Evvovik.Discovery.NetworkInterfaceAddressInformation(new PeriodicTaskFactory(logger, threadingUtility), nwInterfaceInfo);
            var multicastClientFactory = new Evvovik.Discovery.MulticastClientFactory(logger, socketFactory, networkInterfaceAddressInformation);
            var discoveryMember = new Evvovik.Discovery.DiscoveryMember(logger, subnets, discoveryConfig, hardwareFingerprint,
                multicastClientFactory, nwInterfaceInfo, networkInterfaceAddressInformation);
            var discoveryClient = new Evvovik.Discovery.DiscoveryClient(logger, discoveryMember, discoveryConfig, threadingUtility);
            var registrationClientFactory = new RegistrationClientFactory(httpClientFactory);
            // Construction order follows the dependencies: each object takes ones built above it,
            // ending in the service consumer and client factory the returned discovery needs.
            var serviceConsumer = new Evvovik.Registration.ServiceConsumer(logger, discoveryClient, serviceConnectivity, registrationClientFactory);
            var serviceClientFactory = new ServiceClientFactory(logger, serviceConnectivity, httpClientFactory);

            // The logger, the pinned HTTP factory and the MIME lookup from the constructor are
            // passed in again, so uploads from the returned clients go through the same pinning.
            return new LoggingForwarderServiceDiscovery(logger, serviceClientFactory, httpClientFactory, serviceConsumer, mimeTypeLookup);
        }
        #region Dispose Pattern Implementation
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only the flag changes here; the disposing argument does not alter what happens.
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Called with true; LoggerEngine.ForwardFile reaches this through its using block
            // after each upload.
            Dispose(true);
        }
        #endregion Dispose Pattern Implementation
    }
}
