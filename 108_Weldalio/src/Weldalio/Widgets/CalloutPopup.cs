/*
 * Shows a short text in a rounded callout shape inside a transparent popup and closes it again on
 * a timer. Show opens the popup and starts the timer, and the timer's first tick sets IsOpen to
 * false and stops itself, so each Show gives one timed display. Text and FinalPoint are write-only
 * and pass straight into the hosted Callout's content and anchor point.
 */
namespace Weldalio.Widgets
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using Microsoft.Expression.Controls;
    using Microsoft.Expression.Media;
    using Weldalio.UI;

    /// <summary>
    /// 注意 定位的坐标要根据你插入控件的位置来改变
    /// </summary>
    public class CalloutPopup : Popup
    {
        /// <summary>
        /// Both Show overloads use this timer and set its interval on every call before starting
        /// it.
        /// </summary>
        private DispatcherTimer m_tip_timer = new ();
        private Callout callot = new ();

        /// <summary>
        /// Initializes a new instance of the <see cref="CalloutPopup"/> class.
        /// </summary>
        public CalloutPopup()
        {
            this.callot.CalloutStyle = CalloutStyle.RoundedRectangle;
            // Fill and stroke follow the named theme resources by reference, so they update when
            // those resources change.
            this.callot.SetResourceReference(CompositeContentShape.FillProperty, "Brush.T2");
            this.callot.SetResourceReference(CompositeContentShape.StrokeProperty, "Brush.L4");

            // Sets the default anchor for the callout's pointer through the FinalPoint setter;
            // callers can override it later.
            this.FinalPoint = new Point(1.0, -0.25);

            this.Child = this.callot;
            this.AllowsTransparency = true;
            this.m_tip_timer.Tick += delegate
            {
                this.IsOpen = false;
                this.m_tip_timer.Stop();
            };
        }

        /// <summary>
        /// 设置文本
        /// </summary>
        public string Text
        {
            set
            {
                this.callot.Content = value;
            }
        }

        /// <summary>
        /// FinalPoint
        /// </summary>
        public Point FinalPoint
        {
            set
            {
                this.callot.AnchorPoint = value;
            }
        }

        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="seconds">几秒后消失</param>
        public void Show(int seconds)
        {
            this.IsOpen = true;
            // The interval is in whole seconds only, so Show(3) closes the popup about three
            // seconds later.
            this.m_tip_timer.Interval = new System.TimeSpan(0, 0, seconds);
            this.m_tip_timer.Start();
        }

        /// <summary>
        /// 显示
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="seconds">几秒后消失</param>
        public void Show(string text, int seconds)
        {
            // The key goes through the current-language lookup before display; the plain Text
            // setter skips that lookup.
            this.Text = Theme.Languages.GetCurrentLanguageText(text, true);
            this.IsOpen = true;
            this.m_tip_timer.Interval = new System.TimeSpan(0, 0, seconds);
            this.m_tip_timer.Start();
        }
    }
}
