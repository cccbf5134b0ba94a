/*
 * Builds a loading indicator of five candles in a horizontal row. Each candle's vertical scale is
 * animated by one shared storyboard. The storyboard runs only while the control is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets
{
    public class Loading : UserControl
    {
        Storyboard storyboard = new Storyboard();
        StackPanel stack = new StackPanel()
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center
        };
        public Loading()
        {
            for (int i = 0; i < 5; i++)
            {
                DoubleAnimation animation = new DoubleAnimation();

                var transform = new ScaleTransform();
                // The local width is passed to Candle as its body height. A tall candle is 40 high
                // with a 30 body. A short candle is 25 high with a 25 - 4*2 = 17 body.
                var maxHeight = 25;
                var height = 40;
                var width = 30;
                var txtWidth = 4;
                // A fresh ScaleTransform has ScaleY 1. Short (even) candles grow to 1.6 × 25 = 40,
                // and tall (odd) ones shrink to 0.625 × 40 = 25, so neighbours swap heights at
                // each peak.
                if (i % 2 == 0)
                {
                    animation.From = transform.ScaleY;
                    animation.To = transform.ScaleY * 1.6;
                    height = maxHeight;
                    width = maxHeight - txtWidth * 2;
                }
                else
                {
                    animation.From = transform.ScaleY;
                    animation.To = transform.ScaleY * 0.625;
                }

                var candle = new Candle(width, 2, height, 6)
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    VerticalContentAlignment = System.Windows.VerticalAlignment.Center
                };

                candle.RenderTransform = transform;
                // Scaling about the vertical centre makes each candle stretch up and down evenly.
                candle.RenderTransformOrigin = new Point(0, 0.5);
                candle.Margin = new Thickness(5, 0, 0, 0);
                animation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                // Runs half a second each way, then reverses, and repeats without end.
                animation.AutoReverse = true;
                animation.RepeatBehavior = RepeatBehavior.Forever;
                storyboard.Children.Add(animation);
                Storyboard.SetTarget(animation, candle);
                // The path goes through RenderTransform, which must already hold the
                // ScaleTransform assigned above.
                Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.ScaleY"));
                stack.Children.Add(candle);
            }

            // Starts the animation on show and stops it on hide, so a hidden indicator does not
            // keep animating.
            this.IsVisibleChanged += (sender, e) =>
            {
                if (this.IsVisible)
                {
                    storyboard.Begin();
                }
                else
                {
                    storyboard.Stop();
                }
            };
            this.Content = stack;
        }
    }
}
