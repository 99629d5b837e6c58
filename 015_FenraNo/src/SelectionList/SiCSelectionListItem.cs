/*
 * Implements the container control for selection list entries and drives its visual state from its
 * enabled, selected and mouse-over status. UpdateVisualStates picks the Disabled, Selected,
 * MouseOver or Normal state in that priority. It runs on IsSelected changes, IsMouseOver changes,
 * IsEnabled changes and loading. Whether the MouseOver state is allowed comes from the
 * HasMouseOverEffect attached property, searched for among visual descendants and cached. The
 * cache is cleared on each layout pass and whenever the attached value changes. Handlers for
 * enabled and layout changes are attached on load and detached on unload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.SelectionList
{
    public class SiCSelectionListItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty HasMouseOverEffectProperty;

        static SiCSelectionListItem()
        {
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(SiCSelectionListItem),
                 new FrameworkPropertyMetadata(false, IsSelectedPropertyChanged));

            // Attached nullable flag set on a descendant of the item; null means that descendant
            // states no preference.
            HasMouseOverEffectProperty = DependencyProperty.RegisterAttached("HasMouseOverEffect", typeof(bool?), typeof(SiCSelectionListItem),
                new FrameworkPropertyMetadata(null, HasMouseOverEffectPropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCSelectionListItem),
                 new FrameworkPropertyMetadata(typeof(SiCSelectionListItem)));
        }

        /// <summary>
        /// Cached result of the descendant search; null means it must be computed again.
        /// </summary>
        private bool? _hasMouseOverEffect;

        public SiCSelectionListItem()
        {
            this.Loaded += (sender, e) => OnLoaded(e);
            this.Unloaded += (sender, e) => OnUnloaded(e);
        }

        protected virtual void OnLoaded(RoutedEventArgs e)
        {
            this.IsEnabledChanged += SiCSelectionListItem_IsEnabledChanged;
            this.LayoutUpdated += SiCSelectionListItem_LayoutUpdated;
            // ApplyTemplate runs first so the template's visual states exist before the initial,
            // non-animated state is set.
            ApplyTemplate();
            UpdateVisualStates(false);
        }

        protected virtual void OnUnloaded(RoutedEventArgs e)
        {
            this.IsEnabledChanged -= SiCSelectionListItem_IsEnabledChanged;
            this.LayoutUpdated -= SiCSelectionListItem_LayoutUpdated;
        }

        /// <summary>
        /// Dropping the cache after every layout pass makes the next mouse-over check search the
        /// possibly changed visual tree again.
        /// </summary>
        private void SiCSelectionListItem_LayoutUpdated(object sender, EventArgs e)
        {
            _hasMouseOverEffect = null;
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void IsSelectedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSelectionListItem sli = sender as SiCSelectionListItem;

            if (sli != null)
            {
                sli.UpdateVisualStates(true);
            }
        }

        [Description("Bestimmt ob das Item ein MouseoverEffect hat. Wird an ein Child des SiCSelectionListItem angehängt.")]
        public static Boolean? GetHasMouseOverEffect(DependencyObject obj)
        {
            return (Boolean?)obj.GetValue(HasMouseOverEffectProperty);
        }

        public static void SetHasMouseOverEffect(DependencyObject obj, bool? value)
        {
            obj.SetValue(HasMouseOverEffectProperty, value);
        }
        /// <summary>
        /// The change is raised on the descendant, so the owning item is found by walking up the
        /// tree; a descendant outside any item is ignored.
        /// </summary>
        private static void HasMouseOverEffectPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSelectionListItem sli = SiCVisualTreeTools.FindParent<SiCSelectionListItem>(sender);
            if (sli != null)
            {
                sli._hasMouseOverEffect = null;
                sli.UpdateVisualStates(true);
            }
        }

        private void UpdateStyle()
        {
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(this);
            if (itemsControl != null)
            {
                Style newStyle = itemsControl.ItemContainerStyle;

                if (newStyle == null)
                {
                    StyleSelector styleSelector = itemsControl.ItemContainerStyleSelector;
                    if (styleSelector != null)
                    {
                        newStyle = styleSelector.SelectStyle(itemsControl.ItemContainerGenerator.ItemFromContainer(this), this);
                    }
                }

                if (newStyle != null)
                {
                    Style = newStyle;
                }

            }
        }

        /// <summary>
        /// This override is what moves the item into and out of the MouseOver state as the pointer
        /// enters and leaves.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == IsMouseOverProperty)
            {
                UpdateVisualStates(true);
            }
            base.OnPropertyChanged(e);
        }

        private void UpdateVisualStates(bool useTransitions)
        {
            if (useTransitions && LogicalTreeHelper.GetParent(this) == null)
            {
                // container preparation, no transitions
                useTransitions = false;
            }

            // Priority order: disabled beats selected, and selected beats mouse-over; for example,
            // a selected item under the mouse stays Selected.
            if (!this.IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else if (IsSelected)
            {
                VisualStateManager.GoToState(this, "Selected", useTransitions);
            }
            else if (this.IsMouseOver && this.HasMouseOverEffect)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }
        }

        /// <summary>
        /// Takes the first non-null attached value among descendants, in the order
        /// GetChildrenRecursive yields them. Defaults to true when none sets one, and the result
        /// stays cached until invalidated.
        /// </summary>
        private bool HasMouseOverEffect
        {
            get
            {
                if (!_hasMouseOverEffect.HasValue)
                {
                    IEnumerable<DependencyObject> elements = SiCVisualTreeTools.GetChildrenRecursive(this);
                    foreach (DependencyObject obj in elements)
                    {
                        Boolean? hasValue = GetHasMouseOverEffect(obj);
                        if (hasValue.HasValue)
                        {
                            _hasMouseOverEffect = hasValue;
                            break;
                        }
                    }
                }

                if (!_hasMouseOverEffect.HasValue)
                {
                    _hasMouseOverEffect = true;
                }

                return _hasMouseOverEffect.Value;
            }
        }

        /// <summary>
        /// The item argument is not read; the call only forces an untransitioned state update while
        /// the container is prepared.
        /// </summary>
        internal void PrepareForItem(DependencyObject item)
        {
            UpdateVisualStates(false);
        }

        private void SiCSelectionListItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisualStates(true);
        }
    }
}
