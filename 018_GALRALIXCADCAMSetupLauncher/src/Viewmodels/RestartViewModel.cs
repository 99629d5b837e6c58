using Brarario.Setup.Launcher.Resources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Input;

namespace GALRALIX.CADCAM.Setup.Launcher.Viewmodels
{
    /// <summary>
    /// Tells that the computer restarts; the launcher restarts it once the window is closed.
    /// </summary>
    public class RestartViewModel : ViewModelBase
    {
        public Action CloseAction { get; set; }

        public string Title { get; } = SetupLauncherRes.PREREQ_WINDOW_TITLE;

        public string RestartText { get; } = SetupLauncherRes.PREREQ_WINDOW_UPDATEINFO_TEXT;

        public string ButtonText { get; } = SetupLauncherRes.PREREQ_WINDOW_RESET_BUTTON_CONTENT;

        public ICommand CloseCommand { get; }

        public RestartViewModel()
        {
            CloseCommand = new RelayCommand(() => CloseAction());
        }
    }
}
