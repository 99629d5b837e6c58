/*
 * Base class for list items with visibility and enabled flags, a parent collection and a UI
 * container. Each flag setter runs a virtual hook first, then calls OnPropertyChanged.
 * OnPropertyChanged notifies local subscribers and then passes the change to the parent
 * collection. Each parent forwards it upward again with the original item, so every ancestor hears
 * of it. Parent and container can only be set through SiIChildObjectInternal; the public
 * properties are read-only.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using FenraNo.Base;

namespace FenraNo.Data
{
    public abstract class SiCItemNotifyObject : 
        DependencyObject, 
        INotifyPropertyChanged,
        SiIItemObject,
        SiIChildObjectInternal 
    {
        public const string PropIsVisible = "IsVisible"   ;
        /// <summary>
        /// The base returns null; subclasses override it to supply a key.
        /// </summary>
        public virtual Object ItemKey { get { return null; } }

        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Setting the current value raises nothing, so a repeated assignment sends no
                // notification.
                if (_isVisible != value)
                {
                    _isVisible = value; 
                    // The hook runs after the field is stored and before PropertyChanged, so
                    // overrides see the new value and finish their work before subscribers are
                    // told.
                    OnIsVisibleChanged(EventArgs.Empty);
                    OnPropertyChanged(PropIsVisible);
                }
            }
        }
        protected virtual void OnIsVisibleChanged(EventArgs eventArgs)
        {
        }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value; 
                    OnIsEnabledChanged(EventArgs.Empty);
                    OnPropertyChanged("IsEnabled");
                }
            }
        }
        protected virtual void OnIsEnabledChanged(EventArgs eventArgs)
        {
        }
  
        #region INotifyPropertyChanged 
        private   PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldHandler, curHandler;
                // A lock-free retry: the exchange stores the new delegate only if the field still
                // holds oldHandler. If another thread changed the field in between, the loop
                // rebuilds from the fresh value.
                do
                {
                    oldHandler = propertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler) Delegate.Combine(oldHandler, value);
                    curHandler = Interlocked.CompareExchange(ref propertyChanged, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
            remove
            {
                PropertyChangedEventHandler oldHandler, curHandler;
                do
                {
                    oldHandler = propertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler) Delegate.Remove(oldHandler, value);
                    curHandler = Interlocked.CompareExchange(ref propertyChanged, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
        }
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // The local copy keeps a concurrent removal from clearing the field between the null
            // check and the call.
            PropertyChangedEventHandler del = propertyChanged; 

            if (del != null)
            {
                del(this, new PropertyChangedEventArgs(propertyName)); 
            }

            // A non-null parent must also implement SiIChildObjectInternal, or this cast throws
            // InvalidCastException; a null parent skips forwarding.
            var parentInternal = (SiIChildObjectInternal)_parent; 
            if (parentInternal != null)
            {
                parentInternal.OnItemPropertyChanged(this, propertyName); 
            }
        }

        #endregion // INotifyPropertyChanged 
        #region SiIChildObject 
        private SiIItemsObject _parent; 
        public SiIItemsObject Parent 
        { 
            get { return _parent; } 
        } 
        
        /// <summary>
        /// The setter is only reachable through the internal interface, leaving Parent read-only to
        /// ordinary callers.
        /// </summary>
        SiIItemsObject SiIChildObjectInternal.ParentInternal 
        { 
            get { return _parent; } 
            set
            {
                if (_parent != value)
                {
                    SiIItemsObject oldValue = _parent;
                    _parent = value;
                    OnParentChanged (oldValue, value); 
                }
            }
        } 
        /// <summary>
        /// Overrides should call base, or the "Parent" notification is lost.
        /// </summary>
        protected virtual void OnParentChanged(SiIItemsObject oldValue, SiIItemsObject newValue)
        {
            OnPropertyChanged("Parent"); 
        }

        /// <summary>
        /// The original item is forwarded rather than this object. For example, when an item sits
        /// in collection A inside B, setting IsVisible runs A's hook and then B's hook, both with
        /// that item and "IsVisible".
        /// </summary>
        void SiIChildObjectInternal.OnItemPropertyChanged(SiIChildObject item, String propertyName)
        {
            OnItemPropertyChanged(item, propertyName);
            var parentInternal = (SiIChildObjectInternal) _parent;
            if (parentInternal != null)
            {
                parentInternal.OnItemPropertyChanged(item, propertyName); 
            }
        }
        protected virtual void OnItemPropertyChanged(SiIChildObject item, String propertyName)
        {
        }

        private object _container;
        public object Container
        {
            get { return _container; }
        }
        object SiIChildObjectInternal.ContainerInternal 
        {
            get { return _container;}
            set
            {
                // For object, != compares references, so a boxed value equal to the current one
                // still counts as a change.
                if (_container != value)
                {
                    _container = value;
                    OnPropertyChanged("Container");
                }
             }
        }
        #endregion // SiIChildObject 
    }
}
