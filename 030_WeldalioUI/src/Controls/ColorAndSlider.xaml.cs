/*
 * Colour preview with an opacity slider. Moving the slider by a whole percent updates the percent
 * text and Opacity. Setting Opacity raises OpacityChangedEvent, fades the inner colour border and
 * moves the slider to match.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace Weldalio.UI.Controls
{
    public partial class ColorAndSlider : UserControl
    {
        public event Action<ColorAndSlider, double> OpacityChangedEvent;

        private double opacity = double.NaN;
        /// <summary>
        /// Hides UIElement.Opacity with new, so the control itself never fades. Because the field
        /// starts as NaN, the first set always counts as a change.
        /// </summary>
        public new double Opacity {
            get { return opacity; }
            set {
                if (opacity != value) {
                    OpacityChangedEvent?.Invoke(this, value);
                    opacity = value;
                    ColorControl.boderOut.Opacity = opacity;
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
            int oldOp = (int)e.OldValue;
            int newOp = (int)e.NewValue;
            if (oldOp != newOp) {
                txtPercent.Text = newOp.ToString() + "%";
                Opacity = newOp / 100.0;
            }
        }

        public void RefreshUI()
        {
            // This is a value lookup rather than a resource reference, so it takes the theme brush
            // current when it runs.
            BorderA.BorderBrush = Theme.Brushes["Brush.L1"];
            ColorControl.RefreshUI();
        }
    }
}
