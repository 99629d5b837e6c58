using Brarario.Setup.Launcher;
using Brarario.Setup.Manager;
using GALRALIX.CADCAM.Setup.Launcher.Enums;
using Microsoft.Win32;
using NLog;
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;

namespace GALRALIX.CADCAM.Setup.Launcher
{
    /// <summary>
    /// Runs the setup checks on the check thread and reports each outcome as an event; a failed
    /// check ends the run. Missing prerequisites (no marker key for prereqGuid) are installed
    /// with the setup launcher's update scripts. When all passed, CheckFinished starts the bundle,
    /// and CbaVisible follows once the bundle shows its window or 30 seconds passed without it.
    /// </summary>
    public class CheckModel
    {
        private static Logger logger = LogManager.GetLogger("CheckModel");

        private Displaymode displaymode;
        private Guid prereqGuid;

        public event EventHandler StartedFromUNCPath;
        public event EventHandler InsufficientRights;
        public event EventHandler UnsupportedOSVersion;
        public event EventHandler Windows7RTM;
        public event EventHandler X86_OS;
        public event EventHandler PrerequisitesInstall;
        public event EventHandler PrerequisitesInstallSuccess;
        public event EventHandler PrerequisitesInstallFailed;
        public event EventHandler RestartRequired;
        public event EventHandler VerifyError;
        public event EventHandler InstallspaceMissing;
        public event EventHandler CachespaceMissing;
        public event EventHandler CheckFinished;
        public event EventHandler CbaVisible;

        public bool RebootNeeded { get; private set; }

        /// <summary>
        /// Bytes the install and the package cache each need: the size of the setup files.
        /// </summary>
        public long RequiredSpace { get; private set; }

        public CheckModel(Displaymode displaymode, Guid prereqGuid)
        {
            this.displaymode = displaymode;
            this.prereqGuid = prereqGuid;
        }

        public void RunChecks()
        {
            Uri codeBase = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            string setupDir = Path.GetDirectoryName(codeBase.LocalPath);

            if (codeBase.IsUnc)
            { fail(StartedFromUNCPath, "Started from UNC path"); return; }

            if (displaymode == Displaymode.quiet && !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            { fail(InsufficientRights, "Quiet setup without administrator rights"); return; }

            if (!Environment.Is64BitOperatingSystem)
            { fail(X86_OS, "32-bit operating system"); return; }

            if (SetupChecks.IsRemoteSession(Environment.GetEnvironmentVariable("SESSIONNAME")))
            { fail(UnsupportedOSVersion, "Remote desktop session"); return; }

            if (SetupChecks.IsWindows7RTM(Environment.OSVersion.Version))
            { fail(Windows7RTM, "Windows 7 without service pack"); return; }

            if (!installPrerequisites())
            { return; }

            if (!File.Exists(Path.Combine(setupDir, "cba.exe")))
            { fail(VerifyError, "cba.exe not found"); return; }

            RequiredSpace = SetupChecks.GetFolderSize(setupDir);
            if (!SetupChecks.HasFreeSpace(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), RequiredSpace))
            { fail(InstallspaceMissing, "Install space missing"); return; }
            if (!SetupChecks.HasFreeSpace(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), RequiredSpace))
            { fail(CachespaceMissing, "Package cache space missing"); return; }

            logger.Info("Checks passed, starting cba.exe");
            CheckFinished?.Invoke(this, EventArgs.Empty);

            EventWaitHandle cbaVisibility = NamedEvents.OpenOrWait("SiBootstrapperVisibility", 30000);
            if (cbaVisibility != null)
            {
                cbaVisibility.WaitOne();
                cbaVisibility.Close();
            }
            logger.Info("cba.exe UI visible or wait timed out");
            CbaVisible?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs Update1, Update4 and Update5 of the setup launcher unless the marker key says they
        /// are installed. Update1 asking for a reboot ends the run with RestartRequired; a script
        /// that is missing or refused ends it with PrerequisitesInstallFailed.
        /// </summary>
        private bool installPrerequisites()
        {
            string markerKey = RegistryHelper.REG_SIRONASETUPKEY + "\\" + prereqGuid.ToString();
            using (RegistryKey marker = Registry.CurrentUser.OpenSubKey(markerKey))
            {
                if (marker != null)
                { return true; }
            }

            logger.Info("Installing prerequisites");
            PrerequisitesInstall?.Invoke(this, EventArgs.Empty);

            bool done = false;
            EventHandler onDone = (sender, e) => done = true;

            Update1Worker worker1 = new Update1Worker();
            worker1.UpdateDone += onDone;
            worker1.DoWork();
            if (done && worker1.RebootRequired)
            {
                RebootNeeded = true;
                fail(RestartRequired, "Prerequisites need a restart");
                return false;
            }
            if (done)
            {
                done = false;
                Update4Worker worker4 = new Update4Worker();
                worker4.UpdateDone += onDone;
                worker4.DoWork();
            }
            if (done)
            {
                done = false;
                Update5Worker worker5 = new Update5Worker();
                worker5.UpdateDone += onDone;
                worker5.DoWork();
            }
            if (!done)
            {
                fail(PrerequisitesInstallFailed, "Prerequisites install failed");
                return false;
            }

            Registry.CurrentUser.CreateSubKey(markerKey).Close();
            logger.Info("Prerequisites installed");
            PrerequisitesInstallSuccess?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private void fail(EventHandler checkEvent, string message)
        {
            logger.Error("Check failed: {0}", message);
            checkEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
