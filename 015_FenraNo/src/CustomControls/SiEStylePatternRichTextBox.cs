namespace FenraNo.CustomControls
{
    public enum SiEStylePatternRichTextBox
    {
        Default
    }
}
