/*
 * Small helpers for the launcher's setup state under HKCU or HKLM. They create a key path step by
 * step, find a key's parent, and delete a value while pruning the key once it is empty.
 * RegistryCategory picks the hive, and any value other than CurrentUser means LocalMachine.
 */
using Microsoft.Win32;

namespace Brarario.Setup.Launcher
{
    internal class RegistryHelper
    {
        /// <summary>
        /// The setup-state key path and the value name for the reboot counter, both relative to
        /// whichever hive is chosen.
        /// </summary>
        internal const string REG_SIRONASETUPKEY = @"SOFTWARE\Evvovik Dental Systems\CADCAM\Setup";
        internal const string REG_REBOOTVALUENAME = "RebootCount";

        /// <summary>
        /// Returns true when the value did not exist or was deleted, and false when any step
        /// throws. After the delete, a key left with no values and no subkeys is removed through
        /// its parent, using the last segment of its name; for "HKEY_CURRENT_USER\SOFTWARE\A\Setup"
        /// that segment is "Setup".
        /// </summary>
        internal static bool TryDeleteValue(RegistryKey regKey, string valueName, bool delParentIfEmpty = false)
        {
            if (regKey.GetValue(valueName) != null)
            {
                try
                {
                    regKey.DeleteValue(valueName);

                    if (regKey.GetValueNames().Length == 0 && regKey.SubKeyCount == 0)
                    {
                        // GetParent is given the hive of regKey here, so the parent is opened
                        // under the same hive as the key.
                        using (RegistryKey parent = GetParent(regKey,
                            regKey.Name.StartsWith(Registry.CurrentUser.Name + "\\") ? RegistryCategory.CurrentUser : RegistryCategory.LocalMachine))
                        {
                            string kName = regKey.Name.Substring(regKey.Name.LastIndexOf("\\") + 1);
                            parent.DeleteSubKeyTree(kName);
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Strips the hive prefix and the last segment from the key's full Name. For
        /// "HKEY_CURRENT_USER\SOFTWARE\A\Setup" the parent path is "SOFTWARE\A\", with the trailing
        /// backslash kept, and it is opened writable. Returns null when the key cannot be opened,
        /// and the caller disposes the result.
        /// </summary>
        internal static RegistryKey GetParent(RegistryKey value, RegistryCategory regFolder = RegistryCategory.CurrentUser)
        {
            int indexOfFisrtSlach = value.Name.IndexOf(@"\");
            int indexOfLastSlach = value.Name.LastIndexOf(@"\");
            string parentKeyName = value.Name.Substring(indexOfFisrtSlach + 1, indexOfLastSlach - indexOfFisrtSlach);

            RegistryKey parent =
                regFolder == RegistryCategory.CurrentUser ?
                Registry.CurrentUser.OpenSubKey(parentKeyName, true) :
                Registry.LocalMachine.OpenSubKey(parentKeyName, true);
            if (parent != null)
                return parent;
            return null;

        }

        /// <summary>
        /// Opens every segment of a backslash-separated path writable, creating any that are
        /// missing, and returns the deepest key; "SOFTWARE\A\B" walks SOFTWARE, then A, then B.
        /// </summary>
        internal static RegistryKey CreateOrOpenKey(string regKey, RegistryCategory regFolder = RegistryCategory.CurrentUser)
        {
            string[] parts = regKey.Split('\\');
            return GetRegistryKey(regFolder == RegistryCategory.CurrentUser ? Registry.CurrentUser : Registry.LocalMachine, parts, 0);
        }

        /// <summary>
        /// Recursive step: keyIndex picks the segment opened under partentKey, and recursion stops
        /// after the last segment. Only the final key is returned to the caller.
        /// </summary>
        private static RegistryKey GetRegistryKey(RegistryKey partentKey, string[] pathParts, int keyIndex)
        {
            RegistryKey res;
            RegistryKey rg = partentKey.OpenSubKey(pathParts[keyIndex], true);
            if (rg == null)
            {
                rg = partentKey.CreateSubKey(pathParts[keyIndex]);
            }
            keyIndex++;
            if (keyIndex < pathParts.Length)
            {
                res = GetRegistryKey(rg, pathParts, keyIndex);
                rg.Dispose();
            }
            else res = rg;

            return res;
        }
    }
}
