/*
 * Loads a WPF resource dictionary from its XAML markup and publishes a set of named uint constants
 * that other code can use as identifiers. By name, the constants fall into message title and text
 * pairs, file-type filters, work-indicator title and text pairs, element names, element help, and
 * tool help. Apart from the small title values near the middle, each group takes its own run of
 * numbers in the 9984xxx range. The class holds no state beyond what the markup adds to the
 * dictionary.
 */
using System.Windows;
using System.IO.Packaging;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Controls;

namespace CyPFResources 
{
    public partial class CyPFCoreResources : ResourceDictionary
    {
        /// <summary>
        /// Builds the dictionary and fills it with the entries declared in the matching XAML
        /// markup.
        /// </summary>
        public CyPFCoreResources()
            : base()
        {
            // InitializeComponent is the generated loader for the markup half of this partial
            // class; if it is skipped, the dictionary stays empty of those entries.
            this.InitializeComponent();
        }

        /// <summary>
        /// These are compile-time constants, so C# copies their values into every assembly that
        /// references them; after changing a value, recompile those callers too, or they keep the
        /// old number.
        /// </summary>
        public const uint IDS_PF_STR_HOMEPAGE = 9984000u;
        /// <summary>
        /// Most messages come as a title followed by its text one number higher, for example
        /// 9984001 for this title and 9984002 for its text.
        /// </summary>
        public const uint IDS_PF_IMPORT_JAW_ERROR_TITLE = 9984001u;
        public const uint IDS_PF_IMPORT_JAW_ERROR_TEXT = 9984002u;

        public const uint IDS_PF_PARTIAL_DETACHEMENTS_WARNING_TITLE = 9984006u;
        public const uint IDS_PF_PARTIAL_DETACHEMENTS_WARNING_TEXT = 9984007u;

        public const uint IDS_PF_MODEL_WARNING_MESSAGE_TITLE = 9984008u;
        public const uint IDS_PF_MODEL_WARNING_MESSAGE_TEXT = 9984009u;
        public const uint IDS_PF_BLOCKOUT_MESSAGE_TITLE = 9984010u;
        public const uint IDS_PF_BLOCKOUT_MESSAGE_TEXT = 9984011u;
        public const uint IDS_PF_QUIT_MESSAGE_TITLE = 9984012u;
        /// <summary>
        /// This quit title at 9984012 pairs by number with the unsaved-changes text at 9984013,
        /// even though the names differ.
        /// </summary>
        public const uint IDS_PF_UNSAVED_CHANGES_MESSAGE_TEXT = 9984013u;

        public const uint IDS_PF_LOAD_CASE_MESSAGE_TITLE = 9984016u;
        public const uint IDS_PF_GATEA_MESSAGE_TEXT = 9984017u;

        public const uint IDS_PF_GATEWAY_IMPORT_FAIL_MESSAGE_TITLE = 9984018u;
        public const uint IDS_PF_GATEWAY_IMPORT_FAIL_MESSAGE_TEXT = 9984019u;

        public const uint IDS_PF_FILE_LOAD_ERROR_MESSAGE_TITLE = 9984020u;
        public const uint IDS_PF_FILE_LOAD_ERROR_MESSAGE_TEXT = 9984021u;

        public const uint IDS_PF_FILE_READ_ERROR_TITLE_TITLE = 9984022u;
        public const uint IDS_PF_FILE_READ_ERROR_TITLE_TEXT = 9984023u;

        /// <summary>
        /// This export title has no text constant beside it in this class; the next value, 9984025,
        /// starts a separate title and text pair.
        /// </summary>
        public const uint IDS_PF_EXPORT_FRAMEWORK_TITLE = 9984024u;

        public const uint IDS_PF_FILE_READ_TOO_OLD_TITLE = 9984025u;
        public const uint IDS_PF_FILE_READ_TOO_OLD_TEXT = 9984026u;

        public const uint IDS_PF_JAW_EXPORT_ERROR_TITLE = 9984027u;
        public const uint IDS_PF_JAW_EXPORT_ERROR_TEXT = 9984028u;

        public const uint IDS_PF_FILE_READ_TOO_NEW_TITLE = 9984029u;
        public const uint IDS_PF_FILE_READ_TOO_NEW_TEXT = 9984030u;

        public const uint IDS_PF_ELEMENT_UPDATE_FAILED_TITLE = 9984031u;
        public const uint IDS_PF_ELEMENT_UPDATE_FAILED_TEXT = 9984032u;

        public const uint IDS_PF_ELEMENTS_MESSAGE_TEXT = 9984037u;
        public const uint IDS_PF_EXPIRED = 9984039u;
        public const uint IDS_PF_NO_LICENSE = 9984040u;

