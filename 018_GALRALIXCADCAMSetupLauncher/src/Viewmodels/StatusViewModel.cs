using Brarario.Setup.Launcher.Resources;
using GalaSoft.MvvmLight;

namespace GALRALIX.CADCAM.Setup.Launcher.Viewmodels
{
    /// <summary>
    /// The status window shown while the checks run.
    /// </summary>
    public class StatusViewModel : ViewModelBase
    {
        public string Title { get; } = SetupLauncherRes.CHECK_WINDOW_TITLE;
    }
}
