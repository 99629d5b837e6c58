/*
 * Defines a WPF button used as an item in a context bar, carrying an icon geometry, an optional
 * label and hint, a type, a sort index and a compact-view flag. The static constructor registers
 * every dependency property and points the default style key at this class, so the look comes from
 * a style keyed by this type. When a click happens and IsHighlightOnClick is set, the button turns
 * IsColorInverted on, raises StartHighlight, then turns it off again. All of this runs in one
 * synchronous pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    ///     benutzerdefinierte Steuerelement-Klasse
    /// </summary>
    public class SiCContextBarItem : Button
    {
        #region public とprotected und private readonly fields

        /// <summary>
        /// These public property keys are assigned in the static constructor, which runs before any
        /// instance or static member is used, so the wrapper properties below always see registered
        /// keys.
        /// </summary>
        public static readonly DependencyProperty OnlyIconProperty;
        public static readonly DependencyProperty ContentGeometryProperty;
        public static readonly DependencyProperty ItemTypeProperty;
        public static readonly DependencyProperty IconTextProperty;
        public static readonly DependencyProperty IsColorInvertedProperty;
        public static readonly DependencyProperty HasHintProperty;
        public static readonly DependencyProperty HintTextProperty;

        #endregion
        #region private とprotected und privat statische fields

        /// <summary>
        /// This backs IsHighlightOnClick. It is a plain field, not a dependency property, so it
        /// starts as false and cannot be the target of a binding or a style setter.
        /// </summary>
        private bool _isHighlightOnClick;

        /// <summary>
        /// SortIndex and IsShrinked are registered with defaults 0 and false in the static
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty SortIndexProperty;
        public static readonly DependencyProperty IsShrinkedProperty;

        #endregion

        #region public とprotected Eigenschaften

        /// <summary>
        /// Defaults to false. Nothing in this class reads it, so any effect it has comes from
        /// whatever template consumes the property.
        /// </summary>
        public bool OnlyIcon
        {
            get { return (bool)GetValue(OnlyIconProperty); }
            set { SetValue(OnlyIconProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so its default is null until something sets it.
        /// </summary>
        public Geometry ContentGeometry
        {
            get { return (Geometry)GetValue(ContentGeometryProperty); }
            set { SetValue(ContentGeometryProperty, value); }
        }

        /// <summary>
        /// Defaults to Custom, the enum member with value 0.
        /// </summary>
        public SiEContextBarItemType ItemType
        {
            get { return (SiEContextBarItemType)GetValue(ItemTypeProperty); }
            set { SetValue(ItemTypeProperty, value); }
        }

        /// <summary>
        ///     Der Text nebem dem Icon
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Der Text nebem dem Icon")]
        public String IconText
        {
            // Registered with metadata that has no default value, so it starts as null.
            get { return (String)GetValue(IconTextProperty); }
            set { SetValue(IconTextProperty, value); }
        }

        /// <summary>
        ///     Gibt zurück ob die IconGeometry farbinvertiert ist
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Wenn true, wird die Farbe invertiert.")]
        public Boolean IsColorInverted
        {
            // Besides outside assignments, OnClick changes this through SetCurrentValue, which
            // leaves any binding on the property in place instead of replacing it.
            get { return (Boolean)GetValue(IsColorInvertedProperty); }
            set { SetValue(IsColorInvertedProperty, value); }
        }

        /// <summary>
        ///     Gibt zurück ob das Hint angezeigt werden soll
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Steuert ob das ContextBarItem einen Hint hat.")]
        public Boolean HasHint
        {
            get { return (Boolean)GetValue(HasHintProperty); }
            set { SetValue(HasHintProperty, value); }
        }

        /// <summary>
        ///     Der Text des Hints
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Der Text des Hints")]
        public String HintText
        {
            get { return (String)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }

        /// <summary>
        /// Getter, Setter - bestimmt ob ein Click-Event gehighlighed wird.
        /// </summary>
        public Boolean IsHighlightOnClick
        {
            // This reads the plain field, so changes raise no property-change notification.
            get { return _isHighlightOnClick; }
            set { _isHighlightOnClick = value; }
        }

        /// <summary>
        /// Gibt oder setzt den Sortierungsindex fuer das Element.
        /// </summary>
        public int SortIndex
        {
            // Defaults to 0. No code in this class orders items by it.
            get { return (int)GetValue(SortIndexProperty); }
            set { SetValue(SortIndexProperty, value); }
        }

        /// <summary>
        /// Gibt an, ob dieses Element im verkleinerten Zustand dargestellt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob das Item in der Kompaktansicht dargestellt werden soll.")]
        public Boolean IsShrinked
        {
            get { return (Boolean)GetValue(IsShrinkedProperty); }
            set { SetValue(IsShrinkedProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised only by OnStartHighlight. During a highlighting click, handlers run while
        /// IsColorInverted is still true.
        /// </summary>
        public event EventHandler StartHighlight;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Registers nine properties, all owned by this type. Registering the same name twice for
        /// this owner throws, so any new property needs a name not used here.
        /// </summary>
        static SiCContextBarItem()
        {
            OnlyIconProperty = DependencyProperty.Register("OnlyIcon", typeof(bool), typeof(SiCContextBarItem), new FrameworkPropertyMetadata(false));
            ContentGeometryProperty = DependencyProperty.Register("ContentGeometry", typeof(System.Windows.Media.Geometry), typeof(SiCContextBarItem));
            ItemTypeProperty = DependencyProperty.Register("ItemType", typeof(SiEContextBarItemType), typeof(SiCContextBarItem), new FrameworkPropertyMetadata(SiEContextBarItemType.Custom));
            IconTextProperty = DependencyProperty.Register("IconText", typeof(String), typeof(SiCContextBarItem), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            IsColorInvertedProperty = DependencyProperty.Register("IsColorInverted", typeof(Boolean), typeof(SiCContextBarItem), new FrameworkPropertyMetadata(false));

            HasHintProperty = DependencyProperty.Register("HasHint", typeof(Boolean), typeof(SiCContextBarItem), new FrameworkPropertyMetadata(false));
            HintTextProperty = DependencyProperty.Register("HintText", typeof(String), typeof(SiCContextBarItem), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            SortIndexProperty = DependencyProperty.Register("SortIndex", typeof(int), typeof(SiCContextBarItem), new FrameworkPropertyMetadata(0));
            IsShrinkedProperty = DependencyProperty.Register("IsShrinked", typeof(Boolean), typeof(SiCContextBarItem), new FrameworkPropertyMetadata(false));

            // Without this override, WPF would look up the Button style and the custom template
            // would never be applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCContextBarItem), new FrameworkPropertyMetadata(typeof(SiCContextBarItem)));
        }

        #endregion

        #region public Methoden, private und protected Methoden

        /// <summary>
        /// SiCContextBarItem.Click Ereignis auslösen
        /// </summary>
        protected override void OnClick()
        {
            // The base call raises Click and runs any Command before the highlight sequence, so
            // those handlers see IsColorInverted unchanged.
            base.OnClick();

            // The field is checked on every click, so setting IsHighlightOnClick takes effect from
            // the next click on.
            if (IsHighlightOnClick)
            {
                // Example: if IsColorInverted was true before the click, it is set to true, the
                // event fires, and it ends as false. The value after the click is always false,
                // whatever it was before.
                SetCurrentValue(SiCContextBarItem.IsColorInvertedProperty, true);
                OnStartHighlight();
                // This step runs only if every StartHighlight handler returns normally. If a
                // handler throws, IsColorInverted stays true.
                SetCurrentValue(SiCContextBarItem.IsColorInvertedProperty, false);
            }
        }

        /// <summary>
        /// Das <see cref="StartHighlight"/> Ereignis auslösen
        /// </summary>
        public void OnStartHighlight()
        {
            // With no subscribers this does nothing. It is public, so callers can raise
            // StartHighlight without a click, and in that case IsColorInverted is not touched.
            if (StartHighlight != null)
            {
                // The item itself is passed as sender with empty event data, so handlers can tell
                // which item fired.
                StartHighlight(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Enums

        /// <summary>
        /// Aufzählung der ContextBarItem Typen.
        /// </summary>
        public enum SiEContextBarItemType
        {
            /// <summary>
            /// Standarditem - Benutzerdefiniert
            /// </summary>
            Custom = 0,

            /// <summary>
            /// Zurückitem
            /// </summary>
            Back,

            /// <summary>
            /// Positivitem - Zustimmung
            /// </summary>
            Positive,

            /// <summary>
            /// Löschenitem
            /// </summary>
            TrashCan,

            /// <summary>
            /// Negativitem - Ablehnung
            /// </summary>
            Negative,

            /// <summary>
            /// Weiteritem
            /// </summary>
            Next,

            /// <summary>
            /// Weiteritem mit Label
            /// </summary>
            NextWithLabel,

            /// <summary>
            /// Kopierenitem
            /// </summary>
            Copy,

            /// <summary>
            /// Verschiebenitem
            /// </summary>
            Move,

            /// <summary>
            /// Scanneritem
            /// </summary>
            Scan
        }
        #endregion
    }
}
