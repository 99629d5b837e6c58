namespace FenraNo.BackgroundEffect
{
    /// <summary>
    /// Brush a render target paints its source with.
    /// </summary>
    public enum SiERenderBrushType
    {
        VisualBrush,
        BitmapCacheBrush
    }
}
