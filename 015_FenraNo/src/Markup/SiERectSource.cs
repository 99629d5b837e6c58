/*
 * Two-value choice of rectangle source: Default or RenderSize.
 */
namespace FenraNo.Markup
{
    public enum SiERectSource
    {
        Default,
        RenderSize
    }
}
