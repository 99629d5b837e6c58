using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brarario.AppSetup.enums;

namespace Brarario.AppSetup.models
{
    /// <summary>
    /// The setup state shared by the view models. It starts the engine's Detect itself and waits
    /// until Detect completes, so the view models it is handed to read the detected state (AppBA.Run
    /// waits for DetectFinished too); the bundle's name, folder, install folder and app come
    /// from the bundle variables WixBundleName, AppFolderName, INSTALLFOLDER and AppType.
    /// </summary>
    public class AppBAModel
    {
        private readonly System.Threading.ManualResetEvent detected = new System.Threading.ManualResetEvent(false);

        public BootstrapperApplication AppBA { get; private set; }

        public bool DetectFinished { get; private set; }

        public IntPtr WindowHandle { get; set; }

        /// <summary>
        /// HRESULT of detect or apply; 0 is success.
        /// </summary>
        public int ResultCode { get; set; }

        public string BundleDisplayName { get; private set; }

        public string AppFolderName { get; private set; }

        /// <summary>
        /// An install run over a bundle whose own package (the MSI, Msi_x64) is already present; a present prerequisite is no reinstall.
        /// </summary>
        public bool IsReinstall { get; private set; }

        public string SetupLanguage { get; set; }

        public string InstallFolder { get; set; }

        public bool IsRestartNeeded { get; set; }

        public Apps AppType { get; private set; }

        public AppBAModel(BootstrapperApplication appBA)
        {
            AppBA = appBA;
            BundleDisplayName = variable("WixBundleName");
            AppFolderName = variable("AppFolderName");
            InstallFolder = variable("INSTALLFOLDER");
            Apps appType;
            if (Enum.TryParse(variable("AppType"), out appType))
            {
                AppType = appType;
            }

            AppBA.DetectPackageComplete += detectPackageComplete;
            AppBA.DetectComplete += detectComplete;
            AppBA.Engine.Detect();
            detected.WaitOne();
        }

        private string variable(string name)
        {
            return AppBA.Engine.StringVariables.Contains(name) ? AppBA.Engine.FormatString(AppBA.Engine.StringVariables[name]) : string.Empty;
        }

        private void detectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            if (AppBA.Command.Action == LaunchAction.Install && e.PackageId.Contains("Msi_x64") && e.State == PackageState.Present)
            {
                IsReinstall = true;
            }
        }

        private void detectComplete(object sender, DetectCompleteEventArgs e)
        {
            ResultCode = e.Status;
            DetectFinished = true;
            detected.Set();
        }
    }
}
