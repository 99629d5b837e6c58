using Brarario.Setup.Launcher.Resources;
using GALRALIX.CADCAM.Setup.Launcher.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Windows.Input;

namespace GALRALIX.CADCAM.Setup.Launcher.Viewmodels
{
    /// <summary>
    /// The error window's texts for one failed check, taken from the setup launcher's resources.
    /// </summary>
    public class ErrorViewModel : ViewModelBase
    {
        public Action CloseAction { get; set; }

        public string Title { get; } = SetupLauncherRes.ERROR_WINDOW_TITLE;

        public string ErrorText { get; }

        public string ExitButtonText { get; } = SetupLauncherRes.ERROR_WINDOW_EXIT_BUTTON_CONTENT;

        public ICommand CloseCommand { get; }

        public ErrorViewModel(ErrorReason errorReason)
        {
            CloseCommand = new RelayCommand(() => CloseAction());

            switch (errorReason)
            {
                case ErrorReason.CacheSpaceShortage:
                    ErrorText = string.Format(SetupLauncherRes.PACKAGE_CACHE_SHORTAGE, ServiceLocator.Current.GetInstance<CheckModel>().RequiredSpace);
                    break;
                case ErrorReason.InstallSpaceShortage:
                    ErrorText = string.Format(SetupLauncherRes.INSTALL_SPACE_SHORTAGE, ServiceLocator.Current.GetInstance<CheckModel>().RequiredSpace);
                    break;
                case ErrorReason.VerificationError:
                    ErrorText = SetupLauncherRes.VERIFICATION_FAILED;
                    break;
                case ErrorReason.PrerequisitesError:
                    ErrorText = SetupLauncherRes.PREREQ_WINDOW_TITLE;
                    break;
                case ErrorReason.Windows7RTM:
                    ErrorText = SetupLauncherRes.WINDOWS_7_RTM_VERSION;
                    break;
                case ErrorReason.UnsupportedOSVersion:
                    ErrorText = SetupLauncherRes.OPERATINGSYSTEM_VERSION_NOT_SUPPORTED;
                    break;
                case ErrorReason.StartedFromUNCPath:
                    ErrorText = SetupLauncherRes.STARTED_FROM_UNC_PATH;
                    break;
                case ErrorReason.InsufficientRights:
                    ErrorText = SetupLauncherRes.NOUI_STARTED_WITHOUT_ADMIN_RIGHTS;
                    break;
            }
        }
    }
}
