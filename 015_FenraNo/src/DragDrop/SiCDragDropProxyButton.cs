/*
 * Provides a button that takes part in the drag-and-drop managed by SiCDragDropHelper, and an
 * adorner that draws a snapshot of the dragged element. When the button loads, it registers with
 * the helper as a drag source and as a drop target of type SiIDragDropProxy, and passes its
 * adorner canvas. It also subscribes to the helper's static drag events, re-raises them as its own
 * Proxy events with itself as sender, and unsubscribes on unload. SiCDefaultDragDropAdorner
 * renders either a supplied custom element or the dragged element's first visual child into a
 * bitmap and fills its image rectangle with it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using FenraNo.CustomControls;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace FenraNo.DragDrop
{
    /// <summary>
    /// Stores data that is passed to SiCDragDropEventHandler.
    /// </summary>
    public class SiCDragDropEventArgs : EventArgs
    {
        /// <summary>
        /// DragData
        /// </summary>
        public object DragData;

        /// <summary>
        /// DragSource
        /// </summary>
        public object DragSource;

        /// <summary>
        /// DragTarget
        /// </summary>
        public object DragTarget;

        /// <summary>
        /// Initializes a new instance of the <see cref="SiCDragDropEventArgs"/> class.
        /// </summary>
        public SiCDragDropEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SiCDragDropEventArgs"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        public SiCDragDropEventArgs(object data, object source, object target)
        {
            // Values are stored as given, null included. The parameterless constructor leaves all
            // three fields null.
            DragData = data;
            DragSource = source;
            DragTarget = target;
        }
    }

    /// <summary>
    /// A content class that has Drag Drop functionality
    /// </summary>
    public class SiCDragDropProxyButton : SiCButton, SiIDragDropProxy, SiIDragDropTarget
    {
        /// <summary>
        /// ProxyItemDragStart event handling
        /// </summary>
        public event EventHandler<SiCDragDropEventArgs> ProxyItemDragStart;

        /// <summary>
        /// ProxyItemDragEnd event handling
        /// </summary>
        public event EventHandler<SiCDragDropEventArgs> ProxyItemDragEnd;

        /// <summary>
        /// ProxyItemDropped event handling
        /// </summary>
        public event EventHandler<SiCDragDropEventArgs> ProxyItemDropped;

        /// <summary>
        /// Gets or sets the operation window.
        /// </summary>
        /// <value>
        /// The operation window.
        /// </value>
        public Window OperationWindow { get; set; }

        /// <summary>
        /// An adorner layer to use for Drag Drop operation.
        /// </summary>
        /// <value>
        /// Property System.Windows.Controls.Canvas AdornerLayer.
        /// </value>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Die Zeichenfläche die für die visuelle Darstellung der Drag Operation genutzt werden soll.")]
        public Canvas AdornerLayer
        {
            // The value comes from the dependency property, so bindings and styles apply. The
            // helper only receives it when the button loads.
            get { return (Canvas)GetValue(AdornerLayerProperty); }
            set { SetValue(AdornerLayerProperty, value); }
        }

        /// <summary>
        /// Indicates whether this button can be dragged (drag source).
        /// </summary>
        /// <value>
        /// True if it can be dragged, false otherwise.
        /// </value>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück ob das Button ziehbar ist (Drag).")]
        public bool IsDragSource
        {
            // Defaults to true through the property metadata. No change callback is registered, so
            // a change made after the button has loaded does not reach SiCDragDropHelper until the
            // next Loaded.
            get { return (bool)GetValue(IsDragSourceProperty); }
            set { SetValue(IsDragSourceProperty, value); }
        }

        /// <summary>
        /// The Dependency property for AdornerLayer
        /// </summary>
        public static readonly DependencyProperty AdornerLayerProperty =
            DependencyProperty.Register("AdornerLayer", typeof(Canvas), typeof(SiCDragDropProxyButton), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// The Dependency property for IsDragSource
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.Register("IsDragSource", typeof(bool), typeof(SiCDragDropProxyButton), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// SiCDragDropProxyButton constructor
        /// </summary>
        public SiCDragDropProxyButton()
            : base()
        {
            // Subscribing in Loaded and unsubscribing in Unloaded stops the static helper events
            // from holding on to, and calling into, buttons that are no longer in the tree. The
            // handlers do not filter by source, so every loaded proxy button re-raises every drag
            // event of the helper.
            Loaded += (sender, e) =>
            {
                SiCDragDropHelper.ItemDragStart += DragDropHelper_ItemDragStart;
                SiCDragDropHelper.ItemDragEnd += DragDropHelper_ItemDragEnd;
                SiCDragDropHelper.ItemDropped += DragDropHelper_ItemDropped;

                // The as cast yields null when no matching ancestor is found or when the ancestor
                // found is not a Window.
                OperationWindow = SiCVisualTreeTools.FindParent(this, typeof(SiIDragDropWindow), false) as Window;

                // The last SetIsDragSource call below overwrites this one, so the attached value
                // ends up equal to IsDragSource at load time.
                SiCDragDropHelper.SetIsDragSource(this, true);
                SiCDragDropHelper.SetDropTargetType(this, typeof(SiIDragDropProxy));
                // AdornerLayer is read once here. A canvas assigned later does not reach the
                // helper until the button loads again.
                SiCDragDropHelper.SetAdornerLayer(this, AdornerLayer);
                SiCDragDropHelper.SetIsDragSource(this, IsDragSource);
            };

            Unloaded += (sender, e) =>
            {
                SiCDragDropHelper.ItemDragStart -= DragDropHelper_ItemDragStart;
                SiCDragDropHelper.ItemDragEnd -= DragDropHelper_ItemDragEnd;
                SiCDragDropHelper.ItemDropped -= DragDropHelper_ItemDropped;
            };
        }

        /// <summary>
        /// Determines whether can drop the specified drag data.
        /// </summary>
        /// <param name="dragData">The drag data.</param>
        /// <returns></returns>
        public virtual bool CanDrop(object dragData)
        {
            // Accepts any data. Subclasses override this to restrict drops.
            return true;
        }

        /// <summary>
        /// Gets the drop allowed cursor.
        /// </summary>
        /// <returns>Returns a cursor to display when the IsDropTarget is true, DragData is valid anre SourceObject is not target</returns>
        public virtual Cursor GetDropAllowedCursor()
        {
            return Cursors.Hand;
        }

        /// <summary>
        /// Gets the drop not allowed cursor.
        /// </summary>
        /// <returns>Returns a cursor to display when the IsDropTarget is true but SourceObject is this target</returns>
        public virtual Cursor GetDropNotAllowedCursor()
        {
            return Cursors.No;
        }

        /// <summary>
        /// Gets the drop self cursor.
        /// </summary>
        /// <returns>
        /// Returns a cursor to display when the IsDropTarget is true but SourceObject is this target
        /// </returns>
        public virtual Cursor GetDropSelfCursor()
        {
            return Cursors.Hand;
        }

        /// <summary>
        /// Drags the drop helper item drag start.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SiCDragDropEventArgs"/> instance containing the event data.</param>
        protected virtual void DragDropHelper_ItemDragStart(object sender, SiCDragDropEventArgs e)
        {
            // Re-raising with this as sender tells listeners which proxy button relayed the helper
            // event. The event args are passed through unchanged.
            ProxyItemDragStart?.Invoke(this, e);
        }

        /// <summary>
        /// Drags the drop helper item drag end.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SiCDragDropEventArgs"/> instance containing the event data.</param>
        protected virtual void DragDropHelper_ItemDragEnd(object sender, SiCDragDropEventArgs e)
        {
            ProxyItemDragEnd?.Invoke(this, e);
        }

        /// <summary>
        /// Drags the drop helper item dropped.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SiCDragDropEventArgs"/> instance containing the event data.</param>
        protected virtual void DragDropHelper_ItemDropped(object sender, SiCDragDropEventArgs e)
        {
            ProxyItemDropped?.Invoke(this, e);
        }

        /// <summary>
        /// Event raised when a drag enters.
        /// </summary>
        public virtual void OnDragEnter()
        {
        }

        /// <summary>
        /// Event raised when a drag leaves.
        /// </summary>
        public virtual void OnDragLeave()
        {
        }
    }

    /// <summary>
    /// Adorner that provides Default functionality
    /// </summary>
    public partial class SiCDefaultDragDropAdorner : SiCDragDropAdornerBase
    {
        /// <summary>
        /// Simple constructor
        /// </summary>
        /// <param name="element">The UI Element</param>
        /// <param name="multi">Is multi</param>
        /// <param name="opacity">Visual opacity</param>
        /// <param name="customElement">An UI element to take into account.</param>
        /// <param name="customElementSize">Its size..</param>
        public SiCDefaultDragDropAdorner(UIElement element, bool multi, double opacity = 0.7, UIElement customElement = null, Size customElementSize = new Size())
        {
            // Opacity applies to the whole adorner, both rectangles included.
            Opacity = opacity;
            InitializeComponent();

            // A custom element takes precedence. When one is given, element and multi are ignored
            // and the constructor returns after building the preview.
            if (customElement != null)
            {
                // Build custom Element
                customElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                customElement.Arrange(new Rect(new Point(), customElementSize));
                customElement.UpdateLayout();

                // Sizes are truncated to whole pixels and clamped to at least 1, because
                // RenderTargetBitmap needs positive dimensions. For a customElementSize of 120.7
                // by 0, the bitmap is 120 by 1.
                int width = (int)(customElementSize.Width);
                if (width <= 0)
                {
                    width = 1;
                }

                int height = (int)(customElementSize.Height);
                if (height <= 0)
                {
                    height = 1;
                }

                // At 96 DPI one device-independent unit maps to one pixel, so the bitmap matches
                // the layout size.
                RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                bmp.Render(customElement);

                if (bmp != null)
                {
                    ImageBrush brush = new ImageBrush(bmp);
                    // The second rectangle is always hidden for a custom preview.
                    imageTarget2.Visibility = Visibility.Collapsed;
                    imageTarget.Fill = brush;
                }

                // The adorner takes the clamped integer size of the bitmap.
                Height = height;
                Width = width;
                return;
            }

            if (element != null)
            {
                // Only the first visual child is rendered, such as the template root of a control,
                // not the element itself.
                UIElement child = VisualTreeHelper.GetChildrenCount(element) > 0 ? (UIElement)VisualTreeHelper.GetChild(element, 0) : null;
                if (child != null)
                {
                    // Other elements get a fresh layout pass at the element's DesiredSize. Proxy
                    // buttons are rendered with their current layout.
                    if (!(element is SiCDragDropProxyButton))
                    {
                        child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        child.Arrange(new Rect(new Point(), element.DesiredSize));
                        child.UpdateLayout();
                    }

                    // The same truncation and clamping applies here. The adorner size set below
                    // uses the unclamped DesiredSize, so an element with zero desired size gets a
                    // 1 by 1 bitmap and a 0 by 0 adorner.
                    int width = (int)(element.DesiredSize.Width);
                    if (width <= 0)
                    {
                        width = 1;
                    }

                    int height = (int)(element.DesiredSize.Height);
                    if (height <= 0)
                    {
                        height = 1;
                    }

                    RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                    bmp.Render(child);

                    if (bmp != null)
                    {
                        ImageBrush brush = new ImageBrush(bmp);
                        // imageTarget2 shares the grid cell with imageTarget and is shown only
                        // when multi is true.
                        if (multi)
                        {
                            imageTarget2.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            imageTarget2.Visibility = Visibility.Collapsed;
                        }

                        imageTarget.Fill = brush;
                    }

                    Height = element.DesiredSize.Height;
                    Width = element.DesiredSize.Width;
                }
            }
        }
    }
}
