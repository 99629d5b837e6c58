/*
 * Lets the user choose the install folder and whether shortcuts are created, and passes both to
 * the setup engine as string variables. The constructor resolves the shared AppBAModel and
 * subscribes to "updateResources" notifications. onLoaded shows the model's InstallFolder, fills
 * the localized labels and sets SHORTCUTS to "True". browseInstallFolder and resetInstallFolder
 * share a small state: the invalid flag, the Next enablement, the reset button visibility and the
 * folder text. A browsed folder has to pass ValidatePath before it replaces the text. nextDialog
 * writes the folder to the engine variable INSTALLFOLDER and to the model before moving on.
 */
using Brarario.AppSetup.models;
using Microsoft.Practices.ServiceLocation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Windows.Forms;

namespace Brarario.AppSetup.viewmodels
{
    public class SetupConfigurationViewModel : ViewModelBase, IDialogViewModelBase
    {
        private string labelText = string.Empty;

        private string stepText = string.Empty;

        private string button1Content = string.Empty;

        private string installFolderLabelContent = string.Empty;

        private string installFolderGroupBoxHeader = string.Empty;

        private string installFolderText = string.Empty;

        private string installShortcutsCheckboxContent = string.Empty;

        /// <summary>
        /// Starts true because the initial folder comes from the model and is not run through
        /// ValidatePath.
        /// </summary>
        private bool button1IsEnabled = true;

        /// <summary>
        /// Starts true to match the SHORTCUTS value that onLoaded writes to the engine.
        /// </summary>
        private bool installShortcutsIsChecked = true;

        /// <summary>
        /// Set only by browseInstallFolder when a chosen folder fails ValidatePath, and cleared by
        /// every other outcome and by a reset.
        /// </summary>
        private bool invalidInstallFolderSelected = false;

        /// <summary>
        /// Hidden while the folder shown is the model's; made visible after any confirmed browse,
        /// valid or not.
        /// </summary>
        private Visibility resetInstallFolderVisibility = Visibility.Hidden;

        private ICommand loadedCommand = null;

        private ICommand nextDialogCommand = null;

        private ICommand checkboxCommand = null;

        private ICommand resetInstallFolderCommand = null;

        private ICommand browseInstallFolderCommand = null;

        /// <summary>
        /// Shared setup state providing InstallFolder, AppFolderName and the engine whose string
        /// variables this dialog sets.
        /// </summary>
        private AppBAModel appBAModel { get; set; }

        private AppBAViewModel appBAViewModel { get; set; }

        public string DialogName { get; } = "SetupConfiguration";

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

        public string InstallFolderLabelContent
        {
            get
            {
                return this.installFolderLabelContent;
            }
            set
            {
                if (this.installFolderLabelContent != value)
                {
                    this.installFolderLabelContent = value;
                    RaisePropertyChanged("InstallFolderLabelContent");
                }
            }
        }

        public string InstallFolderGroupBoxHeader
        {
            get
            {
                return this.installFolderGroupBoxHeader;
            }
            set
            {
                if (this.installFolderGroupBoxHeader != value)
                {
                    this.installFolderGroupBoxHeader = value;
                    RaisePropertyChanged("InstallFolderGroupBoxHeader");
                }
            }
        }

        public string InstallFolderText
        {
            get
            {
                return this.installFolderText;
            }
            set
            {
                if (this.installFolderText != value)
                {
                    this.installFolderText = value;
                    RaisePropertyChanged("InstallFolderText");
                }
            }
        }

