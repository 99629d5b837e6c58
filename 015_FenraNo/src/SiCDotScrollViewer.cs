using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace FenraNo {
    /// <summary>
    /// Represents a scroll viewer that keeps a sorted collection of the dot elements it contains.
    /// </summary>
    public class SiCDotScrollViewer : FenraNo.SiCScrollViewerBase {
        /// <summary>
        /// Returns whether an element is treated as a dot element or not.
        /// </summary>
        /// <param name="obj">The dependency object on which to query the value of the attached IsDotElement property.</param>
        /// <returns>Whether this element is treated as a dot element or not.</returns>
        [System.Windows.AttachedPropertyBrowsableForChildren]
        public static bool GetIsDotElement(System.Windows.FrameworkElement obj) {
            return (bool)obj.GetValue(IsDotElementProperty);
        }

        /// <summary>
        /// Sets whether an element is treated as a dot element or not.
        /// </summary>
        /// <param name="obj">The dependency object on which to set the value of the attached IsDotElement property.</param>
        /// <param name="value">Whether this element is treated as a dot element or not.</param>
        public static void SetIsDotElement(System.Windows.FrameworkElement obj, bool value) {
            obj.SetValue(IsDotElementProperty, value);
        }

        /// <summary>
        /// Is called when the value of the IsDotElement property is changing.
        /// </summary>
        /// <param name="sender">The sender element on which the IsDotElementProperty changed.</param>
        /// <param name="args">The DependencyPropertyChangedEventArgs instance that describe teh changed state.</param>
        private static void IsDotElementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            RefreshDotElement(sender);
        }

        /// <summary>
        /// Returns whether an element is treated as an active dot element or not (an inactive dot element is not added to the dots collection).
        /// </summary>
        /// <param name="obj">The dependency object on which to query the value of the attached IsDotElementActive property.</param>
        /// <returns>Whether this element is an active dot element or not.</returns>
        [System.Windows.AttachedPropertyBrowsableForChildren]
        public static bool GetIsDotElementActive(System.Windows.DependencyObject obj) {
            return (bool)obj.GetValue(IsDotElementActiveProperty);
        }

        /// <summary>
        /// Sets whether an element is treated as an active dot element or not (an inactive dot element is not added to the dots collection).
        /// </summary>
        /// <param name="obj">The dependency object on which to set the value of the attached IsDotElementActive property.</param>
        /// <param name="value">Whether this element is an active dot element or not.</param>
        public static void SetIsDotElementActive(System.Windows.DependencyObject obj, bool value) {
            obj.SetValue(IsDotElementActiveProperty, value);
        }

        /// <summary>
        /// Is called when the value of the IsDotElementActiveProperty is changing.
        /// </summary>
        /// <param name="sender">The sender element on which the IsDotElementActiveProperty changed.</param>
        /// <param name="args">The DependencyPropertyChangedEventArgs instance that describe teh changed state.</param>
        private static void IsDotElementActivePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            RefreshDotElement(sender);
        }


        /// <summary>
        /// Returns the dot sort index of an element in this viewer.
        /// </summary>
        /// <param name="obj">The dependency object on which to query the value of the attached DotSortIndex property.</param>
        /// <returns>An ulong value representing the index in which this dot will be sorted to.</returns>
        [System.Windows.AttachedPropertyBrowsableForChildren]
        public static ulong GetDotSortIndex(System.Windows.FrameworkElement obj) {
            return (ulong)obj.GetValue(DotSortIndexProperty);
        }

        /// <summary>
        /// Sets the dot sort index of an element in this viewer.
        /// </summary>
        /// <param name="obj">The dependency object on which to set the value of the attached DotSortIndex property.</param>
        /// <param name="value">An ulong value representing the index in which this dot will be sorted to.</param>
        public static void SetDotSortIndex(System.Windows.FrameworkElement obj, ulong value) {
            obj.SetValue(DotSortIndexProperty, value);
        }

        /// <summary>
        /// Is called when the value of the DotSortIndexProperty is changing.
        /// </summary>
        /// <param name="sender">The sender element on which the DotSortIndexProperty changed.</param>
        /// <param name="args">The DependencyPropertyChangedEventArgs instance that describe teh changed state.</param>
        private static void DotSortIndexPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            FrameworkElement el = sender as FrameworkElement;
            DotScrollbar.SiIDotPresenterItem pItem = sender as DotScrollbar.SiIDotPresenterItem;
            if (!(el == null) && !(pItem == null) && args.NewValue != null) {
                SiCDotScrollViewer parent = SiCVisualTreeTools.FindParent(el, typeof(SiCDotScrollViewer), false) as SiCDotScrollViewer;

                if (!(parent == null) && parent._dotItems.Contains(pItem)) {
                    if ((ulong)args.NewValue != pItem.DotSortIndex) {
                        pItem.Loaded += parent.dotPresenterItem_Loaded;

                        pItem.DotSortIndex = (ulong)args.NewValue;
                        parent.DotItems.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Called when a IDotPresenterItem is newly loaded inside a SiCDotScrollViewer.
        /// </summary>
        /// <param name="sender">The sender object that fired the Loaded event.</param>
        /// <param name="e">The event arguments.</param>
        public void dotPresenterItem_Loaded(object sender, RoutedEventArgs e) {
            DotScrollbar.SiIDotPresenterItem dotPresenterItem = sender as DotScrollbar.SiIDotPresenterItem;
            if (dotPresenterItem != null) {
                if (!_dotItems.Contains(dotPresenterItem)) {
                    _dotItems.Add(dotPresenterItem);

                    (dotPresenterItem as FrameworkElement).BringIntoView();

                    dotPresenterItem.Unloaded += DotPresenterItem_Unloaded;
                }
                dotPresenterItem.Loaded -= dotPresenterItem_Loaded;
            }
        }

        /// <summary>
        /// Initializes a new instance of the FenraNo.SiCDotScrollViewer class.
        /// </summary>
        public SiCDotScrollViewer()
            : base() {
            _dotItems = new ObservableCollection<DotScrollbar.SiIDotPresenterItem>();
            this.DotItems = new ListCollectionView(this._dotItems);
            this.DotItems.SortDescriptions.Add(new SortDescription("DotSortIndex", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Initializes the SiCDotScrollViewer class.
        /// </summary>
        static SiCDotScrollViewer() {
            DotItemsProperty = DependencyProperty.Register("DotItems", typeof(ListCollectionView), typeof(SiCDotScrollViewer));
            IsDotElementProperty = DependencyProperty.RegisterAttached("IsDotElement", typeof(bool), typeof(SiCDotScrollViewer), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsDotElementPropertyChanged)));
            IsDotElementActiveProperty = DependencyProperty.RegisterAttached("IsDotElementActive", typeof(bool), typeof(SiCDotScrollViewer), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(IsDotElementActivePropertyChanged)));
            DotSortIndexProperty = DependencyProperty.RegisterAttached("DotSortIndex", typeof(ulong), typeof(SiCDotScrollViewer), new FrameworkPropertyMetadata(new PropertyChangedCallback(DotSortIndexPropertyChanged)));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDotScrollViewer), new FrameworkPropertyMetadata(typeof(SiCDotScrollViewer)));
        }

        /// <summary>
        /// Re-queries dependency properties and decides whether to attach the element as a dot presenter or not.
        /// </summary>
        /// <param name="dobj">The element whose dot properties changed.</param>
        private static void RefreshDotElement(DependencyObject dobj) {
            FrameworkElement el = dobj as FrameworkElement;
            DotScrollbar.SiIDotPresenterItem item = dobj as DotScrollbar.SiIDotPresenterItem;
            if (!(el == null) && !(item == null)) {
                SiCDotScrollViewer parent = SiCVisualTreeTools.FindParent(el, typeof(SiCDotScrollViewer), false) as SiCDotScrollViewer;
                if (!(parent == null) && GetIsDotElement(el) && GetIsDotElementActive(el) && !parent._dotItems.Contains(item)) {
                    parent._dotItems.Add(item);

                    (item as FrameworkElement).BringIntoView();

                    item.Unloaded += parent.DotPresenterItem_Unloaded;
                }
                else if (!(parent == null) && (!GetIsDotElement(el) || !GetIsDotElementActive(el)) && parent._dotItems.Contains(item)) {
                    parent._dotItems.Remove(item);
                    item.Unloaded -= parent.DotPresenterItem_Unloaded;
                }
            }
        }

        #region Private Methods
        private void DotPresenterItem_Unloaded(object sender, RoutedEventArgs e) {
            DotScrollbar.SiIDotPresenterItem dotPresenterItem = sender as DotScrollbar.SiIDotPresenterItem;
            if (dotPresenterItem != null) {
                _dotItems.Remove(dotPresenterItem);
                dotPresenterItem.Unloaded -= DotPresenterItem_Unloaded;
            }
        }
        #endregion

        #region Fields
        private ObservableCollection<DotScrollbar.SiIDotPresenterItem> _dotItems;
        #endregion

        #region Dependency Properties

        /// <summary>
        /// DependencyProperty that represents a dots collection for this viewer.
        /// </summary>
        public static readonly DependencyProperty DotItemsProperty;

        /// <summary>
        /// DependencyProperty that represents whether a visual element inside a SiCDotScrollViewer is a dot element (e.g. represents a dot).
        /// </summary>
        public static readonly DependencyProperty IsDotElementProperty;

        /// <summary>
        /// DependencyProperty that represents whether a dot element is active and should be scrolled to or not.
        /// </summary>
        public static readonly DependencyProperty IsDotElementActiveProperty;

        /// <summary>
        /// Represents the index of the visual dot of a visual element. This value is used to sort the attached dots collection of <see cref="FenraNo.SiCDotScrollViewer"/>.
        /// </summary>
        public static readonly DependencyProperty DotSortIndexProperty;

        #endregion

        #region CLR Properties
        /// <summary>
        /// Gets the DotItems property. This dependency property 
        /// holds the dot elements of this viewer, sorted by their DotSortIndex.
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("MyDescription")]
        public System.Windows.Data.ListCollectionView DotItems {
            get { return (ListCollectionView)GetValue(DotItemsProperty); }
            private set { SetValue(DotItemsProperty, value); }
        }
        #endregion
    }

    public class SiCEventArgs<TData> : EventArgs {

        public SiCEventArgs(TData data) {
            Data = data;
        }

        private TData data;

        public TData Data { get => data; set => data = value; }
    }
}
