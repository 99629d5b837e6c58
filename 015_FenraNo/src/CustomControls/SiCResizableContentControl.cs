/*
 * Attaches a resize adorner to this content control while it is loaded and keeps three resize-mode
 * settings on the adorner in step with the control's own. On Loaded it looks up the adorner layer,
 * creates an SiCResizeAdorner for itself, binds the adorner's three mode properties to the
 * matching properties here, and adds it to the layer. On Unloaded it removes that adorner again.
 * The _adorner field links the two handlers.
 */
using FenraNo.Adorners;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace FenraNo.CustomControls
{
    public class SiCResizableContentControl : ContentControl
    {
        /// <summary>
        /// The adorner currently in the adorner layer. It is null before the first load, after an
        /// unload, and when no adorner layer was found.
        /// </summary>
        private SiCResizeAdorner _adorner;

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Legt fest, an welchen horizontalen Kanten dieses Element in der Größe geändert werden kann.")]
        public SiEHorizontalResizeModes HorizontalResizeModes
        {
            get { return (SiEHorizontalResizeModes)GetValue(HorizontalResizeModesProperty); }
            set { SetValue(HorizontalResizeModesProperty, value); }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Legt fest, an welchen vertikalen Kanten dieses Element in der Größe geändert werden kann.")]
        public SiEVerticalResizeModes VerticalResizeModes
        {
            get { return (SiEVerticalResizeModes)GetValue(VerticalResizeModesProperty); }
            set { SetValue(VerticalResizeModesProperty, value); }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Legt fest, an welchen Ecken dieses Element in der Größe geändert werden kann.")]
        public SiEDiagonalResizeModes DiagonalResizeModes
        {
            get { return (SiEDiagonalResizeModes)GetValue(DiagonalResizeModesProperty); }
            set { SetValue(DiagonalResizeModesProperty, value); }
        }

        public SiCResizableContentControl()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Does nothing if no adorner layer can be found above this control, so no adorner is
        /// created or tracked in that case.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);

            if (layer != null)
            {
                _adorner = new SiCResizeAdorner(this);
                // Each binding uses this control as its source and names the property by path.
                // Later changes to the three mode properties here therefore reach the adorner too,
                // not only the values at load time.
                Binding hBinding = new Binding();
                hBinding.Source = this;
                hBinding.Path = new PropertyPath("HorizontalResizeModes");
                _adorner.SetBinding(SiCResizeAdorner.HorizontalResizeModesProperty, hBinding);
                Binding vBinding = new Binding();
                vBinding.Source = this;
                vBinding.Path = new PropertyPath("VerticalResizeModes");
                _adorner.SetBinding(SiCResizeAdorner.VerticalResizeModesProperty, vBinding);
                Binding dBinding = new Binding();
                dBinding.Source = this;
                dBinding.Path = new PropertyPath("DiagonalResizeModes");
                _adorner.SetBinding(SiCResizeAdorner.DiagonalResizeModesProperty, dBinding);

                // The adorner is added only after its bindings are set, so it already has this
                // control's modes when it joins the layer.
                layer.Add(_adorner);
            }
        }

        /// <summary>
        /// Removes the adorner created in OnLoaded. Without this, every further Loaded would add
        /// another adorner to the layer.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_adorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    layer.Remove(_adorner);
                }

                // Cleared even when no layer was found, so the next Loaded starts over and builds
                // a fresh adorner.
                _adorner = null;
            }
        }


        /// <summary>
        /// The defaults are Right, Bottom and BottomRight. An element with no settings can
        /// therefore be resized at its right edge, its bottom edge and its bottom-right corner.
        /// </summary>
        public static readonly DependencyProperty HorizontalResizeModesProperty = DependencyProperty.Register
            ("HorizontalResizeModes", typeof(SiEHorizontalResizeModes), typeof(SiCResizableContentControl),
            new FrameworkPropertyMetadata(SiEHorizontalResizeModes.Right));

        public static readonly DependencyProperty VerticalResizeModesProperty = DependencyProperty.Register
           ("VerticalResizeModes", typeof(SiEVerticalResizeModes), typeof(SiCResizableContentControl),
           new FrameworkPropertyMetadata(SiEVerticalResizeModes.Bottom));

        public static readonly DependencyProperty DiagonalResizeModesProperty = DependencyProperty.Register
          ("DiagonalResizeModes", typeof(SiEDiagonalResizeModes), typeof(SiCResizableContentControl),
          new FrameworkPropertyMetadata(SiEDiagonalResizeModes.BottomRight));
    }

}
