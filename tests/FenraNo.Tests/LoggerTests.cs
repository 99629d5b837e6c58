using System.Collections.Generic;
using System.Linq;
using FenraNo.Diagnostics;
using NLog;
using NLog.Config;
using NLog.Targets;
using NUnit.Framework;

namespace FenraNo.Tests
{
    [TestFixture]
    public class LoggerTests
    {
        private MemoryTarget _target;

        [SetUp]
        public void LogToMemory()
        {
            _target = new MemoryTarget { Layout = "${level}|${logger}|${message}|${callsite:includeNamespace=false}" };
            var config = new LoggingConfiguration();
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, _target);
            LogManager.Configuration = config;
            SiCLogger.SetGlobalInformation(false, "Product");
        }

        [TearDown]
        public void ResetLogging()
        {
            LogManager.Configuration = null;
            SiCLogger.SetGlobalInformation(false, null);
        }

        [Test]
        public void ErrorGoesToTheProductLoggerWithItsCaller()
        {
            SiCLogger.Error("disk full");

            Assert.That(_target.Logs.Single(), Does.StartWith("Error|Product|disk full|"));
            Assert.That(_target.Logs.Single(), Does.EndWith(nameof(ErrorGoesToTheProductLoggerWithItsCaller)));
        }

        [Test]
        public void LevelsBelowTheConfiguredThresholdAreDropped()
        {
            SiCLogger.Trace("hidden");
            SiCLogger.Warning("shown");

            Assert.That(_target.Logs.Single(), Does.StartWith("Warn|Product|shown"));
            Assert.That(SiCLogger.GetGlobalThresholdSiEDebugReason(), Is.EqualTo(SiEDebugReason.Debug));
        }

        [Test]
        public void DeveloperMessagesOnlyWithDevelopmentLogging()
        {
            SiCLogger.DevError("first");
            SiCLogger.SetGlobalInformation(true, "Product");
            SiCLogger.DevError("second");

            Assert.That(_target.Logs.Single(), Does.StartWith("Error|Product|second"));
        }

        [Test]
        public void NamedLoggerAndOffLevel()
        {
            SiCLogger.LogWithLoggerName(SiELogLevel.Info, "Portal", "entered");
            SiCLogger.LogWithLoggerName(SiELogLevel.Off, "Portal", "never");

            Assert.That(_target.Logs.Single(), Does.StartWith("Info|Portal|entered"));
        }

        [Test]
        public void MemberFormatWritesAListWithANullItem()
        {
            var text = SiCMessageMemberFormat.MemberToString(new List<string> { "crown", null });

            Assert.That(text, Does.Contain("crown"));
        }

        public class Restoration
        {
            public System.Version Version;
        }

        [Test]
        public void MemberFormatWritesAnObjectMemberThatDiffersFromItsDefault()
        {
            var text = SiCMessageMemberFormat.MemberToString(new Restoration { Version = new System.Version(1, 2) });

            Assert.That(text, Does.Contain("Version = 1.2"));
        }

        [Test]
        public void WithoutProductNameTheDefaultLoggerIsUsedAndNothingConfiguredMeansNone()
        {
            SiCLogger.SetGlobalInformation(false, null);
            SiCLogger.Info("started");
            LogManager.Configuration = new LoggingConfiguration();

            Assert.That(_target.Logs.Single(), Does.StartWith("Info|FenraNo|started"));
            Assert.That(SiCLogger.GetGlobalThresholdSiEDebugReason(), Is.EqualTo(SiEDebugReason.None));
        }
    }
}
