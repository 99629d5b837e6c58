/*
 * Holds one group, a key plus the items that share it. Key is set only by the constructor, and
 * Items is an ObservableCollection so bound views follow additions and removals.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace FenraNo.Data
{
    [DebuggerDisplay("SiCGroup[Key={Key}, Items.Count={Items.Count}]")]
    public class SiCGroup<TGroupProperty, TItem>
    {
        private TGroupProperty _key;
        private ObservableCollection<TItem> _items;

        public TGroupProperty Key
        {
            get { return _key; }
            private set
            {
                _key = value;
            }
        }

        public ObservableCollection<TItem> Items
        {
            get { return _items; }
        }

        public bool IsEmpty
        {
            get
            {
                return (_items == null) || (_items.Count == 0);
            }
        }

        public SiCGroup(TGroupProperty key, ObservableCollection<TItem> items = null)
        {
            Key = key;
            // Without a list, the group makes its own. A list passed in is used as is, so changes
            // made through either reference show in both.
            if (items == null)
            {
                _items = new ObservableCollection<TItem>();
            }
            else
            {
                _items = items;
            }
        }
    }
}
