using System;

namespace FenraNo.CustomControls.Shapes
{
    /// <summary>
    /// A shape that a connector can attach to; it tells when the connection moves or breaks.
    /// </summary>
    public interface SiIConnectorTarget
    {
        event EventHandler Disconnected;

        event EventHandler PositionChanged;
    }
}
