/*
 * Lays every child over the others in the same area. Measuring gives each child the whole
 * available size and sizes the panel to the widest and tallest child. Arranging gives each child
 * the full final size at the origin.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class SimplePanel : Panel
    {
        protected override Size MeasureOverride ( Size availableSize )
        {
            var size = new Size() ;
            foreach(UIElement child in InternalChildren )
            {
                if( child != null )
                {
                    child.Measure(availableSize);
                    // Width and height are taken separately: children wanting 50x20 and 30x40 give
                    // the panel a desired size of 50x40.
                    size.Width = Math.Max(size.Width, child.DesiredSize.Width);
                    size.Height = Math.Max(size.Height, child.DesiredSize.Height);
                }
            }
            return size;
        }
        protected override Size ArrangeOverride ( Size availableSize )
        {
            foreach( var child in InternalChildren )
            {
                (child as UIElement)?.Arrange(new Rect(availableSize));
            }
            return availableSize;
        }
    }
}
