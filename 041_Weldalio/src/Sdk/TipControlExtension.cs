using System.Windows;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Shows the default mild tip beside a control with a text given as is (not a resource key).
    /// </summary>
    public static class TipControlExtension
    {
        /// <summary>
        /// Opens the tip on the given side of the target, shifted by the offset (none when missing),
        /// and returns it so that the caller can close or move it.
        /// </summary>
        public static MildTip ShowDefaultTipByText(this FrameworkElement targetUI, DirectionType direction, TipIconType tipIconType, string text,
            (double x, double y)? offset = null, BubbleCloseType closeType = BubbleCloseType.OnTimeout)
        {
            var tip = new MildTip(targetUI)
            {
                DirectionType = direction,
                Text = text,
                TipTypeKey = tipIconType,
                CloseType = closeType,
                Offset = offset ?? (0d, 0d),
            };
            tip.OpenTip();
            return tip;
        }

        /// <summary>
        /// The same tip with its text read from the application's string resource of that key.
        /// </summary>
        public static MildTip ShowDefaultTip(this FrameworkElement targetUI, DirectionType direction, TipIconType tipIconType, string textKey,
            (double x, double y)? offset = null, BubbleCloseType closeType = BubbleCloseType.OnTimeout)
        {
            var tip = new MildTip(targetUI)
            {
                DirectionType = direction,
                TipTypeKey = tipIconType,
                CloseType = closeType,
                Offset = offset ?? (0d, 0d),
            };
            tip.SetTextKey(textKey);
            tip.OpenTip();
            return tip;
        }
    }
}
