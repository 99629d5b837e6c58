namespace TalnoRel {
    using System;
    
    
    /// <summary>
    /// DormeMexCoreResources
    /// </summary>
    public class DormeMexCoreResources : System.Windows.ResourceDictionary, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// IDS_SP_STR_HOMEPAGE (9994000)
        /// </summary>
        public const uint IDS_SP_STR_HOMEPAGE = 9994000;
        
        /// <summary>
        /// IDS_SP_IMPORT_JAW_ERROR_TITLE (9994001)
        /// </summary>
        public const uint IDS_SP_IMPORT_JAW_ERROR_TITLE = 9994001;
        
        /// <summary>
        /// IDS_SP_IMPORT_JAW_ERROR_TEXT (9994002)
        /// </summary>
        public const uint IDS_SP_IMPORT_JAW_ERROR_TEXT = 9994002;

        /// <summary>
        /// IDS_SP_PARTIAL_DETACHEMENTS_WARNING_TITLE (9994006)
        /// </summary>
        public const uint IDS_SP_PARTIAL_DETACHEMENTS_WARNING_TITLE = 9994006;

        /// <summary>
        /// IDS_SP_PARTIAL_DETACHEMENTS_WARNING_TEXT (9994007)
        /// </summary>
        public const uint IDS_SP_PARTIAL_DETACHEMENTS_WARNING_TEXT = 9994007;

        /// <summary>
        /// IDS_SP_MODEL_WARNING_MESSAGE_TITLE (9994008)
        /// </summary>
        public const uint IDS_SP_MODEL_WARNING_MESSAGE_TITLE = 9994008;

        /// <summary>
        /// IDS_SP_MODEL_WARNING_MESSAGE_TEXT (9994009)
        /// </summary>
        public const uint IDS_SP_MODEL_WARNING_MESSAGE_TEXT = 9994009;

        /// <summary>
        /// IDS_SP_BLOCKOUT_MESSAGE_TITLE (9994010)
        /// </summary>
        public const uint IDS_SP_BLOCKOUT_MESSAGE_TITLE = 9994010;

        /// <summary>
        /// IDS_SP_BLOCKOUT_MESSAGE_TEXT (9994011)
        /// </summary>
        public const uint IDS_SP_BLOCKOUT_MESSAGE_TEXT = 9994011;

        /// <summary>
        /// IDS_SP_QUIT_MESSAGE_TITLE (9994012)
        /// </summary>
        public const uint IDS_SP_QUIT_MESSAGE_TITLE = 9994012;

        /// <summary>
        /// IDS_SP_UNSAVED_CHANGES_MESSAGE_TEXT (9994013)
        /// </summary>
        public const uint IDS_SP_UNSAVED_CHANGES_MESSAGE_TEXT = 9994013;

        /// <summary>
        /// IDS_SP_IMPORT_JAW_MESSAGE_TITLE (9994014)
        /// </summary>
        public const uint IDS_SP_IMPORT_JAW_MESSAGE_TITLE = 9994014;

        /// <summary>
        /// IDS_SP_LOAD_CASE_MESSAGE_TITLE (9994016)
        /// </summary>
        public const uint IDS_SP_LOAD_CASE_MESSAGE_TITLE = 9994016;

        /// <summary>
        /// IDS_SP_GATEA_MESSAGE_TEXT (9994017)
        /// </summary>
        public const uint IDS_SP_GATEA_MESSAGE_TEXT = 9994017;

        /// <summary>
        /// IDS_SP_GATEWAY_IMPORT_FAIL_MESSAGE_TITLE (9994018)
        /// </summary>
        public const uint IDS_SP_GATEWAY_IMPORT_FAIL_MESSAGE_TITLE = 9994018;

        /// <summary>
        /// IDS_SP_GATEWAY_IMPORT_FAIL_MESSAGE_TEXT (9994019)
        /// </summary>
        public const uint IDS_SP_GATEWAY_IMPORT_FAIL_MESSAGE_TEXT = 9994019;

        /// <summary>
        /// IDS_SP_FILE_LOAD_ERROR_MESSAGE_TITLE (9994020)
        /// </summary>
        public const uint IDS_SP_FILE_LOAD_ERROR_MESSAGE_TITLE = 9994020;

        /// <summary>
        /// IDS_SP_FILE_LOAD_ERROR_MESSAGE_TEXT (9994021)
        /// </summary>
        public const uint IDS_SP_FILE_LOAD_ERROR_MESSAGE_TEXT = 9994021;

        /// <summary>
        /// IDS_SP_FILE_READ_ERROR_TITLE_TITLE (9994022)
        /// </summary>
        public const uint IDS_SP_FILE_READ_ERROR_TITLE_TITLE = 9994022;

        /// <summary>
        /// IDS_SP_FILE_READ_ERROR_TITLE_TEXT (9994023)
        /// </summary>
        public const uint IDS_SP_FILE_READ_ERROR_TITLE_TEXT = 9994023;

        /// <summary>
        /// IDS_SP_EXPORT_FRAMEWORK_TITLE (9994024)
        /// </summary>
        public const uint IDS_SP_EXPORT_FRAMEWORK_TITLE = 9994024;

        /// <summary>
        /// IDS_SP_FILE_READ_TOO_OLD_TITLE (9994025)
        /// </summary>
        public const uint IDS_SP_FILE_READ_TOO_OLD_TITLE = 9994025;

        /// <summary>
        /// IDS_SP_FILE_READ_TOO_OLD_TEXT (9994026)
        /// </summary>
        public const uint IDS_SP_FILE_READ_TOO_OLD_TEXT = 9994026;

        /// <summary>
        /// IDS_SP_JAW_EXPORT_ERROR_TITLE (9994027)
        /// </summary>
        public const uint IDS_SP_JAW_EXPORT_ERROR_TITLE = 9994027;

        /// <summary>
        /// IDS_SP_JAW_EXPORT_ERROR_TEXT (9994028)
        /// </summary>
        public const uint IDS_SP_JAW_EXPORT_ERROR_TEXT = 9994028;

        /// <summary>
        /// IDS_SP_FILE_READ_TOO_NEW_TITLE (9994029)
        /// </summary>
        public const uint IDS_SP_FILE_READ_TOO_NEW_TITLE = 9994029;

        /// <summary>
        /// IDS_SP_FILE_READ_TOO_NEW_TEXT (9994030)
        /// </summary>
        public const uint IDS_SP_FILE_READ_TOO_NEW_TEXT = 9994030;

        /// <summary>
        /// IDS_SP_ELEMENT_UPDATE_FAILED_TITLE (9994031)
        /// </summary>
        public const uint IDS_SP_ELEMENT_UPDATE_FAILED_TITLE = 9994031;

        /// <summary>
        /// IDS_SP_ELEMENT_UPDATE_FAILED_TEXT (9994032)
        /// </summary>
        public const uint IDS_SP_ELEMENT_UPDATE_FAILED_TEXT = 9994032;

        /// <summary>
        /// IDS_PF_ELEMENTS_MESSAGE_TEXT (9994037)
        /// </summary>
        public const uint IDS_PF_ELEMENTS_MESSAGE_TEXT = 9994037;

        /// <summary>
        /// IDS_SP_EXPIRED (9994039)
        /// </summary>
        public const uint IDS_SP_EXPIRED = 9994039;

        /// <summary>
        /// IDS_SP_NO_LICENSE (9994040)
        /// </summary>
        public const uint IDS_SP_NO_LICENSE = 9994040;

        /// <summary>
        /// IDS_SP_FILETYPE_FILTER_PF (9994042)
        /// </summary>
        public const uint IDS_SP_FILETYPE_FILTER_PF = 9994042;

        /// <summary>
        /// IDS_SP_FILETYPE_FILTER_STL (9994043)
        /// </summary>
        public const uint IDS_SP_FILETYPE_FILTER_STL = 9994043;

        /// <summary>
        /// IDS_SP_FILETYPE_FILTER_TRI (9994044)
        /// </summary>
        public const uint IDS_SP_FILETYPE_FILTER_TRI = 9994044;

        /// <summary>
        /// IDS_SP_FILETYPE_FILTER_SCI (9994045)
        /// </summary>
        public const uint IDS_SP_FILETYPE_FILTER_SCI = 9994045;

        /// <summary>
        /// IDS_SP_INVALID_ELEMENT_INPUT_TITLE (9994070)
        /// </summary>
        public const uint IDS_SP_INVALID_ELEMENT_INPUT_TITLE = 9994070;

        /// <summary>
        /// IDS_SP_INVALID_ELEMENT_INPUT_TEXT (9994071)
        /// </summary>
        public const uint IDS_SP_INVALID_ELEMENT_INPUT_TEXT = 9994071;

        /// <summary>
        /// IDS_SP_ELEMENT_UPDATE_REQUIRED_TITLE (9994072)
        /// </summary>
        public const uint IDS_SP_ELEMENT_UPDATE_REQUIRED_TITLE = 9994072;

        /// <summary>
        /// IDS_SP_ELEMENT_UPDATE_REQUIRED_TEXT (9994073)
        /// </summary>
        public const uint IDS_SP_ELEMENT_UPDATE_REQUIRED_TEXT = 9994073;

        /// <summary>
        /// IDS_SP_SUPPORT_BAD_TITLE (9994074)
        /// </summary>
        public const uint IDS_SP_SUPPORT_BAD_TITLE = 9994074;

        /// <summary>
        /// IDS_SP_SUPPORT_BAD_TEXT (9994075)
        /// </summary>
        public const uint IDS_SP_SUPPORT_BAD_TEXT = 9994075;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_CLASP (9994080)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_CLASP = 9994080;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_RESTSEAT (9994081)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_RESTSEAT = 9994081;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_RETENTIONPLATE (9994082)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_RETENTIONPLATE = 9994082;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_LINGUALPLATE (9994083)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_LINGUALPLATE = 9994083;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_BASEPLATE (9994084)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_BASEPLATE = 9994084;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_CONNECTORPLATE (9994085)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_CONNECTORPLATE = 9994085;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_PIN (9994086)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_PIN = 9994086;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_STOPPERPLATE (9994087)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_STOPPERPLATE = 9994087;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_CLASPASCENT (9994088)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_CLASPASCENT = 9994088;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_BACKING (9994089)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_BACKING = 9994089;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_EDITLINES (9994090)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_EDITLINES = 9994090;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_DELETEELEMENT (9994091)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_DELETEELEMENT = 9994091;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_SUPPORTTUBE (9994092)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_SUPPORTTUBE = 9994092;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_JAW (9994093)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_JAW = 9994093;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_PARTIAL (9994094)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_PARTIAL = 9994094;

        /// <summary>
        /// IDS_SP_ELEMENT_NAME_BORDEREDGE (9994095)
        /// </summary>
        public const uint IDS_SP_ELEMENT_NAME_BORDEREDGE = 9994095;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_CLASP_EDIT_LINES (9994120)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_CLASP_EDIT_LINES = 9994120;
        
        /// <summary>
        /// IDS_SP_ELEMENT_HELP_CLASP_EDIT_PROFILE (9994121)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_CLASP_EDIT_PROFILE = 9994121;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_RESTSEAT_EDIT_LINES (9994122)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_RESTSEAT_EDIT_LINES = 9994122;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_RETENTION_EDIT_LINES (9994123)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_RETENTION_EDIT_LINES = 9994123;
        
        /// <summary>
        /// IDS_SP_ELEMENT_HELP_BASEPLATE_EDIT_LINES (9994124)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_BASEPLATE_EDIT_LINES = 9994124;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_LINGUALBAR_EDIT_LINES (9994125)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_LINGUALBAR_EDIT_LINES = 9994125;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_CONNECTOR_EDIT_LINES (9994126)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_CONNECTOR_EDIT_LINES = 9994126;


        /// <summary>
        /// IDS_SP_ELEMENT_HELP_STOPPER_EDIT_LINES (9994127)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_STOPPER_EDIT_LINES = 9994127;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_CLASPASCENT_EDIT_LINES (9994128)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_CLASPASCENT_EDIT_LINES = 9994128;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_CLASPASCENT_EDIT_PROFILE (9994129)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_CLASPASCENT_EDIT_PROFILE = 9994129;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_PIN_EDIT (9994130)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_PIN_EDIT = 9994130;

        /// <summary>
        /// IDS_SP_TOOL_HELP_BACKING_EDIT_LINES (9994131)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_BACKING_EDIT_LINES = 9994131;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_BORDEREDGE_EDIT_LINES (9994132)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_BORDEREDGE_EDIT_LINES = 9994132;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_BORDEREDGE_EDIT_PROFILE (9994133)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_BORDEREDGE_EDIT_PROFILE = 9994133;

        /// <summary>
        /// IDS_SP_ELEMENT_HELP_CLASP_REPLACE_SEGMENT (9994134)
        /// </summary>
        public const uint IDS_SP_ELEMENT_HELP_CLASP_REPLACE_SEGMENT = 9994134;

        /// <summary>
        /// IDS_SP_TOOL_HELP_CLASP (9994150)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_CLASP = 9994150;

        /// <summary>
        /// IDS_SP_TOOL_HELP_RESTSEAT (9994151)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_RESTSEAT = 9994151;

        /// <summary>
        /// IDS_SP_TOOL_HELP_RETENTION (9994152)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_RETENTION = 9994152;

        /// <summary>
        /// IDS_SP_TOOL_HELP_BASEPLATE (9994153)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_BASEPLATE = 9994153;

        /// <summary>
        /// IDS_SP_TOOL_HELP_LINGUALBAR (9994154)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_LINGUALBAR = 9994154;

        /// <summary>
        /// IDS_SP_TOOL_HELP_CONNECTOR (9994155)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_CONNECTOR = 9994155;

        /// <summary>
        /// IDS_SP_TOOL_HELP_STOPPER (9994156)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_STOPPER = 9994156;

        /// <summary>
        /// IDS_SP_TOOL_HELP_CLASPASCENT (9994157)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_CLASPASCENT = 9994157;

        /// <summary>
        /// IDS_SP_TOOL_HELP_PIN (9994158)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_PIN = 9994158;

        /// <summary>
        /// IDS_SP_TOOL_HELP_BACKING (9994159)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_BACKING = 9994159;

        /// <summary>
        /// IDS_SP_TOOL_HELP_SUPPORTTUBE (9994160)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_SUPPORTTUBE = 9994160;

        /// <summary>
        /// IDS_SP_TOOL_HELP_MATERIALTHICKNESS (9994161)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_MATERIALTHICKNESS = 9994161;

        /// <summary>
        /// IDS_SP_TOOL_HELP_BORDEREDGE (9994162)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_BORDEREDGE = 9994162;
        
        /// <summary>
        /// IDS_SP_TOOL_HELP_ADD_MATERIAL (9994163)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_ADD_MATERIAL = 9994163;

        /// <summary>
        /// IDS_SP_TOOL_HELP_ADD_SURFACE_STRUCTURE (9994164)
        /// </summary>
        public const uint IDS_SP_TOOL_HELP_ADD_SURFACE_STRUCTURE = 9994164;

        /// <summary>
        /// IDS_SP_DEFAULT_TEXT_LABEL (9994165)
        /// </summary>
        public const uint IDS_SP_DEFAULT_TEXT_LABEL = 9994165;

        /// <summary>
        /// IDS_APPS_TOOL_FAIL_RELINE_TITLE (9995165)
        /// </summary>
        public const uint IDS_APPS_TOOL_FAIL_RELINE_TITLE = 9995165;

        /// <summary>
        /// IDS_APPS_TOOL_FAIL_RELINE_MESSAGE (9995166)
        /// </summary>
        public const uint IDS_APPS_TOOL_FAIL_RELINE_MESSAGE = 9995166;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// DormeMexCoreResources
        /// </summary>
        public DormeMexCoreResources() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/TalnoRel;component/cyspcoreresources.xaml", System.UriKind.Relative);

#line 1 "..\..\DormeMexCoreResources.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
