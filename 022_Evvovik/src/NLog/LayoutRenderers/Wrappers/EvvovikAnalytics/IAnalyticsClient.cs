using System;
using System.Collections.Generic;

namespace NLog.LayoutRenderers.Wrappers.EvvovikAnalytics
{
    internal interface IAnalyticsClient : IDisposable
    {
        /// <summary>
        /// Logs a serialized array of objects
        /// </summary>
        /// <param name="data">the log data</param>
        /// <exception cref="System.Exception"></exception>
        void LogAsJson(IEnumerable<object> data);
    }
}
