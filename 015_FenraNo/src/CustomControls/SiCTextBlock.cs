/*
 * Extends the WPF TextBlock with four behaviours: it dims itself to DisabledOpacity while disabled
 * by coercing Opacity, it builds Text from StringFormat and StringFormatArg, it turns the small
 * markup in EvaluatedText into Bold, Italic, Underline and hyperlink inlines, and it shortens file
 * paths in the middle when resized. The opacity coercion keeps the base value in _oldOpacity while
 * dimmed and gives it back on re-enable. Loaded and Unloaded subscribe and unsubscribe the
 * font-size watcher and the culture-change handler as a pair. Mouse presses on generated
 * hyperlinks are passed on through the Hyperlink_PreviewMouseDown event.
 */
using FenraNo.Manager;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Xml;

namespace FenraNo.CustomControls
{
    //Vom normalen TextBlock ererbende Klasse
    public class SiCTextBlock : TextBlock
    {
        #region Local Member Variables

        /// <summary>
        /// Opacity in effect before DisabledOpacity was substituted; null whenever no substitution
        /// is pending, so re-enabling only restores a value when one was actually replaced.
        /// </summary>
        private double? _oldOpacity;
        /// <summary>
        /// Resource keys of the hyperlink base styles that EvaluateText looks up through
        /// Application.Current, one for the default look and one for the Fluent look.
        /// </summary>
        private static readonly string _defaultDeepLinkStyle = "DefaultDeepLinkStyle";
        private static readonly string _fluentDeepLinkStyle = "FluentDeepLinkStyle";

        #endregion

        #region Public Properties & Events

        #region DisabledOpacity

        /// <summary>
        /// The DependencyProperty for the DisabledOpacity property.
        /// </summary>
        public static readonly DependencyProperty DisabledOpacityProperty =
            DependencyProperty.Register("DisabledOpacity", typeof(double), typeof(SiCTextBlock),
            new FrameworkPropertyMetadata(1.0, DisabledOpacityPropertyChanged));

        /// <summary>
        /// Gibt zurück oder setzt die Opacity, die gesetzt werden soll, wenn der <c>SiCTextBlock</c> IsEnabled=false gesetzt hat.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description(@"Gibt zurück oder setzt die Opacity, die gesetzt werden soll, wenn der SiCTextBlock IsEnabled=false gesetzt hat.")]
        public double DisabledOpacity
        {
            get { return (double)GetValue(DisabledOpacityProperty); }
            set { SetValue(DisabledOpacityProperty, value); }
        }

        /// <summary>
        /// Re-runs the Opacity coercion so that a new DisabledOpacity shows at once on a control
        /// that is already disabled.
        /// </summary>
        private static void DisabledOpacityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = sender as SiCTextBlock;
            if (textBlock != null)
            {
                //Opacity muss neu berechnet werden
                textBlock.CoerceValue(UIElement.OpacityProperty);
            }
        }

        /// <summary>
        /// Coercion callback for Opacity. While disabled it returns DisabledOpacity in place of the
        /// base value when the stacking rules allow it. Once enabled again it returns the value
        /// saved in _oldOpacity, not baseValue, and clears the saved value.
        /// </summary>
        private static object OpacityPropertyCoerceValue(DependencyObject d, object baseValue)
        {
            var textBlock = d as SiCTextBlock;
            var opacity = (double)baseValue;

            if (textBlock != null)
            {
                if (!textBlock.IsEnabled)
                {
                    // The visual parent is null before the control is in the visual tree, so the
                    // Loaded handler coerces once more after the parent is known.
                    var parent = VisualTreeHelper.GetParent(textBlock) as UIElement;
                    var preventVisualEnabledStacking =
                        (bool)textBlock.GetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty);
                    bool apply = false;
                    // Dims when the parent is still enabled, meaning the control itself was
                    // disabled, or when stacking prevention is off. Example: the flag is true and
                    // the parent is disabled, so the disabled state came from above and no extra
                    // dimming is added.
                    if ((parent != null && parent.IsEnabled) || !preventVisualEnabledStacking)
                    {
                        apply = true;
                    }

                    // A ContentPresenter parent whose own PreventVisualEnabledStacking is true
                    // overrides the decision above and suppresses the dimming.
                    if (parent != null && parent is ContentPresenter && (bool)parent.GetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty))
                    {
                        apply = false;
                    }

