using System.IO;
using System.Linq;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;

namespace Evvovik.PortalClient.Domain.Helper
{
    public static class LogHelper
    {
        /// <summary>
        /// The public properties of an object as "Name=Value" pairs for a log line; a string is returned as it is.
        /// </summary>
        public static string Args(object value)
        {
            if (value == null || value is string)
            {
                return (string)value ?? "null";
            }
            return string.Join(", ", value.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
                                          .Select(p => p.Name + "=" + p.GetValue(value)));
        }
    }

    public static class DirectoryHelper
    {
        public static string GetPortalClientTempDirectory(IRuntimeData runtimeData)
        {
            return Path.Combine(Path.GetTempPath(), "Evvovik.PortalClient");
        }

        public static void CheckPortalClientTempDirectory(IRuntimeData runtimeData)
        {
            Directory.CreateDirectory(GetPortalClientTempDirectory(runtimeData));
        }
    }
}

namespace Evvovik.PortalClient.Domain.GoogleAnalytics
{
    /// <summary>
    /// Web analytics of the portal views. The analytics service is outside this build: a started session reports
    /// each view to the host's log.
    /// </summary>
    public static class AnalyticsHelper
    {
        private static IPortalManagerHub hub;

        public static void StartSession(string analyticsId, string websiteUrl, IPortalManagerHub portalManagerHub, IRuntimeData runtimeData)
        {
            hub = portalManagerHub;
            hub.CallLogDebug(string.Format("Analytics session {0} for {1}", analyticsId, websiteUrl));
        }

        public static void TrackView(string view)
        {
            hub?.CallLogDebug("Analytics view " + view);
        }
    }
}
