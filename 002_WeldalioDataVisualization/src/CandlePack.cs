using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using LimitState = Weldalio.Context.LimitState;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A candle pack whose data handler is the candle chart's own, typed as such for its callers
    /// (the chart group hands it to the indicator handlers as their candle provider).
    /// </summary>
    public abstract class CandleMainBasePack : CandleBasePack
    {
        public sealed override BaseDataHandler DataHandler => CandleHandler;

        protected abstract CandleDataHandler CandleHandler { get; }
    }

    /// <summary>
    /// The candle chart's main pane: the candles of the data handler's window drawn in the
    /// current K-line style, the main-chart indicators over them (currentMainIndicators), the
    /// zoom (an index into ChartHelpers' stick widths, kept when locked) and the candles coloured
    /// by their price-limit state.
    /// </summary>
    public partial class CandlePack : CandleMainBasePack, INotifyPropertyChanged
    {
        private readonly CandleDataHandler candleDataHandler = new CandleDataHandler();
        private readonly SortedDictionary<LimitState, BoolMelviNexColorChangeData> _limitColorDic = new SortedDictionary<LimitState, BoolMelviNexColorChangeData>();
        private CandleVisual candlePlotter = new NormalKLineVisual();
        private TaskCompletionSource<bool> _syncBinding = new TaskCompletionSource<bool>();
        private Security _security = Security.BadSecurity;
        private int _zoomIndex = ChartHelpers.defaultZoomIndex;
        private bool? _isLockZoomIndex;

        public event PropertyChangedEventHandler PropertyChanged;

        public override string PackKey { get; protected set; }

        public override string PackName { get; protected set; }

        protected override CandleDataHandler CandleHandler => candleDataHandler;

        public new CandleDataHandler DataHandler => candleDataHandler;

        /// <summary>
        /// The indicators drawn over the candles.
        /// </summary>
        public List<CandleIndicatorsBaseDataHandler> currentMainIndicators { get; } = new List<CandleIndicatorsBaseDataHandler>();

        /// <summary>
        /// The pack stands in a plug-in's chart, which keeps its own zoom.
        /// </summary>
        public bool IsCandleInPlugin { get; set; }

        public override Security security
        {
            get => _security;
            set
            {
                _security = value;
                candleDataHandler.curSecurity = value;
                Digit = "F" + collection_profile.GetCodeDecimal(value);
            }
        }

        public int YAxisRow
        {
            get => ((CandleYAxisHandler)candleDataHandler.BaseYAxisHandler).YAxisRow;
            set => ((CandleYAxisHandler)candleDataHandler.BaseYAxisHandler).YAxisRow = value;
        }

        /// <summary>
        /// The zoom step: an index into ChartHelpers.stickWidths and stickIntervals.
        /// </summary>
        public int ZoomIndex
        {
            get => _zoomIndex;
            set
            {
                _zoomIndex = Math.Max(0, Math.Min(ChartHelpers.stickWidths.Length - 1, value));
                candleDataHandler.stickWidth = ChartHelpers.stickWidths[_zoomIndex];
                candleDataHandler.stickInterval = ChartHelpers.stickIntervals[_zoomIndex];
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether the zoom is locked for every candle chart (null: never set).
        /// </summary>
        public bool? IsLockZoomIndex
        {
            get => _isLockZoomIndex;
            set
            {
                _isLockZoomIndex = value;
                OnPropertyChanged();
            }
        }

        public CandlePack(string packKey)
        {
            PackKey = packKey;
            PackName = packKey;
            foreach (LimitState state in Enum.GetValues(typeof(LimitState)))
            {
                _limitColorDic[state] = new BoolMelviNexColorChangeData();
            }
            var candleInstance = CandleInstance.GetInstance();
            if (candleInstance.IsLock && candleInstance.ZoomIndex >= 0)
            {
                _isLockZoomIndex = true;
                ZoomIndex = candleInstance.ZoomIndex;
            }
            else
            {
                ZoomIndex = ChartHelpers.defaultZoomIndex;
            }
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Keeps a locked zoom for the other candle charts and the next start.
        /// </summary>
        public void SaveZoomIndex()
        {
            var candleInstance = CandleInstance.GetInstance();
            candleInstance.IsLock = IsLockZoomIndex == true;
            if (IsLockZoomIndex == true)
            {
                candleInstance.ZoomIndex = ZoomIndex;
            }
        }

        public double GetStickWidth() => candleDataHandler.stickWidth;

        public double GetStickInterval() => candleDataHandler.stickInterval;

        public CandleLineDataSet GetCandleData() => candleDataHandler.MainCandleSeriesData;

        /// <summary>
        /// The newest shown candle's time.
        /// </summary>
        public DateTime GetLastShowTime()
        {
            var points = candleDataHandler.MainCandleSeriesData.points;
            return points.Count > 0 ? points[points.Count - 1].date_time : DateTime.MinValue;
        }

        #region data

        public override void ClearData()
        {
            candleDataHandler.ClearData();
            foreach (var item in _limitColorDic.Values)
            {
                item.SeriesData.Clear();
            }
            foreach (var indicator in currentMainIndicators)
            {
                indicator.ClearData();
            }
        }

        /// <summary>
        /// The candles of the window, then the shown main-chart indicators on them.
        /// </summary>
        public override void CalcPlotData(Security calSecurity = null, bool isPush = false)
        {
            candleDataHandler.CalcPlotData(calSecurity ?? security);
            CalcOverlapData();
            foreach (var indicator in currentMainIndicators.Where(i => i.IsVisible))
            {
                indicator.plotAreaData = PlotAreaData;
                indicator.CalcPlotData(calSecurity ?? security, isPush);
            }
        }

        /// <summary>
        /// Recalculates the main-chart indicator of key.
        /// </summary>
        public void CalcualteMainIndicatorAllData(string key, Security calSecurity)
        {
            foreach (var indicator in currentMainIndicators.Where(i => i.PackKey == key))
            {
                indicator.CalcPlotData(calSecurity, false);
            }
        }

        /// <summary>
        /// The outer data (beyond the candles) of the shown main-chart indicators that need it.
        /// With isRequestMoreCount the candle cache grew, so the indicators' data is asked again.
        /// </summary>
        public async Task RequestMainIndicatorExtraData(bool isRequestMoreCount = false)
        {
            foreach (var indicator in currentMainIndicators.Where(i => i.IsVisible && i.IsNeedRequestOtherData).ToList())
            {
                await indicator.RequestOtherData();
            }
        }

        /// <summary>
        /// Asks the cached candles again when the indicators added fields to the request.
        /// </summary>
        public async Task RequestIndicatorAddtionalFieldDataAsync(Security reqSecurity)
        {
            var cache = candleDataHandler.GetAllCandleCacheData();
            if (candleDataHandler.AdditionFieldList.Count == 0 || cache.Count == 0)
            {
                return;
            }
            var first = cache.Keys.First();
            if (cache.Values.All(row => candleDataHandler.AdditionFieldList.All(f => row.ContainsKey(f))))
            {
                return;
            }
            await candleDataHandler.RequestCandleData(reqSecurity, cache.Count, DateTime.Now);
            if (cache.Keys.First() > first)
            {
                await candleDataHandler.RequestFrontCandleData(reqSecurity, first);
            }
        }

        #endregion

        #region zoom and window

        /// <summary>
        /// One zoom step to thinner sticks (more candles), the candle at date kept under mouseX;
        /// when the window then reaches before the cache, older candles are asked for.
        /// </summary>
        public async Task<ChartReplotAndRequestArgs> ZoomIn(DateTime date, double mouseX)
        {
            var result = new ChartReplotAndRequestArgs();
            if (ZoomIndex >= ChartHelpers.stickWidths.Length - 1)
            {
                return result;
            }
            int anchor = AnchorIndex(date);
            ZoomIndex++;
            int first = anchor - candleDataHandler.GetIndexByMouseX(mouseX);
            if (first < 0 && !candleDataHandler.isDataToLeftEnd)
            {
                int before = candleDataHandler.GetCacheCount();
                await candleDataHandler.RequestFrontCandleData(security, -first + candleDataHandler.additional_request_count);
                int added = candleDataHandler.GetCacheCount() - before;
                first += added;
                result.NeedRequest = added > 0;
            }
            candleDataHandler.IndexOfFirstKlineInCache = Math.Max(0, first);
            result.NeedReplot = true;
            return result;
        }

        /// <summary>
        /// One zoom step to wider sticks (fewer candles), the candle at date kept under mouseX.
        /// </summary>
        public void ZoomOut(DateTime date, double mouseX)
        {
            if (ZoomIndex <= 0)
            {
                return;
            }
            int anchor = AnchorIndex(date);
            ZoomIndex--;
            int underMouse = (int)Math.Floor((mouseX - (PlotAreaData?.GetPlotArea().X ?? 0) - candleDataHandler.LeftDefaultMargin) / (candleDataHandler.stickWidth + candleDataHandler.stickInterval));
            candleDataHandler.IndexOfFirstKlineInCache = Math.Max(0, anchor - Math.Max(0, underMouse));
        }

        private int AnchorIndex(DateTime date)
        {
            int anchor = candleDataHandler.GetIndexByDatetimeInCache(date);
            return anchor >= 0 ? anchor : candleDataHandler.GetCacheCount() - 1;
        }

        /// <summary>
        /// Zooms to the sticks of zoomParms and shows the window ending at the cache index
        /// lastIndex; false when nothing changed.
        /// </summary>
        public bool DateRangeZoom(int lastIndex, (int zoomIndex, double width, double interval, int showCount) zoomParms)
        {
            int oldFirst = candleDataHandler.IndexOfFirstKlineInCache;
            double oldWidth = candleDataHandler.stickWidth, oldInterval = candleDataHandler.stickInterval;
            _zoomIndex = Math.Max(0, Math.Min(ChartHelpers.stickWidths.Length - 1, zoomParms.zoomIndex));
            candleDataHandler.stickWidth = zoomParms.width;
            candleDataHandler.stickInterval = zoomParms.interval;
            OnPropertyChanged(nameof(ZoomIndex));
            candleDataHandler.IndexOfFirstKlineInCache = Math.Max(0, lastIndex - zoomParms.showCount + 1);
            return oldFirst != candleDataHandler.IndexOfFirstKlineInCache || oldWidth != zoomParms.width || oldInterval != zoomParms.interval;
        }

        /// <summary>
        /// Centres the window on the candle of intermediateDate.
        /// </summary>
        public void SetIntermediateTime(Period period, DateTime intermediateDate)
        {
            int index = candleDataHandler.GetDatePointIndex(period, intermediateDate, true);
            if (index < 0)
            {
                return;
            }
            candleDataHandler.SetShowWindowEnd(index + candleDataHandler.GetShowCount() / 2);
        }

        /// <summary>
        /// Moves the window by shift candles; false when it stood at that end already.
        /// </summary>
        public bool UpdateAndPlotWhenKlineMove(int shift)
        {
            int old = candleDataHandler.IndexOfFirstKlineInCache;
            candleDataHandler.MoveShowWindow(shift);
            if (old == candleDataHandler.IndexOfFirstKlineInCache)
            {
                return false;
            }
            CalcPlotData(security);
            return true;
        }

        /// <summary>
        /// The time of the cached candle at x, also left of the window; MinValue outside the cache.
        /// </summary>
        public DateTime GetHistoryMouseXToDateTime(double x)
        {
            if (PlotAreaData == null)
            {
                return DateTime.MinValue;
            }
            int offset = (int)Math.Floor((x - PlotAreaData.GetPlotArea().X - candleDataHandler.LeftDefaultMargin) / (candleDataHandler.stickWidth + candleDataHandler.stickInterval));
            int index = Math.Max(0, candleDataHandler.IndexOfFirstKlineInCache) + offset;
            var keys = candleDataHandler.GetAllCandleCacheData().Keys;
            return index >= 0 && index < keys.Count ? keys.ElementAt(index) : DateTime.MinValue;
        }

        /// <summary>
        /// A day candle's limit state: 涨停 at the upper limit, 跌停 at the lower one, 停牌 without
        /// trade; "--" otherwise or when the candle or its limits are not cached.
        /// </summary>
        public string GetCandleStateByDateTime(DateTime dateTime)
        {
            if (!candleDataHandler.GetAllCandleCacheData().TryGetValue(dateTime, out var row))
            {
                return "--";
            }
            double close = candleDataHandler.GetValue(row, QuoteFields.close);
            double volume = candleDataHandler.GetValue(row, QuoteFields.transaction_volume);
            double upper = candleDataHandler.GetValue(row, QuoteFields.upperlim);
            double lower = candleDataHandler.GetValue(row, QuoteFields.lowerlim);
            if (volume == 0)
            {
                return "停牌";
            }
            if (!double.IsNaN(upper) && upper > 0 && close >= upper)
            {
                return "涨停";
            }
            if (!double.IsNaN(lower) && lower > 0 && close <= lower)
            {
                return "跌停";
            }
            return "--";
        }

        #endregion

        #region drawing

        /// <summary>
        /// The y axis's value type (price, ratio...); a ratio axis stands on the first shown open.
        /// </summary>
        public void SetCandleYAxisType(YAxisValueType yType, bool isRecalc)
        {
            var yHandler = candleDataHandler.BaseYAxisHandler;
            yHandler.YLeftAxisType = yType;
            yHandler.YRightAxisType = yType;
            if (isRecalc)
            {
                CalcPlotData(security);
            }
            var points = candleDataHandler.MainCandleSeriesData.points;
            if (points.Count > 0)
            {
                yHandler.SetYBaseValue(points[0].open);
                yHandler.SetYaBaseValue(points[0].open);
            }
        }

        /// <summary>
        /// The candle visual of the current K-line style, with the limit-state visuals, goes into
        /// the chart; the shown main-chart indicators put theirs.
        /// </summary>
        public override void InitVisual()
        {
            if (bindChart == null)
            {
                return;
            }
            bindChart.AdjustVisuals(candlePlotter, VisualType.MainVisual, CurdType.Remove);
            candlePlotter = CreateCandleVisual(CandleConfig.CurrentKLineType);
            bindChart.AdjustVisuals(candlePlotter);
            foreach (var item in _limitColorDic.Values)
            {
                bindChart.AdjustVisuals(item.ColumnPlotter);
            }
            foreach (var indicator in currentMainIndicators.Where(i => i.IsVisible))
            {
                indicator.InitVisual(bindChart);
            }
        }

        private static CandleVisual CreateCandleVisual(KLineType type)
        {
            switch (type)
            {
                case KLineType.AverageKLine: return new AverageKLineVisual();
                case KLineType.SolidKLine: return new SolidKLineVisual();
                case KLineType.AmericanLine: return new AmericaKLineVisual();
                case KLineType.BaseLineMap: return new BaseLineKLineVisual();
                case KLineType.AreaMap: return new AreaMapKLineVisual();
                default: return new NormalKLineVisual();
            }
        }

        /// <summary>
        /// The drawing parameters of the candles (theme pens) and of the shown indicators, then
        /// the binding is complete for those waiting on it.
        /// </summary>
        public override void PlotParameterInit(bool isPush = false)
        {
            if (PlotAreaData == null || !PlotAreaData.IsValid())
            {
                return;
            }
            var parameter = candlePlotter.CandleParameter;
            FillCandleParameter(parameter, candleDataHandler.MainCandleSeriesData);
            parameter.IsShowMinMax = true;
            parameter.MinMaxDecimal = Digit;
            parameter.body_rise_brush = CandleConfig.NormalCandleLineBodyRisePen.Brush;
            parameter.body_fall_brush = CandleConfig.NormalCandleLineBodyFallPen.Brush;
            parameter.border_rise_pen = CandleConfig.NormalCandleLineBorderRisePen;
            parameter.border_fall_pen = CandleConfig.NormalCandleLineBorderFallPen;
            parameter.line_rise_pen = CandleConfig.NormalCandleLineRisePen;
            parameter.line_fall_pen = CandleConfig.NormalCandleLineFallPen;
            parameter.rise_pen = CandleConfig.RisePen;
            parameter.fall_pen = CandleConfig.FallPen;
            parameter.line_pen = CandleConfig.LinePen;
            parameter.area_fill_color = CandleConfig.AreaFillColor;
            parameter.baseline_pen = CandleConfig.BaselinePen;
            parameter.baseline_topline_pen = CandleConfig.BaselineTopLinePen;
            parameter.baseline_bottomline_pen = CandleConfig.BaselineBottomLinePen;
            parameter.baseline_topfill_color = CandleConfig.BaselineTopFillColor;
            parameter.baseline_bottomfill_color = CandleConfig.BaselineBottomFillColor;
            parameter.baseline_postion = CandleConfig.BaselinePostion;
            parameter.linear_type = CandleConfig.LinearType;
            parameter.auto_line_width = CandleConfig.AutoLineWidth;
            foreach (var indicator in currentMainIndicators.Where(i => i.IsVisible))
            {
                InitVisualParameter(indicator);
            }
            InitOverlapParameters();
            NotifySyncBindingComplete();
        }

        private void FillCandleParameter(CandleParameter parameter, CandleLineDataSet data)
        {
            var shown = candleDataHandler.MainCandleSeriesData;
            data.stickWidth = shown.stickWidth;
            data.stickInterval = shown.stickInterval;
            data.leftDefaultMargin = shown.leftDefaultMargin;
            parameter.plot_area = PlotAreaData.GetPlotArea();
            parameter.series_data = data;
            parameter.axis_x = candleDataHandler.GetXAxis();
            parameter.axis_y = candleDataHandler.GetYAxis();
            parameter.isMainCandle = ReferenceEquals(data, shown);
            parameter.VisibleFirstOpen = shown.points.Count > 0 ? shown.points[0].open : double.NaN;
            parameter.FieldValueCacheDic = candleDataHandler.GetAllCandleCacheData();
        }

        /// <summary>
        /// A main-chart indicator's drawing parameters on the candle pane.
        /// </summary>
        public void InitVisualParameter(IndicatorsBaseDataHandler indicator)
        {
            indicator.plotAreaData = PlotAreaData;
            indicator.InitVisualParameter();
        }

        public void NotifySyncBindingComplete()
        {
            _syncBinding.TrySetResult(true);
        }

        /// <summary>
        /// Completes when the drawing parameters are next bound.
        /// </summary>
        public Task WaitForSyncBindingComplete()
        {
            if (_syncBinding.Task.IsCompleted)
            {
                _syncBinding = new TaskCompletionSource<bool>();
            }
            return _syncBinding.Task;
        }

        /// <summary>
        /// The shown candles on the dates of each limit state, in the state's pen.
        /// </summary>
        public void InitPriceLimitsPlotParameter(PriceLimitsEventArgs args)
        {
            foreach (var item in _limitColorDic.Values)
            {
                item.SeriesData.Clear();
            }
            if (args?.DataDic == null || PlotAreaData == null)
            {
                return;
            }
            var cache = candleDataHandler.GetAllCandleCacheData();
            var shown = candleDataHandler.MainCandleSeriesData.points;
            foreach (var item in args.DataDic)
            {
                if (!_limitColorDic.TryGetValue(item.Key, out var colorData))
                {
                    continue;
                }
                foreach (var date in item.Value.Where(d => cache.ContainsKey(d) && shown.Any(p => p.date_time == d)))
                {
                    var point = CandleDataHandler.ToCandlePoint(date, cache[date]);
                    if (point != null)
                    {
                        colorData.SeriesData.Append(point);
                    }
                }
                FillCandleParameter(colorData.ColumnPlotter.CandleParameter, colorData.SeriesData);
                Pen pen = ChartHelpers.GetCurrentLimitStatePen(item.Key, args);
                Brush brush = ChartHelpers.DrawWithKLineDefaultBrush(item.Key) ? Theme.Brushes[BrushKeys.F1] : pen.Brush;
                var parameter = colorData.ColumnPlotter.CandleParameter;
                parameter.IsShowMinMax = false;
                parameter.border_rise_pen = parameter.border_fall_pen = pen;
                parameter.line_rise_pen = parameter.line_fall_pen = pen;
                parameter.body_rise_brush = parameter.body_fall_brush = brush;
            }
        }

        public void PriceLimitsPlot()
        {
            foreach (var item in _limitColorDic.Values)
            {
                item.ColumnPlotter.DoPlot();
            }
        }

        #endregion
    }
}
