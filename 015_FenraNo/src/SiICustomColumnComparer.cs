using System.Collections;
using System.ComponentModel;

namespace FenraNo
{
    /// <summary>
    /// Comparer of a data grid column; the grid tells it the sorted member and the direction.
    /// </summary>
    public interface SiICustomColumnComparer : IComparer
    {
        string SortMemberPath { get; set; }

        ListSortDirection SortDirection { get; set; }
    }
}
