namespace FenraNo.CustomControls
{
    public enum SiEMasterDetailControlItemNotification
    {
        NoNotification,
        Info,
        Warning,
        Error
    }
}
