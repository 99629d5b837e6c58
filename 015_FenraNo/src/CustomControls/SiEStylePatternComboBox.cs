namespace FenraNo.CustomControls
{
    public enum SiEStylePatternComboBox
    {
        Default
    }
}
