/*
 * Handles a click on a chart-setting check box in two steps. First it reloads the seven
 * period-level range combo boxes from the saved user configuration. Then it resynchronises the
 * clicked box with the shared chart display settings held by ChartConfigManager. The box's Tag has
 * two comma-separated parts: the first names a ChartConfigEunm member that picks the setting to
 * read, and the second, when it is "true", also fires that setting's event through
 * ChartConfigManager.ExecuteEvent. The handler detaches itself from the box's Click event while
 * the check state is written and reattaches afterwards; some settings also subscribe change
 * handlers or store the box in a field.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Flight.API;
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Common;
using Weldalio.Api.Quotes.Business;
using Weldalio.Api.Quotes.Event;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.UI;
using Weldalio.UI.Commands;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Newtonsoft.Json;
using Colors = System.Windows.Media.Colors;
using System.Timers;


namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ChartSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChartSettingControl : UserControl, IDisposable, INewThemeColorChangedInterface
    {
        
        /// <summary>
        /// Does not flip any setting itself. It reads back values already held in
        /// ChartConfigManager.ChartShowConfig and in the user configuration, so after the click the
        /// box shows whatever state is stored there.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The seven range boxes, from second level to year level, are refreshed on every
            // click, whichever check box was clicked. Each box's Tag is the identifier that is
            // matched against the saved dictionary keys below.
            List<CheckableCombobox> list = new List<CheckableCombobox>()
            {
                secondLevelCbb,
                minuteLevelCbb,
                dayLevelCbb,
                weekLevelCbb,
                monthLevelCbb,
                seasonLevelCbb,
                yearLevelCbb
            };
            foreach (CheckableCombobox checkableCombobox in list)
            {
                // The saved range list is read again on every pass. When nothing is stored yet,
                // the default "2" is applied to the current box and the loop moves to the next box.
                var str = Weldalio.Sdk.FuturePro.FlightCache.User.Configuration["ChartSetting-PanelId-RangeList"];
                // The same lookup gives the same null result for each box, so a missing entry sets
                // every box in the list to "2".
                if (str == null)
                {
                    checkableCombobox.SelectedValue = "2";
                }
                else
                {
                    // The stored string is JSON for a map from a text key to an integer. The
                    // integer becomes the box's selected value, written as text.
                    var dict = str.NewtonDeserializeObject<Dictionary<string, int>>();
                    foreach (var key in dict.Keys)
                    {
                        // Only the part after the first underscore is compared, so a key such as
                        // "p_7" matches a box whose Tag is "7". The first matching key wins
                        // because of the break. If no key matches, the box keeps its current
                        // selection.
                        if (checkableCombobox.Tag.ToString().Equals(key.ToString().Split('_')[1]) && !string.IsNullOrEmpty(key))
                        {
                            checkableCombobox.SelectedValue = dict[key].ToString();
                            break;
                        }
                    }
                }
            }
            // Takes the second comma-separated part of the sender's Tag. A Tag of
            // "CrosshairsStatus,true" gives isReset true, while "CrosshairsStatus,false" or any
            // other text in that position gives false. A Tag with no comma has no second part, so
            // the index lookup throws here, outside the try block below.
            var isReset = (sender as CheckBox).Tag.ToString().Split(',')[1] == "true";
            // Local function that does the per-box work. It captures isReset from the enclosing
            // call, so the reset decision comes from the clicked sender's Tag.
            void action(CheckBox cb)
            {
                // While this local function writes the box's check state, this handler is not
                // attached to the box. The reattach at the end still runs when parsing fails,
                // because the exception is caught inside.
                cb.Click -= CheckBox_Click;
                // A box without a Tag is left unchanged apart from the detach and reattach.
                if (cb.Tag != null)
                {
                    try
                    {
                        // The first comma-separated part must be the exact, case-sensitive name of
                        // a ChartConfigEunm member. For example, "CountDownStatus,false" sets the
                        // box from CountDown.CountDownStatus. An unknown name throws, and the
                        // empty catch leaves the box as it was and also skips the reset event.
                        var tagEnum = (ChartConfigEunm)(Enum.Parse(typeof(ChartConfigEunm), cb.Tag.ToString().Split(',')[0]));
                        // Each case copies one boolean from ChartShowConfig into IsChecked. Nested
                        // settings objects are read through their own status property, for example
                        // Crosshairs.CrosshairsStatus.
                        switch (tagEnum)
                        {
                            case ChartConfigEunm.MouseLeftControlCrosshairsShowOrHide:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.MouseLeftControlCrosshairsShowOrHide;
                                break;
                            case ChartConfigEunm.OpeningStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.OpeningStatus;
                                break;
                            case ChartConfigEunm.CrosshairsStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.Crosshairs.CrosshairsStatus;
                                break;
                            case ChartConfigEunm.LatestMarkedPriceStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStatus;
                                break;
                            case ChartConfigEunm.CloseingPriceStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CloseingPrice.CloseingPriceStatus;
                                break;
                            case ChartConfigEunm.PriceRiseLimitStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.PriceRiseLimit.PriceRiseLimitStatus;
                                break;
                            case ChartConfigEunm.PriceDropLimitStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.PriceDropLimit.PriceDropLimitStatus;
                                break;
                            case ChartConfigEunm.IsShowWareHighAndLow:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.WaveHighLow.IsShowWareHighAndLow;
                                break;
                            case ChartConfigEunm.SwapMonthMark:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.SwapMonthMark;
                                break;
                            case ChartConfigEunm.CountDownStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CountDown.CountDownStatus;
                                break;
                            case ChartConfigEunm.IsTimeAverageStatus:
                                // The time-average box is stored in the cbLTimeAverage field.
                                // TimeAverageStatusChanged is subscribed for this setting each
                                // time this case runs.
                                cbLTimeAverage = cb;
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.TimeAverageStatus;
                                ChartConfigManager.SubscribeChartConfigEvent(TimeAverageStatusChanged, ChartConfigEunm.IsTimeAverageStatus);
                                break;
                            case ChartConfigEunm.CrossFloatStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStatus;
                                break;
                            case ChartConfigEunm.KLineGapStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineGap.KLineGapStatus;
                                break;
                            case ChartConfigEunm.AutoRemberTrendLine:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.TrendLine.TrendLineStatus;
                                break;
                            case ChartConfigEunm.AutoRemberHangingSingleLine:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.HanfingSingleLine.HanfingSingleLineStatus;
                                break;
                            case ChartConfigEunm.AutoRemberHangingSingleLineSellShort:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.HanfingSingleLineStatus;
                                break;
                            case ChartConfigEunm.AutoRemberHangingSingleLineCloseOut:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.HanfingSingleLineStatus;
                                break;
                            case ChartConfigEunm.AutoRemberOrderLine:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.OrderPriceLine.OrderLineStatus;
                                break;
                            case ChartConfigEunm.AutoRemberCostLine:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CostLine.CostLineStatus;
                                break;
                            case ChartConfigEunm.AutoPostionWithStopProfitLine:
                                // For stop-profit, stop-loss and warning lines, the matching
                                // change handler is subscribed alongside reading the value. This
                                // happens every time the case is reached.
                                ChartConfigManager.SubscribeChartConfigEvent(StopProfitLineCheckedChanged, ChartConfigEunm.AutoPostionWithStopProfitLine);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.StopProfit.StopProfitStatus;
                                break;
                            case ChartConfigEunm.AutoPostionWithStopLossLine:
                                ChartConfigManager.SubscribeChartConfigEvent(StopLossLineCheckedChanged, ChartConfigEunm.AutoPostionWithStopLossLine);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.StopLoss.StopLossStatus;
                                break;
                            case ChartConfigEunm.SoulFlipCoordinate:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.CoordinateFlipStatus;
                                break;
                            case ChartConfigEunm.AutoLineWidth:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine.AutoLineWidth;
                                break;
                            case ChartConfigEunm.WarningLinesStatus:
                                ChartConfigManager.SubscribeChartConfigEvent(WarningLineCheckedChanged, ChartConfigEunm.WarningLinesStatus);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ShowWarningLine;
                                break;
                            case ChartConfigEunm.ConditionSheetStatus:
                                // All four condition-sheet variants subscribe the same
                                // ConditionLineCheckedChanged handler, each under its own enum
                                // member, and each reads a different ConditionSheet object.
                                ChartConfigManager.SubscribeChartConfigEvent(ConditionLineCheckedChanged, ChartConfigEunm.ConditionSheetStatus);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ConditionSheet.ConditionSheetStatus;
                                break;
                            case ChartConfigEunm.ConditionSheetSellShortStatus:
                                ChartConfigManager.SubscribeChartConfigEvent(ConditionLineCheckedChanged, ChartConfigEunm.ConditionSheetSellShortStatus);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.ConditionSheetStatus;
                                break;
                            case ChartConfigEunm.ConditionSheetCloseOutStatus:
                                ChartConfigManager.SubscribeChartConfigEvent(ConditionLineCheckedChanged, ChartConfigEunm.ConditionSheetCloseOutStatus);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.ConditionSheetStatus;
                                break;
                            case ChartConfigEunm.ConditionSheetReverseStatus:
                                ChartConfigManager.SubscribeChartConfigEvent(ConditionLineCheckedChanged, ChartConfigEunm.ConditionSheetReverseStatus);
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.ConditionSheetStatus;
                                break;
                            case ChartConfigEunm.MultipleTrendMemory:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.MultipleTrendMemory;
                                break;
                            case ChartConfigEunm.KLineZoomIndexMemory:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineZoomIndexMemory;
                                break;
                            case ChartConfigEunm.KLineDeputyAxisOverTurn:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineDeputyAxisOverTurn;
                                break;
                            case ChartConfigEunm.KLineSeparatorVisible:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineSeparatorVisible;
                                break;
                            case ChartConfigEunm.KLineHorSplitter:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineHorSplitter;
                                break;
                            case ChartConfigEunm.KLineWaterMarkVisible:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.KLineWaterMarkVisible;
                                break;
                            case ChartConfigEunm.IsTrendBSMarkEnabled:
                                {
                                    cb.IsChecked = ChartConfigManager.ChartShowConfig.IsTrendBSMarkEnabled;
                                    break;
                                }
                            case ChartConfigEunm.IsCandleBSMarkEnabled:
                                // The candle buy/sell mark setting is stored per broker account.
                                // It is read only when the login state is Logined and a main trade
                                // caller with a broker account exists; otherwise IsChecked keeps
                                // its previous value.
                                if (FlightCache.flightState == FlightState.Logined)
                                {
                                    if (TradeCallerManager.Main?.BrokerAccount != null)
                                    {
                                        // TryGetValue leaves the out variable false when the
                                        // account ID has no entry, so an account with no saved
                                        // switch shows the box unchecked.
                                        ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs
                                            .TryGetValue(TradeCallerManager.Main.BrokerAccount.AccountID,
                                                out var isCandleBSMarkEnabled);
                                        cb.IsChecked = isCandleBSMarkEnabled;
                                    }
                                }
                                break;
                            case ChartConfigEunm.OpenDrawlineCommunityWhenEnterDrawline:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.OpenCommunityWhenEnterDrawline;
                                break;
                            case ChartConfigEunm.IsShowKlineValueInfoPanel:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.IsShowIndicatorPanel;
                                break;
                            case ChartConfigEunm.LatestPriceLabelStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.LatestPriceLabelStatus;
                                break;
                            case ChartConfigEunm.BuySellLabelStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.BuySellLabelSetting.BuySellLabelStatus;
                                break;
                            case ChartConfigEunm.TrendLatestPriceFlashingStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.TrendLatestPriceFlashingStatus;
                                break;
                            case ChartConfigEunm.TrendPriceLineStatus:
                                cb.IsChecked = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.TrendPriceLineStatus;
                                break;
                            // These members are recognised but load no check box state here. For a
                            // Tag naming one of them, only the optional reset event below has any
                            // effect.
                            case ChartConfigEunm.IsShowCandleBody:
                                break;
                            case ChartConfigEunm.IsShowCandleSpliceLine:
                                break;
                            case ChartConfigEunm.IsShowCandleHighLowLine:
                                break;
                            case ChartConfigEunm.PriceIncrements:
                                break;
                            case ChartConfigEunm.IsShowCandle:
                                break;
                            case ChartConfigEunm.IsShowCandleRedLine:
                                break;
                            case ChartConfigEunm.IsShowCandleRedSolid:
                                break;
                            case ChartConfigEunm.IsShowCandleGreenLine:
                                break;
                            case ChartConfigEunm.IsShowCandleGreenSolid:
                                break;
                            case ChartConfigEunm.ChartUpLineComprehensiveConfig:
                                break;
                            case ChartConfigEunm.ChartDownLineComprehensiveConfig:
                                break;
                            case ChartConfigEunm.ChartTopXAxisComprehensiveConfig:
                                break;
                            case ChartConfigEunm.ChartBottomXAxisComprehensiveConfig:
                                break;
                            case ChartConfigEunm.AutoRemberRectangleLine:
                                break;
                            case ChartConfigEunm.AutoRemberTangencyCircleLine:
                                break;
                            case ChartConfigEunm.AutoRemberParallelogramLine:
                                break;
                            case ChartConfigEunm.AutoRemberVerticalLine:
                                break;
                            case ChartConfigEunm.AutoRemberHorizontalLine:
                                break;
                            case ChartConfigEunm.AutoPostionWithStopLine:
                                break;
                            case ChartConfigEunm.None:
                                break;
                        }
                        // Runs when the sender's Tag ended in "true", after the state has been
                        // loaded. Every case ends in a break, so any member that parsed, including
                        // None, reaches this line and raises its event through ChartConfigManager.
                        if (isReset) ChartConfigManager.ExecuteEvent(tagEnum);
                    }
                    catch { }
                }
                // Restores the subscription removed at the start of this local function, so the
                // next click on this box reaches the handler again.
                cb.Click += CheckBox_Click;
            }

            // action runs only when the sender is a CheckBox. The range boxes above are refreshed
            // before this check in any case.
            if (sender is CheckBox)
            {
                CheckBox cb = sender as CheckBox;
                action(cb);
            }
               
        }
    }
}
