using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace FenraNo.Selectors
{
    /// <summary>
    /// TypeStyleSelector.
    /// </summary>
    [ContentProperty("Items")]
    public class SiCTypeStyleSelector : StyleSelector
    {
        private ArrayList _items;

        /// <summary>
        /// Items of SiCTypeStyleSelectorContainer.
        /// </summary>
        public IList Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new ArrayList();
                }

                return _items;
            }
        }

        /// <summary>
        /// Initializes a new instance of the SiCTypeStyleSelector class.
        /// </summary>
        public SiCTypeStyleSelector()
        {
        }

        /// <summary>
        /// Overrides the SelectStyle method.
        /// </summary>
        /// <returns>The style assigned to the item.</returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;

            if (Items != null)
            {
                foreach (object holder in Items)
                {
                    SiCTypeStyleSelectorContainer styleHolder = holder as SiCTypeStyleSelectorContainer;
                    if (styleHolder != null && styleHolder.TargetType == item.GetType() && styleHolder.TargetStyle != null)
                    {
                        style = styleHolder.TargetStyle;
                    }
                }
            }

            return style;
        }
    }
}
