/*
 * Maps the running executable's file name to a product code, then serves typed settings from a
 * JSON store keyed by slash-separated paths, falling back to the registry. InitInstance must run
 * first, because the product, version and beta flag it sets feed every path and file name built
 * later. Reads that miss the JSON store take the registry value (or the default) and copy it into
 * JSON, so later reads are served from JSON. Plain app settings such as culture, region and
 * release state come from the App scope. If they are missing there, they are read from the
 * product's .exe.config file and cached back into JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Reflection;
using FenraNo;

namespace SiConfiguration
{
    public class SiCConfigurationManagerBase : SiIConfigurationHelper
    {
        /// <summary>
        /// Fixed folder under the user's temp directory; GetMiniDumpsDirectory only returns it and
        /// never creates it.
        /// </summary>
        private static readonly string MiniDumpsDirectory = Path.Combine(Path.GetTempPath(), "Evvovik Dental Systems GmbH", "MiniDumps");
        /// <summary>
        /// The licence key is handled apart from other keys: GetSetting and SetAppSettingsTag keep
        /// it per version in the Installation scope, and GetConfigBool never copies it into JSON.
        /// </summary>
        private static readonly string _registryKeyLicense = "LicenseAgreementAccepted";
        /// <summary>
        /// Key that GetConfigBool and SetConfigBool route straight to the registry with the common
        /// path, skipping the JSON store.
        /// </summary>
        private static readonly string _qualityImprovementKey = "ParticipateSoftwareImprovement";
        /// <summary>
        /// %PRODUCT% is replaced with the product's app name in the Company setter, e.g.
        /// ePROD_EvvovikConnect gives a folder ending in ConnectWin10.
        /// </summary>
        private static readonly string _configFilePathFormat = $@"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\Valtara Evvovik\CADCAM\%PRODUCT%";


        private string _version;
        /// <summary>
        /// A null assignment is ignored, so the previous version string stays in place.
        /// GetFullRegistryPath splits this value on dots.
        /// </summary>
        public string Version
        {
            get { return _version; }
            set
            {
                if (value != null)
                {
                    _version = value;
                }
            }
        }
        /// <summary>
        /// Set by InitInstance from the "Configuration" app setting. Together with
        /// useBetaSubfolder, it adds a Beta segment to version-specific paths.
        /// </summary>
        public bool IsBeta { get; set; }
        private string product;
        /// <summary>
        /// Only codes that appear as keys in dictProductTypeToName are accepted; null or unknown
        /// values leave the product unchanged. An accepted code also sets the registry helper's
        /// product key from dictProductTypeToRegistry, so registry fallbacks read under that
        /// product's key.
        /// </summary>
        public string Product
        {
            get { return product; }
            set
            {
                if (value != null && dictProductTypeToName.ContainsKey(value))
                {
                    product = value;
                    SiCRegistryHelper.ProductKey = dictProductTypeToRegistry[product];
                }
            }
        }

        public bool IsCerec
        {
            get
            {
                return Product == "ePROD_Cerec";
            }
        }
        public bool IsCerecPremiumStack
        {
            get
            {
                return Product == "ePROD_CERECPremiumStack";
            }
        }
        public bool IsCerecOrtho
        {
            get
            {
                return Product == "ePROD_CerecOrtho";
            }
        }

        /// <summary>
        /// Two product codes count as the connect product, and both map to the same entries in all
        /// three lookup tables.
        /// </summary>
        public bool IsCerecConnect
        {
            get
            {
                return Product == "ePROD_CerecConnect"
                    || Product == "ePROD_EvvovikConnect";
            }
        }

        public bool IsInLab
        {
            get
            {
                return Product == "ePROD_InLab";
            }
        }
        public bool IsInLabStack
        {
            get
            {
                return Product == "ePROD_InLabStack";
            }
        }
        /// <summary>
        /// Full path of the current process image with ".vshost" removed, as stored by
        /// InitInstance.
        /// </summary>
        public string ExecutablePath { get; set; }
        public bool IsDevVersion { get; set; }
        /// <summary>
        /// When false, version-specific requests still use the Version scope, but their path gains
        /// no version segments.
        /// </summary>
        public bool UseVersionSpecificSettings { get; set; }
        private string _company;
        /// <summary>
        /// Besides storing the value, this points the JSON helper at the per-product configuration
        /// folder, so Product must already be set. The company value itself does not affect the
        /// path.
        /// </summary>
        public string Company
        {
            get { return _company; }
            set
            {
                _company = value;
                SiCJsonConfigHelper.Instance.ConfigurationFilePath = _configFilePathFormat.Replace("%PRODUCT%", Instance.TranslateProductTypeToAppName(Instance.Product));
            }
        }

        private static SiCConfigurationManagerBase instance;
        /// <summary>
        /// Created on first access through the protected constructor. InitInstance fills it with
        /// the product and version data that the other members depend on.
        /// </summary>
        public static SiCConfigurationManagerBase Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SiCConfigurationManagerBase();
                }
                return instance;
            }
        }

        /// <summary>
        /// Order matters here. Product comes from the executable name before anything else. The
        /// version and flags are set before the JSON store is initialised. The release state is
        /// read (this needs Product for the .exe.config name) before the culture is chosen. The
        /// language manager is initialised with that culture before resources are added.
        /// </summary>
        public static void InitInstance(string version, bool useVersionSpecificSettings = true, bool isDevVersion = false)
        {
            if (instance == null)
            {
                instance = new SiCConfigurationManagerBase();
            }
            // Removing ".vshost" makes a debugger host name such as "Foo.vshost.exe" parse like
            // "Foo.exe".
            string path = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Replace(".vshost", string.Empty);
            Instance.ExecutablePath = path;
            string[] tokens = path.Split('\\');

            // Worked example: "Connect SW.exe" becomes "CONNECT SW.EXE", then "CONNECT .EXE", then
            // "CONNECT " and finally "CONNECT". "SW4" is stripped before "SW" so that it does not
            // leave a stray "4".
            string m_productType = tokens[tokens.Length - 1].ToUpperInvariant().
                Replace("SW4", "").Replace("SW", "").Replace(".EXE", "").Replace("WIN10", "").Replace(" ", "");

            // Any name that reduces to a string not listed here stops initialisation with an
            // ArgumentException. In that case the registry company key and the version are never
            // set.
            switch (m_productType)
            {
                case "CEREC":
                    Instance.Product = "ePROD_Cerec";
                    break;
                case "CERECCAM":
                    Instance.Product = "ePROD_CERECPremiumStack";
                    break;
                case "CERECORTHO":
                    Instance.Product = "ePROD_CerecOrtho";
                    break;
                case "CONNECT":
                    Instance.Product = "ePROD_EvvovikConnect";
                    break;
                case "INLAB":
                    Instance.Product = "ePROD_InLab";
                    break;
                case "INLABCAM":
                    Instance.Product = "ePROD_InLabStack";
                    break;
                default:
                    throw new ArgumentException("Error on initialization: Product unknown!");
            }
            SiCRegistryHelper.CompanyKey = "Evvovik Dental Systems";
            // The Company setter points the JSON store at the product's configuration folder.
            Instance.Company = SiCRegistryHelper.CompanyKey;
            Instance.Version = version;
            Instance.UseVersionSpecificSettings = useVersionSpecificSettings;
            Instance.IsDevVersion = isDevVersion;

            // The JSON store is initialised only after Product, Version and the flags above are in
            // place.
            SiCJsonConfigHelper.Instance.InitJsonConfiguration();

            // GetSetting always re-reads "Configuration" from the .exe.config file and then caches
            // it in the App scope.
            string configuration = Instance.GetSetting("Configuration");
            // Only these three release states clear the beta flag. Any other value, including the
            // empty string returned when the setting is missing, leaves the application in beta
            // mode.
            if (configuration == "Release" || configuration == "RC" || configuration == "UpdateRelease")
            {
                Instance.IsBeta = false;
            }
            else
            {
                Instance.IsBeta = true;                    // => Always Beta mode for dev and beta versions
            }

            // Culture is settled before the language manager starts, so the manager gets the
            // culture that may have just been replaced.
            Instance.InitStartupCulture();
            FenraNo.Manager.SiCLanguageManager.Init(Instance.GetCulture());

            // Resource dictionaries are registered only after SiCLanguageManager.Init has received
            // the culture.
            LoadLanguageResources();
        }

        /// <summary>
        /// Only hands off to the JSON helper; the singleton and the product data stay in place.
        /// </summary>
        public void Deinitialize()
        {
            SiCJsonConfigHelper.Instance.Deinitialize();
        }

        /// <summary>
        /// Product code to GUI section name. GetSetting uses this name inside the .exe.config
        /// XPath, and LoadLanguageResources strips "GUI" from it to build resource names.
        /// </summary>
        private Dictionary<string, string> dictProductTypeToString = new Dictionary<string, string>
        {
            { "ePROD_Cerec", "SylaTiaGUI" },
            { "ePROD_CerecConnect", "SylaTiaConnectGUI" },
            { "ePROD_EvvovikConnect", "SylaTiaConnectGUI" },
            { "ePROD_InLab", "SiInLabGUI" },
            { "ePROD_CERECPremium_Deprecated", "SylaTiaPremiumGUI" },
            { "ePROD_InLabStack", "SiInLabStackGUI" },
            { "ePROD_CERECPremiumStack", "SylaTiaPremiumStackGUI"},
            { "ePROD_CerecOrtho", "SylaTiaOrthoGUI" }
        };

        /// <summary>
        /// Product code to registry product key, applied by the Product setter.
        /// </summary>
        private Dictionary<string, string> dictProductTypeToRegistry = new Dictionary<string, string>
        {
            { "ePROD_Cerec", "CEREC" },
            { "ePROD_CerecConnect", "Cerec Connect" },
            { "ePROD_EvvovikConnect", "Cerec Connect" },
            { "ePROD_InLab", "inLab" },
            { "ePROD_CERECPremium_Deprecated", "SylaTiaPremiumGUI" },
            { "ePROD_InLabStack", "inLab Stack" },
            { "ePROD_CERECPremiumStack", "CERECPremium Stack"},
            { "ePROD_CerecOrtho", "CEREC Ortho" }
        };

        /// <summary>
        /// Product code to app name. These names are used for the JSON folder, the .exe.config file
        /// name and the launcher name. This table also decides which codes the Product setter
        /// accepts.
        /// </summary>
        private Dictionary<string, string> dictProductTypeToName = new Dictionary<string, string>
        {
            { "ePROD_Cerec", "CERECWin10" },
            { "ePROD_CerecConnect", "ConnectWin10" },
            { "ePROD_EvvovikConnect", "ConnectWin10" },
            { "ePROD_InLab", "inLabWin10" },
            { "ePROD_CERECPremium_Deprecated", "SylaTiaPremiumGUI" },
            { "ePROD_InLabStack", "inLab CAMWin10" },
            { "ePROD_CERECPremiumStack", "CEREC CAMWin10" },
            { "ePROD_CerecOrtho", "CEREC OrthoWin10" }
        };

        /// <summary>
        /// Protected so that outside code goes through Instance or InitInstance, while subclasses
        /// can still construct it.
        /// </summary>
        protected SiCConfigurationManagerBase()
        {
        }

        public bool GetConfigBool(SiEConfigScope scope, SiEConfigSection section, string key, bool defaultValue, bool useCache = true)
        {
            return GetConfigBool(scope, section, string.Empty, key, defaultValue, useCache, false, 2, false, false);
        }
        /// <summary>
        /// The value is looked up in JSON first. On a miss it is read from the registry with the
        /// default as 0 or 1, and the result is copied into JSON. Asking for a version-specific
        /// value switches the scope to Version, whatever scope was passed in.
        /// </summary>
        public bool GetConfigBool(SiEConfigScope scope, SiEConfigSection section, string subPath, string key, bool defaultValue, bool useCache = true, bool isVersionSpecific = false, int versionDepth = 2, bool useBetaSubfolder = false, bool useCommonPath = false)
        {
            bool returnValue = defaultValue;
            SiEConfigScope scopeUsed = (isVersionSpecific == true) ? SiEConfigScope.Version : scope;

            // The quality-improvement key always uses the common registry path, even when the
            // caller passed false.
            if (useCommonPath || key == _qualityImprovementKey)
            {
                useCommonPath = true;
            }

            string valueStr = null;

            // For the quality-improvement key, valueStr stays null, so this key is always read
            // from the registry.
            if (key != _qualityImprovementKey)
            {
                valueStr = SiCJsonConfigHelper.Instance.GetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, versionDepth, useBetaSubfolder), key), scopeUsed);
            }

            if (valueStr != null)
            {
                // Only "0" or "false" in any letter case give false; "1", "True" or "yes" give
                // true, and so does an empty string.
                returnValue = (valueStr == "0" || (valueStr.ToUpper() == "FALSE")) ? false : true;
            }
            else
            {
                // Any non-zero registry integer means true. The result is then copied into JSON
                // for every key except the licence key, so the next read of that key is served
                // from JSON.
                returnValue = (SiCRegistryHelper.GetConfigInt(ConvertConfigScopeToRegistryScope(scopeUsed), GetFullRegistryPath(section, subPath, isVersionSpecific, versionDepth, useBetaSubfolder), key, (defaultValue) ? 1 : 0, useCache, useCommonPath) != 0);

                // Write IC_Register Settings to .JSON-File
                if (key != _registryKeyLicense)  // Folder licence is also in the IC_Register.
                    SiCJsonConfigHelper.Instance.SetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, versionDepth, useBetaSubfolder), key), returnValue.ToString(), scopeUsed);
            }
            // Returns the stored value from either source; defaultValue is used only when the
            // registry also has no value.
            return returnValue;
        }
        public void SetConfigBool(SiEConfigScope scope, SiEConfigSection section, string key, bool value)
        {
            SetConfigBool(scope, section, string.Empty, key, value, false, 2, false, false);
        }
        /// <summary>
        /// Values are written as "True" or "False" to JSON. The quality-improvement key is the
        /// exception and goes to the User registry scope as 1 or 0, so a later GetConfigBool for it
        /// reads it back from the registry.
        /// </summary>
        public void SetConfigBool(SiEConfigScope scope, SiEConfigSection section, string subPath, string key, bool value, bool isVersionSpecific = false, int versionDepth = 2, bool useBetaSubfolder = false, bool useCommonPath = false)
        {
            SiEConfigScope scopeUsed = (isVersionSpecific == true) ? SiEConfigScope.Version : scope;

            if (useCommonPath || key == _qualityImprovementKey)
            {
                useCommonPath = true;
            }

            if (key != _qualityImprovementKey)
            {
                SiCJsonConfigHelper.Instance.SetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, versionDepth, useBetaSubfolder), key), value.ToString(), scopeUsed);
            }
            else                                 // Participate Software Improvement Settings must be always saved in the registry under "User".
            {
                SiCRegistryHelper.SetConfigInt(SiCRegistryHelper.SiERegistryScope.User, GetFullRegistryPath(section, subPath, isVersionSpecific, versionDepth, useBetaSubfolder), key, value ? 1 : 0, true);
            }
        }

        /// <summary>
        /// Looks only at the section node itself. It returns true when the node is an array with at
        /// least one child or is a single value, and false when it is missing or an empty array.
        /// </summary>
        public bool HasRegistryKeyAnyValue(SiEConfigScope scope, SiEConfigSection section, bool isVersionSpecific = false, int versionDepth = 2, bool useBetaSubfolder = false, bool useCommonPath = false)
        {
            SiEConfigScope scopeUsed = (isVersionSpecific == true) ? SiEConfigScope.Version : scope;
            SiCConfigurationObject configurationObject = SiCJsonConfigHelper.Instance.GetConfigObject(GetFullRegistryPath(section, string.Empty, isVersionSpecific, versionDepth, useBetaSubfolder), scopeUsed);
            List<SiCConfigurationObject> conditionArray = (configurationObject as SiCConfigurationArray)?.SubNodes;
            return (conditionArray?.Count > 0 || configurationObject is SiCConfigurationValue);
        }

        /// <summary>
        /// Reports whether any direct value child of the section, other than the listed exception
        /// keys, holds compareValue. Nested arrays are not searched.
        /// </summary>
        public bool HasRegistryKeyAnySetValues(SiEConfigScope scope, SiEConfigSection section, int compareValue, string[] exceptions, bool isVersionSpecific = false, int versionDepth = 2, bool useBetaSubfolder = false, bool useCommonPath = false)
        {
            bool returnValue = false;
            SiEConfigScope scopeUsed = (isVersionSpecific == true) ? SiEConfigScope.Version : scope;
            List<SiCConfigurationObject> settingsWithExceptions = (SiCJsonConfigHelper.Instance.GetConfigObject(GetFullRegistryPath(section, string.Empty, isVersionSpecific, versionDepth, useBetaSubfolder), scopeUsed) as SiCConfigurationArray)?.SubNodes;
            if (settingsWithExceptions != null)
            {
                // The comparison is done as text: compareValue 1 matches only a stored "1", not
                // "True".
                returnValue = settingsWithExceptions.OfType<SiCConfigurationValue>().Where(x => !exceptions.Contains(x.Key) && x.Value == compareValue.ToString()).FirstOrDefault() != null;
            }
            return returnValue;
        }

        public int GetConfigInt(SiEConfigScope scope, SiEConfigSection section, string key, int defaultValue, bool useCache = true)
        {
            return GetConfigInt(scope, section, string.Empty, key, defaultValue, useCache, false);
        }
        /// <summary>
        /// Always builds the path with version depth 2 and no Beta subfolder. On a JSON miss, the
        /// registry value or defaultValue is returned and also written into JSON.
        /// </summary>
        public int GetConfigInt(SiEConfigScope scope, SiEConfigSection section, string subPath, string key, int defaultValue, bool useCache = true, bool isVersionSpecific = false)
        {
            string valueStr = null;
            SiEConfigScope scopeUsed = (isVersionSpecific == true) ? SiEConfigScope.Version : scope;
            valueStr = SiCJsonConfigHelper.Instance.GetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, 2), key), scopeUsed);

            int returnValue = 0;

            if (valueStr != null)
            {
                // If the stored text is present but not numeric, TryParse leaves returnValue at 0,
                // so 0 is returned rather than defaultValue.
                int.TryParse(valueStr, out returnValue);
            }
            else
            {
                returnValue = SiCRegistryHelper.GetConfigInt(ConvertConfigScopeToRegistryScope(scopeUsed), GetFullRegistryPath(section, subPath, isVersionSpecific, 2), key, defaultValue, useCache);

                // Write int-Value to .JSON-File
                SiCJsonConfigHelper.Instance.SetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, 2), key), returnValue.ToString(), scopeUsed);
            }
            return returnValue;
        }
        public void SetConfigInt(SiEConfigScope scope, SiEConfigSection section, string key, int value)
        {
            SetConfigInt(scope, section, string.Empty, key, value, false);
        }
        /// <summary>
        /// Writes only to JSON, as decimal text. Registry values are left unchanged.
        /// </summary>
        public void SetConfigInt(SiEConfigScope scope, SiEConfigSection section, string subPath, string key, int value, bool isVersionSpecific = false)
        {
            SiEConfigScope scopeUsed = (isVersionSpecific == true) ? SiEConfigScope.Version : scope;
            SiCJsonConfigHelper.Instance.SetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, 2), key), value.ToString(), scopeUsed);
        }

        public string GetConfigString(SiEConfigScope scope, SiEConfigSection section, string key, string defaultValue, bool useCache = true)
        {
            return GetConfigString(scope, section, string.Empty, key, defaultValue, useCache, false);
        }
        /// <summary>
        /// On a JSON miss, the registry value (or defaultValue if the registry has none) is
        /// returned and written into JSON. A default used once is therefore stored, and later calls
        /// with a different default still get the first one.
        /// </summary>
        public string GetConfigString(SiEConfigScope scope, SiEConfigSection section, string subPath, string key, string defaultValue, bool useCache = true, bool isVersionSpecific = false)
        {
            string returnValue;
            SiEConfigScope scopeUsed = (isVersionSpecific == true) ? SiEConfigScope.Version : scope;
            returnValue = SiCJsonConfigHelper.Instance.GetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, 2), key), scopeUsed);

            if (returnValue == null)
            {
                returnValue = SiCRegistryHelper.GetConfigString(ConvertConfigScopeToRegistryScope(scopeUsed), GetFullRegistryPath(section, subPath, isVersionSpecific, 2), key, defaultValue, useCache);
                // Write String-Value to .JSON-File
                SiCJsonConfigHelper.Instance.SetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, 2), key), returnValue, scopeUsed);
            }
            return returnValue;
        }
        public void SetConfigString(SiEConfigScope scope, SiEConfigSection section, string key, string value)
        {
            SetConfigString(scope, section, string.Empty, key, value, false);
        }
        /// <summary>
        /// Writes only to JSON, under the same depth-2 path that GetConfigString reads.
        /// </summary>
        public void SetConfigString(SiEConfigScope scope, SiEConfigSection section, string subPath, string key, string value, bool isVersionSpecific = false)
        {
            SiEConfigScope scopeUsed = (isVersionSpecific == true) ? SiEConfigScope.Version : scope;
            SiCJsonConfigHelper.Instance.SetConfigValue(string.Format("{0}/{1}", GetFullRegistryPath(section, subPath, isVersionSpecific, 2), key), value, scopeUsed);
        }

        /// <summary>
        /// Deletes only the section's base path in the given scope. Version-specific subtrees are
        /// not removed, because the path is built without the version flag.
        /// </summary>
        public void CleanConfigurationSection(SiEConfigScope scope, SiEConfigSection section)
        {
            SiCJsonConfigHelper.Instance.DeleteConfigSection(GetFullRegistryPath(section, string.Empty), scope);
        }
        /// <summary>
        /// Sections not listed here fall back to their enum name in TranslateSectionToPath. Root
        /// maps to an empty base path.
        /// </summary>
        public static readonly Dictionary<SiEConfigSection, string> DictSectionToPath = new Dictionary<SiEConfigSection, string>(){
            {SiEConfigSection.RememberedAnswers, "RememberedAnswers" },
            {SiEConfigSection.MainWindow,        "UI/MainWindow" },
            {SiEConfigSection.LiveView,          "UI/LiveView" },
            {SiEConfigSection.ToolAid,           "UI/ToolAid" },
            {SiEConfigSection.Usability,         "UI/Usability" },
            {SiEConfigSection.ConnectPortal,     "ConnectPortal" },
            {SiEConfigSection.SmileDesignView,   "UI/SmileDesign" },
            {SiEConfigSection.ModelAnalysisView, "UI/ModelAnalysis" },
            {SiEConfigSection.Debug,             "Debug" },
            {SiEConfigSection.GridSettings,      "UI/GridSettings" },
            {SiEConfigSection.SidePanels,        "UI/SidePanels" },
            {SiEConfigSection.StepMenu,          "UI/StepMenu" },
            {SiEConfigSection.Help,              "UI/Help" },
            {SiEConfigSection.Root,              "" },
            {SiEConfigSection.Sounds,            "UI/Sounds" }
        };
        private string GetFullRegistryPath(SiEConfigSection section, string subPath, bool isVersionSpecific = false, int versionDepth = 2, bool useBetaSubfolder = false)
        {
            string basePath = TranslateSectionToPath(section);
            // A null or empty subPath leaves just the section path.
            string versionSpecificPathExtension = (subPath?.Equals(string.Empty) == false) ? $"{basePath}/{subPath}" : basePath;

            // Version segments are added only when the caller asks for them and
            // UseVersionSpecificSettings is on.
            if ((isVersionSpecific == true) && (UseVersionSpecificSettings == true))
            {
                string[] splittedVersion = Version.Split('.');
                if ((splittedVersion != null) && (splittedVersion.Length >= 2) && (splittedVersion[0] != null) && (splittedVersion[1] != null))
                {
                    // The Beta segment is placed ahead of subPath only while IsBeta is set and the
                    // caller asked for it.
                    string betaPathExt = (IsBeta && useBetaSubfolder) ? $"Beta/{subPath}" : subPath;
                    // When the version has too few parts for the requested depth, it falls through
                    // to the major.minor default; depth 3 with "5.2" still gives "5.2/...".
                    if ((versionDepth == 3) && (splittedVersion.Length >= 3))
                    {
                        versionSpecificPathExtension = $"{basePath}/{string.Format("{0}.{1}", splittedVersion[0], splittedVersion[1])}/{splittedVersion[2]}/{betaPathExt ?? string.Empty}";
                    }
                    else if ((versionDepth >= 4) && (splittedVersion.Length >= 4))
                    {
                        versionSpecificPathExtension = $"{basePath}/{string.Format("{0}.{1}", splittedVersion[0], splittedVersion[1])}/{splittedVersion[2]}/{splittedVersion[3]}/{betaPathExt ?? string.Empty}";
                    }
                    else
                    {
                        versionSpecificPathExtension = string.Format("{0}/{1}/{2}", basePath, string.Format("{0}.{1}", splittedVersion[0], splittedVersion[1]), betaPathExt ?? string.Empty); // Default -> Version minor only
                    }
                }
            }
            return versionSpecificPathExtension;
        }

        public string GetMiniDumpsDirectory()
        {
            return MiniDumpsDirectory;
        }

        /// <summary>
        /// The registry knows only System and User, so every other scope, Version included, is read
        /// from User.
        /// </summary>
        private SiCRegistryHelper.SiERegistryScope ConvertConfigScopeToRegistryScope(SiEConfigScope scope)
        {
            switch (scope)
            {
                case SiEConfigScope.System:
                    return SiCRegistryHelper.SiERegistryScope.System;
                case SiEConfigScope.User:
                    return SiCRegistryHelper.SiERegistryScope.User;
                default:
                    return SiCRegistryHelper.SiERegistryScope.User;
            }
        }
        public string TranslateSectionToPath(SiEConfigSection section)
        {
            if (DictSectionToPath.ContainsKey(section))
            {
                return DictSectionToPath[section];
            }
            return section.ToString();
        }
        /// <summary>
        /// Unknown or null codes are returned unchanged, so an unrecognised product becomes its own
        /// section name.
        /// </summary>
        private string TranslateProductTypeToString(string productType)
        {
            if (productType != null && dictProductTypeToString.ContainsKey(productType))
            {
                return dictProductTypeToString[productType];
            }
            return productType;
        }
        private string TranslateProductTypeToAppName(string productType)
        {
            if (productType != null && dictProductTypeToName.ContainsKey(productType))
            {
                return dictProductTypeToName[productType];
            }
            return productType;
        }
        /// <summary>
        /// Turns the app name back into an executable name, e.g. "ConnectWin10" becomes
        /// "ConnectSW.exe", which InitInstance maps back to the same product. Unknown codes are
        /// returned unchanged, without ".exe".
        /// </summary>
        public string TranslateProductTypeToLauncherName(string productType)
        {
            string launchername = productType;
            if (productType != null && dictProductTypeToName.ContainsKey(productType))
            {
                launchername = dictProductTypeToName[productType].Replace("Win10", "").Replace(" ", "") + "SW.exe";
            }
            return launchername;
        }

        /// <summary>
        /// The licence flag is read from the Installation scope under the current version; every
        /// other name is read from the App scope. "Configuration" skips the cached value and always
        /// goes to the fallback.
        /// </summary>
        public string GetSetting(string name)
        {
            string outString;
            if (name == _registryKeyLicense)
            {
                outString = SiCJsonConfigHelper.Instance.GetConfigValue($"{Version}/{name}", SiEConfigScope.Installation);
            }
            else
            {
                outString = SiCJsonConfigHelper.Instance.GetConfigValue(name, SiEConfigScope.App);
            }

            // The fallback runs on a JSON miss, or always for "Configuration".
            if (outString == null || name == "Configuration")
            {
                if (name == _registryKeyLicense)
                {
                    // Reads the registry licence value at the non-versioned MainWindow path in
                    // User scope; any value above 0 counts as accepted. The result is returned as
                    // text but not written into JSON here.
                    outString = (SiCRegistryHelper.GetConfigInt(SiCRegistryHelper.SiERegistryScope.User, GetFullRegistryPath(SiEConfigSection.MainWindow, string.Empty), _registryKeyLicense, 0) > 0).ToString();
                    // An accepted licence fills in the region and a default culture only when they
                    // are empty, so values the user chose are kept.
                    if (outString.ToUpper() == "TRUE")
                    {
                        if (string.IsNullOrWhiteSpace(Instance.GetRegion()))
                            Instance.SetRegion(276); // Germany
                        if (string.IsNullOrWhiteSpace(GetCulture()))
                            Instance.SetCulture("en-US");
                    }
                }
                else
                {
                    // Starts empty, so a missing file, missing node, empty name or load error
                    // returns "" instead of null.
                    outString = string.Empty;
                    string GUISectionName = TranslateProductTypeToString(Product);
                    // The file name comes from the app name table, e.g. "ConnectWin10.exe.config"
                    // in the application base directory.
                    string configPath = AppDomain.CurrentDomain.BaseDirectory + "\\" + TranslateProductTypeToAppName(Product) + ".exe.config";

                    if (String.IsNullOrEmpty(name) == false)
                    {
                        try
                        {
                            XmlDocument xDoc = new XmlDocument();
                            xDoc.Load(configPath);
                            // Selects the value of the named setting inside the product's "<GUI
                            // section>.Properties.Settings" block, e.g. the section
                            // "SylaTiaConnectGUI" for the connect product.
                            string xPath = "/configuration/applicationSettings/{{ApplicationName}}.Properties.Settings/setting[@name='{{SettingName}}']/value".Replace("{{ApplicationName}}", GUISectionName).Replace("{{SettingName}}", name);
                            XmlNode node = xDoc.SelectSingleNode(xPath);
                            if (node != null)
                            {
                                outString = node.InnerText;
                                // Caches the value in JSON so that later calls for this name are
                                // served from there, except "Configuration".
                                SetAppSettingsTag(name, outString);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return outString;
        }

        /// <summary>
        /// Searches the subfolders next to the executing assembly for names that match a known
        /// culture. An exact match with the OS culture wins; otherwise the first specific culture
        /// that shares the OS language is returned. Example: OS "de-AT" with folders "de-DE" and
        /// "en-US" returns de-DE. Returns null if nothing matches.
        /// </summary>
        private CultureInfo GetCorrectCulture(string osCultureString)
        {

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            List<CultureInfo> favorCultures = new List<CultureInfo>();
            CultureInfo osCulture = new CultureInfo(osCultureString);

            if (path == null)
            {
                return null;
            }

            foreach (string dir in Directory.GetDirectories(path))
            {
                string subFolderName = Path.GetFileName(dir);

                // Folder names are matched to culture names ignoring case, so folders that are not
                // culture names are skipped.
                CultureInfo folderCulture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(culture => string.Equals(culture.Name, subFolderName, StringComparison.CurrentCultureIgnoreCase));

                if (folderCulture != null)
                {
                    // This check is case-sensitive, unlike the lookup above.
                    if (subFolderName.Equals(osCultureString))
                    {
                        return folderCulture;
                    }

                    // Neutral cultures such as "de" are left out of the fallback list, so only
                    // region-specific cultures can be returned.
                    if (!folderCulture.IsNeutralCulture)
                    {
                        favorCultures.Add(folderCulture);
                    }
                }
            }

            return favorCultures.Where(culture => culture.TwoLetterISOLanguageName.Equals(osCulture.TwoLetterISOLanguageName)).FirstOrDefault();
        }

        /// <summary>
        /// Derives a resource prefix from the GUI section name, e.g. "SylaTiaConnectGUI" gives
        /// "SylaTiaConnect". It then registers the product, common, product-system and
        /// common-system resources, each with its name and its Core variant.
        /// </summary>
        private static void LoadLanguageResources()
        {
            var str = Instance.TranslateProductTypeToString(Instance.Product).Replace("GUI", "");
            FenraNo.Manager.SiCLanguageManager.AddResourceDictionary($"{str}Resources", $"{str}Resources");
            FenraNo.Manager.SiCLanguageManager.AddResourceDictionary($"{str}Resources", $"{str}CoreResources");
            FenraNo.Manager.SiCLanguageManager.AddResourceDictionary("SiCommonResources", "SiCommonResources");
            FenraNo.Manager.SiCLanguageManager.AddResourceDictionary("SiCommonResources", "SiCommonCoreResources");
            FenraNo.Manager.SiCLanguageManager.AddResourceDictionary($"{str}SysResources", $"{str}SysResources");
            FenraNo.Manager.SiCLanguageManager.AddResourceDictionary($"{str}SysResources", $"{str}SysCoreResources");
            FenraNo.Manager.SiCLanguageManager.AddResourceDictionary("SiCommonSysResources", "SiCommonSysResources");
            FenraNo.Manager.SiCLanguageManager.AddResourceDictionary("SiCommonSysResources", "SiCommonSysCoreResources");
        }

        /// <summary>
        /// Replaces the stored culture with the closest shipped culture only while the licence is
        /// not yet accepted and the stored culture differs from the OS culture. Example: OS
        /// "fr-FR", stored "en-US", licence not accepted, so GetCorrectCulture("fr-FR") is used.
        /// </summary>
        public void InitStartupCulture()
        {
            string cultureIdOS = CultureInfo.CurrentCulture.Name;
            var cultureId = this.GetCulture();
            bool cultureDiffers = (!cultureIdOS.Equals(cultureId, StringComparison.InvariantCultureIgnoreCase));
            // In development builds a JSON or registry licence flag also counts, with default
            // true. A dev build with no stored flag therefore keeps its stored culture.
            var flag = this.GetLicenseAgreementAccepted();
            if (!flag && IsDevVersion && cultureDiffers)
                flag = GetConfigBool(SiEConfigScope.User, SiEConfigSection.MainWindow, _registryKeyLicense, true);

            if (!flag && cultureDiffers)
            {
                var cultureObj = GetCorrectCulture(cultureIdOS);

                if (cultureObj != null)
                {
                    SetCulture(cultureObj.Name);
                }
            }
        }


        /// <summary>
        /// Stores the name in the App scope before building the CultureInfo, so an unknown culture
        /// name throws after it has already been saved. An empty or null name returns false and
        /// changes nothing.
        /// </summary>
        public bool SetCulture(string culture)
        {
            if (string.IsNullOrEmpty(culture))
            {
                return false;
            }

            if (!this.SetAppSettingsTag("Culture", culture))
            {
                return false;
            }

            // Passes the culture on to the language manager so the UI switches to it.
            FenraNo.Manager.SiCLanguageManager.CurrentCulture = new System.Globalization.CultureInfo(culture);

            return true;
        }

        /// <summary>
        /// Served through GetSetting, so a missing culture falls back to the .exe.config value.
        /// </summary>
        public string GetCulture()
        {
            return GetSetting("Culture");
        }

        /// <summary>
        /// GetSetting gives "" when the setting is missing from JSON and .exe.config, and this maps
        /// that to "Beta".
        /// </summary>
        public string GetReleaseState()
        {
            string outString = GetSetting("Configuration");
            if (string.IsNullOrWhiteSpace(outString))
                return "Beta"; // Return Beta by default
            return outString;
        }

        /// <summary>
        /// Stores a plain app setting, with the licence flag placed under the current version in
        /// the Installation scope. Returns true on every path, so callers that check the result
        /// always see success.
        /// </summary>
        private bool SetAppSettingsTag(string settingsName, string value)
        {
            if (settingsName == _registryKeyLicense)
            {
                SiCJsonConfigHelper.Instance.SetConfigValue($"{Version}/{settingsName}", value, SiEConfigScope.Installation);
            }
            else
            {
                SiCJsonConfigHelper.Instance.SetConfigValue(settingsName, value, SiEConfigScope.App);
            }
            return true;
        }

        /// <summary>
        /// The region is stored as decimal text in the App scope; GetRegion returns that text
        /// unparsed.
        /// </summary>
        public bool SetRegion(int region)
        {
            if (!SetAppSettingsTag("Region", region.ToString()))
            {
                return false;
            }

            return true;
        }

        public string GetRegion()
        {
            return GetSetting("Region");
        }

        /// <summary>
        /// Only "true" in any letter case counts as accepted; null, "" or "False" give false.
        /// </summary>
        public bool GetLicenseAgreementAccepted()
        {
            string outString = GetSetting(_registryKeyLicense);
            return (outString != null && outString.ToLower() == "true") ? true : false;
        }

        /// <summary>
        /// Writes "True" or "False" under the current version in the Installation scope. A new
        /// version therefore starts without the flag, and GetSetting then falls back to the
        /// registry.
        /// </summary>
        public bool SetLicenseAgreementAccepted(bool accepted)
        {
            if (!SetAppSettingsTag(_registryKeyLicense, accepted.ToString()))
            {
                return false;
            }

            return true;
        }
    }
}
