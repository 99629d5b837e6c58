namespace GALRALIX.CADCAM.Setup.Analytics.Data
{
    public class ErrorCodeData
    {
        public int ErrorCode { get; set; }
    }
}
