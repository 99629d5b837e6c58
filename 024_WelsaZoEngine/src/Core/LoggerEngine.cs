/*
 * Configures application logging from XML, exposes the shared analytics logger, flushes pending
 * messages and forwards dump files to a logging forwarder service. ForwardFile first rejects files
 * over 8 MB. GetForwarder then reads the FilesAPIKey app setting and, when it is present, builds a
 * ForwarderClient that serves one upload and is disposed afterwards. A missing key, or no service
 * found, yields null instead of an exception. ProgressableWorkerWatcher stores upload progress
 * under one lock shared by all its instances. NLogInternalLoggerWrapper routes
 * Microsoft.Extensions.Logging calls from the forwarding library into NLog's internal logger.
 */
using Microsoft.Extensions.Logging;
using NLog;
using NLog.Common;
using Evvovik.LoggingForwarderService;
using Evvovik.LoggingForwarderService.Net.Http;
using Evvovik.Net;
using Evvovik.Net.Http;
using Evvovik.Registration;
using Evvovik.Threading;
using Evvovik.Web;
using WelsaZo.Engine.Logging;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace WelsaZo.Engine.Core
{
    /// <summary>
    /// Analytics POC V2 logging engine
    /// </summary>
    public class LoggerEngine
    {
        #region Private Attributes

        /// <summary>
        /// Analytics logger object
        /// </summary>
        private SiIAnalyticsLogger _analyticsLogger;

        #endregion

        #region Contructor

        /// <summary>
        /// Logger engine contructor
        /// </summary>
        /// <param name="configStream"></param>
        public LoggerEngine(StringReader configStream)
        {
            //Initialize logger from the given configuration
            using (XmlReader reader = XmlReader.Create(configStream))
            {
                // The XmlReader is disposed as soon as SetupLogger returns, so the whole
                // configuration has to be consumed during this call.
                SiCLogger.SetupLogger(reader);
            }
        }

        /// <summary>
        /// Get analytics logger
        /// </summary>
        /// <returns></returns>
        public SiIAnalyticsLogger GetAnalyticsLogger()
        {
            // Each call reads Instance again and overwrites the field, so the caller gets whatever
            // Instance holds at that moment.
            _analyticsLogger = SiCAnalyticsLoggingHelper.Instance;            

            return _analyticsLogger;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Flushes all messages of the loggers to their targets
        /// </summary>
        public void WaitForFlush()
        {
            SiCLogger.LogWithLoggerName(SiELogLevel.Debug, "Entry", "SiCLoggerEngine: Flushing messages");

            // NLog waits up to 10000 milliseconds, that is 10 seconds, for buffered targets to
            // write out; the debug line above is logged first, so it is included in the flush.
            LogManager.Flush(10000);
        }

        /// <summary>
        /// Forwards file to EvvovikAnalytics
        /// </summary>
        /// <param name="dumpFileInfo"></param>
        /// <returns></returns>
        public Guid? ForwardFile(FileInfo dumpFileInfo)
        {
            //Do not upload extended layer 2 files with size > 8MB
            if (dumpFileInfo.Length > 1024 * 1024 * 8)
            {
                // The limit is 1024*1024*8 = 8,388,608 bytes: a file of exactly that size is still
                // sent, while one byte more returns null without contacting any service. Reading
                // Length on a file that does not exist throws FileNotFoundException.
                return null;
            }
            Guid? retVal = null;

            // A new client, discovery included, is built for every file. GetForwarder may return
            // null, which using accepts without calling Dispose, and the ?. call then leaves
            // retVal null.
            using (var forwarder = GetForwarder())
            {
                //try forwarding
                retVal = forwarder?.DoForwardFile(dumpFileInfo);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the Forwarder instance
        /// </summary>
        /// <returns></returns>
        private ForwarderClient GetForwarder()
        {
            ForwarderClient retVal = null;

            //Get forward service api key from config if exists
            string forwardApiKey = ConfigurationManager.AppSettings?["FilesAPIKey"]?.Trim();

            // apiKey stays empty unless the trimmed FilesAPIKey setting has non-whitespace text,
            // so a missing setting, or one made only of spaces, disables forwarding.
            string apiKey =  string.Empty;

            if (!string.IsNullOrWhiteSpace(forwardApiKey))
            {
                SiCLogger.LogWithLoggerName(SiELogLevel.Debug, "Entry", "Using FilesAPIKey from app.config");
                apiKey = forwardApiKey;
            }
           
            if (string.IsNullOrWhiteSpace(apiKey))
            {
                SiCLogger.LogWithLoggerName(SiELogLevel.Debug, "Entry", "EvvovikLoggingServerTarget: APIKey ist null or whitespace." +
                    "Analytics logging will be disabled.");

                return retVal;
            }

            //server is discoverd by default, external not needed
            string _serverAddress = null;
            // Because url is left null, the parse branch below does not run; the client then gets
            // a null address and port 0 and relies on discovery alone.
            int _serverPort = 0;
            string url = null;

            Uri resultUrl;

            if (!string.IsNullOrEmpty(url))
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out resultUrl))
                {
                    // Only scheme and host are kept, so any path or query is dropped. A URL
                    // without an explicit port yields the scheme's default through Uri.Port, for
                    // example 443 for https.
                    _serverAddress = resultUrl.Scheme + Uri.SchemeDelimiter + resultUrl.Host;
                    _serverPort = resultUrl.Port;
                }
            };
            try
            {
                retVal = new ForwarderClient(_serverAddress, _serverPort, apiKey);
                return retVal;
            }
            catch (TypeInitializationException ex)
            {
                SiCLogger.LogWithLoggerName(SiELogLevel.Debug, "Entry", "Cannot log to Evvovik Analytics because initialization of logging client failed: " + ex);
                return retVal;
            }

        }
        #endregion
    }

    /// <summary>
    /// Progress sink handed to LogFileProgressable; through the watcher interface the upload can
    /// report total size, bytes sent and state, which the properties expose.
    /// </summary>
    internal class ProgressableWorkerWatcher : IProgressableContentWatcher
    {
        #region Private Attributes

        private long _bytesUpdloaded;

        private UploadState _uploadState;

        /// <summary>
        /// Stays 0 until InitializeUpload runs. UploadPercentage divides bytes by this value and
        /// gives a fraction, not a percent: 512 of 1024 gives 0.5. With a total of 0 the double
        /// division gives NaN for 0 bytes and infinity for more.
        /// </summary>
        private long _totalUploadSize;

        /// <summary>
        /// Static, so writes from every watcher instance in the process take turns on this single
        /// lock.
        /// </summary>
        private static object SyncObject = new object();

        #endregion

        #region Public members

        /// <summary>
        /// Bytes already uploaded
        /// </summary>
        public long BytesUploaded => _bytesUpdloaded;

        /// <summary>
        /// Current upload state
        /// </summary>
        public UploadState State => _uploadState;

        /// <summary>
        /// Total upload size
        /// </summary>
        public long TotalUploadSize => _totalUploadSize;

        /// <summary>
        /// Percentage of upload
        /// </summary>
        public double UploadPercentage => (double)_bytesUpdloaded / _totalUploadSize;

        #endregion

        #region Public functions

        /// <summary>
        /// ChangeState method
        /// </summary>
        /// <param name="newState"></param>
        public void ChangeState(UploadState newState)
        {
            lock (SyncObject) { _uploadState = newState; };
        }

        /// <summary>
        /// InitializeUpload method
        /// </summary>
        /// <param name="totalUploadsize"></param>
        public void InitializeUpload(long totalUploadsize = 0)
        {
            // Calling it with no argument resets the total to 0.
            lock (SyncObject) { _totalUploadSize = totalUploadsize; }
        }

        /// <summary>
        /// UpdateProgress method
        /// </summary>
        /// <param name="bytesUploaded"></param>
        public void UpdateProgress(long bytesUploaded)
        {
            // Stores an absolute count rather than adding: reports of 100 and then 300 leave 300,
            // not 400.
            lock (SyncObject) { _bytesUpdloaded = bytesUploaded; }
        }
        #endregion
    }

    /// <summary>
    /// Adapter handed to the forwarding library objects in ForwarderClient, so their
    /// Microsoft.Extensions.Logging calls land in NLog's InternalLogger rather than in configured
    /// targets.
    /// </summary>
    internal class NLogInternalLoggerWrapper : ILogger
    {
        #region Public Functions

        public IDisposable BeginScope<TState>(TState state)
        {
            // A null state is rejected. Otherwise its ToString text is pushed onto NLog's nested
            // diagnostics context, and disposing the returned handle pops it again.
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            // Push the current state to NDC
            return NestedDiagnosticsContext.Push(state.ToString());
        }

        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            // The level is mapped first, so None falls through to the default branch and reports
            // whether internal Debug logging is on.
            NLog.LogLevel nlogLevel = mapLogLevel(logLevel);

            if (nlogLevel == NLog.LogLevel.Debug) return InternalLogger.IsDebugEnabled;
            if (nlogLevel == NLog.LogLevel.Error) return InternalLogger.IsErrorEnabled;
            if (nlogLevel == NLog.LogLevel.Fatal) return InternalLogger.IsFatalEnabled;
            if (nlogLevel == NLog.LogLevel.Info) return InternalLogger.IsInfoEnabled;
            if (nlogLevel == NLog.LogLevel.Trace) return InternalLogger.IsTraceEnabled;
            if (nlogLevel == NLog.LogLevel.Warn) return InternalLogger.IsWarnEnabled;

            return false;
        }

        public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, EventId eventId,
            TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // A null formatter falls back to state.ToString(), and a null state then gives a null
            // message.
            string message = formatter != null ? formatter(state, exception) : state?.ToString();
            // For example, event id 5 without a name, message "done" and no exception produce
            // "evendId: 5. Message: done. Exception: ."; a null exception formats as empty text.
            InternalLogger.Log(mapLogLevel(logLevel), string.Format("evendId: {0}. Message: {1}. Exception: {2}.", eventId, message, exception));
        }

        #endregion

        #region Private Functions 

        private NLog.LogLevel mapLogLevel(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            switch (logLevel)
            {
                case Microsoft.Extensions.Logging.LogLevel.Critical: return NLog.LogLevel.Fatal;
                case Microsoft.Extensions.Logging.LogLevel.Debug: return NLog.LogLevel.Debug;
                case Microsoft.Extensions.Logging.LogLevel.Error: return NLog.LogLevel.Error;
                case Microsoft.Extensions.Logging.LogLevel.Information: return NLog.LogLevel.Info;
                case Microsoft.Extensions.Logging.LogLevel.Trace: return NLog.LogLevel.Trace;
                case Microsoft.Extensions.Logging.LogLevel.Warning: return NLog.LogLevel.Warn;
                // None, and any value outside the six cases above, is treated as Debug.
                default:
                    return NLog.LogLevel.Debug;
            }
        }
        #endregion
    }
}
