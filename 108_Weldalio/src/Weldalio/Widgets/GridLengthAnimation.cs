/*
 * Animates a GridLength property by interpolating linearly, in pixels, between the From and To
 * dependency properties according to the clock's progress. Each tick, GetCurrentValue reads both
 * values fresh and never uses the animated property's own origin or destination values. The result
 * is always a Pixel length, whatever unit From and To carry.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets
{
    class GridLengthAnimation : AnimationTimeline
    {
        /// <summary>
        /// From and To are dependency properties, so Freezable cloning copies them onto the
        /// instance made by CreateInstanceCore.
        /// </summary>
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(GridLength),
                typeof(GridLengthAnimation));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(GridLength),
                typeof(GridLengthAnimation));

        /// <summary>
        /// Restricts this timeline to properties of type GridLength.
        /// </summary>
        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public override object GetCurrentValue(object defaultOriginValue,
            object defaultDestinationValue, AnimationClock animationClock)
        {
            // Only the numeric Value is read, so a Star or Auto From or To counts as that many
            // pixels.
            double fromVal = ((GridLength)GetValue(FromProperty)).Value;
            double toVal = ((GridLength)GetValue(ToProperty)).Value;

            // Both branches compute the same line; e.g. From 200, To 50, progress 0.4 gives
            // 0.6*150+50 = 140, and 0.4*(50-200)+200 is also 140.
            if (fromVal > toVal)
            {
                return new GridLength((1 - animationClock.CurrentProgress.Value)
                   * (fromVal - toVal) + toVal, GridUnitType.Pixel);
            }
            else
            {
                return new GridLength(animationClock.CurrentProgress.Value
                    * (toVal - fromVal) + fromVal, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Gets or sets the animation's starting value.
        /// </summary>
        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }
        /// <summary>
        /// Gets or sets the animation's ending value.
        /// </summary>
        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }
    }
}
