/*
 * Draws a spot-price polyline on a candle chart, using data from CommodityDataManager.
 * RequestOtherData loads a date-keyed price map for the current security and K-line period.
 * CalcPlotData walks the candle points and keeps each date found in that map as a polyline point.
 * It then feeds the points' high and low into either the candle price range or the indicator's own
 * Y axis. InitVisualParameter turns the points into one drawing parameter, and GetTitleInfoDataSet
 * builds the title segments for a date from the same map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Jalsavan.Sdk;

namespace Weldalio.DataVisualization
{
    public class CandleCommodityHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Rebuilt from scratch on each CalcPlotData, with one point per candle date that has a
        /// spot price.
        /// </summary>
        private readonly PolyLineDataSet _closePriceSeriesData = new PolyLineDataSet();     // 现货价格曲线点集.
        private readonly IPolyLineVisual _closePricePlotter = new PolyLineVisual();         // 现货价格曲线.

        /// <summary>
        /// Together with _yAxisMax this pair is a sentinel range, restored on ClearData and at the
        /// start of every calculation and overwritten only when candle data exists.
        /// </summary>
        private double _yAxisMin = double.MinValue;
        private double _yAxisMax = double.MaxValue;

        /// <summary>
        /// Reused list: GetTitleInfoDataSet clears and refills it on each call, so callers always
        /// get this same instance back.
        /// </summary>
        private readonly List<MainTitleChartEventArgs> _titleArgsList = new List<MainTitleChartEventArgs>();
        private readonly MainTitleChartEventArgs _titleNameArgs = new MainTitleChartEventArgs("现货价格 ", BrushKeys.SecurityName);
        /// <summary>
        /// Shared title object whose TitleMsg, TitleBrushKey and IsRise are overwritten in place on
        /// each title build.
        /// </summary>
        private readonly MainTitleChartEventArgs _titleCommodityPrice = new MainTitleChartEventArgs("现货价: ", BrushKeys.Gray9);
        private readonly MainTitleChartEventArgs _titleNotSupportVariety = new MainTitleChartEventArgs("该合约暂无现货价格", BrushKeys.Gray9);
        private readonly MainTitleChartEventArgs _periodNotSupportTitleInfo = new MainTitleChartEventArgs("仅适用于日线及以上周期", BrushKeys.Gray9);

        /// <summary>
        /// RequestOtherData replaces this reference with the manager's map, while ClearData empties
        /// it in place.
        /// </summary>
        private ConcurrentDictionary<DateTime, PriceItemPlotData> _commodityPriceMap = new ConcurrentDictionary<DateTime, PriceItemPlotData>(); // 现货价格字典(k:时间,v:价格)
        /// <summary>
        /// Date of the last candle seen by CalcPlotData, used by the title to tell the newest bar
        /// apart from older bars that lack a price.
        /// </summary>
        private DateTime _latestDateTime = DateTime.MinValue; // 当前最新数据时间
        // 初始化.
        public CandleCommodityHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Registers the polyline with the base handler's visual list.
            visualList.Add(_closePricePlotter);
            CandleDataHandler = candleDataHandler;
            IsNeedRequestOtherData = true;
        }


        // 请求数据协议,使用现货对应的KLine周期数据
        public override async Task RequestOtherData(bool isRequestLatest, bool isRequestMoreCount)
        {
            // Does nothing when the current security is not good.
            if (!Security.IsGood(CandleDataHandler.curSecurity))
                return;

            // -1 means the K-line period has no matching commodity period, and then the existing
            // map is left untouched.
            var commodityKLinePeriod = CandleIndicatorsBaseDataHandler.GetPeriodType(CandleDataHandler.KlinePeriod);
            if (commodityKLinePeriod == -1)
                return;

            // Yields first so that the caller regains control before the commodity data load
            // begins.
            await Task.Yield();
            await CommodityDataManager.InitCurrentSecurityCommodityDataAsync(CandleDataHandler.curSecurity, commodityKLinePeriod);
            // Fetched only after initialisation has been awaited, and it replaces the map rather
            // than merging into it.
            _commodityPriceMap = CommodityDataManager.GetSpotPlotData(CandleDataHandler.curSecurity, commodityKLinePeriod);
        }

        
        public override void ClearData()
        {
            _commodityPriceMap.Clear();
            _closePricePlotter.listParameter.Clear();
            _yAxisMin = double.MinValue;
            _yAxisMax = double.MaxValue;
            CommodityDataManager.ClearCacheData();
        }


        // 计算曲线的数据.
        public override void CalcPlotData(Security calSecurity, bool isPush, bool isCalAllData, bool isFromChartLinkage, bool isReplay)
        {
            // Reset before the early return below, so missing or empty candle data leaves an empty
            // line and the sentinel range.
            _closePriceSeriesData.points.Clear();
            _yAxisMin = double.MinValue;
            _yAxisMax = double.MaxValue;
            var candleSeriesData = CandleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
                return;

            CalcCommodityPrice(candleSeriesData);
            // Set after the map lookup, from the last candle point.
            _latestDateTime = candleSeriesData.points[candleSeriesData.points.Count - 1].date_time;
        }
        private void CalcCommodityPrice(CandleLineDataSet candleSeriesData)
        {
            // For example, with candles on Mon, Tue and Wed and spot prices only for Mon and Wed,
            // two points are added, each with its own x index, and Tue is skipped.
            foreach (CandlePoint item in candleSeriesData.points)
            {
                var dateTime = item.date_time;
                if (!_commodityPriceMap.ContainsKey(dateTime))
                    continue;

                var plotData = _commodityPriceMap[dateTime];
                // The x index comes from the base X axis, so the point lines up with the candle
                // slot for that date.
                var index = BaseXAxisHandler.GetXAxis().value_to_index(dateTime);
                _closePriceSeriesData.points.Add(new PolyLinePoint(plotData.ConvertPrice, dateTime, index));
            }

            // 计算数据给出必要的信息.
            _yAxisMax = _closePriceSeriesData.highest;
            _yAxisMin = _closePriceSeriesData.lowest;

            var indicatorModel = IndicatorConfig.GetIndicatorModelById(IndicatorIds.CandleCommodityIndicatorId);
            if (indicatorModel != null && !double.IsNaN(_yAxisMax) && !double.IsNaN(_yAxisMin))
            {
                // As a main-chart overlay with AttachedType other than 1, the candle range is
                // widened to also hold the spot line. For example, candles at 3500–3600 and spot
                // prices at 3450–3580 give 3450–3600. With AttachedType 1 no range is touched
                // here.
                if (indicatorModel.IsMain)
                {
                    // 主图叠加非单独设置数据情况下.
                    if (indicatorModel.AttachedType != 1)
                    {
                        CandleDataHandler.maxPrice = Math.Max(_yAxisMax, CandleDataHandler.maxPrice);
                        CandleDataHandler.minPrice = Math.Min(_yAxisMin, CandleDataHandler.minPrice);
                        return;
                    }
                }
                else
                {
                    // In a sub-chart, both single-range setters get the spot price low and high.
                    BaseYAxisHandler.SetYSingleRange(_yAxisMin, _yAxisMax);
                    BaseYAxisHandler.SetYaSingleRange(_yAxisMin, _yAxisMax);
                }
            }
        }

        // 将DV的数据赋值给画图类.
        public override void InitVisual(IChartContainer chart)
        {
            // Attaches the polyline to the chart at a fixed indicator visual level.
            chart.AdjustVisuals(_closePricePlotter, VisualType.None, VisualLevelType.IndicatorCacheMainLineI2, CurdType.Default);
        }


        // 根据可见数据赋值画图参数.
        public override void InitVisualParameter(bool isPush, bool isReplay)
        {
            // Cleared first so the plotter holds at most the one parameter built below.
            _closePricePlotter.listParameter.Clear();
            CreatePolyLineParameter(0, _closePriceSeriesData, _closePricePlotter.listParameter);

            (_closePricePlotter as System.Windows.Media.DrawingVisual).SetCacheMode(CandleDataHandler.IsUseCacheMode);
        }

        /// <summary>
        /// Builds a parameter for line `index` of the indicator's line settings and adds nothing
        /// when that line is hidden or plotAreaData is null.
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var polylinePara = new PolylineParameter { isCandle = true };
            var indicatorLineList = IndicatorParameterManager.Instance.GetLineInfoList(IndicatorIds.CandleCommodityIndicatorId, CandleDataHandler.KlinePeriod);

            if (!indicatorLineList[index].IsShow)
                return;

            if (plotAreaData == null)
                return;

            polylinePara.series_pen = indicatorLineList[index].LinePen;
            polylinePara.plot_area = plotAreaData.GetPlotArea();
            polylinePara.series_data = series_data;

            // 叠加的主图.
            var model = IndicatorConfig.GetIndicatorModelById(IndicatorIds.CandleCommodityIndicatorId);
            // A main-chart indicator uses the candle handler's axes so the spot line shares the
            // candle price scale, and a sub-chart uses the base axes. If the model is null, both
            // axes stay unset.
            if (model != null)
            {
                if (model.IsMain)
                {
                    polylinePara.axis_x = CandleDataHandler.GetXAxis();
                    polylinePara.axis_y = CandleDataHandler.GetYAxis();
                }
                else
                {
                    polylinePara.axis_x = BaseXAxisHandler.GetXAxis();
                    polylinePara.axis_y = BaseYAxisHandler.GetYAxis();
                }
            }
                       
            // Stick spacing, width and left margin are copied from the candle series so the points
            // sit on candle positions.
            polylinePara.stickInterval = CandleDataHandler.GetCandleSeriesData().stickInterval;
            polylinePara.stickWidth = CandleDataHandler.GetCandleSeriesData().stickWidth;
            polylinePara.leftDefaultMargin = CandleDataHandler.GetCandleSeriesData().leftDefaultMargin;

            visualParamList.Add(polylinePara);
        }


        // 数据重新初始化完成之后设置标题.
        public override List<MainTitleChartEventArgs> GetTitleInfoDataSet(DateTime dateTime, bool isReplay)
        {
            _titleArgsList.Clear();
            // During replay the title holds only the name and a not-supported notice.
            if (isReplay)
            {
                _titleArgsList.Add(_titleNameArgs);
                _titleArgsList.Add(new MainTitleChartEventArgs("当前指标暂不支持行情回放", BrushKeys.SecurityName));
                return _titleArgsList;
            }

            _titleArgsList.Add(_titleNameArgs);
            // Periods that are not over a day get only the period notice.
            if (!CandleDataHandler.KlinePeriod.IsOverDay)
            {
                _titleArgsList.Add(_periodNotSupportTitleInfo);
                return _titleArgsList;
            }

            // An empty map or a bad security yields the no-spot-price notice.
            if (_commodityPriceMap.Count == 0 || !Security.IsGood(CandleDataHandler.curSecurity))
            {
                _titleArgsList.Add(_titleNotSupportVariety);
                return _titleArgsList;
            }

            var indicatorLineList = IndicatorParameterManager.Instance.GetLineInfoList(IndicatorIds.CandleCommodityIndicatorId, CandleDataHandler.KlinePeriod);
            var securityType = FuturesKindTypeClass.GetHomeSecurityTypeStr(CandleDataHandler.curSecurity.Code.ToString());
            var commoditySpotId = CommodityDataManager.GetSelectedSpotId(CandleDataHandler.curSecurity);
            var unit = CommodityDataManager.GetDisplayUnit(securityType, commoditySpotId);
            var dataSourceList = CommodityDataManager.GetDataSourceList(securityType, commoditySpotId);

            // No price on this date: the latest candle date gets the not-yet-updated text, and
            // other dates get "--" plus the unit. In both cases IsRise is null and the data
            // sources are still listed.
            if (!_commodityPriceMap.TryGetValue(dateTime, out var currentPriceItemPlot))
            {
                if (_latestDateTime != DateTime.MinValue && dateTime == _latestDateTime)
                {
                    _titleCommodityPrice.TitleMsg = indicatorLineList[0].Name + ":尚未更新";
                }
                else
                {
                    _titleCommodityPrice.TitleMsg = indicatorLineList[0].Name + ":--" + unit;
                }
                _titleCommodityPrice.TitleBrushKey = IndicatorBrushConverter.GetBrushKey(indicatorLineList[0].ColorIndex);
                _titleCommodityPrice.IsRise = null;
                _titleArgsList.Add(_titleCommodityPrice);

                foreach (var item in dataSourceList)
                {
                    _titleArgsList.Add(new MainTitleChartEventArgs(item + "", BrushKeys.Gray9));
                }
                return _titleArgsList;
            }
            // The previous x-axis date supplies the comparison price. For example, 3500 against
            // 3480 sets isRise true, while an equal or missing previous price leaves it null.
            DateTime lastXDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            bool? isRise = null;
            var hasLastPrice = _commodityPriceMap.TryGetValue(lastXDate, out var lastPriceItemPlot);
            if (indicatorLineList[0].IsShow)
            {
                if (hasLastPrice && currentPriceItemPlot.ConvertPrice != lastPriceItemPlot.ConvertPrice)
                {
                    isRise = currentPriceItemPlot.ConvertPrice > lastPriceItemPlot.ConvertPrice;
                }
                else
                {
                    isRise = null;
                }
                string digit = this.CandleDataHandler.GetDigit();
                // A NaN price shows "--" without a unit, and any other price is formatted with the
                // candle handler's digit format and followed by the unit.
                _titleCommodityPrice.TitleMsg = indicatorLineList[0].Name + ":" + (double.IsNaN(currentPriceItemPlot.ConvertPrice) ? "--" : (currentPriceItemPlot.ConvertPrice.ToString(digit) + unit)) + " ";
                _titleCommodityPrice.TitleBrushKey = IndicatorBrushConverter.GetBrushKey(indicatorLineList[0].ColorIndex);
                _titleCommodityPrice.IsRise = isRise;
                _titleArgsList.Add(_titleCommodityPrice);

                foreach (var item in dataSourceList)
                {
                    _titleArgsList.Add(new MainTitleChartEventArgs(item + "", BrushKeys.Gray9));
                }
            }
            return _titleArgsList;
        }


        // 找出和手指移动的日期对应的数据点.
        public override Point GetMoveNextPoint(DateTime date)
        {
            // A point whose XDateTime is DateTime.MinValue counts as no match and passes Y value 0
            // to GetPoint.
            PolyLinePoint item = _closePriceSeriesData.points.Find(p => p.XDateTime == date);
            double mainValue = item.XDateTime == DateTime.MinValue ? 0 : item.YValue;

            return GetPoint(date, mainValue);
        }

        // 切换数据源
        public void UpdateDataSourceSelectedIndex(string dataSource)
        {
            // The first four characters of the selection text are dropped before the value goes to
            // the manager, and a shorter string throws ArgumentOutOfRangeException.
            CommodityDataManager.UpdateDataSourceLocalCache(dataSource.Substring(4), CandleDataHandler.curSecurity);
        }

    }
}
