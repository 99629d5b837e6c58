/*
 * A GroupDescription that finds each item's group name by calling a delegate on the item. An item
 * that is not a TItem, or any item while no getter is set, is returned as its own group name.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace FenraNo.Data
{
    public class SiCDelegateGroupDescription<TItem, TProperty> : GroupDescription
        where TItem : class
    {
        private Func<TItem, TProperty> _propertyGetter;

        public Func<TItem, TProperty> PropertyGetter
        {
            get
            {
                return _propertyGetter;
            }
            set
            {
                _propertyGetter = value;
                // Raising PropertyChanged notifies whatever listens to this description that the
                // grouping rule was replaced.
                OnPropertyChanged(new PropertyChangedEventArgs("PropertyGetter"));
            }
        }

        public SiCDelegateGroupDescription(Func<TItem, TProperty> propertyGetter)
        {
            PropertyGetter = propertyGetter;
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            TItem i = item as TItem;
            if ((i != null) && (PropertyGetter != null))
            {
                TProperty groupKey = PropertyGetter(i);
                return groupKey;
            }
            // With the item itself as the name, each such item lands in its own group unless other
            // names compare equal to it.
            return item;
        }
    }
}
