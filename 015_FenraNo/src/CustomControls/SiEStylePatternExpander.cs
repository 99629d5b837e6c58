namespace FenraNo.CustomControls
{
    public enum SiEStylePatternExpander
    {
        Default
    }
}
