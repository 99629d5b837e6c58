using System;
using System.Windows;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// A region that reports when its content changed, so floating windows above it can fade out.
    /// </summary>
    public interface SiIObservableRegion
    {
        event EventHandler<SiCEventArgs<Rect>> Dirty;
    }
}
