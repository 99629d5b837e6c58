// Strongly typed access to AppBA.resx, in the form the resource code generator writes.
namespace Brarario.AppSetup.resources
{
    internal class AppBA
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Brarario.AppSetup.resources.AppBA", typeof(AppBA).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The culture of every lookup; null means the current UI culture.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string WINDOW_TITLE => ResourceManager.GetString("WINDOW_TITLE", resourceCulture);

        internal static string CLOSE_BUTTONCONTENT => ResourceManager.GetString("CLOSE_BUTTONCONTENT", resourceCulture);

        internal static string NEXT_BUTTONCONTENT => ResourceManager.GetString("NEXT_BUTTONCONTENT", resourceCulture);

        internal static string START_BUTTONCONTENT => ResourceManager.GetString("START_BUTTONCONTENT", resourceCulture);

        internal static string RESTART_BUTTONCONTENT => ResourceManager.GetString("RESTART_BUTTONCONTENT", resourceCulture);

        internal static string LANGUAGE_SELECTION_LABELTEXT => ResourceManager.GetString("LANGUAGE_SELECTION_LABELTEXT", resourceCulture);

        internal static string LANGUAGE_SELECTION_STEPTEXT => ResourceManager.GetString("LANGUAGE_SELECTION_STEPTEXT", resourceCulture);

        internal static string LICENSE_AGREEMENT_LABELTEXT => ResourceManager.GetString("LICENSE_AGREEMENT_LABELTEXT", resourceCulture);

        internal static string LICENSE_AGREEMENT_STEPTEXT => ResourceManager.GetString("LICENSE_AGREEMENT_STEPTEXT", resourceCulture);

        internal static string LICENSE_AGREEMENT_INSTRUCTION => ResourceManager.GetString("LICENSE_AGREEMENT_INSTRUCTION", resourceCulture);

        internal static string LICENSE_AGREEMENT_CHECKBOXCONTENT => ResourceManager.GetString("LICENSE_AGREEMENT_CHECKBOXCONTENT", resourceCulture);

        internal static string SETUP_CONFIGURATION_LABELTEXT => ResourceManager.GetString("SETUP_CONFIGURATION_LABELTEXT", resourceCulture);

        internal static string SETUP_CONFIGURATION_STEPTEXT => ResourceManager.GetString("SETUP_CONFIGURATION_STEPTEXT", resourceCulture);

        internal static string SETUP_CONFIGURATION_INSTALLFOLDER_GBH => ResourceManager.GetString("SETUP_CONFIGURATION_INSTALLFOLDER_GBH", resourceCulture);

        internal static string SETUP_CONFIGURATION_INSTALLFOLDER_LABELCONTENT => ResourceManager.GetString("SETUP_CONFIGURATION_INSTALLFOLDER_LABELCONTENT", resourceCulture);

        internal static string SETUP_CONFIGURATION_INSTALLSHORTCUTS_CBCONTENT => ResourceManager.GetString("SETUP_CONFIGURATION_INSTALLSHORTCUTS_CBCONTENT", resourceCulture);

        internal static string SETUP_CONFIGURATION_INVALIDPATH_TEXT => ResourceManager.GetString("SETUP_CONFIGURATION_INVALIDPATH_TEXT", resourceCulture);

        internal static string SETUP_CONFIGURATION_SELECTINSTALLFOLDER_DESCRIPTION => ResourceManager.GetString("SETUP_CONFIGURATION_SELECTINSTALLFOLDER_DESCRIPTION", resourceCulture);

        internal static string PROGRESS_LABELTEXT => ResourceManager.GetString("PROGRESS_LABELTEXT", resourceCulture);

        internal static string PROGRESS_STEPTEXT => ResourceManager.GetString("PROGRESS_STEPTEXT", resourceCulture);

        internal static string PROGRESS_INSTALL_TEXT => ResourceManager.GetString("PROGRESS_INSTALL_TEXT", resourceCulture);

        internal static string PROGRESS_REINSTALL_TEXT => ResourceManager.GetString("PROGRESS_REINSTALL_TEXT", resourceCulture);

        internal static string PROGRESS_INSTALL_MESSAGETEXT => ResourceManager.GetString("PROGRESS_INSTALL_MESSAGETEXT", resourceCulture);

        internal static string PROGRESS_UNINSTALL_LABELTEXT => ResourceManager.GetString("PROGRESS_UNINSTALL_LABELTEXT", resourceCulture);

        internal static string PROGRESS_UNINSTALL_STEPTEXT => ResourceManager.GetString("PROGRESS_UNINSTALL_STEPTEXT", resourceCulture);

        internal static string PROGRESS_UNINSTALL_TEXT => ResourceManager.GetString("PROGRESS_UNINSTALL_TEXT", resourceCulture);

        internal static string RESULT_LABELTEXT => ResourceManager.GetString("RESULT_LABELTEXT", resourceCulture);

        internal static string RESULT_STEPTEXT => ResourceManager.GetString("RESULT_STEPTEXT", resourceCulture);

        internal static string RESULT_START_STEPTEXT => ResourceManager.GetString("RESULT_START_STEPTEXT", resourceCulture);

        internal static string RESULT_RESTART_STEPTEXT => ResourceManager.GetString("RESULT_RESTART_STEPTEXT", resourceCulture);

        internal static string RESULT_INSTALLSUCCESSTEXT => ResourceManager.GetString("RESULT_INSTALLSUCCESSTEXT", resourceCulture);

        internal static string RESULT_INSTALLFAILEDTEXT => ResourceManager.GetString("RESULT_INSTALLFAILEDTEXT", resourceCulture);

        internal static string RESULT_RESTARTTEXT => ResourceManager.GetString("RESULT_RESTARTTEXT", resourceCulture);

        internal static string RESULT_STARTAPP_CHECKBOXTEXT => ResourceManager.GetString("RESULT_STARTAPP_CHECKBOXTEXT", resourceCulture);

        internal static string UNINSTALL_INFO_STEPTEXT => ResourceManager.GetString("UNINSTALL_INFO_STEPTEXT", resourceCulture);

        internal static string UNINSTALL_INFO_TEXT => ResourceManager.GetString("UNINSTALL_INFO_TEXT", resourceCulture);

        internal static string UNINSTALL_RESULT_UNINSTALLSUCCESSTEXT => ResourceManager.GetString("UNINSTALL_RESULT_UNINSTALLSUCCESSTEXT", resourceCulture);

        internal static string UNINSTALL_RESULT_UNINSTALLFAILEDTEXT => ResourceManager.GetString("UNINSTALL_RESULT_UNINSTALLFAILEDTEXT", resourceCulture);

        internal static string license_de_DE => ResourceManager.GetString("license_de_DE", resourceCulture);

        internal static string license_en_GB => ResourceManager.GetString("license_en_GB", resourceCulture);

        internal static string license_en_US => ResourceManager.GetString("license_en_US", resourceCulture);

        internal static string license_fr_FR => ResourceManager.GetString("license_fr_FR", resourceCulture);

        internal static string license_it_IT => ResourceManager.GetString("license_it_IT", resourceCulture);

        internal static string license_es_ES => ResourceManager.GetString("license_es_ES", resourceCulture);
    }
}
