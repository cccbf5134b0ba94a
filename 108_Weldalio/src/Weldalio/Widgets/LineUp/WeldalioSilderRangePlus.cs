using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// A range slider: a chosen part [ValueStart, ValueEnd] of [Minimum, Maximum]. The header graph
    /// reads both ends when the mouse is released (both at the bounds: no range condition).
    /// </summary>
    public class WeldalioSilderRangePlus : RangeBase
    {
        public static readonly DependencyProperty ValueStartProperty = DependencyProperty.Register(
            nameof(ValueStart), typeof(double), typeof(WeldalioSilderRangePlus),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValueStart));

        public static readonly DependencyProperty ValueEndProperty = DependencyProperty.Register(
            nameof(ValueEnd), typeof(double), typeof(WeldalioSilderRangePlus),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValueEnd));

        public double ValueStart
        {
            get { return (double)GetValue(ValueStartProperty); }
            set { SetValue(ValueStartProperty, value); }
        }

        public double ValueEnd
        {
            get { return (double)GetValue(ValueEndProperty); }
            set { SetValue(ValueEndProperty, value); }
        }

        // The start stays within [Minimum, ValueEnd], the end within [ValueStart, Maximum].
        private static object CoerceValueStart(DependencyObject d, object value)
        {
            var slider = (WeldalioSilderRangePlus)d;
            return Math.Max(slider.Minimum, Math.Min((double)value, Math.Min(slider.ValueEnd, slider.Maximum)));
        }

        private static object CoerceValueEnd(DependencyObject d, object value)
        {
            var slider = (WeldalioSilderRangePlus)d;
            return Math.Min(slider.Maximum, Math.Max((double)value, Math.Max(slider.ValueStart, slider.Minimum)));
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            CoerceValue(ValueStartProperty);
            CoerceValue(ValueEndProperty);
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            CoerceValue(ValueEndProperty);
            CoerceValue(ValueStartProperty);
        }
    }
}
