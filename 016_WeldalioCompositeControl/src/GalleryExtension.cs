/*
 * Docks a series of elements onto one side of a DockPanel in the order given, leaving a 5-unit gap
 * after every element except the last.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl
{
    public static class GalleryExtension
    {
        public static void AddChildOrdered(this DockPanel container, Dock direction, params FrameworkElement[] elements)
        {

            var bottom = 0;
            var top = 0;
            var right = 0;
            var left = 0;
            var v = 5;
            switch (direction)
            {
                case Dock.Left:
                    left = v;
                    break;
                case Dock.Top:
                    top = v;
                    break;
                case Dock.Right:
                    right = v;
                    break;
                case Dock.Bottom:
                    bottom = v;
                    break;
            }
            var index = 0;
            foreach (var el in elements)
            {
                if (index != elements.Length - 1)
                {
                    // Thickness takes left, top, right, bottom, so the reordered arguments put the
                    // gap on the side away from the dock edge. For example, three elements docked
                    // Left: the first two get Thickness(0,0,5,0), and the third keeps whatever
                    // margin it had. Any earlier margin on the other elements is replaced.
                    el.Margin = new Thickness(right, bottom, left, top);
                }
                container.AddChild(el, direction);
                index++;
            }
        }
    }
}
