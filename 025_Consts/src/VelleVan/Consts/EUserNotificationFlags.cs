using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Options of a user notification.
    /// </summary>
    [Flags]
    public enum EUserNotificationFlags
    {
        NONE = 0,
        BLOCK_RELEASE = 1,
        SUPPRESS_TRACE = 2
    }
}
