using VelleVan.Consts;

namespace SiCommonGUI.ViewModel.Data
{
    /// <summary>
    /// View model of a SiSUserNotificationData.
    /// </summary>
    public class SiCUserNotificationDataViewModel : SiCViewModelBase
    {
        private EUserNotificationAction _action;
        private EUserNotificationFlags _flags;
        private EUserNotificationResult _result;
        private EUserNotificationSubsystem _subsystem;
        private EUserNotificationTargetArea _targetArea;
        private EUserNotificationType _type;
        private string _callGUID;
        private string _confirmTooltip;
        private string _notificationID;
        private string _targetID;
        private uint _autoConfirmTimeout;
        private uint _threadID;

        public EUserNotificationAction Action
        {
            get { return _action; }
            set { SetProperty(ref _action, value); }
        }

        public EUserNotificationFlags Flags
        {
            get { return _flags; }
            set { SetProperty(ref _flags, value); }
        }

        public EUserNotificationResult Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value); }
        }

        public EUserNotificationSubsystem Subsystem
        {
            get { return _subsystem; }
            set { SetProperty(ref _subsystem, value); }
        }

        public EUserNotificationTargetArea TargetArea
        {
            get { return _targetArea; }
            set { SetProperty(ref _targetArea, value); }
        }

        public EUserNotificationType Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        public string CallGUID
        {
            get { return _callGUID; }
            set { SetProperty(ref _callGUID, value); }
        }

        public string ConfirmTooltip
        {
            get { return _confirmTooltip; }
            set { SetProperty(ref _confirmTooltip, value); }
        }

        public string NotificationID
        {
            get { return _notificationID; }
            set { SetProperty(ref _notificationID, value); }
        }

        public string TargetID
        {
            get { return _targetID; }
            set { SetProperty(ref _targetID, value); }
        }

        public uint AutoConfirmTimeout
        {
            get { return _autoConfirmTimeout; }
            set { SetProperty(ref _autoConfirmTimeout, value); }
        }

        public uint ThreadID
        {
            get { return _threadID; }
            set { SetProperty(ref _threadID, value); }
        }

        public void Update(SiSUserNotificationData data)
        {
            Action = data.eAction;
            Flags = data.eFlags;
            Result = data.eResult;
            Subsystem = data.eSubsystem;
            TargetArea = data.eTargetArea;
            Type = data.eType;
            TakeString(ref _callGUID, data.sCallGUID, true, nameof(CallGUID));
            TakeString(ref _confirmTooltip, data.sConfirmTooltip, true, nameof(ConfirmTooltip));
            TakeString(ref _notificationID, data.sNotificationID, true, nameof(NotificationID));
            TakeString(ref _targetID, data.sTargetID, true, nameof(TargetID));
            AutoConfirmTimeout = data.uiAutoConfirmTimeout;
            ThreadID = data.uiThreadID;
        }
    }
}
