using FenraNo.Automation;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Eine Header Control, hauptsächlich vorgesehen für das MasterDetailControl.
    /// </summary>
    public class SiCMasterDetailControlHeader : ListBox
    {
        /// <summary>
        /// DependencyProperty für das databinding.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
        DependencyProperty.Register("DataContext", typeof(SiIMasterDetailControlHeader), typeof(SiCMasterDetailControlHeader),
                                    new FrameworkPropertyMetadata(null, DataContextPropertyChanged));

        /// <summary>
        /// Gets or sets the DataContext of the SiCMasterDetailControlHeader.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den DataContext, der vorzugsweise fürs Binding verwendet wird.")]
        public SiIMasterDetailControlHeader DataContext
        {
            get { return (SiIMasterDetailControlHeader)GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        private static void DataContextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender as SiCMasterDetailControlHeader;
            var listbox = sender as ListBox;
            if (element != null && listbox != null)
            {
                listbox.DataContext = element.DataContext;
            }
        }

        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public SiCMasterDetailControlHeader() : this(null) { }

        /// <summary>
        /// Konstruktor mit MasterEditorContext 
        /// </summary>
        /// <param name="masterDetailControlHeaderContext"></param>
        public SiCMasterDetailControlHeader(SiIMasterDetailControlHeader masterDetailControlHeaderContext)
        {
            if (masterDetailControlHeaderContext != null)
            {
                DataContext = masterDetailControlHeaderContext;
            }
        }

        static SiCMasterDetailControlHeader()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCMasterDetailControlHeader), new FrameworkPropertyMetadata(typeof(SiCMasterDetailControlHeader)));
        }

        /// <summary>
        /// Wird aufgerufen um SiCMasterDetailControlHeaderItem zu erzeugen.
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SiCMasterDetailControlHeaderItem();
        }

        /// <summary>
        /// show if item is its own container.
        /// </summary>
        /// <param name="item">Item</param>
        /// <returns>True falls es dieser Typ ist, ansonsten False</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SiCMasterDetailControlHeaderItem;
        }

        /// <summary>
        /// Wird aufgerufen wenn bestehende Items gelöscht, verschoben oder ersetzt werden. 
        /// </summary>
        /// <param name="element">Element</param>
        /// <param name="item">Item</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            var relement = element as SiCMasterDetailControlHeaderItem;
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

            var relement = element as SiCMasterDetailControlHeaderItem;
            var ritem = item as SiIMasterDetailControlHeaderItem;
            if (relement != null && ritem != null)
            {
                relement.Content = ritem;

                if (item is SiIMasterDetailControlHeaderItemButton)
                {
                    relement.StylePattern = SiEMasterDetailControlHeaderItemStylePattern.Button;
                }
                else if (item is SiIMasterDetailControlHeaderItemToggleButton)
                {
                    relement.StylePattern = SiEMasterDetailControlHeaderItemStylePattern.ToggleButton;
                }
                else if (item is SiIMasterDetailControlHeaderItemTextBox)
                {
                    relement.StylePattern = SiEMasterDetailControlHeaderItemStylePattern.TextBox;
                }
            }
        }

        /// <summary>
        /// Creates the automation peer for this control.
        /// </summary>
        /// <returns>Returns the correct automation peer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SiCMasterDetailControlHeaderAutomationPeer(this);
        }
    }
}
