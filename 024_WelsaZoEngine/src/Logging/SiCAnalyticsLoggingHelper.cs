/*
 * Builds JSON analytics records and hands each one to SiCLogger.LogWithLoggerName at info level
 * under the "Analytics" logger name. One overload serializes a whole object as is. The others wrap
 * caller values in an object with logtype, actiontype, optional subtype and data keys, parsing the
 * result before writing it. Callers reach the single instance through Instance.
 */
using System;
using Newtonsoft.Json;

namespace WelsaZo.Engine.Logging
{
    public class SiCAnalyticsLoggingHelper : SiIAnalyticsLogger
    {
        private const string _analyticsLoggerName = "Analytics";
        private const string _logTypeString = "logtype";
        private const string _actionTypeString = "actiontype";
        private const string _subTypeString = "subtype";
        private const string _dataString = "data";
        private const SiELogLevel _analyticsLogLevel = SiELogLevel.Info;
        private static SiCAnalyticsLoggingHelper _instance = null;
        /// <summary>
        /// Creates the instance on the first get and returns that same object afterwards; the
        /// private constructor keeps other code from making more.
        /// </summary>
        public static SiCAnalyticsLoggingHelper Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SiCAnalyticsLoggingHelper();
                return _instance;
            }
        }

        private SiCAnalyticsLoggingHelper()
        {

        }

        public void LogToAnalytics(object objToSerialize)
        {
            // The whole serialized text is lowercased, values included, so an object with Name =
            // "Open" is written as {"name":"open"}.
            string dataToSerialize = JsonConvert.SerializeObject(objToSerialize).ToLower();
            SiCLogger.LogWithLoggerName(_analyticsLogLevel, _analyticsLoggerName, dataToSerialize);
        }

        public void LogToAnalytics(string logType, string actionType, string subType, object dataToSerialize)
        {
            // A null argument serializes to the JSON literal null, giving "data":null.
            string dataJson = JsonConvert.SerializeObject(dataToSerialize);
            // The type values are written as escaped JSON strings. For example, ui, click, menu and
            // data {X:1} give
            // {"logtype":"ui","actiontype":"click","subtype":"menu","data":{"X":1}}.
            string analyticsRecord = "{" +
                    string.Format("\"{0}\":{1},", _logTypeString, JsonConvert.ToString(logType)) +
                    string.Format("\"{0}\":{1},", _actionTypeString, JsonConvert.ToString(actionType)) +
                    string.Format("\"{0}\":{1},", _subTypeString, JsonConvert.ToString(subType)) +
                    string.Format("\"{0}\":{1}", _dataString, dataJson)+
                    "}";

            // Parsing the assembled text checks it is JSON before it is logged; the parsed value
            // itself is discarded.
            object deserializedData = JsonConvert.DeserializeObject(analyticsRecord);
            if (deserializedData != null)
            {
                SiCLogger.LogWithLoggerName(_analyticsLogLevel, _analyticsLoggerName, analyticsRecord);
            }

        }

        /// <summary>
        /// Same as the four-argument object overload, but the record has no subtype key.
        /// </summary>
        public void LogToAnalytics(string logType, string actionType, object dataToSerialize)
        {
            string dataJson = JsonConvert.SerializeObject(dataToSerialize);
            string analyticsRecord = "{" +
                    string.Format("\"{0}\":{1},", _logTypeString, JsonConvert.ToString(logType)) +
                    string.Format("\"{0}\":{1},", _actionTypeString, JsonConvert.ToString(actionType)) +
                    string.Format("\"{0}\":{1}", _dataString, dataJson) +
                    "}";

            object deserializedData = JsonConvert.DeserializeObject(analyticsRecord);
            if (deserializedData != null)
            {
                SiCLogger.LogWithLoggerName(_analyticsLogLevel, _analyticsLoggerName, analyticsRecord);
            }

        }
        /// <summary>
        /// A string argument selects this overload over the object one, because string is the more
        /// specific type. The text is inserted unquoted, so dataJson must already be JSON: "[1,2]"
        /// gives "data":[1,2].
        /// </summary>
        public void LogToAnalytics(string logType, string actionType, string dataJson)
        {
            string analyticsRecord = "{" +
                 string.Format("\"{0}\":{1},", _logTypeString, JsonConvert.ToString(logType)) +
                 string.Format("\"{0}\":{1},", _actionTypeString, JsonConvert.ToString(actionType)) +
                 string.Format("\"{0}\":{1}", _dataString, dataJson ?? "null") +
                 "}";

            object deserializedData = JsonConvert.DeserializeObject(analyticsRecord);
            if (deserializedData != null)
            {
                SiCLogger.LogWithLoggerName(_analyticsLogLevel, _analyticsLoggerName, analyticsRecord);
            }

        }

        /// <summary>
        /// Like the overload above, with a quoted subtype key before data.
        /// </summary>
        public void LogToAnalytics(string logType, string actionType, string subType, string dataJson)
        {
            string analyticsRecord = "{" +
                 string.Format("\"{0}\":{1},", _logTypeString, JsonConvert.ToString(logType)) +
                 string.Format("\"{0}\":{1},", _actionTypeString, JsonConvert.ToString(actionType)) +
                 string.Format("\"{0}\":{1},", _subTypeString, JsonConvert.ToString(subType)) +
                 string.Format("\"{0}\":{1}", _dataString, dataJson ?? "null") +
                 "}";

            object deserializedData = JsonConvert.DeserializeObject(analyticsRecord);
            if (deserializedData != null)
            {
                SiCLogger.LogWithLoggerName(_analyticsLogLevel, _analyticsLoggerName, analyticsRecord);
            }

        }
    }
}
