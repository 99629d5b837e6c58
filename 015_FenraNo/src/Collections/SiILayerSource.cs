using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace FenraNo.Collections
{
    /// <summary>
    /// An element that shows its children in layers.
    /// </summary>
    public interface SiILayerSource
    {
        IList<IList> Layers { get; }

        /// <summary>
        /// The layer the element belongs in.
        /// </summary>
        IList GetLayerOf(UIElement element);

        void AddLogicalChild(object child);

        void RemoveLogicalChild(object child);
    }
}
