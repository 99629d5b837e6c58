namespace VelleVan.Consts
{
    /// <summary>
    /// How a user notification ended.
    /// </summary>
    public enum EUserNotificationResult
    {
        NONE,
        TIMEOUT,
        OKAY
    }
}
