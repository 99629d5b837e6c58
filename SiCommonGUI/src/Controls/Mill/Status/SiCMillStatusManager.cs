namespace SiCommonGUI.Controls.Mill.Status
{
    /// <summary>
    /// Manager of the status of the mills; one instance for the GUI, created by InitInstance.
    /// </summary>
    public sealed class SiCMillStatusManager
    {
        public static SiCMillStatusManager Instance { get; private set; }

        public static void InitInstance()
        {
            if (Instance == null)
            {
                Instance = new SiCMillStatusManager();
            }
        }
    }
}
