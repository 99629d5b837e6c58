using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    ///     Steuerelement, das einen klickbaren Header für angezeigten Inhalt greift.
    /// </summary>
    public class SiCExpander : Expander
    {
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternExpander), typeof(SiCExpander), new FrameworkPropertyMetadata(SiEStylePatternExpander.Default));
        public static readonly DependencyProperty ExpandButtonHorizontalAlignmentProperty = DependencyProperty.Register("ExpandButtonHorizontalAlignment", typeof(HorizontalAlignment), typeof(SiCExpander), new FrameworkPropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty ExpandButtonMarginProperty = DependencyProperty.Register("ExpandButtonMargin", typeof(Thickness), typeof(SiCExpander), new FrameworkPropertyMetadata(new Thickness(0)));
        public static readonly DependencyProperty IsArrowRightAllignedProperty = DependencyProperty.Register("IsArrowRightAlligned", typeof(bool), typeof(SiCExpander), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register("IconGeometry", typeof(Geometry), typeof(SiCExpander), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty HasSeparatorProperty = DependencyProperty.Register("HasSeparator", typeof(bool), typeof(SiCExpander), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasButtonEffectProperty = DependencyProperty.Register("HasButtonEffect", typeof(bool), typeof(SiCExpander), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty SubHeaderContentProperty = DependencyProperty.Register("SubHeaderContent", typeof(object), typeof(SiCExpander), new FrameworkPropertyMetadata(null));

        /// <summary>
        ///     Gibt zurück oder setzt das visuelle Pattern welches dieser Expander annehmen soll.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt das visuelle Pattern welches dieser Expander annehmen soll.")]
        public SiEStylePatternExpander StylePattern { get => (SiEStylePatternExpander)this.GetValue(SiCExpander.StylePatternProperty); set => this.SetValue(SiCExpander.StylePatternProperty, value); }

        /// <summary>
        ///     Gibt zurück oder setzt die horizontale Ausrichtung speziell für den ExpandButton.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt die horizontale Ausrichtung speziell für den ExpandButton. ")]
        public HorizontalAlignment ExpandButtonHorizontalAlignment { get => (HorizontalAlignment)this.GetValue(SiCExpander.ExpandButtonHorizontalAlignmentProperty); set => this.SetValue(SiCExpander.ExpandButtonHorizontalAlignmentProperty, value); }

        /// <summary>
        ///     Gibt zurück oder setzt eine Margin speziell für den ExpandButton.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt eine Margin speziell für den ExpandButton.")]
        public Thickness ExpandButtonMargin { get => (Thickness)this.GetValue(SiCExpander.ExpandButtonMarginProperty); set => this.SetValue(SiCExpander.ExpandButtonMarginProperty, value); }

        /// <summary>
        ///     Gibt zurück ob das ExpandButton rechtsbündig sein soll
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück ob das ExpandButton rechtsbündig sein soll")]
        public bool IsArrowRightAlligned { get => (bool)this.GetValue(SiCExpander.IsArrowRightAllignedProperty); set => this.SetValue(SiCExpander.IsArrowRightAllignedProperty, value); }

        /// <summary>
        ///     Gibt zurück oder setzt den visuellen Inhalt der neben dem Button angezeigt werden soll,
        ///     wenn der SiCToggleButton gecheckt ist.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt den visuellen Inhalt der neben dem Button angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. ")]
        public object IconGeometry { get => this.GetValue(SiCExpander.IconGeometryProperty); set => this.SetValue(SiCExpander.IconGeometryProperty, value); }

        /// <summary>
        ///     Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob unter der
        ///     Expand Button ein Separator-Steuerelement angezeigt wird soll oder nicht.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob unter der Expand Button ein Separator-Steuerelement angezeigt wird soll oder nicht.")]
        public bool HasSeparator { get => (bool)this.GetValue(SiCExpander.HasSeparatorProperty); set => this.SetValue(SiCExpander.HasSeparatorProperty, value); }

        /// <summary>
        ///     Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob die SiCToggleButton
        ///     beim Überfahren mit der Maus einen Stil hat oder nicht.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob die SiCToggleButton beim Überfahren mit der Maus einen Stil hat oder nicht.")]
        public bool HasButtonEffect { get => (bool)this.GetValue(SiCExpander.HasButtonEffectProperty); set => this.SetValue(SiCExpander.HasButtonEffectProperty, value); }

        /// <summary>
        ///     Gibt zurück oder setzt den visuellen Inhalt neben der Expand Button in SiCToggleButton
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt den visuellen Inhalt neben der Expand Button in SiCToggleButton")]
        public object SubHeaderContent { get => this.GetValue(SiCExpander.SubHeaderContentProperty); set => this.SetValue(SiCExpander.SubHeaderContentProperty, value); }

        static SiCExpander()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCExpander), new FrameworkPropertyMetadata(typeof(SiCExpander)));
        }
    }
}
