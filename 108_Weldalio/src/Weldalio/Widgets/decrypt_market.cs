/*
 * Builds the realtime analysis popup by hand: a bordered DockPanel with a caption bar, a title
 * line, a clickable body text, a separator, a notification checkbox and a "more" link. The parent
 * Widget is read through IJiepanConfigurable for title, text and url, and its Parent Popup is what
 * gets closed. Showing the control loads the texts and starts a five-second hide timer, which the
 * mouse pauses while it is over the control. Clicking the body text or the link opens the url in a
 * web window and then closes the popup. The checkbox stores its state in NotificationSetManger and
 * stays in sync with other views through NotificationManager.NotifyUI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.InteropServices;


using Weldalio.Sdk;
using Weldalio.Context.Misc;
using Weldalio.Sdk.ModuleModel;
using NotifyUiArgs = Weldalio.Sdk.NotifyUiArgs;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class decrypt_market : WeakEventUserControl
    {
        /// <summary>
        /// Win32 non-client left-button-down message and caption hit-test code. Sent together, they
        /// make Windows start a window drag as if the title bar had been grabbed.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }
        /// <summary>
        /// constructor
        /// </summary>
        public decrypt_market(Widget parent_navi)
        {
            // Kept as the source of the displayed texts and the url, and as the owner of the Popup
            // that hide_popup closes.
            m_parent_navi = parent_navi;

            this.border.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            Weldalio.UI.Controls.BorderExtension.SetBorderBrushKey(this.border, Weldalio.UI.BrushKeys.T3);
            // Nesting order is Border → m_pannel, and all rows are added to m_pannel below.
            this.border.Child = m_pannel;
            this.Child = border;

            /// all items
            m_pannel.Height = 140;
            m_pannel.Width = 325;
            Weldalio.UI.Controls.DockPanelExtension.SetBackgroundKey(m_pannel, Weldalio.UI.BrushKeys.F1);

            ///Uc
            var ButtonTop = new Weldalio.UI.Controls.WindowCaptionBar();
            ButtonTop.SystemButtons.MinimizeButton.Visibility = Visibility.Collapsed;
            ButtonTop.SystemButtons.MaximizeButton.Visibility = Visibility.Collapsed;
            ButtonTop.SetContent("实时解盘");
            ButtonTop.SystemButtons.CloseButton.Click += Slot_CloseButtonTop_Click;
            DockPanel.SetDock(ButtonTop, Dock.Top);
            // Children are all docked to the top in the order added, and LastChildFill is turned
            // off so the last row is not stretched to fill the 140-pixel height.
            m_pannel.Children.Add(ButtonTop);

            ///Dockpanel
            m_pannel.LastChildFill = false;

            ///textblck
            info_title.Text = "";
            // Font and brushes are set through theme keys rather than fixed values, so they follow
            // the active theme.
            Weldalio.UI.Controls.TextBlockExtension.SetFontSizeKey(info_title, Weldalio.UI.FontKeys.Bigger);
            Weldalio.UI.Controls.TextBlockExtension.SetBackgroundKey(info_title, Weldalio.UI.BrushKeys.F1);
            Weldalio.UI.Controls.TextBlockExtension.SetForegroundKey(info_title, Weldalio.UI.BrushKeys.SecurityName);
            info_title.VerticalAlignment = VerticalAlignment.Bottom;


            // Each row sits in its own fixed-height DockPanel, so the text lines keep their place
            // whatever their content.
            var dt0 = new DockPanel() { Height = 30, Margin = new Thickness(8, 0, 15, 0) };
            dt0.Children.Add(info_title);
            DockPanel.SetDock(info_title, Dock.Left);
            m_pannel.Children.Add(dt0);
            DockPanel.SetDock(dt0, Dock.Top);

            ///info_info
            info_text.Text = "";
            Weldalio.UI.Controls.TextBlockExtension.SetFontSizeKey(info_text, Weldalio.UI.FontKeys.Normal);
            Weldalio.UI.Controls.TextBlockExtension.SetBackgroundKey(info_text, Weldalio.UI.BrushKeys.F1);
            Weldalio.UI.Controls.TextBlockExtension.SetForegroundKey(info_text, Weldalio.UI.BrushKeys.C2);
            info_text.VerticalAlignment = VerticalAlignment.Bottom;
            info_text.TextWrapping = TextWrapping.Wrap;

            var dt1 = new DockPanel() { Height = 40, Margin = new Thickness(8, 0, 15, 12) };
            dt1.Children.Add(info_text);
            // Saved before any hover underline is applied, so the MouseLeave handlers can restore
            // the original decoration.
            var nomal_decorations = info_text.TextDecorations;
            info_text.MouseEnter += Slot_TextSetBold;
            info_text.MouseLeave += (object sender, MouseEventArgs e) => { info_text.TextDecorations = nomal_decorations; this.Cursor = Cursors.Arrow; };
            info_text.MouseLeftButtonDown += Slot_TextMouse_Click;
            DockPanel.SetDock(info_text, Dock.Left);
            m_pannel.Children.Add(dt1);
            DockPanel.SetDock(dt1, Dock.Top);

            var sp = new Separator();
            sp.Background = System.Windows.Media.Brushes.Black;
            sp.Margin = new Thickness(2, 0, 2, 0);
            m_pannel.Children.Add(sp);
            DockPanel.SetDock(sp, Dock.Top);

            var check_box = new CheckBox();
            check_box.Content = "弹窗提醒";
            check_box.VerticalContentAlignment = VerticalAlignment.Center;
            check_box.VerticalAlignment = VerticalAlignment.Center;
            // Initial state comes from the stored setting under the "popuWindow" key for realtime
            // analysis.
            check_box.IsChecked = NotificationSetManger.Current.GetValue(NotificationTypes.RealtimeAnalysis
                , "popuWindow");

            check_box.Checked += (object sender, RoutedEventArgs e) =>
            {
                // A change made while the control is hidden is neither stored nor broadcast. This
                // covers changes pushed in by NotifyUiRelay while the popup is closed.
                if (!this.IsVisible)
                {
                    return;
                }
                NotificationSetManger.Current.SetValue
                (NotificationTypes.RealtimeAnalysis, "popuWindow", (bool)check_box.IsChecked);

                // Broadcasts under the "JiepanToNotify" path. NotifyUiRelay only reacts to
                // "Notify2Jiepan", so this control does not echo its own message back to itself.
                NotificationManager.NotifyUI?.Invoke(this
                    , new NotifyUiArgs()
                    {
                        UiPath = "JiepanToNotify",
                        IsChecked = true,

                    });
            };
            check_box.Unchecked += (object sender, RoutedEventArgs e) =>
            {
                if (!this.IsVisible)
                {
                    return;
                }
                NotificationSetManger.Current.SetValue
                (NotificationTypes.RealtimeAnalysis, "popuWindow", (bool)check_box.IsChecked);

                NotificationManager.NotifyUI?.Invoke(this
                    , new NotifyUiArgs()
                    {
                        UiPath = "JiepanToNotify",
                        IsChecked = false,

                    });
            };

            // Subscribed through a relay holding a weak reference, so the
            // NotificationManager.NotifyUI event does not keep the checkbox alive.
            NotificationManager.NotifyUI += new NotifyUiRelay(check_box).OnNotifyUI;

            text_more.Text = "查看详情>>";
            Weldalio.UI.Controls.TextBlockExtension.SetFontSizeKey(text_more, Weldalio.UI.FontKeys.Smaller);
            Weldalio.UI.Controls.TextBlockExtension.SetBackgroundKey(text_more, Weldalio.UI.BrushKeys.F1);
            Weldalio.UI.Controls.TextBlockExtension.SetForegroundKey(text_more, Weldalio.UI.BrushKeys.C2);
            text_more.VerticalAlignment = VerticalAlignment.Center;
            text_more.MouseEnter += Slot_TextLableSetBold;
            text_more.MouseLeave += (object sender, MouseEventArgs e) => { text_more.TextDecorations = nomal_decorations; this.Cursor = Cursors.Arrow; };
            text_more.MouseLeftButtonDown += Slot_TextLableMouse_Click;
            // The checkbox takes the DockPanel's default left dock.
            var dt2 = new DockPanel() { Height = 25, Margin = new Thickness(8, 0, 15, 0) };
            dt2.Children.Add(check_box);

            DockPanel.SetDock(text_more, Dock.Left);
            dt2.Children.Add(text_more);
            dt2.LastChildFill = false;
            // This right dock replaces the earlier left one. With LastChildFill off, the link sits
            // at the right edge instead of stretching.
            DockPanel.SetDock(text_more, Dock.Right);

            m_pannel.Children.Add(dt2);
            DockPanel.SetDock(dt2, Dock.Top);

            // Five seconds after the control becomes visible, Slot_HidePopup closes the popup
            // unless the mouse has stopped the timer.
            hide_timer.Interval = new TimeSpan(0, 0, 5);
            hide_timer.Tick += Slot_HidePopup;

            //////////////////////////事件订阅
            this.IsVisibleChanged += Slot_IsVisibleChanged;
            this.MouseEnter += Slot_MouseEnter;
            this.MouseLeave += Slot_MouseLeave;
            this.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                // The window under the current screen cursor position receives the message, so
                // pressing anywhere on the control drags that window.
                Weldalio.UI.Theming.WinApi.POINT p = default(Weldalio.UI.Theming.WinApi.POINT);
                Weldalio.UI.Theming.WinApi.GetCursorPos(ref p);
                var hwnd = Weldalio.UI.Theming.WinApi.WindowFromPoint(p);
                Weldalio.UI.Theming.WinApi.ReleaseCapture();
                // Mouse capture must be released first, or the drag started by the caption message
                // would not take effect.
                Weldalio.UI.Theming.WinApi.SendMessage(hwnd, WM_NCLBUTTONDOWN, (IntPtr)HT_CAPTION, (IntPtr)0);
            };
        }

        /// <summary>
        /// Data
        /// </summary>
        #region data_definition
        private DockPanel m_pannel = new DockPanel();
        private TextBlock info_text = new TextBlock();
        private TextBlock info_title = new TextBlock();
        private TextBlock text_more = new TextBlock();
        private Border border = new Border();
        private Widget m_parent_navi;
        private System.Windows.Threading.DispatcherTimer hide_timer = new System.Windows.Threading.DispatcherTimer();
        #endregion

        /// <summary>
        /// Function
        /// </summary>

        private void hide_popup()
        {
            // Only closes when the parent widget sits directly in a Popup; otherwise the call does
            // nothing.
            if (m_parent_navi != null && m_parent_navi.Parent is Popup)
            {
                var popup = (m_parent_navi.Parent as Popup);
                popup.IsOpen = false;
            }
        }


        private void OnShowWebDialog(string url)
        {
            // Opens a 950×700 news web window with an empty title. Null is handled by skipping the
            // setup and Show.
            var dialog = WebWindowControl.OpenWebWindow(WebKeys.News, url, "", 950, 700);
            if (dialog != null)
            {
                dialog.HideMInBtn();
                dialog.SetTitleContent(string.Empty);
                dialog.ShowInTaskbar = false;
                dialog.Show();
            }

        }

        /// <summary>
        /// slot
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slot_CloseButtonTop_Click(object sender, RoutedEventArgs e)
        {
            hide_popup();
        }

        private void Slot_TextSetBold(object sender, MouseEventArgs e)
        {
            info_text.TextDecorations = TextDecorations.Underline;
            this.Cursor = Cursors.Hand;
        }

        private void Slot_TextMouse_Click(object sender, MouseButtonEventArgs e)
        {
            // An empty or null url opens no dialog, but the popup is still closed below.
            string url = (m_parent_navi as IJiepanConfigurable).url;
            if (!string.IsNullOrEmpty(url))
            {
                OnShowWebDialog(url);
            }
            // Runs whether or not a dialog opened, so any click on the body text dismisses the
            // popup.
            hide_popup();
        }

        private void Slot_TextLableSetBold(object sender, MouseEventArgs e)
        {
            text_more.TextDecorations = TextDecorations.Underline;
            this.Cursor = Cursors.Hand;
        }

        private void Slot_TextLableMouse_Click(object sender, MouseButtonEventArgs e)
        {
            string url = (m_parent_navi as IJiepanConfigurable).url;
            if (!string.IsNullOrEmpty(url))
            {
                OnShowWebDialog(url);
            }
            hide_popup();
        }

        private void Slot_HidePopup(object sender, EventArgs e)
        {
            // Stopped before hiding so the timer does not fire again; Slot_IsVisibleChanged
            // restarts it the next time the control is shown.
            hide_timer.Stop();
            hide_popup();
        }

        private void Slot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            hide_timer.Stop();
            // The timer is stopped on every visibility change, so hiding the control cancels a
            // pending close. Showing it reloads the texts from the parent and gives a fresh five
            // seconds.
            var info_new = (bool)e.NewValue;
            if (info_new)
            {
                //状态为显示,定时器启动
                info_title.Text = (m_parent_navi as IJiepanConfigurable).title;
                info_text.Text = (m_parent_navi as IJiepanConfigurable).text_info;
                hide_timer.Start();
            }
        }

        private void Slot_MouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is over the control the popup stays open; leaving restarts the
            // full five-second interval.
            hide_timer.Stop();
        }

        private void Slot_MouseLeave(object sender, MouseEventArgs e)
        {
            hide_timer.Start();
        }

        /// <summary>
        /// Forwards NotifyUI messages to the checkbox without keeping it reachable from the event.
        /// </summary>
        private sealed class NotifyUiRelay
        {
            private readonly WeakReference<CheckBox> m_check_box;

            public NotifyUiRelay(CheckBox check_box)
            {
                m_check_box = new WeakReference<CheckBox>(check_box);
            }

            public void OnNotifyUI(object sender, NotifyUiArgs e)
            {
                CheckBox check_box;
                // Once the checkbox has been collected, the relay unsubscribes itself on the next
                // notification.
                if (!m_check_box.TryGetTarget(out check_box))
                {
                    NotificationManager.NotifyUI -= OnNotifyUI;
                    return;
                }
                if (e.UiPath == "Notify2Jiepan")
                {
                    // Assigning only on a real change avoids raising Checked or Unchecked when the
                    // state is already the same.
                    if (check_box.IsChecked.Value != e.IsChecked)
                    {
                        check_box.IsChecked = e.IsChecked;

                    }
                }
            }
        }
    }
}
