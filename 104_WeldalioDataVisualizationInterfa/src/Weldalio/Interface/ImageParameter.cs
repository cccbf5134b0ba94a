using System.Windows;
using System.Windows.Media.Imaging;

namespace Weldalio.Interface
{
    /// <summary>
    /// One image and the rectangle it is drawn into, in the visual's coordinates.
    /// </summary>
    public class ImageParameter
    {
        public Rect ImageRect { get; set; }

        public BitmapImage ImageSource { get; set; }
    }

}
