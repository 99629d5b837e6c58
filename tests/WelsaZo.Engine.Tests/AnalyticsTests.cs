using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using NASAnalytics;
using Newtonsoft.Json;
using NLog;
using NLog.Common;
using NLog.Targets;
using NUnit.Framework;
using WelsaZo.Engine.ActivationCollector;
using WelsaZo.Engine.Core;

namespace WelsaZo.Engine.Tests
{
    [TestFixture]
    public class AnalyticsTests
    {
        [Test]
        public void AnalyticsRecordsGoToTheAnalyticsLogger()
        {
            var engine = new LoggerEngine(new StringReader(
                "<nlog><targets><target name='mem' type='Memory' layout='${message}' /></targets>" +
                "<rules><logger name='Analytics' minlevel='Info' writeTo='mem' /></rules></nlog>"));

            engine.GetAnalyticsLogger().LogToAnalytics("ui", "click", "menu", new { X = 1 });
            engine.GetAnalyticsLogger().LogToAnalytics("ui", "open", "[1,2]");
            engine.GetAnalyticsLogger().LogToAnalytics(new { Name = "Open" });
            engine.WaitForFlush();

            Assert.That(LogManager.Configuration.FindTargetByName<MemoryTarget>("mem").Logs, Is.EqualTo(new[]
            {
                "{\"logtype\":\"ui\",\"actiontype\":\"click\",\"subtype\":\"menu\",\"data\":{\"X\":1}}",
                "{\"logtype\":\"ui\",\"actiontype\":\"open\",\"data\":[1,2]}",
                "{\"name\":\"open\"}"
            }));
        }

        [Test]
        public void NullDataJsonIsLoggedAsNullData()
        {
            var engine = new LoggerEngine(new StringReader(
                "<nlog><targets><target name='mem' type='Memory' layout='${message}' /></targets>" +
                "<rules><logger name='Analytics' minlevel='Info' writeTo='mem' /></rules></nlog>"));

            engine.GetAnalyticsLogger().LogToAnalytics("ui", "open", (string)null);
            engine.WaitForFlush();

            Assert.That(LogManager.Configuration.FindTargetByName<MemoryTarget>("mem").Logs,
                Is.EqualTo(new[] { "{\"logtype\":\"ui\",\"actiontype\":\"open\",\"data\":null}" }));
        }

        [Test]
        public void InternalLoggerWrapperWritesTheMessageText()
        {
            var writer = new StringWriter();
            var level = InternalLogger.LogLevel;
            InternalLogger.LogLevel = NLog.LogLevel.Info;
            InternalLogger.LogWriter = writer;
            try
            {
                new NLogInternalLoggerWrapper().Log(Microsoft.Extensions.Logging.LogLevel.Information, new EventId(1), "upload started", null, (s, e) => s);
            }
            finally
            {
                InternalLogger.LogWriter = null;
                InternalLogger.LogLevel = level;
            }

            Assert.That(writer.ToString(), Does.Contain("upload started"));
        }

        [Test]
        public void ActivationDumpGivesOneEntryPerRecordAndNoneWithoutDump()
        {
            File.WriteAllText(SiCAnalytics.DumpFile, "[{\"data\":{\"product\":\"A\",\"result\":\"ok\"}},{\"data\":{\"product\":\"B\",\"result\":\"failed\"}}]");
            try
            {
                var entries = new ActivationDataReader().GetAnalyticsEntries(null).ToList();

                Assert.That(entries.Select(e => e.logtype + "/" + e.actiontype + "/" + e.subtype).Distinct(), Is.EqualTo(new[] { "LicenseManager/Activation/User" }));
                Assert.That(entries.Select(e => JsonConvert.SerializeObject(e.data)), Is.EqualTo(new[]
                {
                    "{\"product\":\"A\",\"result\":\"ok\"}",
                    "{\"product\":\"B\",\"result\":\"failed\"}"
                }));
            }
            finally
            {
                File.Delete(SiCAnalytics.DumpFile);
            }

            Assert.That(new ActivationDataReader().GetAnalyticsEntries(null), Is.Empty);
        }
    }
}
