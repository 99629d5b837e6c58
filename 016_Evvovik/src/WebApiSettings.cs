/*
 * Holds the scheme and port of a web API. The scheme must be non-null, while any int is accepted
 * as the port.
 */
using System;

namespace Evvovik
{
    public class WebApiSettings
    {
        public string Scheme { get; }
        public int Port { get; }

        public WebApiSettings(string scheme, int port)
        {
            if (scheme == null)
                throw new ArgumentNullException("scheme");

            Scheme = scheme;
            Port = port;
        }
    }
}
