using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The stack panel's form of DockPanelExtension.AddChild (108's new header tags lay their tags out so): the
    /// element goes after the children already added.
    /// </summary>
    public static class StackPanelExtension
    {
        public static void AddChild(this StackPanel stack_panel, UIElement element)
        {
            stack_panel.Children.Add(element);
        }
    }
}
