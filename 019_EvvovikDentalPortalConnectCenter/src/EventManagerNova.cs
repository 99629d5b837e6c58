/*
 * Receives "Nova application started" notifications over a named-pipe WCF endpoint and forwards
 * each one to a listener. Start hosts this object, and Stop closes that host, so Start must run
 * first. The shorter overloads fill any missing culture or payload with empty strings and pass to
 * the five-argument form. That form packs the values into event args and hands them to the
 * listener.
 */
using Evvovik.ConnectCenter.AutoUpdate.InterfacesNova;
using Evvovik.Connect.Logging.Frontend.Library;
using Evvovik.Connect.Logging.Interfaces;
using Evvovik.DentalPortal.ConnectCenter.InterfacesClient;
using System;
using System.Reflection;
using System.ServiceModel;

namespace Evvovik.DentalPortal.ConnectCenter.NovaEventManager
{
    /// <summary>
    /// Single mode lets Start pass this already-built instance to ServiceHost, so every pipe call
    /// runs on this one object and its listener.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class EventManagerNova : IConnectCenterNotificationController
	{
        private static readonly IClassLogger Log = LoggerFactory.GetClassLogger(MethodBase.GetCurrentMethod()
            .DeclaringType);

        /// <summary>
        /// Null until Start runs; Stop dereferences it.
        /// </summary>
        private ServiceHost _host;

        private readonly INovaEventListener eventListener;
        private readonly string serviceName;
        private readonly string serviceUri;

        public EventManagerNova(INovaEventListener eventListener, string serviceUri, string serviceName)
        {
            this.eventListener = eventListener;
            this.serviceUri = serviceUri;
            this.serviceName = serviceName;
        }

        public void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory)
		{
			// For example, ("X", "1.0", "C:\App") becomes culture "" and then payload "".
			NovaApplicationStarted(productName, version, applicationBaseDirectory, "");
		}

		public void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory, string cultureInfoName)
		{
			NovaApplicationStarted(productName, version, applicationBaseDirectory, cultureInfoName, "");
		}

		public void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory, string cultureInfoName, string jsonPayload)
		{
            Log.EnterCall("NovaApplicationStarted",
                "productName", productName,
                "version", version,
                "applicationBaseDirectory", applicationBaseDirectory,
                "cultureInfoName", cultureInfoName);

            var novaApplicationStartedEventArgs = new NovaApplicationStartedEventArgs
            {
                ProductName = productName,
                Version = version,
                ApplicationBaseDirectory = applicationBaseDirectory,
                CultureInfoName = cultureInfoName,
                JsonPayload = jsonPayload

            };

            // A null listener is allowed: the call is still logged and returns normally.
            if (eventListener != null)
			{
				eventListener.OnNovaApplicationStarted(novaApplicationStartedEventArgs);
			}

            Log.LeaveCall("NovaApplicationStarted");
        }

        public void Start()
        {
            _host = new ServiceHost(this, new Uri(serviceUri));
            _host.AddServiceEndpoint(typeof(IConnectCenterNotificationController), new NetNamedPipeBinding(), serviceName);
            _host.Open();
        }

        public void Stop()
        {
            _host.Close();
        }
    }
}
