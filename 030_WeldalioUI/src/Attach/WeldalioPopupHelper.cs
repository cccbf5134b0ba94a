/*
 * Provides a cached popup placement callback that puts a popup beside its target, preferring the
 * right side.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Attach
{
    public static class WeldalioPopupHelper
    {
        /// <summary>
        /// WPF tries the candidates in order. The first is the target's right edge minus 2 (a
        /// target 100 wide gives x 98); the second is the popup's own width minus 2 to the left.
        /// </summary>
        public static CustomPopupPlacement[] OnCustomPopup(Size popupSize, Size targetSize, Point offset)
        {
            return new CustomPopupPlacement[]
            {
                new CustomPopupPlacement(new Point(targetSize.Width - 2,0), PopupPrimaryAxis.Horizontal),
                new CustomPopupPlacement(new Point(-popupSize.Width + 2,0), PopupPrimaryAxis.Horizontal),
            };
        }
        public static CustomPopupPlacementCallback PlacementCallback { get; } = new CustomPopupPlacementCallback(OnCustomPopup);
    }
}
