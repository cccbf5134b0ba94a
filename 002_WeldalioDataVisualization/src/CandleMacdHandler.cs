/*
 * Computes MACD indicator values (DIFF, DEA and the MACD bar) for a candle chart, keeps them per
 * bar time, and turns them into plot data, title text, keyboard-move points and divergence
 * markers. CalcPlotData is the entry point: InitPreData fills macd_dic and the divergence map from
 * all cached candles, then CalcMacdData copies only the bars in the visible window into the
 * series, collects divergence points and sets a Y range that is symmetric around zero.
 * InitVisualParameter then builds drawing parameters from that state, so it relies on CalcPlotData
 * having run first. GetTitleInfoDataSet and GetMoveNextPoint read the same dictionary and series
 * afterwards.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.DataVisualization
{
    public class CandleMacdHandler : CandleIndicatorsBaseDataHandler
    {
        public Interface.PolyLineDataSet diff_series_data = new Interface.PolyLineDataSet(); //diff线
        public Interface.PolyLineDataSet dea_series_data = new Interface.PolyLineDataSet(); //dea线
        public Interface.ColumnDataSet macd_series_data = new Interface.ColumnDataSet(); //柱子

        public IPolyLineVisual diffPoLyLinePlotter = new PolyLineVisual(); //diff曲线
        public IPolyLineVisual deaPoLyLinePlotter = new PolyLineVisual(); //dea曲线
        public IColumnVisual macdPoLyLinePlotter = new CandleColumnVisual(); //柱子

        IStraightLineVisual straightLineVisual = new StraightLineVisual(); //背离画的线
        IFormattedTextVisual textVisual = new FormattedTextVisual();    //背离时候画的text
        /// <summary>
        /// Extremes of the visible DIFF, DEA and MACD values plus divergence endpoints, reset on
        /// each CalcMacdData call; they fall back to 0.0 when no visible value was found.
        /// </summary>
        public double highest;
        public double lowest;

        public override YAxisHandler BaseYAxisHandler { get; } = new YAxisHandler();

        private SortedDictionary<DateTime, index_item_data> macd_dic = new SortedDictionary<DateTime, index_item_data>(); //macd的数据list
        /// <summary>
        /// Filled by formulas.diff_dea_macd and keyed by bar index in the candle cache; the value's
        /// Key is how many bars back the earlier divergence point lies, and its bool is passed on
        /// as MacdDingBeiliPoint.IsDingBeili.
        /// </summary>
        private Dictionary<int, KeyValuePair<int, bool>> dic_di_bl_index_to_a1 = new Dictionary<int, KeyValuePair<int, bool>>();


        /// <summary>
        /// Reused across calls: GetTitleInfoDataSet clears and refills this same instance and
        /// returns it, so a caller holding an earlier result sees it change on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        /// <summary>
        /// Rebuilt by CalcMacdData and read by InitBeiliParamter to draw divergence lines;
        /// positions in it are plot-area offsets, not cache indices.
        /// </summary>
        private List<MacdDingBeiliPoint> beiliPoints = new List<MacdDingBeiliPoint>();

        /// <summary>
        /// Only the DIFF and DEA plotters go into the base visualList; the bar, line and text
        /// visuals are attached to the chart in InitVisual.
        /// </summary>
        public CandleMacdHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(diffPoLyLinePlotter);
            visualList.Add(deaPoLyLinePlotter);
        }

        /// <summary>
        /// Emits one JSON object per cached bar, in ascending time order because macd_dic is a
        /// SortedDictionary, with the time as a string and the three indicator values.
        /// </summary>
        public override JArray GetPackJsonData()
        {
            JArray root = new JArray();
            foreach (var macdItem in macd_dic)
            {
                var time = macdItem.Key;
                var data = macdItem.Value;

                JObject obj = new JObject() { ["time"] = time.ToString(), ["diff"] = data.value1, ["dea"] = data.value2, ["macd"] = data.value3 };

                root.Add(obj);
            }

            return root;
        }

        /// <summary>
        /// Clears only what the visuals draw; the computed macd_dic, the series and beiliPoints
        /// stay until the next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            diffPoLyLinePlotter.listParameter.Clear();
            deaPoLyLinePlotter.listParameter.Clear();
            macdPoLyLinePlotter.columnParameter.series_data?.Clear();
            straightLineVisual.ListLineParameter.Clear();
            textVisual.DataParameter.Clear();
        }

       
        /// <summary>
        /// Resets every derived collection before recomputing, so a call with no candle data leaves
        /// the indicator empty rather than showing stale values.
        /// </summary>
        public override void CalcPlotData(Security calSecurity ,bool isPush = false)
        {
            dic_di_bl_index_to_a1.Clear();
            macd_dic.Clear();
            diff_series_data.Points.Clear();
            dea_series_data.Points.Clear();
            macd_series_data.points.Clear();
            straightLineVisual.ListLineParameter.Clear();
            textVisual.DataParameter.Clear();
            beiliPoints.Clear();

            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null ||  candleSeriesData.points == null  || candleSeriesData.points.Count == 0) return;

            // Order matters: CalcMacdData reads macd_dic and dic_di_bl_index_to_a1, which only
            // InitPreData fills.
            InitPreData(calSecurity);
            CalcMacdData(candleSeriesData);

        }

        /// <summary>
        /// 获取macd值
        /// </summary>
        /// <param name="security"></param>
        private void InitPreData(Security security)
        {
            macd_dic.Clear();
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0) return;

            // Only the first three entries are used, as the three MACD periods; a list with fewer
            // entries would throw at the call below.
            List<int> params_list = IndicatorParamterManager.GetInstance().GetParamList(Sdk.IndicatorKeys.CandleMacdPack, _candleDataHandler.KlinePeriod);

            // The whole candle cache is used here, not just the visible window, so indicator
            // values at the left edge of the view come from the full history.
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candle_data = _candleDataHandler.GetAllCandleCacheData();

            List<double> open_list = new List<double>();
            List<double> close_list = new List<double>();

            foreach (var item in candle_data)
            {
                double close = item.Value[QuoteFields.close].ValueAsDouble();
                double open = item.Value[QuoteFields.open].ValueAsDouble();
                open_list.Add(close);
                close_list.Add(open);
            }

            // Output arrays are sized to the cache length so that position i matches the i-th
            // cached bar.
            double[] diff_data = new double[open_list.Count];
            double[] dea_data = new double[open_list.Count];
            double[] macd_data = new double[open_list.Count];
            bool is_new_bonus = true;
            // The last argument of the formula call is 3 by default and 5 when the security's
            // market is one of the foreign ones.
            if (MarketTypeExtension.IsOneOfForeign( security.Market))
            {
                is_new_bonus = false;
            }

            formulas.diff_dea_macd(true,
                open_list.ToArray(),
                close_list.ToArray(),
                params_list[0], params_list[1], params_list[2],
                diff_data, dea_data, macd_data, dic_di_bl_index_to_a1, is_new_bonus ? 3 : 5);

            // Relies on candle_data enumerating in the same sorted key order as in the loop above,
            // so index i lines up each time with the array slot computed for it.
            int i = 0;
            foreach (var item in candle_data)
            {
                DateTime dateTime = item.Key;
                index_item_data data = new index_item_data() { value1 = diff_data[i], value2 = dea_data[i], value3 = macd_data[i] };

                macd_dic[dateTime] = data;

                i++;
            }
        }


        /// <summary>
        /// 计算柱子数据
        /// </summary>
        public void CalcMacdData(CandleLineDataSet candleSeriesData)
        {
            // Starting at the extreme opposite values lets the first non-NaN value win both
            // comparisons.
            highest = double.MinValue;
            lowest = double.MaxValue;
            int offset = 0;

            // The number of bars in the plot area sets how many cache positions the loop walks,
            // starting at IndexOfFirstKlineInCache.
            int countInPlotArea = _candleDataHandler.GetCandleSeriesData().points.Count();

            List<DateTime> date_list = _candleDataHandler.GetAllCandleCacheData().Keys.ToList();

            // offset counts iterations from 0 and so equals the bar's position in the plot area,
            // even for cache indices that are negative and skipped.
            for (int index = _candleDataHandler.IndexOfFirstKlineInCache;index < _candleDataHandler.IndexOfFirstKlineInCache + countInPlotArea; index++)
            {
                // Stops at the end of the cache and skips negative indices, so a window partly
                // beyond the data only yields the bars that exist.
                if (index > date_list.Count - 1) break;
                if(index >= 0)
                {
                    DateTime key = date_list[index];
                    if (macd_dic.ContainsKey(key))
                    {
                        index_item_data data = macd_dic[key];
                        // Bars with a value above zero get the rise pen; zero and negative values
                        // get the fall pen.
                        Pen polyColPen = data.value3 > 0 ? CandleConfig.NormalCandleLineBorderRisePen : CandleConfig.NormalCandleLineBorderFallPen;

                        dea_series_data.Points.Add(new PolyLinePoint(data.value2, key));
                        diff_series_data.Points.Add(new PolyLinePoint(data.value1, key));
                        macd_series_data.points.Add(new ColumnPonit(key, 0, data.value3, polyColPen));

                        // NaN values, such as those the formula may produce where it lacks enough
                        // history, are plotted but left out of the Y range.
                        if (!double.IsNaN(data.value1))
                        {
                            this.highest = Math.Max(this.highest, data.value1);
                            this.lowest = Math.Min(this.lowest, data.value1);
                        }

                        if (!double.IsNaN(data.value2))
                        {
                            this.highest = Math.Max(this.highest, data.value2);
                            this.lowest = Math.Min(this.lowest, data.value2);
                        }

                        if (!double.IsNaN(data.value3))
                        {
                            this.highest = Math.Max(this.highest, data.value3);
                            this.lowest = Math.Min(this.lowest, data.value3);
                        }

                        KeyValuePair<int, bool> datax = new KeyValuePair<int, bool>(-1, false);

                        // Only bars that the formula marked as a divergence end get a
                        // MacdDingBeiliPoint.
                        if (dic_di_bl_index_to_a1.TryGetValue(index, out datax))
                        {
                            int offset_index = datax.Key;
                            // Converts the distance back into a plot position; for example offset
                            // 3 with offset_index 5 gives -2, meaning the begin point lies left of
                            // the visible area.
                            int offset_index_offset = offset - offset_index;

                            // offset starts at 0 and only grows, so this block runs for every
                            // matched bar, and the inner step clamps a negative begin position to
                            // 0, pinning the line start to the left edge.
                            if (offset >= 0 || offset_index_offset >= 0)
                            {

                                if (offset >= 0 && offset_index_offset < 0)
                                {
                                    offset_index_offset = 0;
                                }

                                // The begin point is read from the cache by index, so its DEA
                                // value also widens the Y range and keeps the whole divergence
                                // line inside the axis.
                                DateTime a2_datetime = date_list[index - offset_index];
                                if (!double.IsNaN(macd_dic[a2_datetime].value2))
                                {

                                    this.highest = Math.Max(this.highest, macd_dic[a2_datetime].value2);
                                    this.lowest = Math.Min(this.lowest, macd_dic[a2_datetime].value2);

                                    this.highest = Math.Max(this.highest, data.value2);
                                    this.lowest = Math.Min(this.lowest, data.value2);
                                }

                                // Both endpoints use DEA (value2); the end is the current bar and
                                // the begin is the earlier bar found through the map.
                                beiliPoints.Add(new MacdDingBeiliPoint(data.value2, key, offset, macd_dic[a2_datetime].value2, a2_datetime, offset_index_offset, datax.Value));
                            }

                        }
                    }

                }

                offset++;
            }

            // With no visible non-NaN value both sentinels become 0.0, giving a zero-height range.
            highest = highest == double.MinValue ? 0.0 : highest;
            lowest = lowest == double.MaxValue ? 0.0 : lowest;

            // Makes the axis symmetric around zero; for example highest 1.2 and lowest -0.5 give a
            // range of -1.2 to 1.2.
            double newMaxY = Math.Max(Math.Abs(highest), Math.Abs(lowest));

            BaseYAxisHandler.SetDigit("F3");
            BaseYAxisHandler.SetYSingleRange(-newMaxY, newMaxY);
            BaseYAxisHandler.SetYaSingleRange(-newMaxY, newMaxY);
        }


        public override void InitVisual(IGetContainer chart)
        {
            // All five visuals are added as main visuals, including the bar, line and text visuals
            // that the constructor does not put into visualList.
            chart.AdjustVisuals(diffPoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(deaPoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(macdPoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(straightLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(textVisual, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            // Parameters are rebuilt from the series filled by CalcPlotData, and the Y axis must
            // already have its range, because InitBeiliParamter converts values to pixels through
            // it.
            diffPoLyLinePlotter.listParameter.Clear();
            deaPoLyLinePlotter.listParameter.Clear();
            straightLineVisual.ListLineParameter.Clear();
            textVisual.DataParameter.Clear();

            //创建线
            CreatePolyLineParameter(0, diff_series_data, diffPoLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, dea_series_data, deaPoLyLinePlotter.listParameter);

            //创建柱子
            macdPoLyLinePlotter.columnParameter = MacdPolyLineParameter();

            //初始化背离的线
            InitBeiliParamter();
        }
         
        /// <summary>
        /// 初始化线
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter parameter = new PolylineParameter();
            // Entries 0, 1 and 2 of this line-info list control DIFF, DEA and the divergence lines
            // respectively.
            List<IndicatorLineInfo> list = IndicatorParamterManager.GetInstance().GetLineInfoList(Sdk.IndicatorKeys.CandleMacdPack, _candleDataHandler.KlinePeriod);

            // A hidden line adds no parameter, so its plotter's list stays empty after
            // InitVisualParameter cleared it.
            if (!list[index].IsShow) return;
            parameter.series_pen = list[index].pen;
            parameter.plot_area = plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = BaseXAxisHandler.GetXAxis();
            parameter.axis_y = BaseYAxisHandler.GetYAxis();
            parameter.isCandle = true;
            parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(parameter);
        }


        /// <summary>
        /// 创建柱子
        /// </summary>
        /// <returns></returns>
        private CandleColumnLineParameter MacdPolyLineParameter()
        {
            return new CandleColumnLineParameter()
            {
                plot_area = plotAreaData.GetPlotArea(),
                series_data = macd_series_data,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth,
                stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval,
                leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin,
                LineWidth = 1,
            };
        }





        /// <summary>
        /// 背离的线
        /// </summary>
        private void InitBeiliParamter()
        {
            // Divergence markers are drawn only when line-info entry 2 is shown.
            if (!IndicatorParamterManager.GetInstance().GetLineInfoList(Sdk.IndicatorKeys.CandleMacdPack, _candleDataHandler.KlinePeriod)[2].IsShow) return;

            double candleWidth = _candleDataHandler.stickWidth;
            double candleInterval = _candleDataHandler.stickInterval;
            double leftMargin = _candleDataHandler.LeftDefaultMargin;

            foreach (MacdDingBeiliPoint item in beiliPoints)
            {

                // A point is skipped only when both ends are left of the visible area; when only
                // the begin is, it is moved to position 0.
                if (item.EndIndex < 0 && item.BeginIndex < 0) continue;

                if (item.EndIndex >= 0 && item.BeginIndex < 0)
                {
                    item.BeginIndex = 0;
                }

                // Pixel x is the centre of the candle at that plot position; for example left 10,
                // margin 4, width 6, interval 2 and index 3 give 10 + 4 + 3 + 3 * 8 = 41.
                double x1 = plotAreaData.GetPlotArea().Left + leftMargin + candleWidth / 2 + item.BeginIndex * (candleWidth + candleInterval);
                BaseYAxisHandler.GetMouseYbyYValue(item.BeginValue, out double y1);
                Point beginPoint = new Point(x1, y1);

                double x2 = plotAreaData.GetPlotArea().Left + leftMargin + candleWidth / 2 + item.EndIndex * (candleWidth + candleInterval);
                BaseYAxisHandler.GetMouseYbyYValue(item.Endvalue, out double y2);
                Point endPoint = new Point(x2, y2);
                // The corner shares the end's x and the begin's y, so each divergence is drawn as
                // a horizontal segment followed by a vertical one, with the label placed at the
                // corner.
                Point cornerPoint = new Point(x2, y1);//横线的 


                // Top divergence uses the fall pen and fall brush, bottom divergence the rise pen
                // and rise brush.
                if (item.IsDingBeili)
                {
                    straightLineVisual.ListLineParameter.Add(new LineParameter(ChartHelpers.FallPen, beginPoint, cornerPoint, false));
                    straightLineVisual.ListLineParameter.Add(new LineParameter(ChartHelpers.FallPen, cornerPoint, endPoint, false));

                    FormattedText formattedText = ChartHelpers.GetFormattedText("顶背离", Theme.Brushes[BrushKeys.DataFall], Theme.Fonts.Smallest);
                    textVisual.DataParameter.points.Add(new FormattedTextPoint(cornerPoint, formattedText));
                }
                else
                {
                    straightLineVisual.ListLineParameter.Add(new LineParameter(ChartHelpers.RisePen, beginPoint, cornerPoint, false));
                    straightLineVisual.ListLineParameter.Add(new LineParameter(ChartHelpers.RisePen, cornerPoint, endPoint, false));

                    FormattedText formattedText = ChartHelpers.GetFormattedText("底背离", Theme.Brushes[BrushKeys.DataRise], Theme.Fonts.Smallest);
                    textVisual.DataParameter.points.Add(new FormattedTextPoint(cornerPoint, formattedText));
                }
            }
        }



        /// <summary>
        /// 获取标题相关数据
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // A time with no computed values returns an empty list rather than a title showing
            // placeholders.
            index_item_data datam = null;
            if (macd_dic.ContainsKey(dateTime))
            {
                datam = macd_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            //拿前一条数据
            DateTime lastDatetime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            // The previous bar is found through the X axis; if that time is not in macd_dic,
            // lastData stays null and every arrow indicator below becomes null.
            macd_dic.TryGetValue(lastDatetime, out index_item_data lastData);

            // These "--" defaults only remain if datam is null, which the early return above
            // already rules out.
            string diff = "--";
            string dea = "--";
            string macd = "--";

            if (datam != null)
            {
                diff = datam.value1.ToString("F3");
                dea = datam.value2.ToString("F3");
                macd = datam.value3.ToString("F3");
            }

            List<int> params_list = IndicatorParamterManager.GetInstance().GetParamList(Sdk.IndicatorKeys.CandleMacdPack, _candleDataHandler.KlinePeriod);

            titleArgsList.Clear();

            //标题指标参数
            string BrushsTitleInfo = BrushKeys.Gray8;
            // The first title entry shows the three period parameters in gray, for example
            // "(12,26,9)" for a list holding 12, 26 and 9.
            MainTitleArgs parTitleInfo = new MainTitleArgs(String.Format("({0},{1},{2})", params_list[0], params_list[1], params_list[2]), BrushsTitleInfo, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(parTitleInfo);


            bool? isUp;
            // The MACD colour follows the sign of the current value, while the arrow compares it
            // with the previous bar; for example previous 0.2 and current -0.1 give isUp false and
            // the fall brush. With no previous bar or an equal value, the text keeps the gray
            // brush.
            if (lastData != null && datam.value3 != lastData.value3)
            {
                isUp = datam.value3 > lastData.value3 ? true : false;
                BrushsTitleInfo = datam.value3 >= 0 ? BrushKeys.DataRise : BrushKeys.CandleFall;
            }
            else
            {
                isUp = null;
            }

            //macd柱子数据
            MainTitleArgs macdTitleArgs = new MainTitleArgs("MACD:" + macd, BrushsTitleInfo, isUp, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(macdTitleArgs);

            List<IndicatorLineInfo> list = IndicatorParamterManager.GetInstance().GetLineInfoList(Sdk.IndicatorKeys.CandleMacdPack, _candleDataHandler.KlinePeriod);
            //diff
            if (list[0].IsShow)
            {
                // Each shown line compares its own value with the previous bar, reusing isUp, so
                // the arrow reflects DIFF here and DEA below, not the MACD bar.
                if (lastData != null && datam.value1 != lastData.value1)
                {
                    isUp = datam.value1 > lastData.value1 ? true : false;
                }
                else
                {
                    isUp = null;
                }
                MainTitleArgs diffTitleArgs = new MainTitleArgs("DIFF:" + diff, list[0].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(diffTitleArgs);
            }

            //dea
            if (list[1].IsShow)
            {
                if (lastData != null && datam.value2 != lastData.value2)
                {
                    isUp = datam.value2 > lastData.value2 ? true : false;
                }
                else
                {
                    isUp = null;
                }

                //标题指标数据
                MainTitleArgs deaTitleArgs = new MainTitleArgs("DEA:" + dea, list[1].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(deaTitleArgs);
            }

            return titleArgsList;
        }

        /// <param name="offest"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Looks up the bar offest steps from date on the X axis, then finds the column point
            // with that exact time in the visible series.
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var polyColumnPoint = macd_series_data.points.Find(p => p.date_time == offestDate);
            // The left-end and right-end key values override the lookup and jump straight to the
            // first or last visible bar.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                polyColumnPoint = offest == CandleConfig.KeyRightEnd ? macd_series_data.points.LastOrDefault() : macd_series_data.points.FirstOrDefault();
            }

            // When nothing matches, a positive step lands on the last visible bar and a zero or
            // negative step on the first; with no bars at all it returns the origin and the
            // unchanged date.
            if (polyColumnPoint == null) //如果offest溢出，则获取第1个或者最后一个点
            {
                polyColumnPoint = offest > 0 ? macd_series_data.points.LastOrDefault() : macd_series_data.points.FirstOrDefault();
                if (polyColumnPoint == null)
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);

            }

            Point topLeft = plotAreaData.GetPlotArea().TopLeft;
            int index = BaseXAxisHandler.GetXAxis().value_to_index(polyColumnPoint.date_time);
            CandleLineDataSet cdata = _candleDataHandler.GetCandleSeriesData();
            // Same centring as the divergence lines, but uses (stickWidth - 1) / 2 instead of
            // stickWidth / 2, so it sits half a pixel further left.
            var x = index * (cdata.stickWidth + cdata.stickInterval) + topLeft.X + cdata.leftDefaultMargin + (cdata.stickWidth - 1) / 2;
            // Ratio is the value's position on the Y axis from bottom to top; it is flipped
            // because screen y grows downwards, then offset by the plot area's top.
            var y = plotAreaData.PlotAreaHeight * (1 - (BaseYAxisHandler.GetYAxis()).ConvertValueToRatio(polyColumnPoint.endValue, double.NaN, false)) + topLeft.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), polyColumnPoint.date_time);
        }


    }

    /// <summary>
    /// 用于画背离的数据
    /// </summary>
    public class MacdDingBeiliPoint
    {
        public double BeginValue;
        public DateTime BeginTime;
        public int BeginIndex;

        public double Endvalue;
        public DateTime EndTime;
        public int EndIndex;

        //是否是顶部背离
        public bool IsDingBeili = true;

        /// <summary>
        /// Gives every value 0 and both times the current local time, with IsDingBeili left at its
        /// default of true.
        /// </summary>
        public MacdDingBeiliPoint()
        {
            Endvalue = 0;
            EndIndex = 0;

            BeginValue = 0;
            EndTime = DateTime.Now;
            BeginIndex = 0;

            BeginTime = DateTime.Now;
        }

        /// <summary>
        /// value, date_time and index describe the end (current) bar; the a1_ arguments describe
        /// the earlier begin bar, with a1_index already in plot-area positions.
        /// </summary>
        public MacdDingBeiliPoint(double value, DateTime date_time, int index, double a1_value, DateTime a1_date_time, int a1_index, bool is_Ding_Bei_li)
        {
            Endvalue = value;
            EndIndex = index;
            EndTime = date_time;

            BeginValue = a1_value;
            BeginIndex = a1_index;
            BeginTime = a1_date_time;
            IsDingBeili = is_Ding_Bei_li;


        }
    }

    /// <summary>
    /// 主力指标
    /// </summary>
    public class main_item_data
    {
        /// <summary>
        /// Plain holder with public fields that default to 0.0; nothing in this class computes or
        /// checks them.
        /// </summary>
        public double ZDMR_value;
        public double ZDMC_value;

        public double BDMR_value;
        public double BDMC_value;

        public double vol_value;

        public double MR_value;
        public double MC_value;
        public double JMR_value;

        public double ave_value;
       
    }


}
