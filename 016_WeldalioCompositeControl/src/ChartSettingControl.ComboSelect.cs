/*
 * Loads a combo box's selection from ChartConfigManager.ChartShowConfig, choosing the setting by
 * the enum name in the box's Tag, and shows or hides the rows that go with some of these settings.
 * SetComboxSelectVal detaches Combox_SelectChanged while it sets the value, so loading is not
 * handled as a user edit. It then attaches the handler again and, when isReset is set, passes the
 * setting key to ChartConfigManager.ExecuteEvent. RiseAndFallModeConfig subscribes to rise/fall
 * mode changes in its constructor and pushes the chosen mode into RiseType.ShowRiseType. Its
 * finalizer removes that subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Interface;
using Weldalio.Business;
using Weldalio.Bratenor;
using Weldalio.Api.Quotes;
using Weldalio.UI;
using Weldalio.Util;
using Jalsavan.Sdk;



using System.Media;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.CompositeControl
{
    public partial class ChartSettingControl : UserControl, IDisposable, INewThemeColorChangedInterface
    {
        /// <summary>
        /// cb.Tag holds "EnumName" or "EnumName,chartTypeId", for example
        /// "ChartSetting_KLineOtherSetting,18". A null Tag makes the whole method do nothing, and
        /// the handler is then neither detached nor attached again.
        /// </summary>
        private void SetComboxSelectVal(ComboBox cb, bool isReset)
        {
            if (cb.Tag != null)
            {
                // The handler is detached so the selection set below does not run
                // Combox_SelectChanged; it is attached again after the try/catch, so this also
                // happens when parsing throws.
                cb.SelectionChanged -= Combox_SelectChanged;
                try
                {
                    // Only the text before the first comma is parsed. An unknown name throws, and
                    // the empty catch then skips both the switch and ExecuteEvent. A valid name
                    // with no case below still reaches ExecuteEvent when isReset is true.
                    ChartConfigEunm config = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), cb.Tag.ToString().Split(',')[0]);
                    switch (config)
                    {
                        case ChartConfigEunm.CommonSetting_LatestMarkedPrice:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle;

                            // Hide collapses the colour and line rows and Show makes them visible;
                            // any other stored style leaves their visibility unchanged.
                            if (ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle == (int)LatestMarkedPriceEnum.Hide)
                            {
                                LatestMarkedPriceColor.Visibility = Visibility.Collapsed;
                                LatestMarkedPriceLine.Visibility = Visibility.Collapsed;
                            }
                            if (ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle == (int)LatestMarkedPriceEnum.Show)
                            {
                                LatestMarkedPriceColor.Visibility = Visibility.Visible;
                                LatestMarkedPriceLine.Visibility = Visibility.Visible;
                            }
                            break;
                        case ChartConfigEunm.KLineSetting_CrossFloat:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle;
                            break;
                        case ChartConfigEunm.CommonSetting_KLineGap:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineGap.KLineGapStyle;
                            break;
                        case ChartConfigEunm.CommonSetting_CountDown:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.CountDown.CountDownStyle;
                            break;
                        case ChartConfigEunm.KLineSetting_RiseAndFallMode:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.RiseAndFallMode;
                            break;
                        case ChartConfigEunm.CommonSetting_CallAuction:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.CallAuction;
                            break;
                        case ChartConfigEunm.KLineSetting_CoordinateSwitch:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.CoordinateSwitch;
                            break;
                        case ChartConfigEunm.ChartMode_KLineMode:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineMode;
                            break;
                        case ChartConfigEunm.KLineSeting_VerticalAxisCoordinates:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.VerticalAxisCoordinates.FontKey;
                            break;
                        case ChartConfigEunm.KLineSeting_HorizontalAxisCoordinates:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.HorizontalAxisCoordinates.FontKey;
                            break;
                        case ChartConfigEunm.ChartSetting_KLineOtherSetting:
                            // The second Tag part selects the chart type. With no comma this is
                            // "", which matches no branch, so the selection stays as it was.
                            string chartTypeId = cb.Tag.ToString().Split(',').Length > 1 ? cb.Tag.ToString().Split(',')[1] : "";
                            // Types 18, 19 and 20 select SourcePrice as a string, so these boxes
                            // must hold string values; when the map is null the box keeps its old
                            // selection.
                            if (chartTypeId == "18") //面积图
                            {
                                if (ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap != null)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.SourcePrice.ToString();
                                }
                            }
                            else if (chartTypeId == "19") //基准线
                            {
                                if (ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap != null)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.SourcePrice.ToString();
                                }
                            }
                            else if (chartTypeId == "20") //彩色线
                            {
                                if (ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap != null)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.SourcePrice.ToString();
                                }
                            }
                            else if (chartTypeId == "11") //彩色线
                            {
                                // Like the branches above, LinearMap is checked for null first,
                                // and the box keeps its old selection when the map is missing.
                                if (ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap != null)
                                {
                                // Type 11 selects by LinearType; a null or empty type falls back
                                // to the first item instead.
                                if (!string.IsNullOrEmpty(ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LinearType))
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LinearType;
                                }
                                else
                                {
                                    cb.SelectedIndex = 0;
                                }
                                }
                            }
                            break;
                        case ChartConfigEunm.CommonSetting_YAxisIsVisible:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.TrendAxisType;
                            break;
                        case ChartConfigEunm.KLineSetting_Position:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLinePositionSetting;
                            // A position of 0 shows both axis rows; any other value collapses
                            // them, which hides the left and right axis boxes handled below.
                            if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 0)
                            {
                                LeftAxisRow.Visibility = Visibility.Visible;
                                RightAxisRow.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                LeftAxisRow.Visibility = Visibility.Collapsed;
                                RightAxisRow.Visibility = Visibility.Collapsed;
                            }
                            break;
                        case ChartConfigEunm.CommonSetting_LeftAxisShowSetting: //左轴显示
                            // The stored value is chosen by CoordinateSwitch: 0 reads the real
                            // value, 1 the percentage value and 2 the logarithm value. Any other
                            // switch value leaves the box unchanged.
                            if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 0)
                            {
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.RealLeftAxisShow;
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 1)
                            {
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.PercentageLeftAxisShow;
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 2)
                            {
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.LogarithmLeftAxisShow;
                            }
                            break;
                        case ChartConfigEunm.CommonSetting_RightAxisShowSetting: //右轴显示
                            // Same switch as for the left axis, reading from the right axis
                            // settings.
                            if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 0)
                            {
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.RealRightAxisShow;
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 1)
                            {
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.PercentageRightAxisShow;
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 2)
                            {
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.LogarithmRightAxisShow;
                            }
                            break;
                        case ChartConfigEunm.CommonSetting_LatestPriceLabelSetting:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.SizeStyle;
                            break;
                        case ChartConfigEunm.CommonSetting_BuySellLabelSetting:
                            cb.SelectedValue = ChartConfigManager.ChartShowConfig.BuySellLabelSetting.SizeStyle;
                            break;
                    }
                    //改变后加载对应配置
                    if (isReset)
                    {
                        // Runs only after the selection above has been loaded, and passes the key
                        // parsed from the Tag, not the box's new value.
                        ChartConfigManager.ExecuteEvent(config);
                    }
                }
                catch //字段未配置
                {

                }
                cb.SelectionChanged += Combox_SelectChanged;
            }
        }
    }

    /// <summary> 涨跌计算切换 </summary>
    public class RiseAndFallModeConfig
    {
        /// <summary>
        /// Subscribes one handler to two keys, so a change to either the mode setting or the apply
        /// setting runs it.
        /// </summary>
        public RiseAndFallModeConfig()
        {
            ChartConfigManager.SubscribeChartConfigEvent(RiseAndFallModeConfigChanged, ChartConfigEunm.KLineSetting_RiseAndFallMode, ChartConfigEunm.CommonSetting_RiseAndFallShowApply);
        }

        /// <summary>
        /// 落入此事件，表示技术窗口本身  或 技术窗口所依附的配置配置文件 里RiseAndFallModeConfig相关配置发生变化
        /// </summary>
        /// <param name="chartShowConfig"></param>
        void RiseAndFallModeConfigChanged(ChartShowConfig chartShowConfig)
        {
            // The stored int is cast straight to the enum. It is assigned before
            // InvokeRiseTypeChanged, so listeners that read RiseType.ShowRiseType see the new
            // mode.
            RiseType.ShowRiseType = (RiseType.RiseFallModeType)chartShowConfig.RiseAndFallMode;  //触发涨跌是否更新；
            ConsoleEvents.InvokeRiseTypeChanged();     //触发涨跌切换
            // Each of the three modes sends its own label; any other mode value updates RiseType
            // but reports nothing.
            switch (RiseType.ShowRiseType)
            {
                case RiseType.RiseFallModeType.Settlement_Price:
                    BratenorControl.SendActionAnywhere(25023, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.NONE, null, "以结算价计算", "选择");
                    break;
                case RiseType.RiseFallModeType.This_Closing_Price:
                    BratenorControl.SendActionAnywhere(25023, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.NONE, null, "以收盘价计算", "选择");
                    break;
                case RiseType.RiseFallModeType.Open_Price:
                    BratenorControl.SendActionAnywhere(25023, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.NONE, null, "以开盘价计算", "选择");
                    break;
            }
        }

        /// <summary>
        /// Removes the same delegate and keys the constructor added; as a finalizer it runs on the
        /// garbage collector's finalizer thread, at a time the code does not control.
        /// </summary>
        ~RiseAndFallModeConfig()
        {
            ChartConfigManager.StopSubscribeChartConfigEvent(RiseAndFallModeConfigChanged, ChartConfigEunm.KLineSetting_RiseAndFallMode, ChartConfigEunm.CommonSetting_RiseAndFallShowApply);
        }
    }
}
