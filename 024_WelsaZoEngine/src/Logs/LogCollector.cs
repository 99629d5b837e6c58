using System;
using System.Text.RegularExpressions;

namespace WelsaZo.Engine.Logs
{
    /// <summary>
    /// Prepares logged text for analytics.
    /// </summary>
    public class LogCollector
    {
        private const string _anonymName = "anonym";

        /// <summary>
        /// Replaces the user, domain and machine names in a command line (any case) by an anonymous name.
        /// </summary>
        public string Annonyme(string cmdLine)
        {
            if (string.IsNullOrEmpty(cmdLine))
                return cmdLine;

            foreach (string name in new[] { Environment.UserName, Environment.UserDomainName, Environment.MachineName })
            {
                if (!string.IsNullOrEmpty(name))
                    cmdLine = Regex.Replace(cmdLine, Regex.Escape(name), _anonymName, RegexOptions.IgnoreCase);
            }
            return cmdLine;
        }
    }
}
