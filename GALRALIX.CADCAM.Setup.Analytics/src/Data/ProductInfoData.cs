namespace GALRALIX.CADCAM.Setup.Analytics.Data
{
    /// <summary>
    /// What the setup launcher records at start: its version and place, the product and the command line.
    /// </summary>
    public class ProductInfoData
    {
        public ProductInfoData(string cmdLine, string launcherVersion, string productFullName, string productVersion, string launcherLocation)
        {
            CmdLine = cmdLine;
            LauncherVersion = launcherVersion;
            ProductFullName = productFullName;
            ProductVersion = productVersion;
            LauncherLocation = launcherLocation;
        }

        public string CmdLine { get; }
        public string LauncherVersion { get; }
        public string ProductFullName { get; }
        public string ProductVersion { get; }
        public string LauncherLocation { get; }
    }
}
