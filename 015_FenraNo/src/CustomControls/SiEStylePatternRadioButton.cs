namespace FenraNo.CustomControls
{
    public enum SiEStylePatternRadioButton
    {
        Default
    }
}
