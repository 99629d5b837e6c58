using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Implementiert ein DataGridCellsPresenter für das Control SiCDataGrid auf Basis der Klasse System.Windows.Controls.Primitives.DataGridCellsPresenter.
    /// </summary>
    public class SiCDataGridCellsPresenter : DataGridCellsPresenter
    {
        #region Properties
        /// <summary>
        /// Gibt zurück oder setzt eine Breite, die zwischen letzter DataGrid-Zelle und DataGrid Außenbereich definiert ist.<br />
        /// Der Default ist 0.
        /// </summary>
        public static readonly DependencyProperty ColumnGapWidthProperty = DependencyProperty.Register("ColumnGapWidth", typeof(double), typeof(SiCDataGridCellsPresenter),
            new FrameworkPropertyMetadata(0.0, null, new CoerceValueCallback(ColumnGapWidthPropertyCoerceValue)));

        /// <summary>
        /// Gibt zurück oder setzt eine Breite, die zwischen letzter DataGrid-Zelle und DataGrid Außenbereich definiert ist.<br />
        /// Der Default ist 0.
        /// </summary>
        [Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt eine Breite, die zwischen letzter DataGrid-Zelle und DataGrid Außenbereich definiert ist. Der Default ist 0.")]
        public double ColumnGapWidth
        {
            get { return (double)GetValue(ColumnGapWidthProperty); }
            private set { SetValue(ColumnGapWidthProperty, value); }
        }

        private static object ColumnGapWidthPropertyCoerceValue(DependencyObject sender, object baseValue)
        {
            double gapWidh = (double)baseValue;
            SiCDataGridCellsPresenter theDataGridElement = sender as SiCDataGridCellsPresenter;
            if (theDataGridElement != null)
            {
                gapWidh = theDataGridElement.ComputeColumnGapWidth();
            }

            return gapWidh;
        }

        #endregion Properties
        #region Constructor
        /// <summary>
        /// Instanziiert eine neue SiCDataGridCellsPresenter.
        /// </summary>
        public SiCDataGridCellsPresenter()
        {
            SizeChanged += new SizeChangedEventHandler(SiCDataGridCellsPresenter_SizeChanged);
        }

        static SiCDataGridCellsPresenter()
        {
            // Laut MSDN sollen statische Propertys im static-ctor gesetzt werden.
            // Microsoft, bitte setzt es in eurem ctor oder behandelt es als read-only. Nun muessen wir mit der Situation klay werden.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDataGridCellsPresenter), new FrameworkPropertyMetadata(typeof(SiCDataGridCellsPresenter)));
        }

        #endregion Constructor
        /// <summary>
        /// Berechnet die Breite der ColumnGap. <br />
        /// Diese ist die maximal zusätzliche nutzbare Platz für die letzte Zelle einer Row
        /// </summary>
        /// <returns>Die Breite der ColumnGap</returns>
        private double ComputeColumnGapWidth()
        {

            double theRemainingWidth = 0.0;
            double aggregatedColumnWidh = 0.0;

            //summiert alle ColumnsWidth
            for (int i = 0; i < Items.Count; i++)
            {

                SiCDataGridCell theItem = Items[i] as SiCDataGridCell;
                if (theItem == null)
                {
                    theItem = this.ItemContainerGenerator.ContainerFromIndex(i) as SiCDataGridCell;
                }

                if (theItem != null && theItem.IsVisible == true)
                {
                    aggregatedColumnWidh += theItem.ActualWidth;
                }   
            }

            theRemainingWidth = this.ActualWidth - aggregatedColumnWidh;

            if (theRemainingWidth < 0)
            {
                theRemainingWidth = 0;
            }

            return theRemainingWidth;
        }

        #region Overrides

        /// <summary>
        /// Determiniert ob ein item ein seinen eigenen contianer hat.
        /// </summary>
        /// <param name="item">Zu prüfender Wert</param>
        /// <returns>True wenn es seinen eigenen container hat, sonst false.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is SiCDataGridCell);
        }

        /// <summary>
        /// Gibt einen neuen <see cref="T:System.Windows.Controls.DataGridCell" /> container zurück.
        /// </summary>
        /// <returns>Ein neuen <see cref="T:System.Windows.Controls.DataGridCell" />.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SiCDataGridCell();
        }

        /// <summary>
        /// Bereitet den Container für das Element vor und registriert die Event-Handler der Zelle.
        /// </summary>
        /// <param name="element">Der Container</param>
        /// <param name="item">Das Element</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            SiCDataGridCell cell = element as SiCDataGridCell;
            if (cell != null)
            {
                cell.SetValue(SiCFrameworkElementService.PreventVisualEnabledStackingProperty, true);
                cell.SizeChanged += new SizeChangedEventHandler(SiCDataGridCell_SizeChanged);
                cell.IsVisibleChanged += new DependencyPropertyChangedEventHandler(SiCDataGridCell_IsVisibleChanged);
            }
        }

        /// <summary>
        /// Wird immer beim ändern der Collection "Items" aufgerufen.
        /// </summary>
        /// <param name="e">Die ChangedEventArgs, die enthalten welche Änderungen an der Collection vorgenommen wurden.</param>
        protected override
        void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            CoerceValue(ColumnGapWidthProperty);
        }

        /// <summary>
        /// Gibt den Container frei und entfernt die Event-Handler der Zelle.
        /// </summary>
        /// <param name="element">Das Element(DataGridCell)</param>
        /// <param name="item">Das Item(DataGridCell.DataContext)</param>
        protected override
        void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            SiCDataGridCell cell = element as SiCDataGridCell;
            if(cell != null)
            {
                cell.SizeChanged -= new SizeChangedEventHandler(SiCDataGridCell_SizeChanged);
                cell.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(SiCDataGridCell_IsVisibleChanged);
            }
        }

        #endregion Overrides
        /// <summary>
        /// SizeChanged von DataGridCellsPresenter
        /// </summary>
        /// <param name="sender">Der Sender</param>
        /// <param name="e">Die EventArgs</param>
        void SiCDataGridCellsPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CoerceValue(ColumnGapWidthProperty);
        }

        /// <summary>
        /// SizeChanged von DataGridCell
        /// </summary>
        /// <param name="sender">Der Sender</param>
        /// <param name="e">Die EventArgs</param>
        void SiCDataGridCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CoerceValue(ColumnGapWidthProperty);
        }

        private void SiCDataGridCell_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CoerceValue(ColumnGapWidthProperty);
        }
    }
}
