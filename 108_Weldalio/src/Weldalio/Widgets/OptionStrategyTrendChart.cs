/*
 * Draws a line chart of an option strategy's latest value over the current trading day, with
 * optional extra lines for earlier trading days. Setting CurOptionStrategy and SelectModelList
 * passes the strategy and its legs to the template, the main pack and every history pack, and
 * SelectModelList also sets the Y-axis number format. On startup DoRequest works out the current
 * trading date and requires every leg to share one set of trade times. It then builds the X-axis
 * splits and excluded gaps for each shown day and starts the packs. The header's latest value and
 * rise percentage come from the newest cached point or the crosshair, compared against
 * PreCloseValueDic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Base;
using Weldalio.Api.QuoteProvider.Helpers;
using Weldalio.Bratenor;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Weldalio.Widgets.Analysis.Piplines;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Jalsavan.Sdk;
using Pipeline = GalvoLin.Charting.Pipeline;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Keeps one main pack for the current trading date in _trendPack and, when more than one day
    /// is shown, one history pack per earlier day in _historySeriesDic.
    /// </summary>
    public class OptionStrategyTrendChart : ChartWidget
    {
        private DateTimeAxis _axisX;
        private ContinuousAxis _axisY;
        private PolyLineSeriesVisual _lineSeries;

        /// <summary>
        /// Holds one entry per shown day beyond the first; OnTrendDaysChanged adds and removes
        /// entries so the count follows the chosen day count minus one.
        /// </summary>
        private Dictionary<PolyLineSeriesVisual, OptionStrategyHistoryTrendPack> _historySeriesDic;
        private OptionStrategyTrendHeader _header;
        private OptionStrategyTrendPack _trendPack;

        private XAxisDateTimeDiscretePipeline _xAxisPipeline;

        private OptionStrategy _optionStrategy;

        public OptionStrategy CurOptionStrategy
        {
            get => _optionStrategy;
            // The template and main pack only receive the strategy when ChartTemplate is set; the
            // backing field is updated in every case.
            set
            {
                _optionStrategy = value;
                if (ChartTemplate != null)
                {
                    (ChartTemplate as OptionStrategyTrendTemplate).OptionStrategy = value;
                    _trendPack.OptionStrategy = value;
                }
            }
        }

        private List<OptionStrategySelectModel> _selectModelList;

        private List<Security> _securityList;

        /// <summary>
        /// Reference close values keyed by time; lookups take the last entry whose key is at or
        /// before the time being shown, and a missing entry leaves the rise percentage unchanged.
        /// </summary>
        public Dictionary<DateTime, double> PreCloseValueDic;

        public List<OptionStrategySelectModel> SelectModelList
        {
            get => _selectModelList;
            set
            {
                _selectModelList = value;
                // These securities drive DoRequest, which does nothing while the list is empty.
                List<Security> securities = _selectModelList.GetSecurities();

                _securityList = securities;

                // The main pack and every existing history pack get the same legs, so all shown
                // days are computed from one leg set.
                _trendPack.SelectModelList = value;

                foreach (var item in _historySeriesDic)
                {
                    item.Value.SelectModelList = value;
                }

                if (_selectModelList != null && _selectModelList.Count > 0)
                {
                    (ChartTemplate as OptionStrategyTrendTemplate).OptionStrategyGroupName =
                        OptionStrategySecurityHelper.GetOptionGroupSecurityName(_selectModelList);
                }
                else
                {
                    (ChartTemplate as OptionStrategyTrendTemplate).OptionStrategyGroupName = "点击卖价/卖价可构成策略";
                }

                // The Y-axis format follows the decimals of the first security only.
                if (securities.Count > 0)
                {
                    var codeDecimals = CodeDecimalHelper.GetCodeDecimal(securities[0]);

                    // With 3 decimals the format becomes {0:0.###}, so 1.23456 shows as 1.235 and
                    // 1.5 as 1.5; with 0 decimals it is {0:0}.
                    var formatStart = codeDecimals == 0 ? "" : "." + new string('#', (int)codeDecimals);  //取小数点位数
                    _axisY.ValueDisplayScheme.ValueFormat = "{0:0" + formatStart + "}";
                }
            }
        }

        /// <summary>
        /// Number of trading days shown; at 1 only the current day is drawn and the extra split
        /// marks from ShowDateTimeList are enabled.
        /// </summary>
        private int _trendDays = 1;

        /// <summary>
        /// Span start or stop times that get their own X-axis split mark, but only while a single
        /// day is shown.
        /// </summary>
        private readonly List<TimeSpan> ShowDateTimeList = new List<TimeSpan>()
        {
            new TimeSpan(21,0,0),
            new TimeSpan(22,0,0),
            new TimeSpan(23,0,0),
            new TimeSpan(2,30,0),
            new TimeSpan(10,15,0),
            new TimeSpan(11,30,0),
            new TimeSpan(15,0,0)
        };

        /// <summary>
        /// Starts with no dates; DoRequest assigns the list of shown trading dates on each request.
        /// </summary>
        private OptionStrategyXAxisScheme _optionStrategyXAxis;

        public OptionStrategyTrendChart()
        {
            // Time axis labelled as month/day hour:minute; gaps between sessions are removed
            // through the ExceptTime entries that DoRequest fills.
            _axisX = new DateTimeAxis(AxisPosition.Bottom)
            {
                Name = "时间",
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:MM/dd HH:mm}"),
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true,
            };

            _axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0:0.00}"),
                ShowGridLine = true,
                SplitNum = 6
            };

            _lineSeries = new PolyLineSeriesVisual()
            {
                Name = "最新",
                BrushKey = BrushKeys.Blue6,
                LinePen = Pens.MakePen(BrushKeys.Blue6),
                SeriesType = QuoteFields.latest
            };

            _historySeriesDic = new();

            _securityList = new List<Security>();
            PreCloseValueDic = new Dictionary<DateTime, double>();

            Name = "期权策略分时图";

            #region Header

            _header = new(this)
            {
                Margin = new Thickness(5, 4, 0, 0),
                Interval = 8
            };

            #endregion

            _optionStrategyXAxis = new OptionStrategyXAxisScheme(null);

            _axisX.SplitDisplayScheme = _optionStrategyXAxis;

            #region Skin

            // The template owns the header and raises the day-count change; its initial strategy
            // is the first basic strategy, or null if there is none.
            ChartTemplate = new OptionStrategyTrendTemplate(this)
            {
                HeaderTemplate = _header
            };

            (ChartTemplate as OptionStrategyTrendTemplate).OptionStrategy =
                OptionStrategyManage.Instance.ListBasicStrategies.FirstOrDefault();

            (ChartTemplate as OptionStrategyTrendTemplate).TrendDaysChangedAction += OnTrendDaysChanged;

            #endregion

            //左右两侧留点白
            ChartVisual.Offsets = new PaddingOffset(new GridLength(8), new GridLength(10), new GridLength(8), new GridLength(20));

            AddYAxis(_axisY);
            AddXAxis(_axisX);

            var models = new SeriesVisual[]
            {
                _lineSeries
            };

            //面积底图
            _lineSeries.FillBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1),
                GradientStops = new GradientStopCollection()
                {
                    new GradientStop()
                    {
                        // The top stop's alpha is (byte)(255 * 0.118), which is 30, fading to
                        // fully transparent at the bottom, so the area under the line is lightly
                        // tinted.
                        Offset = 0,
                        Color = Color.FromArgb((byte)(255 * 0.118), 0x27, 0x79, 0xeb)
                    },
                    new GradientStop()
                    {
                        Offset = 1,
                        Color = Color.FromArgb((byte)(255 * 0), 0x27, 0x79, 0xeb)
                    }
                }
            };

            // The main pack draws the current trading day; history packs are added later by
            // AddOneHistorySeriesLine.
            _trendPack = new OptionStrategyTrendPack(models)
            {
                TrendChart = this
            };

            // Holds the split marks and excluded time ranges that DoRequest clears and rebuilds
            // before each start.
            _xAxisPipeline = new XAxisDateTimeDiscretePipeline(_axisX);

            AddSeriesPack(_trendPack);
            AddResponsePipline(_xAxisPipeline);
            AddResponsePipline(new DataHeaderDefaultPipline());

            OnStartup += OptionStrategyTrendChart_OnStartup;
            OnShutDown += OptionStrategyTrendChart_OnShutDown;

            OnMarketChanged += OptionStrategyTrendChart_OnMarketChanged;

            // Crosshair moves update the rise percentage for the hovered point.
            Intersection.IntersectChanged += Intersection_IntersectChanged;

            SizeChanged += OptionStrategyTrendChart_SizeChanged;

            MouseLeave += OptionStrategyTrendChart_MouseLeave;

            // A change to the rise-and-fall mode setting restarts the data feed.
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, OnRiseTypeChanged);
        }

        /// <summary>
        /// Only restarts the feed while the chart is visible; any exception is logged instead of
        /// propagating to the config notifier.
        /// </summary>
        private void OnRiseTypeChanged()
        {
            try
            {
                if (IsVisible)
                {
                    StartDataFeed();
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "OptionStrategyTrendChart.OnRiseTypeChanged");
            }
        }

        private void OptionStrategyTrendChart_MouseLeave(object sender, MouseEventArgs e)
        {
            // Once the crosshair leaves, the header goes back to the newest point instead of the
            // last hovered one.
            ShowLatestData();
        }

        private void OptionStrategyTrendChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!IsVisible) { return; }
            DrawingCanvas.Replot();
        }

        /// <summary>
        /// A market change stops and then restarts the feed so the packs request again for the new
        /// market.
        /// </summary>
        private void OptionStrategyTrendChart_OnMarketChanged(ChartWidget arg1, string arg2)
        {
            if (!IsVisible) { return; }

            StopDataFeed();
            StartDataFeed();
        }

        /// <summary>
        /// Only OptionStrategyTrendPack instances are stopped; null entries and other pack types
        /// are skipped.
        /// </summary>
        private void OptionStrategyTrendChart_OnShutDown(ChartWidget chart, IEnumerable<SeriesPackBase> packs)
        {
            if (packs == null || packs.Count() == 0) { return; }

            foreach (var item in packs)
            {
                if (item == null) { continue; }
                if (item is OptionStrategyTrendPack pack)
                {
                    pack.StopDataFeedBack();
                }
            }
        }

        /// <summary>
        /// Runs as an async event handler, so all errors are caught and logged here; the header is
        /// filled only after the request completes.
        /// </summary>
        private async void OptionStrategyTrendChart_OnStartup(ChartWidget chart, IEnumerable<SeriesPackBase> packs)
        {
            try
            {
                await DoRequest(packs);
                ShowLatestData();
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "OptionStrategyTrendChart.OptionStrategyTrendChart_OnStartup");
            }
        }

        /// <summary>
        /// Works only for the series named the same as the latest-price line; both history and main
        /// lines share that name.
        /// </summary>
        private void Intersection_IntersectChanged(Dictionary<string, SeriesData> data)
        {
            if (data.TryGetValue("最新", out SeriesData sv))
            {
                double currentValue = (sv.YValue as FormattableValue<double>).Data;
                DateTime datetime = (sv.XValue as FormattableValue<DateTime>).Data;

                // Rebuilt in key order so the LastOrDefault below finds the nearest close at or
                // before the hovered time.
                PreCloseValueDic = PreCloseValueDic.OrderBy(kv => kv.Key).ToDictionary(kv => kv.Key, kv => kv.Value);
                // When no key qualifies, the default pair yields 0 and the percentage is left as
                // it was.
                var closeValue = PreCloseValueDic.LastOrDefault(item => item.Key <= datetime).Value;

                if (closeValue != 0)
                {
                    var pert = currentValue - closeValue;
                    var value = Math.Abs(pert * 1.0 / closeValue);
                    // The sign follows the raw difference, not the quotient: with close 100 and
                    // current 95, pert is -5 and value is -0.05; with close -100 and current -90,
                    // pert is 10 and value is 0.1.
                    value = (pert < 0) ? -value : value;
                    (ChartTemplate as OptionStrategyTrendTemplate).SetRisePercentageValue(value);
                }
            }
        }

        public void HandleThemeColorChanged()
        {
            StopDataFeed();
            StartDataFeed();
        }

        /// <summary>
        /// Reads the newest point whose latest value is not NaN and shows it, plus its rise
        /// percentage against the nearest earlier close.
        /// </summary>
        public void ShowLatestData()
        {
            KeyValuePair<DateTime, Dictionary<QuoteField, double>> latestData;

            // The read lock guards the shared cache; the early return inside try still releases it
            // through finally.
            _trendPack.DataCache.SyncRoot.EnterReadLock();
            try
            {
                if (!_trendPack.DataCache.Data.Any()) { return; }

                latestData = _trendPack.DataCache.Data.LastOrDefault(item => !double.IsNaN(item.Value[QuoteFields.latest]));
            }
            finally
            {
                _trendPack.DataCache.SyncRoot.ExitReadLock();
            }

            // A default pair with a null Value means every cached point had a NaN latest value.
            if (latestData.Value == null) { return; }

            PreCloseValueDic = PreCloseValueDic.OrderBy(kv => kv.Key).ToDictionary(kv => kv.Key, kv => kv.Value);

            var currentValue = latestData.Value[QuoteFields.latest];
            (ChartTemplate as OptionStrategyTrendTemplate).SetLatestValue(currentValue);

            var closeValue = PreCloseValueDic.LastOrDefault(item => item.Key <= latestData.Key).Value;

            if (closeValue != 0)
            {
                var pert = currentValue - closeValue;
                var value = Math.Abs(pert * 1.0 / closeValue);
                value = (pert < 0) ? -value : value;
                (ChartTemplate as OptionStrategyTrendTemplate).SetRisePercentageValue(value);
            }
        }

        /// <summary>
        /// Picks the trading date the chart treats as today. On a trade day before 21:00 it returns
        /// the server time. From 21:00 on it returns the next trade day, and on a non-trade day the
        /// previous one. If the lookup fails, it falls back to the server time.
        /// </summary>
        private async Task<DateTime> GetCurrentDateAsync()
        {
            DateTime datetime = DateTimeService.ServerTime;

            if (await TradeDate.IsTradeDay(datetime))
            {
                if (datetime.TimeOfDay < new TimeSpan(21, 0, 0)) { return datetime; }

                var dateResult = await TradeDate.GetNextTradeDay(datetime);
                if (!dateResult.IsError) { datetime = dateResult.Data; }
                return datetime;
            }
            else
            {
                var dateResult = await TradeDate.GetLastTradeDay(datetime);
                if (!dateResult.IsError) { datetime = dateResult.Data; }
                return datetime;
            }
        }

        /// <summary>
        /// Runs before the packs start. It builds the axis for today and each history day, then
        /// calls StartAsync. It returns without starting when there are no securities or when any
        /// leg's trade times differ from the first leg's.
        /// </summary>
        private async Task DoRequest(IEnumerable<SeriesPackBase> packs)
        {
            if (!_securityList.Any()) { return; }

            try
            {
                List<DateTime> tradeDateList = new List<DateTime>();

                //指配第一天为当天
                DateTime latestTrandTime = await GetCurrentDateAsync();
                tradeDateList.Add(latestTrandTime.Date);

                var trades = await TradeTimeServer.GetTradeTimeFromQuote(_securityList.FirstOrDefault());

                for (int i = 1; i < _securityList.Count; i++)
                {
                    var otherTrades = await TradeTimeServer.GetTradeTimeFromQuote(_securityList[i]);
                    if (!TradeTimeCollectionIsEqual(trades, otherTrades)) { return; }
                }

                //一系列设置配置，获取一个X轴上的时间坐标轴
                _xAxisPipeline.TimeOffsetSplits.Clear();
                // Both collections are emptied first so a repeated request does not keep splits
                // and gaps from the previous run.
                _xAxisPipeline.ExceptTime.Clear();
                _trendPack.Datetime = latestTrandTime.Date;
                await UpdateXAxisTimeAsync(latestTrandTime, trades);

                //配置历史交易日及一个可交集的时间
                var count = _trendDays - 1;

                // Each history pack steps one more trading day back from the previous date, so
                // with three days the packs get today minus one and minus two trading days.
                foreach (var pack in _historySeriesDic.Values)
                {
                    if (count > 0)//拿取上一个交易日
                    {
                        var lastDateResult = await TradeDate.GetLastTradeDay(latestTrandTime);
                        if (!lastDateResult.IsError)
                        {
                            latestTrandTime = lastDateResult.Data;
                            pack.Datetime = latestTrandTime.Date;
                            await UpdateXAxisTimeAsync(latestTrandTime, trades);

                            tradeDateList.Add(latestTrandTime.Date);
                        }
                    }
                    // The counter drops even when the lookup fails, so that pack keeps its old
                    // date and adds nothing to tradeDateList.
                    count--;
                }

                // The list is ordered newest first, with the current date at index 0.
                _optionStrategyXAxis.TradeDateTimeList = tradeDateList;

                await StartAsync(packs);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "OptionStrategyTrendChart.DoRequest");
            }
        }

        /// <summary>
        /// Compares spans pairwise in order, so the same spans in a different order count as
        /// different.
        /// </summary>
        private bool TradeTimeCollectionIsEqual(TradeTimeSpanCollection coll1, TradeTimeSpanCollection coll2)
        {
            if (coll1.Count != coll2.Count) { return false; }

            for (int i = 0; i < coll1.Count; i++)
            {
                var time1 = coll1[i];
                var time2 = coll2[i];
                if (time1.start != time2.start || time1.stop != time2.stop) { return false; }
            }

            return true;
        }

        /// <summary>
        /// Adds one day's split marks and excluded gaps to the X-axis pipeline, one pass per trade
        /// span in order. Starts and stops are mapped to full date-times by GetDateTimeAsync.
        /// </summary>
        private async Task UpdateXAxisTimeAsync(DateTime date, TradeTimeSpanCollection trades)
        {
            DateTime startDateTime, stopDateTime;

            DateTime currentDate = await GetCurrentDateAsync();
            DateTime lastStopDateTime = default;

            for (int i = 0; i < trades.Count; i++)
            {
                var subTrade = trades[i];

                int startHour = subTrade.start.Hour;
                int startMinute = subTrade.start.Minute;
                int stopHour = subTrade.stop.Hour;
                int stopMinute = subTrade.stop.Minute;

                //获取对应上时间
                startDateTime = await GetDateTimeAsync(startHour, startMinute, date);

                TimeSpan subTime = new TimeSpan(startHour, startMinute, 0);
                // The first span's start always gets a mark; other starts get one only in
                // single-day mode when listed in ShowDateTimeList.
                if (i == 0 || (_trendDays == 1 && ShowDateTimeList.Contains(subTime)))
                {
                    _xAxisPipeline.AddTimeOffsetSplits(new DiscreteTimeOffsetModel(startDateTime));
                }

                stopDateTime = await GetDateTimeAsync(stopHour, stopMinute, date);

                subTime = new TimeSpan(stopHour, stopMinute, 0);
                // The last stop is marked only for the current trading date.
                if ((i == trades.Count - 1 && date.Date == currentDate.Date) || (_trendDays == 1 && ShowDateTimeList.Contains(subTime)))
                {
                    _xAxisPipeline.AddTimeOffsetSplits(new DiscreteTimeOffsetModel(stopDateTime));
                }

                // The gap from the previous span's stop to this span's start is excluded, so the
                // axis shows no empty break between spans.
                if (lastStopDateTime != default)
                {
                    _xAxisPipeline.AddExceptTime(new(new DiscreteTimeOffsetModel(lastStopDateTime), new DiscreteTimeOffsetModel(startDateTime)));
                }

                // After the last span, the time up to the first span's start on the following
                // trading day is also excluded, which joins consecutive days.
                if (i == trades.Count - 1)
                {
                    var tradeFirst = trades.FirstOrDefault();

                    if (tradeFirst != null)
                    {
                        // A forward lookup: with a first span at 21:00 the start stays on the
                        // stop's date, while an earlier hour moves to the next trading day.
                        var firstStartDateTime = await GetDateTimeAsync(tradeFirst.start.Hour, tradeFirst.start.Minute,
                            stopDateTime.Date, false);

                        _xAxisPipeline.AddExceptTime(new(new DiscreteTimeOffsetModel(stopDateTime),
                            new DiscreteTimeOffsetModel(firstStartDateTime)));

                    }
                }

                lastStopDateTime = stopDateTime;
            }
        }

        /// <summary>
        /// Turns an hour and minute into a date-time for a trading date. Backward mode moves hours
        /// of 21 and later to the previous trading day, so 21:00 for date D lands on the trade day
        /// before D. Forward mode moves hours before 21 to the next trading day. A failed lookup
        /// falls back to one calendar day off.
        /// </summary>
        private async Task<DateTime> GetDateTimeAsync(int hours, int minutes, DateTime date,
            bool isBackGetTime = true)
        {
            DateTime dateTime;

            if (isBackGetTime)
            {
                if (hours >= 21)
                {
                    var dateResult = await TradeDate.GetLastTradeDay(date);
                    DateTime last;
                    if (!dateResult.IsError) { last = dateResult.Data; }
                    else { last = date.AddDays(-1).Date; }

                    dateTime = last.Date.AddHours(hours).AddMinutes(minutes);
                }
                else
                {
                    dateTime = date.Date.AddHours(hours).AddMinutes(minutes);
                }
            }
            else
            {
                if (hours < 21)
                {
                    var dateResult = await TradeDate.GetNextTradeDay(date);
                    DateTime next;
                    if (!dateResult.IsError) { next = dateResult.Data; }
                    else { next = date.AddDays(1).Date; }

                    dateTime = next.Date.AddHours(hours).AddMinutes(minutes);
                }
                else
                {
                    dateTime = date.Date.AddHours(hours).AddMinutes(minutes);
                }
            }

            return dateTime;
        }

        /// <summary>
        /// Values below 1 or equal to the current count are ignored.
        /// </summary>
        private void OnTrendDaysChanged(int num)
        {
            if (num < 1 || _trendDays == num) { return; }

            if (num > _trendDays)
            {
                // Adds lines only for indices at or past the current history count, leaving num -
                // 1 history packs; going from 1 to 3 adds two.
                for (int i = 0; i < num - 1; i++)
                {
                    if (i > _historySeriesDic.Count - 1)
                    {
                        AddOneHistorySeriesLine();
                    }
                }
            }
            else
            {
                // Removes the difference in day count, taking the entry returned by Keys.Last each
                // time and removing its pack from the chart.
                for (int i = 0; i < _trendDays - num; i++)
                {
                    if (_historySeriesDic.Count > 0)
                    {
                        var series = _historySeriesDic.Keys.Last();
                        RemoveSeriesPack(_historySeriesDic[series]);
                        _historySeriesDic.Remove(_historySeriesDic.Keys.Last());
                    }
                }
            }

            _trendDays = num;

            // The feed restarts so DoRequest assigns trading dates to the new set of history
            // packs.
            StartDataFeed();

            Jalsavan.Sdk.BratenorControl.SendActionInPage(
                1, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                _optionStrategy.StrategyName, "期权策略走势图", $"{num}日");
        }

        /// <summary>
        /// Builds an extra day's line styled like the main series and registers it with its own
        /// history pack.
        /// </summary>
        private void AddOneHistorySeriesLine()
        {
            var series = new PolyLineSeriesVisual()
            {
                Name = "最新",
                BrushKey = BrushKeys.Blue6,
                LinePen = Pens.MakePen(BrushKeys.Blue6),
                SeriesType = QuoteFields.latest
            };

            //面积底图
            series.FillBrush = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1),
                GradientStops = new GradientStopCollection()
                {
                    new GradientStop()
                    {
                        Offset = 0,
                        Color = Color.FromArgb((byte)(255 * 0.118), 0x27, 0x79, 0xeb)
                    },
                    new GradientStop()
                    {
                        Offset = 1,
                        Color = Color.FromArgb((byte)(255 * 0), 0x27, 0x79, 0xeb)
                    }
                }
            };

            // The pack takes the current legs at creation; later changes reach it through the
            // SelectModelList setter.
            var pack = new OptionStrategyHistoryTrendPack(new SeriesVisual[] { series })
            {
                TrendChart = this,
                SelectModelList = SelectModelList
            };

            _historySeriesDic.Add(series, pack);
            AddSeriesPack(pack);
        }

        /// <summary>
        /// Applies a new strategy and leg list, then refreshes the chart only while it is loaded
        /// and visible.
        /// </summary>
        public void ChangeOptionStrategy(OptionStrategy strategy, List<OptionStrategySelectModel> selectModelList)
        {
            CurOptionStrategy = strategy;

            SelectModelList = selectModelList;

            if (IsLoaded && IsVisible)
            {
                // With no legs nothing can be requested, so the cached data, drawing and header
                // values are cleared; NaN leaves the header fields blank.
                if (selectModelList.Count == 0)
                {
                    // The write lock keeps ShowLatestData from reading while the cache is cleared.
                    _trendPack.DataCache.SyncRoot.EnterWriteLock();
                    try
                    {
                        _trendPack.DataCache.Data.Clear();
                    }
                    finally
                    {
                        _trendPack.DataCache.SyncRoot.ExitWriteLock();
                    }
                    ChartVisual.ClearMainContent();

                    (ChartTemplate as OptionStrategyTrendTemplate).SetLatestValue(double.NaN);
                    (ChartTemplate as OptionStrategyTrendTemplate).SetRisePercentageValue(double.NaN);
                    return;
                }

                // StartDataFeed repeats the request flow with the new legs.
                StartDataFeed();
            }
        }
    }
}
