using Weldalio.Core;
using Weldalio.LayoutManager;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The component library's box (089's component-library plug-in, 032's B2B box): the widgets it
    /// floats follow <see cref="TargetSecurity"/>; <see cref="TargetDockingManager"/> is the page's
    /// docking manager that the widgets are dropped into.
    /// </summary>
    public interface ICustomWidgetBox
    {
        Security TargetSecurity { get; set; }

        DockingManager TargetDockingManager { get; set; }
    }
}
