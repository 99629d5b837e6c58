namespace FenraNo.CustomControls
{
    #region Using
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    #endregion

    /// <summary>
    /// Represents the base container that holds a control.
    /// </summary>
    public class SiCListBoxItem : ListBoxItem
    {
        #region [DependencyProperties]

        /// <summary>
        /// Identifies the IsFirstItem dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFirstItemProperty = DependencyProperty.Register("IsFirstItem", typeof(bool), typeof(SiCListBoxItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the IsLastItem dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLastItemProperty = DependencyProperty.Register("IsLastItem", typeof(bool), typeof(SiCListBoxItem), new FrameworkPropertyMetadata(false));

        #endregion [/DependencyProperties]

        #region [Properties]

        /// <summary>
        /// Gets a value that specifies whether this item is the first in the list. This is a dependency property.
        /// </summary> 
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, der festlegt, ob dieses Item das Erste in der Liste ist.")]
        public bool IsFirstItem
        {
            get => (bool)GetValue(IsFirstItemProperty);
            internal set => SetValue(IsFirstItemProperty, value);
        }

        /// <summary>
        /// Gets a value that specifies whether this item is the last in the list. This is a dependency property.
        /// </summary> 
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob dieses Item das Letzte in der Liste ist")]
        public bool IsLastItem
        {
            get => (bool)GetValue(IsLastItemProperty);
            internal set => SetValue(IsLastItemProperty, value);
        }

        #endregion [/Properties]

        #region [ctor]

        /// <summary>
        /// Statics the SiCListBoxItem.
        /// </summary>
        /// <remarks>
        /// Adds some properties.
        /// </remarks>
        static SiCListBoxItem() => DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCListBoxItem), new FrameworkPropertyMetadata(typeof(SiCListBoxItem)));

        #endregion [/ctor]

        #region [overrides]

        /// <summary>
        /// Raises the MouseRightButtonDown event, using the event data to pass the updated Handled state.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if ((bool)GetValue(SiCListBox.IsRightClickEnabledProperty))
            {
                SiCMultiButtonListBoxItemBase source = DataContext as SiCMultiButtonListBoxItemBase;
                if (source == null)
                {
                    base.OnMouseRightButtonDown(e);
                    e.Handled = true;
                    return;
                }
                if (!source.IsOnlyMainButtonDisabled)
                {
                    base.OnMouseRightButtonDown(e);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Raises the MouseRightButtonUp event, using the event data to pass the updated Handled state.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            if ((bool)GetValue(SiCListBox.IsRightClickEnabledProperty))
            {
                SiCMultiButtonListBoxItemBase source = DataContext as SiCMultiButtonListBoxItemBase;
                if (source == null)
                {
                    base.OnMouseRightButtonUp(e);
                    e.Handled = true;
                    return;
                }
                if (!source.IsOnlyMainButtonDisabled)
                {
                    base.OnMouseRightButtonUp(e);
                    source.MainButtonClickedCommand.Execute(e);
                    e.Handled = true;
                }
            }
        }

        #endregion [/overrides]
    }
}
