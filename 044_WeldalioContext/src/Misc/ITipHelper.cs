/*
 * Shows a tip popup on a UI element, placed by PlacementMode and keyed by messageKey. The
 * overloads add explicit text and vertical/horizontal offsets, and in all three timespan defaults
 * to 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Weldalio.Context.Misc
{
    public interface ITipHelper : IWeldalioInterface
    {
        void Show(string messageKey, string text, UIElement uie, PlacementMode mode, double verticalOffset, double horizontalOffset, int timespan = 1);

        void Show(string messageKey, string text, UIElement uie, PlacementMode mode, int timespan = 1);

        void Show(string messageKey, UIElement uie, PlacementMode mode, int timespan = 1);
    }
}
