using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// An image of a theme drawing found by its key (079's bid/ask board's side arrows): the image part of
    /// ThemeDraingImageLabel, without its text. Its source is a DrawingImage, whose drawing the board's hover
    /// recolours, and it takes the drawing of the new theme when the theme changes.
    /// </summary>
    public class ThemeDraingImage : Image, IWeakEventListener
    {
        private readonly string group_key;
        private readonly DrawingImage drawing_image = new DrawingImage();

        public ThemeDraingImage(string drawing_group_key)
        {
            group_key = drawing_group_key;
            drawing_image.Drawing = Theme.ResourceAs<DrawingGroup>(group_key);
            Source = drawing_image;
            ThemeColorEventMananger.AddListener(Theme.current, this);
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            drawing_image.Drawing = Theme.ResourceAs<DrawingGroup>(group_key);
            return true;
        }
    }
}
