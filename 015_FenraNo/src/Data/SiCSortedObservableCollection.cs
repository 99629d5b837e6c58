/*
 * An observable collection that owns a ListCollectionView over itself. SortOrder sorts only that
 * view and leaves the collection's own order untouched.
 */
using System.ComponentModel;
using System.Windows.Data;

namespace FenraNo.Data
{
    public class SiCSortedObservableCollection<TItem> : SiCObservableCollection<TItem>
    {
        public ListCollectionView CollectionView
        {
            get { return _collectionView; }
        }
        private readonly ListCollectionView _collectionView;

        public SiCSortedObservableCollection()
            : base()
        {
            _collectionView = new ListCollectionView(this);
        }

        public void SortOrder(ListSortDirection order)
        {
            // Cleared first so each call leaves exactly one sort description, replacing the
            // previous direction.
            _collectionView.SortDescriptions.Clear();
            _collectionView.SortDescriptions.Add(new SortDescription("", order)); 
        }
    }
}
