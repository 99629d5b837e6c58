/*
 * Returns a new controller through the public interface, so callers never use the internal class
 * directly.
 */
namespace Evvovik.ConnectCenter.AutoUpdate.NotificationController
{
    public class ConnectCenterNotificationHelperFactory
    {
        public static IConnectCenterNotificationHelper Create()
        {
            return new ConnectCenterNotificationController();
        }
    }
}
