/*
 * Defines two log-level scales that share the values 1 to 6, from Trace to Fatal. SiEDebugReason
 * adds Ignore and None where SiELogLevel has Off. SiCLogger sets NLog up from XML and writes
 * through named loggers.
 */
using System.Diagnostics;
using NLog;
using NLog.Targets;
using NLog.Config;

using WelsaZo.Base.Capsel;
using Newtonsoft.Json;
using System.Xml;

namespace WelsaZo.Engine.Logging
{
    public enum SiEDebugReason
    {
        Ignore = -1,
        None = 0,
        Trace = 1,
        Debug = 2,
        Info = 3,
        Warning = 4,
        Error = 5,
        Fatal = 6
    }

    public enum SiELogLevel
    {
        Off = 0,
        Trace = 1,
        Debug = 2,
        Info = 3,
        Warning = 4,
        Error = 5,
        Fatal = 6
    }

    public static class SiCLogger
    {
        /// <summary>
        /// Replaces the NLog configuration by the one the XML describes.
        /// </summary>
        public static void SetupLogger(XmlReader reader)
        {
            LogManager.Configuration = new XmlLoggingConfiguration(reader, null);
        }

        /// <summary>
        /// Writes the message through the NLog logger of that name; Off writes nothing.
        /// </summary>
        public static void LogWithLoggerName(SiELogLevel logLevel, string loggerName, string message)
        {
            LogLevel level = logLevel == SiELogLevel.Off ? LogLevel.Off : LogLevel.FromOrdinal((int)logLevel - 1);
            LogManager.GetLogger(loggerName).Log(level, message);
        }
    }
}
