using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    public class SiCToggleButton:ToggleButton
    {

        public static readonly DependencyProperty IsContentHiddenProperty = DependencyProperty.Register("IsContentHidden", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsContentTextOutsideProperty = DependencyProperty.Register("IsContentTextOutside", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsOutsideContentHitTestVisibleProperty = DependencyProperty.Register("IsOutsideContentHitTestVisible", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty IsContentQuadraticProperty = DependencyProperty.Register("IsContentQuadratic", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsContentInvertedProperty = DependencyProperty.Register("IsContentInverted", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsContentObjectProperty = DependencyProperty.Register("IsContentObject", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsShadowHiddenProperty = DependencyProperty.Register("IsShadowHidden", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty AutoToggleProperty = DependencyProperty.Register("AutoToggle", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternToggleButton), typeof(SiCToggleButton), new FrameworkPropertyMetadata(SiEStylePatternToggleButton.Default));
        public static readonly DependencyProperty ContentGeometryProperty = DependencyProperty.Register("ContentGeometry", typeof(Object), typeof(SiCToggleButton));
        public static readonly DependencyProperty ContentGeometryWidthProperty = DependencyProperty.Register("ContentGeometryWidth", typeof(double), typeof(SiCToggleButton), new FrameworkPropertyMetadata((double)15));
        public static readonly DependencyProperty ContentGeometryHeightProperty = DependencyProperty.Register("ContentGeometryHeight", typeof(double), typeof(SiCToggleButton), new FrameworkPropertyMetadata((double)15));
        public static readonly DependencyProperty ContentTextProperty = DependencyProperty.Register("ContentText", typeof(String), typeof(SiCToggleButton));
        public static readonly DependencyProperty CheckedContentProperty = DependencyProperty.Register("CheckedContent", typeof(Object), typeof(SiCToggleButton));
        public static readonly DependencyProperty ContentObjectProperty = DependencyProperty.Register("ContentObject", typeof(Object), typeof(SiCToggleButton));
        public static readonly DependencyProperty SubHeaderContentProperty = DependencyProperty.Register("SubHeaderContent", typeof(Object), typeof(SiCToggleButton));
        public static readonly DependencyProperty CheckedContentGeometryProperty = DependencyProperty.Register("CheckedContentGeometry", typeof(Object), typeof(SiCToggleButton));
        public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register("IconGeometry", typeof(Geometry), typeof(SiCToggleButton), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(IconGeometryPropertyChanged)));
        public static readonly DependencyProperty HasIconGeometryProperty = DependencyProperty.Register("HasIconGeometry", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasSeparatorProperty = DependencyProperty.Register("HasSeparator", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty CheckedContentGeometryWidthProperty = DependencyProperty.Register("CheckedContentGeometryWidth", typeof(double), typeof(SiCToggleButton), new FrameworkPropertyMetadata((double)15));
        public static readonly DependencyProperty CheckedContentGeometryHeightProperty = DependencyProperty.Register("CheckedContentGeometryHeight", typeof(double), typeof(SiCToggleButton), new FrameworkPropertyMetadata((double)15));
        public static readonly DependencyProperty CheckedContentTextProperty = DependencyProperty.Register("CheckedContentText", typeof(String), typeof(SiCToggleButton));
        public static readonly DependencyProperty CheckedContentAsContentProperty = DependencyProperty.Register("CheckedContentAsContent", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty CheckedForegroundProperty = DependencyProperty.Register("CheckedForeground", typeof(SolidColorBrush), typeof(SiCToggleButton), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty CheckedBackgroundProperty = DependencyProperty.Register("CheckedBackground", typeof(SolidColorBrush), typeof(SiCToggleButton), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ShortcutProperty = DependencyProperty.Register("Shortcut", typeof(SiCKeyGesture), typeof(SiCToggleButton), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty CurrentAddOnProperty = DependencyProperty.Register("CurrentAddOn", typeof(SiEAddOn), typeof(SiCToggleButton), new FrameworkPropertyMetadata(SiEAddOn.None));
        public static readonly DependencyProperty IsCurrentAddOnSmallProperty = DependencyProperty.Register("IsCurrentAddOnSmall", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty FocusParentWindowOnClickProperty = DependencyProperty.Register("FocusParentWindowOnClick", typeof(bool), typeof(SiCToggleButton), new FrameworkPropertyMetadata(false));


        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem der komplette Inhalt des Controls ausgeblendet werden kann.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem der komplette Inhalt des Controls ausgeblendet werden kann.")]
        public Boolean IsContentHidden
        {
            get { return (Boolean)GetValue(IsContentHiddenProperty); }
            set { SetValue(IsContentHiddenProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit der festgelegt werden kann, ob der ContentText innerhalb des Buttons oder außerhalb dargestellt wird.  Wenn dieser außerhalb dargestellt wird, kann man trotzdem noch auf den Text klicken und den Button damit betätigen.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit der festgelegt werden kann, ob der ContentText innerhalb des Buttons oder außerhalb dargestellt wird.  Wenn dieser außerhalb dargestellt wird, kann man trotzdem noch auf den Text klicken und den Button damit betätigen.")]
        public Boolean IsContentTextOutside
        {
            get { return (Boolean)GetValue(IsContentTextOutsideProperty); }
            set { SetValue(IsContentTextOutsideProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit der festgelegt werden kann, ob der ContentText, sollte dieser außerhalb dargestellt werden, auf HitTests reagiert oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der ContentText, sollte dieser außerhalb dargestellt werden, auf HitTests reagiert oder nicht.")]
        public Boolean IsOutsideContentHitTestVisible
        {
            get { return (Boolean)GetValue(IsOutsideContentHitTestVisibleProperty); }
            set { SetValue(IsOutsideContentHitTestVisibleProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.")]
        public Boolean IsContentQuadratic
        {
            get { return (Boolean)GetValue(IsContentQuadraticProperty); }
            set { SetValue(IsContentQuadraticProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob die Positionen des Expander-Icons und Content-Bereich vertauscht sind.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob die Positionen des Expander-Icons und Content-Bereich vertauscht sind.")]
        public Boolean IsContentInverted
        {
            get { return (Boolean)GetValue(IsContentInvertedProperty); }
            set { SetValue(IsContentInvertedProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Object neben dem Button angezeigt werden soll oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Object neben dem Button angezeigt werden soll oder nicht.")]
        public Boolean IsContentObject
        {
            get { return (Boolean)GetValue(IsContentObjectProperty); }
            set { SetValue(IsContentObjectProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem Schatten des Controls ausgeblendet werden kann.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem Schatten des Controls ausgeblendet werden kann.")]
        public Boolean IsShadowHidden
        {
            get { return (Boolean)GetValue(IsShadowHiddenProperty); }
            set { SetValue(IsShadowHiddenProperty, value); }
        }
        
        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der die Toggle-Funktionalität sperrt (False) oder nicht (True)>.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der die Toggle-Funktionalität sperrt (False) oder nicht (True)>.")]
        public Boolean AutoToggle
        {
            get { return (Boolean)GetValue(AutoToggleProperty); }
            set { SetValue(AutoToggleProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButton annehmen soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das visuelle Pattern welches dieser ToggleButton annehmen soll.")]
        public SiEStylePatternToggleButton StylePattern
        {
            get { return (SiEStylePatternToggleButton)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }
        
        /// <summary>
        /// Gibt zurück oder setzt eine Geometry (SingleColor) oder einen DrawingBrush (MultiColor) Object, wird nur angezeigt wenn die Property Content leer ist.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt eine Geometry (SingleColor) oder einen DrawingBrush (MultiColor) Object, wird nur angezeigt wenn die Property Content leer ist.")]
        public object ContentGeometry
        {
            get { return GetValue(ContentGeometryProperty); }
            set { SetValue(ContentGeometryProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die entsprechende Breite für die ContentGeometry.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die entsprechende Breite für die ContentGeometry.")]
        public Double ContentGeometryWidth
        {
            get { return (Double)GetValue(ContentGeometryWidthProperty); }
            set { SetValue(ContentGeometryWidthProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die entsprechende Höhe für die ContentGeometry.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die entsprechende Höhe für die ContentGeometry.")]
        public Double ContentGeometryHeight
        {
            get { return (Double)GetValue(ContentGeometryHeightProperty); }
            set { SetValue(ContentGeometryHeightProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Text, der neben der ContentGeometry dargestellt werden soll.  Diese Geometry wird nur angezeigt wenn die Property Content leer ist. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Text, der neben der ContentGeometry dargestellt werden soll.  Diese Geometry wird nur angezeigt wenn die Property Content leer ist. ")]
        public String ContentText
        {
            get { return (String)GetValue(ContentTextProperty); }
            set { SetValue(ContentTextProperty, value); }
        }
        
        /// <summary>
        /// Gibt zurück oder setzt den visuellen Inhalt der angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. Wenn der SiCToggleButton nicht gecheckt (unchecked) ist, dann wird der Inhalt aus der Property Content angezeigt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den visuellen Inhalt der angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. Wenn der SiCToggleButton nicht gecheckt (unchecked) ist, dann wird der Inhalt aus der Property Content angezeigt.")]
        public object CheckedContent
        {
            get { return GetValue(CheckedContentProperty); }
            set { SetValue(CheckedContentProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt den visuellen Inhalt der neben dem Button angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den visuellen Inhalt der neben dem Button angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. ")]
        public object ContentObject
        {
            get { return GetValue(ContentObjectProperty); }
            set { SetValue(ContentObjectProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt den visuellen Inhalt der angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. Wenn der SiCToggleButton nicht gecheckt (unchecked) ist, dann wird der Inhalt aus der Property Content angezeigt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den visuellen Inhalt der angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. Wenn der SiCToggleButton nicht gecheckt (unchecked) ist, dann wird der Inhalt aus der Property Content angezeigt.")]
        public object SubHeaderContent
        {
            get { return GetValue(SubHeaderContentProperty); }
            set { SetValue(SubHeaderContentProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt eine Geometry (SingleColor) oder einen DrawingBrush (MultiColor) Object. Dieses Icon wird nur angezeigt wenn die Property CheckedContent leer ist.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt eine Geometry (SingleColor) oder einen DrawingBrush (MultiColor) Object. Dieses Icon wird nur angezeigt wenn die Property CheckedContent leer ist.")]
        public object CheckedContentGeometry
        {
            get { return GetValue(CheckedContentGeometryProperty); }
            set { SetValue(CheckedContentGeometryProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt den visuellen Inhalt der neben dem Button angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den visuellen Inhalt der neben dem Button angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. ")]
        public Object IconGeometry
        {
            get { return (Geometry)GetValue(IconGeometryProperty); }
            set { SetValue(IconGeometryProperty, value); }
        }

        private static void IconGeometryPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCToggleButton ctrl = sender as SiCToggleButton;
            if (ctrl != null)
            {
                ctrl.HasIconGeometry = (args.NewValue != null);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.")]
        public Boolean HasIconGeometry
        {
            get { return (Boolean)GetValue(HasIconGeometryProperty); }
            set { SetValue(HasIconGeometryProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.")]
        public Boolean HasSeparator
        {
            get { return (Boolean)GetValue(HasSeparatorProperty); }
            set { SetValue(HasSeparatorProperty, value); }
        }


        /// <summary>
        /// Gibt zurück oder setzt die entsprechende Breite für die CheckedContentGeometry.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die entsprechende Breite für die CheckedContentGeometry.")]
        public Double CheckedContentGeometryWidth
        {
            get { return (Double)GetValue(CheckedContentGeometryWidthProperty); }
            set { SetValue(CheckedContentGeometryWidthProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die entsprechende Höhe für die CheckedContentGeometry.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die entsprechende Höhe für die CheckedContentGeometry.")]
        public Double CheckedContentGeometryHeight
        {
            get { return (Double)GetValue(CheckedContentGeometryHeightProperty); }
            set { SetValue(CheckedContentGeometryHeightProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Text, der neben der CheckedContentGeometry dargestellt werden soll.  Diese Geometry wird nur angezeigt wenn die Property CheckedContent leer ist. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Text, der neben der CheckedContentGeometry dargestellt werden soll.  Diese Geometry wird nur angezeigt wenn die Property CheckedContent leer ist. ")]
        public String CheckedContentText
        {
            get { return (String)GetValue(CheckedContentTextProperty); }
            set { SetValue(CheckedContentTextProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der CheckedContent mit dem Content gleich gesetzt wird. Default ist false.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der CheckedContent mit dem Content gleich gesetzt wird. Default ist false.")]
        public Boolean CheckedContentAsContent
        {
            get { return (Boolean)GetValue(CheckedContentAsContentProperty); }
            set { SetValue(CheckedContentAsContentProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, wie der CheckedForeground gesetzt wird. Default ist IDGB_Selection.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, wie der CheckedForeground gesetzt wird. Default ist IDGB_Selection.")]
        public SolidColorBrush CheckedForeground
        {
            get { return (SolidColorBrush)GetValue(CheckedForegroundProperty); }
            set { SetValue(CheckedForegroundProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, wie der CheckedBackground gesetzt wird. Default ist IDGB_Selection.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, wie der CheckedBackground gesetzt wird. Default ist IDGB_Selection.")]
        public SolidColorBrush CheckedBackground
        {
            get { return (SolidColorBrush)GetValue(CheckedBackgroundProperty); }
            set { SetValue(CheckedBackgroundProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt die KeyGesture, die für diesen Button als Shortcut definiert ist. Diese Property kann nicht dazu verwendet werden, einen Shortcut zu definieren (siehe SiCShortcutManager!), sondern wird nur verwendet, um den zugewiesenen Shortcut anzuzeigen!
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die KeyGesture, die für diesen Button als Shortcut definiert ist. Diese Property kann nicht dazu verwendet werden, einen Shortcut zu definieren (siehe SiCShortcutManager!), sondern wird nur verwendet, um den zugewiesenen Shortcut anzuzeigen!")]
        public SiCKeyGesture Shortcut
        {
            get { return (SiCKeyGesture)GetValue(ShortcutProperty); }
            set { SetValue(ShortcutProperty, value); }
        }

        /// <summary>
        /// Gibt zurück oder setzt das AddOn, welches zusätzlich an diesem Control dargestellt werden soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das AddOn, welches zusätzlich an diesem Control dargestellt werden soll.")]
        public SiEAddOn CurrentAddOn
        {
            get { return (SiEAddOn)GetValue(CurrentAddOnProperty); }
            set { SetValue(CurrentAddOnProperty, value); }
        }

        /// <summary>
        /// Gibt zurück ob es sich beim CurrentAddon um ein Small-AddOn handelt.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück ob es sich beim CurrentAddon um ein Small-AddOn handelt.")]
        public Boolean IsCurrentAddOnSmall
        {
            get { return (Boolean)GetValue(IsCurrentAddOnSmallProperty); }
            set { SetValue(IsCurrentAddOnSmallProperty, value); }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("MyDescription")]
        public bool FocusParentWindowOnClick
        {
            get { return (Boolean)GetValue(FocusParentWindowOnClickProperty); }
            set { SetValue(FocusParentWindowOnClickProperty, value); }
        }

        public SiCToggleButton()
        {
            if (System.Windows.Application.Current != null)
            {
                this.SetCurrentValue(SiCToggleButton.CheckedForegroundProperty, System.Windows.Application.Current.TryFindResource("IDGB_Selection") as SolidColorBrush);
                this.SetCurrentValue(SiCToggleButton.CheckedBackgroundProperty, System.Windows.Application.Current.TryFindResource("IDGB_Selection") as SolidColorBrush);
            }
        }

        static SiCToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCToggleButton), new FrameworkPropertyMetadata(typeof(SiCToggleButton)));
        }

        protected override void OnToggle()
        {
            if (AutoToggle)
            {
                base.OnToggle();
            }
        }

        protected override void OnClick()
        {
            base.OnClick();

            if (FocusParentWindowOnClick)
            {
                Window window = SiCVisualTreeTools.FindParent<Window>(this, false);
                if (window != null)
                {
                    FocusManager.SetFocusedElement(window, window);
                }
            }
        }
    }
}
