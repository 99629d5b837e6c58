/*
 * Presents an ordered set of child lists as one flat read-only list. The item at a combined index
 * is found by walking the children in order and subtracting each one's count until the index falls
 * inside one. Subclasses supply GetList to turn each child into an IList. Every count, lookup and
 * copy is recomputed from the children; the only cached state is the set of subscribed notifiers.
 * The constructor hooks the outer list's change events and each child list's own events, and the
 * handlers turn child positions into combined indexes through CountTo and ExpandIndex before
 * raising them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;

namespace FenraNo.Collections
{
	/// <summary>
	/// Implements wrapper to provide many collections as a single list.
	/// </summary>
	/// <typeparam name="TChildList">Type of inner lists.</typeparam>
	/// <typeparam name="T">Type of item.</typeparam>
	/// <remarks>Call <see cref="GetList(TChildList)"/> to get list.</remarks>
	public abstract class SiCObservableListsReadOnlyWrapperBase<T, TChildList> : 
		IList<T>, IList,
		INotifyCollectionChanged, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared zero-length list that a subclass can return from GetList for a child with no
		/// items; as an array it can never grow.
		/// </summary>
		public static readonly IList EmptyList = new object[0];
		#region members
		/// <summary>
		/// Collection of contained child lists.
		/// </summary>
		private IList<TChildList> _lists;

		/// <summary>
		/// Every count, index and enumeration in this class goes through this method, so it must
		/// return a non-null list for each child. It must also return the same instance each time,
		/// because IndexOfChildList matches the event sender by reference.
		/// </summary>
		protected abstract IList GetList(TChildList src);

		/// <summary>
		/// Child lists whose CollectionChanged is already wired to OnItemsCollectionChanged.
		/// ConnectItemsList checks this set before subscribing, so a list met twice is hooked once
		/// and its events are not doubled.
		/// </summary>
		private List<INotifyCollectionChanged> _notifyLists = new List<INotifyCollectionChanged>();
		#endregion

		#region constructor
		/// <summary>
		/// Initialize wrapper with lists.
		/// </summary>
		/// <param name="lists">Lists to be merged.</param>
		protected SiCObservableListsReadOnlyWrapperBase(IList<TChildList> lists) : base()
		{
			if (lists == null)
			{
				throw new ArgumentNullException("lists");
			}
			_lists = lists;

			// Only an observable outer list reports children being added, removed, replaced or
			// moved. A plain list is read once here, and later changes to its set of children are
			// never reported.
			INotifyCollectionChanged notifyCollectionChanged = lists as INotifyCollectionChanged;
			if (notifyCollectionChanged != null)
			{
				notifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(OnListsCollectionChanged);
			}
			// Hook each existing child's item list so that changes inside it reach
			// OnItemsCollectionChanged.
			for (int indexList = 0; indexList < lists.Count; indexList++)
			{
				ConnectItemsList(GetList(lists[indexList]));
			}
		}

		/// <summary>
		/// Handles changes to the set of children. The affected children's items are flattened into
		/// old and new item arrays, and the child's position becomes a combined index through
		/// CountTo. For example, a child added at position 2 after children holding 3 and 4 items
		/// starts at combined index 7.
		/// </summary>
		private void OnListsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IList oldItems = null;
			IList newItems = null;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				{
					ChangeCollection(e.OldItems, e.NewItems, out oldItems, out newItems);
					if (newItems.Count != 0)
					{
						OnPropertyChanged("Count");
						OnPropertyChanged("Item[]");

						// WPF collection views reject change events that carry more than one item,
						// so several added items are reported as Reset and only a single item is
						// sent as Add.
						if (newItems.Count > 1)
						{
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						}
						else
						{
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, CountTo(e.NewStartingIndex)));
						}
					}
					break;
				}
				case NotifyCollectionChangedAction.Remove:
				{
					ChangeCollection(e.OldItems, e.NewItems, out oldItems, out newItems);
					if (oldItems.Count != 0)
					{
						OnPropertyChanged("Count");
						OnPropertyChanged("Item[]");

						// The combined index is counted over the children still before the old
						// position, which the removal did not shift.
						if (oldItems.Count > 1)
						{
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						}
						else
						{
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems, CountTo(e.OldStartingIndex)));
						}
					}
					break;
				}
				case NotifyCollectionChangedAction.Replace:
				{
					ChangeCollection(e.OldItems, e.NewItems, out oldItems, out newItems);
					// Count is raised only when the replaced children hold different numbers of
					// items. Anything other than a one-for-one item swap becomes Reset.
					if (newItems.Count != 0 || oldItems.Count != 0)
					{
						if (newItems.Count != oldItems.Count)
						{
							OnPropertyChanged("Count");
						}
						OnPropertyChanged("Item[]");

						if (newItems.Count != 1 || oldItems.Count != 1)
						{
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						}
						else
						{
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItems, oldItems, CountTo(e.NewStartingIndex)));
						}
					}
					break;
				}
				case NotifyCollectionChangedAction.Reset:
				{
					// Every tracked subscription is dropped and the set is cleared before
					// rescanning, so no list stays hooked twice after a reset.
					foreach (INotifyCollectionChanged notifyCollectionChanged in _notifyLists)
					{
						notifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnItemsCollectionChanged);
					}
					_notifyLists.Clear();
					foreach (TChildList childList in _lists)
					{
						ConnectItemsList(GetList(childList));
					}
					// Raised unconditionally, since old and new contents are not compared after a
					// reset.
					OnPropertyChanged("Count");
					OnPropertyChanged("Item[]");
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					break;
				}
				case NotifyCollectionChangedAction.Move:
				{
					// Each index stays -1 when the source event gives no position; otherwise it
					// becomes the combined start position of the child.
					int newIndex = -1;
					int oldIndex = -1;
					if (e.NewStartingIndex >= 0)
					{
						newIndex = CountTo(e.NewStartingIndex);
					}
					if (e.OldStartingIndex >= 0)
					{
						oldIndex = CountTo(e.OldStartingIndex);
						if (e.NewStartingIndex >= 0 && e.NewStartingIndex < e.OldStartingIndex)
						{
							oldIndex += GetList(_lists[e.OldStartingIndex]).Count - GetList(_lists[e.NewStartingIndex]).Count;
						}
					}
					int nListCount = GetList(_lists[e.NewStartingIndex]).Count;
					if (nListCount != 0)
					{
						object[] items = new object[nListCount];
						GetList(_lists[e.NewStartingIndex]).CopyTo(items, 0);

						OnPropertyChanged("Item[]");
						// Only a child holding exactly one item is reported as a Move; a larger
						// child becomes Reset.
						if (nListCount != 1)
						{
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						}
						else
						{
							OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, items, newIndex, oldIndex));
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Copies the items of each given child, in order, into one array sized beforehand by
		/// CountOf, subscribing each new child's item list and releasing each removed one that is no
		/// longer a current child on the way. A null argument gives a null
		/// array. For example, children holding 2 and 1 items yield a 3-element array.
		/// </summary>
		private void ChangeCollection(IList oldLists, IList newLists, out IList oldItems, out IList newItems)
		{
			object[] lstOldItems = null;
			if (oldLists != null)
			{
				lstOldItems = new object[CountOf(oldLists)];
				int indexDest = 0;
				foreach (object childListObj in oldLists)
				{
					IList childList = GetList(childListObj);
					DisconnectItemsList(childList);
					foreach (object item in childList)
					{
						lstOldItems[indexDest++] = item;
					}
				}
			}

			object[] lstNewItems = null;
			if (newLists != null)
			{
				lstNewItems = new object[CountOf(newLists)];
				int indexDest = 0;
				foreach (object childListObj in newLists)
				{
					IList childList = GetList(childListObj);
					ConnectItemsList(childList);
					foreach (object item in childList)
					{
						lstNewItems[indexDest++] = item;
					}
				}
			}
			oldItems = lstOldItems;
			newItems = lstNewItems;

		}

		/// <summary>
		/// Sums the item counts of the given children through GetList, so ChangeCollection can size
		/// its arrays exactly before filling them.
		/// </summary>
		private int CountOf(IList lists)
		{
			int count = 0;
			for (int indexList = 0, numLists = lists.Count; indexList < numLists; indexList++)
			{
				count += GetList(lists[indexList]).Count;
			}
			return count;
		}

		/// <summary>
		/// Lets event payloads, which are typed as object, reach the abstract GetList. An object
		/// that is not a TChildList yields null.
		/// </summary>
		private IList GetList(object src)
		{
			if (src is TChildList)
			{
				return GetList((TChildList)src);
			}
			return null;
		}

		/// <summary>
		/// Compares by reference the IList that GetList returns for each child. When the same list
		/// appears twice, the first position wins; a list that is absent gives -1.
		/// </summary>
		private int IndexOfChildList(object childList)
		{
			for (int indexList = 0, numLists = _lists.Count; indexList < numLists; indexList++)
			{
				if (GetList(_lists[indexList]) == childList)
				{
					return indexList;
				}
			}
			return -1;
		}

		/// <summary>
		/// Unsubscribes an observable list that is no longer a current child.
		/// </summary>
		private void DisconnectItemsList(IList list)
		{
			INotifyCollectionChanged notifyCollectionChanged = list as INotifyCollectionChanged;
			if (notifyCollectionChanged != null && _notifyLists.Contains(notifyCollectionChanged) && IndexOfChildList(list) < 0)
			{
				notifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnItemsCollectionChanged);
				_notifyLists.Remove(notifyCollectionChanged);
			}
		}

		/// <summary>
		/// Subscribes an observable list only once. A null or non-observable list is ignored.
		/// </summary>
		private void ConnectItemsList(IList list)
		{
			INotifyCollectionChanged notifyCollectionChanged = list as INotifyCollectionChanged;
			if (notifyCollectionChanged != null && !_notifyLists.Contains(notifyCollectionChanged))
			{
				notifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(OnItemsCollectionChanged);
				_notifyLists.Add(notifyCollectionChanged);
			}
		}
		#endregion

		#region hepers
		/// <summary>
		/// Returns the number of items held by the children before listIndex, which is the combined
		/// index where that child starts. With children holding 3, 0 and 5 items, CountTo(2) is 3.
		/// The cost grows with listIndex.
		/// </summary>
		private int CountTo(int listIndex)
		{
			int iCount = 0;
			for (int nIndex = 0; nIndex < listIndex; nIndex++)
			{
				iCount += GetList(_lists[nIndex]).Count;
			}
			return iCount;
		}

		/// <summary>
		/// Raises a change from inside one child list again, with its indexes shifted into the
		/// combined list. Items are passed on unchanged, so a multi-item event from a child stays
		/// multi-item here.
		/// </summary>
		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				{
					OnPropertyChanged("Count");
					OnPropertyChanged("Item[]");
		
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Add,
						e.NewItems, ExpandIndex(sender, e.NewStartingIndex)));
					break;
				}
				case NotifyCollectionChangedAction.Remove:
				{
					OnPropertyChanged("Count");
					OnPropertyChanged("Item[]");
		
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Remove,
						e.OldItems, ExpandIndex(sender, e.OldStartingIndex)));
					break;
				}
				// Replace and Move leave the total unchanged, so only Item[] is raised for them.
				case NotifyCollectionChangedAction.Replace:
				{
					OnPropertyChanged("Item[]");
		
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Replace,
						e.NewItems, e.OldItems, ExpandIndex(sender, e.NewStartingIndex)));
					break;
				}
				case NotifyCollectionChangedAction.Reset:
				{
					OnPropertyChanged("Count");
					OnPropertyChanged("Item[]");
		
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Reset));
					break;
				}
				case NotifyCollectionChangedAction.Move:
				{
					OnPropertyChanged("Item[]");
		
					OnCollectionChanged(new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Move,
						e.NewItems, ExpandIndex(sender, e.NewStartingIndex), ExpandIndex(sender, e.OldStartingIndex)));
					break;
				}
			}
		}

		/// <summary>
		/// Turns a child-local index into a combined one: index 1 in the third child, after
		/// children of 3 and 4 items, becomes 8. Returns -1 when no position is given or when the
		/// sender is not a current child.
		/// </summary>
		private int ExpandIndex(object sender, int index)
		{
			if (index < 0)
			{
				return -1;
			}
			int listIndex = IndexOfChildList(sender);
			if (listIndex < 0)
			{
				return -1;
			}
			return CountTo(listIndex) + index;
		}

		/// <summary>
		/// Adds up child counts until the index lies below the running total. With counts 3 and 4,
		/// index 5 maps to the second child at local index 2. Returns false when the index is at or
		/// past the total.
		/// </summary>
		private bool GetList(int index, out IList list, out int listIndex)
		{
			int curIndex = 0;
			for (int indexList = 0; indexList < _lists.Count; indexList++)
			{
				int childCount = GetList(_lists[indexList]).Count;
				if (index < curIndex + childCount)
				{
					listIndex = index - curIndex;
					list = GetList(_lists[indexList]);
					return true;
				}
				curIndex += childCount;
			}
			listIndex = -1;
			list = null;
			return false;
		}
		#endregion

		#region IList<T>
		/// <summary>
		/// Gets the position of the given item
		/// </summary>
		public int IndexOf(T item)
		{
			// Scans linearly with Object.Equals and returns the first combined position, so a null
			// item can match a null element.
			int index = 0;
			foreach (TChildList childList in _lists)
			{
				foreach (Object childItem in GetList(childList))
				{
					if (Object.Equals(childItem, item))
					{
						return index;
					}
					index++;
				}
			}
			return -1;
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		public void Insert(int index, T item)
		{
			throw new NotSupportedException("List is read only");
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		public void RemoveAt(int index)
		{
			throw new NotSupportedException("List is read only");
		}

		/// <summary>
		/// Gets item at given position.
		/// </summary>
		public T this[int index]
		{
			get
			{
				IList list;
				int listIndex;
				// An index past the end throws IndexOutOfRangeException; a stored item that is not
				// a T fails the cast below.
				if (GetList(index, out list, out listIndex))
				{
					return (T) list[listIndex];
				}
				throw new IndexOutOfRangeException ("Index out of range");
			}
			set
			{
				throw new NotSupportedException("List is read only");
			}
		}
		#endregion

		#region ICollection<T>
		/// <summary>
		/// Not supported.
		/// </summary>
		public void Add(T item)
		{
			throw new NotSupportedException("List is read only");
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		public void Clear()
		{
			throw new NotSupportedException("List is read only");
		}

		/// <summary>
		/// Gets is item belongs to collection.
		/// </summary>
		public bool Contains(T item)
		{
			// Costs a full scan through IndexOf.
			return IndexOf(item)>=0;
		}

		/// <summary>
		/// Copies item from internal lists to another collection.
		/// </summary>
		public void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex","arrayIndex < 0");
			}
			// Count sums all children first, so an array that is too short fails before anything
			// is written.
			if (this.Count > array.Length - arrayIndex)
			{
				throw new ArgumentOutOfRangeException("array to small");
			}
			// Each child copies its block in turn, and the destination offset moves on by that
			// child's count.
			foreach (TChildList childList in _lists)
			{
				IList list = GetList(childList);
				list.CopyTo(array, arrayIndex);
				arrayIndex+=list.Count;
			}
		}

		/// <summary>
		/// Total count of items.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;
				// Summed again on every read and never cached.
				foreach (TChildList childList in _lists)
				{
					count += GetList(childList).Count;
				}
				return count;
			}
		}

		/// <summary>
		/// Get whether list is read only.
		/// </summary>
		/// <remarks>This class provides simple read only wrapper. Connect to changed action of all the items.</remarks>
		public bool IsReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		public bool Remove(T item)
		{
			throw new NotSupportedException("List is read only");
		}
		#endregion

		#region IEnumerable<T>
		/// <summary>
		/// Implements IEnumerable and provides items.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			foreach (TChildList childList in _lists)
			{
				// The foreach casts each item to T, so an item of another type throws during
				// enumeration.
				foreach (T item in GetList(childList))
				{
					yield return item;
				}
			}
		}
		#endregion

		#region IEnumerable
		/// <summary>
		/// Implement generic IEnumerable and passes work to generic enumerator.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region IList
		public int Add(object value)
		{
			throw new NotSupportedException("List is read only");
		}

		public bool Contains(object value)
		{
			// A null value is never "is T", so null is reported absent here even though the
			// generic Contains can match it.
			return (value is T) && Contains((T)value);
		}

		public int IndexOf(object value)
		{
			if (value is T)
			{
				return IndexOf((T)value);
			}
			return -1;
		}

		public void Insert(int index, object value)
		{
			throw new NotSupportedException("List is read only");
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public void Remove(object value)
		{
			throw new NotSupportedException("List is read only");
		}

		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				throw new NotSupportedException("List is read only");
			}
		}
		#endregion

		#region ICollection
		public void CopyTo(Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index","arrayIndex < 0");
			}
			if (this.Count > array.Length - index)
			{
				throw new ArgumentOutOfRangeException("array to small");
			}
			// Uses SetValue item by item, so any array whose element type accepts the items will
			// do; an incompatible element type throws.
			foreach (TChildList childList in _lists)
			{
				foreach (object item in GetList(childList))
				{
					array.SetValue(item, index);
					index++;
				}
			}
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public Object SyncRoot
		{
			get
			{
				// Shares the outer list's SyncRoot when it is an ICollection, and otherwise uses
				// the outer list itself.
				ICollection syncColl = _lists as ICollection;
				if (syncColl != null)
				{
					return syncColl.SyncRoot;
				}
				return _lists;
			}
		}
		#endregion

		#region INotifyCollectionChanged
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Calls each subscriber separately so each can run on its own thread: through a Dispatcher
		/// synchronously at Send priority, through ISynchronizeInvoke when it reports
		/// InvokeRequired, or directly. A static handler has a null Target and is called directly.
		/// </summary>
		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			NotifyCollectionChangedEventHandler eh = CollectionChanged;
			if (eh != null)
			{
				 foreach (Delegate del in eh.GetInvocationList())
				 {
					 object target = del.Target;
					 DispatcherObject disp = target as DispatcherObject;
					 if (disp != null && disp.Dispatcher != null)
					 {
						 // Target implements DispatcherObject and the dispatcher is valid. Invoke through the dispatcher
						 disp.Dispatcher.Invoke(del, System.Windows.Threading.DispatcherPriority.Send, this, e);
					 }
					 else if (target is ISynchronizeInvoke && ((ISynchronizeInvoke)target).InvokeRequired)
					 {
						 // Target implements ISynchronizeInvoke and includes InvokeRequired. Invoke directly.
						 (target as ISynchronizeInvoke).Invoke(del, new Object[] { this, e });
					 }
					 else
					 {
						 // Target implements neither dispatcher nor InvokeRequired. Invoke the standard way.
						 ((NotifyCollectionChangedEventHandler)del)(this, e);
					 }
				 }
			}
		}
		#endregion

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Unlike CollectionChanged, this is raised directly on the calling thread. "Item[]" is the
		/// name WPF bindings use for the indexer.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler eh = PropertyChanged;
			if (eh != null)
			{
				eh(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

	}
}
