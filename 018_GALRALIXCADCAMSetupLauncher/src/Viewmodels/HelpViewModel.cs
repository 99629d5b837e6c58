using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Input;

namespace GALRALIX.CADCAM.Setup.Launcher.Viewmodels
{
    /// <summary>
    /// Lists the command line options that App.parseCommandLine knows.
    /// </summary>
    public class HelpViewModel : ViewModelBase
    {
        public Action CloseAction { get; set; }

        public string HelpText { get; } =
            "/? or /help\tshow this help\n" +
            "/s, /silent, /q or /quiet\tsetup without windows\n" +
            "/Log=Debug or /Log=Trace\tmore detail in %TEMP%\\SetupLauncher_*.log\n" +
            "Every argument is passed on to cba.exe.";

        public ICommand CloseCommand { get; }

        public HelpViewModel()
        {
            CloseCommand = new RelayCommand(() => CloseAction());
        }
    }
}
