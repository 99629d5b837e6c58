namespace FenraNo.Diagnostics
{
    using System.Runtime.CompilerServices;
    using NLog;

    /// <summary>
    /// Central logging facade of the product; writes through NLog.
    /// </summary>
    public static class SiCLogger
    {
        private const string DefaultLoggerName = "FenraNo";

        /// <summary>
        /// Whether the developer messages (Dev*, SiCDebugHelper) are written.
        /// </summary>
        public static bool IsDevelopmentLoggingEnabled { get; private set; }

        /// <summary>
        /// Name of the NLog logger the product messages go to; empty until set.
        /// </summary>
        public static string ProductLoggerName { get; private set; }

        /// <summary>
        /// Receives the analytics records (set by the host product).
        /// </summary>
        public static SiIAnalyticsLogger AnalyticsLogger { get; set; }

        /// <summary>
        /// Tells the state of the product, e.g. its active subsystem (set by the host product).
        /// </summary>
        public static SiIProductStateInformationProvider ProductState { get; set; }

        /// <summary>
        /// Sets the development switch and the product logger name.
        /// </summary>
        public static void SetGlobalInformation(bool isDevelopmentLoggingEnabled, string productLoggerName)
        {
            IsDevelopmentLoggingEnabled = isDevelopmentLoggingEnabled;
            ProductLoggerName = productLoggerName;
        }

        /// <summary>
        /// The lowest level the product logger writes, as SiEDebugReason (None when it writes nothing).
        /// </summary>
        public static SiEDebugReason GetGlobalThresholdSiEDebugReason()
        {
            Logger logger = GetProductLogger();
            for (int ordinal = LogLevel.Trace.Ordinal; ordinal <= LogLevel.Fatal.Ordinal; ordinal++)
            {
                if (logger.IsEnabled(LogLevel.FromOrdinal(ordinal)))
                    return (SiEDebugReason)(ordinal + 1);
            }
            return SiEDebugReason.None;
        }

        /// <summary>
        /// Writes the message with its call site to the product logger.
        /// </summary>
        public static void Log(SiELogLevel logLevel, string message, string callerMember, string callerFile, int callerLine)
        {
            if (logLevel == SiELogLevel.Off)
                return;
            var logEvent = new LogEventInfo(ToLogLevel(logLevel), GetProductLogger().Name, message);
            logEvent.SetCallerInfo(null, callerMember, callerFile, callerLine);
            GetProductLogger().Log(typeof(SiCLogger), logEvent);
        }

        /// <summary>
        /// Writes the message through the NLog logger of that name.
        /// </summary>
        public static void LogWithLoggerName(SiELogLevel logLevel, string loggerName, string message)
        {
            LogManager.GetLogger(loggerName).Log(ToLogLevel(logLevel), message);
        }

        /// <summary>
        /// Writes the message followed by the members of the object.
        /// </summary>
        public static void LogWithObjectMembers(SiELogLevel logLevel, string message, object obj, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            Log(logLevel, message + System.Environment.NewLine + SiCMessageMemberFormat.MemberToString(obj), callerMember, callerFile, callerLine);
        }

        public static void Trace(string message, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            Log(SiELogLevel.Trace, message, callerMember, callerFile, callerLine);
        }

        public static void Debug(string message, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            Log(SiELogLevel.Debug, message, callerMember, callerFile, callerLine);
        }

        public static void Info(string message, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            Log(SiELogLevel.Info, message, callerMember, callerFile, callerLine);
        }

        public static void Warning(string message, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            Log(SiELogLevel.Warning, message, callerMember, callerFile, callerLine);
        }

        public static void Error(string message, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            Log(SiELogLevel.Error, message, callerMember, callerFile, callerLine);
        }

        public static void Fatal(string message, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            Log(SiELogLevel.Fatal, message, callerMember, callerFile, callerLine);
        }

        /// <summary>
        /// Debug message written only when development logging is enabled.
        /// </summary>
        public static void DevDebug(string message, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            if (IsDevelopmentLoggingEnabled)
                Log(SiELogLevel.Debug, message, callerMember, callerFile, callerLine);
        }

        /// <summary>
        /// Error message written only when development logging is enabled.
        /// </summary>
        public static void DevError(string message, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            if (IsDevelopmentLoggingEnabled)
                Log(SiELogLevel.Error, message, callerMember, callerFile, callerLine);
        }

        private static Logger GetProductLogger()
        {
            return LogManager.GetLogger(string.IsNullOrEmpty(ProductLoggerName) ? DefaultLoggerName : ProductLoggerName);
        }

        private static LogLevel ToLogLevel(SiELogLevel logLevel)
        {
            return logLevel == SiELogLevel.Off ? LogLevel.Off : LogLevel.FromOrdinal((int)logLevel - 1);
        }
    }
}
