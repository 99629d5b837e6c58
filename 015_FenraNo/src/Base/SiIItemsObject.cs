using System.Collections;

namespace FenraNo.Base
{
    /// <summary>
    /// An object that holds child items.
    /// </summary>
    public interface SiIItemsObject
    {
        /// <summary>
        /// The child items.
        /// </summary>
        IEnumerable Items { get; }
    }
}
