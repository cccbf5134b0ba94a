/*
 * Resource keys for the title-bar icons, and a transparent button holding two icons built from
 * those keys. SystemButton shows the first icon; SystemButtonGroup swaps in the second when the
 * window is maximized.
 */
using Weldalio.UI.Attach;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public sealed class TitleButtonContent
    {
        public const string Minimize = "DrawingGroup.MinBtn";
        public const string Maximize = "DrawingGroup.MaxBtn";
        public const string Restore = "DrawingGroup.RestoreBtn";
        public const string Close = "DrawingGroup.CloseBtn";
    }

    public class SystemButton : TransparentButton
    {
        internal WeldalioIcon Content0;
        internal WeldalioIcon Content1;

        public SystemButton(string char0, string char1 = "")
        {
            SnapsToDevicePixels = true;

            Content0 = new WeldalioIcon(char0, "Brush.C2", "Brush.DataUnchanged");
            // Built even when char1 is the default "", so Content1 is never null. Both icons use
            // the same two brush keys.
            Content1 = new WeldalioIcon(char1, "Brush.C2", "Brush.DataUnchanged");
            Content = Content0;
        }
    }
}
