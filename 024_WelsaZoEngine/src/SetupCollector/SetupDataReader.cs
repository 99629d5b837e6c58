/*
 * Turns the setup analytics log of the current process into a queue of telemetry entries, eleven
 * per setup session. The public entry point groups the analysed messages by session and sends each
 * group, newest first, through `interpretLogEntries`. That method reads the bundle, launch and
 * environment data and the prerequisite and abort markers, and it also reads Windows, drive and
 * hardware facts. It then builds one record per setup stage. Each record copies the same machine
 * and product fields and adds its own stage name, duration, error code and state. The product code
 * found for a session is written to a static on `SetupExtension`, so it is shared state that each
 * session overwrites.
 */
namespace WelsaZo.Engine.SetupCollector
{
    #region USINGS

    using GALRALIX.CADCAM.Setup.Analytics;
    using GALRALIX.CADCAM.Setup.Analytics.Data;
    using GALRALIX.CADCAM.Setup.Analytics.Messages;
    using Microsoft.Win32;
    using WelsaZo.Base.Capsel;
    using WelsaZo.Engine.DataExtension;
    using WelsaZo.Engine.Logging;
    using WelsaZo.Engine.Logs;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;

    #endregion USINGS

    /// <summary>
    /// Reads analytics messages through one `SetupAnalytics` instance and turns them into
    /// `AnalyticsEntry` items. Each entry carries a `SetupCapsel` describing one stage of a setup
    /// run.
    /// </summary>
    public class SetupDataReader
    {
        #region ENUMS

        /// <summary>
        /// Each member's name, taken with `Enum.GetName`, is the phase text that the
        /// `SetupExtension` lookups match against messages.
        /// </summary>
        private enum Phases
        {
            Startup, Environment, PrerequisitesInstalled, PrerequisitesMissing,
            PrerequisitesInstallError, PrerequisitesInstallSuccess, PrerequisitesResult,
            BundleInfo, BeginVerify, EndVerify, BeginProgress, BeginPackage_MvBlueFoxDriver_x64,
            BeginPackage_PCODE_Msi_x64, BeginPackage_PCODE_Mill_Import_Msi_x64,
            BeginPackage_PCODE_TLib_Msi_x64, BeginPackage_PCODE_BlockDB_Msi_x64,
            BeginPackage_PCODE_ProcessDB_Msi_x64, FinalResult
        }

        /// <summary>
        /// Names the component that logged a message. The same phase text is looked up under one of
        /// these two stages.
        /// </summary>
        private enum Stages
        {
            SetupLauncher, CustomBA
        }

        #endregion ENUMS

        #region FIELDS

        /// <summary>
        /// Created once in the constructor and used by both properties and by every `AnalyseLog`
        /// call that this reader makes.
        /// </summary>
        private SetupAnalytics _setupAnalytics;

        #endregion FIELDS

        #region PROPERTIES

        /// <summary>
        /// Reports the analytics object's `LfsServiceAvailable` flag unchanged.
        /// </summary>
        public bool IsLFSAvailible
        {
            get
            {
                return _setupAnalytics.LfsServiceAvailable;
            }
        }

        /// <summary>
        /// Reports whether analytics participation is enabled, as held by the shared analytics
        /// object.
        /// </summary>
        public bool IsParticipationEnabled
        {
            get
            {
                return _setupAnalytics.ParticipateAnalytics;
            }
        }

        #endregion PROPERTIES

        #region CONSTRUCTOR

        /// <summary>
        /// No log is read here. Reading happens only when `GetAnalyticsEntries` is called.
        /// </summary>
        public SetupDataReader()
        {
            _setupAnalytics = new SetupAnalytics();
        }

        #endregion CONSTRUCTOR

        #region INTERFACE

        /// <summary>
        /// The file is used only for its `Name`, which goes into `file_name` on some records. A
        /// null file means no name is attached anywhere. Failures are logged, not thrown, so
        /// callers get an empty or partial queue instead of an exception.
        /// </summary>
        public Queue<AnalyticsEntry> GetAnalyticsEntries(FileInfo extendedInfo)
        {
            return doGetAnalyticsEntries(extendedInfo);
        }

