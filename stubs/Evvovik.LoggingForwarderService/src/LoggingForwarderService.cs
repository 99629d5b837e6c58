// Stand-in for the Logging Forwarder Service client library of Evvovik (not available): finds the
// service through discovery and uploads a file to it (POST api/files?fileName=…&logLevel=…, the
// API key in header X-Api-Key, the file as body), answered by the forwarding task id (JSON Guid).
// Its HTTP client accepts only the server whose certificate carries the pinned public key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Evvovik.Net.Http;
using Evvovik.Registration;
using Evvovik.Web;

namespace Evvovik.LoggingForwarderService
{
    public enum UploadState
    {
        NotStarted,
        Uploading,
        Completed,
        Failed
    }

    public interface IProgressableContentWatcher
    {
        void ChangeState(UploadState newState);

        void InitializeUpload(long totalUploadsize = 0);

        void UpdateProgress(long bytesUploaded);
    }

    public interface ILoggingForwarderClient
    {
        Task<Guid> LogFileProgressable(string filePath, IProgressableContentWatcher watcher, LogLevel logLevel);
    }

    public class LoggingForwarderClient : ILoggingForwarderClient
    {
        public const string ApiKeyHeader = "X-Api-Key";
        private readonly HttpClient _client;
        private readonly string _apiKey;
        private readonly MimeTypeLookup _mimeTypeLookup;

        public LoggingForwarderClient(HttpClient client, string apiKey, MimeTypeLookup mimeTypeLookup)
        {
            _client = client;
            _apiKey = apiKey;
            _mimeTypeLookup = mimeTypeLookup;
        }

        public async Task<Guid> LogFileProgressable(string filePath, IProgressableContentWatcher watcher, LogLevel logLevel)
        {
            byte[] file = File.ReadAllBytes(filePath);
            watcher.InitializeUpload(file.Length);
            watcher.ChangeState(UploadState.Uploading);
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "api/files?fileName=" + Uri.EscapeDataString(Path.GetFileName(filePath)) + "&logLevel=" + logLevel);
                request.Headers.Add(ApiKeyHeader, _apiKey);
                request.Content = new ByteArrayContent(file);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue(_mimeTypeLookup.GetMimeType(filePath));
                using (request)
                using (HttpResponseMessage response = await _client.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    watcher.UpdateProgress(file.Length);
                    Guid taskId = await response.Content.ReadAsJsonAsync<Guid>();
                    watcher.ChangeState(UploadState.Completed);
                    return taskId;
                }
            }
            catch
            {
                watcher.ChangeState(UploadState.Failed);
                throw;
            }
        }
    }

    public class LoggingForwarderServiceDiscovery
    {
        public const string ServiceName = "LoggingForwarderService";
        private readonly ServiceClientFactory _serviceClientFactory;
        private readonly ServiceConsumer _serviceConsumer;
        private readonly MimeTypeLookup _mimeTypeLookup;

        public LoggingForwarderServiceDiscovery(ILogger logger, ServiceClientFactory serviceClientFactory, IHttpClientFactory httpClientFactory,
            ServiceConsumer serviceConsumer, MimeTypeLookup mimeTypeLookup)
        {
            _serviceClientFactory = serviceClientFactory;
            _serviceConsumer = serviceConsumer;
            _mimeTypeLookup = mimeTypeLookup;
        }

        /// <summary>
        /// A client for each forwarder service found by discovery (when useDiscovery) and for serviceAddress (when given).
        /// </summary>
        public async Task<IEnumerable<ILoggingForwarderClient>> GetClients(string apiKey, string scheme, bool useDiscovery, Uri serviceAddress)
        {
            var addresses = useDiscovery ? await _serviceConsumer.GetServicesAsync(ServiceName, scheme, CancellationToken.None) : new List<Uri>();
            if (serviceAddress != null)
                addresses.Add(serviceAddress);
            return addresses.Select(address => new LoggingForwarderClient(_serviceClientFactory.CreateClient(address), apiKey, _mimeTypeLookup)).ToList();
        }
    }
}

namespace Evvovik.LoggingForwarderService.Net.Http
{
    /// <summary>
    /// HTTP clients that trust a server only when its certificate's public key (base64 PKCS#1) is the pinned one.
    /// </summary>
    public class ServerCertificatePinningHttpClientFactory : IHttpClientFactory
    {
        private readonly string _publicKey;

        public ServerCertificatePinningHttpClientFactory(string publicKey)
        {
            _publicKey = publicKey;
        }

        public HttpClient CreateClient(string name)
        {
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => Convert.ToBase64String(certificate.GetPublicKey()) == _publicKey
            };
            return new HttpClient(handler);
        }
    }
}
