using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The tip that offers one operation button beside a control (the trade lists' "new trades, click to view").
    /// </summary>
    public static class ButtonTipExtension
    {
        /// <summary>
        /// Opens a mild tip holding only the given button on the given side of the target, kept above the given
        /// window, and returns it so that its owner can close it. The caller keeps one button for all its tips:
        /// the button leaves the panel of the tip it was shown in before.
        /// </summary>
        public static MildTip ShowOnlyButtonTipUseOneWindow(this FrameworkElement targetUI, DirectionType direction, Window ownerWindow, Button button, BubbleCloseType closeType)
        {
            (button.Parent as Panel)?.Children.Remove(button);
            var tip = new MildTip(targetUI)
            {
                DirectionType = direction,
                CloseType = closeType,
                OperationButton = button,
            };
            if (ownerWindow != null && ownerWindow.IsLoaded)
            {
                tip.TipOwnerWindow = ownerWindow;
            }
            tip.OpenTip();
            return tip;
        }
    }
}