        #endregion INTERFACE

        #region PRIVAT METHODS

        /// <summary>
        /// Maps what was found for one stage to a state string. Cancellation wins over everything.
        /// Without stage data the result is "Error" or "Skipped", depending on the error flag. With
        /// stage data, a positive duration gives "Completed" and zero or less gives "Not executed".
        /// For example, (true, false, 1500, false) gives "Completed", and (false, true, 0, false)
        /// gives "Error".
        /// </summary>
        private string parsePhase(bool baHasData, bool baErrorHasData, int baDuration, bool isCanceled)
        {
            string phase = "Skipped";
            if (isCanceled)
                phase = "Canceled";
            else
            {
                if (!baHasData)
                {
                    // BA is not executed
                    if (baErrorHasData)
                        phase = "Error";
                    else
                        // Nothing has executed.
                        phase = "Skipped";
                }
                else
                {
                    // BA is executed
                    if (baDuration > 0)
                        phase = "Completed";
                    else
                        phase = "Not executed";
                }
            }
            return phase;
        }

        /// <summary>
        /// Asks the analytics object for the messages of the current process ID, groups them by
        /// `SessionID`, and orders each group by UTC timestamp. `LastEntryTimeStamp` holds the
        /// latest message of a group, not a bare time. The grouping query is deferred, so `Count`,
        /// `First` and the ordered loop each evaluate it again.
        /// </summary>
        private Queue<AnalyticsEntry> doGetAnalyticsEntries(FileInfo dumpFileInfo)
        {
            List<BaseMessage> explicitLogEntries = null;
            // A single queue collects the entries of every session, in the order the sessions are
            // processed.
            Queue<AnalyticsEntry> analyticsEntries = new Queue<AnalyticsEntry>();
            try
            {
                // Retrieving all group log entries
                var analyticCollectionsGroups = _setupAnalytics.AnalyseLog(Process.GetCurrentProcess().Id)
                    .GroupBy(group => group.SessionID)
                    .Select(group => new
                    {
                        Id = group.Key,
                        LastEntryTimeStamp = group.OrderBy(u => u.UtcTimestamp).Last(),
                        LogEntries = group.OrderBy(u => u.UtcTimestamp).AsEnumerable()
                    });

                // Holds the messages of the session being interpreted. The multi-session branch
                // builds a new list per session so that sessions never mix.
                explicitLogEntries = new List<BaseMessage>();

                // With more than one session, they are processed from the latest last message to
                // the earliest. Each session adds its own eleven entries, so the newest run's
                // entries come first in the queue.
                if (analyticCollectionsGroups.Count() > 1)
                {
                    // Process is multiple times
                    foreach (var analyticCollectionsGroup in analyticCollectionsGroups.OrderByDescending(data => data.LastEntryTimeStamp.UtcTimestamp))
                    {
                        explicitLogEntries = new List<BaseMessage>();
                        explicitLogEntries.AddRange(analyticCollectionsGroup.LogEntries);
                        // This inner catch keeps one failing session from stopping the rest.
                        // Entries a session enqueued before it failed stay in the queue.
                        try
                        {
                            interpretLogEntries(ref explicitLogEntries, ref analyticsEntries, dumpFileInfo);
                        }
                        catch (Exception ex)
                        {
                            SiCLogger.LogWithLoggerName(SiELogLevel.Error, "Entry", "SetupDataReader: Interpreting Multiple Entries. " + ex.Message);
                        }
                    }
                }
                else
                {
                    // only single run
                    explicitLogEntries.AddRange(analyticCollectionsGroups.First().LogEntries);
                    // With one group, that group is used. With no groups, `First` throws, the
                    // outer catch logs "No Telemetry Data", and an empty queue is returned.
                    interpretLogEntries(ref explicitLogEntries, ref analyticsEntries, dumpFileInfo);
                }
            }
            catch (Exception ex)
            {
                SiCLogger.LogWithLoggerName(SiELogLevel.Error, "Entry", "SetupDataReader: No Telemetry Data. " + ex.Message);
            }
            // Returned even after a failure, so the queue may be empty or hold only the sessions
            // that succeeded.
            return analyticsEntries;
        }

