/*
 * Lets the user choose the setup language and switches the localized strings of the whole setup to
 * it. On construction it resolves the shared AppBAModel through the service locator and builds six
 * languages. It preselects the one whose name equals the installed UI culture, or en-US when none
 * does, and writes that name to AppBAModel.SetupLanguage and the resources.AppBA culture.
 * UpdateLanguageCommand repeats those two writes, refreshes this dialog's texts and broadcasts an
 * "updateResources" notification that the other dialog view models handle. NextDialogCommand makes
 * the dialog listed after this one current in AppBAViewModel.
 */
using Brarario.AppSetup.models;
using Microsoft.Practices.ServiceLocation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Globalization;

namespace Brarario.AppSetup.viewmodels
{
    public class LanguageSelectionViewModel : ViewModelBase, IDialogViewModelBase
    {
        private string labelText = string.Empty;

        private string button1Text = string.Empty;

        private string stepText = string.Empty;

        private ICommand updateLanguageCommand = null;

        private ICommand nextDialogCommand = null;

        /// <summary>
        /// Shared setup state from the service locator; SetupLanguage written here is read later,
        /// for example to pick the license text.
        /// </summary>
        private AppBAModel appBAModel { get; set; }

        /// <summary>
        /// Resolved only when navigating, not in the constructor.
        /// </summary>
        private AppBAViewModel appBAViewModel { get; set; }

        /// <summary>
        /// Filled once by initLanguages in a fixed order (de-DE, en-GB, en-US, fr-FR, it-IT,
        /// es-ES); the setter is private, so the view can only bind to it.
        /// </summary>
        private ObservableCollection<LanguageModel> setupLanguages = new ObservableCollection<LanguageModel>();

        /// <summary>
        /// Identifies this step among the dialogs held by AppBAViewModel.
        /// </summary>
        public string DialogName { get; } = "LanguageSelection";

        public string LabelText
        {
            get
            {
                return this.labelText;
            }
            set
            {
                if (this.labelText != value)
                {
                    this.labelText = value;
                    RaisePropertyChanged("LabelText");
                }
            }
        }

        public string Button1Text
        {
            get
            {
                return this.button1Text;
            }
            set
            {
                if (this.button1Text != value)
                {
                    this.button1Text = value;
                    RaisePropertyChanged("Button1Text");
                }
            }
        }

        public string StepText
        {
            get
            {
                return this.stepText;
            }
            set
            {
                if (this.stepText != value)
                {
                    this.stepText = value;
                    RaisePropertyChanged("StepText");
                }
            }
        }

        public ObservableCollection<LanguageModel> SetupLanguages
        {
            get
            {
                return this.setupLanguages;
            }
            private set
            {
                if (value != this.setupLanguages)
                {
                    this.setupLanguages = value;
                    RaisePropertyChanged("SetupLanguages");
                }
            }
        }

        /// <summary>
        /// Created on first access and then reused. The command parameter must be a culture name
        /// such as "fr-FR", which is passed unchanged to updateResourceCulture.
        /// </summary>
        public ICommand UpdateLanguageCommand
        {
            get
            {
                if (this.updateLanguageCommand == null)
                {
                    this.updateLanguageCommand = new RelayCommand<string>((p) =>
                    {
                        this.updateResourceCulture(p);
                    });
                }
                return this.updateLanguageCommand;
            }
        }

        /// <summary>
        /// Created on first access and reused, so every binding gets the same command instance.
        /// </summary>
        public ICommand NextDialogCommand
        {
            get
            {
                if (this.nextDialogCommand == null)
                {
                    this.nextDialogCommand = new RelayCommand(this.nextDialog);
                }
                return this.nextDialogCommand;
            }
        }

        public LanguageSelectionViewModel()
        {
            // Must be resolved before initLanguages, which writes SetupLanguage on this model.
            this.appBAModel = ServiceLocator.Current.GetInstance<AppBAModel>();

            this.initLanguages();

            this.updateResources();
        }

