namespace FenraNo.CustomControls
{
    public enum SiEStylePatternButton
    {
        Default,
        OnlyContent
    }
}
