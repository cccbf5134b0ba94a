/*
 * Builds and draws a volume sub-chart for candlestick data. Each bar gets a volume column colored
 * by rise or fall, and up to three moving-average lines of volume can be shown. An optional hollow
 * column estimates the current day's volume, and a separate column set marks limit-state bars.
 * CalcPlotData first rebuilds kdj_dic through InitPreData, then fills the column and line datasets
 * from it and sets the y range. InitVisualParameter then wraps those datasets in plot parameters,
 * so it should run after CalcPlotData. Title text, cursor movement and the limit-state markers
 * each read the computed data through their own methods.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    public class CandleVolumeHandler : CandleIndicatorsBaseDataHandler, ICandlePriceLimitsOperation
    {
        /// <summary>
        /// The three line datasets are filled by CalcPlotData from kdj_dic. Their periods come from
        /// entries 0 to 2 of the indicator parameter list, not from the numbers in the field names.
        /// </summary>
        public readonly PolyLineDataSet ma5_series_data = new PolyLineDataSet();
        public readonly PolyLineDataSet ma10_series_data = new PolyLineDataSet();
        public readonly PolyLineDataSet ma20_series_data = new PolyLineDataSet();
        /// <summary>
        /// Holds one point per candle date found in the cache, valued at volume divided by
        /// ShareCountPerUnit. GetVirtualVolume, the title colors, the cursor position and the JSON
        /// export all read this dataset.
        /// </summary>
        public readonly ColumnDataSet column_series_data = new ColumnDataSet();
        //涨停跌停标记，方便更新
        private readonly ColumnDataSet _priceLimitsSeriesData = new ColumnDataSet();

        /// <summary>
        /// Each plotter is registered in visualList by the constructor and placed on the chart by
        /// InitVisual.
        /// </summary>
        public readonly IPolyLineVisual ma5poLyLinePlotter = new PolyLineVisual();
        public readonly IPolyLineVisual ma10poLyLinePlotter = new PolyLineVisual();
        public readonly IPolyLineVisual ma20poLyLinePlotter = new PolyLineVisual();
        public readonly IColumnVisual columnPlotter = new CandleColumnVisual();
        private readonly IColumnVisual _priceLimitsColumnPlotter = new CandleColumnVisual();
        /// <summary>
        /// The virtual plotter's dataset holds at most one point, because ReplotLastColumn clears
        /// it before adding.
        /// </summary>
        private readonly IColumnVisual virtualColumnPlotter = new CandleColumnVisual();
        private readonly ColumnDataSet virtual_column_series_data = new ColumnDataSet();

        /// <summary>
        /// Keyed by bar date and filled by InitPreData. value1 is the raw, undivided volume and
        /// value2 to value4 are the three averages, with NaN for hidden lines or missing history.
        /// Only dates on or after the first displayed candle are stored.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> kdj_dic = new Dictionary<DateTime, index_item_data>();
        //不要删除
        public double highest;
        /// <summary>
        /// After CalcPlotData these fields copy the column dataset's extremes. SetBaseYaRange
        /// merges them with the virtual column's range.
        /// </summary>
        public double lowest;

        /// <summary>
        /// The same list instance is cleared and refilled on every full title request, so a list
        /// returned earlier changes on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        protected YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();

        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;

        /// <summary>
        /// Dashed pen (4 on, 2 off, width 1) used as the outline of the hollow virtual column.
        /// </summary>
        private Pen pen = Pens.MakePen(BrushKeys.SecurityName, 1, new DashStyle(new DoubleCollection() { 4, 2 }, 0));

        /// <summary>
        /// The extra realtime fields requested here (outstanding shares, upper and lower limit) are
        /// the ones GetVirtualVolume reads from the realtime cache.
        /// </summary>
        public CandleVolumeHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {
            //监听条件选股需要获取的字段
            AdditionRealtimeFieldList = new System.Collections.Generic.List<Core.QuoteField>()
            {
               QuoteFields.outstanding_shares,
               QuoteFields.upperlim,
               QuoteFields.lowerlim,
            };

            // Registration order is columns after the three lines, then the virtual column, then
            // the limit-state markers.
            visualList.Add(ma5poLyLinePlotter);
            visualList.Add(ma10poLyLinePlotter);
            visualList.Add(ma20poLyLinePlotter);
            visualList.Add(columnPlotter);
            visualList.Add(virtualColumnPlotter);
            visualList.Add(_priceLimitsColumnPlotter);

            this._candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// The column datasets are cleared through the parameters that reference them, and
        /// GetColumnLineParameter stores the field objects themselves. This therefore empties
        /// column_series_data and the other datasets directly. The cast with ?. skips a parameter
        /// whose series_data is null or not a ColumnDataSet.
        /// </summary>
        public override void ClearData()
        {
            ma5poLyLinePlotter.listParameter.Clear();
            ma10poLyLinePlotter.listParameter.Clear();
            ma20poLyLinePlotter.listParameter.Clear();
            (columnPlotter.columnParameter.series_data as ColumnDataSet)?.Clear();
            (virtualColumnPlotter.columnParameter.series_data as ColumnDataSet)?.Clear();
            (_priceLimitsColumnPlotter.columnParameter.series_data as ColumnDataSet)?.Clear();
        }

        /// <summary>
        /// 重绘最后一个柱子
        /// </summary>
        private void ReplotLastColumn(Security security)
        {
            // Produces the single hollow column that stacks the estimated day volume on top of the
            // last real column. It runs only from CalcPlotData, after column_series_data has been
            // refilled.
            var virtualValue = GetVirtualVolume();
            // Returns early when no usable estimate exists. GetVirtualVolume yields NaN on any
            // failure, and NaN never compares equal to anything, so it is tested with
            // double.IsNaN.
            if (double.IsInfinity(virtualValue) || double.IsNaN(virtualValue))
            {
                return;
            }
            if (column_series_data.points.Count <= 0)
            {
                return;
            }
            // 读取虚拟成交量最后一个点坐标
            if (virtualValue == column_series_data.points.Last().endValue)
            {
                // If the estimate equals the last real volume there is nothing to add, so the
                // virtual point stored earlier is left untouched.
                return;
            }
            if (virtualValue == double.NaN)
            {
                return;
            }
            // 多线程防护
            if (security != _candleDataHandler.curSecurity)
            {
                // Leaves the virtual column alone when the computation was started for a security
                // other than the current one, so its result cannot overwrite the current chart.
                return;
            }
            if (column_series_data.points.Count <= 0)
            {
                return;
            }
            // The column's base sits one unit above the last real column's top and its top is the
            // estimate; ordinary columns use 0 as the base. Example: a last volume of 8000 and an
            // estimate of 12000 give a column spanning 8001 to 12000. The point is dated to the
            // date part of the last bar.
            var columnPoint = new ColumnPonit(column_series_data.points.Last().date_time.Date,
                                              column_series_data.points.Last().endValue + 1,
                                              virtualValue,
                                              pen);
            // Unfilled, so only the dashed outline is drawn.
            columnPoint.isFill = false;
            // Clearing first keeps exactly one virtual point.
            virtual_column_series_data.points.Clear();
            virtual_column_series_data.points.Add(columnPoint);
            // Both parameters are rebuilt so they use the current axes and stick geometry.
            columnPlotter.columnParameter = GetColumnLineParameter(column_series_data);
            virtualColumnPlotter.columnParameter = GetColumnLineParameter(virtual_column_series_data);
        }

        /// <summary>
        /// Exports one object per column, with the bar time formatted by DateTime.ToString and the
        /// already unit-divided volume.
        /// </summary>
        public override JArray GetPackJsonData()
        {
            var arr = new JArray();
            foreach (var item in column_series_data.points)
            {
                var time = item.date_time;
                var obj = new JObject()
                {
                    ["time"] = time.ToString(),
                    ["成交量"] = item.endValue
                };
                arr.Add(obj);
            }
            return arr;
        }

        /// <summary>
        /// 视觉优化方案是否支持
        /// </summary>
        /// <returns></returns>
        private bool IsSupportExtension()
        {
            // The result is true only when the current security passes Security.IsGood, its market
            // is in the listed set and the period is day.
            bool bRet = false;
            if (Security.IsGood(_candleDataHandler.curSecurity))
            {
                // A股 日期  在线
                if (_candleDataHandler.curSecurity.Market.IsOneOfShanghaiShenzhenStockA()
                    || _candleDataHandler.curSecurity.Market.IsOneOf(Markets.ShenzhenStockA,
                                                                     Markets.ShenzhenStockB,
                                                                     Markets.ShanghaiIndex,
                                                                     Markets.ShenzhenIndex,
                                                                     Markets.JalsavanIndex,
                                                                     Markets.JalsavanTreeIndustry))
                {
                    if (_candleDataHandler.KlinePeriod.Key == Periods.day.Key)
                    {
                        // The fourth line-info entry must also be shown, so the indicator's
                        // line-info list is expected to have at least four entries.
                        bRet = true;
                    }
                }
            }
            // 支持视觉优化
            return (bRet && IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.candle_volume_pack, _candleDataHandler.KlinePeriod)[3].IsShow);
        }

        /// <summary>
        /// Rebuilds every dataset from the caches in order: clear, InitPreData, then one column and
        /// up to three line points per candle. It then picks the y range with or without the
        /// virtual column.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            kdj_dic.Clear();
            ma5_series_data.Points.Clear();
            ma10_series_data.Points.Clear();
            ma20_series_data.Points.Clear();
            column_series_data.points.Clear();

            var stocks = _candleDataHandler.GetPartialCacheData();
            var candleData = _candleDataHandler.GetCandleSeriesData();
            var candleDataPointPre = candleData.pre_close;

            // An empty cache returns with the datasets cleared and the y axis left unchanged.
            if (stocks == null || stocks.Count == 0)
            {
                return;
            }

            if (!InitPreData())
            {
                // When no averages can be prepared, the range is set from the just-cleared column
                // dataset.
                BaseYAxisHandler.SetYSingleRange(column_series_data.lowest, column_series_data.highest);
                BaseYAxisHandler.SetYaSingleRange(column_series_data.lowest, column_series_data.highest);
                return;
            }
            var IndexLineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.candle_volume_pack, _candleDataHandler.KlinePeriod);
            var normalRisePen = CandleConfig.NormalCandleLineBodyRisePen.Brush;
            var normalFallPen = CandleConfig.NormalCandleLineBodyFallPen.Brush;

            for (int i = 0; i < candleData.points.Count; i++)
            {
                var date = candleData.points[i].date_time;
                // Candles without a cache entry are skipped, so the dataset can hold fewer points
                // than there are candles.
                if (!stocks.TryGetValue(date, out var value)) continue;
                var close = value[QuoteFields.close].ValueAsDouble();
                var open = value[QuoteFields.open].ValueAsDouble();
                value.TryGetValue(QuoteFields.transaction_volume, out var volume);
                // A missing volume field yields the default value, which is turned into NaN for
                // that column.
                var volumeValue = volume.Equals(default) ? double.NaN : volume.ValueAsDouble();
                // Rising bars are drawn hollow with the rise brush and falling bars are filled
                // with the fall brush. The border pen follows the same direction.
                var isRise = ChartHelpers.IsRise(i, close, open, candleData, stocks);
                var borderColor = isRise ? CandleConfig.NormalCandleLineBorderRisePen : CandleConfig.NormalCandleLineBorderFallPen;
                // Example: a volume of 1,200,000 with ShareCountPerUnit 100 becomes a column
                // height of 12,000.
                column_series_data.points.Add(new ColumnPonit(date, 0, volumeValue / calSecurity.Market.Info.ShareCountPerUnit, borderColor, false)
                {
                    isFill = !isRise,
                    fillBrush = isRise ? normalRisePen : normalFallPen
                });

                if (IndexLineInfoList[0].IsShow)
                {
                    // The dictionary indexer throws if InitPreData did not store this date, so
                    // both methods must cover the same dates. The averages are divided by
                    // ShareCountPerUnit to match the column scale.
                    ma5_series_data.Points.Add(new PolyLinePoint(kdj_dic[date].value2 / calSecurity.Market.Info.ShareCountPerUnit, date));
                }
                if (IndexLineInfoList[1].IsShow)
                {
                    ma10_series_data.Points.Add(new PolyLinePoint(kdj_dic[date].value3 / calSecurity.Market.Info.ShareCountPerUnit, date));
                }
                if (IndexLineInfoList[2].IsShow)
                {
                    ma20_series_data.Points.Add(new PolyLinePoint(kdj_dic[date].value4 / calSecurity.Market.Info.ShareCountPerUnit, date));
                }

            }
            // Stored so SetBaseYaRange and InitVisualParameter can combine or reuse the range
            // later.
            lowest = column_series_data.lowest;
            highest = column_series_data.highest;


            if (IsSupportExtension())
            {
                // 尝试画柱子，柱子可能新增
                ReplotLastColumn(calSecurity);
                // If ReplotLastColumn returned early, any virtual point stored by an earlier pass
                // still takes part in this range.
                SetBaseYaRange();
            }
            else
            {
                (virtualColumnPlotter.columnParameter.series_data as ColumnDataSet)?.Clear();
                BaseYAxisHandler.SetYSingleRange(lowest, highest);
                BaseYAxisHandler.SetYaSingleRange(lowest, highest);
            }


        }


        /// <summary>
        /// Sets both y ranges to the union of the real and virtual columns. Example: real 0 to
        /// 50,000 and virtual 48,001 to 62,000 give 0 to 62,000.
        /// </summary>
        private void SetBaseYaRange()
        {
            virtualColumnPlotter.columnParameter = GetColumnLineParameter(virtual_column_series_data);
            var low = virtual_column_series_data.lowest;
            var high = virtual_column_series_data.highest;
            BaseYAxisHandler.SetYSingleRange(Math.Min(low, lowest), Math.Max(high, highest));
            BaseYAxisHandler.SetYaSingleRange(Math.Min(low, lowest), Math.Max(high, highest));
        }


        /// <summary>
        /// 初始化预算数据集
        /// </summary>
        private bool InitPreData()
        {
            // Clearing first means a false return leaves no stale averages behind.
            kdj_dic.Clear();
            var candleLineData = _candleDataHandler.GetCandleSeriesData();
            // Returns false when there are no candles, which sends CalcPlotData down its fallback
            // path.
            if (candleLineData == null || candleLineData.points == null || candleLineData.points.Count == 0)
            {
                return false;
            }
            DateTime minTime = candleLineData.points[0].date_time;
            var params_list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.candle_volume_pack, _candleDataHandler.KlinePeriod);
            // The largest of the three periods decides how much history to fetch. Example: periods
            // 5, 10 and 20 with an additionCount of 10 request 30 bars, so averages at the first
            // visible bar have enough history.
            int paramMax = Math.Max(params_list[0], params_list[1]);
            paramMax = Math.Max(paramMax, params_list[2]);

            var data = _candleDataHandler.GetPartialCacheData(paramMax + additionCount);
            List<double> unFormatHr = new List<double>();
            foreach (var key in data)
            {
                // The check is on transaction_volume, the field that gets read on the next line.
                if (!key.Value.ContainsKey(QuoteFields.transaction_volume))
                {
                    // A single cached bar without a volume field aborts the whole preparation.
                    return false;
                }
                double val = 0;
                val = key.Value[QuoteFields.transaction_volume].ValueAsDouble();
                unFormatHr.Add(val);
            }

            var _indexline_info_list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.candle_volume_pack, _candleDataHandler.KlinePeriod);
            List<double> first_ma_values = new List<double>();
            List<double> second_ma_values = new List<double>();
            List<double> third_ma_values = new List<double>();
            // Averages are computed only for shown lines. Hidden ones stay as empty lists and
            // produce NaN below.
            if (_indexline_info_list[0].IsShow)
            {
                first_ma_values = formulas.moving_average(unFormatHr, params_list[0]);
            }
            if (_indexline_info_list[1].IsShow)
            {
                second_ma_values = formulas.moving_average(unFormatHr, params_list[1]);
            }
            if (_indexline_info_list[2].IsShow)
            {
                third_ma_values = formulas.moving_average(unFormatHr, params_list[2]);
            }

            // index walks every entry, including those before the first visible candle, so it
            // stays aligned with unFormatHr and the average lists built from the same enumeration.
            int index = 0;
            foreach (var keyValue in data)
            {
                var date = keyValue.Key;
                // Earlier bars only feed the averages and are not stored.
                if (date < minTime) { index++; continue; }
                index_item_data tmp = new index_item_data()
                {
                    value1 = unFormatHr[index],
                    value2 = first_ma_values.Count <= index ? double.NaN : first_ma_values[index],
                    value3 = second_ma_values.Count <= index ? double.NaN : second_ma_values[index],
                    value4 = third_ma_values.Count <= index ? double.NaN : third_ma_values[index],
                };
                kdj_dic[date] = tmp;
                index++;
            }
            return true;
        }

        public override void InitVisual(IGetContainer chart)
        {
            // Columns are added before the lines, and the lines are given the PolyLine layer
            // z-index.
            chart.AdjustVisuals(columnPlotter, VisualType.MainVisual);
            chart.AdjustVisuals(virtualColumnPlotter, VisualType.MainVisual);
            chart.AdjustVisuals(_priceLimitsColumnPlotter, VisualType.MainVisual);

            CanvasLayered.SetZIndex(ma5poLyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.PolyLine);
            CanvasLayered.SetZIndex(ma10poLyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.PolyLine);
            CanvasLayered.SetZIndex(ma20poLyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.PolyLine);
            chart.AdjustVisuals(ma5poLyLinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(ma10poLyLinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(ma20poLyLinePlotter, VisualType.MainVisual);
        }

        /// <summary>
        /// Wraps the datasets filled by CalcPlotData in plot parameters. It reads highest and
        /// lowest, so it depends on CalcPlotData having run first.
        /// </summary>
        public override void InitVisualParameter()
        {
            ma5poLyLinePlotter.listParameter.Clear();
            ma10poLyLinePlotter.listParameter.Clear();
            ma20poLyLinePlotter.listParameter.Clear();

            // The parameter references column_series_data itself, so later edits to that dataset
            // show up on the next plot.
            columnPlotter.columnParameter = GetColumnLineParameter(column_series_data);
            // Hidden lines add no parameter and leave their list empty.
            CreatePolyLineParameter(0, ma5_series_data, ma5poLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, ma10_series_data, ma10poLyLinePlotter.listParameter);
            CreatePolyLineParameter(2, ma20_series_data, ma20poLyLinePlotter.listParameter);
            if (IsSupportExtension())
            {
                // 虚拟轴长范围
                SetBaseYaRange();
            }
            else
            {
                (virtualColumnPlotter.columnParameter.series_data as ColumnDataSet)?.Clear();
                BaseYAxisHandler.SetYSingleRange(lowest, highest);
                BaseYAxisHandler.SetYaSingleRange(lowest, highest);
            }

            //涨停跌停标记
            InitPriceLimitsPlotParameter();
        }

        /// <summary>
        /// Falls back to a default plot area when plotAreaData is null.
        /// </summary>
        private CandleColumnLineParameter GetColumnLineParameter(ColumnDataSet series_data)
        {
            var paramter = new CandleColumnLineParameter()
            {
                plot_area = plotAreaData?.GetPlotArea() ?? default,
                series_data = series_data,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth,
                stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval,
                leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin
            };
            // Line width equals stick width so each column fills its stick slot.
            paramter.LineWidth = paramter.stickWidth;
            return paramter;
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var parameter = new PolylineParameter()
            {
                isCandle = true,
            };

            var IndexLineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.candle_volume_pack, _candleDataHandler.KlinePeriod);
            // For a hidden line the parameter is discarded and nothing is added to the list.
            if (!IndexLineInfoList[index].IsShow)
            {
                return;
            }
            parameter.series_pen = IndexLineInfoList[index].pen;
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = BaseXAxisHandler.GetXAxis();
            parameter.axis_y = BaseYAxisHandler.GetYAxis();
            parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;

            visualParamList.Add(parameter);
        }

        /// <summary>
        /// Builds the hover title for one date. An unknown date gives only the volume label, and a
        /// known date whose previous bar is not in kdj_dic gives an empty list. Otherwise the list
        /// holds the label, the total, the shown averages and an optional adjustment note.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data tmpItem = null;
            if (kdj_dic.ContainsKey(dateTime))
            {
                tmpItem = kdj_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>()
                {
                    new MainTitleArgs("成交量", BrushKeys.Gray8,null, ChartHelpers.DefaultThickness)
                };
            }

            //上一个的时间
            var per_date = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            // The previous bar is needed for the up or down arrows, so without it no values are
            // shown at all.
            if (!kdj_dic.ContainsKey(per_date))
            {
                return new List<MainTitleArgs>();
            }
            var preItem = kdj_dic[per_date];
            double value = 0;
            double preValue = 0;
            if (tmpItem != null)
            {
                // value1 is the raw volume, and MakeVolumeUnit formats it for display.
                value = tmpItem.value1;
            }
            preValue = preItem.value1;


            titleArgsList.Clear();
            titleArgsList.Add(new MainTitleArgs("成交量", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness));
            bool? changeUp;

            var ponit = column_series_data.points.Find(x => x.date_time == dateTime);
            string brushInfo = BrushKeys.Gray8;
            // The text color follows the column: filled means fall, hollow means rise. A date with
            // no column stays gray.
            if (ponit != null)
            {
                brushInfo = ponit.isFill ? BrushKeys.CandleFall : BrushKeys.CandleRise;
            }
            // The arrow is null when volume is unchanged, true when it rose and false when it
            // fell. Example: 12,000 against 10,000 gives true.
            changeUp = (preItem == null || value == preValue) ? default(bool?) : value > preValue;
            var args = new MainTitleArgs("总量:" + MakeVolumeUnit(value),
                brushInfo,
                changeUp,
                ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(args);


            List<int> params_list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.candle_volume_pack, _candleDataHandler.KlinePeriod);
            var _indexline_info_list = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.candle_volume_pack, _candleDataHandler.KlinePeriod);
            if (_indexline_info_list[0].IsShow)
            {
                // An average with a NaN value gets no arrow. Otherwise it follows the same
                // comparison against the previous bar.
                changeUp = preItem != null && tmpItem.value2 != preItem.value2 ? tmpItem.value2 > preItem.value2 : default;

                args = new MainTitleArgs(string.Format("MA{0}:{1}", params_list[0], MakeVolumeUnit(tmpItem.value2)),
                                               _indexline_info_list[0].ColorIndex,
                                               !double.IsNaN(tmpItem.value2) ? changeUp : default(bool?),
                                               ChartHelpers.DefaultThickness);
                titleArgsList.Add(args);
            }
            if (_indexline_info_list[1].IsShow)
            {
                changeUp = preItem != null && tmpItem.value3 != preItem.value3
                                                                                   ? tmpItem.value3 > preItem.value3
                                                                                   : default;

                args = new MainTitleArgs(string.Format("MA{0}:{1}", params_list[1], MakeVolumeUnit(tmpItem.value3)),
                                               _indexline_info_list[1].ColorIndex,
                                               !double.IsNaN(tmpItem.value3) ? changeUp : default(bool?),
                                               ChartHelpers.DefaultThickness);
                titleArgsList.Add(args);
            }
            if (_indexline_info_list[2].IsShow)
            {
                changeUp = preItem != null && tmpItem.value4 != preItem.value4
                                                                                        ? tmpItem.value4 > preItem.value4
                                                                                        : default;

                args = new MainTitleArgs(

                                                string.Format("MA{0}:{1}", params_list[2], MakeVolumeUnit(tmpItem.value4)),
                                                _indexline_info_list[2].ColorIndex,
                                                !double.IsNaN(tmpItem.value4) ? changeUp : default(bool?),
                                                ChartHelpers.DefaultThickness);

                titleArgsList.Add(args);
            }
            // The note is added only when volume is excluded from the price adjustment and an
            // adjustment mode is active.
            if (_candleDataHandler.RightOpt.IsVolumeExclude && _candleDataHandler.RightOpt.Status != RightStatus.None)
            {
                //扩展类型，附文文字格式内容
                //浅灰文字
                args = new MainTitleArgs("成交量已复权", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
                titleArgsList.Add(args);
            }
            return titleArgsList;
        }

        /// <summary>
        /// Finds the screen point of the column the cursor should move to. The offset is resolved
        /// through the x axis's date stepping; the two end keys jump to the first or last column.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var ponit = column_series_data.points.Find(p => p.date_time == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                ponit = offest == CandleConfig.KeyRightEnd ? column_series_data.points.LastOrDefault() : column_series_data.points.FirstOrDefault();
            }
            if (ponit == null)
            {
                // A target outside the data clamps to the last column when moving right and to the
                // first column otherwise.
                ponit = offest > 0 ? column_series_data.points.LastOrDefault() : column_series_data.points.FirstOrDefault();
                if (ponit == null)
                {
                    // With no columns at all the origin is returned with the original date.
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }

            }
            Point origin = plotAreaData.GetPlotArea().TopLeft;
            //获取索引
            int index = BaseXAxisHandler.GetXAxis().value_to_index(ponit.date_time);
            var data = _candleDataHandler.GetCandleSeriesData();
            //计算得到横坐标
            double x = index * (data.stickWidth + data.stickInterval) + origin.X + data.leftDefaultMargin + (data.stickWidth - 1) / 2.0;
            //计算纵坐标
            var yRatio = BaseYAxisHandler.GetYAxis().ConvertValueToRatio(ponit.endValue);
            // The ratio is inverted because screen y grows downward. Example: height 200, ratio
            // 0.25 and top 20 give 200*0.75 + 20 = 170.
            double y = plotAreaData.PlotAreaHeight * (1 - yRatio) + origin.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), ponit.date_time);
        }

        /// <summary>
        /// Estimates the day's total volume in the same units as column_series_data, blending the
        /// last real volume with a 5-period EMA of earlier columns. It returns NaN when
        /// GetTotalMinutes reports the time out of range, or when the last cached bar is not dated
        /// to the server's day. It also returns NaN with fewer than two EMA values, or on any
        /// exception, which is logged before returning.
        /// </summary>
        public double GetVirtualVolume()
        {
            try
            {
                var isTimeOverRange = true;
                var total = GetTotalMinutes(NewProtocol.DataCenter.ServerTimeV2, ref isTimeOverRange);
                if (isTimeOverRange)
                {
                    return double.NaN;
                }
                var stocks = _candleDataHandler.GetPartialCacheData();

                if (stocks.Last().Key.Date != NewProtocol.DataCenter.ServerTimeV2.Date)
                {
                    return double.NaN;
                }
                var lastSecurityData = _candleDataHandler.GetRealtimeCacheData();
                var isUpperlim = lastSecurityData[_candleDataHandler.curSecurity].TryGetValue(QuoteFields.upperlim, out var upperlimValue);
                //判断是否是涨停
                var isLowerlim = lastSecurityData[_candleDataHandler.curSecurity].TryGetValue(QuoteFields.lowerlim, out var lowerlimValue);
                var close = stocks.Last().Value.TryGetValue(QuoteFields.close, out var lastCloseValue);
                var prev_close = stocks.Last().Value.TryGetValue(QuoteFields.prev_close, out var prevCloseValue);
                var high = stocks.Last().Value.TryGetValue(QuoteFields.high, out var highValue);
                var low = stocks.Last().Value.TryGetValue(QuoteFields.low, out var lowValue);
                var issue = lastSecurityData[_candleDataHandler.curSecurity].TryGetValue(QuoteFields.outstanding_shares, out var outstanding_shares_value);

                // Two blending weights are computed from the elapsed count total; k is used while
                // total is at most 31 and adjust_k after that.
                double k = _C * total / _M;
                double adjust_k = _C + (1 - _C) * (total - _M) / (241 - _M);
                var volumes = column_series_data.points.Select(it => it.endValue).ToArray();
                //调整为计算方式
                var ma = Weldalio.Sdk.Misc.formulas.ema_series(volumes, 5);
                if (ma.Length < 2)
                    return double.NaN;
                // The second-to-last EMA value is taken, which excludes the bar that is still
                // forming.
                var valuePre = ma[ma.Length - 2];
                double unitConversion = Params1 * Math.Pow(total, 3) - Params2 * Math.Pow(total, 2) + Params3 * total + ParamConst;
                var ref_value = DataPool.GetDoubleValue(_candleDataHandler.curSecurity, QuoteFields.prev_close);

                // The last volume is divided by the polynomial unitConversion before blending.
                var virtualValue = (1 - k) * valuePre + k * volumes.Last() / unitConversion;
                var adjust_virtualValue = (1 - adjust_k) * valuePre + adjust_k * volumes.Last() / unitConversion;
                var virtual_volume = total <= 31 ? virtualValue : adjust_virtualValue;
                // The later assignments override each other in order. A bar whose high reached the
                // upper limit or whose low reached the lower limit is scaled up from the last
                // volume instead. Example: total 120 and a last volume of 10,000 give 10,000 * (1
                // + 0.3*121/241), about 11,506.
                virtual_volume = highValue.ValueAsDouble() >= upperlimValue.ValueAsDouble() || lowValue.ValueAsDouble() <= lowerlimValue.ValueAsDouble() ? volumes.Last() * (1 + 0.3 * (241 - total) / 241) : virtual_volume;
                var issue_value = outstanding_shares_value.ValueAsDouble() / _candleDataHandler.curSecurity.Market.Info.ShareCountPerUnit;
                // Outstanding shares are divided by the same per-unit count as the columns, so the
                // 0.6 ratio compares like units and caps the estimate.
                virtual_volume = volumes.Last() / issue_value > 0.6 ? issue_value * 0.6 : virtual_volume;
                // The estimate never stays below the real volume so far. Example: last 10,000 and
                // estimate 9,000 give 11,000.
                virtual_volume = volumes.Last() > virtual_volume ? volumes.Last() * 1.1 : virtual_volume;
                return virtual_volume;
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CandleVolumeHandler),
                    Business = nameof(GetVirtualVolume),
                    Message = "获取虚拟成交量异常"
                }, e);
                return double.NaN;
            }
        }

        #region 涨停跌停标记

        /// <summary>
        /// Binds the marker plotter to the persistent marker dataset, so later
        /// CalcPriceLimitsPlotData runs are picked up without rebinding.
        /// </summary>
        public void InitPriceLimitsPlotParameter()
        {
            _priceLimitsColumnPlotter.columnParameter = GetColumnLineParameter(_priceLimitsSeriesData);
        }

        /// <summary>
        /// Rebuilds the limit-state marker columns from the event's date lists, using the same
        /// height scaling as the normal columns so markers overlay them exactly.
        /// </summary>
        public void CalcPriceLimitsPlotData(Security security, PriceLimitsEventArgs args)
        {
            _priceLimitsSeriesData?.points?.Clear();
            var stocks = _candleDataHandler.GetPartialCacheData();
            var candleData = _candleDataHandler.GetCandleSeriesData();
            if (stocks == null || !stocks.Any())
            {
                return;
            }

            foreach (var limitDpic in args.DataDic)
            {
                var times = limitDpic.Value;
                if (!times.Any())
                {
                    continue;
                }
                // The pen depends on the limit state, and the fill brush defaults to that pen's
                // brush.
                var pen = ChartHelpers.GetCurrentLimitStatePen(limitDpic.Key, args);
                var brush = pen.Brush;
                //日涨停跌停柱子使用默认色
                if (ChartHelpers.DrawWithKLineDefaultBrush(limitDpic.Key))
                {
                    // States chosen by DrawWithKLineDefaultBrush are filled with the default F1
                    // brush instead.
                    brush = Theme.Brushes[BrushKeys.F1];
                }
                foreach (var date in times)
                {
                    var index = candleData.points.FindIndex(v => v.date_time == date);
                    // Dates that are not among the candles or missing from the cache are skipped.
                    // The volume field is read with an indexer, so it must be present.
                    if (index <= -1 || !stocks.TryGetValue(date, out var value)) { continue; }
                    var close = value[QuoteFields.close].ValueAsDouble();
                    var open = value[QuoteFields.open].ValueAsDouble();
                    var volume = value[QuoteFields.transaction_volume].ValueAsDouble();
                    var isRise = ChartHelpers.IsRise(index, close, open, candleData, stocks);
                    var isUpperlimitFall = isRise && (limitDpic.Key == Weldalio.Context.LimitState.UpperFall || limitDpic.Key == Weldalio.Context.LimitState.Upperlimit);
                    var isLowerlimitFall = !isRise && (limitDpic.Key == Weldalio.Context.LimitState.LowerFall || limitDpic.Key == Weldalio.Context.LimitState.Lowerlimit);
                    // Upper-limit states are marked only on non-rising bars and lower-limit states
                    // only on rising bars; other states are always marked.
                    if (isUpperlimitFall || isLowerlimitFall)
                    {
                        continue;
                    }
                    var candle = new ColumnPonit(date, 0, volume / security.Market.Info.ShareCountPerUnit, pen)
                    {
                        isFill = !isRise
                    };
                    candle.fillBrush = brush;
                    _priceLimitsSeriesData.points.Add(candle);
                }
            }
        }



        /// <summary>
        /// Draws only when the marker plotter implements IPaintDrawingVisual.
        /// </summary>
        public void PriceLimitsPlot()
        {
            (_priceLimitsColumnPlotter as IPaintDrawingVisual)?.DoPlot();
        }


        #endregion 涨停跌停标记
    }
}
