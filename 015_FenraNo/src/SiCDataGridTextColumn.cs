/*
 * Adds a comparer dependency property, defaulting to null, to the DataGrid text column so a
 * comparer can be set or bound in XAML; the shown code stores it but never reads it.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenraNo
{
    public class SiCDataGridTextColumn : DataGridTextColumn
    {
        public static readonly DependencyProperty CurrentColumnComparerProperty =
            DependencyProperty.Register(
                "CurrentColumnComparer",
                typeof(IComparer),
                typeof(SiCDataGridTextColumn),
                new PropertyMetadata(null));

        public IComparer CurrentColumnComparer
        {
            get { return (IComparer)GetValue(CurrentColumnComparerProperty); }
            set { SetValue(CurrentColumnComparerProperty, value); }
        }
   }
}
