/*
 * Extends the standard radio button with bindable appearance options and one change in behavior.
 * Most members are dependency properties that the class only stores. They cover the style pattern,
 * where and how the text is shown, alternative content and text for the checked state, an extra
 * object beside the button, the button size, a checked foreground brush, inversion and a second
 * text line. OnToggle is overridden so that setting AutoToggle to false stops clicks from changing
 * the checked state. The static constructor points the default style key at this type.
 */
using System.Windows;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    public class SiCRadioButton : System.Windows.Controls.RadioButton
    {
        static SiCRadioButton() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCRadioButton), new FrameworkPropertyMetadata(typeof(SiCRadioButton)));
        }

        /// <summary>
        /// Defaults to SiEStylePatternRadioButton.Default; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty =
            DependencyProperty.Register("StylePattern", typeof(SiEStylePatternRadioButton), typeof(SiCRadioButton), 
                new FrameworkPropertyMetadata(SiEStylePatternRadioButton.Default));

        /// <summary>
        /// Gibt das visuelle Pattern (visueller Stil auch Erscheinungsbild genannt) welches diese RadioButton annehmen soll zurück oder setzt es.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt das visuelle Pattern welches dieser RadioButton annehmen soll.")]
        [System.ComponentModel.Browsable(true)]
        public SiEStylePatternRadioButton StylePattern {
            get => (SiEStylePatternRadioButton) GetValue(StylePatternProperty);
            set => SetValue(StylePatternProperty, value);
        }

        /// <summary>
        /// Dependency Property für den Wert der festlegt, ob der Text innerhalb des Buttons oder außerhalb dargestellt wird.
        /// </summary>
        public static readonly DependencyProperty IsContentTextOutsideProperty =
            DependencyProperty.Register("IsContentTextOutside", typeof(bool), typeof(SiCRadioButton),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt einen Wert zurück, mit dem festgelegt werden kann, ob der ContentText innerhalb des Buttons oder außerhalb dargestellt wird. 
        /// Wenn dieser außerhalb dargestellt wird, kann man trotzdem noch auf den Text klicken und den Button damit betätigen. 
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit der festgelegt werden kann, ob der ContentText innerhalb des Buttons oder außerhalb dargestellt wird. " +
            " Wenn dieser außerhalb dargestellt wird, kann man trotzdem noch auf den Text klicken und den Button damit betätigen.")]
        [System.ComponentModel.Browsable(true)]
        public bool IsContentTextOutside {
            // False by default, so the text stays inside the button unless this is set. Only
            // stored here.
            get => (bool) GetValue(IsContentTextOutsideProperty);
            set => SetValue(IsContentTextOutsideProperty, value);
        }

        /// <summary>
        /// Dependency Property für den Wert der festlegt, ob der Text, sollte dieser außerhalb dargestellt werden, auf HitTests reagiert oder nicht.
        /// </summary>
        public static readonly DependencyProperty IsOutsideContentHitTestVisibleProperty =
            DependencyProperty.Register("IsOutsideContentHitTestVisible", typeof(bool), typeof(SiCRadioButton), 
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt einen Wert zurück, mit dem festgelegt werden kann, ob der ContentText, sollte dieser außerhalb dargestellt werden, auf HitTests reagiert oder nicht.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der ContentText, sollte dieser außerhalb dargestellt werden, auf HitTests reagiert oder nicht.")]
        [System.ComponentModel.Browsable(true)]
        public bool IsOutsideContentHitTestVisible {
            // Defaults to true. Like IsContentTextOutside, it is only stored, and no code here
            // combines the two.
            get => (bool)GetValue(IsOutsideContentHitTestVisibleProperty);
            set => SetValue(IsOutsideContentHitTestVisibleProperty, value);
        }

        /// <summary>
        ///  Dependency Property für den Wert, der festlegt, ob der Content-Bereich quadratisch angezeigt wird.
        /// </summary>
        public static readonly DependencyProperty IsContentQuadraticProperty =
            DependencyProperty.Register("IsContentQuadratic", typeof(bool), typeof(SiCRadioButton),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt einen Wert zurück, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Content-Bereich quadratisch angezeigt werden soll oder nicht.")]
        [System.ComponentModel.Browsable(true)]
        public bool IsContentQuadratic {
            // False by default; stored only.
            get => (bool) GetValue(IsContentQuadraticProperty);
            set => SetValue(IsContentQuadraticProperty, value);
        }

        /// <summary>
        /// Dependency Property für den Wert der festlegt, ob der Object neben dem RadioButton angezeigt werden soll oder nicht.
        /// </summary>
        public static readonly DependencyProperty IsContentObjectProperty =
            DependencyProperty.Register("IsContentObject", typeof(bool), typeof(SiCRadioButton),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt einen Wert zurück, mit dem festgelegt werden kann, ob der Object neben dem RadioButton angezeigt werden soll oder nicht.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der Object neben dem RadioButton angezeigt werden soll oder nicht.")]
        [System.ComponentModel.Browsable(true)]
        public bool IsContentObject {
            // False by default. Together with ContentObject it is only stored here.
            get => (bool) GetValue(IsContentObjectProperty);
            set => SetValue(IsContentObjectProperty, value);
        }

        /// <summary>
        ///  Dependency Property für den Wert, mit dem der Checked Foreground gesetzt wird
        /// </summary>
        public static readonly DependencyProperty CheckedForegroundProperty =
            DependencyProperty.Register("CheckedForeground", typeof(SolidColorBrush), typeof(SiCRadioButton),
                new FrameworkPropertyMetadata(Application.Current.TryFindResource("IDGB_Selection") as SolidColorBrush));

        /// <summary>
        /// Gibt einen Wert zurück, mit dem festgelegt werden kann, wie der CheckedForeground gesetzt wird.
        /// Default ist IDGB_Selection.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, wie der CheckedForeground gesetzt wird. Default ist IDGB_Selection.")]
        [System.ComponentModel.Browsable(true)]
        public SolidColorBrush CheckedForeground {
            // The default brush is looked up once, by the resource key IDGB_Selection, in the
            // application's resources when the class's static fields are initialized. So
            // Application.Current must exist when the type is first used. The default is shared by
            // all instances and does not follow a later change of that resource. It is null when
            // the key is missing or does not hold a SolidColorBrush.
            get => (SolidColorBrush) GetValue(CheckedForegroundProperty);
            set => SetValue(CheckedForegroundProperty, value);
        }

        /// <summary>
        /// Dependency Property für den anzuzeigenden Text
        /// </summary>
        public static readonly DependencyProperty ContentTextProperty =
            DependencyProperty.Register("ContentText", typeof(string), typeof(SiCRadioButton),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gibt einen Text zurück, der neben der ContentGeometry dargestellt werden soll. 
        /// Diese Geometry wird nur angezeigt wenn die Property Content leer ist. 
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Text, der neben der ContentGeometry dargestellt werden soll. " +
                                           " Diese Geometry wird nur angezeigt wenn die Property Content leer ist. ")]
        [System.ComponentModel.Browsable(true)]
        public string ContentText {
            // Null by default. It is only stored; the class does not combine it with Content
            // itself.
            get => (string)GetValue(ContentTextProperty);
            set => SetValue(ContentTextProperty, value);
        }

        /// <summary>
        /// Dependency Property für den anzuzeigenden Text
        /// </summary>
        public static readonly DependencyProperty CheckedContentTextProperty =
            DependencyProperty.Register("CheckedContentText", typeof(string), typeof(SiCRadioButton),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gibt einen Text zurück, der neben der CheckedContentGeometry dargestellt werden soll. 
        /// Diese Geometry wird nur angezeigt wenn die Property CheckedContent leer ist. 
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Text, der neben der CheckedContentGeometry dargestellt werden soll. " +
                                           " Diese Geometry wird nur angezeigt wenn die Property CheckedContent leer ist. ")]
        [System.ComponentModel.Browsable(true)]
        public string CheckedContentText {
            // Null by default, like ContentText, and likewise only stored.
            get => (string)GetValue(CheckedContentTextProperty);
            set => SetValue(CheckedContentTextProperty, value);
        }

        /// <summary>
        /// Dependency Property für den Wert, der die Toggle-Funktionalität sperrt oder nicht
        /// </summary>
        public static readonly DependencyProperty AutoToggleProperty =
            DependencyProperty.Register("AutoToggle", typeof(bool), typeof(SiCRadioButton), 
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt einen Wert zurück, der die Toggle-Funktionalität sperrt (False) oder nicht (True).
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der die Toggle-Funktionalität sperrt (False) oder nicht (True)>.")]
        [System.ComponentModel.Browsable(true)]
        public bool AutoToggle {
            // True by default, so clicks toggle as usual. OnToggle reads it on every click, so a
            // change takes effect at once.
            get => (bool)GetValue(AutoToggleProperty);
            set => SetValue(AutoToggleProperty, value);
        }


        /// <summary>
        /// Dependency Property für den Inhalt der angezeigt werden soll, wenn der SiCToggleButton gecheckt ist.
        /// </summary>
        public static readonly DependencyProperty CheckedContentProperty =
            DependencyProperty.Register("CheckedContent", typeof(object), typeof(SiCRadioButton));

        /// <summary>
        /// Ein optionaler alternativer Inhalt, der angezeigt wird, wenn die Schaltfläche aktiviert ist.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt den visuellen Inhalt der angezeigt werden soll, wenn der SiCToggleButton gecheckt ist. " +
                                           "Wenn der SiCToggleButton nicht gecheckt (unchecked) ist, dann wird der Inhalt aus der Property Content angezeigt.")]
        [System.ComponentModel.Browsable(true)]
        public object CheckedContent {
            // Registered without metadata, so its default is null.
            get => GetValue(CheckedContentProperty);
            set => SetValue(CheckedContentProperty, value);
        }

        /// <summary>
        ///Dependency Property für den anzuzeigenden Wert für CheckedContentAsContent
        /// </summary>
        public static readonly DependencyProperty CheckedContentAsContentProperty =
            DependencyProperty.Register("CheckedContentAsContent", typeof(bool), typeof(SiCRadioButton),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt einen Wert zurück, mit dem festgelegt werden kann, ob der CheckedContent mit dem Content gleich gesetzt wird. 
        /// Default ist true.
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, ob der CheckedContent mit dem Content gleich gesetzt wird. Default ist true.")]
        [System.ComponentModel.Browsable(true)]
        public bool CheckedContentAsContent {
            // True by default. It is only stored, so any link between CheckedContent and Content
            // is left to whatever reads it.
            get => (bool)GetValue(CheckedContentAsContentProperty);
            set => SetValue(CheckedContentAsContentProperty, value);
        }

        /// <summary>
        /// Dependency Property für den Inhalt der neben dem RadioButton angezeigt werden soll, wenn der SiCToggleButton gecheckt ist.
        /// </summary>
        public static readonly DependencyProperty ContentObjectProperty =
            DependencyProperty.Register("ContentObject", typeof(object), typeof(SiCRadioButton));

        /// <summary>
        /// The default must be written as 25.0. Registering a double property with the int 25 makes
        /// the registration throw, because the default value has to match the property type.
        /// </summary>
        public static readonly DependencyProperty ButtonSizeProperty =
            DependencyProperty.Register("ButtonSize", typeof(double), typeof(SiCRadioButton), new FrameworkPropertyMetadata(25.0));

        /// <summary>
        /// Ein optionaler Inhalt der neben dem RadioButton angezeigt oder bestimmt wird, wenn der RadioButton gecheckt ist.
        /// Achtung: IsContentObject muss true sein, damit Inhalt angezeigt wird
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt den visuellen Inhalt der neben dem RadioButton angezeigt werden soll, wenn der SiCRadioButton gecheckt ist. " +
                                           "")]
        [System.ComponentModel.Browsable(true)]
        public object ContentObject {
            // Registered without metadata, so null by default.
            get => GetValue(ContentObjectProperty);
            set => SetValue(ContentObjectProperty, value);
        }

        /// <summary>
        ///  Größe der Checkbox des RadioButtons
        /// </summary>
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description(" Gibt zurück oder setzt einen Wert, der die Groeße der Checkbox des RadioButtons angibt.")]
        [System.ComponentModel.Browsable(true)]
        public double ButtonSize {
            // 25 by default; stored only, nothing here sizes the button from it.
            get => (double)GetValue(ButtonSizeProperty);
            set => SetValue(ButtonSizeProperty, value);
        }

        /// <summary>
        /// False by default and only stored.
        /// </summary>
        public static readonly DependencyProperty IsInvertedProperty =
            DependencyProperty.Register("IsInverted", typeof(bool), typeof(SiCRadioButton),
                    new FrameworkPropertyMetadata(false));

        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Invertiert die farbe, d.h. immer weiß in Facelift.")]
        [System.ComponentModel.Browsable(true)]
        public bool IsInverted {
            get => (bool) GetValue(IsInvertedProperty);
            set => SetValue(IsInvertedProperty, value);
        }

        /// <summary>
        /// Null by default, so no second line of text is supplied unless set.
        /// </summary>
        public static readonly DependencyProperty SecondaryTextProperty =
            DependencyProperty.Register("SecondaryText", typeof(string), typeof(SiCRadioButton),
                    new FrameworkPropertyMetadata(null));
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Text in der zweiten Zeile")]
        [System.ComponentModel.Browsable(true)]
        public string SecondaryText {
            get => (string)GetValue(SecondaryTextProperty);
            set => SetValue(SecondaryTextProperty, value);
        }

        /// <summary>
        /// Wird aufgerufen wenn wir das Checked-Event auslösen.
        /// </summary>
        protected override void OnToggle() {
            // The base RadioButton.OnToggle is what sets IsChecked to true on a click. Skipping it
            // when AutoToggle is false leaves the checked state unchanged, so the button can then
            // only be checked by setting IsChecked directly. The Click event is still raised
            // either way.
            if (AutoToggle) {
                base.OnToggle();
            }
        }
    }
}
