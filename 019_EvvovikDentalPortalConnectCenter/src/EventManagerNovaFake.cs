/*
 * Implements the same notification controller but does nothing. Start and Stop host nothing, and
 * every overload ignores its arguments. It can be used where no pipe endpoint or listener is
 * wanted.
 */
using Evvovik.ConnectCenter.AutoUpdate.InterfacesNova;

namespace Evvovik.DentalPortal.ConnectCenter.NovaEventManager
{
    public class EventManagerNovaFake : IConnectCenterNotificationController
    {
        public void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory, string cultureInfoName)
        {
        }

        public void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory, string cultureInfoName, string jsonPayload)
        {
        }
    }
}
