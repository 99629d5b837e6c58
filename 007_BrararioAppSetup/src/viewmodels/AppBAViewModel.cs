/*
 * Drives the installer window. It builds the ordered list of dialog view models for the launch
 * action, and it exposes the title, label and close-button state for binding. ExecuteEnginePlan
 * asks the engine to plan, and handlePlanComplete then calls Engine.Apply with the window handle
 * that AppBA stored in the shared model. Other parts talk to it through MvvmLight messages. close
 * sends CloseView for AppBA to end the dispatcher, and handleMessage reacts to resource and
 * close-button notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brarario.AppSetup.resources;
using Brarario.AppSetup.models;

namespace Brarario.AppSetup.viewmodels
{
    public class AppBAViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Ordered wizard pages, and the first becomes current; the list stays empty, with no
        /// current page, for launch actions other than Install and Uninstall.
        /// </summary>
        private List<IDialogViewModelBase> dialogs = new List<IDialogViewModelBase>();
        private string appName = string.Empty;
        private string appLabel = string.Empty;
        private string closeText = string.Empty;

        private IDialogViewModelBase currentDialogViewModel;
        /// <summary>
        /// Starts at the enum default, Visibility.Visible, until a hideCloseButton message arrives.
        /// </summary>
        private Visibility closeVisibility;
        private ICommand closeCommand;

        #endregion
        #region Properties

        private AppBAModel appBAModel
        {
            get;
            set;
        }

        /// <summary>
        /// Notifies only when a different instance is assigned.
        /// </summary>
        public IDialogViewModelBase CurrentDialogViewModel
        {
            get
            {
                return currentDialogViewModel;
            }
            set
            {
                if (value != currentDialogViewModel)
                {
                    currentDialogViewModel = value;
                    RaisePropertyChanged("CurrentDialogViewModel");
                }
            }
        }

        public IList<IDialogViewModelBase> Dialogs
        {
            get
            {
                return dialogs;
            }
        }

        /// <summary>
        /// This setter and the two below compare ordinally and notify only on a real change, so
        /// assigning equal text again raises nothing.
        /// </summary>
        public string AppName
        {
            get
            {
                return appName;
            }
            set
            {
                if (!string.Equals(value, appName, System.StringComparison.Ordinal))
                {
                    appName = value;
                    RaisePropertyChanged("AppName");
                }
            }
        }

        public string AppLabel
        {
            get
            {
                return appLabel;
            }
            set
            {
                if (!string.Equals(value, appLabel, System.StringComparison.Ordinal))
                {
                    appLabel = value;
                    RaisePropertyChanged("AppLabel");
                }
            }
        }

        public string CloseText
        {
            get
            {
                return closeText;
            }
            set
            {
                if (!string.Equals(value, closeText, System.StringComparison.Ordinal))
                {
                    closeText = value;
                    RaisePropertyChanged("CloseText");
                }
            }
        }

        public Visibility CloseVisibility
        {
            get
            {
                return closeVisibility;
            }
            set
            {
                if (closeVisibility != value)
                {
                    closeVisibility = value;
                    RaisePropertyChanged("CloseVisibility");
                }
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand<CancelEventArgs>(args => close(args));
                }

                return closeCommand;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// AppBAModel must already be registered in the locator. The title is WINDOW_TITLE
        /// formatted with the bundle's display name, and the dialogs are fixed here from the
        /// command's action.
        /// </summary>
        public AppBAViewModel()
        {
            appBAModel = ServiceLocator.Current.GetInstance<AppBAModel>();
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, handleMessage);

            AppName = string.Format(resources.AppBA.WINDOW_TITLE, appBAModel.BundleDisplayName);
            AppLabel = appBAModel.AppFolderName;
            initDialogs();
            updateResources();
        }

        public void ExecuteEnginePlan()
        {
            // On a reinstall, each package's plan request is rewritten by handlePlanPackageBegin,
            // so this subscription must come before Engine.Plan.
            if (appBAModel.IsReinstall)
            {
                appBAModel.AppBA.PlanPackageBegin += new System.EventHandler<PlanPackageBeginEventArgs>(this.handlePlanPackageBegin);
            }
            // Attached before planning so that plan completion triggers Apply.
            appBAModel.AppBA.PlanComplete += new System.EventHandler<PlanCompleteEventArgs>(this.handlePlanComplete);

            switch (appBAModel.AppBA.Command.Action)
            {
                case LaunchAction.Install:
                    // A reinstall requested as Install is planned as Repair; together with
                    // handlePlanPackageBegin, only matching packages are repaired.
                    if (appBAModel.IsReinstall)
                    {
                        appBAModel.AppBA.Engine.Plan(LaunchAction.Repair);
                    }
                    else
                    {
                        appBAModel.AppBA.Engine.Plan(LaunchAction.Install);
                    }
                    break;
                case LaunchAction.Uninstall:
                    appBAModel.AppBA.Engine.Plan(LaunchAction.Uninstall);
                    break;
                case LaunchAction.Repair:
                    appBAModel.AppBA.Engine.Plan(LaunchAction.Repair);
                    break;
                // Any other action requests no plan here.
                default:
                    break;
            }
        }

        /// <summary>
        /// Example: an Install on a reinstall yields LanguageSelection, LicenseAgreement, Progress
        /// and Result, four pages with configuration skipped; a fresh Install yields five pages,
        /// and Uninstall yields four.
        /// </summary>
        private void initDialogs()
        {
            switch (appBAModel.AppBA.Command.Action)
            {
                case LaunchAction.Install:
                    Dialogs.Add(new LanguageSelectionViewModel());
                    Dialogs.Add(new LicenseAgreementViewModel());
                    if (!appBAModel.IsReinstall)
                    {
                        Dialogs.Add(new SetupConfigurationViewModel());
                    }
                    Dialogs.Add(new ProgressViewModel());
                    Dialogs.Add(new ResultViewModel());
                    CurrentDialogViewModel = Dialogs[0];
                    break;
                case LaunchAction.Uninstall:
                    Dialogs.Add(new LanguageSelectionViewModel());
                    Dialogs.Add(new UninstallInfoViewModel());
                    Dialogs.Add(new ProgressViewModel());
                    Dialogs.Add(new UninstallResultViewModel());
                    CurrentDialogViewModel = Dialogs[0];
                    break;
                default:
                    break;
            }
        }

        private void handlePlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // Substring test on the package id: an id containing Msi_x64 is repaired, and every
            // other package requests None.
            if (e.PackageId.Contains("Msi_x64"))
            {
                e.State = RequestState.Repair;
            }
            else
            {
                e.State = RequestState.None;
            }
        }

        private void handlePlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so a second plan completion would not call Apply again.
            appBAModel.AppBA.PlanComplete -= new System.EventHandler<PlanCompleteEventArgs>(this.handlePlanComplete);
            appBAModel.AppBA.Engine.Apply(appBAModel.WindowHandle);                          // start installation
        }

        private void close(CancelEventArgs args)
        {
            // AppBA's closeView receives this and shuts down the dispatcher, which ends Run's
            // message loop.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage("CloseView"));
        }

        private void updateResources()
        {
            CloseText = resources.AppBA.CLOSE_BUTTONCONTENT;
        }

        private void handleMessage(GalaSoft.MvvmLight.Messaging.NotificationMessage message)
        {
            // Matching is case-sensitive; CloseView falls to default here because AppBA handles
            // it.
            switch (message.Notification)
            {
                case "updateResources":
                    updateResources();
                    break;
                case "hideCloseButton":
                    CloseVisibility = Visibility.Hidden;
                    break;
                case "showCloseButton":
                    CloseVisibility = Visibility.Visible;
                    break;           
                default:
                    break;
            }
        }

        #endregion
    }
}
