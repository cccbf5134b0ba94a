/*
 * Shows one shared tip popup that closes by itself: a single static instance builds a bordered
 * label holding a TextBlock and puts it in a TimerPopup, whose DispatcherTimer closes the popup
 * after a given number of seconds. Callers set the element to place it on with SetTarget and the
 * text with SetTip, then call ShowSeconds, and the popup opens centered on that element. Because
 * there is only one instance, every caller shares the same text, target and timer.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Weldalio.CompositeControl
{
    // 非阻断式的提示消息，自动弹框,多线程访问造成数据不一致
    public class ToolTimerTip
    {
        public static ToolTimerTip instance = new ToolTimerTip();

        private TextBlock m_tip_text_block = new TextBlock();
        private TimerPopup timer = new TimerPopup();
        private ToolTimerTip()
        {
            Label m_content = new Label() { Padding = new Thickness(5, 2, 5, 2) };
            Border m_border = new Border() { CornerRadius = new CornerRadius(3) };
            m_border.Child = m_content;
            m_border.SetBackgroundKey(BrushKeys.L2);

            // tip
            timer.popup.Child = m_border;
            // Replaces the TextBlock from the field initializer, and this is the one SetTip
            // changes.
            m_tip_text_block = new TextBlock()
            {
                Text = "发送成功",
            };
            m_content.Content = m_tip_text_block;
            // A NaN width lets the label size itself to its text, up to the 450 cap.
            m_content.Width = double.NaN;
            m_content.MaxWidth = 450;
            m_content.Height = 40;
            m_tip_text_block.SetForegroundKey(BrushKeys.DataUnchanged);
            m_tip_text_block.SetFontSizeKey(FontKeys.Bigger);
            m_content.HorizontalContentAlignment = HorizontalAlignment.Center;
            m_content.VerticalContentAlignment = VerticalAlignment.Center;

            timer.popup.Focusable = true;
            timer.popup.Width = double.NaN;
            timer.popup.Height = 40;
            timer.popup.AllowsTransparency = true;
            timer.popup.Placement = PlacementMode.Center; // PlacementTarget作为参照
            // With StaysOpen false, a click outside the popup can also close it before the timer
            // fires.
            timer.popup.StaysOpen = false; // 不推荐使用Transient，在某些模式下无出现时还会有边框
        }
        public Popup GetPopup()
        {
            return timer.popup;
        }

        public void ShowSeconds(int seconds)
        {
            timer.Show(seconds);
        }

        public void SetTarget(FrameworkElement fr)
        {
            timer.popup.PlacementTarget = fr;
        }

        public void SetTip(string tip)
        {
            m_tip_text_block.Text = tip;
        }
    }

    public class TimerPopup 
    {
        public Popup popup = new Popup();
        private DispatcherTimer m_tip_timer = new DispatcherTimer();


        public TimerPopup()
        {
            popup.AllowsTransparency = true;

            // Stopping the timer here means each Show closes the popup only once.
            m_tip_timer.Tick += (object sender, EventArgs e) =>
            {
                popup.IsOpen = false;
                m_tip_timer.Stop();
            };
        }

        public void Show(UIElement content, int seconds)
        {
            popup.Child = content;
            popup.IsOpen = true;

            // The interval is in whole seconds, so 3 closes the popup about three seconds after it
            // opens.
            m_tip_timer.Interval = new TimeSpan(0, 0, seconds);
            m_tip_timer.Start();
        }
        public void Show(int seconds)
        {
            popup.IsOpen = true;

            m_tip_timer.Interval = new TimeSpan(0, 0, seconds);
            m_tip_timer.Start();
        }
    }
}
