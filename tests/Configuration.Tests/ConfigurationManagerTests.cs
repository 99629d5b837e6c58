using System;
using System.IO;
using Microsoft.Win32;
using NUnit.Framework;
using FenraNo;
using SiConfiguration;

namespace Configuration.Tests
{
    /// <summary>
    /// InitInstance takes the product from the process name, which is no product in a test run,
    /// so the fixture sets product, version and store folder as InitInstance would.
    /// </summary>
    [TestFixture]
    public class ConfigurationManagerTests
    {
        private const string Company = "Configuration.Tests";
        private static SiCConfigurationManagerBase Config => SiCConfigurationManagerBase.Instance;
        private static SiCJsonConfigHelper Json => SiCJsonConfigHelper.Instance;
        private string folder;
        private string exeConfig;

        [OneTimeSetUp]
        public void InitStore()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + Company, false);
            folder = Path.Combine(Path.GetTempPath(), "Configuration.Tests." + Guid.NewGuid().ToString("N"));
            exeConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "inLab CAMWin10.exe.config");
            Config.Product = "ePROD_InLabStack";
            Config.Version = "5.2.1.7";
            Config.UseVersionSpecificSettings = true;
            SiCRegistryHelper.CompanyKey = Company;
            Json.ConfigurationFilePath = folder;
            Json.InitJsonConfiguration();
        }

        [OneTimeTearDown]
        public void DropStore()
        {
            Json.Deinitialize();
            Directory.Delete(folder, true);
            File.Delete(exeConfig);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + Company, false);
        }

        [Test]
        public void InitInstanceRefusesAProcessThatIsNoProduct()
        {
            Assert.Throws<ArgumentException>(() => SiCConfigurationManagerBase.InitInstance("5.2.1.7"));
        }

        [Test]
        public void ReadsJsonFirstAndCopiesRegistryValuesIntoJson()
        {
            SiCRegistryHelper.SetConfigInt(SiCRegistryHelper.SiERegistryScope.User, "UI/LiveView", "Zoom", 7);
            SiCRegistryHelper.SetConfigInt(SiCRegistryHelper.SiERegistryScope.User, "UI/LiveView", "Speed", 3);
            Config.SetConfigInt(SiEConfigScope.User, SiEConfigSection.LiveView, "Speed", 5);

            Assert.That(Config.GetConfigInt(SiEConfigScope.User, SiEConfigSection.LiveView, "Zoom", 0), Is.EqualTo(7));
            Assert.That(Json.GetConfigValue("UI/LiveView/Zoom", SiEConfigScope.User), Is.EqualTo("7"));
            Assert.That(Config.GetConfigInt(SiEConfigScope.User, SiEConfigSection.LiveView, "Speed", 0), Is.EqualTo(5));
            Assert.That(Config.GetConfigString(SiEConfigScope.User, SiEConfigSection.LiveView, "Mode", "auto"), Is.EqualTo("auto"));
            Assert.That(Config.GetConfigString(SiEConfigScope.User, SiEConfigSection.LiveView, "Mode", "other"), Is.EqualTo("auto"));
        }

        [Test]
        public void BoolsReadZeroAndFalseAsFalse()
        {
            Config.SetConfigString(SiEConfigScope.User, SiEConfigSection.ToolAid, "Zero", "0");
            Config.SetConfigString(SiEConfigScope.User, SiEConfigSection.ToolAid, "Word", "FALSE");
            Config.SetConfigString(SiEConfigScope.User, SiEConfigSection.ToolAid, "Yes", "yes");

            Assert.That(Config.GetConfigBool(SiEConfigScope.User, SiEConfigSection.ToolAid, "Zero", true), Is.False);
            Assert.That(Config.GetConfigBool(SiEConfigScope.User, SiEConfigSection.ToolAid, "Word", true), Is.False);
            Assert.That(Config.GetConfigBool(SiEConfigScope.User, SiEConfigSection.ToolAid, "Yes", false), Is.True);
        }

        [Test]
        public void VersionSpecificValuesGoUnderTheVersion()
        {
            Config.IsBeta = true;
            Config.SetConfigBool(SiEConfigScope.User, SiEConfigSection.Help, "Tips", "Shown", true, true, 3, true);
            Config.SetConfigInt(SiEConfigScope.User, SiEConfigSection.Help, "Tips", "Count", 4, true);
            Config.UseVersionSpecificSettings = false;
            Config.SetConfigInt(SiEConfigScope.User, SiEConfigSection.Help, "Tips", "Plain", 1, true);
            Config.UseVersionSpecificSettings = true;

            Assert.That(Json.GetConfigValue("UI/Help/5.2/1/Beta/Tips/Shown", SiEConfigScope.Version), Is.EqualTo("True"));
            Assert.That(Json.GetConfigValue("UI/Help/5.2/Tips/Count", SiEConfigScope.Version), Is.EqualTo("4"));
            Assert.That(Json.GetConfigValue("UI/Help/Tips/Plain", SiEConfigScope.Version), Is.EqualTo("1"));
            Assert.That(Config.GetConfigInt(SiEConfigScope.User, SiEConfigSection.Help, "Tips", "Count", 0, true, false), Is.EqualTo(0));
        }

        [Test]
        public void CleaningASectionDropsItsValues()
        {
            Config.SetConfigString(SiEConfigScope.User, SiEConfigSection.Sounds, "Click", "on");
            Assert.That(Config.HasRegistryKeyAnyValue(SiEConfigScope.User, SiEConfigSection.Sounds), Is.True);

            Config.CleanConfigurationSection(SiEConfigScope.User, SiEConfigSection.Sounds);

            Assert.That(Config.HasRegistryKeyAnyValue(SiEConfigScope.User, SiEConfigSection.Sounds), Is.False);
            Assert.That(Json.GetConfigValue("UI/Sounds/Click", SiEConfigScope.User), Is.Null);
        }

        [Test]
        public void StoreIsWrittenAndReadBack()
        {
            Config.SetConfigString(SiEConfigScope.System, SiEConfigSection.Debug, "Trace", "full");
            Assert.That(Json.Deinitialize(), Is.True);
            Json.InitJsonConfiguration();

            var value = Json.GetConfigObject("Debug/Trace", SiEConfigScope.System) as SiCConfigurationValue;
            Assert.That(value?.Value, Is.EqualTo("full"));
            Assert.That(File.ReadAllText(Path.Combine(folder, "Common", "GUI", "config.System.ui.json")), Does.Contain("SiCConfigurationArray:#SiConfiguration"));
        }

        [Test]
        public void ReadingTheStoreAgainKeepsItsValues()
        {
            Json.SetConfigValue("Debug/Level", "3", SiEConfigScope.System);
            Json.Deinitialize();
            Json.InitJsonConfiguration();
            Json.InitJsonConfiguration();

            var value = Json.GetConfigObject("Debug/Level", SiEConfigScope.System) as SiCConfigurationValue;
            Assert.That(value?.Value, Is.EqualTo("3"));
        }

        [Test]
        public void AValueChangedAfterReadingTheStoreIsSaved()
        {
            Json.SetConfigValue("Debug/Mode", "1", SiEConfigScope.System);
            Json.Deinitialize();
            Json.InitJsonConfiguration();
            Json.SetConfigValue("Debug/Mode", "2", SiEConfigScope.System);
            Json.Deinitialize();
            Json.InitJsonConfiguration();

            var value = Json.GetConfigObject("Debug/Mode", SiEConfigScope.System) as SiCConfigurationValue;
            Assert.That(value?.Value, Is.EqualTo("2"));
        }

        [Test]
        public void LicenceAgreementIsAcceptedPerVersionOrThroughTheRegistry()
        {
            Json.SetConfigValue("Culture", "en-US", SiEConfigScope.App);
            Assert.That(Config.GetLicenseAgreementAccepted(), Is.False);

            Config.SetLicenseAgreementAccepted(true);
            Assert.That(Config.GetLicenseAgreementAccepted(), Is.True);

            Config.Version = "5.3.0.0";
            Assert.That(Config.GetLicenseAgreementAccepted(), Is.False);

            SiCRegistryHelper.SetConfigInt(SiCRegistryHelper.SiERegistryScope.User, "UI/MainWindow", "LicenseAgreementAccepted", 1);
            Assert.That(Config.GetLicenseAgreementAccepted(), Is.True);
            Assert.That(Config.GetRegion(), Is.EqualTo("276"));
            Config.Version = "5.2.1.7";
        }

        [Test]
        public void SettingsComeFromTheProductExeConfig()
        {
            File.WriteAllText(exeConfig, "<configuration><applicationSettings><SiInLabStackGUI.Properties.Settings>" +
                "<setting name='Configuration'><value>Release</value></setting>" +
                "<setting name='Theme'><value>Dark</value></setting>" +
                "</SiInLabStackGUI.Properties.Settings></applicationSettings></configuration>");

            Assert.That(Config.GetSetting("Theme"), Is.EqualTo("Dark"));
            Assert.That(Json.GetConfigValue("Theme", SiEConfigScope.App), Is.EqualTo("Dark"));
            Assert.That(Config.GetReleaseState(), Is.EqualTo("Release"));
            Assert.That(Config.GetSetting("Missing"), Is.Empty);

            File.Delete(exeConfig);
            Assert.That(Config.GetReleaseState(), Is.EqualTo("Beta"));
        }
    }
}
