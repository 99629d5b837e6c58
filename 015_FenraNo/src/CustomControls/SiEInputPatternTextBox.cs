namespace FenraNo.CustomControls
{
    public enum SiEInputPatternTextBox
    {
        Default,
        IntOnly,
        FloatOnly
    }
}
