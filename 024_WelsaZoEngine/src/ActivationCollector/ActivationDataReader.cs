/*
 * Reads the stored activation records through SiCAnalytics and turns each one into an analytics
 * entry, returning them as a queue in their stored order.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WelsaZo.Base.Capsel;
using NASAnalytics;
using WelsaZo.Engine.Logging;

namespace WelsaZo.Engine.ActivationCollector
{
    public class ActivationDataReader
    {
        /// <summary>
        /// Created once per reader and reused for every read.
        /// </summary>
        private SiCAnalytics _activationAnalytics = null;

        public ActivationDataReader()
        {
            _activationAnalytics = new SiCAnalytics();
        }
        public Queue<AnalyticsEntry> GetAnalyticsEntries(FileInfo dumpFileInfo)
        {
            return doGetAnalyticsEntries(dumpFileInfo);
        }

        private Queue<AnalyticsEntry> doGetAnalyticsEntries(FileInfo dumpFileInfo)
        {
            List<SiCBaseMessage> activationMessages = null;
            try
            {
                // A failing read is logged as an error rather than thrown, which leaves the list
                // null.
                activationMessages = _activationAnalytics.ReadDump();
            }
            catch (Exception ex)
            {
                SiCLogger.LogWithLoggerName(SiELogLevel.Error, "Entry", "AnalyticsDataReader: No Telemetry Data. " + ex.Message);
            }
            // Callers always get a queue, which is empty when the read failed or returned null.
            if (activationMessages == null) { return new Queue<AnalyticsEntry>(); }
            Queue<AnalyticsEntry> analyticsEntries = new Queue<AnalyticsEntry>();
            for (int i = 0; i < activationMessages.Count; i++)
            {
                SiCBaseMessage message = activationMessages[i];
                // Every entry gets the same fixed type labels, and only data is taken from the
                // stored message.
                analyticsEntries.Enqueue(new AnalyticsEntry() { logtype = "LicenseManager", actiontype = "Activation", subtype = "User", data = message.data });
            }

            return analyticsEntries;
        }
    }
 }