                    if (apply)
                    {
                        // baseValue is the uncoerced value, so repeated coercions while disabled
                        // keep overwriting this with the base opacity and never with
                        // DisabledOpacity.
                        textBlock._oldOpacity = opacity;
                        opacity = textBlock.DisabledOpacity;
                    }
                }
                else if (textBlock._oldOpacity != null)
                {
                    opacity = textBlock._oldOpacity.Value;
                    textBlock._oldOpacity = null;
                }
            }

            return opacity;
        }

        /// <summary>
        /// IsEnabled is overridden with this callback in the static constructor; each enable or
        /// disable change re-runs the Opacity coercion above.
        /// </summary>
        private static void IsEnabledPropertyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = sender as SiCTextBlock;
            if (textBlock != null)
            {
                //Opacity muss neu berechnet werden
                textBlock.CoerceValue(UIElement.OpacityProperty);
            }
        }

        #endregion

        #region StringFormat

        /// <summary>
        /// The DependencyProperty for the <c>StringFormat</c> property.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.Register("StringFormat", typeof(string), typeof(SiCTextBlock),
            new FrameworkPropertyMetadata(null, StringFormatPropertyChanged));

        /// <summary>
        /// Ein String mit einem Platzhalter ("{0}") an dessen Stelle der Inhalt der Property <c>Text</c> eingefügt wird.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description(@"Ein String mit einem Platzhalter (""{0}"") an dessen Stelle der Inhalt der Property <c>Text</c> eingefügt wird.")]
        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        /// <summary>
        /// Only a non-null new format triggers a refresh, so setting StringFormat back to null
        /// leaves the current Text as it is.
        /// </summary>
        private static void StringFormatPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = sender as SiCTextBlock;
            if (textBlock != null && args.NewValue != null)
            {
                RefreshFormattedText(textBlock);
            }
        }
        #endregion
        #region StringFormatArg

        /// <summary>
        /// The DependencyProperty for the <c>StringFormatArg</c> property.
        /// </summary>
        public static readonly DependencyProperty StringFormatArgProperty =
             DependencyProperty.Register("StringFormatArg", typeof(string), typeof(SiCTextBlock),
             new FrameworkPropertyMetadata(null, StringFormatArgPropertyChanged));

        /// <summary>
        /// String zum Einfügen anstelle des Platzhalters in <c>StringFormat</c>.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description(@"String zum Einfügen anstelle des Platzhalters in <c>StringFormat</c>.")]
        public string StringFormatArg
        {
            get { return (string)GetValue(StringFormatArgProperty); }
            set { SetValue(StringFormatArgProperty, value); }
        }

        /// <summary>
        /// As with StringFormat, a null argument leaves Text untouched. After the refresh the new
        /// Text is scanned for line breaks.
        /// </summary>
        private static void StringFormatArgPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = sender as SiCTextBlock;
            if (textBlock != null && args.NewValue != null)
            {
                RefreshFormattedText(textBlock);
                // The "\n" test also catches "\r\n" and bare line feeds. This callback only ever
                // sets the flag to true; it never clears it.
                if (textBlock.Text.Contains(Environment.NewLine) || textBlock.Text.Contains("\n"))
                    textBlock.SetCurrentValue(SiCTextBlock.ContainsLineBreakProperty, true);
            }
        }
        #endregion

        #region EvaluatedText

        /// <summary>
        /// Default is string.Empty, so a fresh control starts with no markup; the change callback
        /// ignores null values.
        /// </summary>
        public static readonly DependencyProperty EvaluatedTextProperty =
                DependencyProperty.Register("EvaluatedText", typeof(string), typeof(SiCTextBlock), new FrameworkPropertyMetadata(string.Empty, OnEvaluatedTextChanged));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("EvaluatedText wird vor der Verwendung auf enthaltene Tags kontrolliert. Die Muster werden ersetzt und das Ergebnis wird der lokalen Inline-Collection hinzugefügt.")]
        public string EvaluatedText
        {
            get { return (string)GetValue(EvaluatedTextProperty); }
            set { SetValue(EvaluatedTextProperty, value); }
        }

        /// <summary>
        /// Replaces all inlines with the single Span that Process builds, and resets
        /// IsTrimmedInMiddle so the SizeChanged handler may shorten the new text again.
        /// </summary>
        private static void OnEvaluatedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as SiCTextBlock;
            if (textBlock != null && textBlock.EvaluatedText != null)
            {
                textBlock.Inlines.Clear();
                var inline = textBlock.Process(textBlock.EvaluatedText);
                textBlock.Inlines.Add(inline);
                textBlock.IsTrimmedInMiddle = false;
            }
        }

        #endregion

        #region AllowToolTip

        /// <summary>
        /// The DependencyProperty for the AllowToolTip property.
        /// </summary>
        public static readonly DependencyProperty AllowToolTipProperty =
            DependencyProperty.Register("AllowToolTip", typeof(bool), typeof(SiCTextBlock),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Wenn False, dann gibt es kein Tooltip auch wenn es getrimmed ist.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description(@"Wenn False, dann gibt es kein Tooltip auch wenn es getrimmed ist.")]
        public bool AllowToolTip
        {
            get { return (bool)GetValue(AllowToolTipProperty); }
            set { SetValue(AllowToolTipProperty, value); }
        }
        #endregion

        #region ContainsLineBreak

        /// <summary>
        /// The DependencyProperty for the ContainsLineBreak property.
        /// </summary>
        public static readonly DependencyProperty ContainsLineBreakProperty =
            DependencyProperty.Register("ContainsLineBreak", typeof(bool), typeof(SiCTextBlock),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Flag, das angibt, ob der Text einen manuellen Zeilenumbruch beinhaltet.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description(@"Gibt an, ob der Text einen manuellen Zeilenumbruch beinhaltet.")]
        public bool ContainsLineBreak
        {
            // Set to true by StringFormatArgPropertyChanged when the formatted Text holds a line
            // feed.
            get { return (bool)GetValue(ContainsLineBreakProperty); }
            set { SetValue(ContainsLineBreakProperty, value); }
        }
        #endregion

        #region TrimmFilePathInMiddle
        /// <summary>
        /// The DependencyProperty for the TrimmFilePathInMiddle property.
        /// </summary>
        public static readonly DependencyProperty TrimmFilePathInMiddleProperty =
            DependencyProperty.Register("TrimmFilePathInMiddle", typeof(bool), typeof(SiCTextBlock),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// When true, the SizeChanged handler shortens the path held in EvaluatedText to its first
        /// two and last two segments.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description(@"Steuert ob der Text in der Mitte getrimmt werden soll.")]
        public bool TrimmFilePathInMiddle
        {
            get { return (bool)GetValue(TrimmFilePathInMiddleProperty); }
            set { SetValue(TrimmFilePathInMiddleProperty, value); }
        }
        #endregion

        #region IsTrimmedInMiddle
        /// <summary>
        /// Set by the SizeChanged handler after shortening and reset by a change of EvaluatedText;
        /// while true, further size changes do not trim again.
        /// </summary>
        public static readonly DependencyProperty IsTrimmedInMiddleProperty =
    DependencyProperty.Register("IsTrimmedInMiddle", typeof(bool), typeof(SiCTextBlock),
    new FrameworkPropertyMetadata(false));

        [Browsable(true), Category("Evvovik"), Description(@"Gibt zurück ob der Text in der Mitte getrimmt wurde")]
        public bool IsTrimmedInMiddle
        {
            get { return (bool)GetValue(IsTrimmedInMiddleProperty); }
            set { SetValue(IsTrimmedInMiddleProperty, value); }
        }
        #endregion

        #endregion
        #region Constructors

        /// <summary>
        /// ShowOnDisabled lets tooltips appear even while the control is disabled and dimmed. The
        /// Loaded and Unloaded handlers attach and detach the font-size and culture subscriptions.
        /// </summary>
        public SiCTextBlock()
        {
            ToolTipService.SetShowOnDisabled(this, true);
            Loaded += SiCTextBlock_Loaded;
            Unloaded += SiCTextBlock_Unloaded;
            SizeChanged += SiCTextBlock_SizeChanged;
        }

        /// <summary>
        /// Points the default style key at this type so its own theme style applies. It also
        /// attaches the Opacity coercion and the IsEnabled change callback that together carry out
        /// the disabled dimming.
        /// </summary>
        static SiCTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCTextBlock), new FrameworkPropertyMetadata(typeof(SiCTextBlock)));
            UIElement.OpacityProperty.OverrideMetadata(typeof(SiCTextBlock), new FrameworkPropertyMetadata(null, OpacityPropertyCoerceValue));
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(SiCTextBlock), new FrameworkPropertyMetadata(IsEnabledPropertyPropertyChanged));
        }

        #region Even Handlers

        /// <summary>
        /// With placeholders, Text becomes string.Format(StringFormat, StringFormatArg); for
        /// example "Datei: {0}" with "a.txt" gives "Datei: a.txt". Without placeholders, Text is
        /// the argument alone. Only one argument is passed, so a placeholder such as {1} makes
        /// string.Format throw a FormatException. SetCurrentValue leaves any binding on Text in
        /// place.
        /// </summary>
        private static void RefreshFormattedText(SiCTextBlock element)
        {
            if (!string.IsNullOrWhiteSpace(element.StringFormat) && element.StringFormat.ContainsPlaceholders())
            {
                //Prüfen, ob ein Platzhalter in StringFormat enthalten ist
                element.SetCurrentValue(TextBlock.TextProperty, string.Format(element.StringFormat, element.StringFormatArg));
            }
            else
            {
                element.SetCurrentValue(TextBlock.TextProperty, element.StringFormatArg);
            }
        }

        #endregion
        #endregion

        #region String Processing and Event Handler
        /// <summary>
        /// Wraps the markup in an &lt;xml&gt; root so that plain text and several sibling tags
        /// parse as one document. On an XmlException, such as from an unclosed &lt;b&gt;, the whole
        /// raw string is added as plain text with no formatting.
        /// </summary>
        private Inline Process(string value)
        {
            XmlDocument doc = new XmlDocument();
            var span = new Span();
            string xml = @"<xml>" + value + @"</xml>";
            try
            {
                // Each "&" is escaped so bare ampersands parse; an entity already written as
                // "&lt;" therefore shows literally as "&lt;". ChildNodes[0] is the <xml> root,
                // because no declaration comes before it.
                doc.LoadXml(xml.Replace("&", "&amp;"));
                InternalProcess(span, doc.ChildNodes[0]);
            }
            catch (XmlException)
            {
                span.Inlines.Add(value);
            }
            return span;
        }

        /// <summary>
        /// Walks the node's children in document order and appends to span. Text nodes become Runs,
        /// and elements recurse into a fresh Span that is then wrapped. Whitespace-only text
        /// between tags is not an XmlText node, so it adds nothing.
        /// </summary>
        private void InternalProcess(Span span, XmlNode xmlNode)
        {
            foreach (XmlNode node in xmlNode)
            {
                if (node is XmlText)
                    span.Inlines.Add(new Run(node.InnerText));

                // Tag names are matched case-insensitively after ToUpperInvariant, so <b>, <B> and
                // <bold> all produce Bold.
                if (node is XmlElement)
                    switch (node.Name.ToUpperInvariant())
                    {
                        case "B":
                        case "BOLD":
                            Span bold_span = new Span();
                            InternalProcess(bold_span, node);
                            Bold bold = new Bold(bold_span);
                            span.Inlines.Add(bold);
                            break;
                        case "I":
                        case "ITALIC":
                            Span italic_span = new Span();
                            InternalProcess(italic_span, node);
                            Italic italic = new Italic(italic_span);
                            span.Inlines.Add(italic);
                            break;
                        case "U":
                        case "UNDERLINE":
                            Span underline_span = new Span();
                            InternalProcess(underline_span, node);
                            Underline underline = new Underline(underline_span);
                            span.Inlines.Add(underline);
                            break;
                        // Links read "ref" first and fall back to "href". Without either, the
                        // content is added as a plain Span with no hyperlink.
                        case "A":
                        case "LINK":
                            Span link_span = new Span();
                            InternalProcess(link_span, node);
                            var xmlAttribute = node.Attributes["ref"];
                            if (xmlAttribute == null)
                                xmlAttribute = node.Attributes["href"];
                            if (xmlAttribute != null)
                            {
                                // Standardstyle für Deeplink
                                double iconPathScale = 0.8;
                                Thickness iconMargin = new Thickness(0, 0, 0, 0);
                                string deepLinkStyleName = _defaultDeepLinkStyle;

                                // Outerborder für Hoverstyle beim Fluent-Style
                                Border outerBorder = null;
                                SiCTextBlock textBlockBorder = null;

                                // In the Fluent style the link is wrapped in a Border holding a
                                // nested SiCTextBlock. The border's negative margins
                                // (-10,-8,-10,-6) and the inner margins (10,8,10,6) cancel out, so
                                // the background area extends past the link while the text stays
                                // in place.
                                if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
                                {
                                    iconPathScale = 0.9;
                                    iconMargin = new Thickness(0, 0, 0, -2);
                                    deepLinkStyleName = _fluentDeepLinkStyle;
                                    outerBorder = new Border();
                                    outerBorder.Margin = new Thickness(-10, -8, -10, -6);
                                    textBlockBorder = new SiCTextBlock();
                                    textBlockBorder.Margin = new Thickness(10, 8, 10, 6);
                                }

                                EvaluateText(span, link_span, xmlAttribute, iconPathScale, iconMargin, deepLinkStyleName, outerBorder, textBlockBorder);
                            }
                            else span.Inlines.Add(link_span);
                            break;
                        // Unknown tags keep their content, including nested formatting, but add no
                        // formatting of their own.
                        default:
                            Span default_span = new Span();
                            InternalProcess(default_span, node);
                            span.Inlines.Add(default_span);
                            break;
                    }
            }
        }

        /// <summary>
        /// Builds one hyperlink for a link tag, with an optional icon, and appends it to span. When
        /// the Fluent style is current, outerBorder and textBlockBorder must be non-null, as the
        /// Fluent branch in InternalProcess ensures.
        /// </summary>
        private void EvaluateText(Span span, Span linkSpan, XmlAttribute refAttribute, double iconPathScale, Thickness iconMargin, string deepLinkStyleName, Border outerBorder, SiCTextBlock textBlockBorder)
        {
            SiCHyperlink siCHyperlink = new SiCHyperlink();

            // Holen des Default-Styles für den Deep-Link und anpassen.
            if (Application.Current.TryFindResource(deepLinkStyleName) is Style deepLinkStyle)
            {
                // Neuer Hyperlink-Style mit angepasstem Setter für das Setzen der Schriftfarbe
                Binding triggerSourceBinding = new Binding("Foreground") { Source = this };
                // The derived style is based on the found deep-link style and binds Foreground to
                // this text block, so the link colour follows the surrounding text. If the style
                // resource is missing, the hyperlink keeps its default style.
                Style style = new Style(typeof(SiCHyperlink), deepLinkStyle);
                style.Setters.Add(new Setter(Control.ForegroundProperty, triggerSourceBinding));
                siCHyperlink.Style = style;
            }

            // Das Path-Element, das für das Zeichnen des DeepLinks verwendet wird
            Path path = new Path();

            // Path-Element wird gezeichnet => Anpassung an Fontsize
            path.Height = (this.FontSize * iconPathScale);
            // The icon height scales with the font; at FontSize 12 it is 12 × 0.8 = 9.6 in the
            // default style and 12 × 0.9 = 10.8 in Fluent.
            path.Margin = iconMargin;
            path.Stretch = Stretch.Uniform;

            // StreamGeometry für das Zeichnen des DeepLinks holen
            StreamGeometry streamGeometry = new StreamGeometry();
            // If the "FLAT_DeepLink" geometry resource is not found, the link is built without an
            // icon.
            streamGeometry = Application.Current.TryFindResource("FLAT_DeepLink") as StreamGeometry;
            Border border = new Border();

            // Sofern die Geometrie für den DeepLink gefunden wurde, wird das Path-Element dem Borderobjekt als Child hinzugefügt
            if (streamGeometry != null)
            {
                path.Data = streamGeometry;
                // A Transparent background, unlike a null one, makes the whole border area respond
                // to mouse hits.
                border.Background = Brushes.Transparent;
                border.Child = path;
            }
            // Bindung von SiCHyperlink.Foreground auf Border.Child.Fill-Template
            if (streamGeometry != null)
            {
                Binding foregroundBinding = new Binding("Foreground") { Source = siCHyperlink };
                // The icon's Fill follows the hyperlink's Foreground, so the icon and the link
                // text change colour together.
                path.SetBinding(Shape.FillProperty, foregroundBinding);

                // Im Fluent-Style wird das Icon dem Element "textBlockBorder" hinzugefügt
                if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
                {
                    // In Fluent the icon sits in the inner text block in front of the hyperlink,
                    // followed by three spaces. Otherwise it goes inside the hyperlink, followed
                    // by one space.
                    textBlockBorder.Inlines.Add(border);
                    textBlockBorder.Inlines.Add("   ");
                }
                else
                {
                    siCHyperlink.Inlines.Add(border);
                    siCHyperlink.Inlines.Add(" ");
                }
            }

            // Hyperlink-Target setzen
            siCHyperlink.Target = refAttribute.Value;
            // EventHandler on PreviewMouseDown    
            siCHyperlink.PreviewMouseDown += OnHyperlink_PreviewMouseDown;

            // The link text is added after the icon, so the icon always comes first.
            siCHyperlink.Inlines.Add(linkSpan);

            // Im Fluent-Style wird der Hintergrund über ein Datenbinding aus der Eigenschaft "BackgroundColor" des SiCHyperlink-Objekts gesetzt.
            if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
            {
                // The outer border's background follows the hyperlink's BackgroundColor property.
                // Only the outer border is added to span, and the hyperlink is nested inside it.
                Binding backgroundBinding = new Binding("BackgroundColor") { Source = siCHyperlink };
                outerBorder.SetBinding(Control.BackgroundProperty, backgroundBinding);
                textBlockBorder.Inlines.Add(siCHyperlink);
                outerBorder.Child = textBlockBorder;
                span.Inlines.Add(outerBorder);
            }
            else span.Inlines.Add(siCHyperlink);
        }

        /// <summary>
        /// Fonts below 10 switch to Display formatting for sharper small text. This method only
        /// ever sets Display, so a later increase to 10 or more leaves Display in place.
        /// </summary>
        private void UpdateTextFormattingMode()
        {
            if (this.FontSize < 10)
            {
                TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            }
        }

        /// <summary>
        /// Coerces Opacity again now that the visual parent exists, so the stacking rules can see
        /// it. The font-size watcher and the static culture event both keep a reference to this
        /// control, which is why Unloaded removes both.
        /// </summary>
        private void SiCTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            CoerceValue(UIElement.OpacityProperty);

            DependencyPropertyDescriptor
             .FromProperty(TextBlock.FontSizeProperty, typeof(SiCTextBlock))
             .AddValueChanged(this, SiCTextBlock_FontsizeChanged);

            UpdateTextFormattingMode();

            SiCLanguageManager.CultureChanged += SiCLanguageManager_CultureChanged;
        }

        private void SiCTextBlock_Unloaded(object sender, RoutedEventArgs e)
        {
            SiCLanguageManager.CultureChanged -= SiCLanguageManager_CultureChanged;
            DependencyPropertyDescriptor
                .FromProperty(TextBlock.FontSizeProperty, typeof(SiCTextBlock))
                .RemoveValueChanged(this, SiCTextBlock_FontsizeChanged);
        }

        /// <summary>
        /// Re-reads the Text binding so that culture-dependent sources or converters produce text
        /// for the new culture. With no binding on Text, nothing happens.
        /// </summary>
        private void SiCLanguageManager_CultureChanged(object sender, CultureChangeEventArgs e)
        {
            //für den Fall, dass sich die Kultur ändert - aktualisiert den Anzeigetext des Textfeldes
            var expression = this.GetBindingExpression(TextBlock.TextProperty);
            expression?.UpdateTarget();
        }

        /// <summary>
        /// Runs only once per EvaluatedText value, guarded by IsTrimmedInMiddle. The first "..."
        /// plus the character after it is removed before splitting. Example:
        /// "C:\Daten\Projekte\Kunde\Berichte\bericht.pdf" has 6 segments and becomes
        /// "C:\Daten\...\Berichte\bericht.pdf". Paths with 4 segments or fewer stay as they are.
        /// </summary>
        private void SiCTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (TrimmFilePathInMiddle)
            {
                if (DesiredSize.Width < ActualWidth && !IsTrimmedInMiddle)
                {
                    char separatorChar_ = System.IO.Path.DirectorySeparatorChar;
                    string text_ = EvaluatedText;
                    int index_ = text_.IndexOf("...");
                    if (index_ > 0)
                    {
                        text_ = text_.Remove(index_, 4);
                        text_ = text_.Trim();
                    }
                    string[] paths_ = text_.Split(separatorChar_);
                    //Anforderung Trimming: max. 5 Segmente (Freigabe / … / Verzeichnis / Directory / Dateiname) ist noch ganz o.k.
                    if (paths_.Length > 4)
                    {
                        // Assigning Text replaces the inlines built from EvaluatedText, so any
                        // markup formatting is lost in the shortened form.
                        this.Text = paths_[0] + separatorChar_.ToString() + paths_[1] + separatorChar_.ToString() //Die ersten beiden Segmente
                                    + @"..." + separatorChar_.ToString() //Kürzungszeichen
                                    + paths_[paths_.Length - 2] + separatorChar_.ToString() //Vorletztes Segment - das übergeordnete Verzeichnis
                                    + paths_[paths_.Length - 1]; //Letztes Segment - der Dateiname
                        IsTrimmedInMiddle = true;
                    }
                }
            }
        }

        /// <summary>
        /// Watched through the DependencyPropertyDescriptor that is registered in Loaded.
        /// </summary>
        private void SiCTextBlock_FontsizeChanged(object sender, EventArgs e)
        {
            UpdateTextFormattingMode();
        }

        //Address the event for the Hyperlink_PreviewMouseDown event
        public event EventHandler<EventArgs> Hyperlink_PreviewMouseDown;

        //Raise the Hyperlink PreviewMouseDown event
        protected virtual void OnHyperlink_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // Raises the event with the SiCHyperlink as sender, not this control. With no
            // subscribers, nothing happens.
            if (Hyperlink_PreviewMouseDown != null)
                Hyperlink_PreviewMouseDown(sender, e);
        }


        #endregion
    }
}
