/*
 * An abstract DependencyObject that owns a parent-aware SiCItemCollection through the read-only
 * Items property and mirrors GuiElementKey into ItemKey. The constructor creates the collection
 * with this object as its parent. Items added to it therefore get this object as Parent, and items
 * that already have a parent are rejected. Collection changes are forwarded to OnItemsChanged for
 * derived classes. Setting GuiElementKey, directly or through a binding, copies the new value into
 * ItemKey in the property-changed callback. The explicit SiIItemsObject.Items returns the same
 * list as a non-generic IEnumerable.
 */
namespace FenraNo.Data
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using FenraNo.Base;

    /// <summary>
    /// Implements a DependencyObject to host a collection of items which can be bound to.
    /// </summary>
    /// <typeparam name="TGuiElementKey">Type of the key.</typeparam>
    /// <typeparam name="TItem">Type of the items.</typeparam>
    public abstract class SiCItemsDependencyObject<TGuiElementKey, TItem> : SiCItemDependencyObject, SiIItemsObject where TItem : SiIChildObject
    {
        #region Dependency Properties

        /// <summary>
        /// Register dependency property for GuiElementKey.
        /// </summary>
        public static readonly DependencyProperty GuiElementKeyProperty =
            DependencyProperty.Register(
            "GuiElementKey", typeof(TGuiElementKey), typeof(SiCItemsDependencyObject<TGuiElementKey, TItem>),
            new FrameworkPropertyMetadata(
                default(TGuiElementKey),
                (sender, args) =>
                {
                    ((SiCItemsDependencyObject<TGuiElementKey, TItem>)sender).ItemKey = args.NewValue;
                }));

        /// <summary>
        /// Register dependency property for Items.
        /// </summary>
        private static readonly DependencyPropertyKey ItemsPropertyKey =
            DependencyProperty.RegisterReadOnly(
            "Items", typeof(IList<TItem>), typeof(SiCItemsDependencyObject<TGuiElementKey, TItem>),
            new PropertyMetadata(null));

        /// <summary>
        /// Register dependency property for ItemsProperty.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            ItemsPropertyKey.DependencyProperty;

        #endregion Dependency Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SiCItemsDependencyObject&lt;TGuiElementKey,TItem&gt;"/> class.
        /// </summary>
        public SiCItemsDependencyObject()
        {
            // The registered default for Items is null, so every instance creates its own
            // collection here instead of sharing one list through metadata.
            SiCItemCollection<TItem> itemCollection =
                new SiCItemCollection<TItem>(this);
            // The base OnItemsChanged is empty, so only overrides react to this forwarded event.
            itemCollection.CollectionChanged += (sender, e) =>
            {
                this.OnItemsChanged(e);
            };

            // Written through the private key, so outside code can change the list's contents but
            // never replace the list.
            this.Items = itemCollection;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the gui element key.
        /// </summary>
        public TGuiElementKey GuiElementKey
        {
            get
            {
                return (TGuiElementKey)GetValue(SiCItemsDependencyObject<TGuiElementKey, TItem>.GuiElementKeyProperty);
            }

            set
            {
                SetValue(SiCItemsDependencyObject<TGuiElementKey, TItem>.GuiElementKeyProperty, value);
            }
        }

        /// <summary>
        /// Gets the collection of items.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IList<TItem> Items
        {
            get
            {
                return (IList<TItem>)GetValue(ItemsPropertyKey.DependencyProperty);
            }

            private set
            {
                SetValue(ItemsPropertyKey, value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Called when items have been changed.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion Methods

        #region SiIItemsObject Members

        /// <summary>
        /// Gets the collection of items.
        /// </summary>
        /// <returns>collection of items.</returns>
        System.Collections.IEnumerable SiIItemsObject.Items
        {
            get
            {
                // Returns the same list instance as the typed Items property.
                return this.Items;
            }
        }

        #endregion
    }
}
