/*
 * Declares the overloads for sending analytics data. Each takes a payload either as an object or
 * as a JSON string, with or without log, action and sub types.
 */
using System;

namespace WelsaZo.Engine.Logging
{
    public interface SiIAnalyticsLogger
    {
        void LogToAnalytics(Object objToSerialize);
        void LogToAnalytics(string logType, string actionType,  string subType, Object dataToSerialize);
        void LogToAnalytics(string logType, string actionType, Object dataToSerialize);
        void LogToAnalytics(string logType, string actionType, string dataJson);
        void LogToAnalytics(string logType, string actionType, string subType, string dataJson);
    }
}
