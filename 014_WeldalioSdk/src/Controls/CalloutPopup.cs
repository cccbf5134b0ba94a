/*
 * Shows a rounded callout bubble with text in a popup for a given number of seconds, then closes
 * it from a one-shot timer. The popup stays open on outside clicks; it closes when the timer ticks
 * or, once attached, when the watched element becomes hidden.
 */
using Weldalio.UI;
using Microsoft.Expression.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Weldalio.Sdk.Controls
{
    public class CalloutPopup : Popup
    {
        Callout callot = new Callout();
        private DispatcherTimer _tipTimer = new DispatcherTimer();
        public CalloutPopup()
        {
            Grid grid = new Grid();
            StaysOpen = true;
            grid.Children.Add(callot);
            callot.CalloutStyle = Microsoft.Expression.Media.CalloutStyle.RoundedRectangle;
            callot.SetResourceReference(CompositeContentShape.FillProperty, BrushKeys.T2);
            callot.SetResourceReference(CompositeContentShape.StrokeProperty, BrushKeys.L4);
            callot.SetResourceReference(Control.ForegroundProperty, BrushKeys.C2);
            callot.Padding = new Thickness(6);
            Child = grid;

            FinalPoint = new Point(1, -0.5);
            // Transparency is needed so the area around the rounded bubble and its pointer is not
            // painted.
            AllowsTransparency = true;
            _tipTimer.Tick += (sender, e) =>
            {
                IsOpen = false;
                _tipTimer.Stop();
            };
            // Shifts the bubble down so that the pointer, which sits above it when AnchorPoint.Y
            // is negative, stays inside the popup. For example, with height 40 and Y = -0.5 the
            // top margin is 40 * 0.5 + 1 = 21.
            callot.SizeChanged += (sender, e) => { callot.Margin = new Thickness(0, (callot.ActualHeight * callot.AnchorPoint.Y * -1) + 1, 0, 0); };
        }
        public string Text
        {
            set { callot.Content = value; }
        }
        // 尖角相对于气泡的位置
        public Point FinalPoint
        {
            set { callot.AnchorPoint = value; }
        }
        /// <summary>
        /// 显示tooltip
        /// </summary>
        /// <param name="text"></param>
        /// <param name="seconds"></param>
        public void Show(string text, int seconds)
        {
            Text = text;
            IsOpen = true;
            _tipTimer.Interval = new System.TimeSpan(0, 0, seconds);
            _tipTimer.Start();
        }
        public void AttachControl(FrameworkElement frame)
        {
            frame.IsVisibleChanged += HandleVisibleChanged;
        }
        /// <summary>
        /// Detaches itself on the element's first visibility change, so it reacts only once; if
        /// that change hides the element, the popup closes and the timer stops.
        /// </summary>
        public void HandleVisibleChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as FrameworkElement).IsVisibleChanged -= HandleVisibleChanged;
            if ((bool)e.NewValue == false)
            {
                IsOpen = false;
                _tipTimer.Stop();
            }
        }
    }

}