        /// <summary>
        /// Reads the facts of one session from its messages, then enqueues exactly eleven entries,
        /// one per stage index from 0 to 10. An empty list returns without enqueuing anything. The
        /// `ref` parameters are never reassigned. The queue is changed only through `Enqueue`.
        /// </summary>
        private void interpretLogEntries(ref List<BaseMessage> logCollection, ref Queue<AnalyticsEntry> entries, FileInfo dumpFileInfo)
        {
            if (logCollection.Count == 0)
                return;

            bool isFound = false;
            // Bundle info and the start of progress are both looked up under the `CustomBA` stage.
            // Either may be null when that part of setup never logged.
            BundleInfoData bundleInfo = logCollection.GetBundleInfo(Enum.GetName(typeof(Phases), Phases.BundleInfo), Enum.GetName(typeof(Stages), Stages.CustomBA), out isFound);
            BaseMessage baBeginProgress = logCollection.GetMessage(Enum.GetName(typeof(Phases), Phases.BeginProgress), Enum.GetName(typeof(Stages), Stages.CustomBA));
            // "PreReq" is kept as the action type only when no bundle info exists. Otherwise the
            // bundle action is used, and a non-empty bundle tag replaces it.
            string setupType = "PreReq";
            string logType = "Setup";

            if (bundleInfo != null)
            {
                //
                //  Product Info
                //
                setupType = bundleInfo.BundleAction;
                if (!string.IsNullOrEmpty(bundleInfo.BundleTag))
                    setupType = bundleInfo.BundleTag;
            }

            // The product code comes from the `BeginProgress` message. If that message is absent
            // or its short name is empty, the launcher's `Environment` message is tried next. If
            // both fail, the code stays empty.
            string productCode = "";
            if (baBeginProgress != null)
                productCode = baBeginProgress.ShortProductName;

            if (string.IsNullOrEmpty(productCode))
            {
                // No Entry in progress !!! Probably product already installed .... return SETUP check Dat file in Extended file!
                BaseMessage gotEnvironment = logCollection.GetMessage(Enum.GetName(typeof(Phases), Phases.Environment), Enum.GetName(typeof(Stages), Stages.SetupLauncher));
                if (gotEnvironment != null)
                    productCode = gotEnvironment.ShortProductName;
            }
            // Stored in a static before the `SetupExtension` lookups below, so it reflects the
            // session being interpreted. In the multi-session loop, each session overwrites the
            // previous value.
            DataExtension.SetupExtension.PCODE = productCode;

            //
            //  Start Info
            //
            bool startFound = false;
            // The launcher's `Startup` message supplies the launcher and product versions, the
            // product full name, the command line and the launcher location used below.
            ProductInfoData launchInfo = DataExtension.SetupExtension.GetProductInfo(logCollection,
                                                                            Enum.GetName(typeof(Phases), Phases.Startup),
                                                                            Enum.GetName(typeof(Stages), Stages.SetupLauncher),
                                                                            out startFound);

            //
            //  Environment
            //
            bool environmentFound = false;
            // Can be null. The code guards every later use of it: machine name, user-interactive
            // mode and the domain check.
            EnvironmentData environmentData = DataExtension.SetupExtension.GetEnviromentInfo(logCollection,
                                                                                             Enum.GetName(typeof(Phases), Phases.Environment),
                                                                                             Enum.GetName(typeof(Stages), Stages.SetupLauncher),
                                                                                             out environmentFound);

            // Version Info
            VersionSplitter launcherVersion = new VersionSplitter(launchInfo.LauncherVersion);
            // Default product version and name come from the launch info. For any action other
            // than "Install", they are replaced by values parsed from the bundle display name.
            VersionSplitter productVersion = new VersionSplitter(launchInfo.ProductVersion);
            string productname = launchInfo.ProductFullName;

            if (setupType != "Install" && bundleInfo != null)
            {
                // Process on Maintenance

                string[] productInfo = bundleInfo.BundleDisplayName.Split();
                // Splits the display name on whitespace. The version becomes the token after "SW",
                // a dot, and the token after "Build". For example, "A B SW 5.2 Build 117" gives
                // "5.2.117", and the name becomes "A B 5.2". If "SW" is absent, `IndexOf` gives
                // -1, so the token at index 0 is used and the name loop adds nothing.
                productVersion = new VersionSplitter(productInfo[Array.IndexOf(productInfo, "SW") + 1] + "."
                                                    + productInfo[Array.IndexOf(productInfo, "Build") + 1]);

                productname = "";
                for (int i = 0; i < Array.IndexOf(productInfo, "SW"); i++)
                {
                    productname += productInfo[i];
                    productname += " ";
                }
                productname += productInfo[Array.IndexOf(productInfo, "SW") + 1];
            }

            bool isDomainConnect = false;

            // Counts as a domain user when the user's domain name differs from the machine name.
            // Matching names, or missing environment data, mean a local user.
            if (environmentData != null)
                isDomainConnect = environmentData.UserDomainName.CompareTo(environmentData.MachineName) != 0 ? true : false;

            string systemString = "Evvovik Dental Systems GmbH";
            string systemModel = "";
            // The first argument is a copy of the manufacturer string taken before the call.
            // Overwriting `systemString` through `ref` does not change what is compared.
            // Afterwards, `systemString` holds the last manufacturer that WMI reported.
            bool isEvvovik = IsEvvovikPC(systemString, ref systemString, ref systemModel);

            //
            // Prerequisites
            //
            bool prereqisitesFound = DataExtension.SetupExtension.PhaseExists(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.PrerequisitesMissing),
                                                                                Enum.GetName(typeof(Stages), Stages.SetupLauncher));

