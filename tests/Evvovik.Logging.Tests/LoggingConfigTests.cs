using System;
using System.IO;
using System.Xml;
using Evvovik.Logging;
using Evvovik.Logging.Config;
using NLog;
using NLog.Config;
using NUnit.Framework;

namespace Evvovik.Logging.Tests
{
    [TestFixture]
    public class LoggingConfigTests
    {
        [Test]
        public void FixedConfigLoadsIntoNLog()
        {
            using (var reader = XmlReader.Create(new StringReader(CFixedConfig.GetConfig())))
            {
                var config = new XmlLoggingConfiguration(reader, null);

                Assert.That(config.FindTargetByName("file"), Is.Not.Null);
                Assert.That(config.LoggingRules, Has.Count.EqualTo(1));
                Assert.That(config.LoggingRules[0].IsLoggingEnabledForLevel(LogLevel.Info), Is.True);
                Assert.That(config.LoggingRules[0].IsLoggingEnabledForLevel(LogLevel.Debug), Is.False);
            }
        }

        [Test]
        public void EncryptedConfigFallsBackToEmpty()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, Convert.ToBase64String(new byte[] { 1, 2, 3 }));
                Assert.That(CEncryptedConfig.GetConfig(file), Is.Empty);
                Assert.That(CEncryptedConfig.GetConfig(file + ".missing"), Is.Empty);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Test]
        public void OnlyFatalExceptionsMustBeRethrown()
        {
            Assert.That(new OutOfMemoryException().MustBeRethrown(), Is.True);
            Assert.That(new NLogConfigurationException("bad").MustBeRethrown(), Is.True);
            Assert.That(new InvalidOperationException().MustBeRethrown(), Is.False);
        }
    }
}
