namespace FenraNo.CustomControls.ToothSelector.Model
{
    /// <summary>
    /// Define the ToothSelectionState types. The setter for the styleprotection has the highest priority then focus and marking.
    /// </summary>
    public enum SiEToothSelectionState
    {
        Ignore,
        Default,
        Focus,
        Selected,
        Marked,
        MouseOver
    }
}
