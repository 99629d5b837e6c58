namespace VelleVan.Consts
{
    /// <summary>
    /// Where a user notification is shown.
    /// </summary>
    public enum EUserNotificationTargetArea
    {
        NONE,
        EVENT_LOG,
        INFO_FIELD
    }
}
