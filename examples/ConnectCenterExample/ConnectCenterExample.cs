/*
 * Example: the Connect Center (003, 019, 010) on Windows, the TelraRo host's part and a starting
 * application's part in one console program. The host starts 010's AutoUpdatePlugin (the Connect
 * Center, listening on its named pipe); the application notifies its start through 003's client; the
 * Connect Center's class loggers (System.Diagnostics.Trace, shown on the console) print what it
 * recorded; the host stops the plug-in.
 * Start: ConnectCenterExample.exe <application name> <version> [culture, default the current UI culture]
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using Evvovik.ConnectCenter.AutoUpdate.NotificationController;
using TelraRo.Plugin;
using TelraRo.Plugin.ConnectCenterAutoUpdate;

static class ConnectCenterExample
{
    static void Main(string[] args)
    {
        Trace.Listeners.Add(new ConsoleTraceListener());
        IInfrastructurePlugin plugin = new AutoUpdatePlugin();
        plugin.Start();
        Console.WriteLine("Connect Center plug-in started: " + plugin.IsStarted);

        var culture = args.Length > 2 ? new CultureInfo(args[2]) : CultureInfo.CurrentUICulture;
        var application = ConnectCenterNotificationHelperFactory.Create();
        for (int attempt = 1; ; attempt++)
        {
            try
            {
                application.NotifyAutoUpdateAboutApplicationStart(args[0], args[1], AppDomain.CurrentDomain.BaseDirectory, culture, false);
                Console.WriteLine("{0} {1} ({2}) notified its start", args[0], args[1], culture.Name);
                break;
            }
            catch (EndpointNotFoundException) when (attempt < 50)
            {
                Thread.Sleep(100); // the plug-in opens its pipe on its own thread
            }
        }

        plugin.Stop();
        Console.WriteLine("Connect Center plug-in stopped");
    }
}
