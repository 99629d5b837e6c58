/*
 * Defines an ItemsControl whose items are wrapped in SiCSelectionListItem containers. By default
 * these are laid out in a StackPanel named PART_SelectionListItemsPanel. The static constructor
 * builds that panel template once and makes it the ItemsPanel default for this type. During
 * container preparation, each DependencyObject item is handed to its container before the base
 * preparation runs.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FenraNo.SelectionList
{
    /// <summary>
    /// Represents a control that lists selectable items.
    /// </summary>
    public class SiCSelectionList : ItemsControl
    {
        private static readonly ItemsPanelTemplate defaultItemsPanelTemplate;
        
        // Using a DependencyProperty as the backing store for HasOptionalItems.  This enables animation, styling, binding, etc...
        private static readonly DependencyPropertyKey HasOptionalItemsPropertyKey = DependencyProperty.RegisterReadOnly("HasOptionalItems", typeof(bool), typeof(SiCSelectionList), new PropertyMetadata(false));
        /// <summary>
        /// Public read-only handle; only this class can write the value, through the private key.
        /// </summary>
        public static readonly DependencyProperty HasOptionalItemsProperty = HasOptionalItemsPropertyKey.DependencyProperty;
        
        static SiCSelectionList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCSelectionList), new FrameworkPropertyMetadata(typeof(SiCSelectionList)));                       
            var itemsPanel = new FrameworkElementFactory(typeof(StackPanel));
            itemsPanel.SetValue(NameProperty, "PART_SelectionListItemsPanel");
            defaultItemsPanelTemplate = new ItemsPanelTemplate(itemsPanel);
            
            // default value:
            ItemsPanelProperty.OverrideMetadata(typeof(SiCSelectionList), new FrameworkPropertyMetadata(defaultItemsPanelTemplate));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SiCItemsControlAutomationPeer(this);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SiCSelectionListItem();
        }

        /// <summary>
        /// Items that already are SiCSelectionListItem instances are shown as they are, without an
        /// extra wrapper.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SiCSelectionListItem;
        }

        /// <summary>
        /// Items that are not DependencyObjects skip PrepareForItem, so their container gets no
        /// initial visual-state update from this method.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            SiCSelectionListItem sli = element as SiCSelectionListItem;

            if (sli != null)
            {
                DependencyObject depObj = item as DependencyObject;
                if (depObj != null)
                {
                    sli.PrepareForItem(depObj);
                }
            }

            base.PrepareContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Gets a value indicating whether there are any active optional items.
        /// </summary>
        public bool HasOptionalItems
        {
            get { return (bool)GetValue(HasOptionalItemsPropertyKey.DependencyProperty); }
            private set { SetValue(HasOptionalItemsPropertyKey, value); }
        }
    }
}
