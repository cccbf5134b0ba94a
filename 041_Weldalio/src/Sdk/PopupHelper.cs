using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Popup placement for a popup that is made in code (016's ChartSettingControl's tip).
    /// </summary>
    public static class PopupHelper
    {
        /// <summary>
        /// Places the popup against the target, when the target is an element; else it keeps none.
        /// </summary>
        public static void SetPopupPlacementTarget(Popup popup, DependencyObject target)
        {
            popup.PlacementTarget = target as UIElement;
        }
    }
}
