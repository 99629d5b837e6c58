namespace FenraNo.Base
{
    /// <summary>
    /// An item that knows its parent and its UI container.
    /// </summary>
    public interface SiIChildObject
    {
        /// <summary>
        /// The object holding this item.
        /// </summary>
        SiIItemsObject Parent { get; }

        /// <summary>
        /// The UI element showing this item.
        /// </summary>
        object Container { get; }
    }
}
