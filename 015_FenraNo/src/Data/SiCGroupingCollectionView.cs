/*
 * Keeps a live grouped copy of an observable list: each item that passes Filter goes into the
 * SiCGroup picked by the key from GroupPropertyGetter. The constructor subscribes to
 * CollectionChanged. Add, Remove and Replace are handled one item at a time, while Reset and any
 * Filter change rebuild everything. The dictionary serves key lookup, and Groups holds the same
 * group objects in creation order for binding; CreateAndAddEmptyGroup and RemoveGroupIfEmpty keep
 * the two in step. A group appears with its first item and disappears when its last item leaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FenraNo.Data
{
    public class SiCGroupingCollectionView<TGroupProperty, TItem, TCollection>
        where TCollection : INotifyCollectionChanged, IList
    {

        private TCollection _observedCollection;
        /// <summary>
        /// It must return a non-null key for every item it sees, because GetGroup throws on null.
        /// </summary>
        private Func<TItem, TGroupProperty> _groupPropertyGetter;	
        private Func<TItem, bool> _filter;
        /// <summary>
        /// Keys are matched with the default equality of TGroupProperty.
        /// </summary>
        private Dictionary<TGroupProperty, SiCGroup<TGroupProperty, TItem>> _groupedItems = new Dictionary<TGroupProperty, SiCGroup<TGroupProperty, TItem>>();
        private object _groupKeysLock = new object();
        private ObservableCollection<SiCGroup<TGroupProperty, TItem>> _groups = new ObservableCollection<SiCGroup<TGroupProperty, TItem>>();



        public Func<TItem, TGroupProperty> GroupPropertyGetter
        {
            get { return _groupPropertyGetter; }
            private set
            {
                _groupPropertyGetter = value;				
            }
        }

        public ObservableCollection<SiCGroup<TGroupProperty, TItem>> Groups
        {
            get
            {
                return _groups;
            }
        }

        public Func<TItem, bool> Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                // A rebuild throws away every existing SiCGroup and creates new ones, so views
                // bound to old group objects see them removed from Groups.
                HandleReset();
            }
        }

        public SiCGroupingCollectionView(TCollection collectionToObserve, Func<TItem, TGroupProperty> groupPropertyGetter)
        {
            if (collectionToObserve == null)
            {
                throw new ArgumentNullException("collectionToObserve");
            }
            if (groupPropertyGetter == null)
            {
                throw new ArgumentNullException("groupPropertyGetter");
            }

            _observedCollection = collectionToObserve;
            GroupPropertyGetter = groupPropertyGetter;

            _observedCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(m_observedCollection_CollectionChanged);
            // Builds the initial groups from the items already in the collection.
            HandleReset();
        }

        private SiCGroup<TGroupProperty, TItem> GetGroup(TGroupProperty groupKey, bool createAndAddIfNotFound)
        {
            if (groupKey == null)
            {
                // Dictionary cannot hold a null key, so no group could ever exist for one.
                throw new ArgumentNullException("groupKey", "Der Gruppen-Key darf nicht <null> sein, da keine Gruppe mit diesem Key existieren kann!");
            }
            SiCGroup<TGroupProperty, TItem> group = null;

            if (!_groupedItems.TryGetValue(groupKey, out group))
            {
                // With createAndAddIfNotFound false, an unknown key yields null.
                if (createAndAddIfNotFound)
                {
                    group = CreateAndAddEmptyGroup(groupKey);
                }
            }

            return group;
        }

        private void m_observedCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    HandleItemsAdded(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    HandleItemsRemoved(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    HandleReset();
                    break;
                // Replace is handled as remove then add, so the new item may land in a different
                // group than the old one.
                case NotifyCollectionChangedAction.Replace:
                    HandleItemsRemoved(e.OldItems);
                    HandleItemsAdded(e.NewItems);
                    break;
                // Moves are ignored: the order inside groups follows insertion, not the source
                // order.
                case NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        private void HandleItemsAdded(IList addedItems)
        {
            if (addedItems != null)
            {
                // The cast in foreach means every element must be a TItem, or an
                // InvalidCastException is thrown.
                foreach (TItem addedItem in addedItems)
                {
                    // An item rejected by the filter gets no group, so no empty group is created
                    // for it.
                    if (Filter != null)
                    {
                        if (!Filter(addedItem))
                        {
                            continue;
                        }
                    }
                    TGroupProperty groupProperty = GroupPropertyGetter(addedItem);
                    SiCGroup<TGroupProperty, TItem> group = GetGroup(groupProperty, true);
                    //Wenn wir das ganze um eine ordentliche ValuePropertyGetter ergänzen würden, könnten wir auch hier eine ordentliche
                    //Sortierung einführen. Aktuell wird der Typ der Gruppen-Eigenschaft nicht gekannt und damit auch nicht ver'glichen'.
                    group.Items.Add(addedItem);
                }
            }
        }

        private void HandleItemsRemoved(IList removedItems)
        {
            if (removedItems != null)
            {
                foreach (TItem removedItem in removedItems)
                {
                    // The key is computed from the item's current state, so an item whose key
                    // changed after it was added is looked for under its new key.
                    TGroupProperty groupProperty = GroupPropertyGetter(removedItem);
                    SiCGroup<TGroupProperty, TItem> group = GetGroup(groupProperty, false);
                    if (group != null)
                    {
                        // Removes only the first equal occurrence, so duplicates leave one at a
                        // time.
                        group.Items.Remove(removedItem);
                        RemoveGroupIfEmpty(group);
                    }
                }
            }
        }

        private void HandleReset()
        {
            // Both indexes are cleared before the refill, which passes the observed collection
            // itself as the list of added items.
            _groupedItems.Clear();
            _groups.Clear();
            HandleItemsAdded(_observedCollection);
        }

        private SiCGroup<TGroupProperty, TItem> CreateAndAddEmptyGroup(TGroupProperty groupKey)
        {
            SiCGroup<TGroupProperty, TItem> newGroup = new SiCGroup<TGroupProperty, TItem>(groupKey);
            _groupedItems.Add(groupKey, newGroup);
            // New groups are appended, so Groups follows the order of first appearance; for
            // example, items keyed B, A, B give groups [B, A].
            _groups.Add(newGroup);
            return newGroup;
        }

        private void RemoveGroupIfEmpty(SiCGroup<TGroupProperty, TItem> group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            if ((group.Items == null) || (group.Items.Count == 0))
            {
                _groupedItems.Remove(group.Key);
                _groups.Remove(group);
            }
        }

        /// <summary>
        /// Public lookup only: it returns null for an unknown key and never creates a group, but
        /// still throws on a null key.
        /// </summary>
        public SiCGroup<TGroupProperty, TItem> GetGroup(TGroupProperty groupKey)
        {
            return GetGroup(groupKey, false);
        }
    }
}
