using System;

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// Flags a docking layout carries in its LayoutFlag (pages set 1 to keep their plug-ins out of
    /// security casting).
    /// </summary>
    [Flags]
    public enum DockingLayoutMarks
    {
        None = 0,
        DisableCastSecurity = 0x01,
    }
}
