/*
 * Defines two log-level scales that share the values 1 to 6, from Trace to Fatal. SiEDebugReason
 * adds Ignore and None where SiELogLevel has Off.
 */
using System.Diagnostics;
using NLog;
using NLog.Targets;
using NLog.Config;

using WelsaZo.Base.Capsel;
using Newtonsoft.Json;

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
}
