using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.UI;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The hover animations of the top tabs (WeldalioTopTag): from the tab's background to the hover
    /// colour of the theme on enter, and back on leave. Each tab takes its own copy and recolours it
    /// when the theme changes.
    /// </summary>
    public static class WeldalioTopTabHelper
    {
        private static readonly Duration HoverDuration = new Duration(TimeSpan.FromSeconds(0.5));

        public static ColorAnimation KeyFarmes_Enter => Make("TabItem.Static.Background", "Brush.ControlMouseOver");

        public static ColorAnimation KeyFarmes_Leave => Make("Brush.ControlMouseOver", "TabItem.Static.Background");

        private static ColorAnimation Make(string fromKey, string toKey) => new ColorAnimation
        {
            From = (Theme.ResourceBrush(fromKey) as SolidColorBrush)?.Color,
            To = (Theme.ResourceBrush(toKey) as SolidColorBrush)?.Color,
            Duration = HoverDuration,
        };
    }
}
