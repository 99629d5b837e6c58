/*
 * Provides a combo-box column in which both the display cell and the editing cell are an
 * SiCComboBox. ApplyColumnProperties fills each box with the column's selection, text, item-source
 * and path settings. The items come from the column's ItemsSource when that is set, and otherwise
 * from ItemsSourceBinding. ItemsSourceBinding is a plain property whose changes are announced by
 * name through NotifyPropertyChanged. The column reports itself as read-only when it has no
 * selection or text binding and SiCDataGridHelper.IsOneWay accepts the items-source binding.
 * Header, sort path and sort direction are also passed out through SiISortedCommandParameter.
 */
namespace FenraNo.CustomControls {
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    public class SiCDataGridComboBoxColumn : DataGridComboBoxColumn, SiISortedCommandParameter, SiIDataGridColumn {

        #region  - Properties

        /// <summary>
        /// Property name used in change notifications for ItemsSourceBinding, kept as a constant so
        /// listeners can match the exact string.
        /// </summary>
        public const string PropItemsSourceBinding = "ItemsSourceBinding";

        private BindingBase _itemsSourceBinding;
        public virtual BindingBase ItemsSourceBinding {
            get { return this._itemsSourceBinding; }
            set {
                // Uses a reference comparison, so assigning the same binding instance again raises
                // no notification.
                if(this._itemsSourceBinding != value) {
                    BindingBase oldValue = this._itemsSourceBinding;
                    this._itemsSourceBinding = value;
                    this.OnItemsSourceBindingChanged(oldValue, this._itemsSourceBinding);
                }
            }
        }

        /// <summary>
        /// Defaults to true, so the gripper can be hit until the column turns it off.
        /// </summary>
        public static readonly DependencyProperty IsGripperHitTestVisibleProperty = DependencyProperty.Register("IsGripperHitTestVisible", typeof(bool), typeof(SiCDataGridComboBoxColumn), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der Gripper für die Spalte HitTestVisible sein darf oder nicht.")]
        public bool IsGripperHitTestVisible {
            get { return (bool)this.GetValue(IsGripperHitTestVisibleProperty); }
            set { this.SetValue(IsGripperHitTestVisibleProperty, value); }
        }
        #endregion

        #region Konstruktoren
        public SiCDataGridComboBoxColumn() { }
        #endregion //Konstruktoren

        #region - Methods

        /// <summary>
        /// Both element generators share this method, so the display box and the editing box always
        /// carry the same bindings.
        /// </summary>
        private void ApplyColumnProperties(SiCComboBox comboBox) {
            SiCDataGridHelper.ApplyBinding(comboBox, Selector.SelectedItemProperty, this.SelectedItemBinding);
            SiCDataGridHelper.ApplyBinding(comboBox, Selector.SelectedValueProperty, this.SelectedValueBinding);
            SiCDataGridHelper.ApplyBinding(comboBox, ComboBox.TextProperty, this.TextBinding);
            // A column-level ItemsSource takes precedence, and ItemsSourceBinding is used only
            // when it is null. In that case IsSynchronizedWithCurrentItem is false, so the combo's
            // selection does not move the current item of a collection view it shares with other
            // controls.
            if(this.ItemsSource == null) {
                SiCDataGridHelper.ApplyBinding(comboBox, ItemsControl.ItemsSourceProperty, ItemsSourceBinding);
                comboBox.IsSynchronizedWithCurrentItem = false;
            } else {
                SiCDataGridHelper.SyncColumnProperty(this, comboBox, ItemsControl.ItemsSourceProperty, DataGridComboBoxColumn.ItemsSourceProperty);
            }

            // The selected-value path and the display-member path are always copied from the
            // column, whichever source supplies the items.
            SiCDataGridHelper.SyncColumnProperty(this, comboBox, Selector.SelectedValuePathProperty, DataGridComboBoxColumn.SelectedValuePathProperty);
            SiCDataGridHelper.SyncColumnProperty(this, comboBox, ItemsControl.DisplayMemberPathProperty, DataGridComboBoxColumn.DisplayMemberPathProperty);
        }
        #endregion // Methoden

        #region - V5 +++
        protected override
        FrameworkElement GenerateElement(DataGridCell cell, object dataItem) {

            SiCComboBox comboBox = new SiCComboBox();

            // The display box passes false as the first argument to ApplyStyle, where the editing
            // box passes true.
            SiCDataGridHelper.ApplyStyle(false, false, comboBox, EditingElementStyle, ElementStyle);

            ApplyColumnProperties(comboBox);

            return comboBox;
        }

        protected override
        FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem) {

            SiCComboBox comboBox = new SiCComboBox();
            // Only the editing box gets a Name.
            comboBox.Name = "DataGridComboBoxColumn";

            SiCDataGridHelper.ApplyStyle(true, false, comboBox, EditingElementStyle, ElementStyle);

            ApplyColumnProperties(comboBox);

            return comboBox;

        }

        protected override bool OnCoerceIsReadOnly(bool baseValue) {
            // Reads the backing field, which holds the same value as ItemsSourceBinding.
            if(this.SelectedItemBinding == null && this.SelectedValueBinding == null && this.TextBinding == null && SiCDataGridHelper.IsOneWay(this._itemsSourceBinding))
                return true;
            return base.OnCoerceIsReadOnly(baseValue);
        }
        #endregion

        #region - Value Changed Handlers
        protected virtual void OnItemsSourceBindingChanged(BindingBase oldBinding, BindingBase newBinding) {
            // Announces the change under PropItemsSourceBinding. Subclasses may override this
            // method and should call the base method to keep the notification.
            this.NotifyPropertyChanged(SiCDataGridComboBoxColumn.PropItemsSourceBinding);
        }
        #endregion

        #region - Interface Implementations

        /// <summary>
        /// The explicit interface members forward to the inherited DataGridColumn properties, so a
        /// sort command sees the column's real header, sort path and sort direction.
        /// </summary>
        object SiISortedCommandParameter.Header {
            get { return this.Header; }
        }

        string SiISortedCommandParameter.SortMemberPath {
            get { return this.SortMemberPath; }
        }

        ListSortDirection? SiISortedCommandParameter.SortDirection {
            get { return this.SortDirection; }
            set { this.SortDirection = value; }
        }
        #endregion

    }
}
