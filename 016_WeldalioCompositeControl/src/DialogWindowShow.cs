/*
 * Builds, places and shows DialogWindow instances, then returns the window's DialogResult once the
 * show call returns. Each Show variant creates the window, fills it from a view model or from
 * direct property sets, calls SetParentWindow to set the owner and optionally move the window next
 * to an element, and then opens it modally or not. QuestionAction first checks a per-trade-type
 * setting and returns true without any dialog when confirmation is switched off. Otherwise it
 * shows a TradeActionControl whose "no tip" checkbox writes that same setting back.
 * LocateWindowLikePopup computes the popup position used by both paths.
 */
using Flight.Base;
using Flight.Sdk;
using Weldalio.UI.StandardWindows;
using System;
using System.Collections.Generic;
using System.Windows;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    public class DialogWindowShow
    {

        public static StandardDialogResult Show(DialogWindowViewModel viewModel = null, DialogWindowType? type = null, Window parent = null, FrameworkElement relativeTarget = null, bool isModelDialog = true)
        {
            // Both type and viewModel may be null; they are passed unchanged to the DialogWindow
            // constructor.
            DialogWindow win = new DialogWindow(type, viewModel);
            // Owner and position have to be set before the window is opened, because the startup
            // location only applies when the window is first shown.
            SetParentWindow(win, parent, relativeTarget);
            if (isModelDialog)
            {
                // ShowDialog blocks until the window closes, so the result read afterwards is the
                // user's choice.
                win.ShowDialog();
            }
            else
            {
                // Show returns at once, so in the non-modal case the returned result is whatever
                // the window holds right after opening.
                win.Show();
            }
            return win.DialogResult;
        }
        /// <summary>
        /// 设置按钮确认还是取消
        /// </summary>
        /// <param name="message">显示文字内容</param>
        /// <param name="title">标题</param>
        /// <param name="leftBtnText">左边按键文字</param>
        /// <param name="rightBtnText">右边按键文字</param>
        /// <param name="parent">指定窗体</param>
        /// <param name="relativeTarget">依赖的父元素</param>
        /// <param name="isModelDialog">是否模态窗口</param>
        /// <param name="isLeftBtnHighLight">左边按键是否高亮</param>
        /// <returns>Ok或取消</returns>
        public static StandardDialogResult Show(string message,
            string title = "提示",
            string leftBtnText = "确定",
            string rightBtnText = "取消",
            Window parent = null,
            FrameworkElement relativeTarget = null,
            bool isModelDialog = true,
            bool isLeftBtnHighLight = false)
        {
            // No view model is passed here; text and button labels are set directly on the window
            // instead.
            DialogWindow win = new DialogWindow(DialogWindowType.NoRadio, null);
            win.ContentText = message;
            win.Title = title;
            win.LeftButtonText = leftBtnText;
            win.RightButtonText = rightBtnText;
            win.IsLeftButtonHighlight = isLeftBtnHighLight;
            SetParentWindow(win, parent, relativeTarget);
            if (isModelDialog)
            {
                win.ShowDialog();
            }
            else
            {
                win.Show();
            }
            return win.DialogResult;
        }
        /// <summary>
        /// 单按鈕（左边）提示对话框
        /// </summary>
        public static StandardDialogResult OnlyLeftButtonShow(string message,
           Window parent = null,
           FrameworkElement relativeTarget = null,
           string title = "提示",            
           bool isModelDialog = true)
        {
            DialogWindow win = new DialogWindow(DialogWindowType.NoRadio, null);
            win.ContentText = message;
            win.Title = title;
            // Only the right button label is assigned; the left label keeps whatever DialogWindow
            // gives it.
            win.RightButtonText = "";
            SetParentWindow(win, parent, relativeTarget);
            if (isModelDialog)
            {
                win.ShowDialog();
            }
            else
            {
                win.Show();
            }
            return win.DialogResult;
        }

        /// <summary>
        /// 不再提示对话框
        /// </summary>
        public static StandardDialogResult NoTipShow(string message, out bool isNotip,
            string title = "提示",
            string leftBtnText = "确认",
            string rightBtnText = "取消",
            Window parent = null,
            FrameworkElement relativeTarget = null,
            bool isModelDialog = true)
        {
            DialogWindow win = new DialogWindow(DialogWindowType.NoRadio, null);
            win.ContentText = message;
            win.Title = title;
            win.LeftButtonText = leftBtnText;
            win.RightButtonText = rightBtnText;
            // The "no tip" checkbox is made visible so its state can be read after the window
            // closes.
            win.CheckBoxVisibility = Visibility.Visible;
            SetParentWindow(win, parent, relativeTarget);
            if (isModelDialog)
            {
                win.ShowDialog();
            }
            else
            {
                win.Show();
            }
            // IsChecked is a nullable bool, so comparing with true maps both null and false to
            // false.
            isNotip = win.CkbNoTip.IsChecked == true;
            return win.DialogResult;
        }

        /// <summary>
        /// 用于大部分交易指令问答
        /// </summary>
        public static bool QuestionAction(string action, List<string> messages, FrameworkElement relativeTarget = null, TradeType tradeType = TradeType.Order, Window ownerWindow = null )
        {
            //交易指令确认
            if (tradeType == TradeType.Order)
            {
                // For orders, the dialog is skipped only when the stored value equals "false",
                // ignoring case; a missing value falls back to "true" and shows the dialog.
                if (SettingManager.Instance.GetValue(ConfigureKeys.OrderConfirm, "true", true).Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            else if (tradeType == TradeType.OptPostion) 
            {
                // This check is the reverse of the order rule: the dialog is skipped unless the
                // value is "true". A stored "off" therefore skips here but would still show the
                // dialog for orders.
                if (!SettingManager.Instance.GetValue(ConfigureKeys.DoubleCllickOp, "true", true).Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            else if (tradeType == TradeType.ModifyPrice)
            {
                if (!SettingManager.Instance.GetValue(ConfigureKeys.ModifyPriceConfirm, "true", true).Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            // Trade types other than the three checked above always reach the dialog.
            DialogWindowViewModel model = new DialogWindowViewModel
            {
                Title = "委托确认",
                CheckBoxVisibility = Visibility.Visible
            };
            var window = new DialogWindow(DialogWindowType.WithRadio, model);
            // The control's key defaults to OrderConfirm and is replaced below, so that the
            // checkbox writes the same key that was tested above.
            var Tip_control = new TradeActionControl(action, messages);
            if (tradeType == TradeType.OptPostion)
            {
                Tip_control.ConfigureKey = ConfigureKeys.DoubleCllickOp;
            }
            if (tradeType == TradeType.ModifyPrice)
            {
                Tip_control.ConfigureKey = ConfigureKeys.ModifyPriceConfirm;
            }
            window.DiyContentControl.Content = Tip_control;

            // Without an explicit owner, the application's main window owns the dialog.
            window.Owner = ownerWindow == null ? Application.Current.MainWindow : ownerWindow;


            if (relativeTarget != null)
            {
                LocateWindowLikePopup(relativeTarget, window);
            }
            else
            {
                // Without a target element the dialog is centred on the screen, not on its owner
                // as SetParentWindow does.
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            // The setting is written only on a left-button click with the box ticked. Writing
            // "false" makes the next QuestionAction call for that key return true at once; ticking
            // and then pressing the right button stores nothing.
            window.BtnLeft.Click += (sender, e) =>
            {
                if (window.CkbNoTip.IsChecked == true)
                {
                    SettingManager.Instance.SetValue(Tip_control.ConfigureKey, "false");
                    NotifyCommands.Instance.InvokeTradeSettingsChanged(Tip_control.ConfigureKey);
                }
            };
            window.ShowDialog();
            // Only OK counts as confirmation; every other result returns false.
            if (window.DialogResult == StandardDialogResult.OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null parent means the main window becomes owner and the startup location is left
        /// unchanged. A given parent becomes owner and the window is centred on it. A relative
        /// target then sets Left and Top explicitly.
        /// </summary>
        private static void SetParentWindow(Window win, Window parentWin, FrameworkElement relativeTarget = null)
        {
            if (parentWin == null)
                win.Owner = Application.Current.MainWindow;
            else
            {
                win.Owner = parentWin;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            if (relativeTarget != null)
                LocateWindowLikePopup(relativeTarget, win);
        }

        public static void LocateWindowLikePopup(FrameworkElement relativeTarget, Window popupTarget)
        {
            // Vertical gap between the bottom of the target and the top of the popup.
            double popupInterval = 8;
            Window mainWin = Application.Current.MainWindow;
            // Gives the target's top-left corner in the main window's coordinates.
            Point actualPoint = relativeTarget.TranslatePoint(new Point(0, 0), mainWin);

            // Left and Top of a maximized WPF window report its restored position, so the
            // working-area origin of the screen under the cursor is used as the offset instead.
            if (mainWin.WindowState == WindowState.Maximized)
            {
                var currentScreen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                var dx = currentScreen.WorkingArea.X;
                var dy = currentScreen.WorkingArea.Y;

                // This aligns the popup's right edge with the target's right edge, so
                // popupTarget.Width must hold a real number. Example: a target at (500,40), 80
                // wide and 24 high, a popup 300 wide and a window at (100,50) give Left =
                // 500-300+80+100 = 380 and Top = 40+24+50+8 = 122.
                popupTarget.Left = actualPoint.X - popupTarget.Width + relativeTarget.ActualWidth + dx;
                popupTarget.Top = actualPoint.Y + relativeTarget.ActualHeight + dy + popupInterval;
            }
            else
            {
                popupTarget.Left = actualPoint.X - popupTarget.Width + relativeTarget.ActualWidth + mainWin.Left;
                popupTarget.Top = actualPoint.Y + relativeTarget.ActualHeight + mainWin.Top + popupInterval;
            }
        }
    }
}
