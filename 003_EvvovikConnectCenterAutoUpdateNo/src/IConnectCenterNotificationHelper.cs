/*
 * Declares the single startup notification call, where the culture may be null and the shown
 * controller then sends an empty name.
 */
using System.Globalization;

namespace Evvovik.ConnectCenter.AutoUpdate.NotificationController
{
    public interface IConnectCenterNotificationHelper
    {
        void NotifyAutoUpdateAboutApplicationStart(string applicationName, string applicationVersion, string applicationBaseDirectory, CultureInfo uiCultureInfo, bool startedAsNovaPlugin);
    }
}
