/*
 * A CollectionViewSource that exposes its current View through a bindable ViewBinding property and
 * fills its Source from SourceBinding. When View changes, OnPropertyChanged writes the new view
 * into ViewBinding while inSetView is true. At any other time the coerce callback replaces
 * whatever is written to ViewBinding with the current View. A new SourceBinding is copied into an
 * ObservableCollection<object> that serves as Source. If that collection raises CollectionChanged,
 * its adds, removes and resets are mirrored into the copy.
 */
namespace FenraNo.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Data;
    
    /// <summary>
    /// Interaction logic for the CollectionViewSource Extender defining a view binding which get always the latest view.
    /// Work around for preventing not allowed access to Viewbefore loads.
    /// This class extends the this functionality by defining one way source binding which always can provide a 
    /// newly created view
    /// </summary>
	public class SiCCollectionViewSourceExt : CollectionViewSource
	{
        /// <summary>
        /// Define the dependency property for the view binding
        /// </summary>
        public static readonly DependencyProperty ViewBindingProperty = 
            DependencyProperty.Register("ViewBinding", typeof(IEnumerable), typeof(SiCCollectionViewSourceExt),
            new FrameworkPropertyMetadata(null, null, new CoerceValueCallback(CheckAccessCallback)));

        /// <summary>
        /// Define the dependency property for the source binding
        /// </summary>
        public static readonly DependencyProperty SourceBindingProperty =
            DependencyProperty.Register("SourceBinding", typeof(IEnumerable), typeof(SiCCollectionViewSourceExt),
            new FrameworkPropertyMetadata(null, OnSourceBindingChanged));

        /// <summary>
        /// Member for held the actual binding state
        /// </summary>
        private bool inSetView = false;
        
	    /// <summary>
	    /// Handle thr property changed events
	    /// </summary>
	    /// <param name="e">event args</param>
	    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
	    {
            // The flag is set before SetValue so that CheckAccessCallback lets the new view
            // through. The finally block clears it even if the update throws.
            if (e.Property == ViewProperty)
            {
                try
                {
                    inSetView = true;
                    SetValue(ViewBindingProperty, e.NewValue);
                    base.OnPropertyChanged(e);
                }
                finally
                {
                    inSetView = false;
                }
            }
            else
                base.OnPropertyChanged(e);
	    }

        /// <summary>
        /// Defines the view binding
        /// </summary>
        public System.Collections.IEnumerable ViewBinding
        {
            get
            {
                return (System.Collections.IEnumerable)GetValue(ViewBindingProperty);
            }
            set
            {
                // Only this CLR setter throws. Writes made through SetValue, as bindings do, go to
                // the coerce callback instead, which turns them back into the current View.
                throw new System.NotSupportedException("ViewBinding must not set from external");
            }
        }

        /// <summary>
        /// Defines Calback checking the access to ViewBinding
        /// </summary>
        /// <param name="obj">sender of calback</param>
        /// <param name="value">value of calback</param>
        /// <returns>certified value</returns>
        private static object CheckAccessCallback(DependencyObject obj, object value)
        {
            SiCCollectionViewSourceExt collectionViewSource = obj as SiCCollectionViewSourceExt;
            // During OnPropertyChanged's update, or on an object of another type, the value passes
            // unchanged. Any other write is coerced to the current View.
            if (collectionViewSource == null || collectionViewSource.inSetView)
            {
                return value;
            }
            else
            {
                return collectionViewSource.View;
            }
        }

        /// <summary>
        /// Define the one way source binding
        /// </summary>
        public System.Collections.IEnumerable SourceBinding
        {
            get
            {
                return (System.Collections.IEnumerable)GetValue(SourceBindingProperty);
            }
            set
            {
                SetValue(SourceBindingProperty, value);
            }
        }

        /// <summary>
        /// Defines the call back on set source
        /// </summary>
        /// <param name="sender">dependency object</param>
        /// <param name="args">event args</param>
        private static void OnSourceBindingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCCollectionViewSourceExt source = sender as SiCCollectionViewSourceExt;
            // Only collections that raise CollectionChanged are tracked. The IEnumerable<object>
            // cast holds for collections of reference types, not for collections of value types
            // such as List<int>.
            INotifyCollectionChanged oldCollection = args.OldValue as INotifyCollectionChanged;
            INotifyCollectionChanged newCollection = args.NewValue as INotifyCollectionChanged;
            IEnumerable<object> newValue = args.NewValue as IEnumerable<object>;

            // The handler is detached from the old collection before being attached to the new
            // one, so the old collection no longer feeds this Source.
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= source.NotifyList_CollectionChanged;
            }

            if (newCollection != null)
            {
                newCollection.CollectionChanged += source.NotifyList_CollectionChanged;
            }

            // An existing ObservableCollection<object> is cleared and refilled in place, so Source
            // keeps the same instance. A null SourceBinding simply leaves it empty. Otherwise
            // Source is replaced by a new copy.
            if (source.Source is ObservableCollection<object>)
            {
                ObservableCollection<object> sourceCollection = source.Source as ObservableCollection<object>;
                sourceCollection.Clear();
                if (newValue != null)
                {
                    foreach (object o in newValue)
                    {
                        sourceCollection.Add(o);
                    }

                }
            }
            else
            {
                source.Source = new ObservableCollection<object>(newValue ?? new object[0]);
            }
        }

        /// <summary>
        /// Defines the call back on detect changes at source
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event arge</param>
        private void NotifyList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Mirroring happens only while Source is the ObservableCollection<object> created or
            // reused above.
            if (Source is ObservableCollection<object>)
            {
                ObservableCollection<object> sourceCollection = Source as ObservableCollection<object>;
                // Changes are applied as clear and refill on reset, then append new items, then remove old items;
                // positions are ignored. Replacing X with Y in [X, Z] appends Y and removes X,
                // giving [Z, Y].
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    sourceCollection.Clear();
                    IEnumerable items = sender as IEnumerable;
                    if (items != null)
                    {
                        foreach (object o in items)
                        {
                            sourceCollection.Add(o);
                        }
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (object o in e.NewItems)
                    {
                        sourceCollection.Add(o);
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (object o in e.OldItems)
                    {
                        sourceCollection.Remove(o);
                    }
                }
            }
        }
	}
}
