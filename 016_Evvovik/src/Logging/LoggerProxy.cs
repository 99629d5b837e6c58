/*
 * An ILogger decorator that lowers the level of each message and each IsEnabled query before
 * passing it to the wrapped logger. Scopes pass through untouched.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Evvovik.Logging
{
    public class LoggerProxy : ILogger
    {
        private readonly ILogger _logger;
        private readonly LogLevel _maxLogLevel;

        public LoggerProxy(ILogger logger, LogLevel maxLogLevel)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            _logger = logger;
            _maxLogLevel = maxLogLevel;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            logLevel = GetLogLevel(logLevel);

            _logger.Log(logLevel, eventId, state, exception, formatter);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            logLevel = GetLogLevel(logLevel);

            return _logger.IsEnabled(logLevel);
        }

        /// <summary>
        /// Error, Critical and None pass unchanged, and Debug always becomes Trace; other levels
        /// are capped at _maxLogLevel. Example: with a cap of Trace, a Warning is logged as Trace,
        /// while with a cap of Warning, Information stays Information.
        /// </summary>
        private LogLevel GetLogLevel(LogLevel logLevel)
        {
            if (logLevel >= LogLevel.Error)
                return logLevel;

            if (logLevel == LogLevel.Debug)
                return LogLevel.Trace;

            if (logLevel > _maxLogLevel)
                logLevel = _maxLogLevel;

            return logLevel;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return _logger.BeginScope(state);
        }
    }
}
