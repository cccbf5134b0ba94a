/*
 * Builds a DoubleAnimation that moves a value to toValue over the given milliseconds, 200 by
 * default, easing in and out with a PowerEase.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Weldalio.DataVisualization.Component
{
    public class AnimationHelper
    {
        public static DoubleAnimation CreateAnimation(double toValue, double milliseconds = 200)
        {
            return new DoubleAnimation(
            toValue,
            new Duration(TimeSpan.FromMilliseconds(milliseconds))
            )
            {
                EasingFunction = new PowerEase
                {
                    EasingMode = EasingMode.EaseInOut
                }
            };
        }
    }
}
