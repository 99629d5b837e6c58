using System;

namespace VelleVan.Consts
{
    /// <summary>
    /// Benachrichtigung an den Benutzer. Strings left null or SiSStringTemplates.GetIgnore() keep
    /// the view model's value.
    /// </summary>
    [Serializable]
    public class SiSUserNotificationData
    {
        public EUserNotificationAction eAction;

        public EUserNotificationFlags eFlags;

        public EUserNotificationResult eResult;

        public EUserNotificationSubsystem eSubsystem;

        public EUserNotificationTargetArea eTargetArea;

        public EUserNotificationType eType;

        public string sCallGUID;

        public string sConfirmTooltip;

        public string sNotificationID;

        public string sTargetID;

        public uint uiAutoConfirmTimeout;

        public uint uiThreadID;
    }
}