        /// <summary>
        /// The five file-type filter identifiers are consecutive, from 9984042 to 9984046, one per
        /// named file type.
        /// </summary>
        public const uint IDS_PF_FILETYPE_FILTER_PF = 9984042u;

        public const uint IDS_PF_FILETYPE_FILTER_STL = 9984043u;

        public const uint IDS_PF_FILETYPE_FILTER_TRI = 9984044u;

        public const uint IDS_PF_FILETYPE_FILTER_SCI = 9984045u;

        public const uint IDS_PF_FILETYPE_FILTER_APPCAM = 9984046u;

        /// <summary>
        /// Work-indicator pairs run from 9984050 to 9984065, with even values for titles and odd
        /// values for their texts, for example 9984050 for the load title and 9984051 for the load
        /// text.
        /// </summary>
        public const uint IDS_PF_WORK_INDICATOR_LOAD_TITLE = 9984050u;
        public const uint IDS_PF_WORK_INDICATOR_LOAD_TEXT = 9984051u;
        public const uint IDS_PF_WORK_INDICATOR_BLOCKOUT_TITLE = 9984052u;
        public const uint IDS_PF_WORK_INDICATOR_BLOCKOUT_TEXT = 9984053u;
        public const uint IDS_PF_WORK_INDICATOR_EXPORT_FRAMEWORK_TITLE = 9984054u;
        public const uint IDS_PF_WORK_INDICATOR_EXPORT_FRAMEWORK_TEXT = 9984055u;
        public const uint IDS_PF_WORK_INDICATOR_COMPUTE_FRAMEWORK_TITLE = 9984056u;
        public const uint IDS_PF_WORK_INDICATOR_COMPUTE_FRAMEWORK_TEXT = 9984057u;
        public const uint IDS_PF_WORK_INDICATOR_UPDATE_ELEMENT_TITLE = 9984058u;
        public const uint IDS_PF_WORK_INDICATOR_UPDATE_ELEMENT_TEXT = 9984059u;
        public const uint IDS_PF_WORK_INDICATOR_SAVE_CASE_TITLE = 9984060u;
        public const uint IDS_PF_WORK_INDICATOR_SAVE_CASE_TEXT = 9984061u;
        public const uint IDS_PF_WORK_INDICATOR_REGISTER_TITLE = 9984062u;
        public const uint IDS_PF_WORK_INDICATOR_REGISTER_TEXT = 9984063u;
        public const uint IDS_PF_WORK_INDICATOR_PREPARING_TOOL_TITLE = 9984064u;
        public const uint IDS_PF_WORK_INDICATOR_PREPARING_TOOL_TEXT = 9984065u;

        /// <summary>
        /// Unlike most pairs here, these three titles are small values, while their texts stay in
        /// the 9984xxx range, so a text id cannot be derived by adding one to its title. Callers
        /// have to name both constants, for example 4070 with 9984071.
        /// </summary>
        public const uint IDS_PF_INVALID_ELEMENT_INPUT_TITLE = 4070u;    // 0xFE6
        public const uint IDS_PF_INVALID_ELEMENT_INPUT_TEXT = 9984071u;

        public const uint IDS_PF_ELEMENT_UPDATE_REQUIRED_TITLE = 4072u;  // 0xFE8
        public const uint IDS_PF_ELEMENT_UPDATE_REQUIRED_TEXT = 9984073u;

        public const uint IDS_PF_SUPPORT_BAD_TITLE = 4074u;               // 0xFEA
        public const uint IDS_PF_SUPPORT_BAD_TEXT = 9984075u;

        /// <summary>
        /// The sixteen element-name identifiers are consecutive, from 9984080 to 9984095.
        /// </summary>
        public const uint IDS_PF_ELEMENT_NAME_CLASP = 9984080u;
        public const uint IDS_PF_ELEMENT_NAME_RESTSEAT = 9984081u;
        public const uint IDS_PF_ELEMENT_NAME_RETENTIONPLATE = 9984082u;
        public const uint IDS_PF_ELEMENT_NAME_LINGUALPLATE = 9984083u;
        public const uint IDS_PF_ELEMENT_NAME_BASEPLATE = 9984084u;
        public const uint IDS_PF_ELEMENT_NAME_CONNECTORPLATE = 9984085u;
        public const uint IDS_PF_ELEMENT_NAME_PIN = 9984086u;
        public const uint IDS_PF_ELEMENT_NAME_STOPPERPLATE = 9984087u;
        public const uint IDS_PF_ELEMENT_NAME_CLASPASCENT = 9984088u;
        public const uint IDS_PF_ELEMENT_NAME_BACKING = 9984089u;
        public const uint IDS_PF_ELEMENT_NAME_EDITLINES = 9984090u;
        public const uint IDS_PF_ELEMENT_NAME_DELETEELEMENT = 9984091u;
        public const uint IDS_PF_ELEMENT_NAME_SUPPORTTUBE = 9984092u;
        public const uint IDS_PF_ELEMENT_NAME_JAW = 9984093u;
        public const uint IDS_PF_ELEMENT_NAME_PARTIAL = 9984094u;
        public const uint IDS_PF_ELEMENT_NAME_BORDEREDGE = 9984095u;

