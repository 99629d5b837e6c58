namespace FenraNo.CustomControls
{
    public enum SiESliderState
    {
        Unknown,
        Started,
        ValueChanged,
        Completed
    }
}
