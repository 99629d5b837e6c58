using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace GALRALIX.CADCAM.Setup.Launcher
{
    public static class StartApplicationsService
    {
        /// <summary>
        /// Starts the bundle cba.exe beside the launcher with the launcher's command line, without
        /// waiting for it.
        /// </summary>
        public static void RunCbaExe(string cmdLine)
        {
            string setupDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            Process.Start(new ProcessStartInfo(Path.Combine(setupDir, "cba.exe"), cmdLine));
        }
    }
}
