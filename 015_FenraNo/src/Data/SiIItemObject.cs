namespace FenraNo.Data
{
    /// <summary>
    /// Provides the "item object" behaviors.
    /// </summary>
    public interface SiIItemObject
    {
        /// <summary>
        /// The unique key of the "item".
        /// </summary>
        object ItemKey { get; }

        /// <summary>
        /// Returns additional flag about the enabled state of the "item" view in the UI.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Returns additional flag about the visible state of the "item" view in the UI.
        /// </summary>
        bool IsVisible { get; set; }
    }
}
