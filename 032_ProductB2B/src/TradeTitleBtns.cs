using System;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// The buttons at the end of a trade panel's title bar, as the trade title bar makes its own: a refresh, and
    /// the lock and unlock of the order client's in-quote trading (the panel shows one of the two by its lock state).
    /// </summary>
    internal static class TradeTitleBtns
    {
        /// <summary>A refresh button that runs <paramref name="refresh"/>, then rests two seconds so clicks do not pile up.</summary>
        public static WeldalioIcon CreateRefreshBtn(Action refresh)
        {
            var button = new WeldalioIcon("image.refresh") { Margin = new Thickness(2, 0, 2, 0), ToolTip = "刷新" };
            button.MouseDown += async (s, e) =>
            {
                button.IsEnabled = false;
                refresh();
                await Task.Delay(TimeSpan.FromSeconds(2));
                button.IsEnabled = true;
            };
            return button;
        }

        public static WeldalioIcon CreateLockBtn() => CreateModeBtn("DrawingGroup.TradeLock", "锁定", IntradeMode.MODE_LOCK);

        public static WeldalioIcon CreateUnlockBtn() => CreateModeBtn("DrawingGroup.TradeUnLock", "解锁", IntradeMode.MODE_UNLOCK);

        /// <summary>A button that asks the order client for <paramref name="mode"/>; a failure shows the trade failure box.</summary>
        private static WeldalioIcon CreateModeBtn(string icon, string tip, IntradeMode mode)
        {
            var button = new WeldalioIcon(icon) { Margin = new Thickness(2, 0, 2, 0), ToolTip = tip };
            button.MouseDown += async (s, e) => InnerTradeHelper.HandleTradeFailed(await IntradeProtocol.Current.ChangedTradeModeAsync(mode));
            return button;
        }
    }
}
