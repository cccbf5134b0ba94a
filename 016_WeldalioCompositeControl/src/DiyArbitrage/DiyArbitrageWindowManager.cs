/*
 * Opens the arbitrage trade window and the strategy management window, and keeps at most one of
 * each in static fields that their Closed handlers set back to null. When a window already exists,
 * a second request shows it again and restores it from minimized instead of building a new one.
 * The same code also shows a confirmation dialog before a position is closed, and a modal settings
 * dialog that is rebuilt on every call. Each window's Closed handler is attached only after Show,
 * while the field already holds that window.
 */
using Flight.Base;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using System;
using System.Windows;
using System.Windows.Input;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using StandardWindows = Weldalio.UI.StandardWindows;

namespace Weldalio.CompositeControl.DiyArbitrage
{
    public class DiyArbitrageWindowManager
    {
        #region PRIVATE FIELDS

        /// <summary>
        /// This is the open trade window, or null when none is open. ShowArbitrageOrderWindow sets
        /// it and _winArbirtageTrade_Closed clears it.
        /// </summary>
        private static WeldalioWindow _winArbirtageTrade;

        /// <summary>
        /// This is the open strategy management window, or null. It is cleared in
        /// _winStrategyManagement_Closed.
        /// </summary>
        private static WeldalioWindowHotKeyControl _winStrategyManagement;

        #endregion PRIVATE FIELDS

        #region EVENT HANDLERS

        /// <summary>
        /// 打开套利交易窗口
        /// 【cef接口】
        /// </summary>
        public static void ShowArbitrageOrderWindow(Security security = null)
        {
            //骑士版 or 未开通交易  不打开页面
            if (!DiyArbitrageHelper.IsArbitrageTradeEnable())
            {
                // Nothing opens when DiyArbitrageHelper says arbitrage trading is not enabled. In
                // that case no window is created or reused.
                return;
            }
            // The existing window is reused. Show by itself does not un-minimize it, so the window
            // state is reset to Normal.
            if (_winArbirtageTrade != null)
            {
                _winArbirtageTrade.Show();
                if (_winArbirtageTrade.WindowState == WindowState.Minimized)
                {
                    _winArbirtageTrade.WindowState = WindowState.Normal;
                }
                return;
            }
            UIElement contentUI = ModuleHost.CreatTradeWidget(TradeWidgetKeys.DiyArbitrageTrade);
            // A security is put into the new widget only when the caller passes one; with the
            // default null the widget starts without one.
            if (security != null)
            {
                (contentUI as ISecuritySettable).Security = security;
            }
            // These are fixed bounds; the saved size set next is applied within them.
            _winArbirtageTrade = new DiyArbitrageTradeWindow
            {
                MinHeight = 325,
                MinWidth = 700,
                MaxWidth = 1440,
                Title = "套利交易",
                ResizeMode = ResizeMode.CanResize
            };

            //加载本地设置窗口大小
            DiyArbiWinConfigModel diyArbiWinConfigModel = DiyArbiWinConfigManager.Instance.GetConfig();
            // The width and height come from the local saved configuration. LimitWindowSize runs
            // here and again after the window is shown.
            _winArbirtageTrade.Width = diyArbiWinConfigModel.Width;
            _winArbirtageTrade.Height = diyArbiWinConfigModel.Height;
            _winArbirtageTrade.LimitWindowSize();
            _winArbirtageTrade.HideCaptionBar();
            _winArbirtageTrade.Content = contentUI;
            // The owner is the window under the mouse cursor, so CenterOwner places the trade
            // window over that window.
            _winArbirtageTrade.Owner = LayoutWindowManager.GetWindowWithInCursor();
            _winArbirtageTrade.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _winArbirtageTrade.Show();
            // Setting the field back to null on close makes the next call build a new window
            // instead of showing a closed one.
            _winArbirtageTrade.Closed += _winArbirtageTrade_Closed;

            _winArbirtageTrade.LimitWindowSize();
        }

