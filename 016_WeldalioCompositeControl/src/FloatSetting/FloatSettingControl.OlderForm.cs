/*
 * Lets the user edit the float window settings: style, opacity, colour, column width and which
 * info fields are shown. Every handler writes straight into the shared
 * ChartConfigManager.ChartShowConfig.CrossFloat object and also persists the value through
 * personal_center.instance.SetValue, so a change takes effect as soon as a control changes, with
 * no separate save step. IntegrationFloatSetting goes the other way, copying the stored config
 * into the radio buttons, sliders and ShowInfoWidget. The constructor hooks the palette's theme
 * event and fires it once, so the first layout already has themed brushes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Bratenor;

namespace Weldalio.CompositeControl.FloatSetting
{
    /// <summary>
    /// 系统设置界面
    /// </summary>
    public partial class FloatSettingControl : UserControl
    {
        #region 变量定义

        /// <summary>
        /// Both flags are raised before InitializeComponent, and _Initializing drops back to false
        /// only after the first theme pass has run.
        /// </summary>
        bool _Initializing;
        bool _ChangeCheckBoxStatus;

        IPalette _Palette;
        public IPalette Palette
        {
            get { return _Palette; }
            set { _Palette = value; }
        }
        #endregion

        #region 构造函数
        public FloatSettingControl()
        {
            _Initializing = true;
            _ChangeCheckBoxStatus = true;
            this.InitializeComponent();

            _Palette = new WeldalioPalette(this.GetType().FullName);
            // Repaints every themed element from the palette; resetting showinfo's DataContext to
            // null and back makes its bindings re-evaluate against the new brushes.
            _Palette.ThemeChangeEvent += () =>
            {
                (this.Content as Grid).Background = _Palette.C7;
                this.border.BorderBrush = _Palette.C14;
                this.border.Background = _Palette.C63;
                this.rectLast.Background = _Palette.C8;
                this.lbFloatStyle.Foreground = _Palette.C4;
                this.lbFloatSettingInfo.Foreground = _Palette.C4;
                this.showinfo.DataContext = null;
                this.showinfo.DataContext = this.showinfo;
                this.DataContext = this;
                this.rb_normal.BorderBrush = _Palette.C25;
                this.rb_normal_chosen.Foreground = _Palette.C0;
                this.rb_normal.Background = _Palette.C63;
                this.rb_normal.Foreground = _Palette.C2;
                this.rb_drag.BorderBrush = _Palette.C25;
                this.rb_drag_chosen.Foreground = _Palette.C0;
                this.rb_drag.Background = _Palette.C63;
                this.rb_drag.Foreground = _Palette.C2;
                this.lbTransparency.Foreground = _Palette.C4;
                this.lbTransparencyValue.Foreground = _Palette.C2;
                this.lbColorValue.Foreground = _Palette.C2;
                this.rb_wide.BorderBrush = _Palette.C25;
                this.rb_wide_chosen.Foreground = _Palette.C0;
                this.rb_wide.Background = _Palette.C63;
                this.rb_wide.Foreground = _Palette.C2;
                this.rb_narrow.BorderBrush = _Palette.C25;
                this.rb_narrow_chosen.Foreground = _Palette.C0;
                this.rb_narrow.Background = _Palette.C63;
                this.rb_narrow.Foreground = _Palette.C2;
            };
            // Runs the handler once now, so the control is themed before it is first shown and not
            // only after a theme switch.
            _Palette.OnThemeChange();
            _Initializing = false;
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// 展示数据源
        /// </summary>
        void IntegrationFloatSetting()
        {
            ChartShowConfig chartShowConfig = ChartConfigManager.ChartShowConfig;
            // Any style other than 0 selects the drag option, and any width other than 1 selects
            // wide, matching the 0/1 and 1/2 values the radio handlers write.
            if (chartShowConfig.CrossFloat.CrossFloatStyle == 0)
            {
                rb_normal.IsChecked = true;
            }
            else
            {
                rb_drag.IsChecked = true;
            }
            // The slider holds transparency, the inverse of the stored opacity: an opacity of 0.8
            // shows as 0.2.
            slider.Value = 1 - chartShowConfig.CrossFloat.FloatOpacoty;
            sliderColor.Color = GetColorStr(chartShowConfig.CrossFloat.FloatBrush);
            if (chartShowConfig.CrossFloat.FloatWidth == 1)
            {
                rb_narrow.IsChecked = true;
            }
            else
            {
                rb_wide.IsChecked = true;
            }
            showinfo.SetDefaulttShowItems(chartShowConfig.CrossFloat.ShowInfo, chartShowConfig.CrossFloat.AllInfo);
        }
        #region 容错
        /// <summary>
        /// A null result from StandardizedHex falls back to the fixed string, a 7-character input
        /// gets "33" appended, and anything else comes back in its standardised form.
        /// </summary>
        public static String GetColorStr(String color)
        {
            String s = StandardizedHex(color);
            if (s == null) return "#33FFFFFF";
            else if (color.Length == 7) return color + "33";
            return s;
        }
        #endregion
        #endregion

        #region 浮窗类型
        private void Rb_normal_Checked(object sender, RoutedEventArgs e)
        {
            ChartShowConfig chartShowConfig = ChartConfigManager.ChartShowConfig;
            // Setting IsChecked to true in IntegrationFloatSetting also raises Checked, so loading
            // the config writes the same value back to the store.
            chartShowConfig.CrossFloat.CrossFloatStyle = 0;
            personal_center.instance.SetValue("CrossFloatStyle", "0");
        }

        private void Rb_drag_Checked(object sender, RoutedEventArgs e)
        {
            ChartShowConfig chartShowConfig = ChartConfigManager.ChartShowConfig;
            chartShowConfig.CrossFloat.CrossFloatStyle = 1;
            personal_center.instance.SetValue("CrossFloatStyle", "1");
        }
        #endregion

        #region 格式设置
        /// <summary>
        /// 透明度从 0~100% ---> 1~0%
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Returns while sliderColor is still null, which skips ValueChanged calls raised
            // before InitializeComponent has connected every named element.
            if (sliderColor == null) return;
            ChartShowConfig chartShowConfig = ChartConfigManager.ChartShowConfig;
            // Stored as 1 minus the slider value: a slider at 0.3 saves 0.7 in the config and
            // "0.7" in the store.
            chartShowConfig.CrossFloat.FloatOpacoty= (1 - slider.Value);
            personal_center.instance.SetValue("CrossFloatOpacity",(1-slider.Value).ToString());
        }

        /// <summary>
        /// 切换画笔颜色
        /// </summary>
        private void SliderColor_ColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            ChartShowConfig chartShowConfig = ChartConfigManager.ChartShowConfig;
            // Color.ToString yields #AARRGGBB; Substring(3) drops the hash and the alpha digits
            // and "33" is appended, so #FF112233 is stored as 11223333.
            chartShowConfig.CrossFloat.FloatBrush = sliderColor.Color.ToString().Substring(3) + "33";
            personal_center.instance.SetValue("CrossFloatBrush",chartShowConfig.CrossFloat.FloatBrush);
        }
        #endregion

        #region 浮窗样式控制
        private void Rb_narrow_Checked(object sender, RoutedEventArgs e)
        {
            ChartShowConfig chartShowConfig = ChartConfigManager.ChartShowConfig;
            // Narrow is stored as 1 and wide as 2.
            chartShowConfig.CrossFloat.FloatWidth = 1;
            personal_center.instance.SetValue("CrossFloatWidth", "1");
        }

        private void Rb_wide_Checked(object sender, RoutedEventArgs e)
        {
            ChartShowConfig chartShowConfig = ChartConfigManager.ChartShowConfig;
            chartShowConfig.CrossFloat.FloatWidth = 2;
            personal_center.instance.SetValue("CrossFloatWidth", "2");
        }
        #endregion

    }
}
