using Microsoft.Win32;

namespace GALRALIX.CADCAM.Setup.Launcher
{
    public static class RegistryService
    {
        private const string RunOnceKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";

        /// <summary>
        /// Starts the given program once at the current user's next logon.
        /// </summary>
        public static void SetHKCURunOnceEntry(string path)
        {
            SetHKCURunOnceEntry(path, string.Empty);
        }

        public static void SetHKCURunOnceEntry(string path, string cmdLine)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunOnceKey))
            {
                key.SetValue("GALRALIXSetupLauncher", ("\"" + path + "\" " + cmdLine).Trim());
            }
        }
    }
}
