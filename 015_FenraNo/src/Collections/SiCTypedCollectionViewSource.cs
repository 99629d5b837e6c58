/*
 * Wraps a CollectionViewSource so that its source is typed, rejects untyped sources, and turns the
 * view's current-item changes into a typed event. When the current item changes, the previous item
 * is deselected and the new one selected if they are selectable. The last current item and
 * position are remembered so that each event can report the old and new values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace FenraNo.Collections
{
    /// <summary>
    /// Collection view source for using typed sources.
    /// </summary>
    public class SiCTypedCollectionViewSource<TCurrentType> : CollectionViewSource
    {
        private const string TypeViolatingMessage = "The type for the Property Source is violated. Please check the type.";
        private const string PropSource = "Source";

        /// <summary>
        /// Mirrors base.Source in typed form for the indexer and the getter; both are written
        /// together by the Source setter.
        /// </summary>
        private IEnumerable<TCurrentType> _source;
        private TCurrentType _oldCurrentItem;
        /// <summary>
        /// Starts at -1, meaning no previous position, for the first event.
        /// </summary>
        private int _oldCurrentPosition;

        #region Properties & Dependency Properties
        
        /// <summary>
        /// Gets or sets the collection of objects to be aggregated by the CollectionViewSource.
        /// </summary>
        public new IEnumerable<TCurrentType> Source
        {
            get { return this._source; }
            set
            {
                this._source = value;
                // Writing base.Source triggers OnSourceChanged, where the type check runs.
                base.Source = value;
            }
        }

        #endregion

        /// <summary>
        /// Gets fired when a new item is set as the current item.
        /// </summary>
        public event EventHandler<SiCCurrentItemChangedEventArgs<TCurrentType>> CurrentItemChanged;

        /// <summary>
        /// Creates a new collection view source.
        /// </summary>
        /// <param name="source">The initial source.</param>
        public SiCTypedCollectionViewSource(IEnumerable<TCurrentType> source = null)
        {
            this.Source = source;

            this._oldCurrentPosition = -1;


            // The view that exists when the constructor runs is subscribed here; later views are subscribed in OnPropertyChanged.
            if (this.View != null)
            {
                this.View.CurrentChanged -= View_CurrentChanged;
                this.View.CurrentChanged += View_CurrentChanged;
            }
        }

        /// <summary>
        /// Raises the CurrentItemChanged event.
        /// </summary>
        /// <param name="oldItem">The previous current item.</param>
        /// <param name="newItem">The new current item.</param>
        /// <param name="oldIndex">The index of the previous current.</param>
        /// <param name="newIndex">The index of the new current.</param>
        private void RaiseCurrentItemChangedEvent(TCurrentType oldItem, TCurrentType newItem, int oldIndex, int newIndex)
        {
            var handler = this.CurrentItemChanged;
            if (handler != null)
                handler(this,
                        new SiCCurrentItemChangedEventArgs<TCurrentType>(oldItem, newItem, oldIndex, newIndex));
        }

        /// <summary>
        /// Sets the Source property to null.
        /// </summary>
        public void ClearSource()
        {
            this.Source = null;
        }

        protected override void OnSourceChanged(object oldSource, object newSource)
        {
            base.OnSourceChanged(oldSource, newSource);

            // Catches values assigned through the base Source property, which bypasses the typed
            // setter. The base handling has already run before the exception is thrown.
            if (newSource != null &&
                !(newSource is IEnumerable<TCurrentType>))
            {
                base.Source = oldSource;
                throw new ArgumentException(TypeViolatingMessage, PropSource);
            }

            this._source = (IEnumerable<TCurrentType>)newSource;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ViewProperty)
            {
                var oldView = e.OldValue as ICollectionView;
                if (oldView != null)
                {
                    oldView.CurrentChanged -= View_CurrentChanged;
                }

                var newView = e.NewValue as ICollectionView;
                if (newView != null)
                {
                    newView.CurrentChanged -= View_CurrentChanged;
                    newView.CurrentChanged += View_CurrentChanged;
                }
            }
        }

        /// <summary>
        /// Gets the element at the given index.
        /// </summary>
        public TCurrentType this[int index]
        {
            get
            {
                var result = default(TCurrentType);

                // Count() and ElementAt may each enumerate the whole source. Example: with three
                // items, index 1 returns the second item and index 5 returns default. A negative
                // index passes the check and makes ElementAt throw.
                if (Source != null && Source.Count() > index)
                    result = Source.ElementAt(index);

                return result;
            }
        }

        /// <summary>
        /// Event handler which gets fired whenever a new item is set as the current item.
        /// </summary>
        private void View_CurrentChanged(object sender, EventArgs e)
        {
            // Deselection happens before selection so that when the old and new items are the same
            // object, it ends up selected.
            if (this._oldCurrentItem is FenraNo.Base.SiISelectable)
            {
                (this._oldCurrentItem as FenraNo.Base.SiISelectable).IsSelected = false;
            }

            var currentItem = View.CurrentItem == null ? default(TCurrentType) : (TCurrentType)View.CurrentItem;

            if (currentItem is FenraNo.Base.SiISelectable)
            {
                (currentItem as FenraNo.Base.SiISelectable).IsSelected = true;
            }

            RaiseCurrentItemChangedEvent(this._oldCurrentItem, currentItem, this._oldCurrentPosition, this.View.CurrentPosition);

            // The old values are stored only after the event, so handlers see the previous item
            // and position as old.
            this._oldCurrentItem = currentItem;
            this._oldCurrentPosition = this.View.CurrentPosition;
        }
    }
}