        /// <summary>
        /// Element help identifiers run from 9984120 to 9984134; some elements have separate
        /// entries for editing lines and editing the profile.
        /// </summary>
        public const uint IDS_PF_ELEMENT_HELP_CLASP_EDIT_LINES = 9984120u;
        public const uint IDS_PF_ELEMENT_HELP_CLASP_EDIT_PROFILE = 9984121u;
        public const uint IDS_PF_ELEMENT_HELP_RESTSEAT_EDIT_LINES = 9984122u;
        public const uint IDS_PF_ELEMENT_HELP_RETENTION_EDIT_LINES = 9984123u;
        public const uint IDS_PF_ELEMENT_HELP_BASEPLATE_EDIT_LINES = 9984124u;
        public const uint IDS_PF_ELEMENT_HELP_LINGUALBAR_EDIT_LINES = 9984125u;
        public const uint IDS_PF_ELEMENT_HELP_CONNECTOR_EDIT_LINES = 9984126u;
        public const uint IDS_PF_ELEMENT_HELP_STOPPER_EDIT_LINES = 9984127u;
        public const uint IDS_PF_ELEMENT_HELP_CLASPASCENT_EDIT_LINES = 9984128u;
        public const uint IDS_PF_ELEMENT_HELP_CLASPASCENT_EDIT_PROFILE = 9984129u;
        public const uint IDS_PF_ELEMENT_HELP_PIN_EDIT = 9984130u;
        public const uint IDS_PF_TOOL_HELP_BACKING_EDIT_LINES = 9984131u;
        public const uint IDS_PF_ELEMENT_HELP_BORDEREDGE_EDIT_LINES = 9984132u;
        public const uint IDS_PF_ELEMENT_HELP_BORDEREDGE_EDIT_PROFILE = 9984133u;
        public const uint IDS_PF_ELEMENT_HELP_CLASP_REPLACE_SEGMENT = 9984134u;

        /// <summary>
        /// Tool help identifiers run from 9984150 to 9984164. The two APPS-prefixed constants that
        /// follow continue the same run, at 9984165 and 9984166.
        /// </summary>
        public const uint IDS_PF_TOOL_HELP_CLASP = 9984150u;
        public const uint IDS_PF_TOOL_HELP_RESTSEAT = 9984151u;
        public const uint IDS_PF_TOOL_HELP_RETENTION = 9984152u;
        public const uint IDS_PF_TOOL_HELP_BASEPLATE = 9984153u;
        public const uint IDS_PF_TOOL_HELP_LINGUALBAR = 9984154u;
        public const uint IDS_PF_TOOL_HELP_CONNECTOR = 9984155u;
        public const uint IDS_PF_TOOL_HELP_STOPPER = 9984156u;
        public const uint IDS_PF_TOOL_HELP_CLASPASCENT = 9984157u;
        public const uint IDS_PF_TOOL_HELP_PIN = 9984158u;
        public const uint IDS_PF_TOOL_HELP_BACKING = 9984159u;
        public const uint IDS_PF_TOOL_HELP_SUPPORTTUBE = 9984160u;
        public const uint IDS_PF_TOOL_HELP_MATERIALTHICKNESS = 9984161u;
        public const uint IDS_PF_TOOL_HELP_BORDEREDGE = 9984162u;
        public const uint IDS_PF_TOOL_HELP_ADD_MATERIAL = 9984163u;
        public const uint IDS_PF_TOOL_HELP_ADD_SURFACE_STRUCTURE = 9984164u;
        /// <summary>
        /// This pair uses a MESSAGE suffix rather than TEXT, but it keeps the usual title-then-text
        /// step of one.
        /// </summary>
        public const uint IDS_APPS_TOOL_FAIL_RELINE_TITLE = 9984165u;
        public const uint IDS_APPS_TOOL_FAIL_RELINE_MESSAGE = 9984166u;

        /// <summary>
        /// This tool help entry sits apart from the main tool help run, after the two APPS
        /// constants.
        /// </summary>
        public const uint IDS_PF_TOOL_HELP_RETENTION_BAND = 9984167u;

        /// <summary>
        /// The save error pair follows the same title-then-text rule, with 9984170 for the title
        /// and 9984171 for the text.
        /// </summary>
        public const uint IDS_PF_SAVE_ERROR_MESSAGE_TITLE = 9984170u;
        public const uint IDS_PF_SAVE_ERROR_MESSAGE_TEXT = 9984171u;
    }
}
