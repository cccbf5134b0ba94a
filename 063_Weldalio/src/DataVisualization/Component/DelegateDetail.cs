/*
 * Draws horizontal order-volume bars at bid and ask prices in the right quarter of a trend chart's
 * plot area, each bar scaled against the largest volume. DoRequest picks the source from
 * ChartConfig's DelegateType: Off clears the bars, Standard builds them from 5 or 10 quote levels
 * (10 with a Level2 passport), and any other type builds them from the 500-rank bid/ask data. Each
 * source is loaded once by a request and then kept current by push subscriptions. Their handlers
 * update _levelData or _cacheData under _locker and redraw through the WPF dispatcher. A separate
 * stop_brand request and subscription sets _isBidding, and while it is true the request and push
 * paths plot nothing. Bars appear only after WindowVisibleChanged has built the visual and
 * PlotAreaChanged has sized _drawingArea, and DoRequest stops all earlier subscriptions before it
 * starts new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Chart function of type Delegate; the host feeds it events through OnNotifyCustomizedEvent,
    /// and it also reloads itself on DelegateReplotEvent.
    /// </summary>
    public class DelegateDetail : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public bool IsNeedReverseNotify { get; set; } = true;
        /// <summary>
        /// Events handled by OnNotifyCustomizedEvent; the ChartlinesAdded and ChartlinesRemoved
        /// cases there are not in this list and do nothing.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.PriceScaleChanged,
            EventType.PlotAreaChanged,
            EventType.SecurityChanged,
            EventType.WindowVisibleChanged,
            EventType.ChartFunctionActivated,
            EventType.CloseOrders,
            EventType.ReplotAll,
            EventType.MouseEnter,
        };

        public ComponentType componentType => ComponentType.Delegate;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// Returns a new empty list on every call; the quotes this component uses are requested
        /// directly from NewProtocol.DataCenter below.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        /// <summary>
        /// Set by WindowVisibleChanged; PlotLine draws nothing while it is false.
        /// </summary>
        private bool MainChartVisible { get; set; }

        /// <summary>
        /// Starts as BadSecurity, so PlotLine and Request500Order do nothing until a
        /// SecurityChanged event supplies a real security.
        /// </summary>
        private Security CurrentSecurity { get; set; } = Weldalio.Core.Security.BadSecurity;
        /// <summary>
        /// Right quarter of the plot area, recomputed on PlotAreaChanged; while its width or height
        /// is zero PlotLine draws nothing.
        /// </summary>
        private Rect _drawingArea;

        /// <summary>
        /// Created in InitVisual and shown as the popup content; InitConfig passes each new config
        /// to it.
        /// </summary>
        private OrdersInfo _currentInfo;
        private readonly BlurryUserControl _popupContent = new();

        /// <summary>
        /// Five-level layout: indexes 0–4 are bid prices, 5–9 ask prices, and 10–19 the matching
        /// counts, so the count for the price at index i sits at i + 10. RequestStandardMode relies
        /// on this pairing.
        /// </summary>
        private readonly List<QuoteField> _normalFields = new List<QuoteField>()
        {
            QuoteFields.bid_price_1,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_price_5,
            QuoteFields.ask_price_1,
            QuoteFields.ask_price_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_price_5,
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.ask_count_1,
            QuoteFields.ask_count_2,
            QuoteFields.ask_count_3,
            QuoteFields.ask_count_4,
            QuoteFields.ask_count_5,
        };

        /// <summary>
        /// Ten-level layout with the same shape: 20 prices, then 20 counts, with the count for
        /// index i at i + 20. PushJobPushed reads pushes through this list in both 5-level and
        /// 10-level mode.
        /// </summary>
        private readonly List<QuoteField> _tenFields = new List<QuoteField>()
        {
            QuoteFields.bid_price_1,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_price_5,
            QuoteFields.bid_price_6,
            QuoteFields.bid_price_7,
            QuoteFields.bid_price_8,
            QuoteFields.bid_price_9,
            QuoteFields.bid_price_10,
            QuoteFields.ask_price_1,
            QuoteFields.ask_price_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_price_5,
            QuoteFields.ask_price_6,
            QuoteFields.ask_price_7,
            QuoteFields.ask_price_8,
            QuoteFields.ask_price_9,
            QuoteFields.ask_price_10,
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.bid_count_6,
            QuoteFields.bid_count_7,
            QuoteFields.bid_count_8,
            QuoteFields.bid_count_9,
            QuoteFields.bid_count_10,
            QuoteFields.ask_count_1,
            QuoteFields.ask_count_2,
            QuoteFields.ask_count_3,
            QuoteFields.ask_count_4,
            QuoteFields.ask_count_5,
            QuoteFields.ask_count_6,
            QuoteFields.ask_count_7,
            QuoteFields.ask_count_8,
            QuoteFields.ask_count_9,
            QuoteFields.ask_count_10,
        };

        /// <summary>
        /// Single field whose string value is cut to two characters and passed to IsBidding.
        /// </summary>
        private readonly List<QuoteField> _stopField = new List<QuoteField>()
        {
            QuoteFields.stop_brand
        };

        /// <summary>
        /// All live subscriptions; DoRequest and ResetData stop and clear them, while
        /// RemoveComponent only stops them.
        /// </summary>
        private readonly List<DataPushJob> _pushJobs = new();
        /// <summary>
        /// Visual holding one line per drawn bar; PlotLine refills ListLineParameter and calls
        /// DoPlot on every redraw.
        /// </summary>
        private readonly StraightLineVisual _volVisual = new();

        /// <summary>
        /// Popup that InitVisual fills with _popupContent; HidePopup and RemoveComponent close it.
        /// </summary>
        private readonly WeldalioPopUp _globalTip = new WeldalioPopUp()
            {StaysOpen = true, IsOpen = false, PopupAnimation = PopupAnimation.Fade, Height = 90};

        private DelegateConfig _currentConfig = null;
        /// <summary>
        /// Falls back to a fresh default DelegateConfig when InitConfig has not found a parameter
        /// to build one from.
        /// </summary>
        private DelegateConfig CurrentConfig => _currentConfig ??= new DelegateConfig();

        /// <summary>
        /// Written by the stop_brand request and push handler and read by the quote push handlers
        /// on other threads, hence volatile; while true the request and push paths plot nothing.
        /// </summary>
        private volatile bool _isBidding = false;
        /// <summary>
        /// Per-field level entries for Standard mode, keyed by QuoteField. Request500Order and
        /// ResetData set it to null, which makes PushJobPushed drop its pushes.
        /// </summary>
        private LevelDelegateStatistics _levelData = new LevelDelegateStatistics();

        private bool IsInit { get; set; }
        /// <summary>
        /// Last Y-axis range seen on PriceScaleChanged; a redraw happens only when this range
        /// moves.
        /// </summary>
        private double _begin = 0;
        private double _end = 0;
        /// <summary>
        /// Last full statistics. They are redrawn on scale or area changes and updated in place by
        /// PushJobPushed2, and are null after ResetData or a failed Standard request.
        /// </summary>
        private FullDelegateStatistics _cacheData = null;
        /// <summary>
        /// Guards _levelData and _cacheData, and the PlotLine calls that read _cacheData, across
        /// the push threads and the UI thread.
        /// </summary>
        private readonly object _locker = new object();

        public DelegateDetail()
        {
            // Subscribes for the life of the object; each DelegateReplotEvent runs
            // OnDelegateReplot.
            AggregatorInstance.EventAggregator.Subscribe<DelegateReplotEvent>(OnDelegateReplot);
        }


        /// <summary>
        /// Without a Level2 passport, a global Manual DelegateType is set back to Standard; other
        /// types, and users with Level2, are left unchanged.
        /// </summary>
        private static void ResetToDefault()
        {
            if (!NewProtocol.CurrentToken.AuthPassport.IsLevel2() &&
                ChartConfig.Instance.ChartOperation.DelegateType == DelegateType.Manual)
            {
                ChartConfig.Instance.ChartOperation.DelegateType = DelegateType.Standard;
            }
        }


        /// <summary>
        /// Full reload: stops subscriptions and clears caches, reloads the indicator config, then
        /// requests data for the current mode again. It is async void, so the event publisher does
        /// not wait for the request.
        /// </summary>
        private async void OnDelegateReplot(DelegateReplotEvent argEvent)
        {
            ResetData();
            InitConfig();
            await DoRequest();
        }

        /// <summary>
        /// Builds _currentConfig from the selected TrendDelegatePack scheme for the trend period.
        /// The first parameter becomes ParamsInfo, and lines named MainBuy, MainSell, BigBuy and
        /// BigSell fill BrushInfo. If the lookup fails or the scheme has no parameter, the previous
        /// config stays.
        /// </summary>
        private void InitConfig()
        {
            if (Singleton<IndicatorParamterManager>.GetInstance()
                .GetIndicatorConfigParamtersByKey(IndicatorKeys.TrendDelegatePack, Periods.trend,
                    out var indicatorConfigParametersInfo, false))
            {
                var configIndicatorParamter = indicatorConfigParametersInfo
                    .GetIndicatorConfigParamter(Periods.trend);

                var currentIndicator = configIndicatorParamter.IndicatorSchemeCollections.FirstOrDefault(it =>
                    it.SchemeId == configIndicatorParamter.SelectedSchemeID);

                // Keyed by display name, so two lines with the same name would make ToDictionary
                // throw.
                var lines
                    = currentIndicator.IndicatorParamter.LineInfoList
                        .ToDictionary(it => it.DisplayName, it => it);

                var param = currentIndicator.IndicatorParamter.ParamList.FirstOrDefault();

                if (param is not null)
                {
                    // The selected scheme ID is cast straight to the enum, so scheme IDs must
                    // match OrderDisplayType values.
                    var displayType = (OrderDisplayType) configIndicatorParamter.SelectedSchemeID;
                    var brushInfo = new BrushInfo();
                    // Only names present in the scheme are set; missing ones keep whatever new
                    // BrushInfo() holds.
                    if (lines.TryGetValue(nameof(BrushInfo.MainBuy), out var mainBuy))
                    {
                        brushInfo.MainBuy = mainBuy;
                    }

                    if (lines.TryGetValue(nameof(BrushInfo.MainSell), out var mainSell))
                    {
                        brushInfo.MainSell = mainSell;
                    }

                    if (lines.TryGetValue(nameof(BrushInfo.BigBuy), out var bigBuy))
                    {
                        brushInfo.BigBuy = bigBuy;
                    }

                    if (lines.TryGetValue(nameof(BrushInfo.BigSell), out var bigSell))
                    {
                        brushInfo.BigSell = bigSell;
                    }

                    _currentConfig = new DelegateConfig
                    {
                        DisplayType = displayType,
                        ParamsInfo = param,
                        BrushInfo = brushInfo
                    };
                    // _currentInfo exists only after InitVisual, which creates it before calling
                    // this method; an earlier call leaves it for InitVisual to apply.
                    _currentInfo?.ResetConfig(_currentConfig);
                }
            }
        }

        /// <summary>
        /// Reads the current stop_brand value to set _isBidding, then subscribes to its changes.
        /// The security is captured first and compared again after the await, so a reply that
        /// arrives after a security change leaves _isBidding untouched. The subscription is added
        /// even when the reply has no value.
        /// </summary>
        private async Task DoRequestState()
        {
            var security = CurrentSecurity;
            var rsp = await NewProtocol.DataCenter.RequestRealtimeV2(security, _stopField);
            var repData = new RealtimeReplyData(rsp);
            // Reset runs only after RealtimeReplyData has been built from the response.
            rsp.Reset();
            if (security.Equals(CurrentSecurity) &&
                repData.data.TryGetValue(security, out var snap) &&
                snap.TryGetValue(QuoteFields.stop_brand, out var stateValue))
            {
                var state = stateValue.ValueAsString();
                if (state.Length >= 2)
                {
                    // Keep at most two characters, because IsBidding compares two-character codes.
                    state = state[..2];
                }

                _isBidding = IsBidding(security, state);
            }

            SubscribeStopBrand(security);
        }

        private void SubscribeStopBrand(Security security)
        {
            var jobStop = NewProtocol.DataCenter.SubscribeRealtimeV2(security,
                _stopField);
            jobStop.Pushed += PushStop;
            _pushJobs.Add(jobStop);
        }

        /// <summary>
        /// Push handler for stop_brand. It applies the same truncation and IsBidding check as
        /// DoRequestState, but only when the push has an entry for the security current at that
        /// moment. Nothing is redrawn here; the next quote push or request applies the new flag.
        /// </summary>
        private void PushStop(DataPushJob pushJob, DataResponse dataResponse)
        {
            var rspV2 = dataResponse as DataResponseV2;
            // Keyed by security, so pushes that do not include the current security are ignored.
            var changeFields =
                rspV2!.AsPushChanged();
            var sec = CurrentSecurity;
            if (changeFields.ContainsKey(sec))
            {
                var snap = new GenericSubscribePushData(rspV2, _stopField).find_data_by_security(sec);
                if (snap.TryGetValue(QuoteFields.stop_brand, out var bd)
                    && bd.TryValueAsString(out var state))
                {
                    if (state.Length >= 2)
                    {
                        state = state[..2];
                    }

                    _isBidding = IsBidding(sec, state);
                }
            }
        }

        /// <summary>
        /// Decides from the market and the code. Shanghai stocks count as bidding for "C1" or any
        /// code starting with "U", and Shenzhen stocks for "O0" or any code starting with "C". Any
        /// other market, and an empty or null code, count as not bidding. For example, "C2" gives
        /// true for Shenzhen and false for Shanghai.
        /// </summary>
        private static bool IsBidding(Security sec, string state)
        {
            if (string.IsNullOrEmpty(state))
            {
                return false;
            }

            // State is non-empty here, so this is its first character.
            var value2 = state[..Math.Min(1, state.Length)];
            if (sec.Market.IsOneOfShanghaiStock())
            {
                return state == "C1" || value2 == "U";
            }
            else if (sec.Market.IsOneOfShenzhenStock())
            {
                return state == "O0" || value2 == "C";
            }

            return false;
        }

        /// <summary>
        /// Entry point for a fresh load. Earlier subscriptions are stopped and dropped first so
        /// their handlers stop writing to the caches. The stop_brand state is then awaited so
        /// _isBidding is known before the first draw.
        /// </summary>
        private async Task DoRequest()
        {
            $"DoRequest {ChartConfig.Instance.ChartOperation.DelegateType}".Prompt();
            _pushJobs.Stop();
            _pushJobs.Clear();
            var security = CurrentSecurity;
            $"DoRequest {security}".Prompt();
            await DoRequestState();
            // Off clears, Standard uses the 5- or 10-level quotes, and Manual or any other value
            // uses the 500-rank data.
            switch (ChartConfig.Instance.ChartOperation.DelegateType)
            {
                case DelegateType.Off:
                    // ResetData also stops the stop_brand subscription that DoRequestState just
                    // added, so nothing keeps pushing in Off mode.
                    ResetData();
                    PlotLine(null);
                    break;
                case DelegateType.Standard:
                {
                    await RequestStandardMode(security);
                    break;
                }
                default:
                    await RequestDraw();
                    break;
            }
        }

        /// <summary>
        /// Standard mode: one realtime request for the level prices and counts. These become
        /// per-field entries (_levelData) and per-price buy/sell maps (_cacheData), which are drawn
        /// and then kept current by SubscribeRealtime.
        /// </summary>
        private async Task RequestStandardMode(Security security)
        {
            // Level2 passports get 10 levels per side and others get 5; this choice also picks the
            // field list.
            var level = NewProtocol.CurrentToken.AuthPassport.IsLevel2() ? 10 : 5;

            var fields = level == 10 ? _tenFields : _normalFields;
            var rsp = await NewProtocol.DataCenter.RequestRealtimeV2(security, fields);
            var repData = new RealtimeReplyData(rsp);
            rsp.Reset();
            var snap = repData.data;
            var levelDelegateStatistics = new LevelDelegateStatistics();
            // Number format for the price keys; two prices that format the same way collide as one
            // key.
            var digit = DataProvider.trendDataCollection.GetDigit();
            try
            {
                // The reply is dropped if the security changed during the await or has no entry
                // for it; the finally block still subscribes.
                if (!security.Equals(CurrentSecurity) || !snap.TryGetValue(security, out var dict))
                {
                    PlotLine(null);
                    return;
                }

                var buyData = new Dictionary<string, PriceDelegate>();
                var sellData = new Dictionary<string, PriceDelegate>();
                var overallData = new Dictionary<string, PriceDelegate>();
                // Starts at int.MinValue, so it stays there if no level has a valid price.
                var maxValue = int.MinValue;
                var sameList = new List<string>();
                // len is the number of price fields: 10 for 5 levels and 20 for 10. For i = 3 in
                // 5-level mode, the price is bid_price_4 and the count at i + 10 is bid_count_4.
                for (int i = 0, len = level * 2; i < len; i++)
                {
                    // Skips any index whose price or paired count would fall outside the list;
                    // with the two lists above, no index is skipped.
                    if (i >= fields.Count || i + len >= fields.Count)
                    {
                        continue;
                    }

                    var field = fields[i];
                    if (dict.TryGetValue(fields[i], out var priceV) && priceV is double priceDouble)
                    {
                        if (!double.IsNaN(priceDouble))
                        {
                            var priceKey = priceDouble.ToString(digit);
                            // A missing or non-double count becomes 0, and a double count is
                            // truncated to int.
                            var amountV = (dict.TryGetValue(fields[i + len], out var numV) && numV is double numDouble)
                                ? (int) numDouble
                                : 0;
                            var item = new PriceDelegate
                            {
                                OrderAmounts = new List<int>()
                                {
                                    amountV,
                                },
                                TotalAmountV2 = amountV,
                                BiggerThan = -1,
                                PriceFormatted = priceKey,
                                Field = field,
                            };
                            // The first occurrence of a key stays in overallData, and any repeat,
                            // such as a bid and an ask that format to the same key, makes the
                            // whole reply fail below.
                            if (!overallData.ContainsKey(priceKey))
                            {
                                overallData[priceKey] = item;
                            }
                            else
                            {
                                sameList.Add(priceKey);
                            }

                            // The first level entries are bids and the rest are asks, following
                            // the field order of the list.
                            item.Direction = (i < level) ? OrderDirection.Bid : OrderDirection.Ask;
                            if (i >= level)
                            {
                                // Clones go into the buy and sell maps, so they are separate
                                // objects from the entry kept in levelDelegateStatistics.Data.
                                sellData[priceKey] = (PriceDelegate) item.Clone();
                            }
                            else
                            {
                                buyData[priceKey] = (PriceDelegate) item.Clone();
                            }

                            maxValue = Math.Max(amountV, maxValue);

                            // Per-field entry that PushJobPushed later updates by field.
                            levelDelegateStatistics.Data[field] = item;
                            continue;
                        }
                    }

                    // Levels with no valid price still get a placeholder with direction and field,
                    // so a later push for that field has an entry to update.
                    levelDelegateStatistics.Data[field] = new PriceDelegate()
                    {
                        BiggerThan = -1,
                        Direction = (i < level) ? OrderDirection.Bid : OrderDirection.Ask,
                        Field = field
                    };
                }

                // Any repeated price rejects the whole reply; the catch below clears the bars and
                // _cacheData.
                if (sameList.Any())
                {
                    throw new Exception($"价格重复: {JsonSerializer.Serialize(sameList)}");
                }

                levelDelegateStatistics.MaxValue = maxValue;
                var fullDelegateStatistics = new FullDelegateStatistics()
                {
                    BuyData = buyData,
                    SellData = sellData,
                    MaxValue = maxValue
                };
                // Both caches are swapped together with the draw under the lock, so the push
                // handlers see both old or both new.
                lock (_locker)
                {
                    _levelData = levelDelegateStatistics;
                    _cacheData = fullDelegateStatistics;
                    // While bidding, the caches are filled but nothing is drawn.
                    PlotLine(_isBidding ? null : fullDelegateStatistics);
                }
            }
            catch (Exception e)
            {
                $"DoRequest StandardMode error: {e.Message}".Info();
                PlotLine(null);
                // On failure, _levelData still takes the entries built so far, so later pushes can
                // rebuild _cacheData from it; _cacheData itself is cleared.
                lock (_locker)
                {
                    _levelData = levelDelegateStatistics;
                    _cacheData = null;
                }
            }
            finally
            {
                // Runs on every path, including the early return for a changed security.
                SubscribeRealtime(security, fields);
            }
        }

        private void SubscribeRealtime(Security security, List<QuoteField> fields)
        {
            var job = NewProtocol.DataCenter.SubscribeRealtimeV2(security, fields);
            job.Pushed += PushJobPushed;
            _pushJobs.Add(job);
        }

        /// <summary>
        /// Standard-mode push handler, called off the UI thread. It copies _levelData under the
        /// lock and writes new prices and counts into the copy by field. It then rebuilds the
        /// buy/sell maps and the maximum from the copy, and on the UI thread swaps it in and
        /// redraws.
        /// </summary>
        private void PushJobPushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            if (_isBidding)
            {
                // Invoke blocks until the UI thread has cleared the bars at Render priority.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    PlotLine(null);
                }, DispatcherPriority.Render);
                return;
            }

            LevelDelegateStatistics currentData;
            lock (_locker)
            {
                // Null outside Standard mode or after ResetData, so late pushes are dropped.
                if (_levelData is null)
                {
                    return;
                }

                // Updates go to the object returned by Copy; _levelData is reassigned only after
                // the whole push has been applied.
                currentData = _levelData.Copy();
            }

            var digit = DataProvider.trendDataCollection.GetDigit();
            var rspV2 = dataResponse as DataResponseV2;
            var changeFields =
                rspV2!.AsPushChanged();
            var sec = CurrentSecurity;
            if (!changeFields.ContainsKey(sec))
            {
                return;
            }

            // Read through _tenFields even in 5-level mode; fields beyond level 5 find no entry in
            // currentData.Data and are skipped.
            var snap = new GenericSubscribePushData(rspV2, _tenFields).find_data_by_security(sec);
            try
            {
                // Indexes 0–19 are the 20 price fields and the paired count is at i + 20. For
                // example, ask_price_2 is at 11 and ask_count_2 at 31.
                for (int i = 0; i < 20; i++)
                {
                    if (snap.TryGetValue(_tenFields[i], out var priceV) && priceV is double priceDouble)
                    {
                        if (!double.IsNaN(priceDouble))
                        {
                            // Only fields already present are updated; a price that is missing or
                            // NaN in the push leaves its entry as it was.
                            if (currentData.Data.TryGetValue(_tenFields[i], out var ret))
                            {
                                var priceKey = priceDouble.ToString(digit);
                                var amountV = (snap.TryGetValue(_tenFields[i + 20], out var numV) &&
                                               numV is double numDouble)
                                    ? (int) numDouble
                                    : 0;
                                ret.TotalAmountV2 = amountV;
                                ret.PriceFormatted = priceKey;
                            }
                        }
                    }
                }

                // Maximum over all entries, including placeholders; Max throws on an empty Data,
                // which the catch logs.
                var maxValue = currentData.Data.Values.Max(it => it.TotalAmountV2);
                // Entries with a zero Price or zero count are left out. Keys are formatted prices,
                // so two entries with the same key would make ToDictionary throw into the catch.
                var buyData = currentData.Data
                    .Where(it => it.Value.Price != 0 && it.Value.TotalAmountV2 != 0 &&
                                 it.Value.Direction == OrderDirection.Bid)
                    .ToDictionary(it => it.Value.PriceFormatted, it => (PriceDelegate) it.Value.Clone());
                var sellData = currentData.Data
                    .Where(it => it.Value.Price != 0 && it.Value.TotalAmountV2 != 0 &&
                                 it.Value.Direction == OrderDirection.Ask)
                    .ToDictionary(it => it.Value.PriceFormatted, it => (PriceDelegate) it.Value.Clone());
                var data = new FullDelegateStatistics()
                {
                    BuyData = buyData,
                    SellData = sellData,
                    MaxValue = maxValue
                };
                // The lock is taken inside the dispatcher call and not held across Invoke.
                // UI-thread handlers take the same lock, so holding it while waiting on the
                // dispatcher could deadlock.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    lock (_locker)
                    {
                        _levelData = currentData;
                        _cacheData = data;
                        PlotLine(data);
                    }
                }, DispatcherPriority.Render);
            }
            catch (Exception e)
            {
                $"PushJobPushed error: {e.Message}".Info();
            }
        }

        /// <summary>
        /// Path for DelegateType values other than Off and Standard; the returned statistics are
        /// discarded.
        /// </summary>
        private async Task RequestDraw()
        {
            await Request500Order();
        }

        /// <summary>
        /// Stops and drops every subscription, then clears both caches so the quote push handlers
        /// find nothing to update.
        /// </summary>
        private void ResetData()
        {
            _pushJobs.Stop();
            _pushJobs.Clear();
            lock (_locker)
            {
                _cacheData = null;
                _levelData = null;
            }
        }

        /// <summary>
        /// Dispatches host events. SecurityChanged only resets and stores the security; data is
        /// requested on ChartFunctionActivated or DelegateReplotEvent. It is async void, so the
        /// host does not wait for DoRequest.
        /// </summary>
        public async void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.SecurityChanged:
                    ResetData();
                    // A missing or wrong-typed argument falls back to BadSecurity, which blocks
                    // drawing.
                    CurrentSecurity = (e as SecurityChangedArgs)?.NewSecurity ?? Weldalio.Core.Security.BadSecurity;
                    break;
                case EventType.WindowVisibleChanged:
                    MainChartVisible = (e as IsVisibleChangedArgs)?.IsVisible ?? false;
                    if (MainChartVisible)
                    {
                        // InitVisual does its work only once; later visibility changes only update
                        // the flag.
                        InitVisual();
                    }

                    break;
                case EventType.ChartFunctionActivated:
                    await DoRequest();
                    break;
                case EventType.PriceScaleChanged:
                    // Redraw only when the visible Y range moved, since each bar's position comes
                    // from mapping its price to a Y coordinate.
                    if (DataProvider.trendDataCollection.GetYAxis().GetRange(out var bt, out var et))
                    {
                        if (Math.Abs(bt - _begin) < double.Epsilon &&
                            Math.Abs(et - _end) < double.Epsilon)
                        {
                            break;
                        }

                        _begin = bt;
                        _end = et;
                        lock (_locker)
                        {
                            PlotLine(_cacheData);
                        }
                    }

                    break;
                case EventType.PlotAreaChanged:
                    // The drawing area is the right quarter of the plot area at full height. For
                    // example, X = 10, width 800 and height 400 give left 610 and width 200.
                    var rect = Containers.GetPlotAreaData().GetPlotArea();
                    var changed = false;
                    var left = rect.Size.Width * (1 - 0.25) + rect.Location.X;
                    if (Math.Abs(_drawingArea.Left - left) > double.Epsilon)
                    {
                        // The top edge is taken from the plot area only when the left edge
                        // changes.
                        _drawingArea.Location = new Point(left, rect.Location.Y);
                        changed = true;
                    }

                    if (Math.Abs(_drawingArea.Width - (rect.Size.Width / 4)) > double.Epsilon)
                    {
                        _drawingArea.Width = rect.Size.Width / 4;
                        changed = true;
                    }

                    if (Math.Abs(_drawingArea.Height - rect.Height) > double.Epsilon)
                    {
                        _drawingArea.Height = rect.Height;
                        changed = true;
                    }

                    // Redraw only when a dimension actually changed.
                    if (changed)
                    {
                        lock (_locker)
                        {
                            PlotLine(_cacheData);
                        }
                    }

                    break;
                // Stops the data and hides the popup; the bars already drawn stay until the next
                // PlotLine.
                case EventType.CloseOrders:
                    ResetData();
                    HidePopup();
                    break;
                case EventType.MouseEnter:
                    break;
                case EventType.ChartlinesAdded:
                    break;
                case EventType.ChartlinesRemoved:
                    break;
            }
        }

        private void HidePopup()
        {
            _globalTip.IsOpen = false;
        }

        /// <summary>
        /// Runs once (IsInit). It applies the DelegateType fallback, styles the popup and creates
        /// OrdersInfo before InitConfig so the loaded config reaches it. Last, it adds _volVisual
        /// to the chart containers, which must happen before any PlotLine output can show.
        /// </summary>
        private void InitVisual()
        {
            if (IsInit)
            {
                return;
            }

            ResetToDefault();

            _popupContent.SetBackgroundKey(
                SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F1, OpacityKeys.Opacity7));
            _popupContent.BorderThickness = new System.Windows.Thickness(1);
            _popupContent.SetBorderBrushKey(BrushKeys.L1);

            _currentInfo = new OrdersInfo();
            InitConfig();
            _popupContent.Content = _currentInfo;
            _globalTip.Child = _popupContent;
            _globalTip.Width = 225;
            _globalTip.Placement = PlacementMode.Right;

            // The Z-order is set before the visual is added to the containers.
            CanvasLayered.SetZIndex(_volVisual.AsDrawingVisual(), TrendCandleZIndexValue.Software);
            Containers.AdjustVisuals(_volVisual, VisualType.Other, CurdType.Build);

            IsInit = true;
        }

        /// <summary>
        /// Redraws all bars from statistics. It clears the old lines, maps each price to a Y pixel,
        /// trims each row as described below, and adds one right-aligned line per entry with a
        /// positive amount. A zero-size area, hidden chart, bad security or null statistics leaves
        /// the visual empty. Callers in this class hold _locker when passing _cacheData.
        /// </summary>
        private void PlotLine(FullDelegateStatistics statistics)
        {
            $"PlotLine {statistics?.MaxValue}".Prompt();
            _volVisual.ListLineParameter.Clear();
            // DoPlot is still called after clearing, so earlier bars disappear.
            if (_drawingArea.Width == 0 || _drawingArea.Height == 0 || !MainChartVisible ||
                Weldalio.Core.Security.IsNullOrBad(CurrentSecurity) || statistics is null)
            {
                _volVisual.DoPlot();
                return;
            }

            var pixs = new Dictionary<int, List<PriceDelegate>>();
            // Prices that cannot be mapped to a Y coordinate are skipped.
            foreach (var (key, value) in statistics.Get())
            {
                if (DataProvider.trendDataCollection.GetMouseYbyYValue(value.Price, out var mouseY))
                {
                    // Rounded to whole pixels, so prices closer than a pixel share one row.
                    var pixKey = (int) Math.Round(mouseY);
                    if (!pixs.TryGetValue(pixKey, out var delegates))
                    {
                        delegates = new List<PriceDelegate>();
                        pixs[pixKey] = delegates;
                    }

                    // Drops earlier same-side entries in this row with a smaller total, then adds
                    // the new one. For example, bids of 300 then 500 leave only 500, while bids of
                    // 500 then 300 leave both.
                    delegates.RemoveAll(it => it.Direction == value.Direction && value.TotalAmountV2 > it.TotalAmountV2);
                    delegates.Add(value);
                }
            }

            // Only MainBuy and MainSell supply the pens here.
            var brushInfo = CurrentConfig.BrushInfo;
            foreach (var (mouseY, values) in pixs)
            {
                // Within each row, lines are added largest first.
                foreach (var value in values.OrderByDescending(it => it.TotalAmountV2))
                {
                    // Entries with zero or negative totals draw nothing.
                    if (value.TotalAmountV2 > 0)
                    {
                        _volVisual.ListLineParameter.Add(MakeDelegateLine(value.TotalAmountV2,
                            statistics.MaxValue,
                            value.Direction, mouseY,
                            brushInfo.MainBuy, brushInfo.MainSell));
                    }
                }
            }

            _volVisual.DoPlot();
            "PlotLine finished".Prompt();
        }


        /// <summary>
        /// A line from the right edge of _drawingArea leftwards, with length proportional to amount
        /// / maxAmount and a floor of 2 pixels. For example, width 200, amount 250 and max 1000
        /// give 50 px, from Right - 50 to Right; amount 1 gives 0.2, which is raised to 2.
        /// </summary>
        private LineParameter MakeDelegateLine(double amount, double maxAmount, OrderDirection direction, double mouseY,
            IndicatorLineInfo buyInfo, IndicatorLineInfo sellInfo)
        {
            var length = Math.Max(amount / maxAmount * _drawingArea.Width, 2);
            var pen = direction == OrderDirection.Bid ? buyInfo.pen : sellInfo.pen;
            var start = new Point(_drawingArea.Right - length, mouseY);
            var end = new Point(_drawingArea.Right, mouseY);
            return new LineParameter(pen, start, end, false);
        }


        /// <summary>
        /// 500-rank mode: one request for the ranked bid and ask entries, parsed off the UI thread
        /// and turned into per-price buy/sell maps. These are stored in _cacheData, drawn, and kept
        /// current by SubscribeBidAsk500Rank. It returns null, without subscribing, when the
        /// security is not good, parsing fails or the security changed during the awaits, and an
        /// empty FullDelegateStatistics when building fails.
        /// </summary>
        private async Task<FullDelegateStatistics> Request500Order()
        {
            var sec = CurrentSecurity;
            if (!Weldalio.Core.Security.IsGood(sec))
            {
                return null;
            }

            var rspV2 = await NewProtocol.DataCenter.RequestBidAsk500Rank(sec);

            BidAsk500RankReplyData rawResult;
            try
            {
                // Parsing runs on the thread pool; a parse failure is logged and ends the request.
                rawResult = await Task.Run(() => new BidAsk500RankReplyData(rspV2));
            }
            catch (Exception e)
            {
                $"Request500Order parse error: {e.Message}".Info();
                return null;
            }

            // A reply for a security that is no longer current is dropped.
            if (!sec.Equals(CurrentSecurity))
            {
                return null;
            }

            try
            {
                var digit = DataProvider.trendDataCollection.GetDigit();
                var buyData = new Dictionary<string, PriceDelegate>();
                var sellData = new Dictionary<string, PriceDelegate>();
                var overallData = new Dictionary<string, PriceDelegate>();
                var maxValue = int.MinValue;
                var sameList = new List<string>();

                foreach (var item in rawResult.buy_data)
                {
                    // Entries without a double price are skipped, as are entries whose volume is
                    // missing, not an int, or not positive.
                    if (item.TryGetValue(QuoteFields.latest, out var latest) &&
                        latest.TryValueAsDouble(out var priceDouble))
                    {
                        var intVal = 0;
                        var amount = item.TryGetValue(QuoteFields.transaction_volume, out var vol) &&
                                     vol.TryValueAsInt32(out intVal)
                            ? intVal
                            : 0;
                        if (amount > 0)
                        {
                            var priceKey = priceDouble.ToString(digit);
                            var delegateValue = new PriceDelegate()
                            {
                                OrderAmounts = new List<int>()
                                {
                                    amount,
                                },
                                PriceFormatted = priceKey,
                                Direction = OrderDirection.Bid,
                                TotalAmountV2 = amount,
                                BiggerThanV2 = 0,
                            };
                            // A repeated key is recorded and its entry skipped; after both loops,
                            // any repeat fails the whole reply.
                            if (overallData.ContainsKey(priceKey))
                            {
                                sameList.Add(priceKey);
                                continue;
                            }
                            else
                            {
                                overallData[priceKey] = delegateValue;
                            }

                            buyData[priceKey] = delegateValue;
                            maxValue = Math.Max(maxValue, amount);
                        }
                    }
                }

                // Same as the buy loop but with Ask direction; overallData still holds the buy
                // keys, so a sell price equal to a buy price counts as a repeat.
                foreach (var item in rawResult.sell_data)
                {
                    if (item.TryGetValue(QuoteFields.latest, out var latest) &&
                        latest.TryValueAsDouble(out var priceDouble))
                    {
                        var intVal = 0;
                        var amount = item.TryGetValue(QuoteFields.transaction_volume, out var vol) &&
                                     vol.TryValueAsInt32(out intVal)
                            ? intVal
                            : 0;
                        if (amount > 0)
                        {
                            var priceKey = priceDouble.ToString(digit);
                            var delegateValue = new PriceDelegate()
                            {
                                OrderAmounts = new List<int>()
                                {
                                    amount,
                                },
                                PriceFormatted = priceKey,
                                Direction = OrderDirection.Ask,
                                TotalAmountV2 = amount,
                                BiggerThanV2 = 0,
                            };
                            if (overallData.ContainsKey(priceKey))
                            {
                                sameList.Add(priceKey);
                                continue;
                            }
                            else
                            {
                                overallData[priceKey] = delegateValue;
                            }

                            sellData[priceKey] = delegateValue;
                            maxValue = Math.Max(maxValue, amount);
                        }
                    }
                }

                if (sameList.Any())
                {
                    throw new Exception($"价格重复: {JsonSerializer.Serialize(sameList)}");
                }

                var data = new FullDelegateStatistics()
                {
                    BuyData = buyData,
                    SellData = sellData,
                    MaxValue = maxValue
                };
                // _levelData is cleared so Standard-mode pushes find nothing to update.
                lock (_locker)
                {
                    _cacheData = data;
                    _levelData = null;
                    PlotLine(_isBidding ? null : data);
                }

                return data;
            }
            catch (Exception e)
            {
                $"Request500Order error: {e.Message}".Info();
                // The bars are cleared, but _cacheData keeps its previous value.
                PlotLine(null);
                return new FullDelegateStatistics();
            }
            finally
            {
                // Runs after success and after failure inside the try, but not for the earlier
                // null returns.
                SubscribeBidAsk500Rank(sec);
            }
        }

        private void SubscribeBidAsk500Rank(Security sec)
        {
            // Fields for the 500-rank subscription; PushJobPushed2 reads latest,
            // transaction_volume and volclass from them.
            var fields = new List<QuoteField>()
            {
                QuoteFields.latest,
                QuoteFields.full_code,
                QuoteFields.volclass,
                QuoteFields.transaction_volume,
                QuoteFields.NOrderHeader_item,
                QuoteFields.index_futures_average,
            };
            var job = NewProtocol.DataCenter.SubscribeBidAsk500Rank(sec, fields);
            job.Pushed += PushJobPushed2;
            _pushJobs.Add(job);
        }

        /// <summary>
        /// 500-rank push handler, called off the UI thread. It applies each pushed entry to
        /// _cacheData in place under the lock, then redraws on the UI thread.
        /// </summary>
        private void PushJobPushed2(DataPushJob pushJob, DataResponse dataResponse)
        {
            if (_isBidding)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    PlotLine(null);
                }, DispatcherPriority.Render);
                return;
            }

            var value = new BidAsk500RankPushData(dataResponse as DataResponseV2);
            var digit = DataProvider.trendDataCollection.GetDigit();
            lock (_locker)
            {
                // Null after ResetData or a failed Standard request, so pushes have nothing to
                // update.
                if (_cacheData is null)
                {
                    return;
                }

                foreach (var item in value.data)
                {
                    if (item.TryGetValue(QuoteFields.latest, out var latest) &&
                        latest.TryValueAsDouble(out var priceDouble))
                    {
                        var intVal = 0;
                        var amount = item.TryGetValue(QuoteFields.transaction_volume, out var vol) &&
                                     vol.TryValueAsInt32(out intVal)
                            ? intVal
                            : 0;
                        // Same price formatting as the request, so pushed entries land on the keys
                        // already cached.
                        var priceKey = priceDouble.ToString(digit);
                        var direction = item[QuoteFields.volclass].ValueAsInt32();
                        PriceDelegate itemDelegate = null;
                        // Bit 0x1 of volclass selects the buy side, otherwise bit 0x2 selects the
                        // sell side; an entry with neither bit set is ignored.
                        if ((direction & 0x1) != 0)
                        {
                            // A price not yet cached gets a new entry, and a zero amount then
                            // removes that price from the side.
                            if (!_cacheData.BuyData.TryGetValue(priceKey, out itemDelegate))
                            {
                                itemDelegate = new PriceDelegate() {PriceFormatted = priceKey, Direction = OrderDirection.Bid};
                                _cacheData.BuyData[priceKey] = itemDelegate;
                            }

                            if (amount == 0)
                            {
                                _cacheData.BuyData.Remove(priceKey);
                                continue;
                            }
                        }
                        else if ((direction & 0x2) != 0)
                        {
                            if (!_cacheData.SellData.TryGetValue(priceKey, out itemDelegate))
                            {
                                itemDelegate = new PriceDelegate() {PriceFormatted = priceKey, Direction = OrderDirection.Ask};
                                _cacheData.SellData[priceKey] = itemDelegate;
                            }

                            if (amount == 0)
                            {
                                _cacheData.SellData.Remove(priceKey);
                                continue;
                            }
                        }
                        
                        if (itemDelegate is not null)
                        {
                            itemDelegate.TotalAmountV2 = amount;
                            // MaxValue only grows here. With max 1000, a push of 1500 raises it to
                            // 1500; a later drop of that level to 200 leaves 1500, so other bars
                            // stay scaled against it until the next full request.
                            _cacheData.MaxValue = Math.Max(_cacheData.MaxValue, amount);
                        }
                    }
                }
            }

            // The lock was released before Invoke; the redraw takes it again on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                lock (_locker)
                {
                    PlotLine(_cacheData);
                }
            }, DispatcherPriority.Render);
        }

        public void RegistComponent()
        {
        }

        /// <summary>
        /// Stops subscriptions without clearing the list, removes the visual from the containers
        /// and closes the popup.
        /// </summary>
        public void RemoveComponent()
        {
            _pushJobs.Stop();
            Containers.AdjustVisuals(_volVisual, VisualType.Other, CurdType.Remove);
            _globalTip.IsOpen = false;
        }
    }
}
