/*
 * Produces a VisualBrush that paints the visual found by the base class, for any Brush-typed
 * property. When the visual is a FrameworkElement, the brush viewport is pinned to its render size
 * in absolute units and kept in step through SizeChanged.
 */
namespace FenraNo.BackgroundEffect
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    using FenraNo.Markup;

    #endregion Using Directives

    /// <summary>
    /// Use this Extension to Bind to any named visual that is part of the Elements visual tree.
    /// </summary>
    public class SiCVisualBrushExtension : SiCVisualBindingExtensionBase<VisualBrush>
    {
        #region Constructors

        public SiCVisualBrushExtension()
        {
        }

        public SiCVisualBrushExtension(string name) : base(name)
        {
        }

        #endregion Constructors

        #region Override Methods
        protected override VisualBrush ProccessVisual(Visual visual)
        {
            VisualBrush result = null;
            // Returning null for a missing visual makes the base class keep retrying on layout.
            if (this.TargetObject != null && visual != null)
            {
                result = new VisualBrush(visual);
                if (visual is FrameworkElement fe)
                {
                    // A 200x100 element gives Viewport (0,0,200,100) in absolute units, so the
                    // brush matches the element's own size rather than the default relative 0..1
                    // viewport.
                    result.ViewportUnits = BrushMappingMode.Absolute;
                    result.Viewport = new Rect(fe.RenderSize);
                    fe.SizeChanged += this.fe_SizeChanged;
                }
            }
            return result;
        }

        #endregion Override Methods

        #region Intenal Methods

        private void SetViewRect(FrameworkElement fe)
        {
            // The brush from the last update; null means there is nothing to resize.
            VisualBrush vb = this.Result;
            if (vb != null)
            {
                Size renderSize = fe.RenderSize;
                vb.ViewportUnits = BrushMappingMode.Absolute;
                vb.Viewport = new Rect(renderSize);
            }
        }

        private void fe_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sender is the element ProccessVisual subscribed to, so the cast holds.
            this.SetViewRect((FrameworkElement)sender);
        }

        #endregion Intenal Methods
    }

    /// <summary>
    /// Selects the lookup strategy that FindVisual uses to locate the visual.
    /// </summary>
    public enum EVisualBindingSource
    {
        Default,
        Template,
        /// <summary>
        /// Not Implemented
        /// </summary>
        LogicalTree,
        VisualTree,
        RenderTarget
    }
}
