/*
 * When this option is null, loggers for categories outside Evvovik and Entity Framework Core are
 * returned unwrapped.
 */
using Microsoft.Extensions.Logging;

namespace Evvovik.Logging
{
    public class LoggerFactoryProxyOptions
    {
        public LogLevel? NonEvvovikMaxLogLevel { get; set; }
    }
}
