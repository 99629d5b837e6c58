using System;
using System.Collections.Generic;
using Brarario.Setup.Launcher;
using GALRALIX.CADCAM.Setup.Launcher;
using GALRALIX.CADCAM.Setup.Launcher.Enums;
using Microsoft.Win32;
using NUnit.Framework;

namespace Setup.Tests
{
    [TestFixture]
    public class CadCamLauncherTests
    {
        private readonly Guid prereqGuid = Guid.NewGuid();

        private string markerKey
        {
            get { return RegistryHelper.REG_SIRONASETUPKEY + "\\" + prereqGuid; }
        }

        [TearDown]
        public void RemoveMarker()
        {
            Registry.CurrentUser.DeleteSubKeyTree(markerKey, false);
        }

        private List<string> runChecks(CheckModel checkModel)
        {
            var raised = new List<string>();
            checkModel.PrerequisitesInstall += (s, e) => raised.Add("PrerequisitesInstall");
            checkModel.PrerequisitesInstallSuccess += (s, e) => raised.Add("PrerequisitesInstallSuccess");
            checkModel.PrerequisitesInstallFailed += (s, e) => raised.Add("PrerequisitesInstallFailed");
            checkModel.RestartRequired += (s, e) => raised.Add("RestartRequired");
            checkModel.VerifyError += (s, e) => raised.Add("VerifyError");
            checkModel.CheckFinished += (s, e) => raised.Add("CheckFinished");
            checkModel.RunChecks();
            return raised;
        }

        [Test]
        public void PrerequisitesAreInstalledOnceThenSetupFilesAreVerified()
        {
            using (var scripts = new UpdateScripts())
            {
                scripts.Write(1, "exit 0");
                scripts.Write(4, "exit 0");
                scripts.Write(5, "exit 0");
                Assert.That(runChecks(new CheckModel(Displaymode.normal, prereqGuid)),
                    Is.EqualTo(new[] { "PrerequisitesInstall", "PrerequisitesInstallSuccess", "VerifyError" }));
            }
            Assert.That(Registry.CurrentUser.OpenSubKey(markerKey), Is.Not.Null);
            Assert.That(runChecks(new CheckModel(Displaymode.normal, prereqGuid)), Is.EqualTo(new[] { "VerifyError" }));
        }

        [Test]
        public void PrerequisiteAskingForRebootStopsTheChecks()
        {
            var checkModel = new CheckModel(Displaymode.normal, prereqGuid);
            using (var scripts = new UpdateScripts())
            {
                scripts.Write(1, "exit 1");
                Assert.That(runChecks(checkModel), Is.EqualTo(new[] { "PrerequisitesInstall", "RestartRequired" }));
            }
            Assert.That(checkModel.RebootNeeded, Is.True);
            Assert.That(Registry.CurrentUser.OpenSubKey(markerKey), Is.Null);
        }

        [Test]
        public void MissingPrerequisiteScriptFailsTheInstall()
        {
            using (var scripts = new UpdateScripts())
            {
                scripts.Write(1, "exit 0");
                scripts.Write(4, "exit 0");
                Assert.That(runChecks(new CheckModel(Displaymode.normal, prereqGuid)),
                    Is.EqualTo(new[] { "PrerequisitesInstall", "PrerequisitesInstallFailed" }));
            }
            Assert.That(Registry.CurrentUser.OpenSubKey(markerKey), Is.Null);
        }
    }
}
