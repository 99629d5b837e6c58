using System;
using System.IO;
using System.Xml.Linq;
using NUnit.Framework;
using WelsaZo.Engine.Core;

namespace WelsaZo.Engine.Tests
{
    /// <summary>
    /// Forwards in an application domain whose configuration holds the API key (FilesAPIKey).
    /// </summary>
    public class ForwarderWithApiKey : MarshalByRefObject
    {
        public Guid? Forward(string file)
        {
            return new LoggerEngine(new StringReader("<nlog />")).ForwardFile(new FileInfo(file));
        }
    }

    /// <summary>
    /// Forwarding a dump file to the Logging Forwarder stand-in on 127.0.0.1, found through discovery
    /// (which goes to 127.0.0.1:2222 unless the setting DiscoveryEndPoint says otherwise).
    /// </summary>
    [TestFixture]
    public class ForwardingTests
    {
        private const string ApiKey = "test-api-key";
        private LoggingForwarderServer.LoggingForwarderServer _server;
        private string _uploads;
        private string _dump;

        [OneTimeSetUp]
        public void StartServer()
        {
            _uploads = Path.Combine(Path.GetTempPath(), "forwarder-uploads-" + System.Guid.NewGuid());
            _server = new LoggingForwarderServer.LoggingForwarderServer(2222, ApiKey, _uploads);
        }

        [OneTimeTearDown]
        public void StopServer()
        {
            _server.Dispose();
            Directory.Delete(_uploads, true);
        }

        [SetUp]
        public void WriteDump()
        {
            _dump = Path.GetTempFileName();
            File.WriteAllText(_dump, "{\"extended\":\"info\"}");
        }

        [TearDown]
        public void RemoveDump()
        {
            File.Delete(_dump);
        }

        private static Guid? ForwardWithApiKey(string file)
        {
            XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            config.Root.AddFirst(new XElement("appSettings", new XElement("add", new XAttribute("key", "FilesAPIKey"), new XAttribute("value", ApiKey))));
            string configFile = Path.GetTempFileName();
            config.Save(configFile);
            AppDomain domain = AppDomain.CreateDomain("forwarding", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
            try
            {
                var forwarder = (ForwarderWithApiKey)domain.CreateInstanceAndUnwrap(typeof(ForwarderWithApiKey).Assembly.FullName, typeof(ForwarderWithApiKey).FullName);
                return forwarder.Forward(file);
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(configFile);
            }
        }

        [Test]
        public void WithoutApiKeyNothingIsForwarded()
        {
            int queries = _server.DiscoveryQueries;

            Assert.That(new LoggerEngine(new StringReader("<nlog />")).ForwardFile(new FileInfo(_dump)), Is.Null);
            Assert.That(_server.DiscoveryQueries, Is.EqualTo(queries));
        }

        [Test]
        public void FileOver8MiBIsNotForwarded()
        {
            using (var file = File.OpenWrite(_dump))
                file.SetLength(8 * 1024 * 1024 + 1);
            int queries = _server.DiscoveryQueries;

            Assert.That(ForwardWithApiKey(_dump), Is.Null);
            Assert.That(_server.DiscoveryQueries, Is.EqualTo(queries));
        }

        [Test]
        public void PinnedKeyKeepsTheStandInServerOut()
        {
            int queries = _server.DiscoveryQueries;

            var taskId = ForwardWithApiKey(_dump);

            Assert.That(_server.DiscoveryQueries, Is.EqualTo(queries + 1), "discovery finds the server");
            Assert.That(taskId, Is.Null, "its certificate does not carry the pinned key");
            Assert.That(Directory.GetFiles(_uploads), Is.Empty);
        }
    }
}
