/*
 * A Label that stands in for a button and passes a left press on to its own MouseLeftButtonDown
 * subscribers only when Interval milliseconds have passed since the last press it passed on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    // 跟Button一样，是一个带默认样式的Label，由于Button本身是可以获得焦点的，点击时会导致数据窗口上原先的选取区域消失
    // 因此使用Label来代替Button来实现按钮
    public class IntervalLabel : Label
    {
        public IntervalLabel()
        {
            // Starting at year one lets the first press through.
            _lastDownTime = new DateTime(1, 1, 1);
            this.SetResourceReference(Label.StyleProperty, typeof(Label));
            ((UIElement)this).MouseLeftButtonDown += IntervalLabel_MouseLeftButtonDown;
        }

        #region Public Property
        public int Interval { get; set; }
        #endregion

        private DateTime _lastDownTime;
        private event MouseButtonEventHandler _mouseDownHandler;
        /// <summary>
        /// Hides the base event, so only handlers added through an IntervalLabel reference are
        /// throttled.
        /// </summary>
        public new event MouseButtonEventHandler MouseLeftButtonDown
        {
            add
            {
                _mouseDownHandler += value;
            }
            remove
            {
                _mouseDownHandler -= value;
            }
        }

        private void IntervalLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var now = DateTime.Now;
            if (this.Interval > 0)
            {
                // With Interval 500 and presses at 0, 300 and 600 ms, the press at 300 is dropped
                // without updating _lastDownTime, so the press at 600 is measured from 0 and
                // passes.
                if (now.Subtract(_lastDownTime).TotalMilliseconds < this.Interval)
                {
                    return;
                }
            }
            _lastDownTime = now;

            _mouseDownHandler?.Invoke(sender, e);
        }
    }
}
