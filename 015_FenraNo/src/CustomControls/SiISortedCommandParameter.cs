using System.ComponentModel;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Parameter that a column hands to the sort command of a grid sorted by its view model.
    /// </summary>
    public interface SiISortedCommandParameter
    {
        object Header { get; }

        string SortMemberPath { get; }

        ListSortDirection? SortDirection { get; set; }
    }
}
