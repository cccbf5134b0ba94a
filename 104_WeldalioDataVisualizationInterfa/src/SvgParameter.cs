/*
 * Pairs an image source with the rectangle it is drawn into.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class SvgParameter
    {
        public Rect rect { get; set; }

        public ImageSource imageSource { get; set; }
    }
}
