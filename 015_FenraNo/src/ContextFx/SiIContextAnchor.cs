using System.Windows;

namespace FenraNo.ContextFx
{
    /// <summary>
    /// An anchor that takes part in the context groups of SiCContextManager.
    /// </summary>
    public interface SiIContextAnchor
    {
        SiCContextNode ContextNode { get; set; }

        bool IsKeyMatches(object key, bool compareExact);

        Point GetAnchorPositionToRoot();
    }
}
