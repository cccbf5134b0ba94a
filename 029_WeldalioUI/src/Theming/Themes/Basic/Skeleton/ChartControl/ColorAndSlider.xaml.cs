/*
 * Pairs a colour swatch with a percent slider and keeps the two in step. Moving the slider sets
 * Opacity. Setting Opacity fades the swatch and moves the slider, whose handler then writes the
 * percent text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// ColorAndSlider.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndSlider : UserControl
    {
        public event System.Action<ColorAndSlider, double> OpacityChangedEvent;

        /// <summary>
        /// NaN never equals anything, so the first assignment always counts as a change.
        /// </summary>
        double opacity = double.NaN;
        public double Opacity
        {
            get { return opacity; }
            set
            {
                if (opacity != value)
                {
                    // Raised before the field is stored, so a handler reading Opacity still sees
                    // the old value.
                    OpacityChangedEvent?.Invoke(this, value);
                    opacity = value;
                    ColorControl.boderOut.Opacity = opacity;
                    // Rounding to six places before Ceiling drops float noise: 0.07*100 is
                    // 7.000000000000001 and would otherwise become 8. A fractional percent such as
                    // 0.355 moves the slider to 36, and its handler then sets Opacity to 0.36.
                    slider.Value = Math.Ceiling(Math.Round(opacity * 100, 6));
                }
            }
        }

        public ColorAndSlider()
        {
            InitializeComponent();
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (oldValue != newValue)
            {
                txtPercent.Text = newValue + "%";
                Opacity = newValue / 100.0;
            }

        }

        public void RefreshUI()
        {
            BorderA.BorderBrush = Theme.Brushes[BrushKeys.L1];
            ColorControl.RefreshUI();
        }
    }
}
