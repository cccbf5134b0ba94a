/*
 * Draws a per-day column indicator under a daily candle chart from values fetched through the
 * interval-data API, plus a second column series that recolours the columns on price-limit days.
 * CalcPlotData rebuilds one column per visible candle from the candle cache and the subclass's
 * stored values, and, when GetNextRequestPlan finds a gap or the refresh interval has passed,
 * starts GetResultAsync in the background. GetResultAsync fetches and parses the response, then on
 * the UI dispatcher merges the data, updates the bookkeeping of no-data dates, failed ranges and
 * history cutoff, and replots both series. _isGettingResult and a one-slot semaphore allow one
 * fetch at a time, and a change of security resets all request bookkeeping. Subclasses supply the
 * index ids, parsing, storage and lookup of indicator values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using GalvoLin.Interface;
using GalvoLin;

using Weldalio.Sdk.DataApi;
using Weldalio.Sdk;
using Weldalio.Core.Interfaces.DataAccess.Business;
using LimitState = Weldalio.Context.LimitState;

namespace Weldalio.DataVisualization;

/// <summary>
/// TResponse is the parsed form of one API response; subclasses turn the raw string into it and
/// merge it into their own storage through the abstract hooks below.
/// </summary>
public abstract class CandleAuctionIndicatorHandlerBase<TResponse> : CandleIndicatorsBaseDataHandler, ICandlePriceLimitsOperation, ICandleAuctionIndicatorHandler, IDisposable
{
    /// <summary>
    /// Minimum gap between timer refreshes of today's value, measured from _lastRequestTime.
    /// </summary>
    public static readonly TimeSpan RequestInterval = TimeSpan.FromMinutes(1);
    /// <summary>
    /// A request still running after this long is abandoned and treated as an empty response
    /// string.
    /// </summary>
    public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);
    private const string RequestSourceId = "weldalio-auction";
    /// <summary>
    /// A history range (keyed by its start and end day) that comes back empty this many times is
    /// blocked and never requested again for the current security.
    /// </summary>
    private const int MaxEmptyHistoryRangeFailures = 3;
    /// <summary>
    /// After this many consecutive empty responses for ranges older than the covered span, requests
    /// for older history are stopped up to _noMoreHistoryCutoffEndTime.
    /// </summary>
    private const int MaxConsecutiveEmptyOlderHistory = 2;
    private readonly ColumnDataSet _seriesData = new();
    private readonly IColumnVisual _columnPlotter = new CandleColumnVisual();
    private readonly ColumnDataSet _priceLimitsSeriesData = new();
    private readonly IColumnVisual _priceLimitsColumnPlotter = new CandleColumnVisual();
    /// <summary>
    /// One slot and taken with WaitAsync(0), so a second concurrent fetch gives up at once instead
    /// of waiting.
    /// </summary>
    private readonly SemaphoreSlim _requestSemaphore = new(1, 1);
    private readonly List<MainTitleArgs> _titleArgsList = new();
    private readonly MainTitleArgs _invalidPeriodTitle = new("该指标只在日线周期下生效", BrushKeys.Gray8);
    private readonly MainTitleArgs _emptyTitle;
    /// <summary>
    /// Empty-response counts per history range key; cleared for a key when that range later returns
    /// data.
    /// </summary>
    private readonly Dictionary<string, int> _emptyHistoryRangeFailures = new Dictionary<string, int>();
    private readonly HashSet<string> _blockedHistoryRangeKeys = new HashSet<string>();
    /// <summary>
    /// Trade dates a request covered but the response had no value for; together with the indicator
    /// dates they count as covered, so they are not requested again.
    /// </summary>
    private readonly HashSet<DateTime> _knownNoDataDates = new HashSet<DateTime>();
    /// <summary>
    /// Starts as BadSecurity so the first CalcPlotData always runs the reset and ties the
    /// bookkeeping to the current security.
    /// </summary>
    private Security _requestedSecurity = Security.BadSecurity;
    /// <summary>
    /// MinValue means no response has been handled yet, which lets the first timer request through
    /// at once.
    /// </summary>
    private DateTime _lastRequestTime = DateTime.MinValue;
    /// <summary>
    /// Span of dates that hold indicator values, recomputed after each valid response; MinValue
    /// when there are none.
    /// </summary>
    private DateTime _requestedStartTime = DateTime.MinValue;
    private DateTime _requestedEndTime = DateTime.MinValue;
    /// <summary>
    /// Largest end day of an empty older-history request; history ranges ending on or before it are
    /// skipped once _noMoreHistoryData is set.
    /// </summary>
    private DateTime _noMoreHistoryCutoffEndTime = DateTime.MinValue;
    private int _emptyOlderHistoryConsecutiveCount;
    private bool _noMoreHistoryData;
    /// <summary>
    /// Set on the calling thread before Task.Run so later CalcPlotData calls plan no new fetch
    /// until GetResultAsync's finally clears it.
    /// </summary>
    private bool _isGettingResult;
    private bool _hasData;
    /// <summary>
    /// Kept so the price-limit columns can be rebuilt from the same input after new indicator
    /// values arrive.
    /// </summary>
    private PriceLimitsEventArgs _lastPriceLimitsArgs;
    public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();

    protected ColumnDataSet SeriesData => _seriesData;
    protected MainTitleArgs InvalidPeriodTitle => _invalidPeriodTitle;
    protected MainTitleArgs EmptyTitle => _emptyTitle;
    protected List<MainTitleArgs> TitleArgsList => _titleArgsList;
    protected abstract string YAxisDigitFormat { get; }
    protected abstract IReadOnlyList<string> RequestIndexIds { get; }

    /// <summary>
    /// Both visuals go into the base list so InitVisual and the base drawing code handle them
    /// together.
    /// </summary>
    protected CandleAuctionIndicatorHandlerBase(ICandleInnerDataProvider candleDataHandler, string emptyTitleText) : base(candleDataHandler)
    {
        _emptyTitle = new MainTitleArgs(emptyTitleText, BrushKeys.Gray8);
        visualList.Add(_columnPlotter);
        visualList.Add(_priceLimitsColumnPlotter);
    }

    /// <summary>
    /// Builds exactly one point per candle so positions line up with the candle axis; candles
    /// without a value get a NaN placeholder.
    /// </summary>
    public override void CalcPlotData(Security calSecurity, bool isPush = false)
    {
        _hasData = false;
        _seriesData.points.Clear();
        // Must run before planning so a new security's request uses cleared bookkeeping.
        ResetStateWhenSecurityChanges();

        CandleLineDataSet candleSeriesData = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();
        var allCandle = ((ICandleOuterDataProvider)_candleDataHandler).GetAllCandleCacheData();

        if (candleSeriesData is null || candleSeriesData.points is null || candleSeriesData.points.Count == 0 || allCandle is null || allCandle.Count == 0)
        {
            return;
        }

        // Planning runs before the points are built; the fetch is fire-and-forget and its results
        // arrive later through GetResultAsync, which calls this method again.
        var requestPlan = GetNextRequestPlan();
        if (requestPlan.shouldRequest)
        {
            _isGettingResult = true;
            Task.Run(async () => await GetResultAsync(calSecurity, requestPlan));
        }

        // Columns are drawn from 0, so the lower bound stays 0 and only the upper bound follows
        // the data.
        double maxValue = double.MinValue;
        double minValue = 0;

        for (int i = 0; i < candleSeriesData.points.Count; i++)
        {
            CandlePoint point = candleSeriesData.points[i];
            if (!TryCreateColumnPoint(point.date_time, i, candleSeriesData, allCandle, out ColumnPonit columnPoint))
            {
                _seriesData.points.Add(CreateEmptyPoint(point.date_time));
                continue;
            }

            _hasData = true;
            _seriesData.points.Add(columnPoint);
            maxValue = Math.Max(maxValue, columnPoint.endValue);
        }

        // On any period other than day the series is emptied and the Y axis is left as it was.
        if (((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod != Periods.day)
        {
            _seriesData.points.Clear();
            return;
        }

        // With no value at all a fixed 0 to 1 range keeps the axis valid.
        if (!_hasData)
        {
            BaseYAxisHandler.SetYSingleRange(0, 1);
            BaseYAxisHandler.SetYaSingleRange(0, 1);
        }
        else
        {
            // Passes 0 and the largest column top to the base class's range adjustment before the
            // axis is set.
            ConvertMinMaxY(minValue, maxValue, out minValue, out maxValue);

            BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);
            BaseYAxisHandler.SetDigit(YAxisDigitFormat);
        }
    }

    /// <summary>
    /// Clears both the local series and the ones held by the plotters' parameters, which may be
    /// null before the first InitVisualParameter.
    /// </summary>
    public override void ClearData()
    {
        _seriesData.points.Clear();
        _columnPlotter.columnParameter.series_data?.Clear();
        _priceLimitsSeriesData.points.Clear();
        _priceLimitsColumnPlotter.columnParameter.series_data?.Clear();
    }

    /// <summary>
    /// Finds the point offest steps from date on the X axis; the two end keys jump to the first or
    /// last point instead. For a missing point a NaN placeholder is used, so Y comes out NaN.
    /// </summary>
    public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
    {
        DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
        ColumnPonit point = _seriesData.points.Find(p => p.date_time == offestDate);
        if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
        {
            point = offest == CandleConfig.KeyRightEnd
                ? _seriesData.points.LastOrDefault()
                : _seriesData.points.FirstOrDefault();
        }

        if (point is null)
        {
            point = new ColumnPonit(offestDate, double.NaN, double.NaN, null, false, -1);
        }

        Point plotAreaTopLeft = plotAreaData.GetPlotArea().TopLeft;
        int index = BaseXAxisHandler.GetXAxis().value_to_index(point.date_time, false);

        CandleLineDataSet candleSeriesData = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();
        // Centres X on the stick. Example: index 3, stickWidth 9, stickInterval 2,
        // leftDefaultMargin 5, plot left 0 gives 3 * 11 + 0 + 5 + 4 = 42.
        double controlOffestX = (index * (candleSeriesData.stickWidth + candleSeriesData.stickInterval))
            + plotAreaTopLeft.X
            + candleSeriesData.leftDefaultMargin
            + (candleSeriesData.stickWidth - 1) / 2.0;

        // The ratio is inverted because screen Y grows downward, so a value at the axis top maps
        // to the plot's top edge.
        double controlOffestY = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.endValue, double.NaN, false))
            + plotAreaTopLeft.Y;

        return new Tuple<Point, DateTime>(new Point(controlOffestX, controlOffestY), point.date_time);
    }

    public override void InitVisual(IGetContainer chart)
    {
        chart.AdjustVisuals(_columnPlotter);
        chart.AdjustVisuals(_priceLimitsColumnPlotter);
    }

    public override void InitVisualParameter()
    {
        _columnPlotter.columnParameter = GetColumnLineParameter(_seriesData);
    }

    /// <summary>
    /// Must run after CalcPriceLimitsPlotData and before PriceLimitsPlot so the plotter holds
    /// current geometry and data.
    /// </summary>
    public void InitPriceLimitsPlotParameter()
    {
        _priceLimitsColumnPlotter.columnParameter = GetColumnLineParameter(_priceLimitsSeriesData);
    }

    /// <summary>
    /// Does nothing until price-limit data has been supplied once through CalcPriceLimitsPlotData.
    /// </summary>
    private void ReplotPriceLimitsIfNeeded(Security security)
    {
        if (_lastPriceLimitsArgs is null)
        {
            return;
        }

        CalcPriceLimitsPlotData(security, _lastPriceLimitsArgs);
        InitPriceLimitsPlotParameter();
        PriceLimitsPlot();
    }

    /// <summary>
    /// Stores the args for later replots, then adds one column per listed date that has a candle
    /// and an indicator value. The pen comes from the limit state; some states fill with the
    /// theme's F1 brush instead of the pen's brush.
    /// </summary>
    public void CalcPriceLimitsPlotData(Security security, PriceLimitsEventArgs args)
    {
        _lastPriceLimitsArgs = args;
        _priceLimitsSeriesData.points.Clear();
        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> allCandle = ((ICandleOuterDataProvider)_candleDataHandler).GetAllCandleCacheData();
        CandleLineDataSet candleSeriesData = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();

        if (allCandle is null || !allCandle.Any())
        {
            return;
        }

        foreach (KeyValuePair<LimitState, List<DateTime>> kv in args.DataDic)
        {
            if (!kv.Value.Any())
            {
                continue;
            }

            Pen pen = ChartHelpers.GetCurrentLimitStatePen(kv.Key, args);
            Brush fillBrush = pen.Brush;
            if (ChartHelpers.DrawWithKLineDefaultBrush(kv.Key))
            {
                fillBrush = Theme.Brushes[BrushKeys.F1];
            }

            foreach (DateTime date in kv.Value)
            {
                if (TryCreatePriceLimitsPoint(date, candleSeriesData, allCandle, kv.Key, pen, fillBrush, out ColumnPonit point))
                {
                    _priceLimitsSeriesData.points.Add(point);
                }
            }
        }
    }

    public void PriceLimitsPlot()
    {
        _priceLimitsColumnPlotter?.DoPlot();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the semaphore is owned here; the finalizer path has nothing to release.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _requestSemaphore.Dispose();
        }
    }

    /// <summary>
    /// Linear search by exact DateTime match, including the time part.
    /// </summary>
    protected bool TryGetSeriesPoint(DateTime date, out ColumnPonit point)
    {
        point = _seriesData.points.Find(x => x.date_time == date);
        return point is not null;
    }

    /// <summary>
    /// Runs whenever the chart's security differs from the one the bookkeeping belongs to, dropping
    /// counts, blocks, no-data dates and the subclass's stored values.
    /// </summary>
    private void ResetStateWhenSecurityChanges()
    {
        if (_requestedSecurity == _candleDataHandler.curSecurity)
        {
            return;
        }

        _requestedSecurity = _candleDataHandler.curSecurity;
        _lastRequestTime = DateTime.MinValue;
        _knownNoDataDates.Clear();
        _emptyHistoryRangeFailures.Clear();
        _blockedHistoryRangeKeys.Clear();
        _emptyOlderHistoryConsecutiveCount = 0;
        _noMoreHistoryCutoffEndTime = DateTime.MinValue;
        _noMoreHistoryData = false;
        _requestedStartTime = DateTime.MinValue;
        _requestedEndTime = DateTime.MinValue;
        ClearIndicatorData();
    }

    /// <summary>
    /// Filling history gaps takes priority and is not throttled; the throttled timer refresh of
    /// today is only considered when no gap needs a request.
    /// </summary>
    private (bool shouldRequest, DateTime startTime, DateTime endTime, bool isOnTimer) GetNextRequestPlan()
    {
        if (((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod != Periods.day || !IsSupportedSecurity() || _isGettingResult)
        {
            return (false, DateTime.MinValue, DateTime.MinValue, false);
        }

        var historyRange = GetRequestTimeRange(false);
        if (historyRange.shouldRequest)
        {
            // Once older history is declared exhausted, gap ranges ending at or before the cutoff
            // are not requested.
            if (_noMoreHistoryData && historyRange.endTime <= _noMoreHistoryCutoffEndTime)
            {
                return (false, DateTime.MinValue, DateTime.MinValue, false);
            }

            if (IsHistoryRangeBlocked(historyRange.startTime, historyRange.endTime))
            {
                return (false, DateTime.MinValue, DateTime.MinValue, false);
            }

            return (true, historyRange.startTime, historyRange.endTime, false);
        }

        DateTime now = DateTime.Now;
        // Throttles timer refreshes to one per RequestInterval.
        if (_lastRequestTime != DateTime.MinValue && now - _lastRequestTime < RequestInterval)
        {
            return (false, DateTime.MinValue, DateTime.MinValue, false);
        }

        var timerRange = GetRequestTimeRange(true);
        // isOnTimer is true only when a timer request is actually made.
        return (timerRange.shouldRequest, timerRange.startTime, timerRange.endTime, timerRange.shouldRequest);
    }

    /// <summary>
    /// Runs on a worker thread; everything that touches shared bookkeeping or plotting is done
    /// inside the dispatcher call.
    /// </summary>
    private async Task GetResultAsync(Security security, (bool shouldRequest, DateTime startTime, DateTime endTime, bool isOnTimer) requestPlan)
    {
        if (!requestPlan.shouldRequest)
        {
            _isGettingResult = false;
            return;
        }

        if (!await _requestSemaphore.WaitAsync(0))
        {
            _isGettingResult = false;
            return;
        }
        string securityCode = string.Empty;

        try
        {
            // The code sent to the API is market id and code joined by a colon, also passed to the
            // parser to pick out this security.
            securityCode = $"{security.Market.OldIdOrNewMarket}:{security.Code}";
            string response = await RequestIntervalDataAsync(
                requestPlan.startTime,
                requestPlan.endTime,
                "DAY_1",
                new List<string> { securityCode },
                RequestIndexIds.ToList());

            // On timeout the response is an empty string, and whether that counts as valid is left
            // to TryParseResponse.
            bool isResponseValid = TryParseResponse(response, securityCode, out TResponse responseData);

            // Invoke blocks this worker until the UI work finishes, so the finally block runs
            // after the merge and replot; without an Application nothing is merged.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                // Results for a security that is no longer shown are discarded.
                if (security != _candleDataHandler.curSecurity)
                {
                    return;
                }

                // Set even when parsing fails, so failed timer requests are throttled as well.
                _lastRequestTime = DateTime.Now;
                if (isResponseValid)
                {
                    var responseDates = GetResponseDates(responseData);
                    MergeResponseData(responseData);

                    if (!requestPlan.isOnTimer)
                    {
                        // Compared against the span from before this response, because
                        // UpdateRequestedTimeRange changes it below.
                        bool isOlderThanRequestedRange = _requestedStartTime != DateTime.MinValue && requestPlan.startTime < _requestedStartTime;
                        // Example: two consecutive empty responses for ranges older than the
                        // covered span set _noMoreHistoryData; the cutoff is the larger end day of
                        // those requests.
                        if (responseDates.Count == 0)
                        {
                            RegisterEmptyHistoryRangeFailure(requestPlan.startTime, requestPlan.endTime);
                            if (isOlderThanRequestedRange)
                            {
                                _emptyOlderHistoryConsecutiveCount++;
                                if (_noMoreHistoryCutoffEndTime == DateTime.MinValue || requestPlan.endTime > _noMoreHistoryCutoffEndTime)
                                {
                                    _noMoreHistoryCutoffEndTime = requestPlan.endTime;
                                }

                                if (_emptyOlderHistoryConsecutiveCount >= MaxConsecutiveEmptyOlderHistory)
                                {
                                    _noMoreHistoryData = true;
                                }
                            }
                        }
                        else
                        {
                            // Any data for the range clears its failure count and block and lifts
                            // the no-more-history state.
                            ClearHistoryRangeFailure(requestPlan.startTime, requestPlan.endTime);
                            _emptyOlderHistoryConsecutiveCount = 0;
                            _noMoreHistoryData = false;
                            _noMoreHistoryCutoffEndTime = DateTime.MinValue;
                        }

                        // Marks range dates without values as covered so GetRequestTimeRange moves
                        // on to the next gap; timer responses leave these marks alone.
                        UpdateNoDataDates(requestPlan.startTime, requestPlan.endTime, responseDates);
                    }
                    UpdateRequestedTimeRange();
                }

                // _isGettingResult is still true here, so this CalcPlotData plans no new request;
                // the next gap is requested on a later call.
                CalcPlotData(security);
                InitVisualParameter();
                _columnPlotter?.DoPlot();
                ReplotPriceLimitsIfNeeded(security);
                OnTitleUpdate();
            });
        }
        finally
        {
            // Runs even when the request or parsing throws, so the next CalcPlotData can plan
            // again.
            _isGettingResult = false;
            _requestSemaphore.Release();
        }
    }

    /// <summary>
    /// Raised after each handled response so the owner can redraw the title.
    /// </summary>
    public event Action TitleUpdateRequestedEvent;

    protected virtual void OnTitleUpdate()
    {
        TitleUpdateRequestedEvent?.Invoke();
    }

    protected abstract void ClearIndicatorData();
    protected abstract IEnumerable<DateTime> GetIndicatorDates();
    protected abstract bool TryGetIndicatorValue(DateTime date, out double value);
    protected abstract bool TryParseResponse(string response, string securityCode, out TResponse result);
    protected abstract IReadOnlyCollection<DateTime> GetResponseDates(TResponse responseData);
    protected abstract void MergeResponseData(TResponse responseData);

    /// <summary>
    /// Needs the date in the candle cache and a non-NaN indicator value; the column runs from 0 to
    /// the value, hollow on rising candles and filled on falling ones.
    /// </summary>
    private bool TryCreateColumnPoint(DateTime date, int index, CandleLineDataSet candleSeriesData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleCache, out ColumnPonit point)
    {
        point = null;

        if (!candleCache.TryGetValue(date, out var candleFields) || !TryGetIndicatorValue(date, out var value) || double.IsNaN(value))
        {
            return false;
        }

        // A missing close or open is passed on as NaN to the rise check.
        double close = candleFields.TryGetValue(QuoteFields.close, out var closeValue) ? closeValue.ValueAsDouble() : double.NaN;
        double open = candleFields.TryGetValue(QuoteFields.open, out var openValue) ? openValue.ValueAsDouble() : double.NaN;
        bool isRise = ChartHelpers.IsRise(index, close, open, candleSeriesData, candleCache);
        Pen borderPen = isRise ? CandleConfig.NormalCandleLineBorderRisePen : CandleConfig.NormalCandleLineBorderFallPen;

        point = new ColumnPonit(date, 0, value, borderPen, false, -1)
        {
            isFill = !isRise,
            fillBrush = isRise ? CandleConfig.NormalCandleLineBodyRisePen.Brush : CandleConfig.NormalCandleLineBodyFallPen.Brush,
        };

        return true;
    }

    /// <summary>
    /// Keeps the point only when the candle is on the visible series, has cached fields including
    /// close and open, and has an indicator value.
    /// </summary>
    private bool TryCreatePriceLimitsPoint(DateTime date, CandleLineDataSet candleSeriesData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleCache, LimitState limitState, Pen pen, Brush fillBrush, out ColumnPonit point)
    {
        point = null;

        int candleIndex = candleSeriesData.points.FindIndex(v => v.date_time == date);
        if (candleIndex < 0
            || !candleCache.TryGetValue(date, out Dictionary<Field, FieldValue> candleFields)
            || !TryGetIndicatorValue(date, out var value)
            || double.IsNaN(value))
        {
            return false;
        }

        double close = candleFields[QuoteFields.close].ValueAsDouble();
        double open = candleFields[QuoteFields.open].ValueAsDouble();
        bool isRise = ChartHelpers.IsRise(candleIndex, close, open, candleSeriesData, candleCache);
        // A column is skipped when the limit state's direction disagrees with the candle's, for
        // example a Fall state on a rising candle.
        if (isRise && (limitState == LimitState.DownLoop || limitState == LimitState.Fall)
            || !isRise && (limitState == LimitState.UpLoop || limitState == LimitState.Rise))
        {
            return false;
        }

        point = new ColumnPonit(date, 0, value, pen, false, -1)
        {
            isFill = !isRise,
            fillBrush = fillBrush,
        };

        return true;
    }

    /// <summary>
    /// Only good securities on the day period in the three listed markets are requested.
    /// </summary>
    private bool IsSupportedSecurity()
    {
        return Security.IsGood(_candleDataHandler.curSecurity) &&
               ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod == Periods.day &&
               _candleDataHandler.curSecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.USTM);
    }

    /// <summary>
    /// Times are sent as local Unix timestamps in text; one index entry carries all codes and all
    /// requested index ids.
    /// </summary>
    private static async Task<string> RequestIntervalDataAsync(
        DateTime start,
        DateTime end,
        string timeType,
        List<string> codes,
        List<string> indexids)
    {
        var requestModel = new RequestIntervalDataModel
        {
            TimeRange = new IntervalTimeRange
            {
                Start = WeldalioHelper.DateTimeToLocalUnixTimeStamp(start).ToString(),
                End = WeldalioHelper.DateTimeToLocalUnixTimeStamp(end).ToString(),
                TimeType = timeType,
            },
            Indexes = new List<IntervalIndex>
            {
                new IntervalIndex
                {
                    Codes = codes ?? new List<string>(),
                    IndexInfos = indexids?.Select(it => new IntervalIndexinfo { IndexId = it }).ToList(),
                }
            }
        };

        return await RequestIntervalData(requestModel);
    }

    /// <summary>
    /// Races the request against a delay; on timeout the request is not cancelled but its result is
    /// ignored and an empty string is returned.
    /// </summary>
    private static async Task<string> RequestIntervalData(RequestIntervalDataModel requestModel)
    {
        var requestTask = DataApiHelper.RequestTelsatixIntervalDataStringAsync(requestModel, RequestSourceId);
        var timeoutTask = Task.Delay(RequestTimeout);
        if (await Task.WhenAny(requestTask, timeoutTask) == timeoutTask)
        {
            Logger.Warning(
                $"RequestIntervalData timeout after {RequestTimeout.TotalSeconds} seconds",
                true);
            return string.Empty;
        }

        var response = await requestTask;
        return response;
    }

    /// <summary>
    /// The timer asks only for today, and only when the last candle is today. Otherwise it returns
    /// the first run of uncovered dates: with days 1 and 2 covered, 3 and 4 uncovered and 5
    /// covered, the range is 3 to 4.
    /// </summary>
    private (bool shouldRequest, DateTime startTime, DateTime endTime) GetRequestTimeRange(bool isOnTimer)
    {
        CandleLineDataSet candleSeriesData = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();
        if (candleSeriesData is null || candleSeriesData.points is null || candleSeriesData.points.Count == 0)
        {
            return (false, DateTime.MinValue, DateTime.MinValue);
        }

        var candleDates = candleSeriesData.points
            .Select(it => it.date_time.Date)
            .Distinct()
            .OrderBy(it => it)
            .ToList();

        if (candleDates.Count == 0)
        {
            return (false, DateTime.MinValue, DateTime.MinValue);
        }

        DateTime endTime = candleDates.Last();
        if (isOnTimer && endTime == DateTime.Now.Date)
        {
            return (true, endTime, endTime);
        }

        DateTime? startTime = null;
        DateTime lastCandleStart = DateTime.MinValue;
        foreach (var candleDate in candleDates)
        {
            if (IsTradeDateCovered(candleDate))
            {
                if (startTime.HasValue)
                {
                    // Stopping at the first covered date after the run keeps each request to one
                    // contiguous block.
                    break;
                }
                continue;
            }

            if (!startTime.HasValue)
            {
                startTime = candleDate;
            }
            lastCandleStart = candleDate;
        }

        if (startTime.HasValue)
        {
            return (true, startTime.Value, lastCandleStart);
        }

        return (false, DateTime.MinValue, DateTime.MinValue);
    }

    /// <summary>
    /// A date counts as covered when it holds an indicator value or was confirmed as having none.
    /// </summary>
    private bool IsTradeDateCovered(DateTime tradeDate)
    {
        tradeDate = tradeDate.Date;
        return _knownNoDataDates.Contains(tradeDate)
               || GetIndicatorDates().Contains(tradeDate);
    }

    /// <summary>
    /// Every cached trade date in the range absent from the response is marked as no-data; dates
    /// present are unmarked.
    /// </summary>
    private void UpdateNoDataDates(DateTime startTime, DateTime endTime, IEnumerable<DateTime> responseDates)
    {
        var rangeCandleDates = GetTradeDatesInCacheRange(startTime, endTime);
        if (rangeCandleDates.Count == 0)
        {
            return;
        }

        var responseDateSet = new HashSet<DateTime>(responseDates.Select(it => it.Date));
        foreach (var tradeDate in rangeCandleDates)
        {
            if (responseDateSet.Contains(tradeDate))
            {
                _knownNoDataDates.Remove(tradeDate);
            }
            else
            {
                _knownNoDataDates.Add(tradeDate);
            }
        }
    }

    /// <summary>
    /// Both ends are inclusive and compared by day only.
    /// </summary>
    private List<DateTime> GetTradeDatesInCacheRange(DateTime startTime, DateTime endTime)
    {
        var candleCache = ((ICandleOuterDataProvider)_candleDataHandler).GetAllCandleCacheData();
        if (candleCache is null || candleCache.Count == 0)
        {
            return new List<DateTime>();
        }

        return candleCache.Keys
            .Select(it => it.Date)
            .Where(it => it >= startTime.Date && it <= endTime.Date)
            .Distinct()
            .OrderBy(it => it)
            .ToList();
    }

    /// <summary>
    /// Ranges with the same start and end day share one key whatever their time parts.
    /// </summary>
    private static string GetHistoryRangeKey(DateTime startTime, DateTime endTime)
    {
        return $"{startTime:yyyyMMdd}-{endTime:yyyyMMdd}";
    }

    private bool IsHistoryRangeBlocked(DateTime startTime, DateTime endTime)
    {
        return _blockedHistoryRangeKeys.Contains(GetHistoryRangeKey(startTime, endTime));
    }

    /// <summary>
    /// With MaxEmptyHistoryRangeFailures at 3, the third empty response for the same key blocks it.
    /// </summary>
    private void RegisterEmptyHistoryRangeFailure(DateTime startTime, DateTime endTime)
    {
        var key = GetHistoryRangeKey(startTime, endTime);
        var failureCount = _emptyHistoryRangeFailures.TryGetValue(key, out var current) ? current + 1 : 1;
        _emptyHistoryRangeFailures[key] = failureCount;
        if (failureCount >= MaxEmptyHistoryRangeFailures)
        {
            _blockedHistoryRangeKeys.Add(key);
        }
    }

    private void ClearHistoryRangeFailure(DateTime startTime, DateTime endTime)
    {
        var key = GetHistoryRangeKey(startTime, endTime);
        _emptyHistoryRangeFailures.Remove(key);
        _blockedHistoryRangeKeys.Remove(key);
    }

    /// <summary>
    /// First and last dates holding values; used to tell whether a later history request lies
    /// before the covered span.
    /// </summary>
    private void UpdateRequestedTimeRange()
    {
        var indicatorDates = GetIndicatorDates().Select(it => it.Date).OrderBy(it => it).ToList();
        if (indicatorDates.Count == 0)
        {
            _requestedStartTime = DateTime.MinValue;
            _requestedEndTime = DateTime.MinValue;
            return;
        }

        _requestedStartTime = indicatorDates.First();
        _requestedEndTime = indicatorDates.Last();
    }

    /// <summary>
    /// Both series share the candle geometry so the columns sit under their candles.
    /// </summary>
    private CandleColumnLineParameter GetColumnLineParameter(ColumnDataSet seriesData)
    {
        return new CandleColumnLineParameter()
        {
            plot_area = plotAreaData.GetPlotArea(),
            series_data = seriesData,
            axis_x = BaseXAxisHandler.GetXAxis(),
            axis_y = BaseYAxisHandler.GetYAxis(),
            stickWidth = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickWidth,
            stickInterval = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickInterval,
            leftDefaultMargin = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().leftDefaultMargin,
            LineWidth = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickWidth,
        };
    }

    /// <summary>
    /// NaN values give a placeholder that keeps the slot for its candle.
    /// </summary>
    private static ColumnPonit CreateEmptyPoint(DateTime date)
    {
        return new ColumnPonit(date, double.NaN, double.NaN, ChartHelpers.RisePen, true, -1);
    }

}
