/*
 * Opens a single shared window that hosts a BigTradeAnlysis3 view for the given security. Both
 * objects are kept in static fields, so every call reuses the same view and only updates its
 * security and parent module. The window is rebuilt when none exists yet or its Content has been
 * cleared, which its Unloaded handler does. Otherwise the existing window is minimized, restored
 * and shown again.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System.Windows;

namespace Weldalio.Widgets.TradeDetails
{

    public class SuperTradeWindow
    {
        private static WeldalioWindow _bigTradeWindow;//声明大单明细窗口
        private static BigTradeAnlysis3 _bigTradeAnalysisTools;//声明大单

        /// <summary>
        /// 展示超级盘口
        /// </summary>
        /// <param name="ParentModule"></param>
        /// <param name="security"></param>
        public static void ShowSuperTradeWindow(ViewableModule ParentModule, Security security)
        {
            if (_bigTradeAnalysisTools == null)
            {
                _bigTradeAnalysisTools = new BigTradeAnlysis3();
            }
            _bigTradeAnalysisTools.security = security;
            _bigTradeAnalysisTools._ParentModule = ParentModule;
            // Content is set to null on unload, so a closed window counts as gone and a new one is
            // built around the same view.
            if (_bigTradeWindow == null || _bigTradeWindow.Content == null)
            {
                _bigTradeWindow = new WeldalioWindow(true, false);
                _bigTradeWindow.ResizeMode = ResizeMode.NoResize;
                _bigTradeAnalysisTools.parent_window = _bigTradeWindow;
                _bigTradeWindow.Content = _bigTradeAnalysisTools;
                _bigTradeWindow.Width = 847;
                _bigTradeWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _bigTradeWindow.Focus();
                _bigTradeWindow.Height = 560;
                // The window keeps the 847 width only when the saved setting equals "true"; any
                // other or missing value gives it 567.
                if (personal_center.instance.GetValue("layout_set/layout_btn_state/bigtrade_collapsed_button") != "true")
                {
                    _bigTradeWindow.Width = 567;
                }
                // Holds the window at 600 by 560 or larger by resetting any smaller width or
                // height.
                _bigTradeWindow.SizeChanged += (sender, e) =>
                {
                    if (e.NewSize.Width < 600)
                    {
                        _bigTradeWindow.Width = 600;
                    }
                    if (e.NewSize.Height < 560)
                    {
                        _bigTradeWindow.Height = 560;
                    }
                };
                _bigTradeWindow.Owner = Application.Current.MainWindow;
                _bigTradeWindow.EnableEscapeQuit();
                _bigTradeWindow.HideMaxBtn();
                _bigTradeWindow.Loaded += (sender1, e1) =>
                {
                    _bigTradeWindow.Title = Helpers.GetSpecialResourceValue("Common.SuperTrans");
                    _bigTradeWindow.SetTitleContent(Helpers.GetSpecialResourceValue("Common.SuperTrans"));
                    _bigTradeWindow.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                };
                _bigTradeWindow.Unloaded += (s1, e1) =>
                {
                    _bigTradeWindow.Content = null;
                };
                _bigTradeWindow.Show();
            }
            else
            {
                // Minimizing and then restoring returns an already created window to the normal
                // state before it is shown again.
                _bigTradeWindow.WindowState = WindowState.Minimized;
                _bigTradeWindow.WindowState = WindowState.Normal;
                _bigTradeWindow.Show();
            }
        }
    }
}
