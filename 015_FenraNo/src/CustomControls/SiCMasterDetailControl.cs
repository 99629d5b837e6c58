using FenraNo.Automation;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Eine MasterDetailControl, hauptsächlich vorgesehen für Detail Einstellungen.
    /// </summary>
    [TemplatePart(Name = TemplatePartNameHeader, Type = typeof(SiCMasterDetailControlHeader))]
    [TemplatePart(Name = TemplatePartNameContentExpander, Type = typeof(Expander))]
    public class SiCMasterDetailControl : ListBox
    {
        private const string TemplatePartNameHeader = "PART_Header";
        private const string TemplatePartNameContentExpander = "PART_ContentExpander";

        /// <summary>
        /// Referenz auf den Header Teil
        /// </summary>
        internal SiCMasterDetailControlHeader Header { get; private set; }
        /// <summary>
        /// Referenz auf den Content, der aufgeklappt werden kann.
        /// </summary>
        internal Expander ContentExpander { get; private set; }

        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
        DependencyProperty.Register("DataContext", typeof(SiIMasterDetailControl), typeof(SiCMasterDetailControl),
                                    new FrameworkPropertyMetadata(null, DataContextPropertyChanged));

        /// <summary>
        /// Returns the translation for "Customized"
        /// </summary>
        public string WatermarkCustomized { get { return FenraNo.Manager.SiCLanguageManager.TranslateString("IDS_Customized", ""); } }

        /// <summary>
        /// Gets or sets the DataContext of the SiCMasterDetailControl.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den DataContext, der vorzugsweise fürs Binding verwendet wird.")]
        public SiIMasterDetailControl DataContext
        {
            get { return (SiIMasterDetailControl)GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        private static void DataContextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender as SiCMasterDetailControl;
            var listbox = sender as ListBox;
            if (element != null && listbox != null)
            {
                listbox.DataContext = element.DataContext;
            }
        }

        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty HeaderItemsSourceProperty =
        DependencyProperty.Register("HeaderItemsSource", typeof(IEnumerable), typeof(SiCMasterDetailControl));

        /// <summary>
        /// Gets or sets eine Liste mit Items für den Header. 
        /// Diese werden an den SiCMasterDetailControlHeader weitergeleitet und daraus entsprechende SiCMasterDetailControlHeaderItem generiert.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt eine Liste mit Items für den Header. Diese werden an den SiCMasterDetailControlHeader weitergeleitet und daraus entsprechende SiCMasterDetailControlHeaderItem generiert.")]
        public IEnumerable HeaderItemsSource
        {
            get { return (IEnumerable)GetValue(HeaderItemsSourceProperty); }
            set { SetValue(HeaderItemsSourceProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty IsCollapsibleProperty =
        DependencyProperty.Register("IsCollapsible", typeof(bool), typeof(SiCMasterDetailControl), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets or sets ob das Control bzw. der Detail Pageteil eingeklappt werden kann.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob dieses Control zugeklappt werden kann True oder nicht False." +
                     "Es wird dann der entsprechende ExpandButton angezeigt True oder eben nicht False.")]
        public bool IsCollapsible
        {
            get { return (bool)GetValue(IsCollapsibleProperty); }
            set { SetValue(IsCollapsibleProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty IsDetailProperty =
        DependencyProperty.Register("IsDetail", typeof(bool), typeof(SiCMasterDetailControl), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets ob das Control bzw. der Detail Pageteil eingeklappt werden kann.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der angibt, ob dieses Control zugeklappt werden kann False oder nicht True." +
                     "Es wird dann der entsprechende ComboBox mit Header informationen angezeigt False oder eben nicht True.")]
        public bool IsDetail
        {
            get { return (bool)GetValue(IsDetailProperty); }
            set { SetValue(IsDetailProperty, value); }
        }


        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty SetFocusSwitchProperty =
        DependencyProperty.Register("SetFocusSwitch", typeof(bool), typeof(SiCMasterDetailControl),
                                    new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SetFocusSwitchPropertyChanged));

        /// <summary>
        /// Gets or sets ein Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der wie ein Tastschalter zu bedienen ist. Ein Setzen der Property auf True bewirkt die Ausführung der Funktion Focus.")]
        public bool SetFocusSwitch
        {
            get { return (bool)GetValue(SetFocusSwitchProperty); }
            set { SetValue(SetFocusSwitchProperty, value); }
        }

        private static void SetFocusSwitchPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender as SiCMasterDetailControl;
            if (element != null && args.NewValue != null && (bool)args.NewValue)
            {
                element.Focus();
                element.Dispatcher.BeginInvoke(new Action(() => element.SetCurrentValue(SetFocusSwitchProperty, false)),
                                               System.Windows.Threading.DispatcherPriority.Send, null);
            }
        }

        

        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public SiCMasterDetailControl() : this(null) { }

        /// <summary>
        /// Konstruktor mit MasterDetailControlContext 
        /// </summary>
        /// <param name="masterDetailControlContext"></param>
        public SiCMasterDetailControl(SiIMasterDetailControl masterDetailControlContext)
        {
            if (masterDetailControlContext != null)
            {
                DataContext = masterDetailControlContext;
            }
        }

        static SiCMasterDetailControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMasterDetailControl), new FrameworkPropertyMetadata(typeof(SiCMasterDetailControl)));
        }

        /// <summary>
        /// Template-Verarbeitung.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Header = GetTemplateChild(TemplatePartNameHeader) as SiCMasterDetailControlHeader;
            ContentExpander = GetTemplateChild(TemplatePartNameContentExpander) as Expander;
        }

        /// <summary>
        /// Wird aufgerufen um SiCMasterDetailControlItem zu erzeugen.
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SiCMasterDetailControlItem();
        }

        /// <summary>
        /// show if item is its own container.
        /// </summary>
        /// <param name="item">Item</param>
        /// <returns>True falls es dieser Typ ist, ansonsten False</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SiCMasterDetailControlItem;
        }

        /// <summary>
        /// Wird aufgerufen wenn bestehende Items gelöscht, verschoben oder ersetzt werden. 
        /// </summary>
        /// <param name="element">Element</param>
        /// <param name="item">Item</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            var relement = element as SiCMasterDetailControlItem;
            if (relement != null)
            {
                relement.DataContext = null;
            }
        }

        /// <summary>
        /// Überschreibt das Control-Verhalten wenn es die entsprechenden Objekte prepariert.
        /// </summary>
        /// <param name="element">Element</param>
        /// <param name="item">Item</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var relement = element as SiCMasterDetailControlItem;
            var ritem = item as SiIMasterDetailControlItem;
            if (relement != null && ritem != null)
            {
                relement.DataContext = ritem;
            }
        }

        /// <summary>
        /// Creates the automation peer for this control.
        /// </summary>
        /// <returns>Returns the correct automation peer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SiCMasterDetailControlAutomationPeer(this);
        }
    }
}
