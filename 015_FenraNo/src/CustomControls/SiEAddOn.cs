namespace FenraNo.CustomControls
{
    public enum SiEAddOn
    {
        None,
        Progress,
        ErrorProgress,
        Count,
        CountFlat
    }
}
