namespace SiCommonGUI.Managers
{
    /// <summary>
    /// Manager of the media player of the GUI; one instance for the GUI, created by InitInstance.
    /// </summary>
    public sealed class SiCMediaPlayerManager
    {
        public static SiCMediaPlayerManager Instance { get; private set; }

        public static void InitInstance()
        {
            if (Instance == null)
            {
                Instance = new SiCMediaPlayerManager();
            }
        }
    }
}
