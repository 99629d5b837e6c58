namespace FenraNo.CustomControls
{
    public enum SiEStylePatternModalWindow
    {
        Default
    }
}
