/*
 * Pairs an image with the rectangle ImageVisual.DoPlot draws it into.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Interface
{
    public class ImageParameter
    {
        public Rect ImageRect { get; set; }

        public ImageSource ImageSource { get; set; }
    }

}