        /// <summary>
        /// 打开策略管理
        /// 【cef接口】
        /// </summary>
        public static void ShowStrategyManagementWindow(TabPage page = TabPage.Statistical)
        {
            // This uses the same reuse path as the trade window. The page argument is ignored when
            // the window already exists.
            if (_winStrategyManagement != null)
            {
                _winStrategyManagement.Show();
                if (_winStrategyManagement.WindowState == WindowState.Minimized)
                {
                    _winStrategyManagement.WindowState = WindowState.Normal;
                }
                return;
            }
            // The tab is chosen by index: Statistical gives 0, Strategy gives 1 and any other
            // TabPage gives 2. This is skipped when the widget does not implement
            // ISelectedIndexSettable.
            UIElement contentUI = ModuleHost.CreatTradeWidget(TradeWidgetKeys.StrategyManagement);
            //定位页面
            if (page == TabPage.Statistical)
            {
                (contentUI as ISelectedIndexSettable)?.SetSelectedIndex(0);
            }
            else if (page == TabPage.Strategy)
            {
                (contentUI as ISelectedIndexSettable)?.SetSelectedIndex(1);
            }
            else
            {
                (contentUI as ISelectedIndexSettable)?.SetSelectedIndex(2);
            }

            // Unlike the trade window, this one uses a fixed starting size and is owned by the
            // application's main window.
            _winStrategyManagement = new WeldalioWindowHotKeyControl(false, false)
            {
                Width = 800,
                Height = 350,
                MinHeight = 200,
                MinWidth = 450,
                Title = "策略管理"
            };
            _winStrategyManagement.LimitWindowSize();
            _winStrategyManagement.HideCaptionBar();
            _winStrategyManagement.Content = contentUI;
            _winStrategyManagement.Owner = Application.Current.MainWindow;
            _winStrategyManagement.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _winStrategyManagement.Show();
            _winStrategyManagement.Closed += _winStrategyManagement_Closed;
            // The CloseWindow hotkey closes this window through OnPreviewKeyDown.
            _winStrategyManagement.PreviewKeyDownAction += OnPreviewKeyDown;
        }

        /// <summary>
        /// 展示套利标的确认拆组合的窗口
        /// </summary>
        public static bool ShowCloseOrderConfirmWindow()
        {
            // When OrderConfirm is off, the method returns true without asking. Otherwise it
            // returns true only when the left button ("继续平仓") is chosen.
            DiyArbitrageSettingConfig config = AppService.ConfigAccessor.Get<DiyArbitrageSettingConfig>();
            if (config.OrderConfirm)
            {
                DialogWindowViewModel model = new DialogWindowViewModel
                {
                    Title = "拆开套利组合",
                    ContentText = "当前合约持仓中包含自定义套利组合成分持仓，继续平仓会造成对应套利组合及其相关交易功能失效。",
                    LeftButtonText = "继续平仓",
                    CheckBoxVisibility = Visibility.Visible
                };
                DialogWindow window = new DialogWindow(StandardWindows.DialogWindowType.OkCancel, model);
                StandardDialogResult dialogResult = window.ShowDialog();
                // The "no more tips" checkbox writes OrderConfirm = false whichever button was
                // pressed. After that, later calls return true at once.
                DiyArbitrageHelper.UpdateConfig(DiyArbitrageSettingType.OrderConfirm, !window.CkbNoTip.IsChecked.Value);
                return dialogResult == StandardDialogResult.Left;
            }
            return true;
        }

        /// <summary>
        /// 打开套利交易设置
        /// </summary>
        /// <param name="gotoStrategySetting">是否跳转到策略设置tab页</param>
        public static void ShowDiySettingWindow(bool gotoStrategySetting = false)
        {
            // A new settings widget and a modal BusinessWindow are made on every call. Index 1
            // opens the strategy setting tab and index 0 the first tab.
            UIElement contentUI = ModuleHost.CreatTradeWidget(TradeWidgetKeys.DiyArbitrageTradeSetting);
            (contentUI as ISelectedIndexSettable)?.SetSelectedIndex(gotoStrategySetting ? 1 : 0);
            BusinessWindow window = new BusinessWindow(contentUI as FrameworkElement, StandardWindows.BottomBarType.OkCancel)
            {
                Title = "套利交易设置"
            };
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }
        private static void _winStrategyManagement_Closed(object sender, EventArgs e)
        {
            // Clearing the field lets ShowStrategyManagementWindow create a new window next time.
            _winStrategyManagement = null;
        }

        private static void OnPreviewKeyDown(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
        {
            // The sender is the window that raised the key event, so only that window closes.
            if (hotkeyEnum == HotkeyEnum.CloseWindow)
            {
                (sender as Window)?.Close();
                e.Handled = true;
            }
        }
        private static void _winArbirtageTrade_Closed(object sender, EventArgs e)
        {
            // Clearing the field lets ShowArbitrageOrderWindow create a new window next time.
            _winArbirtageTrade = null;
        }
        #endregion EVENT HANDLERS
    }
}
