/*
 * Wraps an ILoggerFactory so that the loggers it hands out can have their levels lowered. Entity
 * Framework Core categories are always capped at Trace, and Evvovik categories keep their levels.
 * All other categories are capped at NonEvvovikMaxLogLevel when that option is set. Providers and
 * disposal pass straight through to the wrapped factory.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Evvovik.Logging
{
    public class LoggerFactoryProxy : ILoggerFactory
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly LoggerFactoryProxyOptions _options;

        public LoggerFactoryProxy(ILoggerFactory loggerFactory, LoggerFactoryProxyOptions options)
        {
            if (loggerFactory == null)
                throw new ArgumentNullException(nameof(loggerFactory));
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            _loggerFactory = loggerFactory;
            _options = options;
        }

        public ILogger CreateLogger(string categoryName)
        {
            var logger = _loggerFactory.CreateLogger(categoryName);

            // This check comes before the option, so Entity Framework Core loggers are wrapped
            // even when NonEvvovikMaxLogLevel is null.
            if (categoryName.StartsWith(WellKnownLoggingSources.EntityFramework, StringComparison.OrdinalIgnoreCase))
            {
                logger = new LoggerProxy(logger, LogLevel.Trace);
            }
            else if (_options.NonEvvovikMaxLogLevel != null)
            {
                if (categoryName.StartsWith(WellKnownLoggingSources.Evvovik, StringComparison.OrdinalIgnoreCase))
                {
                    // don't change the log levels of Evvovik specific logs
                }
                else
                {
                    // Example: with the option at Information, a Warning from a
                    // Microsoft.AspNetCore category is written as Information.
                    logger = new LoggerProxy(logger, _options.NonEvvovikMaxLogLevel.Value);
                }
            }

            return logger;
        }

        public void AddProvider(ILoggerProvider provider)
        {
            _loggerFactory.AddProvider(provider);
        }

        public void Dispose()
        {
            _loggerFactory.Dispose();
        }
    }
}
