/*
 * Handles edits made in the chart settings panel. Each handler reads which chart element a control
 * belongs to from the control's Tag and parses it into a ChartConfigEunm value. It then writes the
 * new line thickness, opacity, line style or dropdown choice into the matching section of the
 * shared ChartConfigManager.ChartShowConfig, and calls ChartConfigManager.ExecuteEvent with that
 * same value. The write comes before the notification, so whatever responds to ExecuteEvent reads
 * the updated setting. The dropdown handler also keeps parts of this panel in step and reports
 * some choices through SendActionAnywhere or SendActionWhenIsVisable. Every handler swallows all
 * exceptions, so a Tag that fails to parse changes nothing and sends no notification.
 */
using System;
using Weldalio.UI;
using System.Windows.Controls;
using Weldalio.Sdk;
using System.Windows;
using Weldalio.Bratenor;
using Weldalio.Interface;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ChartSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChartSettingControl : UserControl, IDisposable,INewThemeColorChangedInterface
    {
        #region PaletteControl事件
        /// <summary>
        /// Called with the new thickness from a ColorOpacityThicknessButton. The button's Tag must
        /// hold a ChartConfigEunm member name, or its number as text, and that picks the config
        /// section whose LineThickness is overwritten. For example, a button tagged "CostLine" that
        /// sends 2 sets ChartShowConfig.CostLine.LineThickness to 2 and then notifies with
        /// ChartConfigEunm.CostLine. The thickness is stored exactly as received, with no range
        /// check here.
        /// </summary>
        private void PaletteControl_LineThicknessChanged(ColorOpacityThicknessButton paletteControl, int lineThickness)
        {
            try
            {
                // Enum.Parse throws for a null Tag or for text that names no member, and the catch
                // below swallows it, so neither the write nor the notification happens. A numeric
                // string parses even when no member has that number, and such a value matches no
                // case.
                ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), paletteControl.Tag.ToString());
                // Each case writes only the LineThickness of its own section. A tag with no case
                // here changes nothing, but it still reaches ExecuteEvent.
                switch (configType)
                {
                    case ChartConfigEunm.Crosshairs:   //十字光标
                        ChartConfigManager.ChartShowConfig.Crosshairs.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.LatestMarkedPrice:  //最新标记价
                        ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.CloseingPrice:     //收盘价
                        ChartConfigManager.ChartShowConfig.CloseingPrice.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.PriceRiseLimit:   //涨停价
                        ChartConfigManager.ChartShowConfig.PriceRiseLimit.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.PriceDropLimit:   //跌停价
                        ChartConfigManager.ChartShowConfig.PriceDropLimit.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.TrendLine:   //趋势线工具
                        ChartConfigManager.ChartShowConfig.TrendLine.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.HanfingSingleLine:      //行权价
                        ChartConfigManager.ChartShowConfig.HanfingSingleLine.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.HanfingSingleLineSellShort:     //行权价--卖出开仓
                        ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.HanfingSingleLineCloseOut:       //行权价--卖出平仓
                        ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.OrderPriceLine:      //委单价格
                        ChartConfigManager.ChartShowConfig.OrderPriceLine.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.CostLine:      //成本价
                        ChartConfigManager.ChartShowConfig.CostLine.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.StopProfit:    //止盈价
                        ChartConfigManager.ChartShowConfig.StopProfit.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.StopLoss:    //止损价
                        ChartConfigManager.ChartShowConfig.StopLoss.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.ConditionSheet:    //条件单开--卖出开仓
                        ChartConfigManager.ChartShowConfig.ConditionSheet.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.ConditionSheetSellShort:    //条件单开--卖出开仓
                        ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.ConditionSheetCloseOut:      //条件单开--卖出平仓
                        ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.ConditionSheetReverse:       //条件单开--反向
                        ChartConfigManager.ChartShowConfig.ConditionSheetReverse.LineThickness = lineThickness;      //线宽
                        break;
                    case ChartConfigEunm.TrendLatestPriceLineSetting:       //最新价线
                        ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.LineThickness = lineThickness;      //线宽
                        break;


                }

                // Runs after the switch for every tag that parsed, matched or not, so listeners
                // are told about the change only once the new value is already in ChartShowConfig.
                ChartConfigManager.ExecuteEvent(configType);//通知图表控件
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same flow as the thickness handler, but for the opacity double. A new line element that
        /// should be editable needs its own case added to each handler it is meant to respond to,
        /// since the three switches are kept separately.
        /// </summary>
        private void PaletteControl_OpacityChanged(ColorOpacityThicknessButton paletteControl, double opacity)
        {
            try
            {
                // Parsing happens inside the try, so a button with no Tag or with an unknown name
                // is ignored without any visible effect.
                ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), paletteControl.Tag.ToString());
                switch (configType)
                {
                    case ChartConfigEunm.Crosshairs:   //十字光标
                        // The opacity is stored as the raw double from the button; nothing here
                        // clamps it to a range.
                        ChartConfigManager.ChartShowConfig.Crosshairs.Opacity = opacity;
                        break;
                    case ChartConfigEunm.LatestMarkedPrice:  //最新标记价
                        ChartConfigManager.ChartShowConfig.LatestMarkedPrice.Opacity = opacity;
                        break;
                    case ChartConfigEunm.CloseingPrice:     //收盘价
                        ChartConfigManager.ChartShowConfig.CloseingPrice.Opacity = opacity;
                        break;
                    case ChartConfigEunm.PriceRiseLimit:   //涨停价
                        ChartConfigManager.ChartShowConfig.PriceRiseLimit.Opacity = opacity;
                        break;
                    case ChartConfigEunm.PriceDropLimit:   //跌停价
                        ChartConfigManager.ChartShowConfig.PriceDropLimit.Opacity = opacity;
                        break;
                    case ChartConfigEunm.TrendLine:   //趋势线工具
                        ChartConfigManager.ChartShowConfig.TrendLine.Opacity = opacity;
                        break;
                    case ChartConfigEunm.HanfingSingleLine:      //行权价
                        ChartConfigManager.ChartShowConfig.HanfingSingleLine.Opacity = opacity;
                        break;
                    case ChartConfigEunm.HanfingSingleLineSellShort:     //行权价--卖出开仓
                        ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.Opacity = opacity;
                        break;
                    case ChartConfigEunm.HanfingSingleLineCloseOut:       //行权价--卖出平仓
                        ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.Opacity = opacity;
                        break;
                    case ChartConfigEunm.OrderPriceLine:      //委单价格
                        ChartConfigManager.ChartShowConfig.OrderPriceLine.Opacity = opacity;
                        break;
                    case ChartConfigEunm.CostLine:      //成本价
                        ChartConfigManager.ChartShowConfig.CostLine.Opacity = opacity;
                        break;
                    case ChartConfigEunm.StopProfit:      //止盈价
                        ChartConfigManager.ChartShowConfig.StopProfit.Opacity = opacity;
                        break;
                    case ChartConfigEunm.StopLoss:      //止损价
                        ChartConfigManager.ChartShowConfig.StopLoss.Opacity = opacity;
                        break;
                    case ChartConfigEunm.ConditionSheet:      //条件单开--卖出开仓
                        ChartConfigManager.ChartShowConfig.ConditionSheet.Opacity = opacity;
                        break;
                    case ChartConfigEunm.ConditionSheetSellShort:     //条件单开--卖出开仓
                        ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.Opacity = opacity;
                        break;
                    case ChartConfigEunm.ConditionSheetCloseOut:    //条件单开--卖出平仓
                        ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.Opacity = opacity;
                        break;
                    case ChartConfigEunm.ConditionSheetReverse:     //条件单开--反向
                        ChartConfigManager.ChartShowConfig.ConditionSheetReverse.Opacity = opacity;
                        break;
                    case ChartConfigEunm.TrendLatestPriceLineSetting:   //趋势图最新价线
                        ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.Opacity = opacity;
                        break;
                }

                // Notifies even when configType fell through the switch without a matching case.
                ChartConfigManager.ExecuteEvent(configType);//通知图表控件
            }
            catch
            {
            }
        }
        #endregion
        #region LineSelectControl事件
        /// <summary>
        /// Receives the line style chosen on a LineTypeSelectButton as an int and stores it as
        /// LineType on the section named by the button's Tag. The int is passed through unchanged;
        /// its meaning belongs to whatever reads LineType from the config.
        /// </summary>
        private void LineSelectControl_SelectChanged(LineTypeSelectButton lineSelectControl, int lineType)
        {
            try
            {
                ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), lineSelectControl.Tag.ToString());
                // This switch has no TrendLine case, so a selector tagged TrendLine would store
                // nothing here while still sending the notification.
                switch (configType)
                {
                    case ChartConfigEunm.Crosshairs:           //十字光标
                        ChartConfigManager.ChartShowConfig.Crosshairs.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.LatestMarkedPrice:   //最新标记价
                        ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.CloseingPrice:      //收盘价
                        ChartConfigManager.ChartShowConfig.CloseingPrice.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.PriceRiseLimit:      //涨停价
                        ChartConfigManager.ChartShowConfig.PriceRiseLimit.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.PriceDropLimit:      //跌停价
                        ChartConfigManager.ChartShowConfig.PriceDropLimit.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.HanfingSingleLine:     //行权价
                        ChartConfigManager.ChartShowConfig.HanfingSingleLine.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.HanfingSingleLineSellShort:    //行权价--卖出开仓
                        ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.HanfingSingleLineCloseOut:      //行权价--卖出平仓
                        ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.OrderPriceLine:      //委单价格
                        ChartConfigManager.ChartShowConfig.OrderPriceLine.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.CostLine:      //成本价
                        ChartConfigManager.ChartShowConfig.CostLine.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.StopProfit:      //止盈价
                        ChartConfigManager.ChartShowConfig.StopProfit.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.StopLoss:      //止损价
                        ChartConfigManager.ChartShowConfig.StopLoss.LineType = lineType;
                        break;
                    case ChartConfigEunm.ConditionSheet:      //条件单开--卖出开仓
                        ChartConfigManager.ChartShowConfig.ConditionSheet.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.ConditionSheetSellShort:     //条件单开--卖出开仓
                        ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.ConditionSheetCloseOut:      //条件单开--卖出平仓
                        ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.LineType = lineType;    //实线虚线
                        break;
                    case ChartConfigEunm.ConditionSheetReverse:        //条件单开--反向
                        ChartConfigManager.ChartShowConfig.ConditionSheetReverse.LineType = lineType;    //实线虚线
                        break;

                    // KLineBaseLine is the one case that does not write a LineType. The chosen
                    // style goes into the baseline map inside KLineParameter as BaselineStyle, and
                    // the notification still carries KLineBaseLine.
                    case ChartConfigEunm.KLineBaseLine:

                            ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineStyle = lineType;        //在KLineParameter里面
                        break;

                    case ChartConfigEunm.TrendLatestPriceLineSetting:     //趋势图最新价线
                      ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.LineType = lineType;    //实线虚线
                        break;
                }

                // Called with the parsed tag whether or not a case matched.
                ChartConfigManager.ExecuteEvent(configType);//通知图表控件
            }
            catch
            {
            }
        }
        #endregion
        #region 选择框事件
        /// <summary>
        /// Shared selection handler for the panel's dropdowns. The ComboBox Tag holds a
        /// ChartConfigEunm name, optionally followed by a comma and a second field. Each
        /// ComboBoxItem's Tag holds the value to store. Numeric settings convert it with
        /// Convert.ToInt16, while font keys and price sources keep it as text.
        /// </summary>
        private void Combox_SelectChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The as cast gives null when the sender is not a ComboBox. The next line then
                // throws, and the catch ends the handler without notifying.
                ComboBox cbx = sender as ComboBox;
                // Only the part before the first comma picks the setting. For a Tag such as
                // "KLineRemoveLines,N", the enum value is KLineRemoveLines and N is read later as
                // realType.
                ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), cbx.Tag.ToString().Split(',')[0]);
                // SelectedItem is null when the selection is cleared, and is not a ComboBoxItem
                // when the items are bound data objects. In both cases cbi is null and the switch
                // is skipped.
                ComboBoxItem cbi = cbx.SelectedItem as ComboBoxItem;
                // When this test fails, no setting changes, but ExecuteEvent below still runs with
                // configType.
                if (cbi is ComboBoxItem && cbx.Tag != null)
                {
                    switch (configType)
                    {
                        case ChartConfigEunm.LatestMarkedPrice:   //最新标记价
                            // Convert.ToInt16 turns a string Tag such as "1" into 1 and a null Tag
                            // into 0. A non-numeric Tag throws and lands in the catch before
                            // anything is stored.
                            ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle = Convert.ToInt16(cbi.Tag);    //显示隐藏
                            // Style 0 hides the colour and line controls for this price, and 1
                            // shows them. Hidden keeps their layout space. Any other value leaves
                            // visibility as it was.
                            if (ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle == 0)
                            {
                                LatestMarkedPriceColor.Visibility = Visibility.Hidden;
                                LatestMarkedPriceLine.Visibility = Visibility.Hidden;
                            }
                            else if (ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle == 1)
                            {
                                LatestMarkedPriceColor.Visibility = Visibility.Visible;
                                LatestMarkedPriceLine.Visibility = Visibility.Visible;
                            }
                            break;                       
                        case ChartConfigEunm.CountDown:      //倒计时
                            // CountDown, CrossFloat and KLineGap only store the item's number,
                            // with no change to this panel.
                            ChartConfigManager.ChartShowConfig.CountDown.CountDownStyle = Convert.ToInt16(cbi.Tag);    //显示隐藏                                                  
                            break;
                        case ChartConfigEunm.CrossFloat:      //十字光标浮层
                            ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle = Convert.ToInt16(cbi.Tag);    //显示隐藏                                                  
                            break;
                        case ChartConfigEunm.KLineGap:      //K线的间隔
                            ChartConfigManager.ChartShowConfig.KLineGap.KLineGapStyle = Convert.ToInt16(cbi.Tag);    //空白处K线界面自适应
                            break;
                        case ChartConfigEunm.RiseAndFallMode:      //涨跌模式切换
                            // RiseAndFallMode and CallAuction are plain numbers stored directly on
                            // ChartShowConfig rather than in a sub-section.
                            ChartConfigManager.ChartShowConfig.RiseAndFallMode = Convert.ToInt16(cbi.Tag);
                            break;
                        case ChartConfigEunm.CallAuction:  //集合竞价系统
                            ChartConfigManager.ChartShowConfig.CallAuction = Convert.ToInt16(cbi.Tag);
                            break;
                        case ChartConfigEunm.KLineVerticalAxisCoordinates://K线纵坐标字体
                            // Both font settings keep the item Tag as a string key rather than
                            // converting it to a number.
                            ChartConfigManager.ChartShowConfig.VerticalAxisCoordinates.FontKey = cbi.Tag.ToString();
                            break;
                        case ChartConfigEunm.KLineHorizontalAxisCoordinates://K线横坐标字体
                            ChartConfigManager.ChartShowConfig.HorizontalAxisCoordinates.FontKey = cbi.Tag.ToString();
                            break;
                        case ChartConfigEunm.KLineSetting://坐标切换
                            // The coordinate mode is stored first, then the choice is reported and
                            // both axis dropdowns are refilled from the values saved for that
                            // mode. Each of the three modes therefore remembers its own left and
                            // right axis choice.
                            ChartConfigManager.ChartShowConfig.CoordinateSwitch = Convert.ToInt16(cbi.Tag);
                            if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 0)
                            {
                                // Reports the switch to normal coordinates before the axis
                                // dropdowns are refilled. The leading number and the remaining
                                // arguments are passed as they stand.
                                Weldalio.Sdk.BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "坐标切换", "普通坐标", "选择");
                                // Restores the axis choices saved under mode 0, which the
                                // KLineLeftAxisShow and KLineRightAxisShow cases below write while
                                // this mode is active.
                                this.LeftAxisCombobox.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.RealLeftAxisShow;
                                this.RightAxisCombobox.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.RealRightAxisShow;
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 1)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "坐标切换", "百分比坐标", "选择");
                                // Mode 1 restores the percentage-coordinate axis slots.
                                this.LeftAxisCombobox.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.PercentageLeftAxisShow;
                                this.RightAxisCombobox.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.PercentageRightAxisShow;
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 2)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "坐标切换", "对数坐标", "选择");
                                // Mode 2 restores the logarithm slots. Any other mode value is
                                // stored, but it leaves both dropdowns and the reporting
                                // untouched.
                                this.LeftAxisCombobox.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.LogarithmLeftAxisShow;
                                this.RightAxisCombobox.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.LogarithmRightAxisShow;
                            }
                            break;
                        case ChartConfigEunm.KLineMode:
                            // Modes 0 and 1 set the candle manager's drag mode to RightAlign, and
                            // every other value sets Continuous; for example, 2 gives Continuous.
                            // The drag mode is written straight to the CandleDataManager instance,
                            // in addition to the config.
                            ChartConfigManager.ChartShowConfig.KLineMode = Convert.ToInt16(cbi.Tag);
                            if(ChartConfigManager.ChartShowConfig.KLineMode==0 || ChartConfigManager.ChartShowConfig.KLineMode == 1)
                                CandleDataManager.GetInstance().KLineDragMode = CandleDragMode.RightAlign;
                            else
                                CandleDataManager.GetInstance().KLineDragMode = CandleDragMode.Continuous;
                            break;
                        case ChartConfigEunm.KLineRemoveLines:
                            // Reads the optional second Tag field. Without a comma, realType is
                            // empty and matches none of the branches, because an int's text form
                            // is never empty, so nothing is stored. The field is compared with the
                            // decimal text of an enum member's number, so the Tag must carry that
                            // number, not the member name.
                            string realType = cbx.Tag.ToString().Split(',').Length > 1 ? cbx.Tag.ToString().Split(',')[1] : "";

                            if (realType == ((int)ChartConfigEunm.LinearLine).ToString())
                            {
                                // LinearMap is shared. It receives LinearType when realType is
                                // LinearLine, and SourcePrice when realType is LineChart.
                                ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LinearType = cbi.Tag.ToString(); ;
                            }
                            else if (realType == ((int)ChartConfigEunm.AreaLine).ToString())
                            {
                                // The area and baseline maps each keep their own SourcePrice,
                                // chosen by realType.
                                ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.SourcePrice = cbi.Tag.ToString(); ;
                            }
                            else if (realType == ((int)ChartConfigEunm.BaseLine).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.SourcePrice = cbi.Tag.ToString(); ;
                            }
                            else if (realType == ((int)ChartConfigEunm.LineChart).ToString())
                            {
                                ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.SourcePrice = cbi.Tag.ToString(); ;
                            }

                            break;
                        // Stores the axis type, then reports 1, 2 or 0 with its own label. Other
                        // values are stored but not reported.
                        case ChartConfigEunm.TrendAxisMode: //分时图坐标类别：0普通坐标；1沪深涨停板坐标；2满占坐标
                            {
                                ChartConfigManager.ChartShowConfig.TrendAxisType = Convert.ToInt16(cbi.Tag);
                                if (ChartConfigManager.ChartShowConfig.TrendAxisType == 1)
                                {
                                    Weldalio.Sdk.BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "分时图坐标", "涨跌停坐标", "选择");
                                }
                                else if (ChartConfigManager.ChartShowConfig.TrendAxisType == 2)
                                {
                                    Weldalio.Sdk.BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "分时图坐标", "满占坐标", "选择");
                                }
                                else if (ChartConfigManager.ChartShowConfig.TrendAxisType == 0)
                                {
                                    Weldalio.Sdk.BratenorControl.SendActionAnywhere(25109, PageNames.QuotationPage, BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, BratenorBurying.None, null, "分时图坐标", "普通坐标", "选择");
                                }
                            }
                            break;
                        case ChartConfigEunm.KLinePositionSetting://纵坐标轴位置
                            // Position 0 shows both axis rows so the left and right axis dropdowns
                            // can be used. Positions 1, 2 and 3 hide both rows while keeping their
                            // space. Each of these four values passes its own label to
                            // SendActionWhenIsVisable. Any other value only updates the stored
                            // setting.
                            ChartConfigManager.ChartShowConfig.KLinePositionSetting = Convert.ToInt16(cbi.Tag);
                            if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 0)
                            {
                                this.LeftAxisRow.Visibility = Visibility.Visible;
                                this.RightAxisRow.Visibility = Visibility.Visible;
                                this.SendActionWhenIsVisable("图表设置", "纵坐标轴", "双侧");
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 1)
                            {
                                this.LeftAxisRow.Visibility = Visibility.Hidden;
                                this.RightAxisRow.Visibility = Visibility.Hidden;
                                this.SendActionWhenIsVisable("图表设置", "纵坐标轴", "左侧");
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 2)
                            {
                                this.LeftAxisRow.Visibility = Visibility.Hidden;
                                this.RightAxisRow.Visibility = Visibility.Hidden;
                                this.SendActionWhenIsVisable("图表设置", "纵坐标轴", "右侧");
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 3)
                            {
                                this.LeftAxisRow.Visibility = Visibility.Hidden;
                                this.RightAxisRow.Visibility = Visibility.Hidden;
                                this.SendActionWhenIsVisable("图表设置", "纵坐标轴", "不显示");
                            }
                            break;
                        case ChartConfigEunm.KLineLeftAxisShow://左轴
                            // Writes the choice into the slot of the coordinate mode in force.
                            // Changing the left axis under percentage coordinates therefore leaves
                            // the normal and logarithm choices alone. A CoordinateSwitch outside 0
                            // to 2 stores nothing but is still reported below.
                            if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 0)
                            {
                                ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.RealLeftAxisShow = Convert.ToInt16(cbi.Tag);
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 1)
                            {
                                ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.PercentageLeftAxisShow = Convert.ToInt16(cbi.Tag);
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 2)
                            {
                                ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.LogarithmLeftAxisShow = Convert.ToInt16(cbi.Tag);
                            }
                            // Reporting depends only on the item Tag: 0 is reported as the numeric
                            // view and 1 as percentage. Other values are not reported.
                            if (Convert.ToInt16(cbi.Tag) == 0)
                            {
                                this.SendActionWhenIsVisable("图表设置", "纵坐标轴", "左轴", "数值");
                            }
                            else if (Convert.ToInt16(cbi.Tag) == 1)
                            {
                                this.SendActionWhenIsVisable("图表设置", "纵坐标轴", "左轴", "百分比");
                            }                            
                            break;
                        case ChartConfigEunm.KLineRightAxisShow://右轴
                            // Mirrors the left axis case for the right axis slots. The
                            // KLineSetting case above reads these slots back when the coordinate
                            // mode changes.
                            if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 0)
                            {
                                ChartConfigManager.ChartShowConfig.KLineRightAxisShow.RealRightAxisShow = Convert.ToInt16(cbi.Tag);
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 1)
                            {
                                ChartConfigManager.ChartShowConfig.KLineRightAxisShow.PercentageRightAxisShow = Convert.ToInt16(cbi.Tag);
                            }
                            else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == 2)
                            {
                                ChartConfigManager.ChartShowConfig.KLineRightAxisShow.LogarithmRightAxisShow = Convert.ToInt16(cbi.Tag);
                            }
                            // As on the left axis, the item Tag alone decides which label is
                            // reported.
                            if (Convert.ToInt16(cbi.Tag) == 0)
                            {
                                this.SendActionWhenIsVisable("图表设置", "纵坐标轴", "右轴", "数值");
                            }
                            else if (Convert.ToInt16(cbi.Tag) == 1)
                            {
                                this.SendActionWhenIsVisable("图表设置", "纵坐标轴", "右轴", "百分比");
                            }                            
                            break;
                        case ChartConfigEunm.KLatestPriceLabelSetting://最新价标签
                            // Both label settings store the item's number as SizeStyle.
                            ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.SizeStyle = Convert.ToInt16(cbi.Tag);
                            break;
                        case ChartConfigEunm.KBuySellPriceLabelSetting://委买量卖价是否显示
                            ChartConfigManager.ChartShowConfig.BuySellLabelSetting.SizeStyle = Convert.ToInt16(cbi.Tag);                            
                            break;

                    }

                }

                // Called for every ComboBox whose Tag parsed, including when no item was selected
                // or when the case wrote nothing. Listeners can therefore receive a notification
                // with no accompanying change.
                ChartConfigManager.ExecuteEvent(configType);//通知图表控件
            }
            catch (Exception)
            { 
            
            }
        }
        #endregion

    }
}
