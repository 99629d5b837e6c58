namespace FenraNo.CustomControls
{
    public enum SiEInfoType
    {
        Info,
        Warning,
        Error
    }
}
