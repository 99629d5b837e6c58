/*
 * Builds an anonymised inventory of the machine as JSON. CollectWMICInfo runs the WMIC
 * command-line tool once per alias through GetInfo, then runs two WMI queries through
 * GetSignedDrivers, and stores each result under its own key. Both helpers turn a flat stream of
 * name/value pairs into numbered records: a new record starts whenever a property name repeats,
 * and each record is wrapped as {"data": {...}}. Before a value is stored, the user name, full
 * name and domain in it are replaced by the caller's anonymous values. The search strings are
 * prepared once in CollectWMICInfo and passed unchanged to every helper call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using System.Management;
using WelsaZo.Engine.Logging;


namespace WelsaZo.Engine.Core
{
    public class SystemInfo
    {

        /// <summary>
        /// Returns one JObject per WMIC alias, keyed by the alias, plus "pnpsigneddriver" and
        /// "videocontroller" from the WMI queries. The calls run one after another, and any
        /// exception from a helper reaches the caller.
        /// </summary>
        public static Dictionary<string, JObject> CollectWMICInfo(ref string userName, ref string fullName, ref string domainName,
            ref string anonymName, ref string anonymFullName, ref string anonymDomainName)
        {
            // Each name is passed straight to WMIC, so it must be a valid WMIC alias. The names
            // also become dictionary keys, so they must be distinct or the Add below throws.
            string[] wmicArray = { "baseboard", "bios", "bootconfig", "cdrom",
                "computersystem", "cpu", "desktopmonitor", "diskdrive", "environment",
                "partition", "process", "scsicontroller", "service", "sounddev", "startup",
                "systemenclosure", "systemslot", "memorychip"};
            Dictionary<string,JObject> dict = new Dictionary<string, JObject>();
            // An empty name is swapped for a NUL character, which WMIC text does not hold, because
            // String.Replace rejects an empty search string. The length checks in the helpers skip
            // replacement when all three are this placeholder.
            string userToSearchFor = userName.Length == 0 ? "\0" : userName;
            string fullToSearchFor = fullName.Length == 0 ? "\0" : fullName;
            string domaintoSearchFor = domainName.Length == 0 ? "\0" : domainName;


            foreach (var wmic in wmicArray)
            {

                var info = GetInfo(wmic, ref userToSearchFor, ref fullToSearchFor, ref domaintoSearchFor,
                    ref anonymName, ref anonymFullName, ref anonymDomainName);
                dict.Add(wmic, info);
            }
            JObject info2 = GetSignedDrivers("SELECT * FROM Win32_PnPSignedDriver", "#pnpsigneddriver",
                    ref userToSearchFor, ref fullToSearchFor, ref domaintoSearchFor,
                    ref anonymName, ref anonymFullName, ref anonymDomainName);
            dict.Add("pnpsigneddriver", info2);

            var infoVideoController = GetSignedDrivers("SELECT * FROM Win32_VideoController", "#videocontroller",
                ref userToSearchFor, ref fullToSearchFor, ref domaintoSearchFor,
                ref anonymName, ref anonymFullName, ref anonymDomainName);
            dict.Add("videocontroller", infoVideoController);

            return dict;
        }

        internal static JObject GetInfo(string info, ref string userName, ref string fullName, ref string domainName,
            ref string anonymName, ref string anonymFullName, ref string anonymDomainName)
        {
            Process p = new Process();
            // The path is expanded to a full path under %SystemRoot%, so the tool does not have to
            // be found through PATH.
            p.StartInfo.FileName = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\System32\wbem\WMIC.exe");
            p.StartInfo.Arguments = info + " list /format";
            // Redirecting standard output requires UseShellExecute to be false. CreateNoWindow
            // stops a console from appearing for each alias.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            JObject jsonRootObject = new JObject();
            JObject jsonSubObject = null;
            JObject subObject = new JObject();
            JProperty cimProperty;
            string line;
            Int64 i = 0;
            // Replacement runs only if some search string is longer than one character, so the
            // one-character placeholders alone never trigger it.
            bool doReplacement = (userName.Length>1 || fullName.Length>1 || domainName.Length>1);
            
            // ReadLine returns null once WMIC closes its output, which ends the loop.
            while ((line = p.StandardOutput.ReadLine()) != null)
            {

                if (!string.IsNullOrWhiteSpace(line))
                {
                    string[] pair = line.Split(new char[] { '=' });
                    // A line is dropped if it has no '=' or more than one, or if its name or value
                    // is empty.
                    if (pair != null && pair.Length == 2)
                    {
                        if (!string.IsNullOrEmpty(pair[0]) && !string.IsNullOrEmpty(pair[1]))
                        {
                            // Owner fields are always overwritten with anonymName, even when no
                            // replacement is done below.
                            if (pair[0].Equals("PrimaryOwnerName") || pair[0].Equals("PrimaryOwnerContact"))
                            {
                                pair[1] = anonymName;
                            }

                            JProperty prop = null;

                            

                            if(doReplacement)
                            {
                                string sVal = pair[1];
                                if (!string.IsNullOrEmpty(sVal))
                                {
                                    //This is done as the replace function throws exception
                                    // if input is null, so to avoid errors and get the desired output, did this
                                    sVal = pair[1].Replace(userName, anonymName).Replace(fullName,
                                       anonymFullName).Replace(domainName, anonymDomainName);
                                }
                                prop = new JProperty(pair[0], sVal);
                            }
                            else
                            {

                                prop = new JProperty(pair[0], pair[1]);
                            }

                            try
                            {
                                
                                // JObject.Add throws when the name is already present, and a
                                // repeated name is taken as the start of the next WMIC record. For
                                // example, with cpu the first record is stored as "1#cpu" once its
                                // first property name reappears, and the new record is stored as
                                // "2#cpu".
                                subObject.Add(prop);
                            }
                            catch
                            {
                                // The current record is stored under the next counter value, and a
                                // fresh record starts with the colliding property.
                                jsonSubObject = new JObject();
                                jsonSubObject.Add("data", subObject);
                                cimProperty = new JProperty((++i) + "#" + info, jsonSubObject);
                                jsonRootObject.Add(cimProperty);
                                subObject = new JObject();
                                subObject.Add(prop);
                            }
                        }
                    }
                }
            }
            // The last record is stored under the next counter value. With no parsed lines this
            // gives one entry with empty data, such as "1#bios": {"data": {}}.
            jsonSubObject = new JObject();
            jsonSubObject.Add("data", subObject);
            cimProperty = new JProperty((++i) + "#" + info, jsonSubObject);
            jsonRootObject.Add(cimProperty);
            return jsonRootObject;
        }
        /// <summary>
        /// Uses the same record-splitting scheme as GetInfo but reads from a WMI query instead of
        /// WMIC output. wmiID is appended straight to the counter, so it carries its own '#',
        /// giving keys such as "1#pnpsigneddriver".
        /// </summary>
        private static JObject GetSignedDrivers(string querry, string wmiID, ref string userName, ref string fullName, ref string domainName,
            ref string anonymName, ref string anonymFullName, ref string anonymDomainName)
        {
            
            ManagementObjectSearcher mos = new ManagementObjectSearcher(querry);
            JObject jsonRootObject = new JObject();
            JObject jsonSubObject = null;
            JObject subObject = new JObject();
            JProperty cimProperty;
            Int64 i = 0;
            bool doReplacement = (userName.Length > 1 || fullName.Length > 1 || domainName.Length > 1);
            // The properties of all returned objects are flattened into one stream, and the next
            // object's repeated property names split it into records.
            foreach (ManagementObject mo in mos.Get())
            {
                foreach (PropertyData p in mo.Properties)
                {
                    // Properties with a null value are skipped, so they never appear and never
                    // start a record.
                    if (p.Value != null)
                    {
                        //Replace the output with desired
                        string propStr = p.Value.ToString();
                        if(doReplacement)
                        {
                            // Unlike GetInfo, an empty value is still passed to Replace here. No
                            // owner-field override is applied in this method.
                            propStr = p.Value.ToString().Replace(userName, anonymName).Replace(fullName,
                            anonymFullName).Replace(domainName, anonymDomainName);
                        }
                        
                        JProperty subProp = new JProperty(p.Name, propStr);

                        try
                        {
                            subObject.Add(subProp);
                        }
                        catch
                        {
                            jsonSubObject = new JObject();
                            jsonSubObject.Add("data", subObject);
                            cimProperty = new JProperty((++i) + wmiID, jsonSubObject);
                            jsonRootObject.Add(cimProperty);
                            subObject = new JObject();
                            subObject.Add(subProp);
                        }
                    }
                }
            }
            jsonSubObject = new JObject();
            jsonSubObject.Add("data", subObject);
            cimProperty = new JProperty((++i) + wmiID, jsonSubObject);
            jsonRootObject.Add(cimProperty);
            return jsonRootObject;
        }

    }
}
