/*
 * Handles clicks on chart-setting check boxes and colour palette buttons by writing the new value
 * into the shared ChartConfigManager.ChartShowConfig object, then raising
 * ChartConfigManager.ExecuteEvent with the setting kind that changed. Each control's Tag holds a
 * comma-separated string: the first part names a ChartConfigEunm member, and an optional second
 * part is a sub-index, either a period level for cross-period boxes or a buy/sell side for label
 * colours. Several toggles also report the click through BratenorControl with label strings and a
 * state word, and trade-line toggles call SetsingleTradeSettingEnable. Both handlers discard any
 * exception raised inside their try block, and when that happens ExecuteEvent is not raised.
 */
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;
namespace Weldalio.CompositeControl
{
    public partial class ChartSettingControl
    {
        /// <summary>
        /// Shared Click handler for the settings check boxes. It works out which setting to change
        /// from the sender's Tag, writes the box's checked state into ChartShowConfig, runs any
        /// extra tracking or UI work for that setting, and then notifies listeners through
        /// ChartConfigManager.ExecuteEvent.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The "as" cast returns null for a sender that is not a CheckBox. The Tag test below
            // is outside the try, so a null here is not caught by this method.
            CheckBox chk = sender as CheckBox;

            // A box with no Tag is ignored completely: nothing is written to the config and no
            // event is raised.
            if (chk.Tag != null)
            {
                // Every step inside this block runs under a catch-all. A bad Tag, a null IsChecked
                // or a throwing setter ends the handler silently, before ExecuteEvent is reached.
                try
                {
                    // Only the text before the first comma is parsed, so a Tag of
                    // "CrossPeriodLevelSelect,2" gives CrossPeriodLevelSelect. A name that is not
                    // a member of the enum makes Enum.Parse throw, and the catch turns that into a
                    // no-op.
                    ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), chk.Tag.ToString().Split(',')[0]);
                    // Reading .Value throws when IsChecked is null, as on a three-state box in its
                    // indeterminate state. The catch swallows that, so the click changes nothing.
                    bool isChecked = chk.IsChecked.Value;

