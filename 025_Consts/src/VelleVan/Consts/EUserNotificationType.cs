namespace VelleVan.Consts
{
    /// <summary>
    /// Kind of a user notification.
    /// </summary>
    public enum EUserNotificationType
    {
        NONE,
        SYSTEM,
        PARAMETER
    }
}
