/*
 * The launcher's setup checks, all run by the constructor: a supported operating system (64-bit,
 * not a remote desktop session), Windows 7 with its service pack, a bundle beside the launcher,
 * and free space for the install and the package cache. Each failed check adds its text to the
 * check result list and sets CheckFailed.
 */
using System;
using System.IO;
using System.Reflection;
using Brarario.Setup.Launcher;
using Brarario.Setup.Launcher.Resources;
using Brarario.Setup.Launcher.ViewModels;

namespace Brarario.Setup.Manager
{
    internal class SetupChecks
    {
        /// <summary>
        /// The launcher's Log, kept as a delegate so the checks load without the WPF application type.
        /// </summary>
        private Action<string> _log;
        private CheckResultViewModel _checkResultViewModel;

        public bool CheckFailed { get; private set; }

        /// <summary>
        /// No patch check is known, so this stays false.
        /// </summary>
        public bool NeedPatchInstall { get; private set; }

        public bool Is32bitOS { get; private set; }

        /// <summary>
        /// Windows 7 without service pack: the Windows Update Minipack installs what is missing.
        /// </summary>
        public bool IsWUAUpdateNeeded { get; private set; }

        public SetupChecks(SetupLauncher app, CheckResultViewModel checkResultViewModel)
        {
            _log = app.Log;
            _checkResultViewModel = checkResultViewModel;
            string setupDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

            Is32bitOS = !Environment.Is64BitOperatingSystem;
            if (Is32bitOS || IsRemoteSession(Environment.GetEnvironmentVariable("SESSIONNAME")))
                Fail(SetupLauncherRes.OPERATINGSYSTEM_VERSION_NOT_SUPPORTED);

            IsWUAUpdateNeeded = IsWindows7RTM(Environment.OSVersion.Version);
            if (IsWUAUpdateNeeded)
                Fail(SetupLauncherRes.WINDOWS_7_RTM_VERSION);

            if (!HasBundle(setupDir))
                Fail(SetupLauncherRes.VERIFICATION_FAILED);

            // The install and the package cache each take about the size of the setup files.
            long required = GetFolderSize(setupDir);
            if (!HasFreeSpace(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), required))
                Fail(string.Format(SetupLauncherRes.INSTALL_SPACE_SHORTAGE, required));
            if (!HasFreeSpace(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), required))
                Fail(string.Format(SetupLauncherRes.PACKAGE_CACHE_SHORTAGE, required));
        }

        internal static bool IsRemoteSession(string sessionName)
        {
            return sessionName != null && sessionName.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Windows 7 is 6.1; build 7600 is the release without service pack, 7601 has SP1.
        /// </summary>
        internal static bool IsWindows7RTM(Version osVersion)
        {
            return osVersion.Major == 6 && osVersion.Minor == 1 && osVersion.Build < 7601;
        }

        internal static bool HasBundle(string setupDir)
        {
            foreach (string bundle in new[] { "EvvovikTestBundle.exe", "Bundle.exe", "cba.exe" })
            {
                if (File.Exists(Path.Combine(setupDir, bundle)))
                    return true;
            }
            return false;
        }

        internal static long GetFolderSize(string folder)
        {
            long size = 0;
            foreach (FileInfo file in new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories))
                size += file.Length;
            return size;
        }

        internal static bool HasFreeSpace(string path, long required)
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace >= required;
        }

        private void Fail(string checkResult)
        {
            CheckFailed = true;
            _checkResultViewModel.CheckResultsList.Add(checkResult);
            _log("SetupChecks: " + checkResult);
        }
    }
}
