using System;

namespace FenraNo
{
    /// <summary>
    /// An element whose hit test result is decided by the subscribers of HitTestRequired.
    /// </summary>
    public interface SiIHitTestCallback
    {
        event EventHandler<SiCHitTestEventArgs> HitTestRequired;
    }
}
