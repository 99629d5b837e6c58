namespace FenraNo.CustomControls
{
    public enum SiEMasterDetailControlHeaderItemStylePattern
    {
        Default,
        Button,
        ToggleButton,
        TextBox
    }
}
