/*
 * Draws a chart pane for the QZXCJL quote field: one column per candle plus three moving-average
 * lines of that field. CalcPlotData clears all series, then InitPreData reads cached field values
 * with extra lookback bars, computes the three averages and stores one record per visible bar time
 * in DataDic. CalcMacdData then walks the candle points in order, building columns and line points
 * and setting the Y-axis range. InitVisual and InitVisualParameter attach the four visuals and
 * their drawing parameters. GetTitleInfoDataSet and GetMoveNextPoint read the DataDic filled by
 * the last calculation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using GalvoLin.Interface;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core.DataModel;
using Weldalio.UI;
using Weldalio.Sdk.Misc;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    public class CandleQZXHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Three line data sets; entry i feeds lineVisualList[i] and matches paramList[i] and
        /// lineInfoList[i].
        /// </summary>
        private List<PolyLineDataSet> dataList = new List<PolyLineDataSet>();
        private List<IPolyLineVisual> lineVisualList = new List<IPolyLineVisual>();

        /// <summary>
        /// One column per candle point, from zero up to the field value, coloured by the candle's
        /// direction.
        /// </summary>
        public ColumnDataSet macd_series_data = new ColumnDataSet();    
        public IColumnVisual macdPoLyLinePlotter = new CandleColumnVisual();

        /// <summary>
        /// Keyed by bar time and holding only times at or after the first candle point: value1 is
        /// the raw field value, value2 to value4 are the three averages.
        /// </summary>
        SortedDictionary<DateTime, index_item_data> DataDic = new SortedDictionary<DateTime, index_item_data>();

        /// <summary>
        /// Reused on every title request, so each call returns the same list instance refilled.
        /// </summary>
        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        readonly MainTitleArgs titleArgs = new MainTitleArgs("期转现成交量", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);

        public CandleQZXHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {

            // Declares the extra quote field this handler reads from the cached data.
            AdditionFieldList = new List<Weldalio.Core.QuoteField>() { QuoteFields.QZXCJL };

            // Each line visual goes into both lineVisualList and the base visualList; the column
            // visual is added after the three lines.
            for (int i = 0; i < 3; i++)
            {
                dataList.Add(new PolyLineDataSet());            
                PolyLineVisual visual = new PolyLineVisual();
                lineVisualList.Add(visual);
                visualList.Add(visual);
            }

            visualList.Add(macdPoLyLinePlotter);
        }

        public override void CalcPlotData(Weldalio.Core.Security calSecurity, bool isPush = false)
        {

            // Clearing comes before the empty-data check, so missing candles leave empty series
            // rather than stale ones.
            foreach (var item in dataList)
            {
                item.Points.Clear();
            }
            macd_series_data.points.Clear();
            DataDic.Clear();

            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }

            // Must run before CalcMacdData, which looks up DataDic by every candle time and throws
            // KeyNotFoundException on a missing time.
            InitPreData();
            CalcMacdData(candleSeriesData);
        }

        /// <summary>
        /// 初始化成交量及均线数据
        /// </summary>
        void InitPreData()
        {
            CandleLineDataSet candleDataSet = _candleDataHandler.GetCandleSeriesData();
            if (candleDataSet == null || candleDataSet.points == null || candleDataSet.points.Count == 0)
            {
                return;
            }

            DateTime startTime = candleDataSet.points[0].date_time;
            // At least three parameters are read; each is one average period.
            List<int> paramList = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleFutureQZXPack, _candleDataHandler.KlinePeriod);

            // The longest period sets the lookback, e.g. periods 5, 10, 20 give am = 20 and a
            // request for 20 + additionCount bars.
            int am = Math.Max(paramList[0], paramList[1]);
            am = Math.Max(am, paramList[2]);

            Dictionary<DateTime, Dictionary<Weldalio.Core.Field, FieldValue>> dataDic = _candleDataHandler.GetPartialCacheData(am + additionCount);

            List<double> vDataList = new List<double>(); 

            foreach (var item in dataDic)
            {
                // A bar without the field counts as 0, so vDataList stays index-aligned with
                // dataDic.
                double vValue = item.Value.ContainsKey(QuoteFields.QZXCJL) ? item.Value[QuoteFields.QZXCJL].ValueAsDouble() : 0;
                vDataList.Add(vValue);
            }
            // Averages run over the whole list, lookback bars included, so early visible bars have
            // history.
            List<double> ma1List = formulas.moving_average(vDataList, paramList[0]);
            List<double> ma2List = formulas.moving_average(vDataList, paramList[1]);
            List<double> ma3List = formulas.moving_average(vDataList, paramList[2]);

            // index advances on every entry, including those before startTime, keeping it aligned
            // with vDataList and the average lists while only visible times are stored.
            int index = 0;
            foreach (var item in dataDic)
            {
                DateTime dt = item.Key;
                if (dt >= startTime)
                {
                    index_item_data itemData = new index_item_data()
                    {
                        value1 = vDataList[index],
                        value2 = ma1List.Count > index ? (double.IsNaN(ma1List[index]) ? 0 : ma1List[index]) : 0,
                        value3 = ma2List.Count > index ? ma2List[index] : 0,
                        value4 = ma3List.Count > index ? ma3List[index] : 0,
                    };
                    DataDic[dt] = itemData;
                }
                index++;
            }
        }

        /// <summary>
        /// 计算柱状及均线数据
        /// </summary>
        /// <param name="candleSeriesData"></param>
        public void CalcMacdData(CandleLineDataSet candleSeriesData)
        {
            // Extremes start inverted so the first non-NaN value replaces both.
            double vMax = double.MinValue;
            double vMin = double.MaxValue;

            // The volume and all three averages widen the vertical range.
            foreach (var item in candleSeriesData.points)
            {
                DateTime dt = item.date_time;

                index_item_data itemData = DataDic[dt];

                // A close equal to the open counts as falling and takes the fall pen.
                Pen pen = item.close > item.open ? ChartHelpers.RisePen : ChartHelpers.CandleFallPen;
                macd_series_data.points.Add(new ColumnPonit(dt, 0, itemData.value1, pen, false, -1));
                dataList[0].Points.Add(new PolyLinePoint(itemData.value2, dt));
                dataList[1].Points.Add(new PolyLinePoint(itemData.value3, dt));
                dataList[2].Points.Add(new PolyLinePoint(itemData.value4, dt));

                if (!double.IsNaN(itemData.value1))
                {
                    vMax = Math.Max(vMax, itemData.value1);
                    vMin = Math.Min(vMin, itemData.value1);
                }

                if (!double.IsNaN(itemData.value2))
                {
                    vMax = Math.Max(vMax, itemData.value2);
                    vMin = Math.Min(vMin, itemData.value2);
                }

                if (!double.IsNaN(itemData.value3))
                {
                    vMax = Math.Max(vMax, itemData.value3);
                    vMin = Math.Min(vMin, itemData.value3);
                }

                if (!double.IsNaN(itemData.value4))
                {
                    vMax = Math.Max(vMax, itemData.value4);
                    vMin = Math.Min(vMin, itemData.value4);
                }
            }

            // If every value was NaN, the extremes keep their start values and both become 0,
            // giving a 0 to 0 range.
            vMin = (double.IsNaN(vMin) || vMin == double.MinValue || vMin == double.MaxValue ? 0 : vMin);
            vMax = (double.IsNaN(vMax) || vMax == double.MinValue || vMax == double.MaxValue ? 0 : vMax);
            // Both Y range setters receive the same bounds.
            BaseYAxisHandler.SetYSingleRange(vMin, vMax);
            BaseYAxisHandler.SetYaSingleRange(vMin, vMax);
        }

        /// <summary>
        ///  清除数据
        /// </summary>
        public override void ClearData()
        {
            // Empties the drawing parameters of the three lines and the column series data.
            for (int i = 0; i < 3; i++)
            {
                lineVisualList[i].listParameter.Clear();
            }
          
            (macdPoLyLinePlotter.columnParameter.series_data as SeriesDataSet)?.Clear();

        }

        /// <summary>
        /// 获取偏移后的数据
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // The target is the date offest bars away on the X axis; the last column at that date
            // is taken.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var p = macd_series_data.points.LastOrDefault(point => point.date_time == offestDate);
            // The left-end and right-end keys override the lookup with the first or last column.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                p = (offest == CandleConfig.KeyRightEnd ? macd_series_data.points.LastOrDefault() : macd_series_data.points.FirstOrDefault());
            }

            // With no column at the target date, a positive offset takes the last column and any
            // other takes the first; an empty series returns (0, 0) with the given date.
            if (p == null)
            {
                p = (offest > 0 ? macd_series_data.points.LastOrDefault() : macd_series_data.points.FirstOrDefault());
                if (p == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }                    
            }

            Point leftTop = plotAreaData.GetPlotArea().TopLeft;
            int i = BaseXAxisHandler.GetXAxis().value_to_index(p.date_time);
            var candleData = _candleDataHandler.GetCandleSeriesData();
            // Slot index times slot width plus margins, plus half a stick to centre. Example: i =
            // 3, stickWidth 7, stickInterval 2, left 10, margin 0 gives 27 + 10 + 0 + 3 = 40.
            double x = i * (candleData.stickWidth + candleData.stickInterval) + leftTop.X + candleData.leftDefaultMargin + (candleData.stickWidth - 1d) / 2d;

            // The axis ratio is flipped because screen Y grows downward; the column's raw value
            // sets the height.
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(DataDic[p.date_time].value1)) + leftTop.Y;

            return new Tuple<Point, DateTime>(new Point(x, y), p.date_time);
        }

        /// <summary>
        /// 标题栏数据
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data itemData = null;
            // A time missing from DataDic returns a new empty list, not titleArgsList.
            if (DataDic.ContainsKey(dateTime))
            {
                itemData = DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar feeds the trend flags; if it is absent from DataDic the record
            // stays null and every trend is null.
            DateTime preDateTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            index_item_data idnex_item_data_pre;
            DataDic.TryGetValue(preDateTime, out idnex_item_data_pre);
            List<int> paramList = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleFutureQZXPack, _candleDataHandler.KlinePeriod);

            titleArgsList.Clear();
            titleArgsList.Add(titleArgs);

            // The field's own value follows the fixed title entry.
            MainTitleArgs totalArgs = new MainTitleArgs("总量:" + MakeVolumeUnit(itemData.value1), BrushKeys.Gray8, null, ChartHelpers.DefaultParamThickness);           
            titleArgsList.Add(totalArgs);

            List<IndicatorLineInfo> lineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleFutureQZXPack, _candleDataHandler.KlinePeriod);
            
            if (lineInfoList[0].IsShow)
            {
                // Trend is null when there is no previous bar or the average is unchanged, true
                // when it rose and false when it fell.
                bool? firstMaTrend = idnex_item_data_pre != null ? (itemData.value2 == idnex_item_data_pre.value2 ? null : (itemData.value2 > idnex_item_data_pre.value2 ? new bool?(true) : new bool?(false))) : null; ;

                MainTitleArgs firstMaArgs = new MainTitleArgs($"MA{paramList[0]}:{MakeVolumeUnit(itemData.value2)}", lineInfoList[0].ColorIndex, firstMaTrend, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(firstMaArgs);
            }

            if (lineInfoList[1].IsShow)
            {
                bool? secondMaTrend = idnex_item_data_pre != null ? (itemData.value3 == idnex_item_data_pre.value3 ? null : (itemData.value3 > idnex_item_data_pre.value3 ? new bool?(true) : new bool?(false))) : null; ;
                MainTitleArgs secondMaArgs = new MainTitleArgs($"MA{paramList[1]}:{MakeVolumeUnit(itemData.value3)}", lineInfoList[1].ColorIndex, secondMaTrend, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(secondMaArgs);
            }
            if (lineInfoList[2].IsShow)
            {
                bool? thirdMaTrend = idnex_item_data_pre != null ? (itemData.value4 == idnex_item_data_pre.value4 ? null : (itemData.value4 > idnex_item_data_pre.value4 ? new bool?(true) : new bool?(false))) : null;
                MainTitleArgs thirdMaArgs = new MainTitleArgs($"MA{paramList[2]}:{MakeVolumeUnit(itemData.value4)}", lineInfoList[2].ColorIndex, thirdMaTrend, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(thirdMaArgs);
            }

            // A note is added only when volume exclusion is on and the adjustment status is
            // anything but RightStatus.不复权.
            if (_candleDataHandler.RightOpt.IsVolumeExclude && _candleDataHandler.RightOpt.Status != RightStatus.不复权)
            {
                MainTitleArgs adjustedNoteArgs = new MainTitleArgs("成交量已复权", BrushKeys.Gray8, null, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(adjustedNoteArgs);
            }

            return titleArgsList;
        }

        /// <summary>
        /// 准备绘图框架
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            // Lines are added before the column visual, in the same order as in the constructor.
            for (int i = 0; i < 3; i++)
            {
                chart.AdjustVisuals(lineVisualList[i], VisualType.MainVisual, CurdType.Add);
            }

            chart.AdjustVisuals(macdPoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        /// <summary>
        /// 初始化绘图参数
        /// </summary>
        public override void InitVisualParameter()
        {
            for (int i = 0; i < 3; i++)
            {
                List<PolylineParameter> visualParamList = lineVisualList[i].listParameter;
                var g1Data = dataList[i];
                // Parameters are rebuilt each time; for a hidden line CreatePolyLineParameter adds
                // nothing, so that visual keeps an empty list.
                visualParamList.Clear();
                CreatePolyLineParameter(i, g1Data, visualParamList);
            }

            macdPoLyLinePlotter.columnParameter = MacdPolyLineParameter();
        }

        PolylineParameter CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter visualParam = new PolylineParameter() { isCandle = true };

            // Line settings use the same index as the averages, so index i's pen and visibility
            // apply to the i-th period.
            List<IndicatorLineInfo> lineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleFutureQZXPack, _candleDataHandler.KlinePeriod);
            if (!lineInfoList[index].IsShow)
            {
                return null;
            }

            visualParam.series_pen = lineInfoList[index].pen;
            visualParam.plot_area = plotAreaData.GetPlotArea();
            visualParam.series_data = series_data;
            visualParam.axis_x = BaseXAxisHandler.GetXAxis();
            visualParam.axis_y = BaseYAxisHandler.GetYAxis();
            // Stick geometry comes from the candle data so the line points sit over the candle
            // centres.
            visualParam.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            visualParam.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            visualParam.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(visualParam);

            return visualParam;
        }

        CandleColumnLineParameter MacdPolyLineParameter()
        {
            // A new column parameter is built on each call, using macd_series_data and the current
            // axes and stick geometry.
            CandleColumnLineParameter visualParam = new CandleColumnLineParameter()
            {
                plot_area = plotAreaData.GetPlotArea(),
                series_data = macd_series_data,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth,
                stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval,
                leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin,
                LineWidth = 1
            };

            return visualParam;
        }
    }
}
