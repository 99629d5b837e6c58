using System;

namespace SiCommonGUI.ViewModel
{
    /// <summary>
    /// A view model that wraps an info record of VelleVan.Consts.
    /// </summary>
    public interface SiIModelBasedViewModel
    {
        /// <summary>
        /// The type of the wrapped info record.
        /// </summary>
        Type WrappedItemInfoType { get; }
    }
}
