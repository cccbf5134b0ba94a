/*
 * A loading animation of five Candle shapes in a horizontal row, whose vertical scales pulse in
 * alternating directions. The constructor derives two candle sizes from longLength and pairs each
 * candle with a ScaleY animation in one shared Storyboard. The storyboard starts when the control
 * becomes visible and stops when it is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 柱塞载入动画
    /// </summary>
    public class PlungerLoading : UserControl
    {
        private Storyboard storyboard;
        private StackPanel stack;

        /// <summary>
        /// 动画载入.ctor
        /// </summary>
        /// <param name="width">柱塞横向宽度</param>
        /// <param name="longLength">外框的长</param>
        /// <param name="corewidth">中间的宽度</param>
        /// <param name="interval">间隔大小</param>
        public PlungerLoading(int width = 6, int longLength = 40, int corewidth = 2, int interval = 5)
        {
            storyboard = new Storyboard();

            this.stack = new StackPanel() { Orientation = Orientation.Horizontal };
            stack.HorizontalAlignment = HorizontalAlignment.Center;


            // With the default longLength of 40, longHeight is 25, shortSum is 4 and middleHeight
            // is 30.
            int longHeight = (int)Math.Round(longLength * 0.625);
            int shortSum = (int)Math.Round(longLength * 0.1);
            int middleHeight = (int)Math.Round(longLength * 0.75);

            for (int i = 0; i < 5; i++)
            {
                int coreHeight = middleHeight;
                var dou = new DoubleAnimation();
                var transformGroup = new ScaleTransform();
                int height = longLength;
                // Candles 0, 2 and 4 are short: height 25 and body 25 - 2×4 = 17, scaled from 1 to
                // 1.6 so they reach 40. Odd candles are 40 tall with a body of 30, scaled to 0.625
                // so they shrink to 25. Neighbours therefore swap heights every half cycle.
                if ((i % 2 == 0))
                {
                    // A new ScaleTransform has ScaleY 1, so From is 1.
                    dou.From = transformGroup.ScaleY;//动画初始
                    dou.To = transformGroup.ScaleY * 1.6;//动画结束
                    height = longHeight;
                    coreHeight = longHeight - shortSum * 2;

                }
                else
                {
                    dou.From = transformGroup.ScaleY;//动画初始
                    dou.To = transformGroup.ScaleY * 0.625;
                }
                Candle candle = new Candle(coreHeight, corewidth, height, width)
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                //设置间隔
                candle.RenderTransform = transformGroup;
                // A y origin of 0.5 scales each candle about its vertical center, so it grows and
                // shrinks equally up and down.
                candle.RenderTransformOrigin = new Point(0, 0.5);
                candle.Margin = new Thickness(interval, 0, 0, 0);
                dou.Duration = new Duration(System.TimeSpan.FromSeconds(0.5));// 动画的Time设定
                // All five animations share the 0.5-second duration, auto-reverse and repeat
                // forever inside one storyboard, so they stay in step.
                dou.AutoReverse = true;
                dou.RepeatBehavior = RepeatBehavior.Forever;//一直循环
                storyboard.Children.Add(dou);
                Storyboard.SetTarget(dou, candle);// 在Storyboard设定动画对象
                Storyboard.SetTargetProperty(dou, new PropertyPath("RenderTransform.ScaleY"));// 目标属性

                this.stack.Children.Add(candle);

            }

            //动画载入并控制开始和停止
            this.IsVisibleChanged += (sender, e) =>
              {
                  // Begin restarts every animation from its start each time the control is shown.
                  // Stop on hide ends them.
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

        private void PlungerLoading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                storyboard.Begin();
            }
            else
            {
                storyboard.Stop();
            }
        }
    }
}
