using System.Collections.ObjectModel;

namespace FenraNo.Data
{
    /// <summary>
    /// Provides the "selection" behaviors.
    /// </summary>
    public interface SiISelection<TItem>
    {
        /// <summary>
        /// Returns the collection of selected items.
        /// </summary>
        ObservableCollection<TItem> SelectedItems { get; }
    }
}
