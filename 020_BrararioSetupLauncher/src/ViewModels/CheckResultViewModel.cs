/*
 * Supplies the check-result dialog with its fixed title and exit-button text and an empty list
 * that the caller fills with result descriptions.
 */
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using Brarario.Setup.Launcher.Resources;

namespace Brarario.Setup.Launcher.ViewModels
{
    public class CheckResultViewModel : ViewModelBase
    {
        /// <summary>
        /// Title of dialog window
        /// </summary>
        public string Title
        {
            get; set;
        }

        /// <summary>
        /// Text of dialog window with logo
        /// </summary>
        public string ProductText
        {
            get; set;
        }

        /// <summary>
        /// Exit button of dialog window
        /// </summary>
        public string ExitButtonText
        {
            get;
            set;
        }

        /// <summary>
        /// List with descriptions of the check results.
        /// </summary>
        public List<string> CheckResultsList
        {
            // A plain List raises no change events, so entries must be added before the dialog
            // binds to it.
            get; set;
        }
        
        /// <summary>
        /// Constructor of ViewModel.
        /// </summary>
        public CheckResultViewModel()
        {
            this.Title = SetupLauncherRes.CHECK_WINDOW_TITLE; //  MessageBox Title
            this.ExitButtonText = SetupLauncherRes.CHECK_WINDOW_EXIT_BUTTON_CONTENT; // Button text
            // Starts empty rather than null, so callers can add entries at once.
            this.CheckResultsList = new List<string>();
        }
    }

}
