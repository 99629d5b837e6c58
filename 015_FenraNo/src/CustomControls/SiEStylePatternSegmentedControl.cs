namespace FenraNo.CustomControls
{
    public enum SiEStylePatternSegmentedControl
    {
        Default
    }
}
