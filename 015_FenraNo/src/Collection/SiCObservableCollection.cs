using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FenraNo.Collection
{
    /// <summary>
    /// Represents a dynamic data collection that provides notifications when items get added, removed, or when the whole list is refreshed.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SiCObservableCollection<T> : ObservableCollection<T>
    {
        #region Variables
        private bool _suppressCollectionChangedEvent;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether CollectionChanged event should be fired or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if CollectionChanged event should be suppressed; otherwise, <c>false</c>.
        /// </value>
        public bool SuppressCollectionChangedEvent
        {
            get
            {
                return _suppressCollectionChangedEvent;
            }

            set
            {
                bool fireCollectionChangedEvent = false;

                if (_suppressCollectionChangedEvent == true && value == false)
                {
                    fireCollectionChangedEvent = true;
                }

                _suppressCollectionChangedEvent = value;

                if (fireCollectionChangedEvent)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds multiple items.
        /// </summary>
        /// <param name="list">List of items to add.</param>
        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            bool suppressedEventsHere = false;

            if (!SuppressCollectionChangedEvent)
            {
                SuppressCollectionChangedEvent = suppressedEventsHere = true;
            }

            foreach (var item in list)
            {
                Add(item);
            }

            if (suppressedEventsHere)
            {
                SuppressCollectionChangedEvent = suppressedEventsHere = false;
            }
        }
        #endregion

        #region ObservableCollection
        /// <summary>
        /// Raises the <see cref="NotifyCollectionChangedEventArgs"/> event.
        /// </summary>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressCollectionChangedEvent)
            {
                base.OnCollectionChanged(e);
            }
        }
        #endregion
    }
}