                    // Each case writes isChecked into the matching ChartShowConfig property. Any
                    // extra work for that setting runs afterwards, and the single ExecuteEvent
                    // call after the switch always comes last.
                    switch (configType)
                    {
                        // Plain toggles like this one only store the flag. Any redraw is left to
                        // whatever listens to ExecuteEvent.
                        case ChartConfigEunm.MouseLeftControlCrosshairsShowOrHide: ChartConfigManager.ChartShowConfig.MouseLeftControlCrosshairsShowOrHide = isChecked; break;
                        case ChartConfigEunm.OpeningStatus: ChartConfigManager.ChartShowConfig.OpeningStatus = isChecked; break;
                        case ChartConfigEunm.CrosshairsStatus: ChartConfigManager.ChartShowConfig.Crosshairs.CrosshairsStatus = isChecked; break;
                        case ChartConfigEunm.LatestMarkedPriceStatus: ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStatus = isChecked; break;
                        case ChartConfigEunm.CloseingPriceStatus: ChartConfigManager.ChartShowConfig.CloseingPrice.CloseingPriceStatus = isChecked; break;
                        case ChartConfigEunm.PriceRiseLimitStatus: ChartConfigManager.ChartShowConfig.PriceRiseLimit.PriceRiseLimitStatus = isChecked; break;
                        case ChartConfigEunm.PriceDropLimitStatus: ChartConfigManager.ChartShowConfig.PriceDropLimit.PriceDropLimitStatus = isChecked; break;
                        // The property is set first and then read back to choose the tracking
                        // label. The branch therefore follows the stored value, which here is the
                        // same as isChecked.
                        case ChartConfigEunm.IsShowWareHighAndLow:
                            ChartConfigManager.ChartShowConfig.WaveHighLow.IsShowWareHighAndLow = isChecked;
                            // Both branches send the same action ID and label; only the final
                            // state word differs between checked and unchecked.
                            if (ChartConfigManager.ChartShowConfig.WaveHighLow.IsShowWareHighAndLow)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "波段高低价比较范围", "勾选");
                            }
                            else
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "波段高低价比较范围", "取消");
                            }
                            break;
                        // The config flag here is SwapMonthMark, not a property named after the
                        // enum member. The tracking follows the same set-then-report pattern as
                        // the case above.
                        case ChartConfigEunm.IsSwapMonthMark:
                            ChartConfigManager.ChartShowConfig.SwapMonthMark = isChecked;
                            if (ChartConfigManager.ChartShowConfig.SwapMonthMark)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "合约换月标注", "勾选");
                            }
                            else
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "合约换月标注", "取消");
                            }
                            break;
                        // CountDown is stored on a nested object, and its tracking uses a
                        // different pair of state words from the check/uncheck pair used by most
                        // other cases.
                        case ChartConfigEunm.CountDown:
                            ChartConfigManager.ChartShowConfig.CountDown.CountDownStatus = isChecked;
                            if (ChartConfigManager.ChartShowConfig.CountDown.CountDownStatus)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "K线倒计时", "开启");
                            }
                            else
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "K线倒计时", "关闭");
                            }
                            break;
                        // The cases from here to KLineGapStatus and TrendLineStatus only store the
                        // flag, with no tracking call.
                        case ChartConfigEunm.TimeAverageStatus: ChartConfigManager.ChartShowConfig.TimeAverageStatus = isChecked; break;
                        case ChartConfigEunm.CrossFloatStatus: ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStatus = isChecked; break;
                        case ChartConfigEunm.KLineGapStatus: ChartConfigManager.ChartShowConfig.KLineGap.KLineGapStatus = isChecked; break;
                        case ChartConfigEunm.TrendLineStatus: ChartConfigManager.ChartShowConfig.TrendLine.TrendLineStatus = isChecked; break;
                        // The enum member UpDownToTurn maps to CoordinateFlipStatus; the names
                        // differ, so search by the enum member when tracing this setting.
                        case ChartConfigEunm.UpDownToTurn: ChartConfigManager.ChartShowConfig.CoordinateFlipStatus = isChecked; break;
                        // Trade-related line toggles, from here through StopLossStatus and the
                        // four ConditionSheet cases, store the flag and then call
                        // SetsingleTradeSettingEnable with the same enum value and state.
                        case ChartConfigEunm.HanfingSingleLineStatus:
                            ChartConfigManager.ChartShowConfig.HanfingSingleLine.HanfingSingleLineStatus = isChecked;
                            // This call runs after the config write, so it sees the updated
                            // HanfingSingleLine state.
                            SetsingleTradeSettingEnable(ChartConfigEunm.HanfingSingleLineStatus, isChecked);
                            break;
                        // The sell-short and close-out variants each have their own config object,
                        // but each stores its flag in a property named HanfingSingleLineStatus.
                        case ChartConfigEunm.HanfingSingleLineSellShort:
                            ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.HanfingSingleLineStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.HanfingSingleLineSellShort, isChecked);
                            break;
                        case ChartConfigEunm.HanfingSingleLineCloseOut:
                            ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.HanfingSingleLineStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.HanfingSingleLineCloseOut, isChecked);
                            break;
                        // On the order price line object the flag property is named
                        // OrderLineStatus.
                        case ChartConfigEunm.OrderPriceLineStatus:
                            ChartConfigManager.ChartShowConfig.OrderPriceLine.OrderLineStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.OrderPriceLineStatus, isChecked);
                            break;
                        case ChartConfigEunm.CostLineStatus:
                            ChartConfigManager.ChartShowConfig.CostLine.CostLineStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.CostLineStatus, isChecked);
                            break;
                        case ChartConfigEunm.StopProfitStatus:
                            ChartConfigManager.ChartShowConfig.StopProfit.StopProfitStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.StopProfitStatus, isChecked);
                            break;
                        case ChartConfigEunm.StopLossStatus:
                            ChartConfigManager.ChartShowConfig.StopLoss.StopLossStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.StopLossStatus, isChecked);
                            break;
                        // This setting is nested under KLineParameter.AmericanLine and has no
                        // tracking or follow-up call.
                        case ChartConfigEunm.AmericanLineAutoLineWidth: ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine.AutoLineWidth = isChecked; break;
                        case ChartConfigEunm.ShowWarningLine: ChartConfigManager.ChartShowConfig.ShowWarningLine = isChecked; break;
                        // The four ConditionSheet variants (base, sell short, close out, reverse)
                        // each write ConditionSheetStatus on their own object and pass their own
                        // enum value on.
                        case ChartConfigEunm.ConditionSheetStatus:
                            ChartConfigManager.ChartShowConfig.ConditionSheet.ConditionSheetStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.ConditionSheetStatus, isChecked);
                            break;
                        case ChartConfigEunm.ConditionSheetSellShortStatus:
                            ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.ConditionSheetStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.ConditionSheetSellShortStatus, isChecked);
                            break;
                        case ChartConfigEunm.ConditionSheetCloseOutStatus:
                            ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.ConditionSheetStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.ConditionSheetCloseOutStatus, isChecked);
                            break;
                        case ChartConfigEunm.ConditionSheetReverseStatus:
                            ChartConfigManager.ChartShowConfig.ConditionSheetReverse.ConditionSheetStatus = isChecked;
                            SetsingleTradeSettingEnable(ChartConfigEunm.ConditionSheetReverseStatus, isChecked);
                            break;
                        // MultipleTrendMemory and KLineZoomIndexMemory are plain flags with no
                        // side calls.
                        case ChartConfigEunm.MultipleTrendMemory: ChartConfigManager.ChartShowConfig.MultipleTrendMemory = isChecked; break;
                        case ChartConfigEunm.KLineZoomIndexMemory: ChartConfigManager.ChartShowConfig.KLineZoomIndexMemory = isChecked; break;
                        // Unlike the other tracked cases, this one branches on the local
                        // isChecked, not on the stored property, and reports through
                        // SendActionAnywhere.
                        case ChartConfigEunm.KLineDeputyAxisOverTurn:
                            ChartConfigManager.ChartShowConfig.KLineDeputyAxisOverTurn = isChecked;
                            if (isChecked)
                            {
                                // SendActionAnywhere also takes the target page (QuotationPage), a
                                // BratenorBurying.BlackList argument and a null before the three
                                // label strings.
                                Sdk.BratenorControl.SendActionAnywhere((int)ModuleFunctionIDS.QuotationPage_CoordinateSetting_SubChartEscape, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.BlackList, null, "坐标翻转", "副图翻转", "勾选");
                            }
                            else
                            {
                                Sdk.BratenorControl.SendActionAnywhere((int)ModuleFunctionIDS.QuotationPage_CoordinateSetting_SubChartEscape, PageNames.QuotationPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.BlackList, null, "坐标翻转", "副图翻转", "取消勾选");
                            }
                            break;
                        // The separator, horizontal splitter and watermark cases all store the
                        // flag and report one of two state words for the matching label.
                        case ChartConfigEunm.KLineSeparatorVisible:
                            ChartConfigManager.ChartShowConfig.KLineSeparatorVisible = isChecked;
                            if (ChartConfigManager.ChartShowConfig.KLineSeparatorVisible)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "K线分隔线", "勾选");
                            }
                            else
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "K线分隔线", "取消勾选");
                            }
                            break;
                        case ChartConfigEunm.KLineHorSplitter:
                            ChartConfigManager.ChartShowConfig.KLineHorSplitter = isChecked;
                            if (ChartConfigManager.ChartShowConfig.KLineHorSplitter)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "K线横向分割线", "勾选");
                            }
                            else
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "K线横向分割线", "取消勾选");
                            }
                            break;
                        // The enum member is KLineWaterMarkSetting, but the stored property is
                        // KLineWaterMarkVisible.
                        case ChartConfigEunm.KLineWaterMarkSetting:
                            ChartConfigManager.ChartShowConfig.KLineWaterMarkVisible = isChecked;
                            if (ChartConfigManager.ChartShowConfig.KLineWaterMarkVisible)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "K线背景水印", "开启");
                            }
                            else
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "K线背景水印", "关闭");
                            }
                            break;
                        // The cross-period box is the only case whose Tag second part chooses
                        // which period group to change. Seven levels are handled: 0 second, 1
                        // minute, 2 day, 3 week, 4 month, 5 season, 6 year.
                        case ChartConfigEunm.CrossPeriodLevelSelect:
                            // This tracking call runs before the level is parsed, so it fires on
                            // every click of a cross-period box, whichever level it is and whether
                            // the box is checked or not.
                            Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_DrawLineCrossPeriodClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "画线", "跨周期范围");
                            // A Tag without a comma gives an empty level, which matches none of
                            // the branches. In that case only the tracking call above and
                            // ExecuteEvent take effect.
                            string level = chk.Tag.ToString().Split(',').Length > 1 ? chk.Tag.ToString().Split(',')[1] : "";
                            // The level is compared as text, so "0" matches but " 0" or "00" would
                            // not.
                            if (level == 0.ToString())
                            {
                                // The group flag and every period in the group are set to the same
                                // state, so the whole level is selected or cleared at once.
                                ChartConfigManager.ChartShowConfig.SecondLevelPeriods.IsChecked = isChecked;
                                // If the period list is empty, only the group flag changes.
                                foreach (var item in ChartConfigManager.ChartShowConfig.SecondLevelPeriods.CrossPeriodList)
                                {
                                    item.IsChecked = isChecked;
                                }
                                // When checked, the combo box item list is rebuilt from the period
                                // list. When unchecked, the items are set to false but the combo
                                // list is left as it was.
                                if (isChecked)
                                {
                                    // Clearing first stops items from being added twice when the
                                    // box is checked again. After the loop the combo lists exactly
                                    // the group's periods, in list order.
                                    secondLevelCbb.CustomItemsCollection.Clear();
                                    foreach (var item in ChartConfigManager.ChartShowConfig.SecondLevelPeriods.CrossPeriodList)
                                    {
                                        item.IsChecked = isChecked;
                                        secondLevelCbb.CustomItemsCollection.Add(item);
                                    }
                                }
                            }
                            else if (level == 1.ToString())
                            {
                                // Same pattern as level 0, for the minute group and
                                // minuteLevelCbb.
                                ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.IsChecked = isChecked;
                                foreach (var item in ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.CrossPeriodList)
                                {
                                    item.IsChecked = isChecked;
                                }
                                if (isChecked)
                                {
                                    minuteLevelCbb.CustomItemsCollection.Clear();
                                    foreach (var item in ChartConfigManager.ChartShowConfig.MinuteLevelPeriods.CrossPeriodList)
                                    {
                                        item.IsChecked = isChecked;
                                        minuteLevelCbb.CustomItemsCollection.Add(item);
                                    }
                                }
                            }
                            else if (level == 2.ToString())
                            {
                                // Same pattern for the day group and dayLevelCbb.
                                ChartConfigManager.ChartShowConfig.DayLevelPeriods.IsChecked = isChecked;
                                foreach (var item in ChartConfigManager.ChartShowConfig.DayLevelPeriods.CrossPeriodList)
                                {
                                    item.IsChecked = isChecked;
                                }
                                if (isChecked)
                                {
                                    dayLevelCbb.CustomItemsCollection.Clear();
                                    foreach (var item in ChartConfigManager.ChartShowConfig.DayLevelPeriods.CrossPeriodList)
                                    {
                                        item.IsChecked = isChecked;
                                        dayLevelCbb.CustomItemsCollection.Add(item);
                                    }
                                }
                            }
                            else if (level == 3.ToString())
                            {
                                // Same pattern for the week group and weekLevelCbb.
                                ChartConfigManager.ChartShowConfig.WeekLevelPeriods.IsChecked = isChecked;
                                foreach (var item in ChartConfigManager.ChartShowConfig.WeekLevelPeriods.CrossPeriodList)
                                {
                                    item.IsChecked = isChecked;
                                }
                                if (isChecked)
                                {
                                    weekLevelCbb.CustomItemsCollection.Clear();
                                    foreach (var item in ChartConfigManager.ChartShowConfig.WeekLevelPeriods.CrossPeriodList)
                                    {
                                        item.IsChecked = isChecked;
                                        weekLevelCbb.CustomItemsCollection.Add(item);
                                    }
                                }
                            }
                            else if (level == 4.ToString())
                            {
                                // Same pattern for the month group and monthLevelCbb.
                                ChartConfigManager.ChartShowConfig.MonthLevelPeriods.IsChecked = isChecked;
                                foreach (var item in ChartConfigManager.ChartShowConfig.MonthLevelPeriods.CrossPeriodList)
                                {
                                    item.IsChecked = isChecked;
                                }
                                if (isChecked)
                                {
                                    monthLevelCbb.CustomItemsCollection.Clear();
                                    foreach (var item in ChartConfigManager.ChartShowConfig.MonthLevelPeriods.CrossPeriodList)
                                    {
                                        item.IsChecked = isChecked;
                                        monthLevelCbb.CustomItemsCollection.Add(item);
                                    }
                                }
                            }
                            else if (level == 5.ToString())
                            {
                                // Same pattern for the season group and seasonLevelCbb.
                                ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.IsChecked = isChecked;
                                foreach (var item in ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.CrossPeriodList)
                                {
                                    item.IsChecked = isChecked;
                                }
                                if (isChecked)
                                {
                                    seasonLevelCbb.CustomItemsCollection.Clear();
                                    foreach (var item in ChartConfigManager.ChartShowConfig.SeasonLevelPeriods.CrossPeriodList)
                                    {
                                        item.IsChecked = isChecked;
                                        seasonLevelCbb.CustomItemsCollection.Add(item);
                                    }
                                }
                            }
                            else if (level == 6.ToString())
                            {
                                // Same pattern for the year group and yearLevelCbb. Any level
                                // above 6 falls through without changes.
                                ChartConfigManager.ChartShowConfig.YearLevelPeriods.IsChecked = isChecked;
                                foreach (var item in ChartConfigManager.ChartShowConfig.YearLevelPeriods.CrossPeriodList)
                                {
                                    item.IsChecked = isChecked;
                                }
                                if (isChecked)
                                {
                                    yearLevelCbb.CustomItemsCollection.Clear();
                                    foreach (var item in ChartConfigManager.ChartShowConfig.YearLevelPeriods.CrossPeriodList)
                                    {
                                        item.IsChecked = isChecked;
                                        yearLevelCbb.CustomItemsCollection.Add(item);
                                    }
                                }
                            }
                            // Control reaches ExecuteEvent with CrossPeriodLevelSelect whichever
                            // level branch ran, including none.
                            break;
                        // The trade-point mark toggle sends three label strings (section, item,
                        // state), where most other cases send two.
                        case ChartConfigEunm.IsTrendBSMarkEnabled:
                            ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled = isChecked;
                            if (ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "图表设置", "分时成交点标注", "勾选");
                            }
                            else
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "图表设置", "分时成交点标注", "取消");
                            }
                            break;
                        // This case does not write config here. OnCandleBSMarkCheckBoxClick
                        // receives the whole check box and handles it, and ExecuteEvent still
                        // fires afterwards.
                        case ChartConfigEunm.IsCandleBSMarkEnabled:
                            OnCandleBSMarkCheckBoxClick(chk);
                            break;
                        // Same three-label tracking pattern as the trade-point mark case above.
                        case ChartConfigEunm.OpenCommunityWhenEnterDrawline:
                            ChartConfigManager.ChartShowConfig.OpenCommunityWhenEnterDrawline = isChecked;
                            if (ChartConfigManager.ChartShowConfig.OpenCommunityWhenEnterDrawline)
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "图表设置", "进入画线则打开画线社区", "勾选");
                            }
                            else
                            {
                                Weldalio.Sdk.BratenorControl.SendActionInPage((int)ModuleFunctionIDS.BasicInfoPage_ContractSettlementPriceClick, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "图表设置", "进入画线则打开画线社区", "取消");
                            }
                            break;
                        // The last five cases read chk.IsChecked.Value again instead of using
                        // isChecked. The value is the same, and none of them sends tracking.
                        case ChartConfigEunm.IsShowIndicatorPanel: ChartConfigManager.ChartShowConfig.IsShowIndicatorPanel = chk.IsChecked.Value; break;
                        case ChartConfigEunm.LatestPriceLabelSetting: ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.LatestPriceLabelStatus = chk.IsChecked.Value; break;
                        case ChartConfigEunm.BuySellLabelSetting: ChartConfigManager.ChartShowConfig.BuySellLabelSetting.BuySellLabelStatus = chk.IsChecked.Value; break;
                        case ChartConfigEunm.IsTrendLatestPriceFlashingEnabled:ChartConfigManager.ChartShowConfig.TrendLatestPriceFlashingStatus= chk.IsChecked.Value; break;
                        case ChartConfigEunm.TrendLatestPriceLine: ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.TrendPriceLineStatus = chk.IsChecked.Value; break;
                        // Enum members with no case here still reach ExecuteEvent, so a new member
                        // raises the event without writing any config until a case is added.
                        default:
                            break;
                    }
                    // Runs only after the switch finishes without throwing, so listeners always
                    // see the config already updated for configType.
                    ChartConfigManager.ExecuteEvent(configType);
                }
                catch { }
            }
        }

        /// <summary>
        /// Called when a palette button's brush changes. It stores the new brush key on the config
        /// object named by the button's Tag, then raises ExecuteEvent with the same enum value the
        /// matching check box uses, so both controls of one setting notify through one kind.
        /// </summary>
        private void PaletteControl_BrushKeyChanged(ColorOpacityThicknessButton paletteControl, string brushKey)
        {
            // Unlike the check box handler, the null Tag case is inside the try here: a missing
            // Tag throws in ToString, the exception is discarded, and no event is raised.
            try
            {
                // The Tag format is the same as for check boxes: the enum name first, then an
                // optional sub-index after a comma.
                ChartConfigEunm configType = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), paletteControl.Tag.ToString().Split(',')[0]);

                // The cases mirror the check box cases that have a colour. Each one replaces that
                // object's BrushKey with the string passed in, with no check on its content.
                switch (configType)
                {
                    // Only these enum members have a colour. Plain flags such as OpeningStatus
                    // fall to default, which stores nothing but still raises ExecuteEvent.
                    case ChartConfigEunm.CrosshairsStatus: ChartConfigManager.ChartShowConfig.Crosshairs.BrushKey = brushKey; break;
                    case ChartConfigEunm.LatestMarkedPriceStatus: ChartConfigManager.ChartShowConfig.LatestMarkedPrice.BrushKey = brushKey; break;
                    case ChartConfigEunm.CloseingPriceStatus: ChartConfigManager.ChartShowConfig.CloseingPrice.BrushKey = brushKey; break;
                    case ChartConfigEunm.PriceRiseLimitStatus: ChartConfigManager.ChartShowConfig.PriceRiseLimit.BrushKey = brushKey; break;
                    case ChartConfigEunm.PriceDropLimitStatus: ChartConfigManager.ChartShowConfig.PriceDropLimit.BrushKey = brushKey; break;
                    case ChartConfigEunm.TrendLineStatus: ChartConfigManager.ChartShowConfig.TrendLine.BrushKey = brushKey; break;
                    case ChartConfigEunm.HanfingSingleLineStatus: ChartConfigManager.ChartShowConfig.HanfingSingleLine.BrushKey = brushKey; break;
                    case ChartConfigEunm.HanfingSingleLineSellShort: ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.BrushKey = brushKey; break;
                    case ChartConfigEunm.HanfingSingleLineCloseOut: ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.BrushKey = brushKey; break;
                    case ChartConfigEunm.OrderPriceLineStatus: ChartConfigManager.ChartShowConfig.OrderPriceLine.BrushKey = brushKey; break;
                    case ChartConfigEunm.CostLineStatus: ChartConfigManager.ChartShowConfig.CostLine.BrushKey = brushKey; break;
                    case ChartConfigEunm.StopProfitStatus: ChartConfigManager.ChartShowConfig.StopProfit.BrushKey = brushKey; break;
                    case ChartConfigEunm.StopLossStatus: ChartConfigManager.ChartShowConfig.StopLoss.BrushKey = brushKey; break;
                    case ChartConfigEunm.ConditionSheetStatus: ChartConfigManager.ChartShowConfig.ConditionSheet.BrushKey = brushKey; break;
                    case ChartConfigEunm.ConditionSheetSellShortStatus: ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.BrushKey = brushKey; break;
                    case ChartConfigEunm.ConditionSheetCloseOutStatus: ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.BrushKey = brushKey; break;
                    case ChartConfigEunm.ConditionSheetReverseStatus: ChartConfigManager.ChartShowConfig.ConditionSheetReverse.BrushKey = brushKey; break;
                    case ChartConfigEunm.LatestPriceLabelSetting: ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.BrushKey = brushKey; break;
                    // The buy/sell label has two colours, so the Tag's second part picks which
                    // brush is set.
                    case ChartConfigEunm.BuySellLabelSetting:
                        // With no second part the level is empty, neither brush changes, and
                        // ExecuteEvent still fires for BuySellLabelSetting.
                        string level = paletteControl.Tag.ToString().Split(',').Length > 1 ? paletteControl.Tag.ToString().Split(',')[1] : "";
                        // "0" sets the buy colour and "1" sets the sell colour; any other value
                        // changes nothing.
                        if (level == 0.ToString())
                        {
                            ChartConfigManager.ChartShowConfig.BuySellLabelSetting.BuyBrushKey = brushKey;
                        }
                        else if (level == 1.ToString())
                        {
                            ChartConfigManager.ChartShowConfig.BuySellLabelSetting.SellBrushKey = brushKey;
                        }
                        break;
                    // TrendLatestPriceLine has its own BrushKey on TrendLatestPriceLineSetting,
                    // separate from LatestPriceLabelSetting above.
                    case ChartConfigEunm.TrendLatestPriceLine: ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.BrushKey = brushKey; break;
                    default:
                        break;
                }
                // Raised after the brush key is stored, so a listener redrawing for configType
                // reads the new colour.
                ChartConfigManager.ExecuteEvent(configType);
            }
            catch { }
        }
    }
}
