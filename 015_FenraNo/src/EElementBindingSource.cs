namespace FenraNo
{
    /// <summary>
    /// Where an element binding looks for the named element.
    /// </summary>
    public enum EElementBindingSource
    {
        Default,
        LogicalTree,
        VisualTree,
        Template,
        RenderTarget
    }
}
