namespace FenraNo.Base
{
    /// <summary>
    /// Sets parent and container of an item and passes item changes upward.
    /// </summary>
    public interface SiIChildObjectInternal : SiIChildObject
    {
        /// <summary>
        /// Writable parent.
        /// </summary>
        SiIItemsObject ParentInternal { get; set; }

        /// <summary>
        /// Writable container.
        /// </summary>
        object ContainerInternal { get; set; }

        /// <summary>
        /// Called when a property of a (sub) item changed.
        /// </summary>
        void OnItemPropertyChanged(SiIChildObject item, string propertyName);
    }
}
