namespace FenraNo.BackgroundEffect
{
    /// <summary>
    /// When a render target paints its source.
    /// </summary>
    public enum SiCRenderTargetOptions
    {
        RenderEver,
        RenderOnlyOnClip
    }
}
