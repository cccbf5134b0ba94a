using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A checkable menu item whose header is a label panel its creator builds (text with a tip
    /// icon docked right), as the chart groups' F10 and link menus make them.
    /// </summary>
    public class MenuItemWithLabel : MenuItem
    {
    }
}
