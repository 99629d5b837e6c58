using System.ComponentModel;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Saved layout of one column of a <see cref="SiCDataGrid"/> (position, width and sorting); serialized as XML.
    /// </summary>
    public class ColumnInfo
    {
        public ColumnInfo()
        {
        }

        public ColumnInfo(DataGridColumn column)
        {
            this.Name = (string)column.GetValue(SiCDataGrid.ColumnNameProperty);
            this.DisplayIndex = column.DisplayIndex;
            this.SortDirection = column.SortDirection;
            this.WidthValue = column.Width.Value;
            this.WidthType = column.Width.UnitType;
        }

        /// <summary>
        /// The column's <see cref="SiCDataGrid.ColumnNameProperty"/>.
        /// </summary>
        public string Name { get; set; }

        public int DisplayIndex { get; set; }

        public ListSortDirection? SortDirection { get; set; }

        public double WidthValue { get; set; }

        public DataGridLengthUnitType WidthType { get; set; }

        /// <summary>
        /// Gives the column this position, width and sorting.
        /// </summary>
        /// <param name="column">The column of the same name.</param>
        /// <param name="columnCount">Number of columns that can be placed.</param>
        public void Apply(DataGridColumn column, int columnCount)
        {
            column.Width = new DataGridLength(this.WidthValue, this.WidthType);
            column.SortDirection = this.SortDirection;
            if (this.DisplayIndex >= 0 && this.DisplayIndex < columnCount)
            {
                column.DisplayIndex = this.DisplayIndex;
            }
        }
    }
}
