/*
 * Wraps the stock-compare widget in a Border and feeds it keyboard-elf security picks, window
 * security lists, grid size changes and window key presses. The command handler is attached in the
 * constructor, re-attached on Loaded and detached on Unloaded. Window-level handlers are bound
 * lazily, on the first preview_loaded call, using the parent window found by GetParentWindow.
 * preview_loaded reports whether the widget's DisplayName is "window".
 */
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class NewMultiStockScreenPage : Border, IPreviewloaded
    {
        private readonly Widget widget;
        /// <summary>
        /// Set by the first preview_loaded call so the window lambdas, which are never removed, are
        /// bound at most once.
        /// </summary>
        private bool IsLoadedHandled;

        public NewMultiStockScreenPage()
        {
            widget = ModuleHost.CreateWidget(WidgetKeys.StockCompareKey);
            (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command_binding.Executed += change_selected_code; ;
            // Removing before adding keeps a single subscription even though the constructor
            // already subscribed and Loaded can fire again after an unload.
            Loaded += (s, e) =>
            {
                var binding = (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command_binding;
                binding.Executed -= change_selected_code;
                binding.Executed += change_selected_code;
            };
            Unloaded += (s, e) => (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command_binding.Executed -= change_selected_code;
            this.Child = widget;
        }

        #region 快捷键事件
        private void change_selected_code(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The command is shared across pages, so a hidden instance ignores casts meant for the
            // visible one.
            if (!IsVisible)
                return;
            var parameter = e.Parameter as Weldalio.Sdk.KeyboardElfResultCastArgs;
            (widget as IGridMultiStockCompareSettable).UpdateSecurity(parameter.new_security);
        }
        #endregion

        #region 多股相关事件
        public bool preview_loaded() // 多页面下注册相关事件
        {
            if (!IsLoadedHandled)
            {
                IsLoadedHandled = true;
                BindEventHandler();
            }
            return (widget as IGridMultiStockCompareSettable).DisplayName == "window";
        }

        private void BindEventHandler()
        {
            var w = WeldalioWindow.GetParentWindow(this);
            // With no parent window nothing is bound, yet IsLoadedHandled is already true, so
            // later preview_loaded calls do not retry.
            if (w != null)
            {
                w.LastSecuritiesChanged += (sender2, e2) =>
                {
                    if ((e2) is LastSecuritiesArgs)
                    {
                        var info = (e2) as LastSecuritiesArgs;
                        // A null or empty list returns early and leaves the widget's securities,
                        // block and current security unchanged.
                        if ((info.lastSecurities?.Count ?? 0) <= 0)
                            return;
                        (widget as ISecuritiesSettable).Securities = info.lastSecurities;
                        (widget as IBlockSettable).Block = info.block_id;
                        (widget as ISecuritySettable).Security = info.CurrentSecurity;
                    }
                };

                w.MultiStockCountChanged += (sender2, e2) =>
                {
                    if ((e2) is MutiStockCountChangeArgs)
                    {
                        var info = (e2) as MutiStockCountChangeArgs;
                        (widget as IGridMultiStockCompareSettable).SetColumnAndRow(info.col, info.row);
                    }
                };

                w.KeyDown += (s, e) =>
                {
                    // Only key presses that arrive while keyboard focus is outside the widget are
                    // forwarded to it, and only while the page is visible.
                    if (IsVisible && !widget.IsKeyboardFocusWithin)
                    {
                        (widget as IGridMultiStockCompareSettable).OnKeyDownHappend(e);
                    }
                };
            }
        }
        #endregion
    }
}
