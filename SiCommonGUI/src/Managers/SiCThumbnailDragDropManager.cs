namespace SiCommonGUI.Managers
{
    /// <summary>
    /// Manager of the thumbnail drag and drop of the GUI; one instance for the GUI, created by InitInstance.
    /// </summary>
    public sealed class SiCThumbnailDragDropManager
    {
        public static SiCThumbnailDragDropManager Instance { get; private set; }

        public static void InitInstance()
        {
            if (Instance == null)
            {
                Instance = new SiCThumbnailDragDropManager();
            }
        }
    }
}
