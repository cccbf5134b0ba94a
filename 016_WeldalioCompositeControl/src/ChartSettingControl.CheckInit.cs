/*
 * Brings the settings panel's checkboxes and palette controls into line with the values held in
 * ChartConfigManager.ChartShowConfig. Both methods work the same way: they find their controls
 * once below `setting` and cache the list in a field, then read each control's Tag, take the text
 * before the first comma as a ChartConfigEunm name, and copy the matching stored value into the
 * control. Each control's change handlers are detached before the copy and attached again
 * afterwards, so every call leaves exactly one subscription per handler. With isReset true,
 * ChartConfigManager.ExecuteEvent is also raised for each parsed key, so other listeners of that
 * setting refresh as well.
 */
using Flight.API;
using Flight.Base;
using Flight.Sdk;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using FlightState = Weldalio.Sdk.FuturePro.FlightState;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ChartSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChartSettingControl : UserControl, IDisposable
    {
        /// <summary>
        /// 初始化Checkbox控件
        /// </summary>
        private void InitCheckControl(bool isReset = false)
        {

            // The search runs only while the cache is null or empty. If it finds no checkboxes,
            // the list stays empty and the next call searches again.
            if (_listChk == null || _listChk.Count == 0)
            {
                // The field is passed by ref so the helper can fill or replace the cached list
                // from the children of `setting`.
                Helpers.FindChildControl(setting, ref _listChk);
            }
            // The null-conditional makes the call do nothing if the list is still null after the
            // search.
            _listChk?.ForEach(cb =>
            {
                //全局设置里面Checkbox和参数面板里初始化给Ischecked赋值不太一样，先取消监听，在重新监听
                cb.Click -= CheckBox_Click;
                // Checkboxes without a Tag get no value. They still pass through the detach and
                // reattach of CheckBox_Click below, so they remain clickable.
                if (cb.Tag != null)
                {
                    // Enum.Parse throws when the Tag text is not a ChartConfigEunm name, and the
                    // case bodies can throw on a missing config object. The empty catch skips the
                    // rest of that checkbox, including the ExecuteEvent call, and moves on to the
                    // next one. CheckBox_Click is still reattached afterwards.
                    try
                    {
                        //在此手动初始化一些事件
                        ChartConfigEunm configEunm = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), cb.Tag.ToString().Split(',')[0]);
                        // Example: a Tag of "Crosshairs,xyz" splits to "Crosshairs", which parses
                        // to ChartConfigEunm.Crosshairs. Enum.Parse is called without ignoreCase,
                        // so the name must match the enum member's case exactly.
                        switch (configEunm)
                        {
                            // Plain flags on ChartShowConfig map directly to IsChecked. Settings
                            // that also carry colour and line options are read from a nested
                            // object's status flag instead, as in the cases that follow.
                            case ChartConfigEunm.MouseLeftControlCrosshairsShowOrHide:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.MouseLeftControlCrosshairsShowOrHide;
                                break;
                            case ChartConfigEunm.OpeningStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.OpeningStatus;
                                break;

                            // Crosshairs keeps its on/off state in a nested object. The same
                            // object's BrushKey, LineThickness and Opacity are loaded into the
                            // palette control by InitPaletteControl.
                            case ChartConfigEunm.Crosshairs:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.Crosshairs.CrosshairsStatus;
                                break;
                            case ChartConfigEunm.LatestMarkedPrice:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStatus;
                                break;
                            case ChartConfigEunm.CloseingPrice:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CloseingPrice.CloseingPriceStatus;
                                break;
                            case ChartConfigEunm.PriceRiseLimit:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.PriceRiseLimit.PriceRiseLimitStatus;
                                break;
                            case ChartConfigEunm.PriceDropLimit:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.PriceDropLimit.PriceDropLimitStatus;
                                break;
                            // The flag read here is IsShowWareHighAndLow on the WaveHighLow
                            // object. There is no WaveHighLowStatus property to read.
                            case ChartConfigEunm.WaveHighLow:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.WaveHighLow.IsShowWareHighAndLow;
                                break;
                            case ChartConfigEunm.SwapMonthMark:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.SwapMonthMark;
                                break;

                            case ChartConfigEunm.CountDown:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CountDown.CountDownStatus;
                                break;
                            // The TimeAverage checkbox is also stored in cbLTimeAverage, so
                            // TimeAverageStatusChanged can reach that checkbox later. This case
                            // subscribes to ChartConfigManager on every call to this method.
                            case ChartConfigEunm.TimeAverage:
                                cbLTimeAverage = cb;
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.TimeAverageStatus;
                                ChartConfigManager.SubscribeChartConfigEvent(TimeAverageStatusChanged, ChartConfigEunm.TimeAverage);
                                break;
                            case ChartConfigEunm.CrossFloat:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStatus;
                                break;
                            case ChartConfigEunm.KLineGap:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineGap.KLineGapStatus;
                                break;

                            case ChartConfigEunm.TrendLine:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.TrendLine.TrendLineStatus;
                                break;

                            // The three Hanfing variants each read a property named
                            // HanfingSingleLineStatus, each on its own config object. A new
                            // variant needs its own case here and its own case in
                            // InitPaletteControl.
                            case ChartConfigEunm.HanfingSingleLine:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.HanfingSingleLine.HanfingSingleLineStatus;
                                break;

                            case ChartConfigEunm.HanfingSingleLineSellShort:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.HanfingSingleLineStatus;
                                break;

                            case ChartConfigEunm.HanfingSingleLineCloseOut:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.HanfingSingleLineStatus;
                                break;

                            // OrderPriceLine reads OrderLineStatus. The property name differs from
                            // the enum name.
                            case ChartConfigEunm.OrderPriceLine:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.OrderPriceLine.OrderLineStatus;
                                break;

                            case ChartConfigEunm.CostLine:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CostLine.CostLineStatus;
                                break;

                            // The stop-profit and stop-loss cases register their
                            // ChartConfigManager handler before setting IsChecked, which is the
                            // reverse of the TimeAverage case. Their values come from the
                            // StopProfit and StopLoss objects.
                            case ChartConfigEunm.StopProfitLine:
                                ChartConfigManager.SubscribeChartConfigEvent(StopProfitLineCheckedChanged, ChartConfigEunm.StopProfitLine);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.StopProfit.StopProfitStatus;
                                break;
                            case ChartConfigEunm.StopLossLine:
                                ChartConfigManager.SubscribeChartConfigEvent(StopLossLineCheckedChanged, ChartConfigEunm.StopLossLine);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.StopLoss.StopLossStatus;
                                break;
                            case ChartConfigEunm.CoordinateFlip:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CoordinateFlipStatus;
                                break;
                            // ZoomImitationQuote reads its state from AutoLineWidth, found at
                            // KLineParameter.AmericanLine, not from a property named after the
                            // enum.
                            case ChartConfigEunm.ZoomImitationQuote:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine.AutoLineWidth;
                                break;

                            // ShowWarningLine is a plain flag. Its handler,
                            // WarningLineCheckedChanged, is subscribed under the same key.
                            case ChartConfigEunm.ShowWarningLine:
                                ChartConfigManager.SubscribeChartConfigEvent(WarningLineCheckedChanged, ChartConfigEunm.ShowWarningLine);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ShowWarningLine;
                                break;
                            // All four condition-sheet keys register the same
                            // ConditionLineCheckedChanged handler, each under its own key. Each
                            // reads ConditionSheetStatus from its own config object.
                            case ChartConfigEunm.ConditionSheet:
                                ChartConfigManager.SubscribeChartConfigEvent(ConditionLineCheckedChanged, ChartConfigEunm.ConditionSheet);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ConditionSheet.ConditionSheetStatus;
                                break;
                            case ChartConfigEunm.ConditionSheetSellShort:
                                ChartConfigManager.SubscribeChartConfigEvent(ConditionLineCheckedChanged, ChartConfigEunm.ConditionSheetSellShort);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.ConditionSheetStatus;
                                break;
                            case ChartConfigEunm.ConditionSheetCloseOut:
                                ChartConfigManager.SubscribeChartConfigEvent(ConditionLineCheckedChanged, ChartConfigEunm.ConditionSheetCloseOut);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.ConditionSheetStatus;
                                break;
                            case ChartConfigEunm.ConditionSheetReverse:
                                ChartConfigManager.SubscribeChartConfigEvent(ConditionLineCheckedChanged, ChartConfigEunm.ConditionSheetReverse);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.ConditionSheetStatus;
                                break;
                            // The memory and layout flags below are read directly as booleans from
                            // ChartShowConfig.
                            case ChartConfigEunm.MultipleTrendMemory:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.MultipleTrendMemory;
                                break;
                            case ChartConfigEunm.KLineZoomIndexMemory:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineZoomIndexMemory;
                                break;

                            case ChartConfigEunm.KLineDeputyAxisOverTurn:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineDeputyAxisOverTurn;
                                break;
                            // ChartAutoLayout, AnimateEffect, IndicatorToolTipStatus,
                            // L2InValidMark and L2WhiteList leave IsChecked as it is. A reset
                            // still raises ExecuteEvent for these keys, because that call comes
                            // after the switch.
                            case ChartConfigEunm.ChartAutoLayout:
                                break;
                            case ChartConfigEunm.KLineSeparatorVisible:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineSeparatorVisible;
                                break;
                            case ChartConfigEunm.KLineHorSplitter:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineHorSplitter;
                                break;
                            case ChartConfigEunm.AnimateEffect:
                                break;
                            case ChartConfigEunm.KLineWaterMarkVisible:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineWaterMarkVisible;
                                break;
                            case ChartConfigEunm.IndicatorToolTipStatus:
                                break;
                            case ChartConfigEunm.L2InValidMark:
                                break;
                            case ChartConfigEunm.L2WhiteList:
                                break;

                            // The trend buy/sell mark uses a single global flag. The candle mark
                            // in the next case is stored per account.
                            case ChartConfigEunm.TrendBS:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled;
                                break;

                            // CandleBSMarkSwitchs is keyed by the main broker account's AccountID.
                            // The checkbox is updated only when the login state is Logined and a
                            // main broker account exists. In any other state, IsChecked keeps
                            // whatever value it already had.
                            case ChartConfigEunm.CandleBS:
                                if (Weldalio.Sdk.FuturePro.FlightCache.flightState == FlightState.Logined)
                                {
                                    if (TradeCallerManager.Main?.BrokerAccount != null)
                                    {
                                        // When the account has no entry, TryGetValue sets isShow
                                        // to false, so the checkbox is shown unchecked. Example:
                                        // with no saved entry for account "A1", the checkbox is
                                        // cleared.
                                        ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs.TryGetValue(TradeCallerManager.Main.BrokerAccount.AccountID, out bool isShow);
                                        cb.IsChecked = isShow;
                                    }
                                }
                                break;

                            case ChartConfigEunm.OpenCommunityWhenEnterDrawline:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.OpenCommunityWhenEnterDrawline;
                                break;
                            case ChartConfigEunm.IsShowIndicatorPanel:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.IsShowIndicatorPanel;
                                break;
                            // The price-label and buy/sell-label settings read a status flag from
                            // their own nested setting objects.
                            case ChartConfigEunm.LatestPriceLabel:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.LatestPriceLabelStatus;
                                break;
                            case ChartConfigEunm.BuySellLabel:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.BuySellLabelSetting.BuySellLabelStatus;
                                break;
                            case ChartConfigEunm.TrendPriceLabelFlashingStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.TrendLatestPriceFlashingStatus;
                                break;
                            // TrendPriceLineLabel reads its status from
                            // TrendLatestPriceLineSetting. That object also supplies the palette
                            // values in InitPaletteControl.
                            case ChartConfigEunm.TrendPriceLineLabel:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.TrendPriceLineStatus;
                                break;
                            // A tag that parses to a key with no case here leaves IsChecked
                            // unchanged. It can still trigger ExecuteEvent when isReset is true.
                            default:
                                break;
                        }
                        //注册全局事件，保证注册该事件的UI控件状态正确（全局设置界面的开关）
                        if (isReset)
                        {
                            // This runs only after IsChecked has been set, so listeners that read
                            // the checkbox or the config see the value that was just loaded. It
                            // runs only for checkboxes whose Tag parsed without an exception.
                            ChartConfigManager.ExecuteEvent(configEunm);
                        }
                    }
                    catch
                    {

                    }
                }
                // Paired with the removal at the top of the lambda. Repeated calls therefore keep
                // one CheckBox_Click subscription per checkbox instead of adding another each
                // time.
                cb.Click += CheckBox_Click;
            });
        }

        /// <summary>
        /// 初始化调色盘样式
        /// </summary>
        private void InitPaletteControl(bool isReset = false)
        {
            // The palette list is cached the same way as the checkbox list. It is searched again
            // only while it is null or empty.
            if (_paletteControls == null || _paletteControls.Count == 0)
            {
                // As with the checkboxes, the field is passed by ref so the helper can fill or
                // replace the cached palette list.
                Helpers.FindChildControl(setting, ref _paletteControls);
            }
            // If the search leaves the list null, nothing in it is updated or subscribed.
            _paletteControls?.ForEach(pc =>
            {
                // All three change handlers are removed before BrushKey, LineThickness and
                // BrushOpacity are assigned, and are added back at the end. The assignments
                // therefore run with the handlers detached, and repeated calls do not stack
                // subscriptions.
                pc.BrushKeyChangedEvent -= PaletteControl_BrushKeyChanged;
                pc.OpacityChangedEvent -= PaletteControl_OpacityChanged;
                pc.LineThicknessChangedEvent -= PaletteControl_LineThicknessChanged;

                // Untagged palette controls are not loaded, but their three handlers are still
                // reattached below.
                if (pc.Tag != null)
                {
                    // As in the checkbox loop, a Tag whose first segment is not a ChartConfigEunm
                    // name throws in Enum.Parse. The empty catch skips that control's values and
                    // its reset event.
                    try
                    {
                        //在此手动初始化一些事件
                        ChartConfigEunm configEunm = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), pc.Tag.ToString().Split(',')[0]);
                        // Each case copies three values from one config object: BrushKey,
                        // LineThickness, and Opacity into BrushOpacity. Only keys that have line
                        // styling appear here, and toggles such as CountDown fall to default.
                        switch (configEunm)
                        {
                            case ChartConfigEunm.Crosshairs:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.Crosshairs.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.Crosshairs.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.Crosshairs.Opacity;
                                break;
                            case ChartConfigEunm.LatestMarkedPrice:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.Opacity;
                                break;
                            case ChartConfigEunm.CloseingPrice:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.CloseingPrice.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.CloseingPrice.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.CloseingPrice.Opacity;
                                break;
                            case ChartConfigEunm.PriceRiseLimit:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.PriceRiseLimit.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.PriceRiseLimit.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.PriceRiseLimit.Opacity;
                                break;
                            case ChartConfigEunm.PriceDropLimit:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.PriceDropLimit.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.PriceDropLimit.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.PriceDropLimit.Opacity;
                                break;
                            case ChartConfigEunm.TrendLine:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.TrendLine.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.TrendLine.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.TrendLine.Opacity;
                                break;

                            // The three Hanfing variants each read from their own config object,
                            // matching the keys used for their checkboxes.
                            case ChartConfigEunm.HanfingSingleLine:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.HanfingSingleLine.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.HanfingSingleLine.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.HanfingSingleLine.Opacity;
                                break;
                            case ChartConfigEunm.HanfingSingleLineSellShort:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.Opacity;
                                break;
                            case ChartConfigEunm.HanfingSingleLineCloseOut:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.Opacity;
                                break;

                            case ChartConfigEunm.OrderPriceLine:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.OrderPriceLine.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.OrderPriceLine.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.OrderPriceLine.Opacity;
                                break;

                            case ChartConfigEunm.CostLine:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.CostLine.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.CostLine.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.CostLine.Opacity;
                                break;
                            // The enum keys StopProfitLine and StopLossLine map to the config
                            // objects StopProfit and StopLoss.
                            case ChartConfigEunm.StopProfitLine:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.StopProfit.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.StopProfit.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.StopProfit.Opacity;
                                break;
                            case ChartConfigEunm.StopLossLine:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.StopLoss.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.StopLoss.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.StopLoss.Opacity;
                                break;
                            // The four condition-sheet variants each load colour, thickness and
                            // opacity from their own objects, and share no palette values.
                            case ChartConfigEunm.ConditionSheet:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.ConditionSheet.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.ConditionSheet.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.ConditionSheet.Opacity;
                                break;
                            case ChartConfigEunm.ConditionSheetSellShort:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.Opacity;
                                break;
                            case ChartConfigEunm.ConditionSheetCloseOut:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.Opacity;
                                break;
                            case ChartConfigEunm.ConditionSheetReverse:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.Opacity;
                                break;
                            // The trend price-line palette reads from TrendLatestPriceLineSetting,
                            // the same object that supplies the TrendPriceLineLabel checkbox
                            // state.
                            case ChartConfigEunm.TrendPriceLineLabel:
                                pc.BrushKey = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.BrushKey;
                                pc.LineThickness = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.LineThickness;
                                pc.BrushOpacity = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.Opacity;
                                break;
                            // Keys without a case leave the palette control's current BrushKey,
                            // LineThickness and BrushOpacity unchanged.
                            default:
                                break;
                        }
                        //注册全局事件，保证注册该事件的UI控件状态正确（全局设置界面的开关）
                        if (isReset)
                        {
                            // When resetting, this raises the key's global event after the palette
                            // values are loaded. Where a checkbox shares the same key, such as
                            // Crosshairs, a reset that also runs InitCheckControl raises the event
                            // once from each method.
                            ChartConfigManager.ExecuteEvent(configEunm);
                        }
                    }
                    catch
                    {

                    }
                }
                // The handlers are reattached for every palette control, tagged or not, after the
                // stored values have been loaded.
                pc.BrushKeyChangedEvent += PaletteControl_BrushKeyChanged;
                pc.OpacityChangedEvent += PaletteControl_OpacityChanged;
                pc.LineThicknessChangedEvent += PaletteControl_LineThicknessChanged;
            });
        }
    }



}
