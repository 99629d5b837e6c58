using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using FenraNo.Base;

namespace FenraNo.CustomControls
{
    /// <summary>
    ///     Benutzerdefiniertes Steuerelement
    /// </summary>
    public class SiCContextMenuItem : MenuItem
    {
        #region public und privat statische Eigenschaften

        /// <summary>
        ///     DependencyProperty für die Eigenschaft "IsAnySubItemChecked".
        /// </summary>
        public static readonly DependencyProperty IsAnySubItemCheckedProperty;
        /// <summary>
        ///     DependencyProperty für die Eigenschaft "PopupMargin".
        /// </summary>
        public static readonly DependencyProperty PopupMarginProperty;
        /// <summary>
        ///     DependencyProperty für die Eigenschaft "PopupPlacementRect".
        /// </summary>
        public static readonly DependencyProperty PopupPlacementRectProperty;

        public static readonly DependencyProperty IsSeparatorVisibleProperty;

        #endregion

        #region public und privat statische Methoden

        // Statischer Konstruktor
        static SiCContextMenuItem()
        {
            IsAnySubItemCheckedProperty = DependencyProperty.Register("IsAnySubItemChecked", typeof(bool), typeof(SiCContextMenuItem), new FrameworkPropertyMetadata(false));
            PopupMarginProperty = DependencyProperty.Register("PopupMargin", typeof(Thickness), typeof(SiCContextMenuItem), new FrameworkPropertyMetadata(new Thickness()));
            PopupPlacementRectProperty = DependencyProperty.Register("PopupPlacementRect", typeof(Rect), typeof(SiCContextMenuItem), new FrameworkPropertyMetadata(Rect.Empty));
            IsSeparatorVisibleProperty = DependencyProperty.Register("IsSeparatorVisible", typeof(bool), typeof(SiCContextMenuItem), new FrameworkPropertyMetadata(false));

            //Das StyleKey überschreiben, damit die Style und Template nicht von der Base-Klasse MenuItem verwendet wird.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCContextMenuItem), new FrameworkPropertyMetadata(typeof(SiCContextMenuItem)));
        }

        #endregion

        #region public und privat Eigenschaften

        /// <summary>
        ///     Ruft einen Wert ab, der anzeigt oder festlegt, ob mindestens ein Unterelement des aktuellen Menüelements ausgewählt ist.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt an, ob eins der Unterelemente ausgewählt ist")]
        public bool IsAnySubItemChecked
        {
            get { return (bool)GetValue(IsAnySubItemCheckedProperty); }
            set { SetValue(IsAnySubItemCheckedProperty, value); }
        }


        /// <summary>
        ///     Ruft einen Wert ab, der anzeigt oder festlegt, wieviel Abstand das Popup zu Rand "PopupPlacementRect" haben soll.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Dieser Rand beeinflusst die Platzierung des Popups für das Untermenü, sofern vorhanden.")]
        public Thickness PopupMargin
        {
            get { return (Thickness)GetValue(PopupMarginProperty); }
            set { SetValue(PopupMarginProperty, value); }
        }


        /// <summary>
        ///     Ruft einen Wert ab, der das Rect für das Popup des Untermenüs beschreibt.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Rect, an dessen Rand das Popup für das Untermenü unter Berücksichtigung von PopupMargin platziert wird.")]
        public Rect PopupPlacementRect
        {
            get { return (Rect)GetValue(PopupPlacementRectProperty); }
            private set { SetValue(PopupPlacementRectProperty, value); }
        }

        /// <summary>
        /// Gibt zurück ob das Top-Separator angezeigt werden soll.
        /// (Grafische Trennung des MenuItem von dem Angeordneten innnerhalb des SiCContextMenu)
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück ob das Top-Separator angezeigt werden soll.")]
        public Boolean IsSeparatorVisible
        {
            get { return (Boolean)GetValue(IsSeparatorVisibleProperty); }
            set { SetValue(IsSeparatorVisibleProperty, value); }
        }

        #endregion

        #region public und privat Methoden

        /// <summary>
        ///  Platziert und dimensioniert den ContextMenuItem.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)

        {
            var InitialArrangeSize = base.ArrangeOverride(arrangeBounds);
            SetCurrentValue(PopupPlacementRectProperty, new Rect(PopupMargin.Left, PopupMargin.Top,
                Math.Max(0, InitialArrangeSize.Width - PopupMargin.Left - PopupMargin.Right), Math.Max(0, InitialArrangeSize.Height - PopupMargin.Top - PopupMargin.Bottom)));

            return InitialArrangeSize;
        }


        /// <summary>
        ///     Wenn ein Element sein >eigenes Container" überschreiben soll, muss diese Methode einmalig implementiert werden.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            var Container = new SiCContextMenuItem();

            return Container;
        }


        /// <summary>
        ///     Wenn ein Element sein >eigenes Container" überschreiben soll, muss diese Methode einmalig implementiert werden.
        /// </summary>
        protected override Boolean IsItemItsOwnContainerOverride(object item)
        {
            return item is SiCContextMenuItem;
        }


        /// <summary>
        ///  Wird aufgerufen, wenn sich eine Eigenschaft ändert.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (ReferenceEquals(e.Property, IsCheckedProperty))
            {
                if (Parent != null)
                {
                    if (Parent is SiCContextMenuItem)
                    {
                        (Parent as SiCContextMenuItem).RefreshSubItemSelection();
                    }
                    else if (Parent is MenuItem && IsChecked)
                    {
                        (Parent as MenuItem).SetCurrentValue(IsAnySubItemCheckedProperty, IsChecked);
                    }
                }
            }
            else if (ReferenceEquals(e.Property, IsAnySubItemCheckedProperty) && Parent != null)
            {
                if (Parent is SiCContextMenuItem)
                {
                    (Parent as SiCContextMenuItem).RefreshSubItemSelection();
                }
            }
        }


        /// <summary>
        ///     Wird aufgerufen, wenn sich die Elemente ändern, und aktualisiert die Auswahl der Unterelemente.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            RefreshSubItemSelection();
        }


        private void RefreshSubItemSelection()
        {
            var AnySubItemChecked = false;
            if (HasItems)
            {
                foreach (var Item in Items)
                {
                    if (Item != null)
                    {
                        if ((Item is SiISelectable && (Item as SiISelectable).IsSelected) ||
                            (Item is SiISelectableSubItems && (Item as SiISelectableSubItems).IsAnySubItemSelected) ||
                            (Item is MenuItem && (Item as MenuItem).IsChecked))
                        {
                            AnySubItemChecked = true;

                            break;
                        }

                        if (Item is SiCContextMenuItem && (Item as SiCContextMenuItem).IsAnySubItemChecked)
                        {
                            (Item as SiCContextMenuItem).RefreshSubItemSelection();
                            if ((Item as SiCContextMenuItem).IsAnySubItemChecked)
                            {
                                AnySubItemChecked = true;

                                break;
                            }
                        }
                    }
                }
            }
            SetCurrentValue(IsAnySubItemCheckedProperty, AnySubItemChecked);
        }
        #endregion
    }
}