            // An install error and a successful install are only checked when prerequisites were
            // reported missing. If nothing was missing, both stay false.
            bool prereqisitesInstallError = prereqisitesFound && DataExtension.SetupExtension.PhaseExists(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.PrerequisitesInstallError),
                                                                                Enum.GetName(typeof(Stages), Stages.SetupLauncher));

            bool prereqisitesInstallled = prereqisitesFound && DataExtension.SetupExtension.PhaseExists(logCollection,
                                                                            Enum.GetName(typeof(Phases), Phases.PrerequisitesInstalled),
                                                                            Enum.GetName(typeof(Stages), Stages.SetupLauncher));
            // Check is setup aborted
            bool isFound_Aborted = false;
            // Aborted status comes from the whole session's messages. It drives the "Aborted"
            // summary and the `Canceled` state of the package stages.
            bool isSetupAborted = DataExtension.SetupExtension.SetupAborted(logCollection, out isFound_Aborted);

            // Check if Pre-Requesits are canceled
            bool isPreReqCanceled = false;
            string preReqErrorCode = "";
            bool isauntFound = false;
            // The prerequisite error code is read only after an install error. `isauntFound` stays
            // false otherwise, and case 0 then reports an empty error code.
            if (prereqisitesInstallError)
            {
                preReqErrorCode = DataExtension.SetupExtension.GetErrorCode(logCollection,
                                       Enum.GetName(typeof(Phases), Phases.PrerequisitesResult),
                                       Enum.GetName(typeof(Stages), Stages.SetupLauncher),
                                       out isauntFound);
                if (string.IsNullOrEmpty(preReqErrorCode))
                    preReqErrorCode = "";
                // This code is reclassified from an install error to a cancellation. The
                // prerequisite stage then reports `Canceled` and the summary reports "Aborted".
                if (preReqErrorCode == "0x642")
                {
                    prereqisitesInstallError = false;

                    isPreReqCanceled = true;
                }
            }

            //
            // Product Install Session
            //
            string mode = environmentData != null && environmentData.UserInteractive ? "Interactive" : "Remote";
            // A dump file is attached by name only to the prerequisite record, on an install
            // error, and to the summary record, when setup was not aborted.
            bool hasErrorDump = dumpFileInfo == null ? false : true;

            // For example, a canceled prerequisite run gives "Aborted" even if the main setup
            // logged no abort.
            string setupStatus = isSetupAborted || isPreReqCanceled ? @"Aborted" : @"Completed";

