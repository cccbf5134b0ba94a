/*
 * Backs the crosshair floating-window settings page. It mirrors the stored CrossFloat width mode,
 * style, opacity and brush into radio buttons and a slider. Each user change is written back to
 * ChartConfigManager.ChartShowConfig.CrossFloat and followed by ExecuteEvent with the matching
 * ChartConfigEunm value. A list box switches between the common, future and stock panels, and the
 * two ShowInfoWidget instances get their item lists from FloatSettingManager once they load. The
 * reset button restores defaults through the same controls and then saves both widgets.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.Managers;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl.FloatSetting
{
    /// <summary>
    /// FloatSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class FloatSettingControl : UserControl, INewThemeColorChangedInterface
    {
        public FloatSettingControl()
        {
            // InitUISetting reads named controls, so it must follow InitializeComponent. Selecting
            // index 0 afterwards raises SelectionChanged, which reveals the panel tagged on the
            // first item.
            InitializeComponent();
            InitUISetting();
            this.settingListBox.SelectedIndex = 0;
            // Both widgets share one Loaded handler, which tells them apart by reference.
            this.FutureSettingWidget.Loaded += SettingWidget_Loaded;
            this.StockSettingWidget.Loaded += SettingWidget_Loaded;
        }

        private void SettingWidget_Loaded(object sender, RoutedEventArgs e)
        {
            ShowInfoWidget widget = sender as ShowInfoWidget;
            if (widget == this.FutureSettingWidget)
            {
                // Each widget gets its selected and full item lists, a tooltip saying which fields
                // the time-sharing and K-line charts leave out, and its own PersonalKey.
                widget.SetDefaulttShowItems(FloatSettingManager.SelfFutureFloatItems, FloatSettingManager.AllFutureFloatItems);
                widget.LeftQue.ToolTip = "分时不展示开盘、收盘、最高、最低、振幅、数值信息；\nK线不展示最新、均价信息；";
                widget.PersonalKey = "FloatSetting/Future";
            }
            if (widget == this.StockSettingWidget)
            {
                widget.SetDefaulttShowItems(FloatSettingManager.SelfStockFloatItems, FloatSettingManager.AllStockFloatItems);
                widget.LeftQue.ToolTip = "分时不展示开盘、收盘、最高、最低、振幅、换手率、数值信息；\nK线不展示最新、均价信息；";
                widget.PersonalKey = "FloatSetting/Stock";
            }
        }

        private void InitUISetting()
        {
            // FloatWidth 0 checks DoubleShow and 1 checks SingleShow; any other value leaves both
            // unchecked. CrossFloatStyle maps 0 and 1 to DefaultType and FloatType the same way.
            // These checks happen while _isFirstOpen is still true, so Radio_Checked stores
            // nothing.
            var floatWidth = ChartConfigManager.ChartShowConfig.CrossFloat.FloatWidth;
            if (floatWidth == 0)
            {
                this.DoubleShow.IsChecked = true;
            }
            else if (floatWidth == 1)
            {
                this.SingleShow.IsChecked = true;
            }

            var crossFloatStyle = ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle;
            if (crossFloatStyle == 0)
            {
                this.DefaultType.IsChecked = true;
            }
            else if (crossFloatStyle == 1)
            {
                this.FloatType.IsChecked = true;
            }

            // Opacity is stored as a fraction and shown as a percentage. Rounding to six places
            // before Ceiling stops float noise from rounding up: 0.07 * 100 gives
            // 7.000000000000001, Round makes it 7, and Ceiling keeps 7 instead of 8.
            this.silderSetting.slider.Value = Math.Ceiling(Math.Round(ChartConfigManager.ChartShowConfig.CrossFloat.FloatOpacoty * 100, 6));
            // Handlers are attached only after the slider value is set, so that first assignment
            // cannot reach SilderSetting_OpacityChangedEvent. BrushKey is assigned after its
            // handler is attached, so any event it raises just writes the stored key back.
            this.silderSetting.OpacityChangedEvent += SilderSetting_OpacityChangedEvent;
            this.silderSetting.ColorControl.BrushKeyChangedEvent += SilderSetting_BrushKeyChangedEvent;
            this.silderSetting.ColorControl.BrushKey = ChartConfigManager.ChartShowConfig.CrossFloat.FloatBrush;
            _isFirstOpen = false;
        }

        private void SilderSetting_BrushKeyChangedEvent(Weldalio.UI.Controls.ColorOnlyButton arg1, string brushKey)
        {
            // The value is stored before the event is raised, so listeners reading CrossFloat see
            // the new brush.
            ChartConfigManager.ChartShowConfig.CrossFloat.FloatBrush = brushKey;
            ChartConfigManager.ExecuteEvent(ChartConfigEunm.CrossFloatFontColor);
        }

        private void SilderSetting_OpacityChangedEvent(Weldalio.CompositeControl.ChartConfig.ChartControl.ColorAndSlider arg1, double opacity)
        {
            ChartConfigManager.ChartShowConfig.CrossFloat.FloatOpacoty = opacity;
            ChartConfigManager.ExecuteEvent(ChartConfigEunm.CrossFloatOpacity);
        }

        /// <summary>
        /// These are the Tag values of the list items, compared as strings.
        /// </summary>
        private const string _commonSettingType = "1";
        private const string _futuresSettingType = "2";
        private const string _stocksSettingType = "3";
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox settingList = sender as ListBox;
            ListBoxItem selectedItem = settingList.SelectedItem as ListBoxItem;
            // All three panels are hidden first so that only the matching one shows; a tag that
            // matches none leaves every panel hidden.
            this.CommonSetting.Visibility = Visibility.Hidden;
            this.FutureBorder.Visibility = Visibility.Hidden;
            this.StockBorder.Visibility = Visibility.Hidden;
            if (selectedItem.Tag.ToString() == _commonSettingType)
            {
                this.CommonSetting.Visibility = Visibility.Visible;
            }
            else if (selectedItem.Tag.ToString() == _futuresSettingType)
            {
                this.FutureBorder.Visibility = Visibility.Visible;
            }
            else if (selectedItem.Tag.ToString() == _stocksSettingType)
            {
                this.StockBorder.Visibility = Visibility.Visible;
            }
        }

        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            if (_isFirstOpen) return;
            RadioButton radioBtn = sender as RadioButton;
            // Choosing single width also forces the float style. Checking FloatType re-enters this
            // handler, which stores CrossFloatStyle 1; double width leaves the style as it is.
            if (radioBtn == this.SingleShow)
            {
                ChartConfigManager.ChartShowConfig.CrossFloat.FloatWidth = 1;
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.CrossFloatWidth);
                if (!this.FloatType.IsChecked.Value)
                {
                    this.FloatType.IsChecked = true;
                    return;
                }

            }
            else if (radioBtn == this.DoubleShow)
            {
                ChartConfigManager.ChartShowConfig.CrossFloat.FloatWidth = 0;
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.CrossFloatWidth);
                return;
            }
            else if (radioBtn == this.DefaultType)
            {
                ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle = 0;
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.CrossFloatStyle);
                return;
            }
            else if (radioBtn == this.FloatType)
            {
                ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle = 1;
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.CrossFloatStyle);
                return;
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The radio assignments pass through Radio_Checked, which stores width 0 and style 0.
            // FloatSettingManager is reset before the widgets reload its lists, and both widgets
            // are saved last so the stored lists match the defaults.
            this.DoubleShow.IsChecked = true;
            this.DefaultType.IsChecked = true;
            this.silderSetting.slider.Value = 100;
            this.silderSetting.ColorControl.BrushKey = BrushKeys.F1;
            FloatSettingManager.ResetFloatSetting();
            this.FutureSettingWidget.SetDefaulttShowItems(FloatSettingManager.SelfFutureFloatItems, FloatSettingManager.AllFutureFloatItems);
            this.StockSettingWidget.SetDefaulttShowItems(FloatSettingManager.SelfStockFloatItems, FloatSettingManager.AllStockFloatItems);
            this.FutureSettingWidget.SaveFloatSettingInfo();
            this.StockSettingWidget.SaveFloatSettingInfo();
        }

        private bool _isFirstOpen = true;
        /// <summary>
        /// A theme change refreshes only the opacity and colour control.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            this.silderSetting.RefreshUI();
        }
    }
}
