/*
 * Keeps one per-user copy of the portal client DLL in a "Connect" folder under local application
 * data, which is filled from a "Connect" folder beside the executing assembly. On first access the
 * singleton creates that folder and copies the DLL if it is absent. It also copies any plugin
 * files that are missing there. LoadAssembly then tests the DLL in a throwaway AppDomain, running
 * its Costura loader and creating the hub type there before unloading the domain. If that test
 * fails, the copy is replaced from the fallback folder and tested once more. After a successful
 * load, UsedAssembly is kept and later calls report success without touching the file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Policy;

namespace SiCommonPortalController
{
    internal class SiCPortalAssemblyManager
    {

        /// <summary>
        /// Full type name that the test domain instantiates to decide whether the DLL exposes the
        /// expected hub.
        /// </summary>
        internal static string PortalManagerHubName = "Evvovik.PortalClient.PortalManagerHub";

        internal static string PortalClientFileName = "Evvovik.PortalClient.dll";

        /// <summary>
        /// Get, or set the connect-portal-client assembly.
        /// </summary>
        public System.Reflection.Assembly UsedAssembly { get; set; }

        /// <summary>
        /// Get the SiCPortalProxy.
        /// </summary>
        public static SiCPortalAssemblyManager Instance
        {
            get
            {
                // Creates the singleton on the first read of Instance, so the folder setup in the
                // constructor runs then.
                InitInstance();
                return instance;
            }
        }

        /// <summary>
        /// Inits the Proxy singleton
        /// </summary>
        public static void InitInstance()
        {
            // Only the first call builds the manager; later calls keep the existing instance.
            if (instance == null)
            {
                // The local portal folder of the user; it is filled from the "Connect" folder
                // next to this assembly, plug-ins included.
                instance = new SiCPortalAssemblyManager(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evvovik", "Connect"), PortalClientFileName, true);
            }
        }

        /// <summary>
        /// Create the proxy singleton class to get and creoppy/set or reset the .net connect-portal-client assembly. This class doesn't has a public ctor.
        /// </summary>
        /// <param name="connectPortalFolder">Set the path to the connect-portal-client assembly.</param>
        /// <param name="assemblyFileName">The connect-portal-client assembly file name.</param>
        /// <param name="isOrtho">Determines whether the Pluginassemblies shall be copied or not.</param>
        public SiCPortalAssemblyManager(string connectPortalFolder, string assemblyFileName, bool isOrtho = false)
        {
            try
            {
                this.assemblyFileName = assemblyFileName;

                // CreateDirectory also creates missing parent folders, such as the vendor folder
                // above "Connect".
                if (!Directory.Exists(connectPortalFolder))
                {
                    Directory.CreateDirectory(connectPortalFolder);
                }

                this.assemblyFileDictionary = connectPortalFolder;

                // Trailing backslashes are stripped so the appended separator gives exactly one,
                // e.g. "C:\Data\Connect\\" becomes "C:\Data\Connect" and the path becomes
                // "C:\Data\Connect\Evvovik.PortalClient.dll".
                while (this.assemblyFileDictionary.LastIndexOf("\\") == this.assemblyFileDictionary.Length - 1)
                {
                    this.assemblyFileDictionary = this.assemblyFileDictionary.Substring(0, this.assemblyFileDictionary.Length - 1);
                }

                this.assemblyFilePath = this.assemblyFileDictionary + "\\" + this.assemblyFileName;
                // A second trimmed copy with one backslash appended; joined with the file name at
                // the copy step, it yields the same path as assemblyFilePath.
                string connectPortalFolderWithoutSlashs = connectPortalFolder;

                while (connectPortalFolderWithoutSlashs.LastIndexOf("\\") == connectPortalFolderWithoutSlashs.Length - 1)
                {
                    connectPortalFolderWithoutSlashs = connectPortalFolderWithoutSlashs.Substring(0, connectPortalFolderWithoutSlashs.Length - 1);
                }

                connectPortalFolderWithoutSlashs += "\\";

                // An existing local copy is kept here even if it differs from the fallback; only
                // LoadAssembly decides whether it is usable.
                if (!File.Exists(assemblyFilePath))
                {
                    this.copyFallbackAssemblyToConnectPortalFolder();
                    assemblyFilePath = connectPortalFolderWithoutSlashs + assemblyFileName;
                }

                // Only missing plugin files matching "Evvovik.PortalClient@*" are copied; plugin
                // files already present in the portal folder are kept.
                if (isOrtho)
                {
                    // Source of the fallback plugin files: the "Connect" subfolder next to the
                    // running assembly.
                    string rootDirectoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Connect\\";
                    DirectoryInfo directoryInfo = new DirectoryInfo(rootDirectoryName);

                    foreach (FileInfo fileInfo in directoryInfo.GetFiles("Evvovik.PortalClient@*"))
                    {
                        if (!File.Exists(this.assemblyFileDictionary + "\\" + fileInfo.Name))
                        {
                            this.copyFallbackPluginAssembliesToConnectPortalFolder(rootDirectoryName, fileInfo.Name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Overwrites the local DLL with the one shipped beside the running assembly; File.Copy
        /// throws if the shipped file is absent.
        /// </summary>
        private void copyFallbackAssemblyToConnectPortalFolder()
        {
            var fallbackAssemblyFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Connect\\", assemblyFileName);
            var assemblyPath = Path.Combine(assemblyFileDictionary, assemblyFileName);

            File.Copy(fallbackAssemblyFilePath, assemblyPath, true);
        }

        private void copyFallbackPluginAssembliesToConnectPortalFolder(string rootDirectoryName, string assemblyName)
        {
            var fallbackAssemblyFilePath = Path.Combine(rootDirectoryName, assemblyName);
            var assemblyPath = Path.Combine(assemblyFileDictionary, assemblyName);

            File.Copy(fallbackAssemblyFilePath, assemblyPath, true);
        }

        /// <summary>
        /// Returns true when the file exists and the test domain could run its loader and create
        /// the hub type, or when only a SerializationException occurred. Returns false when the
        /// file is missing or any other exception was logged.
        /// </summary>
        private bool checkPortalClientInterface(string portalClientAssemblyFilePath)
        {
            bool isSuccess = false;

            if (File.Exists(portalClientAssemblyFilePath))
            {
                AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
                // The test domain reuses the current setup and a copy of the current evidence, so
                // it resolves files from the same base folder.
                Evidence securityInfo = new Evidence(AppDomain.CurrentDomain.Evidence);

                AppDomain dom = AppDomain.CreateDomain("PortalClientInterfaceTestDomain", securityInfo, setup);
                                
                try
                {
                    ((CosturaLoaderProxy)dom.CreateInstanceAndUnwrap(typeof(CosturaLoaderProxy).Assembly.FullName, typeof(CosturaLoaderProxy).FullName)).ExecuteCosturaLoader(portalClientAssemblyFilePath);
                    // The hub is created inside the test domain; passing a non-remotable result
                    // back here raises SerializationException, which happens after the type was
                    // found and constructed.
                    dom.CreateInstanceFromAndUnwrap(portalClientAssemblyFilePath, PortalManagerHubName);
                    isSuccess = true;
                }
                catch (SerializationException)
                {
                    // Treated as success because the hub type was already created in the test
                    // domain.
                    isSuccess = true;                 
                }
                catch (Exception ex)
                {
                    SiCPortalLogger.Instance.Warn("checkPortalClientInterface failed", ex);
                }

                // Both catch blocks swallow their exceptions, so the test domain is unloaded after
                // every attempt, discarding the assemblies loaded for the check.
                AppDomain.Unload(dom);
            }

            return isSuccess;
        }

        /// <summary>
        /// Runs Costura's static Attach in the assembly loaded into this domain; the
        /// null-conditional skips the call when GetMethod finds no public Attach.
        /// </summary>
        private void executeCosturaLoader()
        {        
            var costuraLoaderType = this.UsedAssembly.GetType("Costura.AssemblyLoader", throwOnError: false, ignoreCase: false);
            var costuraLoaderMethod = costuraLoaderType.GetMethod("Attach");

            costuraLoaderMethod?.Invoke(null, new object[] { });            
        }

        /// <summary>
        /// Load the .net connect-portal-client assembly or return if it is already loaded.
        /// </summary>
        /// <returns>If true, the correct version of the .net connect-portal-client assembly is set and you can exceute this Manager.</returns>
        internal LoadAssemblyStates LoadAssembly()
        {
            // Stays ErrorUnknown when an exception interrupts the work, e.g. if deleting or
            // re-copying the file throws.
            LoadAssemblyStates state = LoadAssemblyStates.ErrorUnknown;

            try
            {
                // Once an assembly is set, the file is not checked again and the result is always
                // Successful.
                if (this.UsedAssembly == null)
                {
                    if (!File.Exists(assemblyFilePath))
                    {
                        state = LoadAssemblyStates.ErrorFileNotFound;
                    }
                    else
                    {
                        // On a failed check the local file is deleted and replaced from the
                        // fallback folder, then checked one more time only.
                        if (!this.checkPortalClientInterface(assemblyFilePath))
                        {
                            File.Delete(assemblyFilePath);
                            this.copyFallbackAssemblyToConnectPortalFolder();

                            if (this.checkPortalClientInterface(assemblyFilePath))
                            {
                                // The checked file is loaded into this domain, and Attach runs
                                // here too, since the attach done in the test domain ended when
                                // that domain was unloaded.
                                this.UsedAssembly = Assembly.LoadFrom(assemblyFilePath);
                                this.executeCosturaLoader();

                                state = LoadAssemblyStates.Successful;
                            }
                            else
                            {
                                state = LoadAssemblyStates.ErrorUnknown;
                            }
                        }
                        else
                        {
                            this.UsedAssembly = Assembly.LoadFrom(assemblyFilePath);
                            this.executeCosturaLoader();

                            state = LoadAssemblyStates.Successful;
                        }
                    }

                    return state;
                }
                else
                {
                    return LoadAssemblyStates.Successful;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the state as it was before the failure is returned.
                SiCPortalLogger.Instance.Warn("LoadAssembly() - Exception", ex);
            }

            return state;
        }

        /// <summary>
        /// Outcome of LoadAssembly; callers may use UsedAssembly only after Successful.
        /// </summary>
        internal enum LoadAssemblyStates
        {
            Successful,
            ErrorFileNotFound,
            ErrorUnknown
        }

        private readonly string assemblyFileName;
        /// <summary>
        /// Portal folder without a trailing backslash.
        /// </summary>
        private readonly string assemblyFileDictionary;
        /// <summary>
        /// Full path of the local DLL; the constructor may reassign it after copying the fallback
        /// file.
        /// </summary>
        private readonly string assemblyFilePath;
        private static SiCPortalAssemblyManager instance; // Der eigentliche Manager
    }

    /// <summary>
    /// Derives from MarshalByRefObject so the instance created in the test domain is reached
    /// through a proxy, and its method runs inside that domain.
    /// </summary>
    internal class CosturaLoaderProxy : MarshalByRefObject
    {
        internal void ExecuteCosturaLoader(string fileName)
        {
            // The image is read into memory and loaded from the bytes instead of from the file
            // path.
            byte[] b = File.ReadAllBytes(fileName);
            System.Reflection.Assembly asm = System.Reflection.Assembly.Load(b);
            // Costura's Attach registers its handler for references embedded in the assembly; a
            // missing type or method throws here and the check fails.
            asm.GetType("Costura.AssemblyLoader").GetMethod("Attach").Invoke(null, new object[] { });
        }
    }
}
