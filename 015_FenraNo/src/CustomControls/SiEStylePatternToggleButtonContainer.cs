namespace FenraNo.CustomControls
{
    public enum SiEStylePatternToggleButtonContainer
    {
        Default
    }
}
