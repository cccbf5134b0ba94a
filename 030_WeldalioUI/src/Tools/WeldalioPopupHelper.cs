/*
 * Supplies a custom popup placement callback. The popup opens to the right of its target,
 * overlapping it by 2 pixels, and as a second choice to the left, also overlapping by 2.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Tools;

public static class WeldalioPopupHelper
{
  /// <summary>
  /// The offset is ignored. For example, a 100-wide target places the popup at x=98, and a 150-wide
  /// popup's second placement is x=-148.
  /// </summary>
  public static CustomPopupPlacement[] ContextMenuCustomPopup(Size popupSize, Size targetSize, Point offset)
  {
    return new[]
    {
            new CustomPopupPlacement(new Point(targetSize.Width - 2, 0), PopupPrimaryAxis.Horizontal),
            new CustomPopupPlacement(new Point(-popupSize.Width + 2, 0), PopupPrimaryAxis.Horizontal),
        };
  }

  public static CustomPopupPlacementCallback ContextMenuPopupPlacementCallback { get; } =
      new CustomPopupPlacementCallback(ContextMenuCustomPopup);
}
