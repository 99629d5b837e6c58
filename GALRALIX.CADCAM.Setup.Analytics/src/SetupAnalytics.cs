using System;
using System.Collections.Generic;
using System.IO;
using GALRALIX.CADCAM.Setup.Analytics.Messages;
using Newtonsoft.Json.Linq;

namespace GALRALIX.CADCAM.Setup.Analytics
{
    /// <summary>
    /// Reads the analytics logs that the setup stages (launcher, custom BA) write to %TEMP%\SetupAnalytics.
    /// Each *.log file there holds one JSON message a line:
    /// {"SessionID":…,"Phase":…,"Stage":…,"ShortProductName":…,"UtcTimestamp":…,"DataType":"&lt;data class&gt;","Data":{…}}.
    /// </summary>
    public class SetupAnalytics
    {
        public static readonly string LogDirectory = Path.Combine(Path.GetTempPath(), "SetupAnalytics");

        public bool LfsServiceAvailable { get; set; }

        public bool ParticipateAnalytics { get; set; }

        /// <summary>
        /// All messages of the setup logs, read for the analysing process pid (the logs of every stage of the setup are read).
        /// </summary>
        public IEnumerable<BaseMessage> AnalyseLog(int pid)
        {
            var messages = new List<BaseMessage>();
            if (!Directory.Exists(LogDirectory))
                return messages;

            foreach (string file in Directory.GetFiles(LogDirectory, "*.log"))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    if (line.Trim().Length == 0)
                        continue;
                    JObject json = JObject.Parse(line);
                    string typeName = (string)json["DataType"];
                    Type dataType = typeName == null ? null : typeof(BaseMessage).Assembly.GetType(typeName);
                    object data = dataType == null ? null : json["Data"].ToObject(dataType);
                    messages.Add(new BaseMessage((Guid)json["SessionID"], (string)json["Phase"], (string)json["Stage"], (string)json["ShortProductName"], data)
                    {
                        UtcTimestamp = ((DateTime)json["UtcTimestamp"]).ToUniversalTime()
                    });
                }
            }
            return messages;
        }
    }
}
