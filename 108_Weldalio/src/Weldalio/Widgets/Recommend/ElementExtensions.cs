using System.Windows;

namespace Weldalio.Widgets.Recommend
{
    /// <summary>
    /// The element form the recommendation grid is built with: a property set in an initializer chain.
    /// </summary>
    internal static class ElementExtensions
    {
        public static T Set<T>(this T element, DependencyProperty property, object value) where T : DependencyObject
        {
            element.SetValue(property, value);
            return element;
        }
    }
}
