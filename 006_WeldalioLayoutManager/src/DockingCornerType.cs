using System;

namespace Weldalio.LayoutManager
{
    /// <summary>
    /// The corners of a pane or tab header that are rounded.
    /// </summary>
    [Flags]
    public enum DockingCornerType
    {
        None = 0,
        LeftTop = 1,
        RightTop = 2,
        LeftBottom = 4,
        RightBottom = 8,
    }
}
