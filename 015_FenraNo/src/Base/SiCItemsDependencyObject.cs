/*
 * Base for dependency-object items that own a child list. The constructor creates a
 * SiCItemCollection bound to this object, forwards its CollectionChanged to OnItemsChanged, and
 * stores it in the read-only Items dependency property. The GuiElementKey property-changed
 * callback copies each new key into the inherited ItemKey, so the two stay equal.
 */
using System;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenraNo.Collection;

namespace FenraNo.Base
{
    /// <summary>
    /// SiC-Control mit <c>Items</c>.
    /// </summary>
    /// <typeparam name="TGuiElementKey">Type zur Identifizierung vom GUI-Element.</typeparam>
    public abstract class SiCItemsDependencyObject<TGuiElementKey, TItem> : SiCItemDependencyObject, SiIItemsObject
        where TItem : SiIChildObject
    {
        #region private
        /// <summary>
        /// Registered read-only, so only code holding this key can replace the list; outside code
        /// can change its contents but not swap it. Each closed generic type has its own static
        /// field and registration.
        /// </summary>
        private static readonly DependencyPropertyKey ItemsPropertyKey = DependencyProperty.RegisterReadOnly("Items", typeof(IList<TItem>), typeof(SiCItemsDependencyObject<TGuiElementKey, TItem>), new PropertyMetadata());
        #endregion

        #region dependencyproperties

        /// <summary>
        /// DependencyProperty <c>ItemsProperty</c>.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = ItemsPropertyKey.DependencyProperty;
        /// <summary>
        /// DependencyProperty <c>GuiElementKeyProperty</c>.
        /// </summary>
        public static readonly DependencyProperty GuiElementKeyProperty = DependencyProperty.Register("GuiElementKey", typeof(TGuiElementKey), typeof(SiCItemsDependencyObject<TGuiElementKey, TItem>),
            new FrameworkPropertyMetadata(default(TGuiElementKey), (sender, args) => ((SiCItemsDependencyObject<TGuiElementKey, TItem>)sender).ItemKey = args.NewValue));
        #endregion

        /// <summary>
        /// Identifiziert das GUI-Element.
        /// </summary>
        public TGuiElementKey GuiElementKey { get { return (TGuiElementKey)GetValue(GuiElementKeyProperty); } set { SetValue(GuiElementKeyProperty, value); } }
        /// <summary>
        /// <c>Collection</c> der Items.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IList<TItem> Items
        {
            get { return (IList<TItem>)GetValue(ItemsPropertyKey.DependencyProperty); }
            private set { SetValue(ItemsPropertyKey, value); }
        }

        #region constructors
        /// <summary>
        /// .
        /// </summary>
        public SiCItemsDependencyObject()
        {
            var items = new SiCItemCollection<TItem>(this);
            // The lambda captures this, so every add, remove or reset on Items reaches
            // OnItemsChanged, which subclasses override. The handler is never detached.
            items.CollectionChanged += (sender, e) => this.OnItemsChanged(e);
            // Storing through the key raises a dependency-property change, which reaches the base
            // OnPropertyChanged override and its DependencyPropertyChanged event.
            this.Items = items;
        }
        #endregion
        #region protected
        /// <summary>
        /// .
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {

        }

        #endregion
        #region IItemsObject
        /// <summary>
        /// Exposes the same list as a non-generic IEnumerable for SiIItemsObject consumers.
        /// </summary>
        IEnumerable SiIItemsObject.Items { get { return Items; } }
        #endregion
    }
}
