namespace GALRALIX.CADCAM.Setup.Analytics.Data
{
    /// <summary>
    /// The bundle's action (Install, Modify, Repair, Uninstall), an optional tag that stands for it, and its display name.
    /// </summary>
    public class BundleInfoData
    {
        public string BundleAction { get; set; }
        public string BundleTag { get; set; }
        public string BundleDisplayName { get; set; }
    }
}
