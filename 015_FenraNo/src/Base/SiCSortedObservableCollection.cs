/*
 * Keeps a ListCollectionView over itself, created in the constructor and exposed as
 * CollectionView. SortOrder replaces all sort descriptions with one that compares the items
 * themselves.
 */
using System.ComponentModel;
using System.Windows.Data;
using FenraNo.Collection;


namespace FenraNo.Base
{
    /// <summary>
    ///     .
    /// </summary>
    public class SiCSortedObservableCollection<TItem> : SiCObservableCollection<TItem>
    {
        #region constructors

        /// <summary>
        ///     .
        /// </summary>
        public SiCSortedObservableCollection()
        {
            _collectionView = new ListCollectionView(this);
        }
        #endregion

        #region public properties

        /// <summary>
        ///     .
        /// </summary>
        public ListCollectionView CollectionView { get { return _collectionView; } }

        #endregion
        #region private fields

        private readonly ListCollectionView _collectionView;
        #endregion

        #region public methods

        /// <summary>
        ///     .
        /// </summary>
        public void SortOrder(ListSortDirection order)
        {
            // Clearing first leaves exactly one sort key.
            _collectionView.SortDescriptions.Clear();
            // An empty property name sorts on each item as a whole rather than on one of its
            // properties.
            _collectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("", order));
        }
        #endregion
    }
}
