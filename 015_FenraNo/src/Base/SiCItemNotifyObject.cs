using System;
using System.Windows;
using System.ComponentModel;
using FenraNo.Data;

namespace FenraNo.Base
{
    /// <summary>
    /// Objekt für für SiC-Custom Controls.
    /// </summary>
    public abstract class SiCItemNotifyObject : DependencyObject, INotifyPropertyChanged, SiIItemObject, SiIChildObject, SiIChildObjectInternal
    {
        private SiIItemsObject _parent;
        private object _container;

        /// <summary>
        /// ItemKey.
        /// </summary>
        public virtual object ItemKey { get { return null; } }

        private bool _isVisible = true;
        /// <summary>
        /// Liefert oder setzt, ob der Inhalt sichtbar ist bzw. erstellt wird.
        /// </summary>
        public bool IsVisible { get { return _isVisible; } set { if (_isVisible != value) { _isVisible = value; OnIsVisibleChanged(EventArgs.Empty); OnPropertyChanged("IsVisible"); } } }
        /// <summary>
        /// .
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnIsVisibleChanged(EventArgs eventArgs)
        {
            OnPropertyChanged("CurrentVisibility");
        }

        /// <summary>
        /// Liefert oder setzt, ob der Inhalt sichtbar ist bzw. erstellt wird.
        /// </summary>
        /// <remarks>braucht man für Xaml-Data-Binding</remarks>
        public System.Windows.Visibility CurrentVisibility { get { return IsVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; } }


        private bool _isEnabled = true;
        /// <summary>
        /// Liefert oder setzt, ob der Inhalt angezeigt wird.
        /// </summary>
        public bool IsEnabled { get { return _isEnabled; } set { if (_isEnabled != value) { _isEnabled = value; OnIsEnabledChanged(EventArgs.Empty); OnPropertyChanged("IsEnabled"); } } }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnIsEnabledChanged(EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Liefert das übergeordnete Element.
        /// </summary>
        public SiIItemsObject Parent { get { return _parent; } }

        #region IChildObject
        SiIItemsObject SiIChildObjectInternal.ParentInternal { get { return _parent; } set { if (_parent != value) { var oldParent = _parent; _parent = value; OnParentChanged(oldParent, value); } } }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected virtual void OnParentChanged(SiIItemsObject oldValue, SiIItemsObject newValue)
        {
            OnPropertyChanged("Parent");
        }


        void SiIChildObjectInternal.OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
            this.OnItemPropertyChanged(item, propertyName);

            var parent = (SiIChildObjectInternal)_parent;
            if (parent != null)
                parent.OnItemPropertyChanged(item, propertyName);
        }

        /// <summary>
        /// Liefert den Container für das Element (zum Beispiel <c>DataGrid</c>).
        /// </summary>
        public object Container { get { return _container; } }

        object SiIChildObjectInternal.ContainerInternal { get { return _container; } set { if (_container != value) { _container = value; OnPropertyChanged("Container"); } } }

        #endregion

        /// <summary>
        /// Event zu Änderungen der Properties.
        /// </summary>

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Löst das <c>PropertyChanged</c>-Ereignis aus.
        /// </summary>
        /// <param name="propertyName">Name des geänderten Properties.</param>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            var hdl = this.PropertyChanged;
            if (hdl != null)
                hdl(this, new PropertyChangedEventArgs(propertyName));

            var parent = (SiIChildObjectInternal)_parent;
            if (parent != null)
                parent.OnItemPropertyChanged(this, propertyName);
        }

        /// <summary>
        /// .
        /// </summary>
        /// <param name="item"></param>
        /// <param name="propertyName"></param>
        protected virtual void OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
        }

    }
}
