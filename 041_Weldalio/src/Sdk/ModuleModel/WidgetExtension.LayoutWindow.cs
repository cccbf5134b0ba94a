using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    public static partial class WidgetExtension
    {
        /// <summary>
        /// The layout window that holds the element, or null while it is in no window or in a
        /// window of another kind.
        /// </summary>
        public static LayoutWindow GetOwnerWindow(this DependencyObject element)
        {
            return element == null ? null : Window.GetWindow(element) as LayoutWindow;
        }
    }
}
