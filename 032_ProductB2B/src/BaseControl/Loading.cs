/*
 * Draws a loading indicator as five Candle elements in a centred horizontal row, each with a
 * storyboard animation of its vertical scale that runs back and forth forever. Candles at even
 * positions start short and grow, while those at odd positions start long and shrink. This makes
 * neighbours move in opposite directions, and each pair swaps lengths at the peak. The size
 * arguments set the long length, the candle width, the core width and the gap between candles, and
 * the short lengths are derived from the long one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Product.B2B.BaseControl
{
    public class Loading : UserControl
    {
        Storyboard storyboard = new Storyboard();
        StackPanel stack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };

        public Loading(int width = 6, int longLength = 40, int corewidth = 2, int interval = 5)
        {
            // With the default longLength of 40, the short length is 25, the core reduction is 4
            // and the long core is 30.
            var shortlenghth = (int)Math.Round(longLength * 0.625);
            var core_reduce = (int)Math.Round(longLength * 0.1);
            var corelength = (int)Math.Round(longLength * 0.75);
            for (int i = 0; i < 5; i++)
            {
                var core = corelength;
                DoubleAnimation doubleAnimation = new DoubleAnimation();
                ScaleTransform scaleTransform = new ScaleTransform();
                var length = longLength;
                // Indices 0, 2 and 4 use length 25 with core 25 - 2*4 = 17 and scale from 1 to
                // 1.6, reaching 40. Indices 1 and 3 use length 40 and scale to 0.625, reaching 25.
                if (i % 2 == 0)
                {
                    doubleAnimation.From = scaleTransform.ScaleY;
                    doubleAnimation.To = scaleTransform.ScaleY * 1.6;
                    length = shortlenghth;
                    core = shortlenghth - core_reduce * 2;
                }
                else
                {
                    doubleAnimation.From = scaleTransform.ScaleY;
                    doubleAnimation.To = scaleTransform.ScaleY * 0.625;
                }
                // The transform origin at half height makes each candle stretch and shrink equally
                // up and down around the row's centre line; the left margin puts the gap before
                // every candle, the first one included.
                Candle candle = new Candle(core, corewidth, length, width)
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    RenderTransform = scaleTransform,
                    RenderTransformOrigin = new Point(0, 0.5),
                    Margin = new Thickness(interval, 0, 0, 0)
                };
                // Half a second each way with auto-reverse gives a one-second cycle per candle.
                doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                doubleAnimation.AutoReverse = true;
                doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
                storyboard.Children.Add(doubleAnimation);
                // The animation targets the candle itself and follows the path through
                // RenderTransform, so each animation drives only its own candle's ScaleTransform.
                Storyboard.SetTarget(doubleAnimation, candle);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("RenderTransform.ScaleY"));
                stack.Children.Add(candle);
            }
            this.Content = stack;
        }
    }
}
