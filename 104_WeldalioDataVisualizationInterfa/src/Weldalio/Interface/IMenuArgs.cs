using System.Windows.Controls;

namespace Weldalio
{
    /// <summary>
    /// A chart context-menu item that is handed the menu's opening event before it is told about the
    /// security (the main chart group sets it on every item of its menu), in the root namespace as
    /// IMenuItem is.
    /// </summary>
    public interface IMenuArgs
    {
        ContextMenuEventArgs EventArgs { get; set; }
    }
}
