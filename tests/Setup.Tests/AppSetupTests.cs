using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Brarario.AppSetup.models;
using Brarario.AppSetup.viewmodels;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using NUnit.Framework;

namespace Setup.Tests
{
    /// <summary>
    /// The wizard pages that need no Burn engine, on a model that the test fills; the model and the
    /// page list on an engine that answers Detect as Burn does; the BA's config against its assemblies.
    /// </summary>
    [TestFixture]
    public class AppSetupTests
    {
        private AppBAModel appBAModel;

        [SetUp]
        public void RegisterModel()
        {
            appBAModel = (AppBAModel)FormatterServices.GetUninitializedObject(typeof(AppBAModel));
            SimpleIoc.Default.Reset();
            SimpleIoc.Default.Register(() => appBAModel);
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
        }

        [Test]
        public void ChosenLanguageBecomesTheSetupLanguage()
        {
            var languageSelection = new LanguageSelectionViewModel();
            Assert.That(languageSelection.SetupLanguages.Select(l => l.Name),
                Is.EqualTo(new[] { "de-DE", "en-GB", "en-US", "fr-FR", "it-IT", "es-ES" }));
            Assert.That(languageSelection.SetupLanguages.Single(l => l.IsSelected).Name, Is.EqualTo(appBAModel.SetupLanguage));

            languageSelection.UpdateLanguageCommand.Execute("fr-FR");
            Assert.That(appBAModel.SetupLanguage, Is.EqualTo("fr-FR"));
            Assert.That(Brarario.AppSetup.resources.AppBA.Culture, Is.EqualTo(CultureInfo.GetCultureInfo("fr-FR")));
            Assert.That(languageSelection.Button1Text, Is.EqualTo(Brarario.AppSetup.resources.AppBA.NEXT_BUTTONCONTENT));
        }

        [Test]
        public void LicenceMustBeAcceptedBeforeNext()
        {
            appBAModel.SetupLanguage = "it-IT";
            var licenseAgreement = new LicenseAgreementViewModel();
            licenseAgreement.LoadedCommand.Execute(null);
            Assert.That(licenseAgreement.Document, Does.StartWith(@"{\rtf1"));
            Assert.That(licenseAgreement.Button1IsEnabled, Is.False);

            licenseAgreement.CheckboxCommand.Execute(true);
            Assert.That(licenseAgreement.Button1IsEnabled, Is.True);
            licenseAgreement.CheckboxCommand.Execute(false);
            Assert.That(licenseAgreement.Button1IsEnabled, Is.False);
        }

        [Test]
        public void ReinstallIsKnownOnceTheModelIsBuilt()
        {
            appBAModel = new AppBAModel(InstallOverPresentPackage());
            Assert.That(appBAModel.DetectFinished, Is.True);
            Assert.That(appBAModel.IsReinstall, Is.True);
        }

        [Test]
        public void PresentPrerequisiteAloneIsNoReinstall()
        {
            appBAModel = new AppBAModel(InstallOverPresentPackage(PackageState.Absent));
            Assert.That(appBAModel.DetectFinished, Is.True);
            Assert.That(appBAModel.IsReinstall, Is.False);
        }

        [Test, Platform(Exclude = "Mono", Reason = "AppBAViewModel holds WPF types (PresentationCore), which Mono lacks")]
        public void ReinstallLeavesOutTheFolderPage()
        {
            appBAModel = new AppBAModel(InstallOverPresentPackage());
            Assert.That(new AppBAViewModel().Dialogs.Select(d => d.GetType()), Is.EqualTo(new[] { typeof(LanguageSelectionViewModel),
                typeof(LicenseAgreementViewModel), typeof(ProgressViewModel), typeof(ResultViewModel) }));
        }

