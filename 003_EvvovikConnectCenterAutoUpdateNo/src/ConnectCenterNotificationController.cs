/*
 * Tells a local process over a WCF named pipe that an application has started. It reduces the UI
 * culture to its name, serializes the plugin flag as JSON, and makes one call. It then closes the
 * channel and factory, or aborts both and rethrows if the call or a close fails.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using Evvovik.ConnectCenter.AutoUpdate.InterfacesNova;
using Newtonsoft.Json;

namespace Evvovik.ConnectCenter.AutoUpdate.NotificationController
{
    internal class ConnectCenterNotificationController : IConnectCenterNotificationHelper
    {
        public void NotifyAutoUpdateAboutApplicationStart(string applicationName, string applicationVersion, string applicationBaseDirectory, CultureInfo uiCultureInfo, bool startedAsNovaPlugin)
        {
            var uri = new Uri("net.pipe://localhost/EvvovikConnectCenterAutoUpdateEventManager");
            var channelFactory = new ChannelFactory<IConnectCenterNotificationController>(new NetNamedPipeBinding(), new EndpointAddress(uri));
            var notificationController = channelFactory.CreateChannel();
            // A null culture is sent as an empty string rather than causing a failure.
            string culture = "";
            if (uiCultureInfo != null)
            {
                culture = uiCultureInfo.Name;
            }

            var jsonPayload = CreateJsonPayload(startedAsNovaPlugin);

            try
            {
                notificationController.NovaApplicationStarted(applicationName, applicationVersion, applicationBaseDirectory, culture, jsonPayload);
                ((ICommunicationObject)notificationController).Close();
                channelFactory.Close();
            }
            catch
            {
                ((ICommunicationObject)notificationController).Abort();
                channelFactory.Abort();
                throw;
            }
        }

        internal string CreateJsonPayload(bool startedAsNovaPlugin)
        {
            var data = new NotificationData<bool>(startedAsNovaPlugin);
            var json = JsonConvert.SerializeObject(data);
            return json;
        }
    }
}
