namespace FenraNo.CustomControls
{
    public enum SiEStylePatternProgressBar
    {
        Default
    }
}
