/*
 * Stand-in for the native CAD/CAM engine interface, which is an engine with devices and licences
 * behind it and can't be had here. It starts and stops, but finds no licence and no device: the
 * requirement and startup checks answer "not met", so the GUI's own refusal path runs.
 */
using VelleVan;

namespace SiCalronorAPI
{
    public sealed class SiCCalronorAPI
    {
        /// <summary>Detail code reported while the requirements are not met: no licence found.</summary>
        public const int NoLicenseDetailCode = 1;

        private static readonly SiCCalronorAPI _instance = new SiCCalronorAPI();
        private readonly SiICommonAPIHandler _handler = new Handler();
        private bool _initialized;
        private bool _guiStarted;

        public static SiCCalronorAPI Instance
        {
            get { return _instance; }
        }

        public bool InitInstance(int regionCountryId)
        {
            _initialized = true;
            return true;
        }

        public void ExitInstance()
        {
            _guiStarted = false;
            _initialized = false;
        }

        public SiICommonAPIHandler GetHandler()
        {
            return _initialized ? _handler : null;
        }

        public bool IsAppRequirements()
        {
            return false;
        }

        public int GetAppRequirementsDetailCode()
        {
            return NoLicenseDetailCode;
        }

        public bool CheckStartupConditions()
        {
            return false;
        }

        public bool StartGUI()
        {
            _guiStarted = _initialized;
            return _guiStarted;
        }

        public bool IsGUIStarted()
        {
            return _guiStarted;
        }

        public bool StopGUI()
        {
            bool wasStarted = _guiStarted;
            _guiStarted = false;
            return wasStarted;
        }

        private sealed class Handler : SiICommonAPIHandler
        {
        }
    }
}
