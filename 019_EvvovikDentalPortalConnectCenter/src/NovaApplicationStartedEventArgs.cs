/*
 * Data holder that the five-argument NovaApplicationStarted fills and passes to the listener.
 * Values from the shorter overloads arrive with empty CultureInfoName and JsonPayload.
 */
using Evvovik.DentalPortal.ConnectCenter.InterfacesClient;

namespace Evvovik.DentalPortal.ConnectCenter.NovaEventManager
{
	public class NovaApplicationStartedEventArgs : INovaApplicationStartedEventArgs
	{
		public string ProductName { get; set; }
		public string Version { get; set; }
		public string ApplicationBaseDirectory { get; set; }
		public string CultureInfoName { get; set; }
		public string JsonPayload { get; set; }
	}
}
