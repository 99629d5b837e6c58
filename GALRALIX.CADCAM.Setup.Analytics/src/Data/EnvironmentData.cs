namespace GALRALIX.CADCAM.Setup.Analytics.Data
{
    public class EnvironmentData
    {
        public string UserDomainName { get; set; }
        public string MachineName { get; set; }
        public bool UserInteractive { get; set; }
    }
}
