/*
 * Enumerates named choices of clip source; the file holds no logic.
 */
namespace FenraNo.BackgroundEffect
{
    using System.Windows;
    using System.Windows.Markup;

    using FenraNo.Markup;

    public enum SiEClipSource
    {
        Auto,
        EffectClip,
        ClipProperty,
        RenderSize,
        VisualClip
    }
}
