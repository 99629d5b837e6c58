using System;
using System.Windows;
using System.ComponentModel;
using FenraNo.Data;

namespace FenraNo.Base
{
    /// <summary>
    /// Objekt für SiC-Custom Controls mit Bindungsfähigkeit.
    /// </summary>
    public abstract class SiCItemDependencyObject : DependencyObject, INotifyPropertyChanged, SiIItemObject, SiIChildObject, SiIChildObjectInternal
    {
        /// <summary>
        /// Geboxter Wert <c>true</c>.
        /// </summary>
        public static readonly object TrueBox = true;
        /// <summary>
        /// Geboxter Wert <c>false</c>.
        /// </summary>
        public static readonly object FalseBox = false;

        #region dependencyproperties
        private static readonly DependencyPropertyKey ItemKeyPropertyKey = DependencyProperty.RegisterReadOnly("ItemKey", typeof(object), typeof(SiCItemDependencyObject), new PropertyMetadata());
        private static readonly DependencyPropertyKey ContainerPropertyKey = DependencyProperty.RegisterReadOnly("Container", typeof(object), typeof(SiCItemDependencyObject), new PropertyMetadata());
        private static readonly DependencyPropertyKey ParentPropertyKey = DependencyProperty.RegisterReadOnly("Parent", typeof(SiIItemsObject), typeof(SiCItemDependencyObject), new PropertyMetadata());

        /// <summary>
        /// DependencyProperty <c>ItemKeyProperty</c>.
        /// </summary>
        public static readonly DependencyProperty ItemKeyProperty = ItemKeyPropertyKey.DependencyProperty;
        /// <summary>
        /// DependencyProperty <c>IsVisibleProperty</c>.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(Boolean), typeof(SiCItemDependencyObject), new FrameworkPropertyMetadata(TrueBox, OnIsVisibleChanged));
        /// <summary>
        /// DependencyProperty <c>IsEnabledProperty</c>.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(Boolean), typeof(SiCItemDependencyObject), new FrameworkPropertyMetadata(TrueBox));

        /// <summary>
        /// DependencyProperty <c>ParentProperty</c>.
        /// </summary>
        public static readonly DependencyProperty ParentProperty = ParentPropertyKey.DependencyProperty;
        /// <summary>
        /// DependencyProperty <c>ContainerProperty</c>.
        /// </summary>
        public static readonly DependencyProperty ContainerProperty = ContainerPropertyKey.DependencyProperty;
        #endregion

        #region public properties
        /// <summary>
        /// Liefert die ItemProperty.
        /// </summary>
        public object ItemKey { get { return GetValue(ItemKeyPropertyKey.DependencyProperty); } protected set { SetValue(ItemKeyPropertyKey, value); } }
        /// <summary>
        /// Liefert oder setzt die Visibility.
        /// </summary>
        /// <value>
        /// <see cref="System.Boolean"/> Ist das Item sichtbar?
        /// </value>
        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        private static void OnIsVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SiCItemDependencyObject)sender).OnIsVisibleChanged(EventArgs.Empty);
        }
        /// <summary>
        /// .
        /// </summary>
        /// <param name="eventArgs"></param>
        protected virtual void OnIsVisibleChanged(EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Liefert oder setzt die Enablity.
        /// </summary>
        /// <value>
        /// <see cref="System.Boolean"/> Ist das Item freigeschaltet?
        /// </value>
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }

        #endregion

        /// <summary>
        /// Liefert das übergeordnete Element.
        /// </summary>
        public SiIItemsObject Parent { get { return (SiIItemsObject)GetValue(ParentPropertyKey.DependencyProperty); } }
        /// <summary>
        /// Liefert den Container für das Element (zum Beispiel <c>DataGrid</c>).
        /// </summary>
        public object Container { get { return GetValue(ContainerPropertyKey.DependencyProperty); } }

        #region IChildObject
        SiIItemsObject SiIChildObjectInternal.ParentInternal { get { return (SiIItemsObject)GetValue(ParentPropertyKey.DependencyProperty); } set { SetValue(ParentPropertyKey, value); } }

        void SiIChildObjectInternal.OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
            this.OnItemPropertyChanged(item, propertyName);
            var parent = (SiIChildObjectInternal)Parent;
            if (parent != null)
                parent.OnItemPropertyChanged(item, propertyName);

        }
        object SiIChildObjectInternal.ContainerInternal { get { return GetValue(ContainerPropertyKey.DependencyProperty); } set { SetValue(ContainerPropertyKey, value); } }
        #endregion

        /// <summary>
        /// .
        /// </summary>
        /// <param name="item"></param>
        /// <param name="propertyName"></param>
        protected virtual void OnItemPropertyChanged(SiIChildObject item, string propertyName)
        {
        }


        /// <summary>
        /// Event zu Änderungen der Properties.
        /// </summary>
        public event PropertyChangedCallback DependencyPropertyChanged;


        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (DependencyPropertyChanged != null)
                DependencyPropertyChanged(this, e);
        }

        /// <summary>
        /// Event zu Änderungen der Properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Löst das <c>PropertyChanged</c>-Ereignis aus.
        /// </summary>
        /// <param name="propertyName">Name des geänderten Properties.</param>
        protected void OnPropertyChanged(String propertyName)
        {
            var hdl = this.PropertyChanged;
            if (hdl != null)
                hdl(this, new PropertyChangedEventArgs(propertyName));

            var parent = (SiIChildObjectInternal)Parent;
            if (parent != null)
                parent.OnItemPropertyChanged(this, propertyName);
        }


    }
}
