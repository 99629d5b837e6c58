namespace VelleVan.Consts
{
    /// <summary>
    /// What the user did with a notification.
    /// </summary>
    public enum EUserNotificationAction
    {
        NONE,
        CONFIRM,
        CLOSE
    }
}
