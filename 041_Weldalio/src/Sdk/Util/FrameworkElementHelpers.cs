using System.Windows;

namespace Weldalio.Sdk.Util
{
    /// <summary>Sizes of an element in its own coordinates (those GetPosition(element) gives).</summary>
    public static class FrameworkElementHelpers
    {
        /// <summary>The element's rendered height, in the same space as a point taken relative to it.</summary>
        public static double ActualASHeight(this FrameworkElement element)
        {
            return element.ActualHeight;
        }
    }
}
