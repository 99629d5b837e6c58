namespace SiCommonGUI.Managers
{
    /// <summary>
    /// Manager of the handling of device changes; one instance for the GUI, created by InitInstance.
    /// </summary>
    public sealed class SiCDeviceChangeManager
    {
        public static SiCDeviceChangeManager Instance { get; private set; }

        public static void InitInstance()
        {
            if (Instance == null)
            {
                Instance = new SiCDeviceChangeManager();
            }
        }
    }
}
