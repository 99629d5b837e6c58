using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Brarario.AppSetup.models;
using Brarario.AppSetup.viewmodels;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using NUnit.Framework;

namespace Setup.Tests
{
    /// <summary>
    /// The wizard pages that need no Burn engine, on a model that the test fills.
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
    }
}
