/*
 * Keeps a colour preview's opacity and a percent slider in step. The Opacity setter fades the
 * preview border and moves the slider, and moving the slider writes back through Opacity.
 * RefreshUI reapplies the theme brushes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.CompositeControl.ChartConfig.ChartControl
{
    /// <summary>
    /// ColorAndSlider.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndSlider : UserControl
    {
        /// <summary>
        /// 透明度改变时触发此事件
        /// </summary>
        public event Action<ColorAndSlider, double> OpacityChangedEvent;

        /// <summary>
        /// 当前透明度(0-1)
        /// </summary>
        public double Opacity
        {
            get { return this.opacity; }
            // Any new value raises OpacityChangedEvent before the field is stored, so a handler
            // reading Opacity still sees the old value. Setting slider.Value can re-enter through
            // slider_ValueChanged. For example, 0.355 becomes 36, which sets Opacity again to
            // 0.36.
            set
            {
                if (this.opacity != value)
                {
                    if(OpacityChangedEvent != null)
                        OpacityChangedEvent(this, value);
                    this.opacity = value;
                    this.ColorControl.boderOut.Opacity = this.opacity;
                    // Rounding to 6 places first stops a product such as 7.000000000000001 from
                    // ceiling up to 8.
                    this.slider.Value = Math.Ceiling(Math.Round(this.opacity * 100, 6));
                }
            }
        }
        /// <summary>
        /// NaN never equals anything, so the setter's first assignment always passes the change
        /// check.
        /// </summary>
        double opacity = double.NaN;

        /// <summary>构造函数</summary>
        public ColorAndSlider()
        {
            InitializeComponent();
        }

        /// <summary>当滚动条值改变后设置透明度</summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The truncating casts ignore slider moves that stay within the same whole percent.
            int prev = (int)e.OldValue;
            int current = (int)e.NewValue;

            if (prev != current)
            {
                this.txtPercent.Text = current.ToString() + "%";
                this.Opacity = current / 100.0;
            }      
        }

        /// <summary>刷新UI</summary>
        public void RefreshUI()
        {
            this.BorderA.BorderBrush = Theme.Brushes[BrushKeys.L1];
            this.ColorControl.RefreshUI();
        }
    }
}
