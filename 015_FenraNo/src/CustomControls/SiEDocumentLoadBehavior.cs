namespace FenraNo.CustomControls
{
    public enum SiEDocumentLoadBehavior
    {
        FitToPage,
        FitToWidth
    }
}
