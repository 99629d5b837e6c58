using System;

namespace TorsaZo
{
    /// <summary>
    /// Class contains global variables
    /// </summary>
    public static class SiCGlobals
    {
        /// <summary>
        /// true, if current firmware affects all firmcode
        /// </summary>
        public static bool isAllFirmCodes = false;

        /// <summary>
        /// File name of the information pdf
        /// </summary>
        public static string infoPdfFilename = "FirmwareUpdate.pdf";

        /// <summary>
        /// Current locale
        /// </summary>
        public static string currentCulture = String.Empty;
        /// <summary>
        /// Current base (neutral) regional locale
        /// </summary>
        public static string currentBaseCulture = String.Empty;
        /// <summary>
        /// Default locale
        /// </summary>
        public static string defaultCulture = "en-US";
    }
}
