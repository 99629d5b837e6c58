// Stand-in for the small helpers of the Evvovik service library (not available) that the
// Logging Forwarder discovery is wired with: sockets, threading, MIME types, machine fingerprint.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Thinktecture.Net.NetworkInformation.Adapters;

namespace Evvovik.Net
{
    public class Subnet
    {
        public Subnet(NetworkInterfaceInformation networkInterfaceInformation)
        {
        }
    }

    public class SocketFactory
    {
        public UdpClient CreateUdpClient()
        {
            return new UdpClient(new IPEndPoint(IPAddress.Any, 0));
        }
    }
}

namespace Evvovik.Threading
{
    public class ThreadingUtility
    {
        public Task<T> Run<T>(Func<T> work)
        {
            return Task.Run(work);
        }
    }

    public class PeriodicTaskFactory
    {
        public PeriodicTaskFactory(ILogger logger, ThreadingUtility threadingUtility)
        {
        }
    }
}

namespace Evvovik.Web
{
    public class MimeTypeLookup
    {
        public string GetMimeType(string fileName)
        {
            return System.Web.MimeMapping.GetMimeMapping(fileName);
        }
    }
}

namespace Evvovik.HardwareInfo
{
    /// <summary>
    /// SHA-256 (hex) of the machine's network adapter addresses.
    /// </summary>
    public class HardwareFingerprint
    {
        public HardwareFingerprint(NetworkInterfaceInformation networkInterfaceInformation)
        {
            string addresses = string.Join(",", networkInterfaceInformation.GetAllNetworkInterfaces()
                .Select(nic => nic.GetPhysicalAddress().ToString()).OrderBy(a => a));
            using (var sha = SHA256.Create())
            {
                Value = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(addresses)).Select(b => b.ToString("x2")));
            }
        }

        public string Value { get; }
    }
}
