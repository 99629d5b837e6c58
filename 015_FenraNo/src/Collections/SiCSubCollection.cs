/*
 * Keeps an optional wrapped IList in step with this observable collection. After every change, the
 * wrapped list drops the items this collection lost and then gets all current items removed and
 * added back in order. While BeginInit and EndInit calls are open, changes only set a flag. A
 * single rebuild then runs in the outermost EndInit, using a snapshot taken at the first BeginInit
 * to remove the items that were there before. Items in the wrapped list that never belonged to
 * this collection are left alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace FenraNo.Collections
{
    public class SiCSubCollection<TItem> : ObservableCollection<TItem>, System.ComponentModel.ISupportInitialize
    {
        private IList wrappedCollection;
        /// <summary>
        /// Depth of nested BeginInit calls; 0 means changes are mirrored at once.
        /// </summary>
        private int initCount;
        /// <summary>
        /// Set when a change arrived during initialisation and the wrapped list still needs a
        /// rebuild.
        /// </summary>
        private bool mustUpdate;
        /// <summary>
        /// Items held at the outermost BeginInit, so the final rebuild can also remove items that
        /// were dropped in between.
        /// </summary>
        private TItem[] oldItems;

        public event EventHandler WrappedCollectionChanged;

        public SiCSubCollection()
        {
        }
        public SiCSubCollection(IList wrappedCollection)
        {
            this.wrappedCollection = wrappedCollection;
        }
        /// <summary>
        /// Outside initialisation the items are removed from the wrapped list here, because once
        /// base.ClearItems has run they are gone and the Reset event carries no old items. Inside
        /// initialisation the call only sets mustUpdate, because the snapshot already covers these
        /// items.
        /// </summary>
        protected override void ClearItems()
        {
            if (this.initCount == 0)
            {
                if (this.wrappedCollection != null)
                {
                    for (int i = this.Count - 1; i >= 0; i--)
                    {
                        this.wrappedCollection.Remove(this[i]);
                    }
                }
            }
            else
            {
                this.UpdateWrappedList(null);
            }
            base.ClearItems();
        }
        /// <summary>
        /// Runs for every change before listeners are told. For example, with items [a, b],
        /// removing a arrives with old items [a]; a is removed from the wrapped list, then b is
        /// removed and added again.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            this.UpdateWrappedList(e.OldItems);
            base.OnCollectionChanged(e);
        }

        public IList WrappedCollection
        {
            get
            {
                return this.wrappedCollection;
            }
            // Detaches every item from the previous wrapped list, then adds them to the new one in
            // order. It clears any pending rebuild and raises WrappedCollectionChanged; assigning
            // the same instance again does nothing.
            set
            {
                if (this.wrappedCollection == value)
                    return;
                if (this.wrappedCollection != null)
                {
                    if (this.mustUpdate && this.oldItems != null)
                    {
                        for (int i = this.oldItems.Length - 1; i >= 0; i--)
                        {
                            this.wrappedCollection.Remove(this.oldItems[i]);
                        }
                    }
                    for (int i = this.Count - 1; i >= 0; i--)
                    {
                        this.wrappedCollection.Remove(this[i]);
                    }
                }
                this.wrappedCollection = value;
                if (this.wrappedCollection != null)
                {
                    for (int i = 0, n = this.Count; i < n; i++)
                    {
                        this.wrappedCollection.Add(this[i]);
                    }
                }
                this.mustUpdate = false;
                OnWrappedCollectionChanged();
            }
        }

        private void OnWrappedCollectionChanged()
        {
            if(this.WrappedCollectionChanged != null)
            {
                this.WrappedCollectionChanged(this, EventArgs.Empty);
            }
        }

        #region ISupportInitialize 成员

        public void BeginInit()
        {
            if (this.initCount == 0)
            {
                this.oldItems = this.ToArray();
            }
            this.initCount++;
        }

        /// <summary>
        /// Throws when called more often than BeginInit. Only the outermost call rebuilds, and only
        /// if a change was flagged; the snapshot is dropped either way.
        /// </summary>
        public void EndInit()
        {
            this.initCount--;
            if (this.initCount < 0)
                throw new InvalidOperationException("EndInt() befor BeginInit().");

            if (this.initCount == 0)
            {
                if (this.mustUpdate)
                {
                    this.UpdateWrappedListInternal(this.oldItems);
                }
                this.oldItems = null;
            }

        }

        #endregion

        private void UpdateWrappedList(IList oldItems)
        {
            if (this.initCount == 0)
            {
                this.UpdateWrappedListInternal(oldItems);
            }
            else
            {
                this.mustUpdate = true;
            }
        }
        /// <summary>
        /// When the wrapped list supports ISupportInitialize, the rebuild is placed inside its
        /// BeginInit and EndInit, with EndInit in finally so it runs even if Remove or Add throws.
        /// Removals run in reverse order before the additions.
        /// </summary>
        private void UpdateWrappedListInternal(IList oldItems)
        {
            if (this.wrappedCollection == null)
                return;
            System.ComponentModel.ISupportInitialize si = this.wrappedCollection as System.ComponentModel.ISupportInitialize;
            if (si != null)
                si.BeginInit();
            try
            {
                if (oldItems != null)
                {
                    for (int i = oldItems.Count - 1; i >= 0; i--)
                    {
                        this.wrappedCollection.Remove(oldItems[i]);
                    }
                }

                for (int i = this.Count - 1; i >= 0; i--)
                {
                    this.wrappedCollection.Remove(this[i]);
                }

                for (int i = 0, n = this.Count; i < n; i++)
                {
                    this.wrappedCollection.Add(this[i]);
                }

                this.mustUpdate = false;
            }
            finally
            {
                if (si != null)
                    si.EndInit();
            }
        }
    }
}
