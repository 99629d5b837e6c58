/*
 * Holds the fixed title and exit-button text of the launch error dialog; the caller fills in the
 * error and product texts.
 */
using System.Security.AccessControl;
using System.Windows;
using GalaSoft.MvvmLight;
using Microsoft.Win32;


using Brarario.Setup.Launcher.Resources;

namespace Brarario.Setup.Launcher.ViewModels
{
    /// <summary>
    /// Has no change notification, so ErrorText and ProductText must be set before the view binds
    /// to read them.
    /// </summary>
    internal class LaunchErrorViewModel
    {
        /// <summary>
        /// Title of dialog window
        /// </summary>
        public string Title
        {
            get; set;
        }

        /// <summary>
        /// Error text of dialog window
        /// </summary>
        public string ErrorText
        {
            get; set;   
        }

        /// <summary>
        /// Product text of dialog window
        /// </summary>
        public string ProductText
        {
            get; set;
        }

        /// <summary>
        /// Exit button text of dialog window
        /// </summary>
        public string ExitButtonText
        {
            get; set;
        }

        /// <summary>
        /// Constructor of ViewModel
        /// </summary>
        public LaunchErrorViewModel()
        {
            // ErrorText and ProductText stay null until the caller sets them.
            this.Title = SetupLauncherRes.ERROR_WINDOW_TITLE; // MessageBox Title
            this.ExitButtonText = SetupLauncherRes.ERROR_WINDOW_EXIT_BUTTON_CONTENT; // Text of button
        }
    }

}
