using System;
using System.IO;
using NLog.LayoutRenderers.Wrappers;
using Evvovik.Cryptography;

namespace Evvovik.Logging.Config
{
	public class CFixedConfig {
        public static string GetConfig() {
			return Resources.Config;
		}
	}

	public class CEncryptedConfig
	{
        public static string GetConfig(string configFile)
		{
			var lConfXML = "";
			try
			{
			    using (var lStreamReader = new StreamReader(configFile))
			    {
			        lConfXML = RijndaelCrypt.Decrypt(Convert.FromBase64String(lStreamReader.ReadToEnd()));
			    }
			}
			catch (Exception ex)
			{
			    Console.WriteLine("Failed to decrypt config: " + ex.Message);
			}

			return lConfXML;
		}
	}
}