        /// <summary>
        /// Each language follows the same pattern: build a LanguageModel from the culture's name,
        /// display name and native name, then select it if it is the installed UI culture. The
        /// match is by exact name, so an installed culture like de-AT or en-CA selects nothing here
        /// and falls through to the en-US default below.
        /// </summary>
        private void initLanguages()
        {
            // Create supported Languages
            // German
            var deCultureInfo = CultureInfo.GetCultureInfo("de-DE");
            LanguageModel deDE = new LanguageModel(deCultureInfo.Name, deCultureInfo.DisplayName, deCultureInfo.NativeName);
            // Only an exact match both marks the entry selected and makes it the active language
            // for the model and the resource lookups.
            if (CultureInfo.InstalledUICulture.Name == deCultureInfo.Name)
            {
                deDE.IsSelected = true;
                this.appBAModel.SetupLanguage = deCultureInfo.Name;
                resources.AppBA.Culture = CultureInfo.GetCultureInfo("de-DE");
            }
            setupLanguages.Add(deDE);

            // English GB
            var enGBCultureInfo = CultureInfo.GetCultureInfo("en-GB");
            LanguageModel enGB = new LanguageModel(enGBCultureInfo.Name, enGBCultureInfo.DisplayName, enGBCultureInfo.NativeName);
            if (CultureInfo.InstalledUICulture.Name == enGBCultureInfo.Name)
            {
                enGB.IsSelected = true;
                this.appBAModel.SetupLanguage = enGBCultureInfo.Name;
                resources.AppBA.Culture = CultureInfo.GetCultureInfo("en-GB");
            }
            setupLanguages.Add(enGB);

            // English US
            var enUSCultureInfo = CultureInfo.GetCultureInfo("en-US");
            LanguageModel enUS = new LanguageModel(enUSCultureInfo.Name, enUSCultureInfo.DisplayName, enUSCultureInfo.NativeName);
            if (CultureInfo.InstalledUICulture.Name == enUSCultureInfo.Name)
            {
                enUS.IsSelected = true;
                this.appBAModel.SetupLanguage = enUSCultureInfo.Name;
                resources.AppBA.Culture = CultureInfo.GetCultureInfo("en-US");
            }
            setupLanguages.Add(enUS);

            // French
            var frFRCultureInfo = CultureInfo.GetCultureInfo("fr-FR");
            LanguageModel frFR = new LanguageModel(frFRCultureInfo.Name, frFRCultureInfo.DisplayName, frFRCultureInfo.NativeName);
            if (CultureInfo.InstalledUICulture.Name == frFRCultureInfo.Name)
            {
                frFR.IsSelected = true;
                this.appBAModel.SetupLanguage = frFRCultureInfo.Name;
                resources.AppBA.Culture = CultureInfo.GetCultureInfo("fr-FR");
            }
            setupLanguages.Add(frFR);

            // Italian
            var itITCultureInfo = CultureInfo.GetCultureInfo("it-IT");
            LanguageModel itIT = new LanguageModel(itITCultureInfo.Name, itITCultureInfo.DisplayName, itITCultureInfo.NativeName);
            if (CultureInfo.InstalledUICulture.Name == itITCultureInfo.Name)
            {
                itIT.IsSelected = true;
                this.appBAModel.SetupLanguage = itITCultureInfo.Name;
                resources.AppBA.Culture = CultureInfo.GetCultureInfo("it-IT");
            }
            setupLanguages.Add(itIT);

            // Spanish
            var esESCultureInfo = CultureInfo.GetCultureInfo("es-ES");
            LanguageModel esES = new LanguageModel(esESCultureInfo.Name, esESCultureInfo.DisplayName, esESCultureInfo.NativeName);
            if (CultureInfo.InstalledUICulture.Name == esESCultureInfo.Name)
            {
                esES.IsSelected = true;
                this.appBAModel.SetupLanguage = esESCultureInfo.Name;
                resources.AppBA.Culture = CultureInfo.GetCultureInfo("es-ES");
            }
            setupLanguages.Add(esES);

            // Runs only when no exact match set SetupLanguage above. It makes en-US both the
            // selected entry and the active culture, so SetupLanguage is never left empty after
            // construction.
            if (string.IsNullOrEmpty(this.appBAModel.SetupLanguage))
            {
                enUS.IsSelected = true;
                this.appBAModel.SetupLanguage = enUSCultureInfo.Name;
                resources.AppBA.Culture = CultureInfo.GetCultureInfo("en-US");
            }

            this.updateResources();
        }

        /// <summary>
        /// Handles a language picked in the view. An unknown culture name makes GetCultureInfo
        /// throw before SetupLanguage or any text is changed.
        /// </summary>
        private void updateResourceCulture(string requestedLanguage)
        {
            // The culture must be switched first, so that updateResources and every handler of the
            // message below read strings in the new language.
            resources.AppBA.Culture = CultureInfo.GetCultureInfo(requestedLanguage);
            this.appBAModel.SetupLanguage = requestedLanguage;
            this.updateResources();
            // LicenseAgreementViewModel and SetupConfigurationViewModel both respond to this text
            // by reloading their own labels.
            Messenger.Default.Send(new NotificationMessage("updateResources"));
        }

        /// <summary>
        /// Advances the wizard by list position. With three dialogs, index 1 moves to dialog 2,
        /// while index 2 is not below Count − 1 (2), so the last dialog stays current.
        /// </summary>
        private void nextDialog()
        {
            this.appBAViewModel = ServiceLocator.Current.GetInstance<AppBAViewModel>();

            var dialogList = this.appBAViewModel.Dialogs as List<IDialogViewModelBase>;

            // Compares references, so only this exact instance is found. If it is absent, the
            // result is −1, and a non-empty list then moves to its first dialog.
            var index = dialogList.FindIndex(dialog => dialog == this);

            if (index < (dialogList.Count - 1))
            {
                this.appBAViewModel.CurrentDialogViewModel = this.appBAViewModel.Dialogs[index + 1];
            }
        }

        /// <summary>
        /// Reads through the property setters, so bindings are notified only for texts that
        /// actually changed in the current culture.
        /// </summary>
        private void updateResources()
        {
            this.LabelText = resources.AppBA.LANGUAGE_SELECTION_LABELTEXT;
            this.Button1Text = resources.AppBA.NEXT_BUTTONCONTENT;
            this.StepText = resources.AppBA.LANGUAGE_SELECTION_STEPTEXT;
        }
    }
}
