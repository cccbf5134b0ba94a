using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A line's colour button for a settings grid (used by 063's delegate settings form): the button
    /// shows the brush key at the line's opacity, and cb, what goes into the grid's cell, holds it centred there.
    /// </summary>
    public static partial class Helpers
    {
        public static ColorAndOpacityButton CreateColorAndOpacityButton(string brushKey, double opacity, out FrameworkElement cb)
        {
            var button = new ColorAndOpacityButton { BrushKey = brushKey, Opacity = opacity };
            cb = new Border { Child = button, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            return button;
        }
    }
}
