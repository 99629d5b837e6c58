using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GALRALIX.CADCAM.Setup.Analytics;
using GALRALIX.CADCAM.Setup.Analytics.Data;
using GALRALIX.CADCAM.Setup.Analytics.Messages;
using Newtonsoft.Json;
using NUnit.Framework;
using WelsaZo.Base.Capsel;
using WelsaZo.Engine.DataExtension;
using WelsaZo.Engine.SetupCollector;

namespace WelsaZo.Engine.Tests
{
    /// <summary>
    /// Setup logs written by the test as the setup stages write them. SetupDataReader asks WMI for the
    /// machine maker, which Mono does not implement, so the reader's tests run on Windows only.
    /// </summary>
    [TestFixture]
    public class SetupDataTests
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 10, 0, 0, DateTimeKind.Utc);
        private static readonly string LogFile = Path.Combine(SetupAnalytics.LogDirectory, "tests.log");

        private static string Line(Guid session, int second, string phase, string stage, object data)
        {
            return JsonConvert.SerializeObject(new
            {
                SessionID = session, Phase = phase, Stage = stage, ShortProductName = "PC", UtcTimestamp = Start.AddSeconds(second),
                DataType = data?.GetType().FullName, Data = data
            });
        }

        private static void WriteLog(params string[] lines)
        {
            Directory.CreateDirectory(SetupAnalytics.LogDirectory);
            File.WriteAllLines(LogFile, lines);
        }

        private static string[] StartLines(Guid session)
        {
            return new[]
            {
                Line(session, 0, "Startup", "SetupLauncher", new ProductInfoData("\"C:\\Users\\" + Environment.UserName + "\\Setup.exe\" /s", "4.2.1.0", "Product", "5.1.0.1234", @"C:\Media")),
                Line(session, 1, "Environment", "SetupLauncher", new EnvironmentData { UserDomainName = "PC1", MachineName = "PC1", UserInteractive = true })
            };
        }

        private static string[] InstallLog(Guid session)
        {
            return StartLines(session).Concat(new[]
            {
                Line(session, 2, "BundleInfo", "CustomBA", new BundleInfoData { BundleAction = "Install", BundleDisplayName = "Product SW 5.1 Build 1234" }),
                Line(session, 3, "BeginProgress", "CustomBA", null),
                Line(session, 4, "BeginPackage_PC_Msi_x64", "CustomBA", null),
                Line(session, 10, "FinalResult", "CustomBA", new ErrorCodeData { ErrorCode = 0 })
            }).ToArray();
        }

        [TearDown]
        public void DeleteLog()
        {
            File.Delete(LogFile);
        }

        [Test]
        public void SetupLogIsReadWithItsTimesAndData()
        {
            var session = Guid.NewGuid();
            WriteLog(InstallLog(session));

            var messages = new SetupAnalytics().AnalyseLog(Process.GetCurrentProcess().Id).ToList();

            Assert.That(messages.Select(m => m.SessionID).Distinct(), Is.EqualTo(new[] { session }));
            Assert.That(messages.Select(m => m.Phase + "/" + m.Stage).Last(), Is.EqualTo("FinalResult/CustomBA"));
            Assert.That(messages.Last().UtcTimestamp, Is.EqualTo(Start.AddSeconds(10)));
            Assert.That(((ProductInfoData)messages[0].Data).ProductVersion, Is.EqualTo("5.1.0.1234"));
            Assert.That(((BundleInfoData)messages[2].Data).BundleAction, Is.EqualTo("Install"));
            Assert.That(messages[3].DataType, Is.EqualTo(typeof(object)));
        }

        [Test]
        public void FinalResultWithoutAnErrorCodeIsNoAbort()
        {
            var log = new List<BaseMessage> { new BaseMessage(Guid.NewGuid(), "FinalResult", "CustomBA", "PC", new BundleInfoData()) };

            Assert.That(log.SetupAborted(out bool hasData), Is.False);
            Assert.That(hasData, Is.False);
        }

        [Test, Platform(Exclude = "Mono", Reason = "WMI (System.Management) is not implemented on Mono")]
        public void InstallLogGivesElevenStageEntries()
        {
            WriteLog(InstallLog(Guid.NewGuid()));

            var entries = new SetupDataReader().GetAnalyticsEntries(null).ToList();

            Assert.That(entries, Has.Count.EqualTo(11));
            Assert.That(entries.Select(e => e.logtype + "/" + e.actiontype + "/" + e.subtype).Distinct(), Is.EqualTo(new[] { "Setup/Install/Interactive" }));
            var stages = entries.Select(e => (PhaseInfo_Ms)((SetupCapsel)e.data).setup_stage).ToList();
            Assert.That(stages.Select(s => s.name), Is.EqualTo(new[] { "Prerequisites", "Summary", "MV Bluefox", "Connect Center", "HW White List",
                "Product", "Mill Import", "TLibBio", "BlockDB", "ProcessDb", "Verify Checksum" }));
            Assert.That(stages[1].duration, Is.EqualTo(10000));
            Assert.That(stages[1].state, Is.EqualTo("Completed"));
            Assert.That(stages[5].duration, Is.EqualTo(6000));
            Assert.That(stages[6].state, Is.EqualTo("Skipped"));
            var capsel = (SetupCapsel)entries[0].data;
            Assert.That(capsel.prod_ver, Is.EqualTo("5.1.0.1234"));
            Assert.That(capsel.cmd_line, Does.Not.Contain(Environment.UserName));
        }

        [Test, Platform(Exclude = "Mono", Reason = "WMI (System.Management) is not implemented on Mono")]
        public void PrerequisitesOnlyLogGivesEntries()
        {
            var session = Guid.NewGuid();
            WriteLog(StartLines(session).Concat(new[]
            {
                Line(session, 2, "PrerequisitesMissing", "SetupLauncher", null),
                Line(session, 3, "PrerequisitesInstallError", "SetupLauncher", null),
                Line(session, 4, "PrerequisitesResult", "SetupLauncher", new ErrorCodeData { ErrorCode = 0x642 })
            }).ToArray());

            var entries = new SetupDataReader().GetAnalyticsEntries(null).ToList();

            Assert.That(entries, Has.Count.EqualTo(11));
            Assert.That(entries[0].actiontype, Is.EqualTo("PreReq"));
            Assert.That(((SetupCapsel)entries[0].data).setup_stage.state, Is.EqualTo("Missing-Canceled"));
            Assert.That(((SetupCapsel)entries[1].data).setup_stage.state, Is.EqualTo("Aborted"));
        }
    }
}
