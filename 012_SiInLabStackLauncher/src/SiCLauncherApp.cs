/*
 * The launcher's application. On startup it initialises the product configuration, asks for the
 * licence agreement while this version has no acceptance stored, stores the answer and raises
 * StartApp. The application keeps running after the dialog closes, so the StartApp handler can
 * start the product on it; it shuts down here only when the agreement is not accepted.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using SiConfiguration;

namespace SiInLabStackLauncher
{
    public class SiCLauncherApp : Application
    {
        /// <summary>
        /// Icon of the licence-agreement dialog.
        /// </summary>
        public ImageSource Icon { get; set; }

        /// <summary>
        /// Raised once the licence agreement has been answered, or was accepted before.
        /// </summary>
        public event EventHandler StartApp;

        public SiCLauncherApp()
        {
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        /// <summary>
        /// Windows 10 and later keep their major version in the registry; Environment.OSVersion
        /// reports 6.2 there to programs without a compatibility manifest.
        /// </summary>
        public static bool IsWindows10()
        {
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null) as int? == 10;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            SiCConfigurationManagerBase.InitInstance(Assembly.GetExecutingAssembly().GetName().Version.ToString());
            var configuration = SiCConfigurationManagerBase.Instance;
            if (!configuration.GetLicenseAgreementAccepted())
            {
                var dialog = new SiCLicenseAgreementWindow { Icon = Icon };
                configuration.SetLicenseAgreementAccepted(dialog.ShowDialog() == true);
            }
            StartApp?.Invoke(this, EventArgs.Empty);
            if (!configuration.GetLicenseAgreementAccepted())
            {
                Shutdown();
            }
        }
    }
}
