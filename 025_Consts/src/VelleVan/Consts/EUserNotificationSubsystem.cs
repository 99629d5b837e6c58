namespace VelleVan.Consts
{
    /// <summary>
    /// The subsystem a user notification comes from.
    /// </summary>
    public enum EUserNotificationSubsystem
    {
        NONE,
        GUI_TECHNICAL,
        BILL_MODE
    }
}
