namespace FenraNo.CustomControls
{
    public enum SiEStylePatternCheckBox
    {
        Default,
        BevelSmall
    }
}
