/*
 * Example: the host's part for the setup and activation analytics (024 with 023, the setup
 * analytics, NASAnalytics, 016 and 022), on Mono or Windows. The readers look under %TEMP%, so the given
 * folder becomes this run's temporary folder: SetupAnalytics\*.log and NASAnalytics.dump in it are
 * read. It prints the setup messages and the analytics entries, logs the entries to the "Analytics"
 * logger (022's fixed logging configuration), collects the machine inventory (Windows only) and
 * forwards the given file to the Logging Forwarder (API key FilesAPIKey in App.config).
 * Start: AnalyticsExample.exe <analytics folder> [file to forward]
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evvovik.Logging.Config;
using GALRALIX.CADCAM.Setup.Analytics;
using Newtonsoft.Json;
using WelsaZo.Engine.ActivationCollector;
using WelsaZo.Engine.Core;
using WelsaZo.Engine.SetupCollector;

static class AnalyticsExample
{
    static void Main(string[] args)
    {
        foreach (var name in new[] { "TEMP", "TMP", "TMPDIR" })
            Environment.SetEnvironmentVariable(name, Path.GetFullPath(args[0]));
        Run(args.Length > 1 ? new FileInfo(args[1]) : null);
    }

    // Apart from Main, so the readers' %TEMP% paths are made after the folder is set (Mono prepares them when it compiles a method).
    static void Run(FileInfo fileToForward)
    {
        var engine = new LoggerEngine(new StringReader(CFixedConfig.GetConfig()));

        var messages = new SetupAnalytics().AnalyseLog(Process.GetCurrentProcess().Id).ToList();
        Console.WriteLine("Setup messages in {0}: {1}", SetupAnalytics.LogDirectory, messages.Count);
        foreach (var message in messages)
            Console.WriteLine("  {0:u} {1} {2}/{3} {4}", message.UtcTimestamp, message.ShortProductName, message.Stage, message.Phase, JsonConvert.SerializeObject(message.Data));

        var setupEntries = new SetupDataReader().GetAnalyticsEntries(fileToForward);
        Console.WriteLine("Setup entries: {0}{1}", setupEntries.Count, setupEntries.Count == 0 && Type.GetType("Mono.Runtime") != null
            ? " (the reader asks WMI for the machine maker, which Mono does not have)" : "");
        var activationEntries = new ActivationDataReader().GetAnalyticsEntries(fileToForward);
        Console.WriteLine("Activation entries: {0}", activationEntries.Count);
        foreach (var entry in setupEntries.Concat(activationEntries))
        {
            Console.WriteLine("  " + JsonConvert.SerializeObject(entry));
            engine.GetAnalyticsLogger().LogToAnalytics(entry.logtype, entry.actiontype, entry.subtype, entry.data);
        }

        try
        {
            string user = Environment.UserName, fullName = "", domain = Environment.UserDomainName, anonym = "anonym", anonymFullName = "anonym", anonymDomain = "anonym";
            var inventory = SystemInfo.CollectWMICInfo(ref user, ref fullName, ref domain, ref anonym, ref anonymFullName, ref anonymDomain);
            Console.WriteLine("Machine inventory: " + string.Join(", ", inventory.Select(item => item.Key + " " + item.Value.Count)));
        }
        catch (Exception ex)
        {
            Console.WriteLine("Machine inventory: not collected, WMIC and WMI are Windows only ({0}: {1})", ex.GetType().Name, ex.Message);
        }

        if (fileToForward != null)
        {
            var taskId = engine.ForwardFile(fileToForward);
            Console.WriteLine("Forwarding {0}: {1}", fileToForward.Name, taskId == null
                ? "refused, no task id (sent only to a forwarder whose certificate carries the pinned key, with an API key, up to 8 MiB)" : "task " + taskId);
        }
        engine.WaitForFlush();
        Console.WriteLine("Log: " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs"));
    }
}
