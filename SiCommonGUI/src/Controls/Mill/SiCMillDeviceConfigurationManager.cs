namespace SiCommonGUI.Controls.Mill
{
    /// <summary>
    /// Manager of the configuration of the mill devices; one instance for the GUI, created by InitInstance.
    /// </summary>
    public sealed class SiCMillDeviceConfigurationManager
    {
        public static SiCMillDeviceConfigurationManager Instance { get; private set; }

        public static void InitInstance()
        {
            if (Instance == null)
            {
                Instance = new SiCMillDeviceConfigurationManager();
            }
        }
    }
}
