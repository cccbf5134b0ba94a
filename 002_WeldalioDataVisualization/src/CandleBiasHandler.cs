/*
 * Computes three BIAS lines for the candle chart and serves them as polylines, title text and
 * crosshair points. CalcPlotData clears the old state. InitPreData then fills kdj_dic with the
 * three values for each bar time from cached close prices, and CalcKdjData turns that dictionary
 * into three point series and sets the Y range. InitVisualParameter must run after this, because
 * it builds plot parameters from those series and the axes. GetTitleInfoDataSet and
 * GetMoveNextPoint only read kdj_dic and the first series, so they show stale or empty results
 * until CalcPlotData has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;


namespace Weldalio.DataVisualization
{
    class CandleBiasHandler : CandleIndicatorsBaseDataHandler
    {
        #region DataSets

        /// <summary>
        /// One point series per BIAS parameter, in parameter order 0, 1, 2; they are rebuilt from
        /// kdj_dic on every CalcPlotData.
        /// </summary>
        public PolyLineDataSet k_series_data = new PolyLineDataSet();
        public PolyLineDataSet d_series_data = new PolyLineDataSet();
        public PolyLineDataSet j_series_data = new PolyLineDataSet();

        #endregion

        #region Visuals

        /// <summary>
        /// Each plotter is paired with the series and line info of the same index in
        /// InitVisualParameter, and all three are drawn as main visuals.
        /// </summary>
        public IPolyLineVisual kpoLyLinePlotter = new PolyLineVisual();
        public IPolyLineVisual dpoLyLinePlotter = new PolyLineVisual();
        public IPolyLineVisual jpoLyLinePlotter = new PolyLineVisual();
        #endregion


        /// <summary>
        /// Maps each bar time to its three BIAS values, but only for times at or after the first
        /// candle; CalcKdjData and the title lookup both depend on every candle time being present.
        /// </summary>
        SortedDictionary<DateTime, index_item_data> kdj_dic = new SortedDictionary<DateTime, index_item_data>();

        /// <summary>
        /// GetTitleInfoDataSet reuses this one list: each call clears it, so a caller holding an
        /// earlier result sees it change.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        public CandleBiasHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            this.visualList.Add(kpoLyLinePlotter);
            this.visualList.Add(dpoLyLinePlotter);
            this.visualList.Add(jpoLyLinePlotter);
            this._candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Only the plotters' parameter lists are emptied; the series and kdj_dic keep their values
        /// until the next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            this.kpoLyLinePlotter.listParameter.Clear();
            this.dpoLyLinePlotter.listParameter.Clear();
            this.jpoLyLinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Weldalio.Core.Security calSecurity, bool isPush = false)
        {
            // Clearing comes before the empty-data check, so an empty candle set leaves no stale
            // lines behind.
            k_series_data.Points.Clear();
            d_series_data.Points.Clear();
            j_series_data.Points.Clear();
            kdj_dic.Clear();
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }
            // Order matters: CalcKdjData reads kdj_dic for every candle time and throws
            // KeyNotFoundException for any time InitPreData did not store.
            InitPreData();
            CalcKdjData(candleSeriesData);
        }

        private void InitPreData()
        {
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }
            DateTime startTime = candleSeriesData.points[0].date_time;
            // The parameter list must hold at least three entries, since indexes 0 to 2 are read
            // here and in the title.
            List<int> parmlist = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleBiasPack, _candleDataHandler.KlinePeriod);
            // The largest of the three parameters is passed to GetPartialCacheData, for example 24
            // for parameters 6, 12, 24.
            int startpos = Math.Max(parmlist[0], parmlist[1]);
            startpos = Math.Max(startpos, parmlist[2]);
            //初始化数据           
            Dictionary<DateTime, Dictionary<Core.Field, FieldValue>> dictionaryData = _candleDataHandler.GetPartialCacheData(startpos);
            List<double> closeValues = new List<double>();
            foreach (KeyValuePair<DateTime, Dictionary<Core.Field, FieldValue>> item in dictionaryData)
            {
                // Every cached entry must contain a close field, or the indexer throws.
                double close = item.Value[Weldalio.Core.QuoteFields.close].ValueAsDouble();
                closeValues.Add(close);
            }
            double[] value1List = new double[closeValues.Count];
            double[] value2List = new double[closeValues.Count];
            double[] value3List = new double[closeValues.Count];
            // The three output arrays have the same length as closeValues, and each slot lines up
            // with the close at the same position.
            Weldalio.Sdk.Misc.formulas.get_bias_data(closeValues.ToArray(), value1List, value2List, value3List, parmlist[0], parmlist[1], parmlist[2]);
            // Enumerating the same unchanged dictionary again gives the same order as the loop
            // that built closeValues, so index matches array slots.
            int index = 0;
            foreach (KeyValuePair<DateTime, Dictionary<Core.Field, FieldValue>> item in dictionaryData)
            {
                DateTime datetime = item.Key;
                // Entries earlier than the first candle are left out of kdj_dic, but index still
                // advances so later entries read their own slot.
                if (datetime < startTime)
                {
                    index++;
                }
                else
                {
                    index_item_data kdj = new index_item_data
                    {
                        value1 = value1List[index],
                        value2 = value2List[index],
                        value3 = value3List[index]
                    };
                    kdj_dic[datetime] = kdj;
                    index++;
                }
            }
        }

        /// <summary>
        /// 计算BIAS数据
        /// </summary>
        /// <param name="candleSeriesData"></param>
        public void CalcKdjData(CandleLineDataSet candleSeriesData)
        {
            // Starting min at MaxValue and max at MinValue lets the first non-NaN value set both;
            // if every value is NaN, these extremes reach ConvertMinMaxY unchanged.
            double minPrice = Double.MaxValue;
            double maxPrice = Double.MinValue;
            foreach (CandlePoint candlepoint in candleSeriesData.points)
            {
                DateTime time = candlepoint.date_time;
                index_item_data kdj = kdj_dic[time];
                k_series_data.Points.Add(new PolyLinePoint(kdj.value1, time));
                d_series_data.Points.Add(new PolyLinePoint(kdj.value2, time));
                j_series_data.Points.Add(new PolyLinePoint(kdj.value3, time));
                // NaN values are still added as points but do not widen the Y range.
                if (!double.IsNaN(kdj.value1))
                {
                    maxPrice = Math.Max(maxPrice, kdj.value1);
                    minPrice = Math.Min(minPrice, kdj.value1);
                }
                if (!double.IsNaN(kdj.value2))
                {
                    maxPrice = Math.Max(maxPrice, kdj.value2);
                    minPrice = Math.Min(minPrice, kdj.value2);
                }
                if (!double.IsNaN(kdj.value3))
                {
                    maxPrice = Math.Max(maxPrice, kdj.value3);
                    minPrice = Math.Min(minPrice, kdj.value3);
                }
            }
            //加上一定的顶部和底部的空白
            this.ConvertMinMaxY(minPrice, maxPrice, out minPrice, out maxPrice);
            // The same padded range is given to both Y range setters of the base axis handler.
            BaseYAxisHandler.SetYSingleRange(minPrice, maxPrice);
            base.BaseYAxisHandler.SetYaSingleRange(minPrice, maxPrice);
        }

        /// <summary>
        /// All three plotters are added even when a line is hidden; a hidden line simply gets no
        /// parameters.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(kpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(dpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(jpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        /// <summary>
        /// Each list is rebuilt from scratch, so calling this twice does not duplicate lines.
        /// </summary>
        public override void InitVisualParameter()
        {
            kpoLyLinePlotter.listParameter.Clear();
            dpoLyLinePlotter.listParameter.Clear();
            jpoLyLinePlotter.listParameter.Clear();
            CreatePolyLineParameter(0, k_series_data, kpoLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, d_series_data, dpoLyLinePlotter.listParameter);
            CreatePolyLineParameter(2, j_series_data, jpoLyLinePlotter.listParameter);
        }

        /// <summary>
        /// The index picks the matching line info; when that line is hidden, nothing is added and
        /// the plotter has nothing to draw.
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            //PolyLine visualization parameters
            PolylineParameter series_plotter_params = new PolylineParameter()
            {
                isCandle = true,
            };
            List<IndicatorLineInfo> lineList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBiasPack, _candleDataHandler.KlinePeriod);
            if (!lineList[index].IsShow)
            {
                return;
            }
            series_plotter_params.series_pen = lineList[index].pen;
            series_plotter_params.plot_area = plotAreaData.GetPlotArea();
            // The parameter holds the series itself rather than a snapshot, so it sees the points
            // refilled by the next CalcPlotData.
            series_plotter_params.series_data = series_data;
            series_plotter_params.axis_x = BaseXAxisHandler.GetXAxis();
            series_plotter_params.axis_y = BaseYAxisHandler.GetYAxis();
            // Stick interval, width and margin come from the candle series so that line points sit
            // over the candle centers.
            series_plotter_params.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            series_plotter_params.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            series_plotter_params.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(series_plotter_params);
        }

        /// <summary>
        /// An unknown time yields an empty list; otherwise the result is a header with the
        /// parameters plus one entry for each shown line, with its value to two decimals.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data item = null;
            if (kdj_dic.ContainsKey(dateTime))
            {
                item = kdj_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }
            // The previous bar is found on the X axis; if it has no stored values, preitem stays
            // null and every direction flag is null.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            kdj_dic.TryGetValue(offestDate, out index_item_data preitem);

            string value1String = "--";
            string value2String = "--";
            string value3String = "--";

            if (item != null)
            {
                value1String = item.value1.ToString("F2");
                value2String = item.value2.ToString("F2");
                value3String = item.value3.ToString("F2");
            }

            List<int> parmlist = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleBiasPack, _candleDataHandler.KlinePeriod);
            this.titleArgsList.Clear();
            // With parameters 6, 12, 24 the header reads "(6,12,24)".
            MainTitleArgs titleArgs = new MainTitleArgs(string.Format($"({parmlist[0]},{parmlist[1]},{parmlist[2]})"), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(titleArgs);

            List<IndicatorLineInfo> lineList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBiasPack, _candleDataHandler.KlinePeriod);
            if (lineList[0].IsShow)
            {
                bool? isUp;
                // isUp is true if the value rose since the previous bar, false if it fell, and
                // null if it is unchanged or there is no previous bar; 1.5 after 1.2 gives true.
                if (preitem != null && item.value1 != preitem.value1)
                {
                    isUp = item.value1 > preitem.value1;
                }
                else
                {
                    isUp = null;
                }
                // Text such as "BIAS6:1.23", colored by the line's ColorIndex.
                MainTitleArgs firstBiasArgs = new MainTitleArgs(string.Format($"BIAS{parmlist[0]}:{value1String}"), lineList[0].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(firstBiasArgs);
            }

            if (lineList[1].IsShow)
            {
                bool? isUp;
                if (preitem != null && item.value2 != preitem.value2)
                {
                    isUp = item.value2 > preitem.value2;
                }
                else
                {
                    isUp = null;
                }
                MainTitleArgs secondBiasArgs = new MainTitleArgs(string.Format($"BIAS{parmlist[1]}:{value2String}"), lineList[1].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(secondBiasArgs);
            }

            if (lineList[2].IsShow)
            {
                bool? isUp;
                if (preitem != null && item.value3 != preitem.value3)
                {
                    isUp = item.value3 > preitem.value3;
                }
                else
                {
                    isUp = null;
                }
                MainTitleArgs thirdBiasArgs = new MainTitleArgs(string.Format($"BIAS{parmlist[2]}:{value3String}"), lineList[2].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(thirdBiasArgs);
            }
            return titleArgsList;
        }

        /// <summary>
        /// 根据偏移量得到对应点的数据
        /// </summary>
        /// <param name="offest"></param>
        /// <returns></returns>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            PolyLinePoint point = k_series_data.Points.Find(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? k_series_data.Points.LastOrDefault() : k_series_data.Points.FirstOrDefault();
            }
            if (point == null)
            {
                point = offest > 0 ? k_series_data.Points.LastOrDefault() : k_series_data.Points.FirstOrDefault();
                if (point == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            Point topleftPoint = plotAreaData.GetPlotArea().TopLeft;
            int index = ((DiscreteAxis<DateTime>)BaseXAxisHandler.GetXAxis()).value_to_index(point.DateTime, false);
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            // Gives the stick center: with width 7, interval 2, index 3, left 10 and margin 5, the
            // result is 3*9 + 10 + 5 + 3 = 45.
            double xpoint = (index * (candleSeriesData.stickWidth + candleSeriesData.stickInterval)) + topleftPoint.X + candleSeriesData.leftDefaultMargin + ((candleSeriesData.stickWidth - 1d) / 2d);
            double yRatio = ((ContinousAxis<double>)BaseYAxisHandler.GetYAxis()).ConvertValueToRatio(point.Value, double.NaN, false);
            // The ratio counts up from the bottom, so 1 - ratio converts it to screen Y; with
            // height 200, ratio 0.25 and top 0, the result is 150.
            double ypoint = plotAreaData.PlotAreaHeight * (1 - yRatio) + topleftPoint.Y;
            return new Tuple<Point, DateTime>(new Point(xpoint, ypoint), point.DateTime);
        }

    }
}
