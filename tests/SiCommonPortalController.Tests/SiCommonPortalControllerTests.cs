using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using NUnit.Framework;
using SiCommonPortalInterface;

namespace SiCommonPortalController.Tests
{
    [TestFixture]
    public class SiCPortalStepMenuCommandTests
    {
        [Test]
        public void Execute_RunsTheActionThenHandsOnTheParameterOfAClickCountItem()
        {
            var calls = new System.Collections.Generic.List<string>();
            var command = new SiCPortalStepMenuCommand { Type = SiEPortalStepMenuItemFunction.CheckClickCount, IsSelectable = true };
            command.ExecuteAsyncCommand = (type, selectable) => { calls.Add("action " + type); return Task.FromResult(0); };
            command.ExecuteCommandWithObject += (type, selectable, parameter) => calls.Add("object " + parameter);

            command.Execute(3);

            Assert.That(calls, Is.EqualTo(new[] { "action CheckClickCount", "object 3" }));
        }

        [Test]
        public void Execute_OtherItem_OnlyRunsTheAction()
        {
            var calls = 0;
            var command = new SiCPortalStepMenuCommand { Type = SiEPortalStepMenuItemFunction.Back };
            command.ExecuteAsyncCommand = (type, selectable) => { calls++; return Task.FromResult(0); };
            command.ExecuteCommandWithObject += (type, selectable, parameter) => calls += 10;

            command.Execute(null);

            Assert.That(calls, Is.EqualTo(1));
        }
    }

    /// <summary>
    /// The check and load of the portal client bundled in "Connect" beside the controller, into a portal folder of the test.
    /// </summary>
    [TestFixture]
    public class SiCPortalAssemblyManagerTests
    {
        private string folder;
        private string bundled;

        [SetUp]
        public void CreateFolder()
        {
            folder = Path.Combine(Path.GetTempPath(), "PortalFolder" + Guid.NewGuid().ToString("N"));
            bundled = Path.Combine(Path.GetDirectoryName(typeof(SiCPortalStepMenuCommand).Assembly.Location), "Connect", SiCPortalAssemblyManager.PortalClientFileName);
        }

        [TearDown]
        public void DeleteFolder()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        [Test]
        public void LoadAssembly_BundledClient_IsCopiedWithItsPlugInCheckedAndLoaded()
        {
            var manager = new SiCPortalAssemblyManager(folder, SiCPortalAssemblyManager.PortalClientFileName, true);

            Assert.That(manager.LoadAssembly(), Is.EqualTo(SiCPortalAssemblyManager.LoadAssemblyStates.Successful));
            Assert.That(manager.UsedAssembly.GetType(SiCPortalAssemblyManager.PortalManagerHubName), Is.Not.Null);
            Assert.That(File.Exists(Path.Combine(folder, "Evvovik.PortalClient@FenteVex.dll")), Is.True);
        }

        [Test]
        public void LoadAssembly_TamperedClient_IsReplacedByTheBundledOne()
        {
            Directory.CreateDirectory(folder);
            var local = Path.Combine(folder, SiCPortalAssemblyManager.PortalClientFileName);
            File.WriteAllBytes(local, new byte[] { 0x4D, 0x5A, 1, 2, 3 });
            var manager = new SiCPortalAssemblyManager(folder, SiCPortalAssemblyManager.PortalClientFileName);

            Assert.That(manager.LoadAssembly(), Is.EqualTo(SiCPortalAssemblyManager.LoadAssemblyStates.Successful));
            Assert.That(File.ReadAllBytes(local), Is.EqualTo(File.ReadAllBytes(bundled)));
        }

        [Test]
        public void Constructor_ClientMissingEverywhere_Throws()
        {
            Assert.Throws<FileNotFoundException>(() => new SiCPortalAssemblyManager(folder, "Missing.PortalClient.dll"));
        }
    }

    /// <summary>
    /// The registry helper under Mono's registry (HKEY_CURRENT_USER), in a key of its own.
    /// </summary>
    [TestFixture]
    public class SiCPortalRegistryHelperTests
    {
        private readonly string path = "PortalTests" + Guid.NewGuid().ToString("N");

        [TearDown]
        public void DeleteKey()
        {
            if (Registry.CurrentUser.OpenSubKey(SiCPortalRegistryHelper.basePath + path) != null)
            {
                SiCPortalRegistryHelper.DeleteConfigKey(path);
            }
        }

        [Test]
        public void SetAndGet_CreateTheKeyPathAndReadTheValuesBack()
        {
            SiCPortalRegistryHelper.SetConfigString(SiCPortalRegistryHelper.SiERegistryScope.User, path + "/Portal", "WebServiceUrl", "http://127.0.0.1/");
            SiCPortalRegistryHelper.SetConfigBool(SiCPortalRegistryHelper.SiERegistryScope.User, path + "/Portal", "AutoLogon", true);

            Assert.That(SiCPortalRegistryHelper.GetConfigString(SiCPortalRegistryHelper.SiERegistryScope.User, path + "/Portal", "WebServiceUrl", null), Is.EqualTo("http://127.0.0.1/"));
            Assert.That(SiCPortalRegistryHelper.GetConfigBool(SiCPortalRegistryHelper.SiERegistryScope.User, path + "/Portal", "AutoLogon", false), Is.True);
        }

        [Test]
        public void Get_MissingKey_GivesTheDefault()
        {
            Assert.That(SiCPortalRegistryHelper.GetConfigInt(SiCPortalRegistryHelper.SiERegistryScope.User, path + "/None", "Value", 7), Is.EqualTo(7));
        }

        [Test]
        public void GetConfigBool_OnlyOneIsTrue()
        {
            SiCPortalRegistryHelper.SetConfigInt(SiCPortalRegistryHelper.SiERegistryScope.User, path, "Flag", 2);

            Assert.That(SiCPortalRegistryHelper.GetConfigBool(SiCPortalRegistryHelper.SiERegistryScope.User, path, "Flag", true), Is.False);
        }
    }
}
