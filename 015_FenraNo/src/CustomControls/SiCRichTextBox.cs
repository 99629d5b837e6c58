/*
 * Extends the WPF RichTextBox so its content is driven by a plain-text Text property in which
 * links appear as bare http or https addresses or as [[address|label]] markup. Setting Text
 * rebuilds the document, and when detection is on, DetectURLs turns each valid address into a
 * SiCHyperlink that shows only its label and records the link's displayed-text index in
 * _presentHyperlinks. Typing restarts a one-second timer. On its tick, UpdateText shifts those
 * indexes by the length change and ProcessTextWithHyperLinks writes markup back into Text, which
 * triggers a fresh rebuild. Caret placement relies on currentTP and endTP captured before each
 * edit.
 */
namespace FenraNo.CustomControls
{
    using Commands;
    using Manager;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    /// <summary>
    /// RichTextbox für SVT
    /// </summary>
    [TemplatePart(Name = TemplatePartNameDeleteButton, Type = typeof(Button))]
    public class SiCRichTextBox : RichTextBox
    {
        #region Fields

        /// <summary>
        /// Defaults to SiEStylePatternRichTextBox.Default; nothing in this class reads it, so only
        /// styles or templates can react to it.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEStylePatternRichTextBox), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(SiEStylePatternRichTextBox.Default, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Recomputed on every run of OnTextPropertyChanged from the document itself, not from
        /// Text. It is true when the document has no blocks or when its first and last insertion
        /// positions coincide.
        /// </summary>
        public static readonly DependencyProperty IsEmptyProperty = DependencyProperty.Register("IsEmpty", typeof(bool), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Copied onto each SiCHyperlink when DetectURLs creates it, and only if it is non-null.
        /// Changing it later reaches existing links only after the next rebuild of the document.
        /// </summary>
        public static readonly DependencyProperty HyperlinkCommandProperty = DependencyProperty.Register("HyperlinkCommand", typeof(ICommand), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// When true, DetectURLs binds each new link's colours, decorations and font weight to the
        /// Hyperlink* properties below through SetHyperlinkBindings. When false, no such bindings
        /// are set.
        /// </summary>
        public static readonly DependencyProperty UseHyperlinkStylePropertiesProperty = DependencyProperty.Register("UseHyperlinkStyleProperties", typeof(bool), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Written by AddEditHyperLink with the result of TryGetHyperlink for the address typed
        /// into the dialog. Once processLinks is set, it decides whether markup for the new link is
        /// written at all.
        /// </summary>
        public static readonly DependencyProperty IsValidLinkProperty = DependencyProperty.Register("IsValidLink", typeof(bool), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Binding source for SiCHyperlink.ForegroundColorProperty, used only while
        /// UseHyperlinkStyleProperties is true. The same holds for the pressed, mouse-over,
        /// decoration and font-weight properties that follow.
        /// </summary>
        public static readonly DependencyProperty HyperlinkForegroundColorProperty = DependencyProperty.Register("HyperlinkForegroundColor", typeof(Brush), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty HyperlinkPressedForegroundColorProperty = DependencyProperty.Register("HyperlinkPressedForegroundColor", typeof(Brush), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty HyperlinkMouseOverForegroundColorProperty = DependencyProperty.Register("HyperlinkMouseOverForegroundColor", typeof(Brush), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The default is taken from Inline.TextDecorationsProperty, so a bound link falls back to
        /// the inline default until a value is set.
        /// </summary>
        public static readonly DependencyProperty HyperlinkTextDecorationsProperty = DependencyProperty.Register("HyperlinkTextDecorations", typeof(TextDecorationCollection), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(Inline.TextDecorationsProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// The default is the TextElement font weight default, for the same fallback reason.
        /// </summary>
        public static readonly DependencyProperty HyperlinkFontWeightProperty = DependencyProperty.Register("HyperlinkFontWeight", typeof(FontWeight), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(TextElement.FontWeightProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Only stored; nothing in this class reads Watermark or ShowWatermark.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Zero or less disables the limit. With a positive value, OnPreviewKeyDown blocks every
        /// key except Backspace once the untrimmed document text is longer than the limit, and
        /// UpdateTextChanged cuts the trimmed text to the limit. Example: with MaxLength 5,
        /// document text "abcdefg" becomes Text "abcde".
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty ShowWatermarkProperty = DependencyProperty.Register("ShowWatermark", typeof(bool), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Holds the source form of the content, including [[address|label]] markup. Every change
        /// runs TextPropertyChanged, which rebuilds the whole document from it.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(string.Empty, TextPropertyChanged));

        /// <summary>
        /// Toggling it re-runs OnTextPropertyChanged when the document has content. Turning it off
        /// therefore replaces links with the plain Text, and turning it on detects them again.
        /// </summary>
        public static readonly DependencyProperty IsHyperlinkDetectionEnabledProperty = DependencyProperty.Register("IsHyperlinkDetectionEnabled", typeof(bool), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(false, IsHyperlinkDetectionEnabledPropertyChanged));

        /// <summary>
        /// Set from IsCursorOnHyperLink on key up, mouse capture and focus. AddEditHyperLink uses
        /// it to choose between editing and adding.
        /// </summary>
        public static readonly DependencyProperty IsHyperLinkProperty = DependencyProperty.Register("IsHyperLink", typeof(bool), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsOnFocusProperty = DependencyProperty.Register("IsOnFocus", typeof(bool), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Written only by UpdateIsSingleLineTextWrapped on SizeChanged, hence the private setter.
        /// </summary>
        public static readonly DependencyProperty IsSingleLineTextWrappedProperty = DependencyProperty.Register("IsSingleLineTextWrapped", typeof(bool), typeof(SiCRichTextBox), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Looked up in OnApplyTemplate; a template without a Button of this name simply gets no
        /// delete behaviour.
        /// </summary>
        private const string TemplatePartNameDeleteButton = "PART_DeleteButton";

        /// <summary>
        /// Kept so OnApplyTemplate can detach the Click handler from the previous template's button
        /// before wiring the new one.
        /// </summary>
        private Button _currentDeleteButton;

        /// <summary>
        /// Backing fields for LinkCommand and UnLinkCommand. Each is created on first read unless a
        /// setter already supplied a command.
        /// </summary>
        private ICommand _linkCommand;

        private ICommand _unlinkCommand;

        /// <summary>
        /// Caret target as a plain-text character index, handed to SetCursorIndex at the end of
        /// OnTextPropertyChanged. While the document has content, that method recomputes it from
        /// currentTP and endTP just before use.
        /// </summary>
        private int textPointerOffset;

        /// <summary>
        /// Document text length captured at the first key of a typing burst. UpdateText subtracts
        /// the current length from it to shift the stored link indexes.
        /// </summary>
        private int delayedPrevioustextLength;

        /// <summary>
        /// Plain-text caret index captured before a key is applied, or the label end captured
        /// before a link is written. Together with endTP it places the caret after a rebuild.
        /// </summary>
        private int currentTP;

        /// <summary>
        /// Total plain-text length captured together with currentTP. After a rebuild, the caret
        /// goes to currentTP plus the growth of the text. Example: caret 5 in 20 characters, then
        /// 23 characters, gives index 8.
        /// </summary>
        private int endTP;

        /// <summary>
        /// Number of keys counted since the last delayed update. Zero marks the start of a burst,
        /// and OnDelayedTextChanged resets it.
        /// </summary>
        private int noChar;

        /// <summary>
        /// Added to the text-before length when ExecuteUnLinkCommand and AddEditHyperLink compute
        /// textPointerOffset.
        /// </summary>
        private static int textStartOffest = 2;

        /// <summary>
        /// Multiplied by the number of links found before the edited one and then doubled in the
        /// same offset arithmetic. AddEditHyperLink also adds it once for the new link.
        /// </summary>
        private static int textLabelOffest = 3;

        /// <summary>
        /// Static, so shared by all instances. It is true while UpdateText runs, and during that
        /// time OnPreviewKeyDown swallows every non-arrow key of any instance.
        /// </summary>
        private static bool updatingLinks = false;

        /// <summary>
        /// Static and shared. It is set true at the end of every DetectURLs run and never cleared
        /// here. Until it is set, AddEditHyperLink splices markup directly; afterwards it rebuilds
        /// the surrounding text through ProcessTextWithHyperLinks.
        /// </summary>
        private static bool processLinks = false;

        /// <summary>
        /// Counts the labelless links MatchHyperlink has met. DetectURLs compares it with the
        /// number of such entries to decide whether to add 3 to textPointerOffset. It is reset
        /// before the rebuilds in ExecuteUnLinkCommand and AddEditHyperLink.
        /// </summary>
        private int numberOfFoundLinksWithoutLabel;

        /// <summary>
        /// One entry per detected link, in detection order: the index where the link starts in the
        /// displayed text, its label, its address and its inline. DetectURLs refills it from
        /// scratch, and OnTextPropertyChanged clears it when the document is empty.
        /// </summary>
        private List<HyperLinkdData> _presentHyperlinks = new List<HyperLinkdData>();

        /// <summary>
        /// Debounce timer, created in InitializeDelayedTextChangedEvent and restarted on each
        /// counted key.
        /// </summary>
        private DispatcherTimer delayedTextChangedTimer;

        private string _selectedLabel = string.Empty;

        /// <summary>
        /// Arrow keys bypass OnPreviewKeyDown entirely: they are neither limited by MaxLength nor
        /// swallowed during UpdateText.
        /// </summary>
        private HashSet<Key> arrowKeys = new HashSet<Key>() { Key.Up, Key.Down, Key.Left, Key.Right };

        /// <summary>
        /// These keys do not count as a change and do not restart the delayed update timer, though
        /// they still refresh currentTP and endTP.
        /// </summary>
        private HashSet<Key> shiftControlKeys = new HashSet<Key>() { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl };

        private string delayedPreviousTextBefore = string.Empty;

        /// <summary>
        /// Instance lock taken by UpdateText around its read-modify-write of Text.
        /// </summary>
        private object lockOnText = new object();

        #endregion Fields

        /// <summary>
        /// Static constructor.
        /// </summary>
        static SiCRichTextBox()
        {
            // Makes the theme style keyed by SiCRichTextBox apply instead of the RichTextBox
            // style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCRichTextBox), new FrameworkPropertyMetadata(typeof(SiCRichTextBox)));
            CommandManager.RegisterClassCommandBinding(typeof(SiCRichTextBox), new CommandBinding(ApplicationCommands.Undo, DoUndo));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SiCRichTextBox()
            : base()
        {
            // The wrap state is re-measured after every size change.
            this.SizeChanged += UpdateIsSingleLineTextWrapped;
            // Every content change passes through the MaxLength truncation in UpdateTextChanged.
            this.TextChanged += UpdateTextChanged;
        }

        #region Properties

        /// <summary>
        /// Gets or sets den Text für den RichTextBox Paragraphen.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Der Text für den RichTextBox Paragraphen.")]
        public string Text
        {
            // Setting this from code or a binding rebuilds the document through
            // TextPropertyChanged. The delayed update, focus loss, link commands and delete button
            // all write rebuilt text back through this setter.
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets StylePattern.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das visuelle Pattern welches diese SiCRichTextBox annehmen soll.")]
        public SiEStylePatternRichTextBox StylePattern
        {
            get { return (SiEStylePatternRichTextBox)this.GetValue(StylePatternProperty); }
            set { this.SetValue(StylePatternProperty, value); }
        }

        /// <summary>
        /// Gets or sets IsEmpty.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob die RichTextBox leer ist.")]
        public bool IsEmpty
        {
            get { return (bool)this.GetValue(IsEmptyProperty); }
            set { this.SetValue(IsEmptyProperty, value); }
        }

        /// <summary>
        /// Gets or sets HyperlinkCommand.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Ein Command, der aufgerufen wird, wenn ein Hyperlink angeklickt wurde. Wird nur verwendet, wenn IsHyperlinkDetectionEnabled auf true gesetzt ist.")]
        public ICommand HyperlinkCommand
        {
            get { return (ICommand)this.GetValue(HyperlinkCommandProperty); }
            set { this.SetValue(HyperlinkCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets If the UseHyperlinkStyleProperties property is set to true, the ForegroundColors, TextDecorations, FontWeight will be applied from the RichTextbox to the Hyperlinks, else use the adjacent properties.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt, ob die Bindings für die ForegroundColors, TextDecorations, FontWeight gesetzt werden sollen.")]
        public bool UseHyperlinkStyleProperties
        {
            get { return (bool)this.GetValue(UseHyperlinkStylePropertiesProperty); }
            set { this.SetValue(UseHyperlinkStylePropertiesProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the word is a valid link.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert der angibt, ob das Wort ist ein Valid link ist")]
        public bool IsValidLink
        {
            get { return (bool)this.GetValue(IsValidLinkProperty); }
            set { this.SetValue(IsValidLinkProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ForegroundColor HyperlinkForegroundColor.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die ForegroundColor der Hyperlinks.")]
        public Brush HyperlinkForegroundColor
        {
            get { return (Brush)this.GetValue(HyperlinkForegroundColorProperty); }
            set { this.SetValue(HyperlinkForegroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets HyperlinkPressedForegroundColor.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die ForegroundColor der Hyperlinks für den IsPressed-Zustand.")]
        public Brush HyperlinkPressedForegroundColor
        {
            get { return (Brush)this.GetValue(HyperlinkPressedForegroundColorProperty); }
            set { this.SetValue(HyperlinkPressedForegroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets HyperlinkMouseOverForegroundColor.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die ForegroundColor der Hyperlinks für den IsMouseOver-Zustand.")]
        public Brush HyperlinkMouseOverForegroundColor
        {
            get { return (Brush)this.GetValue(HyperlinkMouseOverForegroundColorProperty); }
            set { this.SetValue(HyperlinkMouseOverForegroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets HyperlinkTextDecorations.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die TextDecorations des Hyperlinks.")]
        public TextDecorationCollection HyperlinkTextDecorations
        {
            get { return (TextDecorationCollection)this.GetValue(HyperlinkTextDecorationsProperty); }
            set { this.SetValue(HyperlinkTextDecorationsProperty, value); }
        }

        /// <summary>
        /// Gets or sets FontWeight.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die FontWeight des Hyperlinks.")]
        public FontWeight HyperlinkFontWeight
        {
            get { return (FontWeight)this.GetValue(HyperlinkFontWeightProperty); }
            set { this.SetValue(HyperlinkFontWeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets den Text für das Wasserzeichen der RichtTextBox.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das Wasserzeichen, dass angezeigt werden soll. Das Wasserzeichen wird nur angezeigt, wenn ShowWatermark und IsRichTextBoxEmpty auf True sind.")]
        public string Watermark
        {
            get { return (string)this.GetValue(WatermarkProperty); }
            set { this.SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Gets or sets die maximale Textlänge die für die SiCRichTextbox eingegeben werden darf.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt eine Einschränkung der Textlänge Die Textlänge wird nur eingeschränkt, wenn MaxLength größer 0 ist.")]
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// Gets or sets einen Wert ob ein Wasserzeichen angezeigt werden soll.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert der angibt, ob ein Wasserzeichen angezeigt werden soll oder nicht.")]
        public bool ShowWatermark
        {
            get { return (bool)GetValue(ShowWatermarkProperty); }
            set { SetValue(ShowWatermarkProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to detect hyperlinks.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob Hyperlinks erkannt werden sollen.")]
        public bool IsHyperlinkDetectionEnabled
        {
            get { return (bool)GetValue(IsHyperlinkDetectionEnabledProperty); }
            set { SetValue(IsHyperlinkDetectionEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cursor is on a hyperlink.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob der Cursor sich gerade auf einem Hyperlink befindet.")]
        public bool IsHyperLink
        {
            get { return (bool)GetValue(IsHyperLinkProperty); }
            set { SetValue(IsHyperLinkProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is on focus.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob die RichtTextBox gerade im Focus ist.")]
        public bool IsOnFocus
        {
            get { return (bool)GetValue(IsOnFocusProperty); }
            set { SetValue(IsOnFocusProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether a single line text has been wrapped.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob ein einzeiliger Text aufgrund von Wrapping umgebrochen wurde.")]
        public bool IsSingleLineTextWrapped
        {
            get { return (bool)GetValue(IsSingleLineTextWrappedProperty); }
            private set { SetValue(IsSingleLineTextWrappedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the LinkCommand.
        /// </summary>
        public ICommand LinkCommand
        {
            // Created on first read as a relay command that opens the link dialog through
            // AddEditHyperLink; an assigned command replaces it.
            get
            {
                if (_linkCommand == null)
                {
                    _linkCommand = new Commands.SiCRelayCommand(
                        ExecuteLinkCommand, null);
                }

                return _linkCommand;
            }

            set
            {
                _linkCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the UnLinkCommand.
        /// </summary>
        public ICommand UnLinkCommand
        {
            // Created on first read as a relay command running ExecuteUnLinkCommand; an assigned
            // command replaces it.
            get
            {
                if (_unlinkCommand == null)
                {
                    _unlinkCommand = new Commands.SiCRelayCommand(
                        ExecuteUnLinkCommand, null);
                }

                return _unlinkCommand;
            }

            set
            {
                _unlinkCommand = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Handles the link command.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ExecuteLinkCommand(object obj)
        {
            // The command parameter is ignored; the caret, selection and IsHyperLink decide what
            // is linked.
            AddEditHyperLink();
        }

        /// <summary>
        /// Handles the unlink command.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ExecuteUnLinkCommand(object obj)
        {
            // Turns the link under the caret back into plain text. The label is kept, its entry is
            // dropped, and all other links are rewritten as markup so the new Text parses them
            // again. The caret must be on a link, because GetHyperLinkLabel supplies the label
            // bounds.
            TextPointer labelStart;
            TextPointer labelEnd;
            string hyperLinkLabel = GetHyperLinkLabel(out labelStart, out labelEnd);
            string textBefore = new TextRange(Document.ContentStart, labelStart).Text;
            string textAfter = new TextRange(labelEnd, Document.ContentEnd).Text;

            // Remove the existing hyperlink
            HyperLinkdData hyperLink = (from hyperlinks in this._presentHyperlinks where hyperlinks.Label == hyperLinkLabel && hyperlinks.HyperLinkIndex == textBefore.Length select hyperlinks).FirstOrDefault();
            if (hyperLink != null)
            {
                this._presentHyperlinks.Remove(hyperLink);
            }

            // MatchHyperlink counts labelless links into this field, so the count starts from zero
            // for this rebuild.
            numberOfFoundLinksWithoutLabel = 0;
            int hyperLinkCountTextBefore;
            // Only links at or after the given offset are rewritten. The part before the link
            // starts at document index 0, matching the document-wide indexes stored in
            // _presentHyperlinks.
            string newTextBefore = ProcessTextWithHyperLinks(textBefore, 0, out hyperLinkCountTextBefore);
            int hyperLinkCountHyperLinkLabel;
            int startTextPos = textBefore.Length + hyperLinkLabel.Length;
            // The part after the link begins right behind the label, so that document index is
            // passed and only links from there on are rewritten.
            string newTextAfter = ProcessTextWithHyperLinks(textAfter, startTextPos, out hyperLinkCountHyperLinkLabel);

            // Example: 10 characters before, one link before it and one line break give 10 + 2 +
            // 3·1·2, which is 18, plus 1·2, which gives 20.
            int enterCountLabel = Enumerable.Count(textBefore, x => x.Equals('\n'));
            int hyperLinkTextOffset = textLabelOffest * hyperLinkCountTextBefore;
            textPointerOffset = textBefore.Length + textStartOffest + (hyperLinkTextOffset * 2);
            textPointerOffset = textPointerOffset + (enterCountLabel * 2);

            // Combine new text
            this.Text = newTextBefore + hyperLinkLabel + newTextAfter;
            this.IsHyperLink = false;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.OnApplyTemplate"></see>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call runs first so the template's parts exist before the lookup.
            base.OnApplyTemplate();
            // Detaching the old handler keeps a reapplied template from leaving the earlier button
            // wired to this control.
            if (this._currentDeleteButton != null)
            {
                this._currentDeleteButton.Click -= new RoutedEventHandler(CurrentDeleteButton_Click);
            }

            // The part is optional; the as-cast yields null for a missing or differently typed
            // part, and no handler is attached.
            this._currentDeleteButton = this.GetTemplateChild(SiCRichTextBox.TemplatePartNameDeleteButton) as Button;
            if (this._currentDeleteButton != null)
            {
                this._currentDeleteButton.Click += new RoutedEventHandler(CurrentDeleteButton_Click);
            }
        }

        /// <summary>
        /// Sets the caret to the given index of the text.
        /// </summary>
        /// <param name="cursorIndex">The index in the text.</param>
        private void SetCursorIndex(int cursorIndex)
        {
            // Maps a plain-text character index to a TextPointer. Indexes at or below zero go to
            // the document start.
            if (cursorIndex <= 0)
            {
                CaretPosition = this.Document.ContentStart;
                return;
            }

            // Measured as TextRange.Text length, the same measure used everywhere else for
            // indexes. Anything at or past it goes to the end.
            int docLength = new TextRange(Document.ContentStart, Document.ContentEnd).Text.Length;
            if (cursorIndex >= docLength)
            {
                CaretPosition = this.Document.ContentEnd;
                return;
            }

            // GetPositionAtOffset counts element tags as symbols, so the first guess usually falls
            // short. Example: index 5 from ContentStart passes the Paragraph and Run start tags
            // and covers only 3 characters, leaving a delta of 2.
            TextPointer elementNavigator = this.Document.ContentStart.GetPositionAtOffset(cursorIndex, LogicalDirection.Forward);
            TextRange textRange = new TextRange(Document.ContentStart, elementNavigator);
            int delta = cursorIndex - textRange.Text.Length;

            // repeat the procedure until we reach the target_index
            while (delta != 0)
            {
                // Each step moves by the remaining character shortfall and measures again. In the
                // example above, a second move of 2 reaches 5 characters and delta becomes 0.
                elementNavigator = elementNavigator.GetPositionAtOffset(delta, LogicalDirection.Forward);
                textRange = new TextRange(Document.ContentStart, elementNavigator);
                delta = cursorIndex - textRange.Text.Length;

                // in case we think we've gone too far ...
                // e.g. reach the end while delta is not 0
                if (delta < 0)
                {
                    // Overshooting the target, with delta below zero, ends the search at the
                    // document end rather than stepping backwards.
                    elementNavigator = Document.ContentEnd;
                    break;
                }
            }

            CaretPosition = elementNavigator;
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.Input.Keyboard.PreviewKeyDown"></see> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.KeyEventArgs"></see> that contains the event data.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Base handling runs first; the Handled flag set below then decides whether the editor
            // applies the key.
            base.OnPreviewKeyDown(e);

            // Arrow keys skip everything below, so caret movement is never blocked or counted.
            if (!arrowKeys.Contains(e.Key))
            {
                // While UpdateText is rewriting Text, all other keys are marked handled at the
                // end, so they cannot edit a document that is being rebuilt.
                if (!updatingLinks)
                {
                    // This is the untrimmed length, so line breaks count toward MaxLength here,
                    // unlike the trimmed check in UpdateTextChanged.
                    string currentText = new TextRange(Document.ContentStart, Document.ContentEnd).Text;
                    if (MaxLength > 0 && currentText.Length > MaxLength)
                    {
                        // Once the text is over the limit, only Backspace reaches the editor;
                        // Delete and typed characters are marked handled. The burst bookkeeping
                        // below still runs for blocked keys.
                        if (e.Key == Key.Back)
                        {
                            e.Handled = false;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                    }

                    if (!shiftControlKeys.Contains(e.Key))
                    {
                        // The first key of a burst stores the pre-edit length that UpdateText
                        // compares against.
                        if (noChar == 0)
                        {
                            delayedPrevioustextLength = currentText.Length;
                            delayedPreviousTextBefore = new TextRange(Document.ContentStart, CaretPosition).Text;
                        }

                        noChar++;
                        // Restarting the timer means the update fires one second after the last
                        // counted key.
                        InitializeDelayedTextChangedEvent();
                    }

                    // Both values are taken before the key is applied. They give the caret rebase
                    // that OnTextPropertyChanged applies after the text is rebuilt.
                    currentTP = new TextRange(Document.ContentStart, CaretPosition).Text.Length;
                    endTP = new TextRange(Document.ContentStart, Document.ContentEnd).Text.Length;
                    return;
                }

                // Reached only while updatingLinks is true.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when [delayed text changed].
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnDelayedTextChanged(EventArgs e)
        {
            // Resetting first lets the next key start a new burst with a fresh length snapshot.
            noChar = 0;
            UpdateText();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever the effective value of this property changes.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback only forwards to the instance; an owner of another type is
            // ignored.
            SiCRichTextBox rtb = d as SiCRichTextBox;
            if (rtb != null)
            {
                rtb.OnTextPropertyChanged(e.OldValue as string, e.NewValue as string);
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever the effective value of this property changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnTextPropertyChanged(string oldValue, string newValue)
        {
            // Rebuilds the document from Text, detects links, recomputes IsEmpty and places the
            // caret. Any exception is logged and the remaining steps are skipped.
            try
            {
                // Only a non-empty Text replaces the content. A null or empty Text leaves the
                // document as it is, and the emptiness test below decides from what it holds.
                if (!String.IsNullOrEmpty(this.Text))
                {
                    TextRange textRange = new TextRange(Document.ContentStart, Document.ContentEnd);
                    // Assigning the whole range's text replaces every inline, so existing
                    // hyperlinks vanish and DetectURLs must rebuild them from the markup in Text.
                    textRange.Text = this.Text;

                    if (IsHyperlinkDetectionEnabled)
                    {
                        DetectURLs(this.Text, Document.ContentStart);
                    }
                }
                // The first insertion position after the start and the last one before the end
                // coincide when no text lies between them.
                TextPointer Begining = Document.ContentStart.GetNextInsertionPosition(LogicalDirection.Forward);
                TextPointer End = Document.ContentEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                if (Document.Blocks.Count == 0 || (Begining.CompareTo(End) == 0))
                {
                    this.IsEmpty = true;
                    // For an empty document, the offset is taken in symbols from the start to the
                    // caret, and all stored links are dropped.
                    this.textPointerOffset = this.Document.ContentStart.GetOffsetToPosition(this.CaretPosition);
                    _presentHyperlinks.Clear();
                }
                else
                {
                    this.IsEmpty = false;
                }

                if (!IsEmpty)
                {
                    int textLength = new TextRange(Document.ContentStart, Document.ContentEnd).Text.Length;
                    // Example: caret 5 in 20 characters before the edit and 23 characters now give
                    // caret index 8, keeping the caret 15 characters from the end.
                    textPointerOffset = currentTP + (textLength - endTP);
                }

                // SetCursorIndex clamps out-of-range values to the start or end.
                SetCursorIndex(textPointerOffset);
            }
            catch (Exception ex)
            {
                FenraNo.Diagnostics.SiCLogger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// if IsHyperlinkDetectionEnabled turns of or on.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void IsHyperlinkDetectionEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a document with content is rebuilt.
            SiCRichTextBox rtb = d as SiCRichTextBox;
            if (rtb != null)
            {
                TextPointer Begining = rtb.Document.ContentStart.GetNextInsertionPosition(LogicalDirection.Forward);
                TextPointer End = rtb.Document.ContentEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                if (rtb.Document.Blocks.Count != 0 && (Begining.CompareTo(End) != 0))
                {
                    // The bool old and new values cast to string give null, which
                    // OnTextPropertyChanged ignores because it reads this.Text.
                    rtb.OnTextPropertyChanged(e.OldValue as string, e.NewValue as string);
                }
            }
        }

        /// <summary>
        /// Opens a dialog where the user can input a hyperlink to be inserted.
        /// </summary>
        private void AddEditHyperLink()
        {
            // The dialog collects a label and an address. Its Label comes prefilled from the link,
            // the selection or the word at the caret.
            FenraNo.InputControls.SiCHyperLinkDialog linkDialog = new FenraNo.InputControls.SiCHyperLinkDialog();

            TextPointer labelStart;
            TextPointer labelEnd;
            string labelText = string.Empty;
            // Editing: the label bounds come from the link under the caret. Its entry is looked up
            // by label and displayed-text index, then by index alone in case the label differs
            // from the stored one.
            if (this.IsHyperLink)
            {
                labelText = GetHyperLinkLabel(out labelStart, out labelEnd);
                int textIndex = new TextRange(this.Document.ContentStart, labelStart).Text.Length;
                HyperLinkdData hyperLinkData = findHyperLinkDataItem(labelText, textIndex);
                if (hyperLinkData == null)
                {
                    hyperLinkData = this._presentHyperlinks.Find(x => x.HyperLinkIndex == textIndex);
                }

                linkDialog.Title = SiCLanguageManager.TranslateString("IDS_Hyperlink_EditHyperlink", "Edit Hyperlink");
                linkDialog.Label = labelText;
                // With no stored entry, the dialog opens with a null address.
                linkDialog.Address = hyperLinkData?.Address;
            }
            else
            {
                linkDialog.Title = SiCLanguageManager.TranslateString("IDS_Hyperlink_AddHyperlink", "Add Hyperlink");
                TextSelection selText = this.Selection;
                // With a selection, the trimmed selection becomes the label.
                if (selText.Text.Length > 0)
                {
                    labelText = selText.Text.Trim();
                    labelStart = selText.Start;
                    labelEnd = selText.End;
                    if (selText.Text.EndsWith(" "))
                    {
                        // A trailing space is moved out of the range by one symbol, so it stays as
                        // plain text after the link.
                        labelEnd = labelEnd.GetPositionAtOffset(-1);
                    }

                    linkDialog.Label = labelText;
                }
                else
                {
                    // Without a selection, the word touching the caret becomes the label. An empty
                    // word gives an empty range at the caret, so the link is inserted there.
                    labelText = this.GetTextOnCursorPosition(out labelStart);
                    if (!labelText.IsNullOrEmpty())
                    {
                        linkDialog.Label = labelText;
                    }

                    // The end lies label-length symbols after the start, which equals characters
                    // while the word lies in one run.
                    labelEnd = labelStart.GetPositionAtOffset(labelText.Length);
                }
            }

            bool? result = linkDialog.ShowDialog();
            // Nothing changes unless the dialog returned true with a non-empty address.
            if (result.Value && !String.IsNullOrEmpty(linkDialog.Address))
            {
                // Capturing the label end and the total length here makes OnTextPropertyChanged
                // put the caret right behind the link. Example: a label ending at 12 in 30
                // characters, with 30 characters displayed afterwards, puts the caret at 12.
                currentTP = new TextRange(Document.ContentStart, labelEnd).Text.Length;
                endTP = new TextRange(Document.ContentStart, Document.ContentEnd).Text.Length;
                string actLabel = linkDialog.Label;
                string actAddress = linkDialog.Address;
                string actualTextBefore = new TextRange(Document.ContentStart, labelStart).Text;
                string actualTextAfter = new TextRange(labelEnd, Document.ContentEnd).Text;
                // This is the markup that DetectURLs and GetLinkAndLabel parse: the address before
                // the bar, the label after it.
                string newHyperlink = "[[" + actAddress + "|" + actLabel + "]]";

                RemoveSpecialCharactersAtEnd(newHyperlink);

                Uri myUri;
                // The check uses the dialog's address. On the first path below, markup is written
                // either way, and DetectURLs later leaves markup with a rejected address as text.
                this.IsValidLink = TryGetHyperlink(actAddress, out myUri);
                // Until some DetectURLs run has set processLinks, the new markup is spliced
                // between the unchanged surrounding text.
                if (!processLinks)
                {
                    this.Text = actualTextBefore + newHyperlink + actualTextAfter;
                }
                else
                {
                    // Remove the existing hyperlink
                    HyperLinkdData hyperLink = (from hyperlinks in this._presentHyperlinks where hyperlinks.Label == actLabel && hyperlinks.HyperLinkIndex == actualTextBefore.Length select hyperlinks).FirstOrDefault();
                    if (hyperLink != null)
                    {
                        this._presentHyperlinks.Remove(hyperLink);
                    }

                    int enterCountLabel = Enumerable.Count(actualTextBefore, x => x.Equals('\n'));
                    numberOfFoundLinksWithoutLabel = 0;
                    int hyperLinkCountTextBefore;
                    // The parts before and after get the markup of the other links back, as in
                    // ExecuteUnLinkCommand.
                    string newTextBefore = ProcessTextWithHyperLinks(actualTextBefore, 0, out hyperLinkCountTextBefore);
                    int hyperLinkCountHyperLinkLabel;
                    int startTextPos = actualTextBefore.Length + actLabel.Length;
                    string newTextAfter = ProcessTextWithHyperLinks(actualTextAfter, startTextPos, out hyperLinkCountHyperLinkLabel);

                    int hyperLinkTextOffset = textLabelOffest * hyperLinkCountTextBefore;
                    // Example: 10 characters before, a 4-character label, no earlier links and no
                    // line breaks give 10 + 4 + 2 + 3 = 19.
                    textPointerOffset = actualTextBefore.Length + actLabel.Length + textStartOffest + textLabelOffest + (hyperLinkTextOffset * 2);
                    textPointerOffset = textPointerOffset + (enterCountLabel * 2);

                    // Markup for the new link is written only for an address TryGetHyperlink
                    // accepted.
                    if (this.IsValidLink)
                    {
                        this.Text = newTextBefore + newHyperlink + newTextAfter;
                    }
                    else
                    {
                        string newText = this.Text.ToString().TrimEnd('\r', '\n') + actLabel;
                        this.Text = newText;
                        this.IsValidLink = false;
                    }
                }
            }

            // Focus returns to the box after the dialog, whether or not a link was written.
            this.Focus();
        }

        /// <summary>
        /// Processes the text with hyper links.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>System.String.</returns>
        private string ProcessTextWithHyperLinks(string text, int posOffset, out int numberHyperLinks)
        {
            numberHyperLinks = 0;
            string newText = text;

            int runIndex = 0;
            foreach (HyperLinkdData hyperLinkData in _presentHyperlinks)
            {
                int hyperIndex;
                // Links before posOffset belong to an earlier segment and are skipped.
                if (posOffset <= hyperLinkData.HyperLinkIndex)
                {
                    int posIndex;
                    string hyperLinkTxt = MatchHyperlink(runIndex, text, hyperLinkData, 0, 0, out posIndex, posOffset);

                    // Earlier replacements have lengthened newText, so positions found in the
                    // untouched text are shifted by the growth so far. This relies on entries
                    // being in text order, which is the order in which DetectURLs adds them.
                    int textLengthOffset = newText.Length - text.Length;
                    hyperIndex = posIndex + textLengthOffset;
                    if (!hyperLinkTxt.IsNullOrEmpty())
                    {
                        if (hyperLinkData.IsWithLabel)
                        {
                            newText = newText.Remove(hyperIndex, hyperLinkData.Label.Length);
                            newText = newText.Insert(hyperIndex, hyperLinkTxt);
                        }

                        numberHyperLinks++;
                    }
                }

                runIndex++;
            }

            return newText;
        }

        /// <summary>
        /// Matches the articleLink.
        /// </summary>
        /// <param name="runIndex">Index of the run.</param>
        /// <param name="text">The text.</param>
        /// <param name="hyperLinkData">The hyperLinkData.</param>
        /// <param name="startPos">The start pos.</param>
        /// <param name="posOffset">The pos offset.</param>
        /// <param name="posIndex">Index of the pos.</param>
        /// <returns>System.String.</returns>
        private string MatchHyperlink(int runIndex, string text, HyperLinkdData hyperLinkData, int startPos, int posOffset, out int posIndex, int afterTextOffset)
        {
            // Finds the occurrence of the label that lies at the stored index, recursing past
            // earlier occurrences. posOffset tracks where the current search starts, and
            // afterTextOffset is the document index of the text's first character. Example: text
            // "ab ab", label "ab" and stored index 3: the hit at 0 misses, the search resumes at
            // 2, finds a hit at 1 in " ab", and 1 + 2 = 3 matches with posIndex 3.
            string returnString = string.Empty;
            // Regex.Escape turns the label into a literal search, so dots or brackets in it match
            // themselves.
            Match m = Regex.Match(text.Substring(startPos), Regex.Escape(hyperLinkData.Label));
            if (m.Success)
            {
                if ((m.Index + (posOffset + afterTextOffset) == hyperLinkData.HyperLinkIndex))
                {
                    // Labelled links return markup and their start index. Labelless ones return
                    // the label unchanged, report startPos and increment
                    // numberOfFoundLinksWithoutLabel.
                    if (hyperLinkData.IsWithLabel)
                    {
                        returnString = "[[" + hyperLinkData.Address + "|" + hyperLinkData.Label + "]]";
                        posIndex = startPos + m.Index;
                    }
                    else
                    {
                        returnString = hyperLinkData.Label;
                        posIndex = startPos;
                        this.numberOfFoundLinksWithoutLabel++;
                    }

                    return returnString;
                }

                // A hit at the wrong place continues the search just after it, so the recursion
                // depth grows with the number of earlier occurrences.
                int newStartPos = m.Index + posOffset + hyperLinkData.Label.Length;
                posOffset = newStartPos;
                returnString = MatchHyperlink(runIndex, text, hyperLinkData, newStartPos, posOffset, out posIndex, afterTextOffset);
            }
            else
            {
                // No further occurrence: the result is empty, so the caller leaves the text
                // unchanged.
                posIndex = startPos;
            }

            return returnString;
        }

        /// <summary>
        /// Gets the text, which is close to the cursor position
        /// word to the left and to the right of the cursor position.
        /// </summary>
        /// <param name="wordStartPostion">returns the TextPointer of the first char from the word.</param>
        /// <returns>System.String.</returns>
        private string GetTextOnCursorPosition(out TextPointer wordStartPostion)
        {
            // Returns the word touching the caret and a pointer to its start. Characters with code
            // 32 or below, such as space, tab and line breaks, separate words; everything else,
            // including characters above 255 after ToCharCode, belongs to a word.
            String returnString = string.Empty;
            TextRange txtResult = new TextRange(Document.ContentStart, Document.ContentEnd);
            TextPointer Begining = Document.ContentStart;
            TextPointer End = CaretPosition;
            // The caret is expressed as an index into the whole document's text.
            int cursorIndex = new TextRange(Begining, End).Text.Length;

            // Hole alle Character, links und Rechts des Cursors trenne LinkText von Label
            char charOnCursor = txtResult.Text.ElementAt(cursorIndex);
            // At the document start there is no left neighbour; the null character counts as a
            // separator.
            char charLeftOfCursor = default(char);
            if (cursorIndex > 0)
            {
                charLeftOfCursor = txtResult.Text.ElementAt(cursorIndex - 1);
            }

            // must be a sapce char = 32
            byte spaceTreshold = 32;
            byte byteCharLeftOfCursor = ToCharCode(charLeftOfCursor);
            byte byteCharOnCursor = ToCharCode(charOnCursor);
            // Caret inside a word: scan both ways. Example: in "ab cd " with the caret at 4, the
            // left scan stops on the space at 2 and the right scan on the space at 5, giving "cd"
            // starting one character back.
            if ((byteCharLeftOfCursor > spaceTreshold) && (byteCharOnCursor > spaceTreshold))
            {
                // only if both charater aren homogene
                // search in backward direction to a space character
                int cIndexLeft = cursorIndex;
                byte charcodeLeft = byteCharOnCursor;
                bool end = false;
                while (charcodeLeft > spaceTreshold)
                {
                    // Reaching index 0 on a word character means the word starts the document; end
                    // keeps that index from being advanced below.
                    if (cIndexLeft == 0)
                    {
                        end = true;
                        break;
                    }

                    charcodeLeft = ToCharCode(txtResult.Text.ElementAt(--cIndexLeft));
                }

                // search in forward direction to a space character
                int cIndexRight = cursorIndex;
                charcodeLeft = byteCharOnCursor;
                while (charcodeLeft > spaceTreshold)
                {
                    charcodeLeft = ToCharCode(txtResult.Text.ElementAt(++cIndexRight));
                }

                // Otherwise the scan stopped on a separator, so the word starts one position
                // further right.
                if (!end)
                {
                    cIndexLeft++;
                }

                // get the textpointer e.g. in a run to be able to set the caret to the desired position.
                int leftOffset = cIndexLeft - cursorIndex;
                // Moving the caret pointer back by a symbol count equals a character count only
                // while the word lies in one run.
                wordStartPostion = End.GetPositionAtOffset(leftOffset);
                returnString = txtResult.Text.Substring(cIndexLeft, cIndexRight - cIndexLeft);
            }
            else if ((byteCharLeftOfCursor <= spaceTreshold) && (byteCharOnCursor > spaceTreshold))
            {
                // Caret at the start of a word: the word starts at the caret, and only a forward
                // scan is needed.
                wordStartPostion = End;
                int cIndexRight = cursorIndex;
                byte charcodeLeft = byteCharOnCursor;

                // search in forward direction to a space character
                while (charcodeLeft > spaceTreshold)
                {
                    charcodeLeft = ToCharCode(txtResult.Text.ElementAt(++cIndexRight));
                }

                returnString = txtResult.Text.Substring(cursorIndex, cIndexRight - cursorIndex);
            }
            else if ((byteCharLeftOfCursor > spaceTreshold) && (byteCharOnCursor <= spaceTreshold))
            {
                // Caret right behind a word: scan backwards from its last character; the word ends
                // at the caret. Example: in "ab cd " with the caret at 5, the scan stops on the
                // space at 2 and returns "cd" from 3.
                int cIndexLeft = cursorIndex - 1;
                byte charcodeLeft = byteCharLeftOfCursor;

                // search in backward direction to a space character
                while (charcodeLeft > spaceTreshold)
                {
                    if (cIndexLeft == 0)
                    {
                        break;
                    }

                    charcodeLeft = ToCharCode(txtResult.Text.ElementAt(--cIndexLeft));
                }

                if (cIndexLeft > 0)
                {
                    cIndexLeft++;
                }

                // get the textpointer e.g. in a run to be able to set the caret to the desired position.
                int leftOffset = cIndexLeft - cursorIndex;
                wordStartPostion = End.GetPositionAtOffset(leftOffset);
                returnString = txtResult.Text.Substring(cIndexLeft, cursorIndex - cIndexLeft);
            }
            else
            {
                // Between two separators there is no word: the result is an empty string, with its
                // start at the caret.
                wordStartPostion = End;
                returnString = string.Empty;
            }

            return returnString;
        }

        /// <summary>
        /// Returns the character code, limited to 255.
        /// </summary>
        private static byte ToCharCode(char c)
        {
            // Clamps to 255 so the byte cast cannot wrap. A character such as U+0100 gives 255 and
            // stays above the separator threshold instead of becoming 0.
            return (byte)Math.Min((int)c, 255);
        }

        /// <summary>
        /// Sets the hyperlink inlines.
        /// </summary>
        /// <param name="link">The link.</param>
        /// <param name="text">The text.</param>
        /// <param name="iconBorder">The icon border.</param>
        /// <returns>SiCHyperlink.</returns>
        private SiCHyperlink SetHyperlinkInlines(SiCHyperlink link, string text, Border iconBorder)
        {
            // Replaces the link's content with a single run of the given text, which is how markup
            // or a long address collapses to its visible label.
            link.Inlines.Clear();
            link.Inlines.Add(text);

            return link;
        }

        /// <summary>
        /// Creates the hyperlink icon.
        /// </summary>
        /// <param name="link">The link.</param>
        /// <returns>Border.</returns>
        private Border CreateHyperlinkIcon(SiCHyperlink link)
        {
            // The icon path is sized to 80 percent of the link's font size and filled through a
            // binding to the link's Foreground. If the FLAT_HyperLink resource is missing, an
            // empty Border is returned.
            Path path = new Path();
            StreamGeometry data = new StreamGeometry();
            Border border = new Border();
            path.Height = link.FontSize * 0.8;
            path.Stretch = Stretch.Uniform;
            data = Application.Current.TryFindResource("FLAT_HyperLink") as StreamGeometry;
            if (data != null)
            {
                path.Data = data;
                border.Background = Brushes.Transparent;
                border.Child = path;
                border.VerticalAlignment = VerticalAlignment.Bottom;
                Binding binding = new Binding("Foreground");
                binding.Source = link;
                path.SetBinding(Path.FillProperty, binding);
            }

            return border;
        }

        /// <summary>
        /// Determines whether the given position lies within a hyperlink.
        /// </summary>
        private bool IsCursorOnHyperLink(TextPointer cursorPos)
        {
            // True only when the pointer's parent is a Run directly inside a SiCHyperlink. A
            // pointer between the link's own tags and its run has the link as parent and counts as
            // outside.
            bool returnValue = false;
            if (cursorPos.Parent is Run && (cursorPos.Parent as Run).Parent is SiCHyperlink)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Caret form of the check, used to keep IsHyperLink current.
        /// </summary>
        private bool IsCursorOnHyperLink()
        {
            return IsCursorOnHyperLink(CaretPosition);
        }

        /// <summary>
        /// Gets the hyper link label.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetHyperLinkLabel(out TextPointer labelStart, out TextPointer labelEnd)
        {
            // Walks from the caret backwards and forwards by context positions until it leaves the
            // link's run, then takes the text in between. labelStart steps forward once from the
            // outer boundary back into the run, so it marks the first label character.
            TextPointer Curpos = this.CaretPosition;
            TextPointer begin = Curpos;
            while (IsCursorOnHyperLink(begin))
            {
                begin = begin.GetNextContextPosition(LogicalDirection.Backward);
            }

            TextPointer end = Curpos;
            while (IsCursorOnHyperLink(end))
            {
                end = end.GetNextContextPosition(LogicalDirection.Forward);
            }

            labelStart = begin.GetNextContextPosition(LogicalDirection.Forward);
            labelEnd = end;
            TextRange txtResult = new TextRange(begin, end);
            return txtResult.Text;
        }

        /// <summary>
        /// Finds the stored hyperlink data with the given label at the given text position.
        /// </summary>
        private HyperLinkdData findHyperLinkDataItem(string linkLabel, int posInText)
        {
            // Exact match on label and displayed-text index; the result is null when there is
            // none.
            Predicate<HyperLinkdData> findDataItem =
                x => (x.Label == linkLabel) && (x.HyperLinkIndex == posInText);
            HyperLinkdData HyperLinkdata = this._presentHyperlinks.Find(findDataItem);

            return HyperLinkdata;
        }

        /// <summary>
        /// Counts the entries recorded without a label, that is, bare addresses.
        /// </summary>
        private int CountHyperlinksWithoutlabel()
        {
            var itemCount = _presentHyperlinks.Where(x => x.IsWithLabel == false).Count();
            return itemCount;
        }

        /// <summary>
        /// Binds the style properties of the hyperlink to the hyperlink properties of this control.
        /// </summary>
        /// <param name="link">The link.</param>
        private void SetHyperlinkBindings(SiCHyperlink link)
        {
            // One-way bindings with this control as the source, so later changes to the Hyperlink*
            // properties update existing links.
            BindingOperations.SetBinding(link, SiCHyperlink.ForegroundColorProperty, new Binding() { Source = this, Path = new PropertyPath("HyperlinkForegroundColor") });
            BindingOperations.SetBinding(link, SiCHyperlink.PressedForegroundColorProperty, new Binding() { Source = this, Path = new PropertyPath("HyperlinkPressedForegroundColor") });
            BindingOperations.SetBinding(link, SiCHyperlink.MouseOverForegroundColorProperty, new Binding() { Source = this, Path = new PropertyPath("HyperlinkMouseOverForegroundColor") });
            BindingOperations.SetBinding(link, Inline.TextDecorationsProperty, new Binding() { Source = this, Path = new PropertyPath("HyperlinkTextDecorations") });
            BindingOperations.SetBinding(link, TextElement.FontWeightProperty, new Binding() { Source = this, Path = new PropertyPath("HyperlinkFontWeight") });
        }

        /// <summary>
        /// Determines whether [is string a valid hyperlink] [the specified compare string].
        /// </summary>
        /// <param name="compareString">The compare string.</param>
        /// <returns>True if its a valid hyperlink else false.</returns>
        private bool TryGetHyperlink(string compareString, out Uri uriResult)
        {
            if (String.IsNullOrEmpty(compareString))
            {
                uriResult = null;
                return false;
            }

            compareString = compareString.ToLower();
            if (compareString.StartsWith("www."))
            {
                compareString = compareString.Insert(0, "http://");
            }

            if (compareString.StartsWith("http://www."))
            {
                Func<char, bool> dpg = x => x.Equals('.');
                int dotCount = compareString.Count(dpg);
                if (dotCount < 2)
                {
                    uriResult = null;
                    return false;
                }
            }
            else if (compareString.StartsWith("http://"))
            {
                Func<char, bool> dpg = x => x.Equals('.');
                int dotCount = compareString.Count(dpg);
                if (dotCount < 1)
                {
                    uriResult = null;
                    return false;
                }
            }

            // The final test requires an absolute URI whose scheme is http or https.
            bool foundValidLink = Uri.TryCreate(compareString, UriKind.Absolute, out uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);

            return foundValidLink;
        }

        /// <summary>
        /// Creates the link label.
        /// </summary>
        /// <param name="word">The word.</param>
        /// <param name="label">The label.</param>
        /// <returns>System.String.</returns>
        private static string GetLinkAndLabel(string word, out string label, out string textBeforeLink)
        {
            if (word.Contains("[["))
            {
                if (!word.StartsWith("[["))
                {
                    // Only the first two parts of the split are used.
                    string[] textBefore = word.Split(new string[] { "[[" }, StringSplitOptions.None);
                    textBeforeLink = textBefore[0].Replace("<space>", " ");
                    word = textBefore[1];
                }
                else
                {
                    word = word.Replace("[[", "");
                    textBeforeLink = string.Empty;
                }

                if (word.Contains("]]"))
                {
                    word = word.Replace("]]", "");
                    if (word.Contains('|'))
                    {
                        string[] result = word.Split(new char[] { '|' });
                        label = result[1];
                        label = label.Replace("<space>", " ");
                        return result[0];
                    }
                }
            }

            label = string.Empty;
            textBeforeLink = string.Empty;
            return string.Empty;
        }

        /// <summary>
        /// Removes all special characters.
        /// </summary>
        /// <param name="word">The word.</param>
        /// <returns>System.String.</returns>
        private static string RemoveSpecialCharactersAtEnd(string word)
        {
            if (word.Length >= 1)
            {
                char cEnd = word[word.Length - 1];

                // dot, comma and semicolon in the end of the word wont be considered as hyperlink.
                while (!Char.IsLetterOrDigit(cEnd) && (cEnd != '/') && (cEnd != ';') && (!word.EndsWith("]]")))
                {
                    word = word.Substring(0, word.Length - 1);
                    // Stops before an all-punctuation word is indexed as an empty string.
                    if (word.Length <= 0)
                    {
                        break;
                    }

                    cEnd = word[word.Length - 1];
                }
            }

            return word;
        }

        /// <summary>
        /// Determines whether [is link with label] [the specified word].
        /// </summary>
        /// <param name="word">The word.</param>
        /// <returns>True if its a valid hyperlink else false.</returns>
        private static bool IsLinkWithLabel(string word)
        {
            // Only presence is tested, not order, so "]]a|b[[" also counts.
            bool returnVal = false;
            if ((word.Contains("[[")) && (word.Contains('|') && (word.Contains("]]"))))
            {
                returnVal = true;
            }

            return returnVal;
        }

        /// <summary>
        /// Navigates to URI.
        /// </summary>
        /// <param name="absoluteUri">The absolute URI.</param>
        private static void NavigateToUri(string absoluteUri)
        {
            // Hands the address to Process.Start; any failure is swallowed, so a link that cannot
            // be opened gives no feedback.
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(absoluteUri));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Updates the is multi line being wrapped.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UpdateIsSingleLineTextWrapped(object sender, RoutedEventArgs e)
        {
            // calculate text height
            string text = new TextRange(Document.ContentStart, Document.ContentEnd).Text;
            // Estimates content height as the WinForms-measured height of the first non-empty line
            // times the number of non-empty lines, and reports wrapping when the control is
            // taller. Example: two lines measuring 16 pixels each give 32, so an ActualHeight of
            // 50 sets the flag.
            string fontFamilyName = FontFamily.ToString();
            float sizeInPixels = (float)FontSize;

            // FontSize is passed as a pixel size to build the System.Drawing font used for
            // measuring.
            System.Drawing.Font font = new System.Drawing.Font(fontFamilyName, sizeInPixels, System.Drawing.GraphicsUnit.Pixel);

            // Empty entries from the line-break pairs are dropped, so blank lines are not counted.
            string[] lines = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            // Empty text keeps int.MaxValue, which no ActualHeight exceeds, so the flag stays
            // false.
            int textHeight = int.MaxValue;
            int numberOfLines = 1;
            if (lines.Length != 0 && lines != null)
            {
                textHeight = System.Windows.Forms.TextRenderer.MeasureText(lines[0], font).Height;
                numberOfLines = lines.Length;
            }

            // The font is disposed as soon as it has been measured.
            font.Dispose();
            int allLinesHeight = numberOfLines * textHeight;
            // UpdateLayout runs before ActualHeight is read, so the height reflects the new size.
            UpdateLayout();

            if (allLinesHeight < (int)ActualHeight)
            {
                IsSingleLineTextWrapped = true;
                return;
            }

            IsSingleLineTextWrapped = false;
        }

        /// <summary>
        /// Handles Click event of the CurrentDeleteButton control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CurrentDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing goes through Text, so OnTextPropertyChanged recomputes IsEmpty and the
            // caret.
            this.Text = string.Empty;
        }

        /// <summary>
        /// Handles the Tick event of the TimerHyperlinkDelayedTextChangedTimer control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleDelayedTextChangedTimerTick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            // Stopping the timer makes each typing burst produce exactly one update.
            this.OnDelayedTextChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Handles the TextChanged event of the textBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void UpdateTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // With a positive limit, text longer than the limit is cut and written back
                // through Text, which rebuilds the document. Exceptions are swallowed.
                if (MaxLength > 0)
                {
                    var richTextBox = (RichTextBox)sender;
                    var text = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text.Trim();
                    // This is the trimmed length, so leading and trailing whitespace and line
                    // breaks do not count here, unlike the untrimmed check in OnPreviewKeyDown.
                    if (text.Length > this.MaxLength)
                    {
                        Text = text.Substring(0, this.MaxLength);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Detects the hyperlinks.
        /// </summary>
        /// <param name="par">The par.</param>
        private void DetectURLs(Paragraph par)
        {
            // Paragraph variant: reads the paragraph's text and scans from its start.
            string paragraphText = new TextRange(par.ContentStart, par.ContentEnd).Text;
            DetectURLs(paragraphText, par.ContentStart);
        }

        /// <summary>
        /// Detects the hyperlinks.
        /// </summary>
        /// <param name="paragraphText">The paragraph text.</param>
        /// <param name="position">The position.</param>
        private void DetectURLs(string paragraphText, TextPointer position)
        {
            // Scans the text for addresses and [[address|label]] markup, turns each match in the
            // document into a SiCHyperlink showing its label, and records it in
            // _presentHyperlinks, which is rebuilt from scratch. position only moves forward
            // across all words, so each word is searched after the previous link.
            List<int> hyperlinkPos = new List<int>();
            this._presentHyperlinks.Clear();

            // Spaces inside a markup match become <space>, so the whole markup survives the split
            // into words as one token; GetLinkAndLabel restores them.
            string pattern = @"\[\[\S+\|.+?\]\]";
            foreach (Match m in Regex.Matches(paragraphText, pattern, RegexOptions.IgnoreCase))
            {
                var KeyValue = m.Value;
                string modfiedStringKeyValue = KeyValue.Replace(" ", "<space>");
                paragraphText = paragraphText.Replace(KeyValue, modfiedStringKeyValue);
            }

            // Words are split on spaces, line breaks and tabs; empty pieces are dropped.
            string[] words = paragraphText.Split(new string[] { " ", "\n", "\r\n", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            int position2 = 0;
            foreach (string word in words)
            {
                // Trailing punctuation is cut from the word, while IsLinkWithLabel still tests the
                // uncut word.
                string modifiedWord = RemoveSpecialCharactersAtEnd(word);
                bool isLink = IsLinkWithLabel(word);
                string lLabel = string.Empty;
                string tBeforeLink = string.Empty;
                if (isLink)
                {
                    // For markup, modifiedWord becomes the address; the label and any text glued
                    // before "[[" come back through out parameters.
                    modifiedWord = GetLinkAndLabel(modifiedWord, out lLabel, out tBeforeLink);
                }

                Uri compareUri;
                bool result = TryGetHyperlink(modifiedWord, out compareUri);
                if (result)
                {
                    if (compareUri != null)
                    {
                        // Walks forward one context position at a time and searches each text run
                        // for the word. position is not reset, so the next word resumes where this
                        // one was found.
                        for (; position != null; position = position.GetNextContextPosition(System.Windows.Documents.LogicalDirection.Forward))
                        {
                            if (position.GetPointerContext(System.Windows.Documents.LogicalDirection.Forward) == System.Windows.Documents.TextPointerContext.Text)
                            {
                                // The search covers one run only, so a word split over several
                                // runs is not found.
                                int index = position.GetTextInRun(System.Windows.Documents.LogicalDirection.Forward).IndexOf(modifiedWord);

                                if (index >= 0)
                                {
                                    TextPointer start;
                                    TextPointer end;
                                    if (isLink)
                                    {
                                        start = position.GetPositionAtOffset(index - 2);
                                        end = start.GetPositionAtOffset(modifiedWord.Length + (lLabel.Length + 5));
                                    }
                                    else
                                    {
                                        start = position.GetPositionAtOffset(index);
                                        end = start.GetPositionAtOffset(modifiedWord.Length);
                                    }

                                    // This is the index in the displayed text: earlier links
                                    // already show only their labels, so it matches what
                                    // ProcessTextWithHyperLinks later sees.
                                    position2 = new TextRange(Document.ContentStart, start).Text.Length;

                                    // A link already recorded at this index is skipped, and the
                                    // walk goes on to the next run.
                                    if (!hyperlinkPos.Contains(position2))
                                    {
                                        if (start == null || end == null)
                                        {
                                            // A range that runs past the document gives a null
                                            // pointer and ends the search for this word.
                                            break;
                                        }

                                        // Create the hyperlink
                                        SiCHyperlink hyperlink = new SiCHyperlink(start, end);
                                        Border iconBorder = CreateHyperlinkIcon(hyperlink);
                                        // Markup shows its label. A bare address longer than 128
                                        // characters shows its first 127 plus "...", so the
                                        // displayed text then differs from the stored label.
                                        if (isLink && (!string.IsNullOrEmpty(lLabel)))
                                        {
                                            hyperlink = SetHyperlinkInlines(hyperlink, lLabel, iconBorder);
                                        }
                                        else
                                        {
                                            if (modifiedWord.Length > 128)
                                            {
                                                string textLabel = modifiedWord;
                                                textLabel = modifiedWord.Substring(0, 127) + "...";
                                                hyperlink = SetHyperlinkInlines(hyperlink, textLabel, iconBorder);
                                            }
                                            else
                                            {
                                                hyperlink = SetHyperlinkInlines(hyperlink, modifiedWord, iconBorder);
                                            }
                                        }

                                        // The command is attached only when one is set at
                                        // detection time.
                                        if (HyperlinkCommand != null)
                                            hyperlink.Command = this.HyperlinkCommand;

                                        // A style registered under the SiCHyperlink type in the
                                        // application resources is applied explicitly.
                                        if (Application.Current.TryFindResource(typeof(SiCHyperlink)) is Style hyperLinkStyle)
                                            hyperlink.Style = hyperLinkStyle;

                                        // RequestNavigate opens the address; NavigateUri holds the
                                        // validated, lower-cased Uri.
                                        hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
                                        hyperlink.NavigateUri = compareUri;
                                        hyperlinkPos.Add(position2);

                                        // Labelled links are stored with their label and address.
                                        // Bare ones are stored with the address as both, plus the
                                        // false flag that makes ProcessTextWithHyperLinks leave
                                        // their text unchanged.
                                        if (!lLabel.IsNullOrEmpty())
                                        {
                                            this._presentHyperlinks.Add(new HyperLinkdData(position2, lLabel, modifiedWord, hyperlink));
                                        }
                                        else
                                        {
                                            this._presentHyperlinks.Add(new HyperLinkdData(position2, modifiedWord, modifiedWord, hyperlink, false));
                                            // While fewer labelless links have been matched than
                                            // are stored, the caret target moves 3 positions
                                            // further right.
                                            if (this.numberOfFoundLinksWithoutLabel < this.CountHyperlinksWithoutlabel())
                                            {
                                                this.textPointerOffset = this.textPointerOffset + 3;
                                            }
                                        }

                                        // Bindings are set only when UseHyperlinkStyleProperties
                                        // is true. Either way, the walk stops after the first link
                                        // for this word.
                                        if (!UseHyperlinkStyleProperties)
                                        {
                                            break;
                                        }

                                        SetHyperlinkBindings(hyperlink);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Marks that detection has run at least once, for every instance.
            processLinks = true;
        }

        /// <summary>
        /// Handles the RequestNavigate event of the Hyperlink control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Hyperlink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            SiCHyperlink hyperlink = sender as SiCHyperlink;
            if (hyperlink != null)
            {
                // The AbsoluteUri of the stored Uri is what gets opened.
                NavigateToUri(hyperlink.NavigateUri.AbsoluteUri);
            }
        }

        /// <summary>
        /// Initializes the timer.
        /// </summary>
        private void InitializeDelayedTextChangedEvent()
        {
            // Debounce: the running timer is stopped and started again, so it ticks only after one
            // second without a counted key.
            if (this.delayedTextChangedTimer != null)
            {
                this.delayedTextChangedTimer.Stop();
            }

            // A timer that already has its one-second interval is reused, so the Tick handler is
            // attached only once.
            if ((this.delayedTextChangedTimer == null) || (this.delayedTextChangedTimer.Interval.Seconds != 1))
            {
                this.delayedTextChangedTimer = new DispatcherTimer();
                this.delayedTextChangedTimer.Tick += new EventHandler(this.HandleDelayedTextChangedTimerTick);
                this.delayedTextChangedTimer.Interval = new TimeSpan(0, 0, 1);
            }

            this.delayedTextChangedTimer.Start();
        }

        /// <summary>
        /// Handles the DoUndo CommandBinding of the AppCommands Control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private static void DoUndo(object sender, ExecutedRoutedEventArgs args)
        {
        }

        /// <summary>
        /// Handles the LostFocus event of the RichTextBox control.
        /// </summary>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // On leaving, markup is rebuilt from the displayed text and written back when it
            // differs, so Text reflects the latest edits without waiting for the timer.
            base.OnLostFocus(e);
            int hyperLinkCountTextBefore;
            string newTextBefore = ProcessTextWithHyperLinks(new TextRange(Document.ContentStart, Document.ContentEnd).Text, 0, out hyperLinkCountTextBefore);
            if (!(this.Text?.Equals(newTextBefore) ?? false))
            {
                this.Text = newTextBefore;
            }
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.Input.Keyboard.KeyUp"></see> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.KeyEventArgs"></see> that contains the event data.</param>
        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            // The link state is updated only while the box has focus.
            if (this.IsFocused)
            {
                this.IsHyperLink = IsCursorOnHyperLink();
            }
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.Input.IInputElement.GotMouseCapture" /> routed event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The <see cref="MouseEventArgs" /> that contains the event data.</param>
        protected override void OnGotMouseCapture(MouseEventArgs e)
        {
            // Same refresh after a mouse press, so clicking onto a link updates IsHyperLink.
            if (this.IsFocused)
            {
                this.IsHyperLink = IsCursorOnHyperLink();
            }
        }

        /// <summary>
        /// Handles the GotFocus event of the RichTextBox control.
        /// </summary>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            this.IsOnFocus = true;
            // Gaining focus refreshes IsHyperLink from the current caret.
            this.IsHyperLink = IsCursorOnHyperLink();
        }

        /// <summary>
        /// Updates the text.
        /// </summary>
        private void UpdateText()
        {
            try
            {
                // The static flag swallows keys in every instance until the finally block resets
                // it.
                updatingLinks = true;
                lock (lockOnText)
                {
                    var artText = new TextRange(Document.ContentStart, Document.ContentEnd).Text;
                    var artTextBeforePosition = new TextRange(Document.ContentStart, CaretPosition).Text;
                    // textDiff is positive when text was removed and negative when text was added;
                    // links at or after the edit point shift by it. Example: 50 characters before,
                    // 53 now and the caret at 13 give textDiff −3, so links from index 10 on move
                    // 3 right and one at 20 becomes 23.
                    int textDiff = this.delayedPrevioustextLength - artText.Length;

                    for (int i = 0; i < this._presentHyperlinks.Count; i++)
                    {
                        if (_presentHyperlinks[i].HyperLinkIndex >= artTextBeforePosition.Length + textDiff)
                        {
                            _presentHyperlinks[i].HyperLinkIndex = _presentHyperlinks[i].HyperLinkIndex - textDiff;
                        }
                    }

                    int hyperLinkCountTextBefore;
                    // Markup is rebuilt with the corrected indexes and written back only when it
                    // differs from Text, which avoids an unnecessary rebuild and caret move.
                    string newTextBefore = ProcessTextWithHyperLinks(new TextRange(Document.ContentStart, Document.ContentEnd).Text, 0, out hyperLinkCountTextBefore);

                    var compTextArt = !(this.Text?.Equals(newTextBefore) ?? false);
                    if (compTextArt)
                    {
                        this.Text = newTextBefore;
                    }
                }

                return;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Reset in finally so an exception, which is swallowed above, cannot leave keys
                // blocked.
                updatingLinks = false;
            }
        }
        #endregion Methods
    }
}
