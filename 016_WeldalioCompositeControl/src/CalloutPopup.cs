/*
 * A popup that shows a rounded callout with settable text and anchor point. Show opens it and
 * starts a timer that closes it after the given number of seconds. AttachControl also closes it
 * when a watched element becomes hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using Microsoft.Expression.Controls;
using Microsoft.Expression.Media;
using Microsoft.Expression.Media.Effects;
using Microsoft.Expression.Shapes;
using System.Windows.Threading;
using Weldalio.UI; 

namespace Weldalio.CompositeControl
{
    public class CalloutPopup : Popup
    {
        /// <summary>
        /// Write-only properties that forward straight to the inner Callout.
        /// </summary>
        public string Text { set { callot.Content = value; } }
        public Point FinalPoint { set { callot.AnchorPoint = value; } }
        private Callout callot = new Callout();
        private DispatcherTimer m_tip_timer = new DispatcherTimer();
        public CalloutPopup()
        {
            Grid g = new Grid();
            this.StaysOpen = true;
            g.Children.Add(callot);




            callot.CalloutStyle = CalloutStyle.RoundedRectangle;
            callot.SetResourceReference(Callout.FillProperty, UI.BrushKeys.T2);
            callot.SetResourceReference(Callout.StrokeProperty, UI.BrushKeys.L4);
            callot.SetResourceReference(Callout.ForegroundProperty, UI.BrushKeys.C2);
            callot.Padding = new Thickness(6);

            this.Child = g;
            // Default anchor sits half the callout's height above its body.
            this.FinalPoint = new Point(1, -0.5);
            this.AllowsTransparency = true;
            // Stops itself on the first tick, so each Show closes the popup once.
            m_tip_timer.Tick += (sender, e) =>
            {
                IsOpen = false;
                m_tip_timer.Stop();
            };

            callot.SizeChanged += (sender, e) =>
                {
                    // Shifts the body down so the part drawn above it stays inside the popup. With
                    // AnchorPoint.Y of -0.5 and a height of 40, the top margin is 40 × 0.5 + 1 =
                    // 21.
                    callot.Margin = new Thickness(0,callot.ActualHeight * callot.AnchorPoint.Y * -1 + 1, 0, 0);
                };
        }

        public void Show(int seconds)
        {
            IsOpen = true;
            // Whole seconds only; the interval is rebuilt on every call.
            m_tip_timer.Interval = new TimeSpan(0,0,seconds);
            m_tip_timer.Start();
        }

        public void Show(string text, int seconds)
        {
            this.Text = text;
            IsOpen = true;
            m_tip_timer.Interval = new TimeSpan(0,0,seconds);
            m_tip_timer.Start();
        }
        public void AttachControl(FrameworkElement frame)
        {
            frame.IsVisibleChanged +=new DependencyPropertyChangedEventHandler(HandleVisibleChanged);
        }
        /// <summary>
        /// Unsubscribes itself on the first visibility change, whether it shows or hides, so each
        /// AttachControl closes the popup at most once. Removal works with a new delegate because
        /// delegates compare by target and method.
        /// </summary>
        public void HandleVisibleChanged(object obj,DependencyPropertyChangedEventArgs e)
        {
            (obj as FrameworkElement).IsVisibleChanged -= new DependencyPropertyChangedEventHandler(HandleVisibleChanged);
            if((bool)e.NewValue == false)
            {
                IsOpen = false;
                m_tip_timer.Stop();
            }
        }
    }
}
