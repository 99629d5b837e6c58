using System;
using System.Windows;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// A window that a <see cref="SiCDockArea"/> can dock and arrange.
    /// </summary>
    public interface SiIDockable
    {
        event EventHandler<SiCEventArgs<bool>> DockRequested;

        event EventHandler<bool> DockPreviewRequested;

        event EventHandler DockedChanged;

        event EventHandler DockOffsetChanged;

        event EventHandler DockableSizeChanged;

        event EventHandler DockableDesiredSizeChanged;

        event EventHandler<SiCEventArgs<Rect>> UserDefinedSizeChanged;

        event EventHandler LocationChanged;

        event EventHandler Closed;

        bool CanDock { get; }

        bool IsDocked { get; }

        double? DockedOffset { get; set; }

        Size? UserDefinedSize { get; set; }

        uint SortIndex { get; }

        bool IsTopResizingEnabled { get; set; }

        Rect GetBounds();

        Size GetDesiredSize();

        Rect GetHeaderBounds();

        void SetBounds(Rect r);

        void SetLocation(double? x, double? y);

        void SetSize(double? width, double? height);

        void SetVisibility(Visibility newVisibility);

        void UpdateSize();

        void Close();
    }
}
