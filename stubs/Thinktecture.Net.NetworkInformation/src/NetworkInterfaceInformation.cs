// Stand-in for Thinktecture's network-information abstraction (not served): the adapter over
// System.Net.NetworkInformation.NetworkInterface that 024's forwarder discovery is wired with.
using System.Net.NetworkInformation;

namespace Thinktecture.Net.NetworkInformation.Adapters
{
    public class NetworkInterfaceInformation
    {
        public NetworkInterface[] GetAllNetworkInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces();
        }
    }
}
