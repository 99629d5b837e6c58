/*
 * Extends the WPF DataGrid with column layout persistence, custom sorting, a row edit mode and an
 * alternative mouse selection scheme. Column order, sort and width travel through the ColumnInfo
 * collection. SiCDataGrid_Loaded reads XML stored under the grid's Name from ConfigHelper and
 * deserializes it into ColumnInfo, whose change callback applies it to the columns; column
 * reordering and the mouse leaving the grid rebuild ColumnInfo from the columns; Unloaded or the
 * application-closing notification serialize it back when any save flag is set. A process-wide set
 * of names lets only one loaded grid per Name save, and saving is switched off on later grids with
 * the same Name. Sorting goes through OnSorting, which uses a column-supplied comparer on the
 * ListCollectionView, a view-model command, or the default DataGrid sort, and keeps the comparer
 * so a new ItemsSource gets it too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.IO;
using System.ComponentModel;
using FenraNo.Base;
using FenraNo.Converter;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Gibt das Evvovik DataGrid wieder.
    /// </summary>
    public class SiCDataGrid : DataGrid
    {
        /// <summary>
        /// Identifies the ReturnPressed routed event.
        /// </summary>
        public static readonly RoutedEvent ReturnPressedEvent;

        /// <summary>
        /// Identifies the MultipleSelectionChanged routed event.
        /// </summary>
        public static readonly RoutedEvent MultipleSelectionChangedEvent;

        /// <summary>
        /// Only read in OnColumnDisplayIndexChanged, where a non-null presenter gets
        /// InvalidateLastItem after any column moves. Nothing in this class assigns it, so it stays
        /// null until outside code sets it.
        /// </summary>
        internal SiCDataGridColumnHeadersPresenter ColumnHeadersPresenter
        {
            get
            {
                return _columnHeadersPresenter;
            }

            set
            {
                _columnHeadersPresenter = value;
            }
        }

        private SiCDataGridColumnHeadersPresenter _columnHeadersPresenter;

        /// <summary>
        /// Event gets raised when Return is pressed.
        /// </summary>
        public event RoutedEventHandler ReturnPressed
        {
            // Subscriptions go through the routed-event system, so handlers receive the bubbling
            // event raised on this grid by OnPreviewKeyDown.
            add { this.AddHandler(SiCDataGrid.ReturnPressedEvent, value); }
            remove { this.RemoveHandler(SiCDataGrid.ReturnPressedEvent, value); }
        }

        /// <summary>
        /// Event gets raised when multiple selection occurs.
        /// </summary>
        public event RoutedEventHandler MultipleSelectionChanged
        {
            // Handlers are stored as routed-event handlers and fire whenever
            // UpdateMultipleSelection finishes changing the selection.
            add { this.AddHandler(SiCDataGrid.MultipleSelectionChangedEvent, value); }
            remove { this.RemoveHandler(SiCDataGrid.MultipleSelectionChangedEvent, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Occurs when the user or the system sorts a DataGrid along a single column.
        /// </summary>
        public event EventHandler<DataGridSortingEventArgs> Sorted;

        /// <summary>
        /// The Identifies the IsOneClickEdit property.
        /// </summary>
        public static readonly DependencyProperty IsOneClickEditProperty = DependencyProperty.Register("IsOneClickEdit", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets oder sets a value that indicating wether a cell accepts a single click to put the cell to edit mode.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt, ob eine Zelle bei einem einzelnen Klick in den Editiermodus geht.")]
        public bool IsOneClickEdit
        {
            // When true, OnSelectedCellsChanged calls BeginEdit after every change of selected
            // cells. OnBeginningEdit cancels any edit while ActivateRowEditMode is false, so this
            // only has an effect together with that property.
            get
            {
                return (bool)this.GetValue(IsOneClickEditProperty);
            }

            set
            {
                this.SetValue(IsOneClickEditProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the GroupStyleWrapper property.
        /// </summary>
        public static readonly DependencyProperty GroupStyleWrapperProperty = DependencyProperty.Register("GroupStyleWrapper", typeof(ObservableCollection<GroupStyle>), typeof(SiCDataGrid), new PropertyMetadata(new ObservableCollection<GroupStyle>()));

        /// <summary>
        /// Holds the Group Style.
        /// Is used to enable binding the GroupStyle of the DataGrid instead of Groupstyle is readonly.
        /// If the DataGrid get new Items the Wrapper insert the Groupings in the Wrapped GroupStyle.
        /// Thats workaround to handle readonly binding of the GroupStyle. ;-)
        /// </summary>        
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Diese Property dient als quasi Wrapper der eigentlichen GroupStyle-Property. Sobald Items in das DataGrid geladen wurden wird der hier als Wrapper definierte GroupStyle als richtiger GroupStyle gesetzt. ")]
        public ObservableCollection<GroupStyle> GroupStyleWrapper
        {
            // Holds the group styles meant for the read-only GroupStyle collection.
            // OnPropertyChanged copies them into GroupStyle when HasItems becomes true and
            // GroupStyle is empty, and clears GroupStyle when HasItems becomes false.
            get
            {
                return (ObservableCollection<GroupStyle>)this.GetValue(GroupStyleWrapperProperty);
            }

            set
            {
                this.SetValue(GroupStyleWrapperProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the PreventDoubleClickOnLastColumnProperty property.
        /// </summary>
        public static readonly DependencyProperty PreventDoubleClickOnLastColumnProperty = DependencyProperty.RegisterAttached("PreventDoubleClickOnLastColumn", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Get value if last column is minimizeable.
        /// </summary>
        /// <param name="obj">the sender</param>
        /// <returns>returns true if last column is minimizeable</returns>
        [AttachedPropertyBrowsableForType(typeof(SiCDataGrid))]
        [AttachedPropertyBrowsableForType(typeof(SiCDataGridColumnHeader))]
        [Category("Evvovik")]
        [Description("Gibt einen Wert zurück, der festlegt, ob die letzte sichtbare Spalte des SiCDataGrids per Doppelklick minimiert werden kann False oder nicht True.")]
        public static bool GetPreventDoubleClickOnLastColumn(DependencyObject obj)
        {
            // The property is registered as inheriting with a default of true, so a
            // SiCDataGridColumnHeader inside the grid's tree reads the grid's value unless a value
            // is set on the header itself.
            return (bool)obj.GetValue(SiCDataGrid.PreventDoubleClickOnLastColumnProperty);
        }

        /// <summary>
        /// Sets a value if the last column is min-maximizeable.
        /// </summary>
        /// <param name="obj">the sender</param>
        /// <param name="value">the value to set</param>
        public static void SetPreventDoubleClickOnLastColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(SiCDataGrid.PreventDoubleClickOnLastColumnProperty, value);
        }

        /// <summary>
        /// The Identifies the ColumnName property.
        /// </summary>
        public static readonly DependencyProperty ColumnNameProperty = DependencyProperty.RegisterAttached("ColumnName", typeof(string), typeof(DataGridColumn), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets the Name of the Column.
        /// </summary>
        /// <param name="obj">the sender</param>
        /// <returns>returns the ColumnName property</returns>
        [AttachedPropertyBrowsableForChildren]
        public static string GetColumnName(DependencyObject obj)
        {
            // Columns are linked to ColumnInfo entries by this value. RemoveColumn,
            // ColumnInfoChanged, ColumnInfoSortChanged and ColumnInfoWidthChanged all match on it,
            // and a column that never gets a name keeps the empty-string default.
            return (string)obj.GetValue(SiCDataGrid.ColumnNameProperty);
        }

        /// <summary>
        /// Sets the Column Name
        /// </summary>
        /// <param name="obj">the sender</param>
        /// <param name="value">the value to set</param>
        public static void SetColumnName(DependencyObject obj, string value)
        {
            obj.SetValue(SiCDataGrid.ColumnNameProperty, value);
        }

        /// <summary>
        /// The Identifies the SaveGridColumnSettings property.
        /// </summary>
        public static readonly DependencyProperty SaveGridColumnSettingsProperty = DependencyProperty.Register("SaveGridColumnSettings", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets oder sets a value indicating whether or not the display setting of DataGridColumn column should be saved
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("SaveGridColumnSettings")]
        public bool SaveGridColumnSettings
        {
            // When true, replacing ColumnInfo reorders the columns through ColumnInfoChanged, and
            // the grid reads and writes its configuration on load, unload and application close.
            // SiCDataGrid_Loaded may switch this off for the instance when the Name is empty or
            // already in use by another saving grid.
            get
            {
                return (bool)this.GetValue(SaveGridColumnSettingsProperty);
            }

            set
            {
                this.SetValue(SaveGridColumnSettingsProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the PinColumnsLeft property.
        /// </summary>
        public static DependencyProperty PinColumnsLeftProperty = DependencyProperty.Register("PinColumnsLeft", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets oder sets a value indicating whether or not DataGridColumn are kept in Order
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("PinColumnsLeft")]
        public bool PinColumnsLeft
        {
            // Read only in OnColumnReordered. After each user reorder, the leading run of columns
            // with CanUserReorder false is put back to DisplayIndex values equal to their
            // positions in Columns.
            get
            {
                return (bool)this.GetValue(PinColumnsLeftProperty);
            }

            set
            {
                this.SetValue(PinColumnsLeftProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the SaveGridSortSettings property.
        /// </summary>
        public static readonly DependencyProperty SaveGridSortSettingsProperty = DependencyProperty.Register("SaveGridSortSettings", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets oder sets a value indicating whether or not the sort setting of DataGridColumn column should be saved.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("SaveGridSortSettings")]
        public bool SaveGridSortSettings
        {
            // When true, replacing ColumnInfo re-sorts through ColumnInfoSortChanged, and the same
            // restore also runs on later loads and whenever ItemsSource is swapped from one
            // non-null source to another.
            get
            {
                return (bool)this.GetValue(SaveGridSortSettingsProperty);
            }

            set
            {
                this.SetValue(SaveGridSortSettingsProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the SaveGridWidthSettings property.
        /// </summary>
        public static readonly DependencyProperty SaveGridWidthSettingsProperty = DependencyProperty.Register("SaveGridWidthSettings", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets oder sets a value indicating whether or not the width of DataGridColumn column should be saved.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("SaveGridWidthSettings")]
        public bool SaveGridWidthSettings
        {
            // When true, replacing ColumnInfo resets column widths through ColumnInfoWidthChanged,
            // and later loads apply the stored widths again. Button columns are always left at
            // their own widths.
            get
            {
                return (bool)this.GetValue(SaveGridWidthSettingsProperty);
            }

            set
            {
                this.SetValue(SaveGridWidthSettingsProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the ScrollOnSelectedItemAfterSorting property.
        /// </summary>
        public static readonly DependencyProperty ScrollOnSelectedItemAfterSortingProperty = DependencyProperty.Register("ScrollOnSelectedItemAfterSorting", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets oder sets a value indicating whether or not the DataGrid should be scrolled to the selected Item after changing the sorting.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Nach einer Sortierung wird gescrollt bis das selektierte Item sichtbar ist.")]
        public bool ScrollOnSelectedItemAfterSorting
        {
            // Checked at the end of OnSorting on every sorting path; the grid scrolls only when an
            // item is selected.
            get
            {
                return (bool)this.GetValue(ScrollOnSelectedItemAfterSortingProperty);
            }

            set
            {
                this.SetValue(ScrollOnSelectedItemAfterSortingProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the ColumnInfo property.
        /// </summary>
        public static readonly DependencyProperty ColumnInfoProperty = DependencyProperty.Register("ColumnInfo", typeof(ObservableCollection<ColumnInfo>), typeof(SiCDataGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(SiCDataGrid.ColumnInfoChangedCallback)));

        /// <summary>
        /// Gets oder sets a collection of ColumnInfos
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("ColumnInfos zum Speichern der Spaltenpositionen")]
        public ObservableCollection<ColumnInfo> ColumnInfo
        {
            // Binds two-way by default, so a view model can receive the snapshots UpdateColumnInfo
            // produces. The change callback only fires when the whole collection is replaced.
            // Adding or removing entries in place, as RemoveColumn does, does not reapply anything
            // to the columns.
            get
            {
                return (ObservableCollection<ColumnInfo>)this.GetValue(ColumnInfoProperty);
            }

            set
            {
                this.SetValue(ColumnInfoProperty, value);
            }
        }

        /// <summary>
        /// Handle ColumnInfo Changed
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="args">the arguments</param>
        private static void ColumnInfoChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The cast is unchecked because the property is registered only for SiCDataGrid.
            var dataGrid = (SiCDataGrid)sender;
            // UpdateColumnInfo sets this flag while it stores a snapshot taken from the columns
            // themselves, so the snapshot is not applied back to the columns it came from.
            // Otherwise order, sort and width are applied in that sequence, each only if its save
            // flag is on.
            if (!dataGrid._updatingColumnInfo)
            {
                if (dataGrid.SaveGridColumnSettings)
                {
                    dataGrid.ColumnInfoChanged();
                }

                if (dataGrid.SaveGridSortSettings)
                {
                    dataGrid.ColumnInfoSortChanged();
                }

                if (dataGrid.SaveGridWidthSettings)
                {
                    dataGrid.ColumnInfoWidthChanged();
                }
            }
        }

        /// <summary>
        /// The Identifies the ConfigHelper property.
        /// </summary>
        public static readonly DependencyProperty ConfigHelperProperty = DependencyProperty.Register("ConfigHelper", typeof(SiIConfigurationHelper), typeof(SiCDataGrid), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gets oder sets a value containing the config helper for Configuration Settings.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("ConfigHelper um Configuration Settings speichern zu koennen.")]
        public SiIConfigurationHelper ConfigHelper
        {
            // Source and target of the persisted settings, keyed by the grid's Name in the
            // user-scope GridSettings section. While it is null, SiCDataGrid_Loaded restores
            // nothing and SaveConfig writes nothing, although the name is still claimed and
            // released.
            get
            {
                return (SiIConfigurationHelper)this.GetValue(ConfigHelperProperty);
            }

            set
            {
                this.SetValue(ConfigHelperProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the CanCommitEdit property.
        /// </summary>
        public static readonly DependencyProperty CanCommitEditProperty = DependencyProperty.Register("CanCommitEdit", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether you can commit edits.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("legt fest ob das DataGrid Committen kann")]
        public bool CanCommitEdit
        {
            // Read by OnCanExecuteCommitEdit. While false, the commit command reports that it
            // cannot execute and is stopped from routing further, so pending edits stay open.
            get
            {
                return (bool)this.GetValue(CanCommitEditProperty);
            }

            set
            {
                this.SetValue(CanCommitEditProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the ActivateRowEditMode property.
        /// </summary>
        public static readonly DependencyProperty ActivateRowEditModeProperty = DependencyProperty.Register("ActivateRowEditMode", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false, ActivateRowEditModePropertyChanged, ActivateRowEditModeCoerceValue));

        /// <summary>
        /// Gets or sets a value indicating whether you can edit whole rows.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("soll selektierte Zeile komplett in Editmode?")]
        public bool ActivateRowEditMode
        {
            // Besides starting and ending the row edit, this gates all editing: OnBeginningEdit
            // cancels every edit while it is false, and OnPreviewMouseLeftButtonDown turns clicks
            // on editable cells into edits while it is true.
            get
            {
                return (bool)this.GetValue(ActivateRowEditModeProperty);
            }

            set
            {
                this.SetValue(ActivateRowEditModeProperty, value);
            }
        }

        /// <summary>
        /// Handle activate RowEditMode changed
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="args">the arguments</param>
        private static void ActivateRowEditModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The pattern test also binds dataGrid. NewValue is a boxed bool for this property, so
            // the null test only guards the unboxing below.
            if (sender as SiCDataGrid is SiCDataGrid dataGrid && args.NewValue != null)
            {
                // Before Loaded (or after Unloaded) the columns and selection may not be ready, so
                // the change is only flagged. SiCDataGrid_Loaded then evaluates the property's
                // value at that time once.
                if (!dataGrid._isLoaded)
                {
                    dataGrid._reevaluateRowEditMode = true;
                    return;
                }

                dataGrid.EvaluateRowEditMode((bool)args.NewValue);
            }
        }

        /// <summary>
        /// Coerce Handler
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="baseValue">the arguments</param>
        /// <returns>the new value</returns>
        private static object ActivateRowEditModeCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// The Identifies the CommitOnActivateRowEditEnd property.
        /// </summary>
        public static readonly DependencyProperty CommitOnActivateRowEditEndProperty = DependencyProperty.Register("CommitOnActivateRowEditEnd", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets Or sets a value indicating whether you want your datagrid to commit or cancel at the end of activate row mode.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Legt fest ob das DataGrid am Ende vom ActivateRowEditMode committed oder abbricht. 'true' committed, 'false' bricht ab. Default ist 'false'. ")]
        public bool CommitOnActivateRowEditEnd
        {
            // Read only when ActivateRowEditMode turns false: true calls CommitEdit, false cancels
            // the whole row edit.
            get
            {
                return (bool)this.GetValue(CommitOnActivateRowEditEndProperty);
            }

            set
            {
                this.SetValue(CommitOnActivateRowEditEndProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the ActivateSpecialRowClickHandling property.
        /// </summary>
        public static readonly DependencyProperty ActivateSpecialRowClickHandlingProperty = DependencyProperty.Register("ActivateSpecialRowClickHandling", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether you want your datagrid to handle Mouse Clicks Events specially.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Erlaubt eine gesonderte, nicht dem WPF-Standardverhalten entsprechende Behandlung von Mausklicks auf Zeilen.")]
        public bool ActivateSpecialRowClickHandling
        {
            // While true, all five preview mouse handlers forward their events to
            // PerformSpecialRowClickHandling; for a left-button press this happens only when
            // ActivateRowEditMode is false. On an action-item grid, every left-button press
            // overwrites this value through FindCheckBoxInVisualTree.
            get
            {
                return (bool)this.GetValue(ActivateSpecialRowClickHandlingProperty);
            }

            set
            {
                this.SetValue(ActivateSpecialRowClickHandlingProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the EnforceSelectionModeMultiple property.
        /// </summary>
        public static readonly DependencyProperty EnforceSelectionModeMultipleProperty = DependencyProperty.Register("EnforceSelectionModeMultiple", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value containing whether the WPF-SelectionMode property shoud be enforced to Multiple, which enables multiple sequential/shift selection.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Erzwingt den SelectionMode Multiple, der sequentielles Selektieren/Deselektieren per Mausklick sowie Multiselektion bei gedrückter Shift-Taste und/oder STRG-Taste erlaubt.")]
        public bool EnforceSelectionModeMultiple
        {
            // Only consulted inside PerformSpecialRowClickHandling. When true, the grid runs its
            // own selection logic and marks each mouse event on a row as handled.
            // UpdateMultipleSelection still does nothing unless SelectionMode is already Extended
            // with full-row selection.
            get
            {
                return (bool)this.GetValue(EnforceSelectionModeMultipleProperty);
            }

            set
            {
                this.SetValue(EnforceSelectionModeMultipleProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the RowDataContextImplementsSiISelectable property.
        /// </summary>
        public static readonly DependencyProperty RowDataContextImplementsSiISelectableProperty = DependencyProperty.Register("RowDataContextImplementsSiISelectable", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value containing whether the data context of the rows implement the <see cref="SiISelectable">SiISelectable</see> Interface.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Whether or not the data context of the rows implements SiISelectable.")]
        public bool RowDataContextImplementsSiISelectable
        {
            // When true, SetRowSelectionState and GetRowSelectionState read and write IsSelected
            // on the row's data item if it is a SiISelectable, instead of on the DataGridRow. This
            // keeps the selection with the item even when its row container is recycled.
            get
            {
                return (bool)this.GetValue(RowDataContextImplementsSiISelectableProperty);
            }

            set
            {
                this.SetValue(RowDataContextImplementsSiISelectableProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the IsSelectionVisible property.
        /// </summary>
        public static readonly DependencyProperty IsSelectionVisibleProperty = DependencyProperty.Register("IsSelectionVisible", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value containing whether the selection of the items is visible. Default is true. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der festlegt ob die Selektion der Elemente sichtbar ist. Der Default ist true.")]
        public bool IsSelectionVisible
        {
            get
            {
                return (bool)this.GetValue(IsSelectionVisibleProperty);
            }

            set
            {
                this.SetValue(IsSelectionVisibleProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the ResetSelectedItemOnLoaded property.
        /// </summary>
        public static readonly DependencyProperty ResetSelectedItemOnLoadedProperty = DependencyProperty.Register("ResetSelectedItemOnLoaded", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value containing whether the <see cref="Selector.SelectedItem">SelectedItem</see> Property should be set one time new in <see cref="SiCDataGrid_Loaded" />. 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurueck oder setzt einen Wert, der festlegt ob das SelectedItem im OnLoaded einmal neue gesetzt werden soll <c>true</c> oder nicht <c>false</c>.")]
        public bool ResetSelectedItemOnLoaded
        {
            // SiCDataGrid_Loaded sets SelectedItem to null and then back to the same item, so
            // anything listening to selection changes sees the item selected again after loading.
            get
            {
                return (bool)this.GetValue(ResetSelectedItemOnLoadedProperty);
            }

            set
            {
                this.SetValue(ResetSelectedItemOnLoadedProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the IsScrolledToTheTop property.
        /// </summary>
        public static readonly DependencyProperty IsScrolledToTheTopProperty = DependencyProperty.Register("IsScrolledToTheTop", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value containing whether the ScrollViewer is scrolled to the top of the list.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob sich der ScrollViewer des DataGrids am Anfang der Liste befindet.")]
        public bool IsScrolledToTheTop
        {
            get
            {
                return (bool)this.GetValue(IsScrolledToTheTopProperty);
            }

            set
            {
                this.SetValue(IsScrolledToTheTopProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the IsScrolledToTheBottom property.
        /// </summary>
        public static readonly DependencyProperty IsScrolledToTheBottomProperty = DependencyProperty.Register("IsScrolledToTheBottom", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value containing whether the ScrollViewer is scrolled to the bottom of the list.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob sich der ScrollViewer des DataGrids am Ende der Liste befindet.")]
        public bool IsScrolledToTheBottom
        {
            get
            {
                return (bool)this.GetValue(IsScrolledToTheBottomProperty);
            }

            set
            {
                this.SetValue(IsScrolledToTheBottomProperty, value);
            }
        }

        /// <summary>
        /// The Identifies the IsActionItemDataGrid property.
        /// </summary>
        public static readonly DependencyProperty IsActionItemDataGridProperty = DependencyProperty.Register("IsActionItemDataGrid", typeof(bool), typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the DataGrid contains ActionItems.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob das DataGrid ActionItems beinhaltet.")]
        public bool IsActionItemDataGrid
        {
            // While true, each left-button press searches between the clicked element and its row
            // for a CheckBox. Special row click handling is switched on only when one is found,
            // and that CheckBox's command runs after each selection change.
            get
            {
                return (bool)this.GetValue(IsActionItemDataGridProperty);
            }

            set
            {
                this.SetValue(IsActionItemDataGridProperty, value);
            }
        }

        /// <summary>
        /// Anchor row index for Shift/Ctrl range clicks. It is set by a plain click that selects a
        /// row and reset to -1 by a plain click that deselects it, and -1 turns range clicks into
        /// plain toggles.
        /// </summary>
        private int _multipleSelectionReferenceIndex = -1;
        /// <summary>
        /// Far end of the previous range click, or -1. UpdateMultipleSelection uses it to deselect
        /// rows that belonged to the previous range but lie outside the new one, and a plain click
        /// resets it.
        /// </summary>
        private int _multipleSelectionLastClickedIndex = -1;
        /// <summary>
        /// Shared by all instances in the process and compared case-insensitively. It holds the
        /// Names of loaded grids that currently save settings, so two grids named "Orders" and
        /// "orders" cannot both write the same config key. Names are added on a grid's first Loaded
        /// and removed in SaveConfig.
        /// </summary>
        private static HashSet<string> _activeSavingGrids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set once saved settings have been read, so the config is loaded at most once per
        /// instance and the name check runs only on the first Loaded.
        /// </summary>
        private bool _isColumnInfoInitialized;
        /// <summary>
        /// Stays false through the first Loaded, where the sort is restored by the ColumnInfo
        /// change callback, so only later loads reapply the sort directly.
        /// </summary>
        private bool _isColumnSortInfoInitialized;
        /// <summary>
        /// Same as the sort flag, but for widths: the first Loaded relies on the change callback,
        /// and later loads call ColumnInfoWidthChanged directly.
        /// </summary>
        private bool _isColumnWidthInfoInitialized;

        /// <summary>
        /// Intializes a new instance of the <see cref="SiCDataGrid"/> class.
        /// </summary>
        public SiCDataGrid()
        {
            // Gives each grid its own collection. Without this, every instance would read the
            // single collection held in the property metadata default, and styles added to one
            // grid would appear in all of them.
            this.SetCurrentValue(GroupStyleWrapperProperty, new ObservableCollection<GroupStyle>());
            this.Loaded += SiCDataGrid_Loaded;
            this.Unloaded += SiCDataGrid_Unloaded;
            // Each time the pointer leaves the grid, ColumnInfo is rebuilt from the columns. This
            // captures width and sort changes made with the mouse before they are saved.
            this.MouseLeave += SiCDataGrid_MouseLeave;

            // Subscribes to the application-closing notification only when a main window exists.
            // SiCDataGrid_Loaded repeats the check and removes the handler before adding it, so
            // the handler is attached once.
            if (Application.Current?.MainWindow != null)
            {
                SiCEventHelper.NotifyApplicationClosing += OnMainWindowClosing;
            }
        }

        /// <summary>
        /// Initializes static members of the <see cref="SiCDataGrid"/> class.
        /// </summary>
        static SiCDataGrid()
        {
            // Auto-generation is off by default for this type. When it is turned on,
            // OnAutoGeneratingColumn chooses the Evvovik column types.
            DataGrid.AutoGenerateColumnsProperty.OverrideMetadata(typeof(SiCDataGrid), new FrameworkPropertyMetadata(false));
            // Makes the theme look up the default style keyed by SiCDataGrid instead of the
            // DataGrid style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDataGrid), new FrameworkPropertyMetadata(typeof(SiCDataGrid)));

            SiCDataGrid.ReturnPressedEvent = EventManager.RegisterRoutedEvent("ReturnPressed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SiCDataGrid));
            SiCDataGrid.MultipleSelectionChangedEvent = EventManager.RegisterRoutedEvent("MultipleSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SiCDataGrid));
        }

        /// <summary>
        /// Removes the Column with specified ColumnName to the DataGrid so the Columns is not shown in the UI.
        /// </summary>
        /// <param name="columnName">The Name of the DataGridColumn.</param>
        public void RemoveColumn(string columnName)
        {
            // Removes the first ColumnInfo entry and the first column whose name matches; an
            // unknown name changes nothing. Removing the entry in place does not fire the
            // ColumnInfo change callback.
            if (this.ColumnInfo != null)
            {
                int indexOfColumn = -1;
                foreach (var columnInfo in this.ColumnInfo)
                {
                    if (columnInfo.Name == columnName)
                    {
                        // Only the index is captured inside the loop, and the removal happens
                        // after break, because changing a collection while enumerating it throws.
                        indexOfColumn = this.ColumnInfo.IndexOf(columnInfo);
                        break;
                    }
                }

                if (indexOfColumn > -1)
                {
                    this.ColumnInfo.RemoveAt(indexOfColumn);
                }
            }

            if (this.Columns != null)
            {
                int indexOfColumn = -1;
                foreach (var column in this.Columns)
                {
                    // Columns that never had a name assigned return the empty default here.
                    var name = column.GetValue(SiCDataGrid.ColumnNameProperty) as string;
                    if (name != null && name == columnName)
                    {
                        indexOfColumn = this.Columns.IndexOf(column);
                        break;
                    }
                }

                if (indexOfColumn > -1)
                {
                    this.Columns.RemoveAt(indexOfColumn);
                }
            }
        }

        /// <summary>
        /// Focus into row if activate row mode.
        /// </summary>
        /// <param name="bActivate">Boolean value if row mode is activated</param>
        private void EvaluateRowEditMode(bool bActivate)
        {
            if (bActivate)
            {
                // Focus comes first so that BeginEdit below acts on a grid that owns keyboard
                // focus.
                this.Focus();
                // Picks the visible, writable column with the lowest DisplayIndex. For example,
                // columns at display indices 0 (read-only), 1 (collapsed) and 2 (editable) give
                // the one at 2. If no column qualifies, firstColumn is null.
                var firstColumn = this.Columns.Where(x => x.Visibility == Visibility.Visible && x.IsReadOnly == false).OrderBy(x => x.DisplayIndex).FirstOrDefault();
                DataGridCellInfo firstCell = default(DataGridCellInfo);

                // The current cell is placed on the selected item, so the row being edited is
                // always the selected row.
                firstCell = new DataGridCellInfo(this.SelectedItem, firstColumn);
                this.CurrentCell = firstCell;

                this.ScrollIntoView(this.SelectedItem);
                this.BeginEdit();
            }
            else
            {
                // Leaving row edit mode either commits the edit or cancels the whole row,
                // depending on CommitOnActivateRowEditEnd.
                if (this.CommitOnActivateRowEditEnd)
                {
                    this.CommitEdit();
                }
                else
                {
                    this.CancelEdit(System.Windows.Controls.DataGridEditingUnit.Row);
                }
            }
        }

        /// <summary>
        /// Sort Column but not DataGrid.
        /// </summary>
        /// <param name="column">the column</param>
        /// <param name="columnComparer">SiIColumnComparer</param>
        /// <param name="switchDirection">should the sorting be switched</param>
        /// <returns><c>true</c> if sorting was successful, otherwise <c>false</c>.</returns>
        private bool SortColumn(DataGridColumn column, SiIColumnComparer columnComparer, bool switchDirection = true)
        {
            // Installs the column's comparer as the CustomSort of the ItemsSource's default view.
            // It returns false, with nothing changed, when that view is not a ListCollectionView
            // or no property name can be found for the comparer.
            bool returnValue = false;
            ListSortDirection direction;

            // With switchDirection, Ascending becomes Descending and Descending becomes Ascending.
            // Without it, the current direction is kept. An unsorted column (null) becomes
            // Ascending either way.
            switch (column.SortDirection)
            {
                case ListSortDirection.Ascending:
                    direction = switchDirection ? ListSortDirection.Descending : ListSortDirection.Ascending;
                    break;

                case ListSortDirection.Descending:
                    direction = switchDirection ? ListSortDirection.Ascending : ListSortDirection.Descending;
                    break;

                default:
                    direction = ListSortDirection.Ascending;
                    break;
            }

            // The view is taken from ItemsSource rather than from Items, so the sort acts on the
            // default view shared by everything bound to that source.
            System.Windows.Data.ListCollectionView lcv = CollectionViewSource.GetDefaultView(this.ItemsSource) as ListCollectionView;
            if (lcv != null)
            {
                var propertyName = columnComparer.ComparePropertyName;
                if (string.IsNullOrWhiteSpace(propertyName))
                {
                    // When the comparer names no property, the name is taken from the comparer's
                    // binding, for example from the binding's path.
                    propertyName = SiCDataGridHelper.ExtractPropertyNameFromBinding(columnComparer.CompareBindingBase);
                }

                if (!string.IsNullOrWhiteSpace(propertyName))
                {
                    // A SiCComparatorBase receives property and direction before it is installed,
                    // because the view starts comparing as soon as CustomSort is set.
                    if (columnComparer.CurrentColumnComparer is SiCComparatorBase comparerBase)
                    {
                        comparerBase.PropertyName = propertyName;
                        comparerBase.SortDirection = direction;
                    }

                    returnValue = true;
                    column.SortDirection = direction;
                    // Setting CustomSort on a ListCollectionView clears its SortDescriptions, so
                    // this replaces any earlier sort.
                    lcv.CustomSort = columnComparer.CurrentColumnComparer;
                    // Kept so OnItemsSourceChanged can install the same comparer on the view of a
                    // new ItemsSource. OnSorting resets it to null at the start of every sort.
                    this._customSort = columnComparer.CurrentColumnComparer;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Invalidate DataGridActionColumns
        /// </summary>
        private void InvalidateDataGridActionColumns()
        {
            // Sets HasAdditionalActionOnTheRight on each action column to whether the column at
            // the next display index is also an action column. For example, action columns at 3
            // and 4 with a text column at 5 give true for 3 and false for 4, and the last column
            // is always false.
            foreach (var column in this.Columns)
            {
                if (column is SiCDataGridActionColumn actionColumn)
                {
                    var nextDisplayIndex = actionColumn.DisplayIndex + 1;
                    if (nextDisplayIndex < this.Columns.Count)
                    {
                        // ColumnFromDisplayIndex works in display order, not in the order of the
                        // Columns collection, so adjacency follows what the user sees.
                        var nextColumn = this.ColumnFromDisplayIndex(nextDisplayIndex);
                        if (nextColumn is SiCDataGridActionColumn)
                        {
                            actionColumn.HasAdditionalActionOnTheRight = true;
                        }
                        else
                        {
                            actionColumn.HasAdditionalActionOnTheRight = false;
                        }
                    }
                    else
                    {
                        actionColumn.HasAdditionalActionOnTheRight = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles ColumnInfoChanged.
        /// </summary>
        private void ColumnInfoSortChanged()
        {
            // Restores the sort from the first ColumnInfo entry that has a direction. It returns
            // after that entry even if no column carries its name, so at most one column is
            // sorted.
            if (this.ColumnInfo == null)
            {
                return;
            }

            foreach (var column in this.ColumnInfo)
            {
                if (column.SortDirection != null)
                {
                    ListSortDirection? direction = (ListSortDirection)column.SortDirection;
                    // Matches entries to columns by the ColumnName attached property.
                    var dataColumn = this.Columns.Where(x => column.Name.Equals((string)x.GetValue(SiCDataGrid.ColumnNameProperty))).FirstOrDefault();
                    if (dataColumn != null)
                    {
                        this.SortDataGrid(dataColumn, direction);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Handles ColumnInfoChanged.
        /// </summary>
        private void ColumnInfoChanged()
        {
            // Applies the saved layout to the columns. Button columns are counted but not placed.
            // Every other column found in ColumnInfo is passed to ColumnInfo.Apply together with
            // the number of non-button columns, and the columns not found are moved afterwards.
            if (this.ColumnInfo == null)
            {
                return;
            }

            int countColumnButtons = 0;
            List<DataGridColumn> columns = new List<DataGridColumn>();

            foreach (DataGridColumn column in this.Columns)
            {
                if (column is SiCDataGridButtonColumn)
                {
                    countColumnButtons++;
                }
                else
                {
                    columns.Add(column);
                }
            }

            foreach (ColumnInfo column in this.ColumnInfo)
            {
                var dataColumn = this.Columns.Where(x => column.Name.Equals((string)x.GetValue(SiCDataGrid.ColumnNameProperty))).FirstOrDefault();
                if (dataColumn != null)
                {
                    // For example, with 6 columns of which 1 is a button column, each matching
                    // entry is applied with 5.
                    column.Apply(dataColumn, this.Columns.Count - countColumnButtons);

                    if (columns.Contains(dataColumn))
                    {
                        columns.Remove(dataColumn);
                    }
                }
            }

            if (columns.Count > 0)
            {
                foreach (var notHandledColumn in columns)
                {
                    // Columns with no saved entry are moved to DisplayIndex Count minus buttons
                    // minus 2. With 6 columns and 1 button column that is index 3.
                    notHandledColumn.DisplayIndex = this.Columns.Count - countColumnButtons - 2;
                }
            }
        }

        /// <summary>
        /// Handles ColumnInfoChanged.
        /// </summary>
        private void ColumnInfoWidthChanged()
        {
            // Applies each saved width, built from WidthValue and WidthType, to the column of the
            // same name. Button columns are skipped.
            if (this.ColumnInfo == null)
            {
                return;
            }

            foreach (ColumnInfo column in this.ColumnInfo)
            {
                var dataColumn = this.Columns.Where(x => column.Name.Equals((string)x.GetValue(SiCDataGrid.ColumnNameProperty))).FirstOrDefault();
                if (dataColumn != null && !(dataColumn is SiCDataGridButtonColumn))
                {
                    dataColumn.Width = new DataGridLength(column.WidthValue, column.WidthType);
                }
            }
        }

        /// <summary>
        /// Sorts the DataGrid.
        /// </summary>
        /// <param name="column">the DataGridColumn</param>
        /// <param name="sortDirection">direction to sort</param>
        private void SortDataGrid(DataGridColumn column, ListSortDirection? sortDirection)
        {
            // Sort arrows are cleared on every column first, so only the target column shows a
            // direction afterwards.
            foreach (var gridColumn in this.Columns)
            {
                gridColumn.SortDirection = null;
            }

            column.SortDirection = sortDirection;
            var sortedOrderColumn = column as SiIColumnComparer;

            // A column that supplies its own comparer is sorted through SortColumn with
            // switchDirection false, which keeps the direction just set and so applies the
            // restored direction.
            if (sortedOrderColumn != null)
            {
                if (sortedOrderColumn.CurrentColumnComparer != null)
                {
                    this.SortColumn(column, sortedOrderColumn, false);
                    return;
                }
            }

            // The flag is read from the grid. The direction is inverted first because the default
            // DataGrid sort flips a column's current direction (Ascending becomes Descending,
            // anything else becomes Ascending), so the net result after OnSorting is the requested
            // direction.
            if ((bool)this.GetValue(SiCDataGridCustomSorting.AllowCustomSortProperty))
            {
                column.SortDirection = column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                DataGridSortingEventArgs sortEvent = new DataGridSortingEventArgs(column);
                this.OnSorting(sortEvent);
            }
            else
            {
                // The only caller in this class skips entries without a direction, so
                // sortDirection always has a value here. The existing sort descriptions are
                // replaced by a single one on SortMemberPath.
                this.Items.SortDescriptions.Clear();
                this.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(column.SortMemberPath, sortDirection.Value));
            }
        }

        /// <summary>
        /// Update the ColumnInfo
        /// </summary>
        private void UpdateColumnInfo()
        {
            // While the flag is set, the change callback ignores the new collection, so the
            // snapshot is stored (and pushed to a two-way binding) without being applied back to
            // the columns. Entries whose name is empty are dropped.
            this._updatingColumnInfo = true;
            this.SetCurrentValue(SiCDataGrid.ColumnInfoProperty, new ObservableCollection<ColumnInfo>(this.Columns.Select(x => new ColumnInfo(x)).Where(x => !string.IsNullOrEmpty(x.Name))));
            this._updatingColumnInfo = false;
        }

        /// <summary>
        /// Serializes the BusinessObject of the ViewModel to an XML string.
        /// </summary>
        /// <typeparam name="T">Type of BusinessObject.</typeparam>
        /// <param name="item">The BusinessObject to be serialized to an XML.</param>
        /// <returns>A string with the Xml representation of the BusinessObject.</returns>
        private string SerializeObjectToXML<T>(T item)
        {
            // A serializer is built for the exact type on each call; the output is the XML text
            // that SaveConfig stores.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, item);
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Deserializes an XML to a BusinessObject.
        /// </summary>
        /// <typeparam name="T">Type of BusinessObject.</typeparam>
        /// <param name="xml">The XML string to deserialize.</param>
        /// <returns>The deserialized BusinessObject.</returns>
        private T DeserializeFromXml<T>(string xml)
        {
            T result;
            // Deserialize throws on XML that is malformed or does not match T.
            // SetColumnInformation catches that.
            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (TextReader tr = new StringReader(xml))
            {
                result = (T)ser.Deserialize(tr);
            }

            return result;
        }

        /// <summary>
        /// Returns the XML Information of the Coloumns as String
        /// </summary>
        /// <returns>the xml information as a string</returns>
        private string GetColumnInformation()
        {
            // An empty or missing ColumnInfo is first rebuilt from the columns, so a grid that was
            // never reordered still saves its current layout.
            if (this.ColumnInfo == null || this.ColumnInfo.Count == 0)
            {
                this.UpdateColumnInfo();
            }

            return this.SerializeObjectToXML<ObservableCollection<ColumnInfo>>(this.ColumnInfo);
        }

        /// <summary>
        /// Sets the XML Information for the Columns
        /// </summary>
        /// <param name="xmlOfColumnInformation">XML as String</param>
        /// <returns>
        /// The success of the set action
        /// </returns>
        private bool SetColumnInformation(string xmlOfColumnInformation)
        {
            // Any exception returns false: one from deserialization, or one from the change
            // callback, which runs synchronously inside SetCurrentValue and applies order, sort
            // and width. SiCDataGrid_Loaded ignores the result, so a bad saved string just leaves
            // the columns as declared.
            try
            {
                this.SetCurrentValue(SiCDataGrid.ColumnInfoProperty, this.DeserializeFromXml<ObservableCollection<ColumnInfo>>(xmlOfColumnInformation));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the selected row
        /// </summary>
        /// <param name="grid">The dataGrid.</param>
        /// <returns>Returns selectedRow.</returns>
        private DataGridRow GetSelectedRow(DataGrid grid)
        {
            // Returns null when nothing is selected or the selected item's row has not been
            // generated, for example when it is scrolled out of view under virtualization.
            return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem);
        }

        /// <summary>
        /// Gets the selected row
        /// </summary>
        /// <param name="grid">The dataGrid.</param>
        /// <param name="index">Index of row.</param>
        /// <returns>Returns selectedRow.</returns>
        private DataGridRow GetRow(DataGrid grid, int index)
        {
            // Under virtualization an off-screen row has no container. The layout is then updated
            // and the item scrolled into view to force one to be generated, after which the lookup
            // is repeated. This can still yield null.
            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }

            return row;
        }

        /// <summary>
        /// Gets the selected cell
        /// </summary>
        /// <param name="grid">the datagrid</param>
        /// <param name="row">the selected row</param>
        /// <param name="column">the selected column</param>
        /// <returns>
        /// returns the selected cell
        /// </returns>
        private DataGridCell GetCell(DataGrid grid, DataGridRow row, int column)
        {
            // Returns null for a null row. A row whose template has not produced a cells presenter
            // is first scrolled into view with the requested column, then searched again.
            if (row != null)
            {
                var presenter = this.GetVisualChild<DataGridCellsPresenter>(row);
                if (presenter == null)
                {
                    grid.ScrollIntoView(row, grid.Columns[column]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(row);
                }

                return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }

            return null;
        }

        /// <summary>
        /// Gets the visual child.
        /// </summary>
        /// <typeparam name="T">The visual type.</typeparam>
        /// <param name="parent">The parent visual.</param>
        /// <returns>The visual child.</returns>
        private T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Depth-first search below parent, not including parent itself. The first match in
            // visit order wins, for example a child's grandchild is found before a later sibling
            // child, and default(T) means none was found.
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }

                if (child != null)
                {
                    break;
                }
            }

            return child;
        }

        /// <summary>
        /// Finds the visual parent.
        /// </summary>
        /// <typeparam name="T">The UIElement type.</typeparam>
        /// <param name="element">The element.</param>
        /// <returns>the visual parent.</returns>
        public static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            // Starts with the element itself, so an element that already is a T is returned as is.
            // The walk ends with null when it reaches a parent that is not a UIElement, so a click
            // whose OriginalSource is not a UIElement finds no cell.
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The base handling runs first, so DataGrid's own selection has already reacted to the
            // press before the extra logic below.
            base.OnPreviewMouseLeftButtonDown(e);

            if (this.IsActionItemDataGrid)
            {
                // Runs before the row edit check because it sets ActivateSpecialRowClickHandling,
                // which decides the last branch for this same press.
                this.FindCheckBoxInVisualTree(e.OriginalSource as DependencyObject);
            }

            if (this.ActivateRowEditMode)
            {
                // In row edit mode, Ctrl+click is swallowed entirely, so the row edit cannot be
                // broken by a Ctrl selection change.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    e.Handled = true;
                    return;
                }

                var clickedCell = FindVisualParent<DataGridCell>(e.OriginalSource as UIElement);
                // Only a click on an editable cell that is not already editing and not in an
                // action column starts an edit. The new current cell pairs the clicked column with
                // the grid's SelectedItem.
                if (clickedCell != null && !(clickedCell.Column is SiCDataGridActionColumn) && !clickedCell.IsEditing && !clickedCell.IsReadOnly)
                {
                    clickedCell.Focus();

                    DataGridCellInfo cell = default(DataGridCellInfo);
                    cell = new DataGridCellInfo(this.SelectedItem, clickedCell.Column);
                    this.CurrentCell = cell;
                    this.ScrollIntoView(this.SelectedItem);
                    this.BeginEdit();
                }
            }
            else if (this.ActivateSpecialRowClickHandling)
            {
                // Reached only when ActivateRowEditMode is false; in row edit mode a left-button
                // press never goes through the special handling.
                this.PerformSpecialRowClickHandling(e);
            }
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            // The up, right-button and double-click events pass through too.
            // UpdateMultipleSelection ignores them, but PerformSpecialRowClickHandling still marks
            // them handled on rows, which keeps DataGrid's default selection from reacting.
            if (this.ActivateSpecialRowClickHandling)
            {
                this.PerformSpecialRowClickHandling(e);
            }
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);

            if (this.ActivateSpecialRowClickHandling)
            {
                this.PerformSpecialRowClickHandling(e);
            }
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonUp(e);

            if (this.ActivateSpecialRowClickHandling)
            {
                this.PerformSpecialRowClickHandling(e);
            }
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);

            if (this.ActivateSpecialRowClickHandling)
            {
                this.PerformSpecialRowClickHandling(e);
            }
        }

        /// <inheritdoc/>
        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            // Every edit is cancelled unless ActivateRowEditMode is on. This includes edits
            // requested by IsOneClickEdit, F2 or typing.
            if (!this.ActivateRowEditMode)
            {
                e.Cancel = true;
            }

            base.OnBeginningEdit(e);
        }

        /// <inheritdoc/>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Key.Enter and Key.Return are the same value. Except inside a ComboBoxItem, the key
            // is swallowed, so DataGrid does not commit and move to the next row; focus is moved
            // to the source control or the grid, and ReturnPressed is raised.
            if (e.Key.Equals(Key.Return) && !(e.OriginalSource is ComboBoxItem))
            {
                e.Handled = true;
                var element = e.OriginalSource as Control;
                if (element != null)
                {
                    element.Focus();
                }
                else
                {
                    this.Focus();
                }

                this.RaiseEvent(new RoutedEventArgs(SiCDataGrid.ReturnPressedEvent, this));
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }

        /// <inheritdoc/>
        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            // The column type decides the path: columns with a comparer sort through SortColumn,
            // columns flagged as sorted by the view model run their sort command, and the rest use
            // the default DataGrid sort.
            SiIColumnComparer sortedOrderColumn = eventArgs.Column as SiIColumnComparer;
            DataGridColumn clickedColumn = eventArgs.Column;
            // This value is kept after the sort so OnItemsSourceChanged knows whether the last
            // sort belongs to the view model.
            this._isSortedByViewModel = (bool)clickedColumn.GetValue(SiCDataGridColumnService.IsSortedByViewModelProperty);
            // Cleared on every sort, so a comparer from an earlier sort is not reinstalled when a
            // later sort used another path.
            this._customSort = null;

            if (sortedOrderColumn != null && sortedOrderColumn.CurrentColumnComparer != null && clickedColumn != null && !this._isSortedByViewModel)
            {
                if (this.SortColumn(clickedColumn, sortedOrderColumn))
                {
                    // Marked handled so the default sort does not run after the comparer has been
                    // installed. The arrows on the other columns are cleared because the comparer
                    // replaces their sort.
                    eventArgs.Handled = true;
                    foreach (var otherColumn in this.Columns)
                    {
                        if (otherColumn != clickedColumn)
                        {
                            otherColumn.SortDirection = null;
                        }
                    }
                }
                else
                {
                    // When no property name could be found for the comparer, the default DataGrid
                    // sort is used.
                    base.OnSorting(eventArgs);
                }
            }
            else if (!this._isSortedByViewModel)
            {
                base.OnSorting(eventArgs);
            }
            else if (this._isSortedByViewModel)
            {
                var sortParameter = eventArgs.Column as SiISortedCommandParameter;
                // The command receives the column itself as parameter and must accept it through
                // CanExecute. Column arrows are not changed on this path.
                if (sortParameter != null && clickedColumn.GetValue(SiCDataGridColumnService.SortCommandProperty) is ICommand sortCmd && sortCmd.CanExecute(sortParameter))
                {
                    sortCmd.Execute(sortParameter);
                }
            }

            // Raised after every sorting path with new arguments for the same column, including
            // when the view-model command did not run.
            this.Sorted?.Invoke(this, new DataGridSortingEventArgs(eventArgs.Column));

            if (this.ScrollOnSelectedItemAfterSorting && this.SelectedItem != null)
            {
                this.ScrollIntoView(this.SelectedItem);
            }
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Group styles follow HasItems. For example, with a wrapper of 2 styles, loading items
            // gives GroupStyle 2 entries, removing all items clears it, and reloading copies the 2
            // again. Changes to the wrapper while GroupStyle is non-empty are not copied.
            if (e.Property == SiCDataGrid.HasItemsProperty && this.GroupStyle != null && this.GroupStyleWrapper != null)
            {
                if (this.HasItems && this.GroupStyle.Count == 0)
                {
                    foreach (var groupStyle in this.GroupStyleWrapper)
                    {
                        this.GroupStyle.Add(groupStyle);
                    }
                }
                else if (!this.HasItems)
                {
                    this.GroupStyle.Clear();
                }
            }
            else if (e.Property == FrameworkElement.StyleProperty && this.GroupStyle != null && this.GroupStyleWrapper != null)
            {
                // A style change repeats the same sync, because the new style may have changed
                // GroupStyleWrapper or HasItems.
                if (!this.HasItems)
                {
                    this.GroupStyle.Clear();
                }

                if (this.GroupStyle.Count == 0 && this.HasItems)
                {
                    foreach (var groupStyle in this.GroupStyleWrapper)
                    {
                        this.GroupStyle.Add(groupStyle);
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already SiCDataGridRow objects are used as their own rows instead of
            // being wrapped.
            return item is SiCDataGridRow;
        }

        /// <inheritdoc/>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated row is a SiCDataGridRow, which supplies the SuppressMouseClicks and
            // SuppressSelectionChange flags read by the click handling.
            return new SiCDataGridRow();
        }

        /// <inheritdoc/>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is SiCDataGridRow row)
            {
                // Set on each preparation, including when a container is reused for another item,
                // after the base has prepared the row.
                row.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);
            }
        }

        /// <inheritdoc/>
        protected override void OnColumnDisplayIndexChanged(DataGridColumnEventArgs e)
        {
            base.OnColumnDisplayIndexChanged(e);

            // Moving a column changes which action columns are neighbours, so the right-hand flags
            // are recomputed after each move.
            this.InvalidateDataGridActionColumns();

            if (this._columnHeadersPresenter != null)
            {
                this._columnHeadersPresenter.InvalidateLastItem();
            }
        }

        /// <inheritdoc/>
        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);

            DataGridColumn column = null;
            SiCDataGridComboBoxColumn comboBoxColumn = null;
            SiCDataGridActionColumn actionColumn = null;

            // The type tests run in order and the first match wins. Enums get a combo box over all
            // enum values, ICollectionView properties a combo box bound to the view itself,
            // strings text, bools check boxes, toggle actions before button actions, and anything
            // else text.
            if (e.PropertyType.IsEnum)
            {
                comboBoxColumn = new SiCDataGridComboBoxColumn();
                comboBoxColumn.ItemsSource = Enum.GetValues(e.PropertyType);
                column = comboBoxColumn;
            }
            else if (typeof(ICollectionView).IsAssignableFrom(e.PropertyType))
            {
                comboBoxColumn = new SiCDataGridComboBoxColumn();
                column = comboBoxColumn;
            }
            else if (typeof(string).IsAssignableFrom(e.PropertyType))
            {
                column = new SiCDataGridTextColumn();
            }
            else if (typeof(bool).IsAssignableFrom(e.PropertyType))
            {
                column = new SiCDataGridCheckBoxColumn();
            }
            else if (typeof(SiIDataGridActionToggleButton).IsAssignableFrom(e.PropertyType))
            {
                actionColumn = new SiCDataGridToggleButtonColumn();
                column = actionColumn;
            }
            else if (typeof(SiIDataGridActionButton).IsAssignableFrom(e.PropertyType))
            {
                actionColumn = new SiCDataGridButtonColumn();
                column = actionColumn;
            }
            else
            {
                column = new SiCDataGridTextColumn();
            }

            if (column != null)
            {
                // Columns over types that do not implement IComparable cannot be sorted by the
                // user.
                if (!typeof(IComparable).IsAssignableFrom(e.PropertyType))
                {
                    column.CanUserSort = false;
                }

                // Action columns get no header text; all other columns use the property name.
                if (!typeof(SiIDataGridAction).IsAssignableFrom(e.PropertyType))
                {
                    column.Header = e.PropertyName;
                }

                if (column is SiIColumnComparer columnComparer)
                {
                    // Lets SortColumn find the property to compare without parsing a binding.
                    columnComparer.ComparePropertyName = e.PropertyName;
                }

                DataGridBoundColumn dataGridBoundColumn = column as DataGridBoundColumn;
                if (dataGridBoundColumn != null || comboBoxColumn != null || actionColumn != null)
                {
                    // This binding is used by combo box and plain bound columns. Action columns
                    // get the per-member bindings below instead.
                    Binding binding = new Binding(e.PropertyName);
                    if (comboBoxColumn != null)
                    {
                        if (typeof(ICollectionView).IsAssignableFrom(e.PropertyType))
                        {
                            comboBoxColumn.ItemsSourceBinding = binding;
                        }
                        else
                        {
                            comboBoxColumn.SelectedItemBinding = binding;
                        }
                    }
                    else if (actionColumn != null)
                    {
                        // IsVisible Binding
                        Binding bindingIsVisible = new Binding($"{e.PropertyName}.{nameof(SiIDataGridAction.IsVisible)}");
                        bindingIsVisible.Mode = BindingMode.OneWay;
                        bindingIsVisible.Converter = new SiCUniversalVisibilityConverterExtension(VisibilityConverterMode.BoolToVisibility);
                        bindingIsVisible.ConverterParameter = Visibility.Hidden;
                        actionColumn.IsVisibleBinding = bindingIsVisible;

                        // Command Binding
                        Binding bindingCmd = new Binding($"{e.PropertyName}.{nameof(SiIDataGridAction.Command)}");
                        bindingCmd.Mode = BindingMode.OneWay;
                        actionColumn.CommandBinding = bindingCmd;

                        // Description
                        Binding bindingStateDescription = new Binding($"{e.PropertyName}.{nameof(SiIDataGridAction.Description)}");
                        bindingStateDescription.Mode = BindingMode.OneWay;
                        actionColumn.DescriptionBinding = bindingStateDescription;

                        // ContentGeometry
                        Binding bindingContent = new Binding($"{e.PropertyName}.{nameof(SiIDataGridAction.ContentGeometry)}");
                        bindingContent.Mode = BindingMode.OneWay;
                        actionColumn.ContentGeometryBinding = bindingContent;

                        // HasAdditionalActionOnTheRight Binding
                        MultiBinding hasAdditionalActionOnTheRightBinding = new MultiBinding();
                        hasAdditionalActionOnTheRightBinding.Converter = new SiCUniversalVisibilityMultiConverterExtension(VisibilityMultiConverterMode.BoolToVisibilityNOR);
                        hasAdditionalActionOnTheRightBinding.ConverterParameter = Visibility.Collapsed;

                        Binding hasAdditionalActionOnTheRightBindingRight = new Binding($"{e.PropertyName}.{nameof(SiIDataGridAction.HasAdditionalActionOnTheRight)}");
                        hasAdditionalActionOnTheRightBindingRight.Mode = BindingMode.OneWay;
                        hasAdditionalActionOnTheRightBinding.Bindings.Add(hasAdditionalActionOnTheRightBindingRight);

                        Binding bindingHasAdditionalActionOnTheRightDataGrid = new Binding(SiCDataGridActionColumn.HasAdditionalActionOnTheRightProperty.Name);
                        bindingHasAdditionalActionOnTheRightDataGrid.Mode = BindingMode.OneWay;
                        bindingHasAdditionalActionOnTheRightDataGrid.Source = actionColumn;
                        hasAdditionalActionOnTheRightBinding.Bindings.Add(bindingHasAdditionalActionOnTheRightDataGrid);

                        actionColumn.HasAdditionalActionOnTheRightBinding = hasAdditionalActionOnTheRightBinding;

                        var toggleColumn = column as SiCDataGridToggleButtonColumn;
                        if (toggleColumn != null)
                        {
                            // ContentGeometry Checked
                            Binding bindingCheckedContent = new Binding($"{e.PropertyName}.{nameof(SiIDataGridActionToggleButton.CheckedContentGeometry)}");
                            bindingCheckedContent.Mode = BindingMode.OneWay;
                            toggleColumn.CheckedContentGeometryBinding = bindingCheckedContent;

                            // IsChecked
                            Binding bindingIsChecked = new Binding($"{e.PropertyName}.{nameof(SiIDataGridActionToggleButton.IsChecked)}");
                            bindingIsChecked.Mode = BindingMode.TwoWay;
                            // TwoWay with the PropertyChanged trigger writes a toggle straight
                            // back to the item instead of waiting for a cell commit.
                            bindingIsChecked.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                            toggleColumn.IsCheckedBinding = bindingIsChecked;
                        }
                    }
                    else
                    {
                        dataGridBoundColumn.Binding = binding;
                    }

                    // The event's PropertyDescriptor is either a PropertyDescriptor or a
                    // PropertyInfo, depending on how the item properties were discovered, so both
                    // cases are checked for read-only properties.
                    PropertyDescriptor propertyDescriptor = e.PropertyDescriptor as PropertyDescriptor;
                    if (propertyDescriptor != null)
                    {
                        if (propertyDescriptor.IsReadOnly)
                        {
                            // For action columns the binding changed here is not in use, so only
                            // the IsReadOnly flag takes effect.
                            binding.Mode = BindingMode.OneWay;
                            column.IsReadOnly = true;
                        }
                    }
                    else
                    {
                        PropertyInfo propertyInfo = e.PropertyDescriptor as PropertyInfo;
                        if (propertyInfo != null && !propertyInfo.CanWrite)
                        {
                            binding.Mode = BindingMode.OneWay;
                            column.IsReadOnly = true;
                        }
                    }
                }

                e.Column = column;
            }
        }

        /// <inheritdoc/>
        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);
            // Starts editing the current cell after every selection change; OnBeginningEdit still
            // cancels this unless ActivateRowEditMode is on.
            if (this.IsOneClickEdit)
            {
                this.BeginEdit(new RoutedEventArgs());
            }
        }

        /// <inheritdoc/>
        protected override void OnColumnReordered(DataGridColumnEventArgs e)
        {
            if (this.PinColumnsLeft)
            {
                // Walks Columns in collection order up to the first reorderable column and gives
                // every column before it its collection index as DisplayIndex. For example, with A
                // and B not reorderable, dragging C to the front puts A back at 0 and B at 1.
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    if (this.Columns[i].CanUserReorder)
                    {
                        break;
                    }

                    this.Columns[i].DisplayIndex = i;
                }
            }

            // The snapshot is taken before the base raises ColumnReordered, so handlers of that
            // event already see the new ColumnInfo.
            this.UpdateColumnInfo();

            base.OnColumnReordered(e);
        }

        /// <inheritdoc/>
        protected override void OnCanExecuteCommitEdit(CanExecuteRoutedEventArgs e)
        {
            if (!this.CanCommitEdit)
            {
                e.CanExecute = false;
                // Routing is stopped and the event marked handled, so no ancestor can enable the
                // commit again.
                e.ContinueRouting = false;
                e.Handled = true;
                this.Focus();
                return;
            }

            base.OnCanExecuteCommitEdit(e);
        }

        /// <inheritdoc/>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Only a swap from one non-null source to another reapplies the saved sort; the first
            // assignment and clearing the source do not.
            if (oldValue != null && newValue != null && this.SaveGridSortSettings)
            {
                this.ColumnInfoSortChanged();
            }

            // Reinstalls the comparer of the last comparer-based sort on the new source's default
            // view, unless the last sort belonged to the view model.
            if (newValue != null && this._customSort != null && !this._isSortedByViewModel && CollectionViewSource.GetDefaultView(newValue) is ListCollectionView view)
            {
                view.CustomSort = this._customSort;
            }
        }

        /// <summary>
        /// Updates Row Selection state.
        /// </summary>
        /// <param name="row">The DataGrid row.</param>
        /// <param name="buttons">List of buttons in column.</param>
        /// <param name="e">MouseButtonEventHandler.</param>
        private void UpdateMultipleSelection(DataGridRow row, List<Button> buttons, MouseButtonEventArgs e)
        {
            // Acts only for full-row selection in Extended mode, and only for a single left-button
            // press. The other mouse events forwarded by PerformSpecialRowClickHandling return
            // here.
            if (this.SelectionUnit != DataGridSelectionUnit.FullRow || this.SelectionMode != DataGridSelectionMode.Extended)
            {
                return;
            }

            if (e.ChangedButton != System.Windows.Input.MouseButton.Left || e.ButtonState != MouseButtonState.Pressed || e.ClickCount != 1)
            {
                return;
            }

            if (row.IsEnabled && row.Visibility == Visibility.Visible)
            {
                bool executedAnyCommand = false;
                // Buttons under the click whose RoutedCommand can run are executed. When any of
                // them runs, the selection is left alone, so clicking a button inside a row does
                // not toggle the row.
                foreach (var button in buttons)
                {
                    RoutedCommand command = button.Command as RoutedCommand;
                    object parameter = button.CommandParameter;
                    if (command != null && parameter != null && command.CanExecute(parameter, button))
                    {
                        command.Execute(parameter, button);
                        executedAnyCommand = true;
                    }
                }

                if (!executedAnyCommand)
                {
                    SiCDataGridRow siRow = row as SiCDataGridRow;
                    // Rows flagged with SuppressSelectionChange keep their selection and raise no
                    // event.
                    if (siRow == null || !siRow.SuppressSelectionChange)
                    {
                        // Shift or Ctrl with an anchor selects a range; without an anchor the
                        // click falls through to the plain toggle below.
                        if (((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift || (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && this._multipleSelectionReferenceIndex != -1)
                        {
                            int currentRowIndex = row.GetIndex();
                            var minIndex = this._multipleSelectionReferenceIndex < currentRowIndex ? this._multipleSelectionReferenceIndex : currentRowIndex;
                            var maxIndex = this._multipleSelectionReferenceIndex < currentRowIndex ? currentRowIndex : this._multipleSelectionReferenceIndex;
                            // Every row from the lower to the higher index inclusive is set. Rows
                            // that are disabled, invisible or flagged SuppressMouseClicks are
                            // deselected rather than selected.
                            for (int index = minIndex; index < maxIndex + 1; index++)
                            {
                                DataGridRow selectedRow = this.GetRow(this, index);
                                SiCDataGridRow siSelectedRow = selectedRow as SiCDataGridRow;
                                bool setSelection = selectedRow.IsEnabled && selectedRow.IsVisible;
                                if (siSelectedRow != null)
                                {
                                    setSelection = setSelection && !siSelectedRow.SuppressMouseClicks;
                                }

                                this.SetRowSelectionState(selectedRow, setSelection);
                            }

                            // Shrinks the previous range. For example, with anchor 5, Shift+click
                            // on 9 selects 5..9; a following click on 7 selects 5..7 and deselects
                            // 8..9; then a click on 2 selects 2..5 and deselects 6..7.
                            if (this._multipleSelectionLastClickedIndex > -1)
                            {
                                if (this._multipleSelectionLastClickedIndex < minIndex)
                                {
                                    for (int index = this._multipleSelectionLastClickedIndex; index < minIndex; index++)
                                    {
                                        this.SetRowSelectionState(this.GetRow(this, index), false);
                                    }
                                }
                                else if (this._multipleSelectionLastClickedIndex > maxIndex)
                                {
                                    for (int index = maxIndex + 1; index < this._multipleSelectionLastClickedIndex + 1; index++)
                                    {
                                        this.SetRowSelectionState(this.GetRow(this, index), false);
                                    }
                                }
                            }

                            this._multipleSelectionLastClickedIndex = currentRowIndex;
                        }
                        else
                        {
                            // A plain click toggles the row. Selecting makes it the new anchor,
                            // and deselecting leaves no anchor, so a following range click acts as
                            // a toggle.
                            var state = this.GetRowSelectionState(row);
                            state = !state;
                            this.SetRowSelectionState(row, state);
                            if (state)
                            {
                                this._multipleSelectionReferenceIndex = row.GetIndex();
                            }
                            else
                            {
                                this._multipleSelectionReferenceIndex = -1;
                            }

                            this._multipleSelectionLastClickedIndex = -1;
                        }

                        // On an action-item grid, the CheckBox found on the last press has its
                        // command run after each selection change.
                        if (this._multiSelectionCheckBox != null)
                        {
                            RoutedCommand command = this._multiSelectionCheckBox.Command as RoutedCommand;
                            object parameter = this._multiSelectionCheckBox.CommandParameter;
                            if (command != null && command.CanExecute(parameter, this._multiSelectionCheckBox))
                            {
                                command.Execute(parameter, this._multiSelectionCheckBox);
                            }
                        }

                        this.RaiseEvent(new RoutedEventArgs(SiCDataGrid.MultipleSelectionChangedEvent, this));
                    }
                }
            }
        }

        /// <summary>
        /// Set selection state of row if RowDataContextImplementsSiISelectable is true
        /// </summary>
        /// <param name="row">row to set</param>
        /// <param name="isSelected">bool to set</param>
        private void SetRowSelectionState(DataGridRow row, bool isSelected)
        {
            // Writes to the data item when RowDataContextImplementsSiISelectable is on and the
            // item is a SiISelectable; otherwise to the row itself.
            if (this.RowDataContextImplementsSiISelectable && row?.DataContext != null && row.DataContext is SiISelectable selectable)
            {
                selectable.IsSelected = isSelected;
            }
            else
            {
                row.IsSelected = isSelected;
            }
        }

        /// <summary>
        /// Gets the selection state of the row. If RowDataContextImplementsSiISelectable is true the property from the diff the DataContext gets returned
        /// </summary>
        /// <param name="row">The row</param>
        /// <returns>bool value</returns>
        private bool GetRowSelectionState(DataGridRow row)
        {
            // Reads the same place that SetRowSelectionState writes, so the toggle in
            // UpdateMultipleSelection inverts the state actually stored.
            if (this.RowDataContextImplementsSiISelectable && row?.DataContext != null && row.DataContext is SiISelectable selectable)
            {
                return selectable.IsSelected;
            }

            return row.IsSelected;
        }

        /// <summary>
        /// Performs special handling of mouse clicks on dgRows.
        /// </summary>
        /// <param name="e">MouseButtonEventArgs.</param>
        private void PerformSpecialRowClickHandling(MouseButtonEventArgs e)
        {
            // Cell selection units are left to DataGrid's default handling.
            if (this.SelectionUnit != DataGridSelectionUnit.FullRow)
            {
                return;
            }

            List<Button> buttons;
            DataGridRow row = null;
            if (e.OriginalSource is DependencyObject depObj)
            {
                this.FindRowAndButtons(depObj, out row, out buttons);

                // Events outside any row, such as on headers or empty space, are left untouched.
                if (row != null)
                {
                    SiCDataGridRow siRow = row as SiCDataGridRow;
                    // Rows flagged SuppressMouseClicks swallow every mouse event passed here,
                    // whatever the other settings.
                    if (siRow != null && siRow.SuppressMouseClicks)
                    {
                        e.Handled = true;
                        return;
                    }

                    if (this.EnforceSelectionModeMultiple)
                    {
                        this.UpdateMultipleSelection(row, buttons, e);
                        // Marked handled even when UpdateMultipleSelection changed nothing, so
                        // DataGrid's default selection never sees clicks on rows.
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Find DataGridRow and containing buttons.
        /// </summary>
        /// <param name="depObj">DependencyObject.</param>
        /// <param name="row">DataGridRow row to find and return.</param>
        /// <param name="buttons">List of buttons to find and return.</param>
        private void FindRowAndButtons(DependencyObject depObj, out DataGridRow row, out List<Button> buttons)
        {
            // Collects every Button from the source upwards, innermost first, and stops at the
            // first DataGridRow or DataGrid. The row is null when the grid is reached first.
            buttons = new List<Button>();
            do
            {
                Button button = depObj as Button;
                if (button != null)
                {
                    buttons.Add(button);
                }

                depObj = VisualTreeHelper.GetParent(depObj);
            }
            while (!(depObj is DataGridRow) && !(depObj is DataGrid));

            row = depObj as DataGridRow;
        }

        /// <summary>
        /// Saves Grid Configuration.
        /// </summary>
        private void SaveConfig()
        {
            if (this.SaveGridColumnSettings || this.SaveGridSortSettings || this.SaveGridWidthSettings)
            {
                // Releases the name before writing, so another grid or a later load can claim it.
                // A grid whose flags were switched off in Loaded never gets here, so it cannot
                // release a name held by another grid.
                _activeSavingGrids.Remove(this.Name);
                if (this.ConfigHelper != null)
                {
                    // The column snapshot is stored as XML under the grid's Name in the user-scope
                    // GridSettings section.
                    this.ConfigHelper.SetConfigString(SiEConfigScope.User, SiEConfigSection.GridSettings, this.Name, this.GetColumnInformation());
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree to find the CheckBox.
        /// </summary>
        /// <param name="depObj">The dependency object origin.</param>
        private void FindCheckBoxInVisualTree(DependencyObject depObj)
        {
            // Looks for the nearest CheckBox between the clicked element and its row or the grid.
            // A CheckBox that is found is kept for UpdateMultipleSelection; when none is found,
            // the previous one stays stored but special handling is switched off for this press.
            bool foundCheckBox = false;
            CheckBox checkBox = null;
            do
            {
                checkBox = depObj as CheckBox;
                if (checkBox != null)
                {
                    foundCheckBox = true;
                    this._multiSelectionCheckBox = checkBox;
                    break;
                }

                depObj = VisualTreeHelper.GetParent(depObj);
            }
            while (!(depObj is DataGridRow) && !(depObj is DataGrid));

            // Overwrites whatever value the property had, so on an action-item grid each press
            // decides whether special row click handling applies.
            this.ActivateSpecialRowClickHandling = foundCheckBox;
        }

        /// <summary>
        /// Handles SiCDataGrid loaded event.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEvent.</param>
        private void SiCDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            this._isLoaded = true;

            if (Application.Current?.MainWindow != null)
            {
                // Removing before adding keeps exactly one subscription across repeated loads,
                // whether or not the constructor already subscribed.
                SiCEventHelper.NotifyApplicationClosing -= OnMainWindowClosing;
                SiCEventHelper.NotifyApplicationClosing += OnMainWindowClosing;
            }

            if (this.ResetSelectedItemOnLoaded && this.SelectedItem != null)
            {
                // Clearing and then restoring the same item makes a selection change fire for it
                // after loading.
                object previouslySelItem = this.SelectedItem;
                base.SetCurrentValue(Selector.SelectedItemProperty, null);
                this.SetCurrentValue(Selector.SelectedItemProperty, previouslySelItem);
            }

            // If the first column in the Columns collection, not in display order, has a comparer,
            // its sort is reinstalled with its current direction; an unsorted column becomes
            // Ascending.
            if (this.Columns.Count > 0)
            {
                SiIColumnComparer sortedOrderColumn = this.Columns[0] as SiIColumnComparer;
                DataGridColumn clickedColumn = this.Columns[0];

                if (sortedOrderColumn != null && sortedOrderColumn.CurrentColumnComparer != null && clickedColumn != null)
                {
                    this.SortColumn(clickedColumn, sortedOrderColumn, false);
                }
            }

            if (this.SaveGridColumnSettings || this.SaveGridSortSettings || this.SaveGridWidthSettings)
            {
                if (!this._isColumnInfoInitialized)
                {
                    // Only on the first load: a grid without a Name, or one whose Name is already
                    // claimed by another saving grid, has all three save flags switched off for
                    // this instance; otherwise it claims the Name.
                    if (this.Name.Equals(string.Empty) || _activeSavingGrids.Contains(this.Name))
                    {
                        this.SetCurrentValue(SiCDataGrid.SaveGridColumnSettingsProperty, false);
                        this.SetCurrentValue(SiCDataGrid.SaveGridSortSettingsProperty, false);
                        this.SetCurrentValue(SiCDataGrid.SaveGridWidthSettingsProperty, false);
                    }
                    else
                    {
                        _activeSavingGrids.Add(this.Name);
                    }
                }
            }

            if (this.SaveGridColumnSettings || this.SaveGridSortSettings || this.SaveGridWidthSettings)
            {
                if (this.ConfigHelper != null
                    && !this._isColumnInfoInitialized)
                {
                    // An empty string means nothing has been stored for this Name yet.
                    var saveString = this.ConfigHelper.GetConfigString(SiEConfigScope.User, SiEConfigSection.GridSettings, this.Name, string.Empty, true);
                    if (saveString != string.Empty)
                    {
                        // Replacing ColumnInfo fires the change callback, which restores order,
                        // sort and width on this first load.
                        this.SetColumnInformation(saveString);
                    }

                    this._isColumnInfoInitialized = true;
                }
            }

            // Recomputed after the saved layout may have reordered the columns.
            this.InvalidateDataGridActionColumns();

            // On later loads the columns may have been rebuilt while the stored ColumnInfo
            // remained, so sort and width are applied again directly.
            if (this.SaveGridSortSettings && this._isColumnSortInfoInitialized)
            {
                this.ColumnInfoSortChanged();
            }

            this._isColumnSortInfoInitialized = true;

            if (this.SaveGridWidthSettings && this._isColumnWidthInfoInitialized)
            {
                this.ColumnInfoWidthChanged();
            }

            this._isColumnWidthInfoInitialized = true;

            if (this._reevaluateRowEditMode)
            {
                this._reevaluateRowEditMode = false;
                // Applies a row edit mode change that arrived before the grid was loaded, using
                // the property's current value.
                this.EvaluateRowEditMode(this.ActivateRowEditMode);
            }
        }

        /// <summary>
        /// Handles SiCDataGrid unloaded event.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">RoutedEvent.</param>
        private void SiCDataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cleared first so ActivateRowEditMode changes while unloaded are deferred to the next
            // Loaded.
            this._isLoaded = false;
            this.SaveConfig();
            SiCEventHelper.NotifyApplicationClosing -= OnMainWindowClosing;
        }

        /// <summary>
        /// Handles SiCDataGrid mouse leave event.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">MouseEventArgs.</param>
        private void SiCDataGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Rebuilding here keeps ColumnInfo in step with width and sort changes made with the
            // mouse, which no other handler here snapshots.
            this.UpdateColumnInfo();
        }

        /// <summary>
        /// Handles the OnMainWindowClosing event.
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="e">The Event Data.</param>
        /// <remarks>Required for AsyncVolatile Bug on changed ConfigurationManager Object.</remarks>
        private void OnMainWindowClosing(object sender, EventArgs e)
        {
            this.SaveConfig();

            // Unsubscribes itself after saving, so the notification saves each grid only once;
            // Unloaded may still save again later.
            SiCEventHelper.NotifyApplicationClosing -= OnMainWindowClosing;
        }

        /// <summary>
        /// Guard set only inside UpdateColumnInfo so ColumnInfoChangedCallback ignores the grid's
        /// own snapshots.
        /// </summary>
        private bool _updatingColumnInfo;
        /// <summary>
        /// True between Loaded and Unloaded. ActivateRowEditMode changes are deferred while it is
        /// false.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Set when ActivateRowEditMode changes before Loaded; cleared once SiCDataGrid_Loaded has
        /// evaluated it.
        /// </summary>
        private bool _reevaluateRowEditMode;
        /// <summary>
        /// Taken from the clicked column on each OnSorting. It stops OnItemsSourceChanged from
        /// installing a comparer on a view-model-sorted list.
        /// </summary>
        private bool _isSortedByViewModel;
        /// <summary>
        /// Comparer installed by the last successful SortColumn call, or null after any other sort.
        /// </summary>
        private IComparer _customSort;
        /// <summary>
        /// CheckBox found on the last left-button press of an action-item grid. Its command runs
        /// after each selection change made by UpdateMultipleSelection.
        /// </summary>
        private CheckBox _multiSelectionCheckBox;
    }
}
