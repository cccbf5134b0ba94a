/*
 * A popup tip that closes itself. ShowTip places the popup against an element, opens it and
 * restarts a System.Timers.Timer. When the timer elapses, the close is posted to the UI thread and
 * the timer stops, so the tip stays open for TimerInterval milliseconds after the latest show. A
 * left click on the popup, or CloseTip, closes it sooner. Its content is either a rounded label
 * built from the message or a caller-supplied element, with an optional TextBlock used for message
 * updates.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.Trade
{
    /// <summary>
    /// 提示框样式
    /// </summary>
    public class TipBox : Border
    {
        Popup popTip = new Popup() { AllowsTransparency = true };
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
        /// goes through the Dispatcher to close the popup.
        /// </summary>
        Timer timer = new Timer();
        TextBlock tbTitle;
        /// <summary>
        /// 自动关闭的时间间隔－毫秒
        /// </summary>
        public int TimerInterval
        {
            get
            {
                return this._timerInterval;
            }
            // The setter also updates the running timer. Values of zero or below make
            // Timer.Interval throw ArgumentException.
            set
            {
                this._timerInterval = value;
                this.timer.Interval = this._timerInterval;
            }
        }
        int _timerInterval = 1000;

        /// <summary>
        /// 构造
        /// </summary>
        public TipBox(string message = null, UIElement popupChild = null, TextBlock title = null)
        {
            if (popupChild == null)
            {
                this.tbTitle = new TextBlock()
                {
                    Text = message,
                    Padding = new Thickness(13, 2, 13, 2),
                    VerticalAlignment = VerticalAlignment.Center
                };
                tbTitle.SetForegroundKey(BrushKeys.DataUnchanged);
                tbTitle.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Normal);
                Border backborder = new Border() { CornerRadius = new CornerRadius(13) };
                backborder.SetBackgroundKey(BrushKeys.Blue4);
                backborder.Child = tbTitle;
                this.popTip.Child = backborder;
            }
            else
            {
                // With a custom popupChild, tbTitle is the title argument and may be null. ShowTip
                // with a non-empty message then throws NullReferenceException.
                this.tbTitle = title;
                this.popTip.Child = popupChild;
            }
            this.timer.Interval = this._timerInterval;
            this.timer.Elapsed += this.OnTipTimerElapsed;
            popTip.PreviewMouseLeftButtonDown += OnPopPreviewMouseLeftButtonDown;
        }

        //点击鼠标即关闭提示
        private void OnPopPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.popTip.IsOpen)
            {
                this.popTip.IsOpen = false;
            }
        }

        private void OnTipTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The close is queued to the UI thread, and the timer is stopped here so it fires once
            // per show instead of repeating.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.popTip.IsOpen = false;
            }));
            this.timer.Stop();
        }
        /// <summary>
        /// 显示提示
        /// </summary>
        /// <param name="relativeElement">相对的元素</param>
        /// <param name="placementMode">提示框放置位置</param>
        /// <param name="showMsg">显示提示</param>
        public void ShowTip(UIElement relativeElement, PlacementMode placementMode, string showMsg = null)
        {
            if (!string.IsNullOrEmpty(showMsg))
            {
                this.tbTitle.Text = showMsg;
            }
            this.popTip.PlacementTarget = relativeElement;
            this.popTip.Placement = placementMode;
            this.popTip.IsOpen = true;
            // Stop then Start restarts the countdown. For example, with 1000 ms and two shows 600
            // ms apart, the tip closes 1000 ms after the second show.
            this.timer.Stop();
            this.timer.Start();
        }
        /// <summary>
        /// 关闭提示框
        /// </summary>
        public void CloseTip()
        {
            // The timer is not stopped here; a pending elapse later sets IsOpen false again, which
            // changes nothing.
            this.popTip.IsOpen = false;
        }
    }
}
