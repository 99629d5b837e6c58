// Stand-in for the Logging Forwarder Service (an Evvovik server that can't be had here), on
// 127.0.0.1 only. It answers the discovery query (UDP) with its HTTPS address, and over HTTPS
// (a self-signed test certificate, server.pfx):
//   GET  Registration/Services?serviceName=…        → [{"Address":…,"Fingerprint":…}]
//   GET  Server/IsService?serviceName=…&fingerprint=… → true or false
//   POST api/files?fileName=…&logLevel=…  (header X-Api-Key) → stores the body, answers the task id;
//        401 without the right API key.
// Its certificate is not the one that 024 pins, so 024's own client refuses it (see README).
// Start: LoggingForwarderServer.exe <discovery port> <API key> <upload folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LoggingForwarderServer
{
    public class LoggingForwarderServer : IDisposable
    {
        private const string ServiceName = "LoggingForwarderService";
        private readonly string _apiKey;
        private readonly string _uploadFolder;
        private readonly string _fingerprint = Guid.NewGuid().ToString("N");
        private readonly X509Certificate2 _certificate;
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly UdpClient _discovery;
        private int _discoveryQueries;

        public LoggingForwarderServer(int discoveryPort, string apiKey, string uploadFolder)
        {
            _apiKey = apiKey;
            _uploadFolder = uploadFolder;
            using (var pfx = new MemoryStream())
            {
                typeof(LoggingForwarderServer).Assembly.GetManifestResourceStream("server.pfx").CopyTo(pfx);
                _certificate = new X509Certificate2(pfx.ToArray(), "");
            }
            Directory.CreateDirectory(uploadFolder);
            _listener.Start();
            BaseAddress = new Uri("https://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/");
            _discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, discoveryPort));
            Task.Run(AnswerDiscovery);
            Task.Run(AcceptConnections);
        }

        public Uri BaseAddress { get; }

        /// <summary>
        /// Discovery queries answered so far.
        /// </summary>
        public int DiscoveryQueries => _discoveryQueries;

        public static void Main(string[] args)
        {
            using (var server = new LoggingForwarderServer(int.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine("Logging Forwarder stand-in at " + server.BaseAddress + ", discovery on 127.0.0.1:" + args[0] + ". Enter ends it.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _discovery.Close();
        }

        private async Task AnswerDiscovery()
        {
            byte[] answer = Encoding.UTF8.GetBytes(BaseAddress.ToString());
            while (true)
            {
                UdpReceiveResult query = await _discovery.ReceiveAsync();
                if (!Encoding.UTF8.GetString(query.Buffer).StartsWith("DISCOVER "))
                    continue;
                Interlocked.Increment(ref _discoveryQueries);
                await _discovery.SendAsync(answer, answer.Length, query.RemoteEndPoint);
            }
        }

        private async Task AcceptConnections()
        {
            while (true)
            {
                TcpClient connection = await _listener.AcceptTcpClientAsync();
                var _ = Task.Run(() => Serve(connection));
            }
        }

        private void Serve(TcpClient connection)
        {
            using (connection)
            using (var ssl = new SslStream(connection.GetStream()))
            {
                try
                {
                    ssl.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                }
                catch (Exception)
                {
                    return; // the client refused the certificate
                }
                string[] request = ReadLine(ssl).Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (string line = ReadLine(ssl); line.Length > 0; line = ReadLine(ssl))
                    headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                if (headers.TryGetValue("Expect", out string expect) && expect == "100-continue")
                    Write(ssl, "HTTP/1.1 100 Continue\r\n\r\n");
                var body = new byte[headers.TryGetValue("Content-Length", out string length) ? int.Parse(length) : 0];
                for (int read = 0; read < body.Length;)
                    read += ssl.Read(body, read, body.Length - read);

                var url = new Uri(BaseAddress, request[1]);
                var query = System.Web.HttpUtility.ParseQueryString(url.Query);
                int status = 200;
                object answer;
                switch (request[0] + " " + url.AbsolutePath)
                {
                    case "GET /Registration/Services":
                        answer = query["serviceName"] == ServiceName ? new[] { new { Address = BaseAddress, Fingerprint = _fingerprint } } : new object[0];
                        break;
                    case "GET /Server/IsService":
                        answer = query["serviceName"] == ServiceName && query["fingerprint"] == _fingerprint;
                        break;
                    case "POST /api/files":
                        if (!headers.TryGetValue("X-Api-Key", out string apiKey) || apiKey != _apiKey)
                        {
                            status = 401;
                            answer = "API key missing or wrong";
                            break;
                        }
                        Guid taskId = Guid.NewGuid();
                        File.WriteAllBytes(Path.Combine(_uploadFolder, taskId + "_" + Path.GetFileName(query["fileName"])), body);
                        answer = taskId;
                        break;
                    default:
                        status = 404;
                        answer = "not found";
                        break;
                }
                byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                Write(ssl, "HTTP/1.1 " + status + (status == 200 ? " OK" : " Error") + "\r\nContent-Type: application/json\r\nContent-Length: " + json.Length + "\r\nConnection: close\r\n\r\n");
                ssl.Write(json);
                ssl.Flush();
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int c = stream.ReadByte(); c >= 0 && c != '\n'; c = stream.ReadByte())
            {
                if (c != '\r')
                    line.Append((char)c);
            }
            return line.ToString();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
