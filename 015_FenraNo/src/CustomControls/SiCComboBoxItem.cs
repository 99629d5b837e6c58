/*
 * Adds a pressed flag, two styling flags and a link to the owning SiCComboBox to the WPF combo box
 * item. Pressing the left button sets IsPressed in the preview phase. Releasing the button or
 * leaving the item clears it, so the flag is only true while the button is held over the item. A
 * mouse-up is marked handled when the owning box's touch device explicitly reports that it was not
 * the current touch tap.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Ein ComboboxItem für SiCC.
    /// </summary>
    public class SiCComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// Stays null unless assigned from outside; OnMouseUp then skips its touch check entirely.
        /// </summary>
        public static readonly DependencyProperty DropDownParentProperty =
            DependencyProperty.Register("DropDownParent", typeof(SiCComboBox), typeof(SiCComboBoxItem), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty HasDoubleSeparatorProperty =
            DependencyProperty.Register("HasDoubleSeparator", typeof(bool), typeof(SiCComboBoxItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Not inherited from ComboBoxItem; the three mouse handlers below keep it in sync, and it
        /// starts as false.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register("IsPressed", typeof(bool), typeof(SiCComboBoxItem), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty PreventDisableOpacityProperty =
            DependencyProperty.Register("PreventDisableOpacity", typeof(bool), typeof(SiCComboBoxItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Die ComboBox, zu der das Item gehört.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("MyDescription")]
        public SiCComboBox DropDownParent
        {
            get => (SiCComboBox)GetValue(DropDownParentProperty);
            set => SetValue(DropDownParentProperty, value);
        }

        /// <summary>
        /// Gibt zurück oder setzt, ob das ComboBoxItem mit zwei Separatoren abgetrennt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt, ob das ComboBoxItem mit zwei Separatoren abgetrennt werden soll.")]
        public bool HasDoubleSeparator
        {
            get => (bool)GetValue(HasDoubleSeparatorProperty);
            set => SetValue(HasDoubleSeparatorProperty, value);
        }

        public bool IsPressed
        {
            get => (bool)GetValue(IsPressedProperty);
            set => SetValue(IsPressedProperty, value);
        }

        /// <summary>
        /// Gibt zurück oder setzt, dass die Opacity weiter unten im visuellen Baum individueller angepasst werden kann
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt, dass die Opacity weiter unten im visuellen Baum individueller angepasst werden kann")]
        public bool PreventDisableOpacity
        {
            get => (bool)GetValue(PreventDisableOpacityProperty);
            set => SetValue(PreventDisableOpacityProperty, value);
        }

        #region Construction

        static SiCComboBoxItem()
        {
            // Makes WPF look up a theme style keyed by this type instead of the inherited
            // ComboBoxItem style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCComboBoxItem), new FrameworkPropertyMetadata(typeof(SiCComboBoxItem)));
        }

        #endregion

        #region Overrides

        /// <inheritdoc />
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Comparing with false means a missing parent, a missing touch device or a true result
            // all leave the event unhandled. Only an explicit false marks it handled before the
            // base handler runs.
            if (DropDownParent?.MessageTouchDevice?.IsCurrentTouchTap() == false)
            {
                e.Handled = true;
            }

            base.OnMouseUp(e);
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // SetCurrentValue changes the effective value without removing a binding or style
            // setter placed on IsPressed.
            SetCurrentValue(IsPressedProperty, true);
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            SetCurrentValue(IsPressedProperty, false);
        }

        /// <inheritdoc />
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Clears the flag when the pointer leaves with the button still down, because the
            // later button-up would then be delivered to another element and never reset it here.
            SetCurrentValue(IsPressedProperty, false);

            e.Handled = true;
        }

        #endregion
    }
}