        public string InstallShortcutsCheckboxContent
        {
            get
            {
                return this.installShortcutsCheckboxContent;
            }
            set
            {
                if (this.installShortcutsCheckboxContent != value)
                {
                    this.installShortcutsCheckboxContent = value;
                    RaisePropertyChanged("InstallShortcutsCheckboxContent");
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

        public bool InstallShortcutsIsChecked
        {
            get
            {
                return this.installShortcutsIsChecked;
            }
            set
            {
                if (this.installShortcutsIsChecked != value)
                {
                    this.installShortcutsIsChecked = value;
                    RaisePropertyChanged("InstallShortcutsIsChecked");
                }
            }
        }

        public bool InvalidInstallFolderSelected
        {
            get
            {
                return this.invalidInstallFolderSelected;
            }
            set
            {
                if (this.invalidInstallFolderSelected != value)
                {
                    this.invalidInstallFolderSelected = value;
                    RaisePropertyChanged("InvalidInstallFolderSelected");
                }
            }
        }

        public Visibility ResetInstallFolderVisibility
        {
            get
            {
                return this.resetInstallFolderVisibility;
            }
            set
            {
                if (this.resetInstallFolderVisibility != value)
                {
                    this.resetInstallFolderVisibility = value;
                    RaisePropertyChanged("ResetInstallFolderVisibility");
                }
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                if (this.loadedCommand == null)
                {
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

        public ICommand InstallShortcutsCheckboxCommand
        {
            get
            {
                if (this.checkboxCommand == null)
                {
                    // The parameter is the checkbox state; it only updates the engine variable,
                    // not InstallShortcutsIsChecked.
                    this.checkboxCommand = new RelayCommand<bool>((p) =>
                    {
                        this.handleCheckboxCommand(p);
                    });
                }
                return this.checkboxCommand;
            }
        }

        public ICommand ResetInstallFolderCommand
        {
            get
            {
                if (this.resetInstallFolderCommand == null)
                {
                    this.resetInstallFolderCommand = new RelayCommand(this.resetInstallFolder);
                }
                return this.resetInstallFolderCommand;
            }
        }

        public ICommand BrowseInstallFolderCommand
        {
            get
            {
                if (this.browseInstallFolderCommand == null)
                {
                    this.browseInstallFolderCommand = new RelayCommand(this.browseInstallFolder);
                }
                return this.browseInstallFolderCommand;
            }
        }

        public SetupConfigurationViewModel()
        {
            this.appBAModel = ServiceLocator.Current.GetInstance<AppBAModel>();

            Messenger.Default.Register<NotificationMessage>(this, this.handleMessage);
        }

        /// <summary>
        /// Shows the model's folder before the labels are filled, and sets SHORTCUTS because the
        /// checkbox starts checked, so the engine starts in step with the view.
        /// </summary>
        private void onLoaded()
        {
            this.initInstallPath();
            this.updateResources();

            // bool.ToString() yields "True", the same value handleCheckboxCommand writes for a
            // checked box.
            this.appBAModel.AppBA.Engine.StringVariables["SHORTCUTS"] = true.ToString();
        }

        /// <summary>
        /// Only "updateResources" is acted on; it refreshes the labels, including the label that
        /// embeds AppFolderName.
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
        /// A checked box stores "True" and an unchecked box stores null, so the engine sees the
        /// variable as set or cleared rather than as "False".
        /// </summary>
        private void handleCheckboxCommand(bool isChecked)
        {
            if (isChecked)
            {
                this.appBAModel.AppBA.Engine.StringVariables["SHORTCUTS"] = true.ToString();
            }
            else
            {
                this.appBAModel.AppBA.Engine.StringVariables["SHORTCUTS"] = null;
            }
        }

        /// <summary>
        /// Commits the folder text to both the engine and the model before navigating. The model
        /// value written here becomes the folder that resetInstallFolder and a cancelled browse
        /// return to, so after going forward and back, "reset" restores the last committed folder.
        /// </summary>
        private void nextDialog()
        {
            this.appBAModel.AppBA.Engine.StringVariables["INSTALLFOLDER"] = this.InstallFolderText;
            this.appBAModel.InstallFolder = this.InstallFolderText;

            this.appBAViewModel = ServiceLocator.Current.GetInstance<AppBAViewModel>();

            // Same position-based navigation as the other dialogs: the last dialog stays current,
            // and a −1 index from a missing entry moves to the first dialog.
            var dialogList = this.appBAViewModel.Dialogs as List<IDialogViewModelBase>;

            var index = dialogList.FindIndex(dialog => dialog == this);

            if (index < (dialogList.Count - 1))
            {
                this.appBAViewModel.CurrentDialogViewModel = this.appBAViewModel.Dialogs[index + 1];
            }
        }

        private void updateResources()
        {
            this.LabelText = resources.AppBA.SETUP_CONFIGURATION_LABELTEXT;
            this.StepText = resources.AppBA.SETUP_CONFIGURATION_STEPTEXT;

            this.Button1Content = resources.AppBA.NEXT_BUTTONCONTENT;

            // The localized label is a format string into which AppFolderName is inserted. It is
            // rebuilt on each refresh, so it follows language changes.
            this.InstallFolderLabelContent = String.Format(resources.AppBA.SETUP_CONFIGURATION_INSTALLFOLDER_LABELCONTENT, this.appBAModel.AppFolderName);
            this.InstallFolderGroupBoxHeader = resources.AppBA.SETUP_CONFIGURATION_INSTALLFOLDER_GBH;

            this.InstallShortcutsCheckboxContent = resources.AppBA.SETUP_CONFIGURATION_INSTALLSHORTCUTS_CBCONTENT;
        }

        /// <summary>
        /// Reads the model each time the dialog loads, so a folder committed earlier is shown on
        /// return.
        /// </summary>
        private void initInstallPath()
        {
            this.InstallFolderText = this.appBAModel.InstallFolder;
        }

        /// <summary>
        /// Returns to the state onLoaded sets up, with the model's folder and Next enabled. This
        /// also clears the invalid-path message.
        /// </summary>
        private void resetInstallFolder()
        {
            this.InvalidInstallFolderSelected = false;
            this.Button1IsEnabled = true;
            this.ResetInstallFolderVisibility = Visibility.Hidden;
            this.InstallFolderText = this.appBAModel.InstallFolder;
        }
        
        /// <summary>
        /// Starts the folder picker at the model's folder with the whole computer as root. Only a
        /// confirmed, valid choice replaces the folder text. A confirmed invalid choice disables
        /// Next and puts the localized invalid-path message in the folder text. Any other result
        /// restores the model's folder, which also discards an earlier browsed choice.
        /// </summary>
        private void browseInstallFolder()
        {
            var dialog = new FolderBrowserDialog();

            dialog.Description = resources.AppBA.SETUP_CONFIGURATION_SELECTINSTALLFOLDER_DESCRIPTION;
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            dialog.SelectedPath = this.appBAModel.InstallFolder;

            var result = dialog.ShowDialog();

            if (DialogResult.OK == result)
            {
                if (this.ValidatePath(dialog.SelectedPath))
                {
                    this.InvalidInstallFolderSelected = false;
                    this.Button1IsEnabled = true;
                    this.InstallFolderText = dialog.SelectedPath;
                    // The reset button becomes visible so the user can return to the model's
                    // folder.
                    this.ResetInstallFolderVisibility = Visibility.Visible;
                }
                else
                {
                    this.InvalidInstallFolderSelected = true;
                    this.Button1IsEnabled = false;
                    this.ResetInstallFolderVisibility = Visibility.Visible;
                    // The folder text now holds a message rather than a path; Next is disabled
                    // just above for this case.
                    this.InstallFolderText = resources.AppBA.SETUP_CONFIGURATION_INVALIDPATH_TEXT;
                }
            }
            else
            {
                this.InvalidInstallFolderSelected = false;
                this.Button1IsEnabled = true;
                this.ResetInstallFolderVisibility = Visibility.Hidden;
                this.InstallFolderText = this.appBAModel.InstallFolder;
            }
        }

        /// <summary>
        /// Accepts only an existing, empty, local folder outside the system program and Windows
        /// folders. The checks run in order and the first failure returns false. An empty string or
        /// whitespace fails. A path starting with \\ (network path) fails. An enumeration that
        /// throws fails, which covers a missing or unreadable folder. Any existing entry fails, for
        /// example a folder holding one file. A path GetFullPath rejects fails too.
        /// </summary>
        private bool ValidatePath(string checkpath)
        {
            if (String.IsNullOrWhiteSpace(checkpath))
            {
                return false;
            }
            else
            {
                if (checkpath.StartsWith(@"\\"))
                {
                    return false;
                }

                try
                {
                    // Fetching a single entry is enough to tell whether the folder is empty,
                    // without listing the whole folder.
                    using (var enumerator = Directory.EnumerateFileSystemEntries(checkpath).GetEnumerator())
                    {
                        if (enumerator.MoveNext())
                        {
                            return false;
                        }
                    }
                }
                catch
                {
                    return false;
                }

                // Prefix matching ignores case. The trailing backslash is removed so that the
                // Program Files folder itself is matched as well as its subfolders. Because the
                // match is a plain prefix, a sibling such as "C:\Program Files Data" with a
                // matching start is rejected too.
                var programFilesPath = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
                if (programFilesPath.EndsWith(@"\", StringComparison.InvariantCultureIgnoreCase))
                {
                    programFilesPath = programFilesPath.Remove(programFilesPath.Length - 1);
                }
                if (checkpath.StartsWith(programFilesPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                // This value is not trimmed, so the comparison uses the expanded text exactly as
                // the environment supplies it.
                var programFilesx86Path = Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%");
                if (checkpath.StartsWith(programFilesx86Path, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                // Rejects the Windows folder and anything whose path begins with it, ignoring
                // case.
                var windowsInstallationPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                if (checkpath.StartsWith(windowsInstallationPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                try
                {
                    // Run last; it serves only to reject paths whose format GetFullPath throws on,
                    // and its result is discarded.
                    Path.GetFullPath(checkpath);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
    }
}
