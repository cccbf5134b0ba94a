/*
 * A window for arbitrage trading that reports the saved arbitrage settings through BratenorControl
 * once per process and closes itself when the ClosePage hotkey is pressed. The static constructor
 * sends the settings before the first instance is built. Each instance then takes the shared
 * window style and handles hotkeys through HotKeyHandle.
 */
using Flight.Base;
using Weldalio.Bratenor;
using Weldalio.DataVisualization.Component;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Interface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using BratenorControl = Weldalio.Sdk.BratenorControl;

namespace Weldalio.CompositeControl.DiyArbitrage
{
    public class DiyArbitrageTradeWindow : WeldalioWindowHotKeyControl
    {
        /// <summary>
        /// The runtime runs a static constructor once, before the first instance is created, so
        /// these settings go out once per process and not each time the window opens.
        /// </summary>
        static DiyArbitrageTradeWindow()
        {
            SendBratenor();
        }

        public DiyArbitrageTradeWindow() : base(false, false)
        {
            // This looks up the style resource keyed by the WeldalioWindow type and keeps
            // following it if that resource changes.
            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            PreviewKeyDownAction += HotKeyHandle;
        }

        /// <summary>
        /// 启动发送CBAS
        /// </summary>
        private static void SendBratenor()
        {
            // The OrderConfirm, DoubleClickConfirm and InitiativeRiskAttach.IsOpen flags each send
            // their own action, and only when they are on.
            DiyArbitrageSettingConfig config = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();
            if (config.OrderConfirm)
            {
                BratenorControl.SendActionAnywhere(24834, "DiyArbitrageTradeSetting", BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.Control, null, new string[] { "下单确认", "勾选" });

            }
            if (config.DoubleClickConfirm)
            {
                BratenorControl.SendActionAnywhere(24834, "DiyArbitrageTradeSetting", BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.Control, null, new string[] { "双击列表确认", "勾选" });
            }
            if (config.InitiativeRiskAttach.IsOpen)
            {
                BratenorControl.SendActionAnywhere(24834, "DiyArbitrageTradeSetting", BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.Control, null, new string[] { "主动腿风险控制", "勾选" });
            }
            // This action is sent every time, with "自动" when AutoOpenClose is true and "传统"
            // otherwise.
            BratenorControl.SendActionAnywhere(24834, "DiyArbitrageTradeSetting", BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.Control, null, new string[] { "开平方式", config.AutoOpenClose ? "自动" : "传统", "勾选" });
        }

        private void HotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            // Only ClosePage is handled here; setting Handled stops later handlers from acting on
            // the same key press.
            if (hotkeyEnum == HotkeyEnum.ClosePage)
            {
                base.Close();
                e.Handled = true;
            }
        }

    }
}
