namespace FenraNo.CustomControls.Shapes
{
    public enum SiESeparatorFillStrategy
    {
        None,
        Flat,
        FlatInvert,
        RadialGlow
    }
}
