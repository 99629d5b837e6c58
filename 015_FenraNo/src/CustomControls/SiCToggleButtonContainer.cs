/*
 * Lays out a row of SiCToggleButton items as a chain of arrow-shaped buttons and holds the id
 * properties that describe which button is current, requested or stands for no choice. Whenever
 * the item collection changes, InvalidateItemPosition walks the items. It takes each item directly
 * if it is already a SiCToggleButton, or otherwise the container generated for it. It then sets
 * the arrow attached properties so that, among the buttons it reaches, only the first visible one
 * lacks a start arrow and only the last visible one lacks an end arrow, and it gives each button
 * without an id its item index. In the Fluent control style the layout clip is widened to the left
 * so arrows are not cut off.
 */
using FenraNo.CustomControls.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    public class SiCToggleButtonContainer : ItemsControl
    {
        /// <summary>
        /// The IsThreeState property determines whether all ToggleButtons in this control support two or three states. 
        /// </summary>
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// The IsThreeState property determines whether all ToggleButtons in this control support two or three states. 
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("The IsThreeState property determines whether all ToggleButtons in this control support two or three states.")]
        public bool IsThreeState
        {
            get { return (bool)GetValue(IsThreeStateProperty); }
            set { SetValue(IsThreeStateProperty, value); }
        }


        public static readonly DependencyProperty AutoToggleProperty = DependencyProperty.Register("AutoToggle", typeof(bool), typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der die Toggle-Funktionalität aller Buttons sperrt (False) oder nicht (True)>.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der die Toggle-Funktionalität aller Buttons sperrt (False) oder nicht (True)>.")]
        public bool AutoToggle
        {
            get { return (bool)GetValue(AutoToggleProperty); }
            set { SetValue(AutoToggleProperty, value); }
        }
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternToggleButtonContainer), typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(SiEStylePatternToggleButtonContainer.Default));
        /// <summary>
        /// Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButtonContainer annehmen soll.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButtonContainer annehmen soll.")]
        public SiEStylePatternToggleButtonContainer StylePattern
        {
            get { return (SiEStylePatternToggleButtonContainer)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }

        /// <summary>
        /// Setzt die Dicke einer Glasscheibe
        /// </summary>
        public static readonly DependencyProperty GlassPaneThicknessProperty = DependencyProperty.Register("GlassPaneThickness", typeof(double), typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(4.0));

        /// <summary>
        /// Setzt oder gibt zurück die optische Dicke der Glasscheibe.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Setzt oder gibt zurück die optische Dicke der Glasscheibe.")]
        public double GlassPaneThickness
        {
            get { return (double)GetValue(GlassPaneThicknessProperty); }
            set { SetValue(GlassPaneThicknessProperty, value); }
        }

        /// <summary>
        /// CurrentButtonId, RequestedButtonId and NullButtonId are typed as object and all three
        /// default to a boxed double.NaN, not null. Ids assigned by InvalidateItemPosition are
        /// boxed ints, and object.Equals between a boxed int and a boxed double is false even for
        /// equal numbers, so comparisons between these properties and button ids depend on the
        /// boxed type.
        /// </summary>
        public static readonly DependencyProperty CurrentButtonIdProperty = DependencyProperty.Register("CurrentButtonId", typeof(object), typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Gibt den CurrentButtonId an, also den ausgewählten und aktiven Bearbeitungsschritt.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Gibt den CurrentButtonId an, also den ausgewählten und aktiven Bearbeitungsschritt.")]
        public object CurrentButtonId
        {
            set { SetValue(CurrentButtonIdProperty, value); }
            get { return GetValue(CurrentButtonIdProperty); }
        }

        public static readonly DependencyProperty RequestedButtonIdProperty = DependencyProperty.Register("RequestedButtonId", typeof(object), typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Gibt den RequestedButtonId an, also den gerade gedrückten Button, bevor der ausgewählte Step aktiviert wird.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Gibt den RequestedButtonId an, also den gerade gedrückten Button, bevor der ausgewählte Step aktiviert wird.")]
        public object RequestedButtonId
        {
            set { SetValue(RequestedButtonIdProperty, value); }
            get { return GetValue(RequestedButtonIdProperty); }
        }

        public static readonly DependencyProperty NullButtonIdProperty = DependencyProperty.Register("NullButtonId", typeof(object), typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Gibt die ButtonId an, die für keine Auswahl steht. Also eine Art 'null'-Wert.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Gibt die ButtonId an, die für keine Auswahl steht. Also eine Art 'null'-Wert.")]
        public object NullButtonId
        {
            set { SetValue(NullButtonIdProperty, value); }
            get { return GetValue(NullButtonIdProperty); }
        }

        /// <summary>
        /// Attached id read on each button. The null default is what InvalidateItemPosition treats
        /// as not yet assigned and replaces with the item's index; a value set earlier, for example
        /// in XAML, is kept.
        /// </summary>
        public static readonly DependencyProperty ButtonIdProperty = DependencyProperty.RegisterAttached("ButtonId", typeof(object), typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(null));


        /// <summary>
        /// Standard accessor pair for the attached ButtonId; it works on any DependencyObject, not
        /// only on buttons inside this container.
        /// </summary>
        public static object GetButtonId(DependencyObject dobject)
        {
            return dobject.GetValue(ButtonIdProperty);
        }

        public static void SetButtonId(DependencyObject dobject, object value)
        {
            dobject.SetValue(ButtonIdProperty, value);
        }


        /// <summary>
        /// Points the default style key at this type, so WPF looks up this control's own theme
        /// style instead of the ItemsControl one; the static constructor runs once, before the type
        /// is first used.
        /// </summary>
        static SiCToggleButtonContainer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCToggleButtonContainer), new FrameworkPropertyMetadata(typeof(SiCToggleButtonContainer)));
        }

        /// <summary>
        /// Example with three buttons where the first is Collapsed: item 0 gets a start arrow
        /// because it is not visible, item 1 gets none as the first visible button, item 2 gets
        /// one; all three get end arrows, and the backward loop then clears the end arrow on item
        /// 2.
        /// </summary>
        private void InvalidateItemPosition()
        {
            // Flips on the first visible button only; hidden buttons before it fall into the else
            // branch and keep a start arrow.
            bool usedFirst = false;
            for (int i = 0; i < this.Items.Count; i++)
            {
                // Items that are their own container, as decided by IsItemItsOwnContainerOverride,
                // are used directly. For other items the generated wrapper is looked up; it is
                // null while containers are not yet generated, and such items are skipped in this
                // pass.
                var item = this.Items[i] as SiCToggleButton;
                if (item == null)
                {
                    item = this.ItemContainerGenerator.ContainerFromItem(this.Items[i]) as SiCToggleButton;
                }

                if (item != null)
                {
                    if (item.Visibility == Visibility.Visible && !usedFirst)
                    {
                        item.SetValue(SiCArrowButtonShape.HasStartArrowProperty, false);
                        usedFirst = true;
                    }
                    else
                    {
                        item.SetValue(SiCArrowButtonShape.HasStartArrowProperty, true);
                    }
                    // Every reached button gets an end arrow here, and the second loop then
                    // removes it from the last visible one, so the two loops must run in this
                    // order.
                    item.SetValue(SiCArrowButtonShape.HasEndArrowProperty, true);

                    if (item.GetValue(ButtonIdProperty) == null)
                    {
                        // The index counts all items, visible or not, and is stored as a boxed
                        // int; for example, the third item gets 2.
                        item.SetValue(ButtonIdProperty, i);
                    }
                }
            }
            // Scans from the end and stops at the first visible button it meets, which is the
            // rightmost visible one.
            for (int i = this.Items.Count - 1; i >= 0; i--)
            {
                var item = this.Items[i] as SiCToggleButton;
                if (item == null)
                {
                    item = this.ItemContainerGenerator.ContainerFromItem(this.Items[i]) as SiCToggleButton;
                }

                if (item != null && item.Visibility == Visibility.Visible)
                {
                    item.SetValue(SiCArrowButtonShape.HasEndArrowProperty, false);
                    break;
                }
            }
        }

        /// <summary>
        /// The only place in this class that calls InvalidateItemPosition; it runs after the base
        /// class has updated Items. A change to a button's Visibility alone does not reach this
        /// override.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            InvalidateItemPosition();
        }

        /// <summary>
        /// Data items that are not buttons are wrapped in a new SiCToggleButton, so every container
        /// the arrow logic finds carries the arrow properties.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SiCToggleButton();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SiCToggleButton;
        }


        /// <summary>
        /// Example in Fluent style: a base clip of (0, 0, 200, 40) becomes (-78, 0, 278, 40), so
        /// the right edge stays at 200 and only the left side is opened up. The new rectangle is
        /// written back into the geometry returned by the base call.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            Geometry baseResult = base.GetLayoutClip(layoutSlotSize);
            // Only the Fluent style changes clipping; otherwise the base result is returned
            // unchanged. In Fluent, when the base result is not a RectangleGeometry, null
            // included, null is returned, which turns clipping off for this control.
            if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
            {
                RectangleGeometry baseAsRect = baseResult as RectangleGeometry;
                if (baseAsRect != null)
                {
                    Rect rect = baseAsRect.Rect;
                    // Workaround: Einen Pfeil in das Clipping würde den Pfeil abschneiden, deswegen wird der Abstand hier wieder kompensiert.
                    baseAsRect.Rect = new Rect(rect.Left - 78,
                        rect.Top,
                        rect.Width + 78,
                        rect.Height);
                }
                else
                {
                    // Sonderfall: Container kleiner als ein Pfeil.
                    baseResult = null;
                }
            }
            return baseResult;
        }

    }
}
