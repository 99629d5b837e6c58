using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace NASAnalytics
{
    /// <summary>
    /// One stored activation record; data is its JSON content as written.
    /// </summary>
    public class SiCBaseMessage
    {
        public object data { get; set; }
    }

    /// <summary>
    /// Reads the activation analytics dump, a JSON array of records [{"data":{…}}, …], from %TEMP%\NASAnalytics.dump.
    /// </summary>
    public class SiCAnalytics
    {
        public static readonly string DumpFile = Path.Combine(Path.GetTempPath(), "NASAnalytics.dump");

        public List<SiCBaseMessage> ReadDump()
        {
            return JsonConvert.DeserializeObject<List<SiCBaseMessage>>(File.ReadAllText(DumpFile));
        }
    }
}
