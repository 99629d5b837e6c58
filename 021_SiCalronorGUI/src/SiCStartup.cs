/*
 * Picks the color scheme from the command line, reads an optional launcher process ID, and shows
 * the splash screen on its own thread while the process runs at real-time priority. It then builds
 * the application object from the saved culture and region settings and runs its message loop. The
 * splash screen must be up before the application exists, because the main window later reports
 * progress to it and closes it. If the splash cannot start, Main returns without creating any
 * window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Diagnostics;
using SiCalronorGUI.Windows;
using SiCommonGUI.Helpers;

namespace SiCalronorGUI
{
    // *****************************************************************
    /// <summary>
    ///     The start class for the GUI.
    /// </summary>
    /// <example>
    ///     &lt; sample code files=&quot;(../Resources/Snippets/SiCCommon/Documentation/example.cs)&quot;
    ///     language=&quot;cs&quot;/&gt;
    /// </example>
    // *****************************************************************
    class SiCStartup : Application
    {
        // *****************************************************************
        /// <summary>
        ///     Application start point
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // check for specific color scheme selection
            FenraNo.SiCControlsColorSchemeSelector.SelectColorScheme(args, FenraNo.SiCControlsColorSchemeSelector.EColorSchemes.CALRONOR);


            // Stays null when no launcher argument is given, and the splash screen then skips
            // closing any external process.
            int? launcherID = null;
            if (args != null && args.Length != 0)
            {
                for (int ParaIndex = 0; ParaIndex != args.Length; ParaIndex++)
                {
                    if (args[ParaIndex].Contains("/LauncherID:"))
                    {
                        // Example: "/LauncherID:4711:x" becomes "4711:x", and splitting on colons
                        // gives "4711" as the first token; anything after that colon is ignored. A
                        // later argument with the same switch overwrites an earlier one. A token
                        // that is not a number makes Int32.Parse throw before any window exists.
                        string[] TokenFirst = args[ParaIndex].Replace("/LauncherID:", string.Empty).Split(':');
                        launcherID = Int32.Parse(TokenFirst[0]);
                    }
                }
            }

            // Realtime priority for start screen
            Process ProcessCurrent = Process.GetCurrentProcess();
            // The priority is lowered again only on the success path; the early return below ends
            // Main while it is still real-time.
            ProcessCurrent.PriorityClass = ProcessPriorityClass.RealTime;

            // show splashscreen immediately
            if (!SiCSplashScreenWindow.ShowSplashScreen(launcherID))
            {
                // hard exit
                return;
            }

            // lower priority afterwards (realtime prevents splashscreen animation updating from time to time)
            ProcessCurrent.PriorityClass = ProcessPriorityClass.Normal;

            // Create the start strip application.
            SiCApp Application = new SiCApp(SiCalronorGUI.Properties.Settings.Default.Culture, SiCalronorGUI.Properties.Settings.Default.Region);

            // Initialize the start strip GUI to create the application's main window.
            Application.InitializeComponent();

            // Application starten
            Application.Run();
        }
    }
}