        [Test]
        public void ConfigRedirectsEveryReferencedCommonServiceLocator()
        {
            var folder = TestContext.CurrentContext.TestDirectory;
            XNamespace asm = "urn:schemas-microsoft-com:asm.v1";
            var dependentAssembly = XDocument.Load(Path.Combine(folder, "BootstrapperCore.config")).Descendants(asm + "dependentAssembly")
                .Single(d => (string)d.Element(asm + "assemblyIdentity").Attribute("name") == "CommonServiceLocator");
            var redirect = dependentAssembly.Element(asm + "bindingRedirect");
            var oldVersions = ((string)redirect.Attribute("oldVersion")).Split('-').Select(Version.Parse).ToArray();
            var shipped = AssemblyName.GetAssemblyName(Path.Combine(folder, "CommonServiceLocator.dll"));
            Assert.That(Version.Parse((string)redirect.Attribute("newVersion")), Is.EqualTo(shipped.Version));
            Assert.That((string)dependentAssembly.Element(asm + "assemblyIdentity").Attribute("publicKeyToken"),
                Is.EqualTo(string.Concat(shipped.GetPublicKeyToken().Select(b => b.ToString("x2")))));

            var referenced = Directory.GetFiles(folder, "*.dll").SelectMany(f => Assembly.ReflectionOnlyLoadFrom(f).GetReferencedAssemblies())
                .Where(r => r.Name == "CommonServiceLocator").Select(r => r.Version).ToList();
            Assert.That(referenced, Is.Not.Empty.And.All.InRange(oldVersions[0], oldVersions[1]));
        }

        /// <summary>
        /// What Burn's managed host hands the BA for an install run: the command and the engine, on a machine with
        /// .NET Framework 4.8 and the product's MSI in the given state.
        /// </summary>
        private static BootstrapperApplication InstallOverPresentPackage(PackageState msiState = PackageState.Present)
        {
            var appBA = new BurnHostedBA();
            object command = new Command();
            typeof(Command).GetField("action", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, LaunchAction.Install);
            typeof(BootstrapperApplication).GetProperty("Command").SetValue(appBA, command);
            typeof(BootstrapperApplication).GetProperty("Engine").SetValue(appBA, Activator.CreateInstance(typeof(Engine),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new PresentPackageEngine { AppBA = appBA, MsiState = msiState } }, null));
            return appBA;
        }

        /// <summary>
        /// A bootstrapper application without AppBA's WPF window, which Mono cannot load.
        /// </summary>
        private class BurnHostedBA : BootstrapperApplication
        {
            protected override void Run() { }
        }

        /// <summary>
        /// Burn's engine as the BA sees it, with the prerequisite present: Detect answers later, on its own thread.
        /// </summary>
        private class PresentPackageEngine : IBootstrapperEngine
        {
            private const int E_NOTFOUND = unchecked((int)0x80070490);

            public IBootstrapperApplication AppBA;
            public PackageState MsiState;

            public void Detect(IntPtr hwndParent)
            {
                new Thread(() =>
                {
                    Thread.Sleep(100);
                    AppBA.OnDetectPackageComplete("NetFx48Web", 0, PackageState.Present);
                    AppBA.OnDetectPackageComplete("inLabModel_Msi_x64", 0, MsiState);
                    AppBA.OnDetectComplete(0);
                }).Start();
            }

            public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue) { return E_NOTFOUND; }
            public int GetVariableNumeric(string wzVariable, out long pllValue) { pllValue = 0; return E_NOTFOUND; }
            public int GetVariableVersion(string wzVariable, out long pqwValue) { pqwValue = 0; return E_NOTFOUND; }
            public void GetPackageCount(out int pcPackages) { pcPackages = 2; }
            public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotSupportedException(); }
            public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotSupportedException(); }
            public void EvaluateCondition(string wzCondition, out bool pf) { throw new NotSupportedException(); }
            public void Log(LogLevel level, string wzMessage) { }
            public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) { throw new NotSupportedException(); }
            public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) { throw new NotSupportedException(); }
            public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { throw new NotSupportedException(); }
            public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { throw new NotSupportedException(); }
            public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { throw new NotSupportedException(); }
            public void SetVariableNumeric(string wzVariable, long llValue) { throw new NotSupportedException(); }
            public void SetVariableString(string wzVariable, IntPtr wzValue) { throw new NotSupportedException(); }
            public void SetVariableVersion(string wzVariable, long qwValue) { throw new NotSupportedException(); }
            public void CloseSplashScreen() { }
            public void Plan(LaunchAction action) { throw new NotSupportedException(); }
            public int Elevate(IntPtr hwndParent) { throw new NotSupportedException(); }
            public void Apply(IntPtr hwndParent) { throw new NotSupportedException(); }
            public void Quit(int dwExitCode) { throw new NotSupportedException(); }
            public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { throw new NotSupportedException(); }
        }
    }
}
