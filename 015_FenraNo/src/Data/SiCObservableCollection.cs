/*
  If user set SuppressCollectionChangedEvent 'true --> false',  the 'Reset' event would be occured.
*/
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

// The SiCObservableCollection class provides suppression of change notifications during bulk data operations.
// It is preferential to databinding a List<Item> in that it allows for bulk addition of items to the collection
// without the overhead of notifications of every addition to the collection.
//
namespace FenraNo.Data
{
    /// <summary>
    /// An observable collection whose CollectionChanged events can be held back during bulk changes
    /// and replaced by a single Reset.
    /// </summary>
    public class SiCObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Only a change from true to false raises a Reset, so listeners reload everything they
        /// missed. Setting the same value again, or turning suppression on, raises nothing.
        /// </summary>
        public bool SuppressCollectionChangedEvent
        {
            set
            {
                bool isChange = false;
                if (_suppressCollectionChangedEvent && !value)
                {
                    isChange = true;
                }
                // Stored before the Reset is raised, because OnCollectionChanged would otherwise
                // still drop it.
                _suppressCollectionChangedEvent = value;

                if (isChange)
                {
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }

            get { return _suppressCollectionChangedEvent; }
        }
        private bool _suppressCollectionChangedEvent = false;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only CollectionChanged is filtered; PropertyChanged is not overridden here.
            if (!_suppressCollectionChangedEvent)
            {
                base.OnCollectionChanged(e);
            }
        }

        /// <summary>
        /// Example: adding three items with suppression off yields one Reset instead of three Add
        /// events. If the caller already suppressed events, suppression is left on and no Reset is
        /// raised, so the caller's own assignment of false sends it.
        /// </summary>
        public void AddRange(IEnumerable<T> list)
        {
            // Checked before suppression is touched, so a null argument leaves the state
            // unchanged.
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            bool isChange = false;
            if (!this.SuppressCollectionChangedEvent)
            {
                this.SuppressCollectionChangedEvent = isChange = true;
            }

            foreach (T item in list)
            {
                this.Add(item);
            }

            if (isChange)
            {
                this.SuppressCollectionChangedEvent = isChange = false;
            }
        }
    }
}
