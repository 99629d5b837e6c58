namespace FenraNo.CustomControls
{
    public enum SiEStylePatternTextBox
    {
        Default,
        BevelSmall
    }
}