            bool isEntryFound = false;
            // The `CustomBA` final result code is shared by the summary and by stages 2 to 10. Its
            // found flag is the error flag that `parsePhase` uses for each package stage.
            string setupErrorCode = DataExtension.SetupExtension.GetErrorCode(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.FinalResult),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out isEntryFound);

            string windowType = "";
            string winBuild = "";
            string winReleaseId = "";
            // On success, the product name gets an "MS " prefix. On failure, all three Windows
            // values stay empty strings.
            bool isWinRelease = getWinRelease(out windowType, out winBuild, out winReleaseId);

            if (isWinRelease)
                windowType = "MS " + windowType;
            // Turns the launcher folder into a coarse origin label, so no full path is stored in
            // the record.
            string launcherLocation = parseDir(launchInfo.LauncherLocation);
            //
            //  Entries
            //
            LogCollector logColl = new LogCollector();
            // Index `i` selects which stage this record describes. Every record gets a fresh
            // `SetupCapsel` built from the same shared session values, so only `setup_stage` and
            // possibly `file_name` differ between the eleven.
            for (int i = 0; i < 11; i++)
            {
                // The command line passes through `LogCollector.Annonyme` before being stored. The
                // model is given twice, and the first of the two falls back to "Unknown" when the
                // manufacturer did not match.
                SetupCapsel innerSetup = new SetupCapsel(launcherVersion.Major, launcherVersion.Minor, launcherVersion.Version, launcherVersion.Revision,
                                                    productCode, productname,
                                                    productVersion.Major, productVersion.Minor, productVersion.Version, productVersion.Revision,
                                                    logColl.Annonyme(launchInfo.CmdLine),
                                                    launcherLocation,
                                                    environmentData != null ? environmentData.MachineName : "Unknown",
                                                    isEvvovik ? systemModel : "Unknown", systemString, systemModel,
                                                    windowType, winBuild, winReleaseId,
                                                    isDomainConnect ? "Domain User" : "Local User");

                switch (i)
                {
                    case 0:
                        {
                            bool found0 = false;
                            // "Missing" means the launcher logged missing prerequisites. It is
                            // joined with the `parsePhase` result, for example "Missing-Completed"
                            // or "Exist-Skipped".
                            string prereqStatus = prereqisitesFound ? "Missing" : "Exist";
                            string prereqErrorCode = preReqErrorCode;
                            // The prerequisite duration runs from launcher `Startup` to `CustomBA`
                            // `BeginProgress`, converted to milliseconds. If either end is
                            // missing, `found0` is false and the state falls to "Skipped" or
                            // "Error".
                            int prereqDuration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.Startup),
                                                                                Enum.GetName(typeof(Stages), Stages.SetupLauncher),
                                                                                Enum.GetName(typeof(Phases), Phases.BeginProgress),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found0).
                                                                                ToMs();
                            string prereqInfo = parsePhase(found0, prereqisitesInstallError, prereqDuration, isPreReqCanceled);
                            // A logged successful prerequisite install overrides the computed
                            // state. With prerequisites missing, this gives
                            // "Missing-Exist-Installed".
                            if (prereqisitesInstallled)
                                prereqInfo = "Exist-Installed";

                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"Prerequisites",
                                duration = prereqDuration,
                                error_code = isauntFound ? prereqErrorCode : "",
                                state = prereqStatus + "-" + prereqInfo
                            };

                            // Install-error output is attached only when a dump file was supplied.
                            if (hasErrorDump && prereqisitesInstallError)
                                innerSetup.file_name = dumpFileInfo.Name;
                            break;
                        }
                    case 1:
                        {
                            // Extended Log
                            bool found1 = false;
                            // The summary adds the main setup span, `BeginProgress` to
                            // `FinalResult`, to the launcher span, `Startup` to `BeginProgress`.
                            // For example, 30000 ms plus 2000 ms gives 32000 ms.
                            int setupDuration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.BeginProgress),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                Enum.GetName(typeof(Phases), Phases.FinalResult),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found1).ToMs();

                            bool found2 = false;
                            int phase1Duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.Startup),
                                                                                Enum.GetName(typeof(Stages), Stages.SetupLauncher),
                                                                                Enum.GetName(typeof(Phases), Phases.BeginProgress),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found2).ToMs();

                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"Summary",
                                duration = setupDuration + phase1Duration,
                                error_code = setupErrorCode,
                                state = setupStatus
                            };

                            // The dump name goes on the summary for any run that was not aborted,
                            // including one whose prerequisites were canceled.
                            if (hasErrorDump && !isSetupAborted)
                                innerSetup.file_name = dumpFileInfo.Name;

                            break;
                        }
                    case 2:
                        {
                            bool found3 = false;

                            // This stage starts at a literal package phase name that is not in
                            // `Phases`. Its possible end markers are every later package phase
                            // plus `FinalResult`. Each following case drops the first marker of
                            // this list, so a stage's end list holds only phases that come after
                            // it in this sequence.
                            int setupMvBluefox_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                "BeginPackage_MvBlueFoxDriver.msi",
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                new string[] { "BeginPackage_AutoUpdate.msi",
                                                                                                "BeginPackage_HardwareWhitelist.msi",
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Mill_Import_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_TLib_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_BlockDB_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_ProcessDB_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.FinalResult)},
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found3).
                                                                                ToMs();
                            // Stages 2 to 9 share the same inputs to `parsePhase`: the stage's own
                            // found flag and duration, the final-result found flag as the error
                            // flag, and the session abort flag as the cancellation flag.
                            string mvBluefoxInfo = parsePhase(found3, isEntryFound, setupMvBluefox_duration, isSetupAborted);

                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"MV Bluefox",
                                duration = setupMvBluefox_duration,
                                error_code = setupErrorCode,
                                state = mvBluefoxInfo
                            };
                            break;
                        }
                    case 3:
                        {
                            bool found4 = false;

                            // Starts at the auto-update package phase and ends at the next package
                            // phase found in the shorter list.
                            int setupConnectCenter_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                "BeginPackage_AutoUpdate.msi",
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                new string[] { "BeginPackage_HardwareWhitelist.msi",
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Mill_Import_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_TLib_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_BlockDB_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_ProcessDB_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.FinalResult)},
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found4).ToMs();

                            string connectCenterInfo = parsePhase(found4, isEntryFound, setupConnectCenter_duration, isSetupAborted);

                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"Connect Center",
                                duration = setupConnectCenter_duration,
                                error_code = setupErrorCode,
                                state = connectCenterInfo
                            };
                            break;
                        }

                    case 4:
                        {
                            bool found5 = false;

                            // Starts at the hardware whitelist package phase. From here on, the
                            // start and end markers are names taken from `Phases`.
                            int setupHwWl_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                    "BeginPackage_HardwareWhitelist.msi",
                                                                    Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                    new string[] { Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Msi_x64),
                                                                                    Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Mill_Import_Msi_x64),
                                                                                    Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_TLib_Msi_x64),
                                                                                    Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_BlockDB_Msi_x64),
                                                                                    Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_ProcessDB_Msi_x64),
                                                                                    Enum.GetName(typeof(Phases), Phases.FinalResult)},
                                                                    Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                    out found5).ToMs();

                            string hwWlInfo = parsePhase(found5, isEntryFound, setupHwWl_duration, isSetupAborted);

                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"HW White List",
                                duration = setupHwWl_duration,
                                error_code = setupErrorCode,
                                state = hwWlInfo
                            };
                            break;
                        }
                    case 5:
                        {
                            bool found6 = false;

                            // The first product package phase runs up to any of the four later
                            // product phases or `FinalResult`.
                            int setupMsi_1_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Msi_x64),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                new string[] { Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Mill_Import_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_TLib_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_BlockDB_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_ProcessDB_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.FinalResult)},
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found6).
                                                                                ToMs();
                            string msi1Info = parsePhase(found6, isEntryFound, setupMsi_1_duration, isSetupAborted);

                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"Product",
                                duration = setupMsi_1_duration,
                                error_code = setupErrorCode,
                                state = msi1Info
                            };
                            break;
                        }
                    case 6:
                        {
                            bool found7 = false;

                            // Starts at the mill import package phase. Its end list leaves out the
                            // product and mill import phases.
                            int setupMsi_2_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_Mill_Import_Msi_x64),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                new string[] { Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_TLib_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_BlockDB_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_ProcessDB_Msi_x64),
                                                                                                Enum.GetName(typeof(Phases), Phases.FinalResult)},
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found7).
                                                                                ToMs();
                            string msi2Info = parsePhase(found7, isEntryFound, setupMsi_2_duration, isSetupAborted);

                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"Mill Import",
                                duration = setupMsi_2_duration,
                                error_code = setupErrorCode,
                                state = msi2Info
                            };
                            break;
                        }
                    case 7:
                        {
                            bool found8 = false;

                            // Starts at the TLib package phase. Only the BlockDB, ProcessDB and
                            // final result phases remain as possible ends.
                            int setupMsi_3_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_TLib_Msi_x64),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                new string[] { Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_BlockDB_Msi_x64),
                                                                                    Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_ProcessDB_Msi_x64),
                                                                                    Enum.GetName(typeof(Phases), Phases.FinalResult)},
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found8).
                                                                                ToMs();

                            string msi3Info = parsePhase(found8, isEntryFound, setupMsi_3_duration, isSetupAborted);
                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"TLibBio",
                                duration = setupMsi_3_duration,
                                error_code = setupErrorCode,
                                state = msi3Info
                            };
                            break;
                        }
                    case 8:
                        {
                            bool found9 = false;

                            // Starts at the BlockDB package phase and ends at the ProcessDB
                            // package phase or the final result.
                            int setupMsi_4_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_BlockDB_Msi_x64),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                new string[] { Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_ProcessDB_Msi_x64),
                                                                                    Enum.GetName(typeof(Phases), Phases.FinalResult)},
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found9).
                                                                                ToMs();

                            string msi4Info = parsePhase(found9, isEntryFound, setupMsi_4_duration, isSetupAborted);
                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"BlockDB",
                                duration = setupMsi_4_duration,
                                error_code = setupErrorCode,
                                state = msi4Info
                            };
                            break;
                        }
                    case 9:
                        {
                            bool found10 = false;

                            // The last package has a single end marker, `FinalResult`, passed as a
                            // plain name instead of a list.
                            int setupMsi_5_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.BeginPackage_PCODE_ProcessDB_Msi_x64),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                Enum.GetName(typeof(Phases), Phases.FinalResult),
                                                                                Enum.GetName(typeof(Stages), Stages.CustomBA),
                                                                                out found10).ToMs();
                            string msi5Info = parsePhase(found10, isEntryFound, setupMsi_5_duration, isSetupAborted);
                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"ProcessDb",
                                duration = setupMsi_5_duration,
                                error_code = setupErrorCode,
                                state = msi5Info
                            };
                            break;
                        }
                    case 10:
                        {
                            bool found11 = false;

                            // The checksum stage is timed between the launcher's `BeginVerify` and
                            // `EndVerify`. Its state depends only on whether both were found, not
                            // on `parsePhase`.
                            int setupChecksum_duration = DataExtension.SetupExtension.GetElapsedTime(logCollection,
                                                                                Enum.GetName(typeof(Phases), Phases.BeginVerify),
                                                                                Enum.GetName(typeof(Stages), Stages.SetupLauncher),
                                                                                Enum.GetName(typeof(Phases), Phases.EndVerify),
                                                                                Enum.GetName(typeof(Stages), Stages.SetupLauncher),
                                                                                out found11).ToMs();
                            innerSetup.setup_stage = new PhaseInfo_Ms()
                            {
                                name = @"Verify Checksum",
                                duration = setupChecksum_duration,
                                error_code = setupErrorCode,
                                state = found11 ? "Done" : "Skipped"
                            };
                            break;
                        }

                    default:
                        break;
                }

                // Every record carries the same log type "Setup", the session's action type and
                // the interaction mode. This runs for each of the eleven indices, whatever the
                // switch did.
                entries.Enqueue(new AnalyticsEntry()
                {
                    logtype = logType,
                    actiontype = setupType,
                    subtype = mode,
                    data = innerSetup
                });
            }
        }

        /// <summary>
        /// Returns "Unknown" for a null path. Paths under the user profile's Downloads or Desktop
        /// folder give "WebInstaller", matched without regard to case, and an empty path gives
        /// "Local". Otherwise the label comes from the drive type of the path's root. For example,
        /// "E:\setup" on a CD drive gives "DVD", and a fixed drive gives "Other" unless the path
        /// contains "Downloads".
        /// </summary>
        private string parseDir(string launcherLocation)
        {
            // The parent of the Documents folder is taken as the profile folder. Both compared
            // folders are built from it and lower-cased, to match the lower-cased path.
            string documents = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            string downloads = Path.Combine(documents, "Downloads").ToLower();
            string desktop = Path.Combine(documents, "Desktop").ToLower();
            if (launcherLocation != null)
            {
                if (launcherLocation.ToLower().Contains(downloads))
                    return "WebInstaller";
                if (launcherLocation.ToLower().Contains(desktop))
                    return "WebInstaller";
                if (string.IsNullOrEmpty(launcherLocation))
                    return "Local";

                // Parse root Name. -> Network, External, DVD
                DirectoryInfo launchDir = new DirectoryInfo(launcherLocation);
                // A root that no listed drive has as its name, such as one not starting with a
                // drive letter, maps to `DriveType.Unknown` and falls through to the later checks.
                DriveType driveType = checkDriveLetter(launchDir.Root.Name);

                if (driveType == DriveType.CDRom)
                    return @"DVD";
                if (driveType == DriveType.Network)
                    return "Network";
                if (driveType == DriveType.Removable)
                    return "USB";

                // This check is case-sensitive and matches "Downloads" anywhere in the path, so a
                // Downloads folder outside the profile, or on a fixed drive, still counts as
                // "WebInstaller".
                if (launcherLocation.Contains("Downloads"))
                    return "WebInstaller";
                return "Other";
            }
            else
                return "Unknown";
        }

        /// <summary>
        /// Reads the product name, build lab and release ID from the Windows NT `CurrentVersion`
        /// key under `HKEY_LOCAL_MACHINE`, opened read-only. Missing values leave their outputs
        /// empty. Any exception is swallowed, and the method then returns false with empty strings.
        /// </summary>
        private bool getWinRelease(out string prodName, out string buildLab, out string releaseId)
        {
            bool isFound = false;

            prodName = "";
            buildLab = "";
            releaseId = "";

            try
            {
                using (RegistryKey sKey = Registry.LocalMachine)
                {
                    using (RegistryKey subKey = sKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", false))
                    {
                        if (subKey != null)
                        {
                            string productName = subKey.GetValue(@"ProductName") as string;
                            string buildLap = subKey.GetValue(@"BuildLab") as string;
                            string releaseIdLab = subKey.GetValue(@"ReleaseId") as string;

                            if (productName != null)
                                prodName = prodName + productName;
                            if (buildLap != null)
                                buildLab = buildLab + buildLap;
                            if (buildLap != null)
                                releaseId = releaseId + releaseIdLab;
                        }

                        isFound = true;
                    }
                }
            }
            catch { }

            return isFound;
        }

        /// <summary>
        /// Matches the root name exactly against each drive's `Name`, for example "C:\". The first
        /// drive with an equal name gives the result, and no match gives `Unknown`.
        /// </summary>
        private DriveType checkDriveLetter(string driveName)
        {
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                if (driveName == driveInfo.Name)
                {
                    return driveInfo.DriveType;
                }
            }
            return DriveType.Unknown;
        }

        /// <summary>
        /// Queries WMI `Win32_ComputerSystem` and stores each instance's manufacturer and model
        /// through the `ref` parameters. It stops with true at the first manufacturer that equals
        /// the requested one, compared with case. With no match, it returns false and keeps the
        /// last instance's values. A model that cannot be read becomes an empty string.
        /// </summary>
        private bool IsEvvovikPC(string requestedManufacturer, ref string sysManufacturer, ref string sysModel)
        {
            bool ret = false;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
            foreach (ManagementObject os in searcher.Get())
            {
                string manufacturer = os["Manufacturer"].ToString();
                sysManufacturer = manufacturer;
                try
                {
                    sysModel = os["Model"].ToString();
                }
                catch { sysModel = ""; }
                if (manufacturer.Equals(requestedManufacturer))
                {
                    ret = true; break;
                }
            }
            return ret;
        }

        #endregion PRIVATE METHODS
    }
}
