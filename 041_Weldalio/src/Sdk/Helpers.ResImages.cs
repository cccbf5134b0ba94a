using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// An image of the picture file at <paramref name="imgNameFullPath"/> (a full path); where no such file is
        /// there the image shows nothing.
        /// </summary>
        public static Image GetExitResImage(string imgNameFullPath)
        {
            var image = new Image();
            if (!string.IsNullOrEmpty(imgNameFullPath) && File.Exists(imgNameFullPath))
                image.Source = new BitmapImage(new Uri(imgNameFullPath));
            return image;
        }
    }
}
