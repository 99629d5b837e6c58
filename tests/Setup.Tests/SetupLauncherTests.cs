using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Brarario.Setup.Launcher;
using Brarario.Setup.Manager;
using Microsoft.Win32;
using NUnit.Framework;

namespace Setup.Tests
{
    [TestFixture]
    public class SetupLauncherTests
    {
        private const string TestKey = @"SOFTWARE\SetupTests\CADCAM\Setup";

        [TearDown]
        public void RemoveTestKey()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\SetupTests", false);
        }

        [Test]
        public void RebootCounterKeyIsCreatedAndPrunedWhenEmpty()
        {
            using (RegistryKey key = RegistryHelper.CreateOrOpenKey(TestKey))
            {
                key.SetValue(RegistryHelper.REG_REBOOTVALUENAME, 2);
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TestKey, true))
            {
                Assert.That(key.GetValue(RegistryHelper.REG_REBOOTVALUENAME), Is.EqualTo(2));
                Assert.That(RegistryHelper.TryDeleteValue(key, RegistryHelper.REG_REBOOTVALUENAME, true), Is.True);
            }
            Assert.That(Registry.CurrentUser.OpenSubKey(TestKey), Is.Null);
            Assert.That(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\SetupTests\CADCAM"), Is.Not.Null);
        }

        [Test]
        public void KeyWithOtherValuesStaysAfterDelete()
        {
            using (RegistryKey key = RegistryHelper.CreateOrOpenKey(TestKey))
            {
                key.SetValue(RegistryHelper.REG_REBOOTVALUENAME, 1);
                key.SetValue("Other", "x");
                Assert.That(RegistryHelper.TryDeleteValue(key, RegistryHelper.REG_REBOOTVALUENAME, true), Is.True);
                Assert.That(RegistryHelper.TryDeleteValue(key, "Missing", true), Is.True);
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TestKey))
            {
                Assert.That(key.GetValueNames(), Is.EqualTo(new[] { "Other" }));
            }
        }

        [Test]
        public void SetupChecksRecogniseUnsupportedSystems()
        {
            Assert.That(SetupChecks.IsRemoteSession("RDP-Tcp#3"), Is.True);
            Assert.That(SetupChecks.IsRemoteSession("Console"), Is.False);
            Assert.That(SetupChecks.IsRemoteSession(null), Is.False);
            Assert.That(SetupChecks.IsWindows7RTM(new Version(6, 1, 7600)), Is.True);
            Assert.That(SetupChecks.IsWindows7RTM(new Version(6, 1, 7601)), Is.False);
            Assert.That(SetupChecks.IsWindows7RTM(new Version(10, 0, 19045)), Is.False);
        }

        [Test]
        public void SetupChecksFindTheBundleAndMeasureTheSpace()
        {
            string dir = Path.Combine(Path.GetTempPath(), "SetupTests-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            try
            {
                Assert.That(SetupChecks.HasBundle(dir), Is.False);
                File.WriteAllBytes(Path.Combine(dir, "cba.exe"), new byte[10]);
                File.WriteAllBytes(Path.Combine(dir, "sub", "payload.msi"), new byte[5]);
                Assert.That(SetupChecks.HasBundle(dir), Is.True);
                Assert.That(SetupChecks.GetFolderSize(dir), Is.EqualTo(15));
                Assert.That(SetupChecks.HasFreeSpace(dir, 15), Is.True);
                Assert.That(SetupChecks.HasFreeSpace(dir, long.MaxValue), Is.False);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Test]
        public void NamedEventIsFoundOnceCreatedAndWaitTimesOutOtherwise()
        {
            Assert.That(NamedEvents.OpenOrWait("SetupTests-missing", 100), Is.Null);
            using (EventWaitHandle created = NamedEvents.OpenOrCreate("SetupTests-visible", false, EventResetMode.ManualReset))
            using (EventWaitHandle opened = NamedEvents.OpenOrWait("SetupTests-visible", 100))
            {
                Assert.That(opened, Is.Not.Null);
                created.Set();
                Assert.That(opened.WaitOne(0), Is.True);
            }
        }

        [TestCase("exit 1", true)]
        [TestCase("exit 0", false)]
        public void Update1WorkerAsksForRebootOnExitCodeOne(string script, bool rebootRequired)
        {
            using (var scripts = new UpdateScripts())
            {
                var worker = new Update1Worker();
                bool done = false;
                worker.UpdateDone += (sender, args) => done = true;
                worker.DoWork();
                Assert.That(done, Is.False, "no script, no update");

                scripts.Write(1, script);
                worker.DoWork();
                Assert.That(done, Is.True);
                Assert.That(worker.RebootRequired, Is.EqualTo(rebootRequired));
            }
        }
    }

    /// <summary>
    /// Scripts\UpdateN.cmd beside the launcher, and a cmd.exe for this test run that runs the
    /// script named after /c and returns its exit code.
    /// </summary>
    internal class UpdateScripts : IDisposable
    {
        private readonly string scriptDir = Path.Combine(Path.GetDirectoryName(typeof(Update1Worker).Assembly.Location), "Scripts");
        private readonly string binDir = Path.Combine(Path.GetTempPath(), "SetupTests-" + Guid.NewGuid());
        private readonly string path = Environment.GetEnvironmentVariable("PATH");

        public UpdateScripts()
        {
            Directory.CreateDirectory(binDir);
            Directory.CreateDirectory(scriptDir);
            string cmd = Path.Combine(binDir, "cmd.exe");
            File.WriteAllText(cmd, "#!/bin/sh\nsh \"$(echo \"$2\" | tr '\\\\' /)\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + cmd).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", binDir + ":" + path);
        }

        public void Write(int update, string script)
        {
            File.WriteAllText(Path.Combine(scriptDir, "Update" + update + ".cmd"), script + "\n");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Directory.Delete(binDir, true);
            Directory.Delete(scriptDir, true);
        }
    }
}
