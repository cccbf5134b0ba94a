/*
 * Palette with an opacity slider. A color pick from plColor sets BrushKey, which reports the key,
 * highlights it and paints the boderIn and lineIn previews. Slider moves become BrushOpacity in
 * the range 0–1 and update the percent text. Setting BrushOpacity from outside moves the slider
 * back in whole-percent steps.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Weldalio.CompositeControl
{
    public partial class ColorPaletteControl : UserControl
    {
        public event Action<string> BrushKeyChangedEvent;
        public event Action<ColorPaletteControl, double> OpacityChangedEvent;

        private string brushKey;
        public string BrushKey
        {
            get { return brushKey; }
            set
            {
                // Unlike the opacity setter, this has no equality check: every assignment raises
                // the event and repaints, even with the same key.
                if (null != BrushKeyChangedEvent) BrushKeyChangedEvent(value);

                brushKey = value;
                this.SelectColorBorder(value);
                this.boderIn.Background = Theme.Brushes[brushKey];
                this.lineIn.Background = Theme.Brushes[brushKey];
            }
        }

        /// <summary>
        /// NaN equals no value, so the first assignment always passes the check below.
        /// </summary>
        private Double _opacity = Double.NaN;
        public Double BrushOpacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity != value)
                {
                    if (null != OpacityChangedEvent) OpacityChangedEvent(this, value);
                    _opacity = value;
                    // Rounding before Ceiling absorbs floating-point error: 0.07 * 100 is
                    // 7.000000000000001, which rounds to 7 instead of rising to 8. A real fraction
                    // such as 0.505 still goes up to 51.
                    this.OpacitySlider.Value = Math.Ceiling(Math.Round(value * 100, 10));
                }
            }
        }

        public ColorPaletteControl()
        {
            InitializeComponent();
            this.OpacitySlider.Value = 100.0;
        }

        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.Gray10];
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.C2];
        }

        

        private void plColor_BorderMouseUp(string brushKey)
        {
            this.BrushKey = brushKey;
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only whole-percent changes count. Dragging to 50.7 sets opacity 0.5, which moves the
            // slider to 50. That second event has integer part 50 on both sides and stops here,
            // which ends the round trip.
            int oldValue = (int)e.OldValue, newValue = (int)e.NewValue;
            if (oldValue != newValue)
            {
                this.TxtPercent.Text = newValue.ToString() + "%";
                this.BrushOpacity = newValue / 100.0;
                //外面内部设置Opacity
                this.boderIn.Opacity = _opacity;
                this.lineIn.Opacity = _opacity;
            }
        }

        private void SelectColorBorder(string brushkey)
        {
            this.plColor.SetSelectedColorBorder(brushkey);
        }


    }
}
