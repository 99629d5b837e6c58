namespace FenraNo.CustomControls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    using FenraNo.Manager;

    /// <summary>
    /// <para>Erlaubt die Anzeige einer beliebigen Anzahl von Gruppenelementen</para>
    /// <para>Erwartet eine Anzahl von Gruppen, wobei ein Element immer einer</para>
    /// <para>bestimmten Gruppe angehört.</para>
    /// </summary>
    [TemplatePart(Name = "PART_Master", Type = typeof(SiCMasterDetailControl))]
    [TemplatePart(Name = "PART_Detail", Type = typeof(SiCMasterDetailControl))]
    [TemplatePart(Name = "PART_DetailContent", Type = typeof(Control))]
    public class SiCMasterDetailEditor : Control
    {
        #region Membervariables

        SiCMasterDetailControl _masterControl;
        SiCMasterDetailControl _detailControl;
        Control _detailViewboxContent;

        #endregion Membervariables

        #region Properties

        #region DataContext

        /// <summary>
        /// Identifiziert die <see cref="DataContext"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(SiIMasterDetailEditor), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(DataContextPropertyChanged)));

        /// <summary>
        /// Ruft einen DataContext ab oder legt diesen fest, der bevorzugt für das Binding verwendet wird.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den DataContext, der vorzugsweise fürs Binding verwendet wird.")]
        public SiIMasterDetailEditor DataContext
        {
            get { return (SiIMasterDetailEditor)GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        private static void DataContextPropertyChanged(DependencyObject sender,
                                                   DependencyPropertyChangedEventArgs args)
        {
            if (sender as SiCMasterDetailEditor is SiCMasterDetailEditor detailEditor &&
                sender as ListBox is ListBox listBox)
            {
                listBox.DataContext = detailEditor.DataContext;
            }
        }
        #endregion DataContext

        #region Title

        /// <summary>
        /// Identifiziert die <see cref="Title"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(String), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Ruft den angezeigten Titel des <see cref="SiCMasterDetailEditor"/> ab oder legt diesen fest.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den angezeigten Titel des SiCMasterDetailEditors.")]
        public String Title
        {
            get { return (String)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        #endregion Title

        #region HeaderImage

        /// <summary>
        /// Identifiziert die <see cref="HeaderImage"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty HeaderImageProperty =
            DependencyProperty.Register("HeaderImage", typeof(ImageSource), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata());

        /// <summary>
        /// Ruft das angezeigte Bild des <see cref="SiCMasterDetailEditor"/> ab oder legt dieses fest.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt das angezeigte Bild des SiCMasterDetailEditors.")]
        public ImageSource HeaderImage
        {
            get { return (ImageSource)GetValue(HeaderImageProperty); }
            set { SetValue(HeaderImageProperty, value); }
        }
        #endregion HeaderImage

        #region IsApplyForAllChecked

        /// <summary>
        /// Identifiziert die <see cref="IsApplyForAllEnabled"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsApplyForAllEnabledProperty =
            DependencyProperty.Register("IsApplyForAllEnabled", typeof(bool), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Ruft einen booleschen Wert ab oder legt diesen fest, der angibt, ob die Checkbox für ApplyForAll aktiviert ist oder nicht.
        /// Der Default ist False.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Ob Apply Checkbox enabled ist ")]
        public bool IsApplyForAllEnabled
        {
            get { return (bool)GetValue(IsApplyForAllEnabledProperty); }
            set { SetValue(IsApplyForAllEnabledProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsApplyForAllChecked"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsApplyForAllCheckedProperty =
            DependencyProperty.Register("IsApplyForAllChecked", typeof(bool), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob die Checkbox für ApplyForAll gechecked True oder nicht False ist.
        /// Der Default ist False.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Ob Apply Checkbox checked ist ")]
        public bool IsApplyForAllChecked
        {
            get { return (bool)GetValue(IsApplyForAllCheckedProperty); }
            set { SetValue(IsApplyForAllCheckedProperty, value); }
        }

        /// <summary>
        /// Identifiziert die <see cref="IsApplyForAllVisible"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsApplyForAllVisibleProperty =
            DependencyProperty.Register("IsApplyForAllVisible", typeof(bool), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob die Checkbox für ApplyForAll sichtbar True oder nicht sichtbar False ist.
        /// Der Default ist False.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Ob Apply Checkbox sichtbar ist ")]
        public bool IsApplyForAllVisible
        {
            get { return (bool)GetValue(IsApplyForAllVisibleProperty); }
            set { SetValue(IsApplyForAllVisibleProperty, value); }
        }

        /// <summary>
        /// Text von der Checkbox für ApplyForAll
        /// </summary>
        public string ApplyForAllText { get; } = SiCLanguageManager.TranslateString("IDS_eCP_ApplyForAll");

        /// <summary>
        /// Identifiziert die <see cref="ApplyForAllCommand"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty ApplyForAllCommandProperty =
           DependencyProperty.Register("ApplyForAllCommand", typeof(ICommand), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata());

        /// <summary>
        /// Ruft ein <see cref="ICommand"/> ab, oder legt ein CommandObjekt fest, das das Command beinhaltet,
        /// das gefeuert wird, wenn auf die Checkbox für ApplyForAll, geklickt wird.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Command das gefeuert wird, sobald die Chckbox geklickt wird")]
        public ICommand ApplyForAllCommand
        {
            get { return (ICommand)GetValue(ApplyForAllCommandProperty); }
            set { SetValue(ApplyForAllCommandProperty, value); }
        }
        #endregion IsApplyForAllChecked

        #region IsMasterCollapsible

        /// <summary>
        /// Identifiziert die <see cref="IsMasterCollapsible"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsMasterCollapsibleProperty =
           DependencyProperty.Register("IsMasterCollapsible", typeof(bool), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Ruft einen booleschen Wert ab, der angibt, ob der Master zu klappt werden kann (true) oder nicht (false).
        /// Es wird dann der entsprechende ExpandButton angezeigt (true) oder eben nicht (false).
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob der Master zugeklappt werden kann True oder nicht False." +
            "Es wird dann der entsprechende ExpandButton angezeigt True oder eben nicht False.")]
        public bool IsMasterCollapsible
        {
            get { return (bool)GetValue(IsMasterCollapsibleProperty); }
            set { SetValue(IsMasterCollapsibleProperty, value); }
        }
        #endregion IsMasterCollapsible

        #region IsDetailCollapsible

        /// <summary>
        /// Identifiziert die <see cref="IsDetailCollapsible"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty IsDetailCollapsibleProperty =
           DependencyProperty.Register("IsDetailCollapsible", typeof(bool), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Ruft einen booleschen Wert ab, der angibt, ob der Detail zugeklappt werden kann (true) oder nicht (false).
        /// Es wird dann der entsprechende ExpandButton angezeigt (true) oder eben nicht (false).
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob der Detail zugeklappt werden kann True oder nicht False." +
            "Es wird dann der entsprechende ExpandButton angezeigt True oder eben nicht False.")]
        public bool IsDetailCollapsible
        {
            get { return (bool)GetValue(IsDetailCollapsibleProperty); }
            set { SetValue(IsDetailCollapsibleProperty, value); }
        }
        #endregion IsDetailCollapsible

        #region ShowMasters

        /// <summary>
        /// Identifiziert die <see cref="ShowMasters"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty ShowMastersProperty =
            DependencyProperty.Register("ShowMasters", typeof(bool), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Ruft einen booleschen Wert ab oder legt diesen fest, ob die Master angezeigt werden sollen (true) oder nicht (false).
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob der Master angezeigt werden soll. Der Default ist true.")]
        public bool ShowMasters
        {
            get { return (bool)GetValue(ShowMastersProperty); }
            set { SetValue(ShowMastersProperty, value); }
        }
        #endregion ShowMasters

        #region ShowDetails

        /// <summary>
        /// Identifiziert die <see cref="ShowDetails"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty ShowDetailsProperty =
            DependencyProperty.Register("ShowDetails", typeof(bool), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Ruft einen booleschen Wert ab oder legt diesen fest, ob die Details angezeigt werden sollen (true) oder nicht (false).
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob die Details angezeigt werden sollen. Der Default ist true.")]
        public bool ShowDetails
        {
            get { return (bool)GetValue(ShowDetailsProperty); }
            set { SetValue(ShowDetailsProperty, value); }
        }
        #endregion ShowDetails

        #region CurrentMasterControlDataContext

        /// <summary>
        /// Identifiziert die <see cref="CurrentMasterControlDataContext"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty CurrentMasterControlDataContextProperty =
            DependencyProperty.Register("CurrentMasterControlDataContext", typeof(Object), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata());

        /// <summary>
        /// Ruft einen Wert ab oder legt diesen fest, der aktuell verwendet Master-DataContext verwendet.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den DataContext für den Master. ")]
        public Object CurrentMasterControlDataContext
        {
            get { return GetValue(CurrentMasterControlDataContextProperty); }
            set { SetValue(CurrentMasterControlDataContextProperty, value); }
        }
        #endregion CurrentMasterControlDataContext

        #region CurrentDetailControlDataContext

        /// <summary>
        /// Identifiziert die <see cref="CurrentDetailControlDataContext"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty CurrentDetailControlDataContextProperty =
            DependencyProperty.Register("CurrentDetailControlDataContext", typeof(object), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata());

        /// <summary>
        /// Ruft einen Wert ab oder legt diesen fest, der aktuell verwendet Detail-DataContext verwendet.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den DataContext für den Detail. ")]
        public object CurrentDetailControlDataContext
        {
            get { return GetValue(CurrentDetailControlDataContextProperty); }
            set { SetValue(CurrentDetailControlDataContextProperty, value); }
        }
        #endregion CurrentDetailControlDataContext

        #region MasterItemTemplateSelector

        /// <summary>
        /// Identifiziert die <see cref="MasterItemTemplateSelector"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty MasterItemTemplateSelectorProperty =
            DependencyProperty.Register("MasterItemTemplateSelector", typeof(DataTemplateSelector), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata());

        /// <summary>
        /// Ruft einen <see cref="DataTemplateSelector"/> ab oder legt diesen fest. Mit dessen Hilfe wird man in die Lage versetzt ein
        /// unterschiedliches visuelles Verhalten für alle Master-Items zu erzielen.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen TemplateSelector für alle Master-Items.")]
        public DataTemplateSelector MasterItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(MasterItemTemplateSelectorProperty); }
            set { SetValue(MasterItemTemplateSelectorProperty, value); }
        }
        #endregion MasterItemTemplateSelector

        #region DetailItemTemplateSelector

        /// <summary>
        /// Identifiziert die <see cref="DetailItemTemplateSelector"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty DetailItemTemplateSelectorProperty =
            DependencyProperty.Register("DetailItemTemplateSelector", typeof(DataTemplateSelector), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata());

        /// <summary>
        /// Ruft einen <see cref="DataTemplateSelector"/> ab oder legt diesen fest. Mit dessen Hilfe wird man in die Lage versetzt ein
        /// unterschiedliches visuelles Verhalten für alle Detail-Items zu erzielen.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen TemplateSelector für alle Master-Items.")]
        public DataTemplateSelector DetailItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(DetailItemTemplateSelectorProperty); }
            set { SetValue(DetailItemTemplateSelectorProperty, value); }
        }
        #endregion DetailItemTemplateSelector

        #region DetailStyleResourceKey

        /// <summary>
        /// Identifiziert die <see cref="DetailStyleResourceKey"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty DetailStyleResourceKeyProperty =
            DependencyProperty.Register("DetailStyleResourceKey", typeof(ComponentResourceKey), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(DetailStyleResourceKeyPropertyChanged)));

        private static void DetailStyleResourceKeyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender as SiCMasterDetailEditor is SiCMasterDetailEditor masterDetailEditor && e.NewValue != null &&
                masterDetailEditor._detailViewboxContent != null)
            {
                masterDetailEditor._detailViewboxContent.Style = masterDetailEditor.TryFindResource(e.NewValue) as Style;
            }
        }

        /// <summary>
        /// Ruft einen <see cref="ComponentResourceKey"/> ab oder legt diesen fest. Mit dessen Hilfe wird man in die Lage versetzt ein
        /// unterschiedliches visuelles Verhalten für die Anzeige einer visuellen Repräsentation des selektierten Detail-Elementes zu erzielen.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen ComponentResourceKey für die Anzeige eine visuellen Repräsentation des selektierten Detail-Elementes.")]
        public ComponentResourceKey DetailStyleResourceKey
        {
            get { return (ComponentResourceKey)GetValue(DetailStyleResourceKeyProperty); }
            set { SetValue(DetailStyleResourceKeyProperty, value); }
        }
        #endregion DetailStyleResourceKey

        #region PreviewKeyDownCommand

        /// <summary>
        /// Identifiziert die <see cref="PreviewKeyDownCommand"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty PreviewKeyDownCommandProperty =
          DependencyProperty.Register("PreviewKeyDownCommand", typeof(ICommand), typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata());

        /// <summary>
        /// Ruft ein <see cref="ICommand"/> ab oder legt dieses fest, das bei Bedienung des Keyboards mit den <see cref="KeyEventArgs"/> ausgeführt wird.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt ein Command, dass gefeuert wird, sobald die Tastatur bedient wird.")]
        public ICommand PreviewKeyDownCommand
        {
            get { return (ICommand)GetValue(PreviewKeyDownCommandProperty); }
            set { SetValue(PreviewKeyDownCommandProperty, value); }
        }
        #endregion PreviewKeyDownCommand

        #region SetFocusSwitch

        /// <summary>
        /// Identifiziert die <see cref="SetFocusSwitch"/>-Abhängigkeitseigenschaft.
        /// </summary>
        public static readonly DependencyProperty SetFocusSwitchProperty =
            DependencyProperty.Register(
                "SetFocusSwitch",
                typeof(bool),
                typeof(SiCMasterDetailEditor),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(SetFocusSwitchPropertyChanged)));

        /// <summary>
        /// Ruft einen Wert ab oder legt diesen fest, der wie ein Tastschalter zu bedienen ist.
        /// Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.")]
        public bool SetFocusSwitch
        {
            get { return (bool)GetValue(SetFocusSwitchProperty); }
            set { SetValue(SetFocusSwitchProperty, value); }
        }

        /// <summary>
        /// Wird die <see cref="SetFocusSwitch"/>-Abhängigkeitseigenschaft
        /// auf True gesetzt, dann wird das Element in den Fokus gesetzt.
        /// Ansonsten passiert nichts.
        /// </summary>
        /// <param name="sender">Element was den Wert geändert hat.</param>
        /// <param name="args"><see cref="DependencyPropertyChangedEventArgs"/> Argument.</param>
        private static void SetFocusSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCMasterDetailEditor element && args.NewValue != null && (bool)args.NewValue)
            {
                element.Focus();
                element.Dispatcher.BeginInvoke((Action)delegate
                {
                    element.SetCurrentValue(SetFocusSwitchProperty, false);
                }, DispatcherPriority.Send);
            }
        }
        #endregion SetFocusSwitch

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instance der <see cref="SiCMasterDetailEditor"/>.
        /// </summary>
        public SiCMasterDetailEditor()
            : this(null) { }

        /// <summary>
        /// Initialisiert eine neue Instance der <see cref="SiCMasterDetailEditor"/>.
        /// </summary>
        /// <param name="masterDetailEditorContext"><see cref="SiIMasterDetailEditor"/> DatenContext für den SiCMasterDetailEditor zum Binding.</param>
        public SiCMasterDetailEditor(SiIMasterDetailEditor masterDetailEditorContext = null)
            : base()
        {
            if (masterDetailEditorContext != null)
            {
                DataContext = masterDetailEditorContext;
            }

            Loaded += SiCMasterDetailEditor_Loaded;
        }

        private void SiCMasterDetailEditor_Loaded(object sender, RoutedEventArgs e)
        {
            Focus();
        }

        static SiCMasterDetailEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMasterDetailEditor), new FrameworkPropertyMetadata(typeof(SiCMasterDetailEditor)));
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Beim Anwenden der Vorlage werden die in der Vorlage belegten Felder in Members übergeben.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Suche/Übernahme der in der Style oder im ControlTemplate definierten Member
            _masterControl = GetTemplateChild("PART_Master") as SiCMasterDetailControl;
            _detailControl = GetTemplateChild("PART_Detail") as SiCMasterDetailControl;
            _detailViewboxContent = GetTemplateChild("PART_DetailContent") as Control;

            if (_detailViewboxContent != null && DetailStyleResourceKey != null)
            {
                _detailViewboxContent.Style = TryFindResource(DetailStyleResourceKey) as Style;
            }
        }

        /// <inheritdoc/>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (PreviewKeyDownCommand != null && PreviewKeyDownCommand.CanExecute(e))
            {
                PreviewKeyDownCommand.Execute(e);
            }
        }

        /// <inheritdoc/>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return base.OnCreateAutomationPeer();
        }
        #endregion Methods
    }
}
