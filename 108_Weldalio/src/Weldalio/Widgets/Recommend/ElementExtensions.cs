using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.Recommend
{
    /// <summary>
    /// The element forms the recommendation grid is built with: a property set in an initializer
    /// chain, and a child placed in a column of the grid's first row (its header row).
    /// </summary>
    internal static class ElementExtensions
    {
        public static T Set<T>(this T element, DependencyProperty property, object value) where T : DependencyObject
        {
            element.SetValue(property, value);
            return element;
        }

        public static void AddChild(this Grid grid, UIElement element, int column)
        {
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }
    }
}
