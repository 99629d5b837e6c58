namespace FenraNo.CustomControls
{
    public enum SiEStylePatternToggleButton
    {
        Default
    }
}
