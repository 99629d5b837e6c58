/*
 * Shows the license text in the chosen setup language and keeps the Next button disabled until the
 * acceptance checkbox is checked. The constructor resolves the shared AppBAModel and subscribes to
 * "updateResources" notifications, which refresh the labels after a language change. When
 * LoadedCommand runs, the license text is picked from AppBAModel.SetupLanguage and the labels are
 * filled in. NextDialogCommand then makes the dialog after this one current in AppBAViewModel.
 */
using Brarario.AppSetup.models;
using Microsoft.Practices.ServiceLocation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Windows.Input;

namespace Brarario.AppSetup.viewmodels
{
    public class LicenseAgreementViewModel : ViewModelBase, IDialogViewModelBase
    {
        private string labelText = string.Empty;

        private string stepText = string.Empty;

        private string button1Content = string.Empty;

        /// <summary>
        /// Starts false, so Next stays disabled until CheckboxCommand reports a checked box.
        /// </summary>
        private bool button1IsEnabled = false;

        /// <summary>
        /// Backing field of the Document property, which holds the full license text.
        /// </summary>
        private string licenseAgreement;

        private string licenseAgreementLabelContent;

        private string licenseAgreementCheckboxContent;

        private ICommand loadedCommand = null;

        private ICommand nextDialogCommand = null;

        private ICommand checkboxCommand = null;

        /// <summary>
        /// Shared setup state; only SetupLanguage is read here.
        /// </summary>
        private AppBAModel appBAModel { get; set; }

        private AppBAViewModel appBAViewModel { get; set; }

        public string DialogName { get; } = "LicenseAgreement";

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

        public string Button1Content
        {
            get
            {
                return this.button1Content;
            }
            set
            {
                if (this.button1Content != value)
                {
                    this.button1Content = value;
                    RaisePropertyChanged("Button1Content");
                }
            }
        }

        public bool Button1IsEnabled
        {
            get
            {
                return this.button1IsEnabled;
            }
            set
            {
                if (this.button1IsEnabled != value)
                {
                    this.button1IsEnabled = value;
                    RaisePropertyChanged("Button1IsEnabled");
                }
            }
        }

        public string Document
        {
            get
            {
                return this.licenseAgreement;
            }
            set
            {
                if (this.licenseAgreement != value)
                {
                    this.licenseAgreement = value;
                    RaisePropertyChanged("Document");
                }
            }
        }

        public string LicenseAgreementLabelContent
        {
            get
            {
                return this.licenseAgreementLabelContent;
            }
            set
            {
                if (this.licenseAgreementLabelContent != value)
                {
                    this.licenseAgreementLabelContent = value;
                    RaisePropertyChanged("LicenseAgreementLabelContent");
                }
            }
        }

        public string LicenseAgreementCheckboxContent
        {
            get
            {
                return this.licenseAgreementCheckboxContent;
            }
            set
            {
                if (this.licenseAgreementCheckboxContent != value)
                {
                    this.licenseAgreementCheckboxContent = value;
                    RaisePropertyChanged("LicenseAgreementCheckboxContent");
                }
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                if (this.loadedCommand == null)
                {
                    // Runs onLoaded, which is the only place the license text is chosen.
                    this.loadedCommand = new RelayCommand(this.onLoaded);
                }
                return this.loadedCommand;
            }
        }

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

        public ICommand CheckboxCommand
        {
            get
            {
                if (this.checkboxCommand == null)
                {
                    // The parameter is the checkbox state as a bool and drives whether Next is
                    // enabled.
                    this.checkboxCommand = new RelayCommand<bool>((p) =>
                    {
                        this.handleCheckboxCommand(p);
                    });
                }
                return this.checkboxCommand;
            }
        }

        public LicenseAgreementViewModel()
        {
            this.appBAModel = ServiceLocator.Current.GetInstance<AppBAModel>();
            
            // Registered for the lifetime of the view model, so label refreshes reach this dialog
            // even while another dialog is current.
            Messenger.Default.Register<NotificationMessage>(this, this.handleMessage);
        }

        /// <summary>
        /// Reads SetupLanguage at load time, so a language chosen on an earlier step decides which
        /// license is shown.
        /// </summary>
        private void onLoaded()
        {
            this.initLicenseAgreementDocument();

            this.updateResources();
        }

        /// <summary>
        /// Only the "updateResources" notification is acted on; every other notification is
        /// ignored. It refreshes labels only: the license text set in onLoaded is not reloaded
        /// here.
        /// </summary>
        private void handleMessage(NotificationMessage message)
        {
            switch (message.Notification)
            {
                case "updateResources":
                    this.updateResources();
                    break;
            }
        }

        /// <summary>
        /// Mirrors the checkbox, so unchecking after checking disables Next again.
        /// </summary>
        private void handleCheckboxCommand(bool isChecked)
        {
            if (isChecked)
            {
                this.Button1IsEnabled = true;
            }
            else
            {
                this.Button1IsEnabled = false;
            }
        }

        /// <summary>
        /// Same position-based navigation as the other dialogs: the last dialog stays current, and
        /// a −1 index from a missing entry moves to the first dialog.
        /// </summary>
        private void nextDialog()
        {
            this.appBAViewModel = ServiceLocator.Current.GetInstance<AppBAViewModel>();

            var dialogList = this.appBAViewModel.Dialogs as List<IDialogViewModelBase>;

            var index = dialogList.FindIndex(dialog => dialog == this);

            if (index < (dialogList.Count - 1))
            {
                this.appBAViewModel.CurrentDialogViewModel = this.appBAViewModel.Dialogs[index + 1];
            }
        }

        /// <summary>
        /// Reads the current resources.AppBA culture, so it must run after the culture has been
        /// switched.
        /// </summary>
        private void updateResources()
        {
            this.LabelText = resources.AppBA.LICENSE_AGREEMENT_LABELTEXT;
            this.StepText = resources.AppBA.LICENSE_AGREEMENT_STEPTEXT;

            this.Button1Content = resources.AppBA.NEXT_BUTTONCONTENT;

            this.LicenseAgreementLabelContent = resources.AppBA.LICENSE_AGREEMENT_INSTRUCTION;
            this.LicenseAgreementCheckboxContent = resources.AppBA.LICENSE_AGREEMENT_CHECKBOXCONTENT;
        }

        /// <summary>
        /// Maps SetupLanguage to one of six localized license texts. A null, empty or unlisted
        /// value falls to the default branch, so Document always receives the en-US text in those
        /// cases.
        /// </summary>
        private void initLicenseAgreementDocument()
        {
            switch (this.appBAModel.SetupLanguage)
            {
                case "de-DE":
                    this.Document = resources.AppBA.license_de_DE;
                    break;

                case "en-GB":
                    this.Document = resources.AppBA.license_en_GB;
                    break;

                case "en-US":
                    this.Document = resources.AppBA.license_en_US;
                    break;

                case "fr-FR":
                    this.Document = resources.AppBA.license_fr_FR;
                    break;

                case "it-IT":
                    this.Document = resources.AppBA.license_it_IT;
                    break;

                case "es-ES":
                    this.Document = resources.AppBA.license_es_ES;
                    break;

                default:
                    this.Document = resources.AppBA.license_en_US;
                    break;
            }
        }
    }
}
