using GALRALIX.CADCAM.Setup.Analytics.Data;
using GALRALIX.CADCAM.Setup.Analytics.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelsaZo.Engine.DataExtension
{
    /// <summary>
    /// Extension class for data out of BaseLog
    /// </summary>
    internal static class SetupExtension
    {
        /// <summary>
        /// Error default (no error)
        /// </summary>
        private const int DEFAULT_ERRORCODE = 0;

        /// <summary>
        /// Default prefix for errorcode (hex)
        /// </summary>
        private const string DEFAULT_PREFIX = "0x";

        /// <summary>
        /// Format to use for errorcode convert
        /// </summary>
        private const string DEFAULT_FORMAT = "X2";

        public static string PCODE = "";

        /// <summary>
        /// Get product informations from BaseLog collection
        /// </summary>
        /// <param name="logCollection">Reference to BaseLog collection object</param>
        /// <param name="phase">Phase</param>
        /// <param name="stage">Stage</param>
        /// <param name="hasData">True if entry exists</param>
        /// <returns></returns>
        public static ProductInfoData GetProductInfo(this List<BaseMessage> logCollection, string phase,string stage, out bool hasData)
        {
            string extPhase = phase.Replace("PCODE", PCODE);
            var logEntry = logCollection.Where(p => p.Phase == extPhase && p.Stage == stage).LastOrDefault();

            if (logEntry == null || logEntry.DataType.FullName.Equals(typeof(ProductInfoData).FullName) == false)
            {
                hasData = false;
                return new ProductInfoData("", "1.0.0.0",PCODE,"1.0.0.0","");
            }
            var data = (ProductInfoData)logEntry.Data;
            hasData = true;
            return data;
        }

        /// <summary>
        /// Get enviroment informations from BaseLog collection
        /// </summary>
        /// <param name="logCollection">Reference to BaseLog collection object</param>
        /// <param name="phase">Phase</param>
        /// <param name="stage">Stage</param>
        /// <param name="hasData">True if entry exists</param>
        /// <returns></returns>
        public static EnvironmentData GetEnviromentInfo(this List<BaseMessage> logCollection, string phase, string stage, out bool hasData)
        {
            string extPhase = phase.Replace("PCODE", PCODE);

            var logEntry = logCollection.Where(p => p.Phase == extPhase && p.Stage == stage).LastOrDefault();


            if (logEntry == null || logEntry.DataType.FullName.Equals(typeof(EnvironmentData).FullName) == false)
            {
                hasData = false;
                return null;
            }

            var data = (EnvironmentData)logEntry.Data;
            hasData = true;
            return data;
        }

        /// <summary>
        /// Bundle informations from BaseLog collection
        /// </summary>
        /// <param name="logCollection">Reference to BaseLog collection object</param>
        /// <param name="phase">Phase</param>
        /// <param name="stage">Stage</param>
        /// <param name="hasData">True if entry exists</param>
        /// <returns></returns>
        public static BundleInfoData GetBundleInfo(this List<BaseMessage> logCollection, string phase, string stage, out bool hasData)
        {
            string extPhase = phase.Replace("PCODE", PCODE);

            var logEntry = logCollection.Where(p => p.Phase == extPhase && p.Stage == stage).LastOrDefault();


            if (logEntry == null || logEntry.DataType.FullName.Equals(typeof(BundleInfoData).FullName) == false)
            {
                hasData = false;
                return null;
            }

            hasData = true;
            return (BundleInfoData)logEntry.Data;
        }

        /// <summary>
        /// Last message of a phase and stage from BaseLog collection
        /// </summary>
        /// <param name="logCollection">Reference to BaseLog collection object</param>
        /// <param name="phase">Phase</param>
        /// <param name="stage">Stage</param>
        /// <returns></returns>
        public static BaseMessage GetMessage(this List<BaseMessage> logCollection, string phase, string stage)
        {
            string extPhase = phase.Replace("PCODE", PCODE);

            return logCollection.Where(p => p.Phase == extPhase && p.Stage == stage).LastOrDefault();
        }

        /// <summary>
        /// Returns an errorcode formated as 0xXXXX
        /// </summary>
        /// <param name="logCollection">Logging collection</param>
        /// <param name="phase">Phase</param>
        /// <param name="stage">Stage</param>
        /// <param name="hasData">True if errorcode is negative</param>
        /// <returns></returns>
        public static string GetErrorCode(this List<BaseMessage> logCollection, string phase, string stage, out bool hasData)
        {
            string extPhase = phase.Replace("PCODE", PCODE);
            hasData = false;
            var logEntry = logCollection.Where(p => p.Phase == extPhase && p.Stage == stage).LastOrDefault();

            if (logEntry == null)
            {
                return "";
            }

            var data = logEntry.Data as ErrorCodeData;

            if(data == null)
            {
                return "";
            }

            hasData = false;

            if(data.ErrorCode < 0)
            {
                hasData = true;
            }

            return DEFAULT_PREFIX + data.ErrorCode.ToString(DEFAULT_FORMAT);
        }
        
        /// <summary>
        /// Check, wheter a specified phase (at least one record) exists
        /// </summary>
        /// <param name="logCollection">Reference to BaseLog collection object</param>
        /// <param name="phase">Phase</param>
        /// <param name="stage">Stage</param>
        /// <returns></returns>
        public static bool PhaseExists(this List<BaseMessage> logCollection, string phase, string stage)
        {
            string extPhase = phase.Replace("PCODE", PCODE);
            if (logCollection.Where(p => p.Phase == extPhase && p.Stage == stage).LastOrDefault() == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check for specific setup abort result
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="hasData"></param>
        /// <returns></returns>
        public static bool SetupAborted(this List<BaseMessage> logCollection,out bool hasData)
        {
            var logEntry = logCollection.Where(p => p.Phase == "FinalResult" && p.Stage == "CustomBA").LastOrDefault();

            if (logEntry == null)
            {
                hasData = false;
                return false;
            }

            var val = logEntry.Data as ErrorCodeData;

            if (val == null)
            {
                hasData = false;
                return false;
            }

            hasData = true;

            if (val.ErrorCode == -2147023294)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets time between two timestamps
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="phase1"></param>
        /// <param name="stage1"></param>
        /// <param name="phase2"></param>
        /// <param name="stage2"></param>
        /// <returns></returns>
        public static TimeSpan GetElapsedTime(this List<BaseMessage> logCollection,string phase1, string stage1,string phase2,string stage2, out bool hasData)
        {
            string extPhase1 = phase1.Replace("PCODE", PCODE);
            string extPhase2 = phase2.Replace("PCODE", PCODE);

            var startData = logCollection.Where(p => p.Phase == extPhase1 && p.Stage == stage1).FirstOrDefault();

            if (startData == null)
            {
                Guid guid = Guid.NewGuid();
                startData = new BaseMessage(guid, "", "", "", null);
                               
            }

            var endData = logCollection.Where(p => p.Phase == extPhase2 && p.Stage == stage2 && p.UtcTimestamp > startData.UtcTimestamp).FirstOrDefault();

            if(startData == null || endData == null)
            {
                hasData = false;
                return new TimeSpan();
            }

            var retVal = endData.UtcTimestamp - startData.UtcTimestamp;
            hasData = true;

            return retVal;
        }

        /// <summary>
        /// Gets time between two timestamps
        /// In some cases we have different types of CheckSum messages, in order to calculate the elapsed time successfully, we need two methods (we are not able to use Params keyword because function already have optional parameter)
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="phase1"></param>
        /// <param name="stage1"></param>
        /// <param name="phase2"></param>
        /// <param name="stage2"></param>
        /// <returns></returns>
        public static TimeSpan GetElapsedTime(this List<BaseMessage> logCollection, string phase1, string stage1, string[] phase2, string stage2, out bool hasData)
        {
            string extPhase1 = phase1.Replace("PCODE", PCODE);
            string [] extPhase2 = new string[phase2.Length];

            for (int i = 0;i < phase2.Length;i++)
            {
                extPhase2[i] = phase2[i].Replace("PCODE", PCODE);   
            }

            var startData = logCollection.Where(p => p.Phase == extPhase1 && p.Stage == stage1).LastOrDefault();

            if(startData == null)
            {
                var guid = Guid.NewGuid();
                startData = new BaseMessage(guid, "", "", "", null);
            }

            var endData = logCollection.Where(p => p.Stage == stage2).Where(end => extPhase2.Contains(end.Phase) && end.UtcTimestamp > startData.UtcTimestamp).OrderBy(end => end.UtcTimestamp).FirstOrDefault();

            if (startData == null || endData == null)
            {
                hasData = false;
                return new TimeSpan();
            }

            var retVal = endData.UtcTimestamp - startData.UtcTimestamp;
            hasData = true;

            return retVal;
        }
    }
}
