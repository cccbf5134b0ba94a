using System.Windows;

namespace Weldalio.LayoutManager.Interface
{
    public static class DockingWidgetExtensions
    {
        /// <summary>
        /// The window that shows the widget: its floating window while it floats, else the window
        /// of its page; the main window when it is shown nowhere.
        /// </summary>
        public static Window GetFloatLayoutParentWindow(this IDockingWidget dockingWidget)
        {
            return (dockingWidget is DependencyObject element ? Window.GetWindow(element) : null) ?? Application.Current?.MainWindow;
        }
    }
}
