namespace FenraNo.Diagnostics
{
	/// <summary>
	/// Description of an analytics logger.
	/// </summary>
	public interface SiIAnalyticsLogger
   {
      void LogToAnalytics(object objToSerialize);

      /// <summary>
      /// Provides common logging with JSON serialized parameters.
      /// </summary>
      void LogToAnalytics(string logType, string actionType, string subType, object dataToSerialize);
      void LogToAnalytics(string logType, string actionType, object dataToSerialize);

      /// <summary>
      /// Provides common logging with string parameters (no JSON).
      /// </summary>
      void LogToAnalytics(string logType, string actionType, string dataJson);
      void LogToAnalytics(string logType, string actionType, string subType, string dataJson);
   }
}
