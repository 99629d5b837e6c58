/*
 * Wraps a source of items in a ListCollectionView, filters it against a stored value and hands
 * back a result shaped by the owning extension's settings. Setting ItemsSource, directly or
 * through a binding, builds a new view, and the CollectionView change callback moves the
 * FilterItem predicate from the old view to the new one. UpdateSelection stores the filter value
 * and refreshes the view, which re-runs FilterItem for each item. GetResult then reads the
 * filtered view and shapes it according to ReturnValue and ValuePath. The extension's SearchPath,
 * ValuePath and ReturnValue are read again on every filter and result call rather than copied.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace FenraNo.Markup
{
    /// <summary>
    /// Derives from DependencyObject so that ItemsSource can be the target of a binding set by the
    /// extension base.
    /// </summary>
    class SiCCollectionViewExpression : DependencyObject
    {
        #region Dependency-Properties

        public static readonly DependencyProperty CollectionViewProperty = DependencyProperty.Register("CollectionView",
            typeof(ListCollectionView), typeof(SiCCollectionViewExpression),
            new FrameworkPropertyMetadata(null, CollectionViewPropertyChanged));

        /// <summary>
        /// Settings source shared with the extension; a later change to its paths only shows up at
        /// the next Refresh or GetResult.
        /// </summary>
        protected SiCCollectionViewExtensionBase CollectionViewExtension { get; private set; }

        public ListCollectionView CollectionView
        {
            get { return (ListCollectionView)GetValue(CollectionViewProperty); }
            set { SetValue(CollectionViewProperty, value); }
        }

        static void CollectionViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SiCCollectionViewExpression)sender).OnCollectionViewChanged((ListCollectionView)args.OldValue, (ListCollectionView)args.NewValue);
        }

        /// <summary>
        /// Clearing the old view's Filter stops it from calling back into this instance, so only
        /// the current view is ever filtered by FilterItem.
        /// </summary>
        protected virtual void OnCollectionViewChanged(ListCollectionView oldValue, ListCollectionView newValue)
        {
            if (oldValue != null)
            {
                oldValue.Filter = null;
            }
            if (newValue != null)
            {
                newValue.Filter = FilterItem;
            }
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource",
            typeof(object), typeof(SiCCollectionViewExpression),
            new FrameworkPropertyMetadata(null, ItemsSourcePropertyChanged));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        static void ItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SiCCollectionViewExpression)sender).OnItemsSourceChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// A null source clears the view; any other value builds a fresh view, and assigning it
        /// through CollectionView moves the filter onto it.
        /// </summary>
        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            CollectionView = newValue == null
                    ? null
                    : CreateListCollectionView(newValue);
        }

        #endregion //Dependency-Properties

        public SiCCollectionViewExpression(SiCCollectionViewExtensionBase collectionViewConverterExtension)
        {
            CollectionViewExtension = collectionViewConverterExtension;
        }

        object _filterValue;
        /// <summary>
        /// UnsetValue as the filter value keeps every item. Otherwise the item, or its value at
        /// SearchPath, must match through object.Equals, which also compares types: a boxed int 1
        /// does not match a boxed long 1.
        /// </summary>
        bool FilterItem(object item)
        {
            if (_filterValue == DependencyProperty.UnsetValue)
            {
                return true;
            }

            string searchPath = CollectionViewExtension.SearchPath;
            return Equals(string.IsNullOrEmpty(searchPath) ? item : SiCWpfTools.GetValue(item, searchPath), _filterValue);
        }

        /// <summary>
        /// An IList, or the list from an IListSource, is wrapped as it is. Any other IEnumerable is
        /// copied once into an ArrayList, so later changes to that source are not seen. Anything
        /// else throws.
        /// </summary>
        ListCollectionView CreateListCollectionView(object items)
        {
            var list = (items as IList) ?? (items as IListSource)?.GetList();
            if (list == null && items is IEnumerable)
            {
                list = new ArrayList();
                foreach (var item in (IEnumerable)items)
                {
                    list.Add(item);
                }
            }
            if (list == null)
            {
                throw new InvalidOperationException(string.Format("{0}: {1} is not Supported for Items",
                    GetType().FullName, items.GetType().FullName));
            }
            return new ListCollectionView(list);
        }

        /// <summary>
        /// The comparison is by reference, so two separately boxed equal values still count as a
        /// change and cause a refresh. With no view yet, the value is only stored and applies once
        /// a view exists.
        /// </summary>
        protected internal void UpdateSelection(object filterValue)
        {
            if (_filterValue == filterValue)
            {
                return;
            }
            _filterValue = filterValue;
            CollectionView?.Refresh();
        }

        /// <summary>
        /// Returns null while no view exists, whatever ReturnValue is set to.
        /// </summary>
        internal object GetResult(object filterValue)
        {
            var collectionView = CollectionView;
            if (collectionView == null)
            {
                return null;
            }
            object result;
            var valuePath = CollectionViewExtension.ValuePath;
            bool hasValuePath = !string.IsNullOrEmpty(valuePath);
            switch (CollectionViewExtension.ReturnValue)
            {
                default:
                    throw new IndexOutOfRangeException(string.Format("{0}: ReturnValue out of range ({1})",
                        CollectionViewExtension.GetType().FullName, CollectionViewExtension.ReturnValue));
                // Without a ValuePath the live filtered view itself is returned. With one, it
                // falls through to List, because projecting the values needs a separate list.
                case SiECollectionViewReturnValue.Enumeration:
                    if (!hasValuePath)
                    {
                        return collectionView;
                    }
                    goto case SiECollectionViewReturnValue.List;
                case SiECollectionViewReturnValue.List:
                    var resultList = new ArrayList(collectionView.Count);
                    if (hasValuePath)
                    {
                        // PropertyGroupDescription resolves the property path on each item. Null
                        // items stay null in the list instead of being resolved.
                        var pgd = new PropertyGroupDescription(valuePath);
                        foreach (var item in collectionView)
                        {
                            resultList.Add(item == null ? null : pgd.GroupNameFromItem(item, 0, null));
                        }
                    }
                    else
                    {
                        foreach (var item in collectionView)
                        {
                            resultList.Add(item);
                        }
                    }
                    return resultList;
                // The count of items left after filtering; ValuePath is not applied to it.
                case SiECollectionViewReturnValue.Count:
                    return collectionView.Count;
                case SiECollectionViewReturnValue.CurrentItem:
                    result = collectionView.CurrentItem;
                    break;
                case SiECollectionViewReturnValue.FirstItem:
                    // The first item in view order, or null when the filter leaves nothing.
                    var enumerator = ((IEnumerable)collectionView).GetEnumerator();
                    result = enumerator.MoveNext() ? enumerator.Current : null;
                    break;
            }
            // Only CurrentItem and FirstItem reach this point; a null result skips the ValuePath
            // lookup.
            if (result == null)
            {
                return null;
            }

            if (!hasValuePath)
            {
                return result;
            }
            return SiCWpfTools.GetValue(result, valuePath);
        }
    }
}
