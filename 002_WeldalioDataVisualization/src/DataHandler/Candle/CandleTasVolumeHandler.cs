/*
 * Builds a volume sub-chart for a candle chart. It draws one column per candle for the QZXCJL
 * quote field, coloured by the candle's direction, and three moving-average lines of that same
 * field. CalcPlotData clears every series and then calls InitPreData, which reads extra cached
 * bars before the first visible candle so the averages have history and stores per-date values in
 * DataDic. CalcMacdData then copies those values into the column and line datasets and sets the Y
 * range. InitVisualParameter binds the datasets to the visuals, while GetTitleInfoDataSet and
 * GetMoveNextPoint read DataDic, so they only find values after CalcPlotData has run.
 */
using System;
using System.Collections.Generic;
using Weldalio.Context.Interface;
using System.Windows;
using System.Linq;
using Weldalio.UI;
using System.Windows.Media;
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.DataHandler;
using Weldalio.DataVisualization.DataHandler.Candle;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;

namespace Weldalio.DataVisualization.DataHandler.Candle
{
    public class CandleTasVolumeHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Index i of dataList, lineVisualList, the indicator param list and the line-info list all
        /// refer to the same average line (i = 0..2).
        /// </summary>
        private List<PolyLineDataSet> dataList = new List<PolyLineDataSet>();
        private List<IPolyLineVisual> lineVisualList = new List<IPolyLineVisual>();

        /// <summary>
        /// Holds one column per visible candle, whose height is the raw field value (value1).
        /// </summary>
        public ColumnDataSet macd_series_data = new ColumnDataSet();
        public IColumnVisual macdPoLyLinePlotter = new CandleColumnVisual();

        /// <summary>
        /// Keyed by bar time: value1 is the raw field, and value2..value4 are the averages for
        /// param[0]..param[2]. Only bars at or after the first visible candle are stored.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> DataDic = new SortedDictionary<DateTime, index_item_data>();

        readonly MainTitleArgs titleArgs = new MainTitleArgs("TAS成交量", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
        /// <summary>
        /// Reused by GetTitleInfoDataSet, which clears and refills it, so every call returns this
        /// same list instance.
        /// </summary>
        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        public CandleTasVolumeHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Asks the base handler to include this field in the quotes it caches, so InitPreData
            // can read it.
            AdditionFieldList = new List<QuoteField>() { QuoteFields.QZXCJL};

            for (int i = 0; i < 3; i++)
            {
                dataList.Add(new PolyLineDataSet());
                PolyLineVisual visual = new PolyLineVisual();
                lineVisualList.Add(visual);
                visualList.Add(visual);
            }
            // The column visual is appended after the three line visuals.
            visualList.Add(macdPoLyLinePlotter);
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Clearing happens before the empty check, so an empty candle set leaves empty series
            // instead of stale ones.
            foreach (PolyLineDataSet data in dataList)
            {
                data.Points.Clear();
            }
            macd_series_data.points.Clear();
            DataDic.Clear();

            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }
            // Must run before CalcMacdData, because CalcMacdData indexes DataDic directly for
            // every candle.
            InitPreData();
            CalcMacdData(candleSeriesData);
        }

        private void InitPreData()
        {
            CandleLineDataSet candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }

            DateTime firstDate = candleSeriesData.points[0].date_time;

            // At least three parameters are expected: the periods of the three averages.
            List<int> param = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleTASVolumePack, _candleDataHandler.KlinePeriod);
            // N is the longest period, e.g. periods 5, 10 and 20 give N = 20, so 20 +
            // additionCount bars are requested to warm up the averages.
            var N = Math.Max(param[0], param[1]);
            N = Math.Max(N, param[2]);

            var calcData = _candleDataHandler.GetPartialCacheData(N + additionCount);
            List<double> sourceData = new List<double>();
            foreach (var item in calcData)
            {
                // A bar without the field counts as 0 rather than being skipped, so the lists stay
                // aligned with calcData.
                double value = item.Value.ContainsKey(QuoteFields.QZXCJL) ? item.Value[QuoteFields.QZXCJL].ValueAsDouble() : 0;
                sourceData.Add(value);
            }
            // Each average list is built from the same sourceData, so position i in every list
            // refers to the same bar.
            List<double> ma1 = formulas.moving_average(sourceData, param[0]);
            List<double> ma2 = formulas.moving_average(sourceData, param[1]);
            List<double> ma3 = formulas.moving_average(sourceData, param[2]);

            // position walks sourceData and the average lists in parallel with calcData, relying
            // on calcData being enumerated in the same order as in the loop above.
            int position = 0;
            foreach (var quote in calcData)
            {
                DateTime date_time = quote.Key;
                // Bars older than the first visible candle only feed the averages, but position
                // must still advance to keep alignment.
                if (date_time < firstDate)
                {
                    position++;
                    continue;
                }
                
                index_item_data value = new index_item_data()
                {
                    value1 = sourceData[position],
                    value2 = ma1.Count > position ? double.IsNaN(ma1[position]) ? 0 : ma1[position] : 0,
                    value3 = ma2.Count > position ? ma2[position] : 0,
                    value4 = ma3.Count > position ? ma3[position] : 0
                };
                // The indexer overwrites any earlier entry for the same date instead of throwing.
                DataDic[date_time] = value;
                position++;
            }
        }

        /// <summary>
        /// Fills the column and line datasets from DataDic in candle order and sets the Y range
        /// from the values seen. A candle date missing from DataDic makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public void CalcMacdData(CandleLineDataSet candleSeriesData)
        {
            double max_value = double.MinValue;
            double min_value = double.MaxValue;
            foreach (CandlePoint point in candleSeriesData.points)
            {
                DateTime dateTime = point.date_time;

                index_item_data item = DataDic[dateTime];
                // A candle whose close equals its open gets the fall pen.
                Pen colorPen = point.close > point.open ? ChartHelpers.RisePen : ChartHelpers.CandleFallPen;
                ColumnPonit column_point = new ColumnPonit(dateTime, 0, item.value1, colorPen, false);
                macd_series_data.points.Add(column_point);

                dataList[0].Points.Add(new PolyLinePoint(item.value2, dateTime));
                dataList[1].Points.Add(new PolyLinePoint(item.value3, dateTime));
                dataList[2].Points.Add(new PolyLinePoint(item.value4, dateTime));

                // The range is built from value1, value2 and value3, ignoring NaN values.
                if (!double.IsNaN(item.value1))
                {
                    max_value = Math.Max(max_value, item.value1);
                    min_value = Math.Min(min_value, item.value1);
                }
                if (!double.IsNaN(item.value2))
                {
                    max_value = Math.Max(max_value, item.value2);
                    min_value = Math.Min(min_value, item.value2);
                }
                if (!double.IsNaN(item.value3))
                {
                    max_value = Math.Max(max_value, item.value3);
                    min_value = Math.Min(min_value, item.value3);
                }
            }
            // If no value was seen, min stays MaxValue and max stays MinValue; both then become 0,
            // giving a 0..0 range.
            min_value = double.IsNaN(min_value) || min_value == double.MinValue || min_value == double.MaxValue ? 0 : min_value;
            max_value = double.IsNaN(max_value) || max_value == double.MinValue || max_value == double.MaxValue ? 0 : max_value;
            this.BaseYAxisHandler.SetYSingleRange(min_value, max_value);
            this.BaseYAxisHandler.SetYaSingleRange(min_value, max_value);
        }

        /// <summary>
        /// Clears only the visual parameters; the datasets and DataDic stay filled.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < 3; i++)
            {
                lineVisualList[i].listParameter.Clear();
            }
            macdPoLyLinePlotter.columnParameter.series_data?.Clear();
        }

        /// <summary>
        /// Steps offest bars from date along the X axis and returns the screen point at the top of
        /// that bar's column. The left or right end keys jump to the first or last column. A
        /// missing target falls back to the last column for a positive offset and to the first
        /// column otherwise. With no columns at all it returns (0,0) and the original date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
             DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);

            ColumnPonit columnPoint = macd_series_data.points.LastOrDefault(p => p.date_time == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                columnPoint = offest == CandleConfig.KeyRightEnd ? macd_series_data.points.LastOrDefault() : macd_series_data.points.FirstOrDefault();
            }
            if (columnPoint == null)
            {
                columnPoint = offest > 0 ? macd_series_data.points.LastOrDefault() : macd_series_data.points.FirstOrDefault();
                if (columnPoint == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            Point plotTopPos = plotAreaData.GetPlotArea().TopLeft;
            int index = BaseXAxisHandler.GetXAxis().value_to_index(columnPoint.date_time);

            CandleLineDataSet candleDataSet = _candleDataHandler.GetCandleSeriesData();
            // Centre of the stick. E.g. index 3, width 7, interval 2, plot left 0 and margin 5
            // give 3*9 + 0 + 5 + 3 = 35.
            double disPosBegin = index * (candleDataSet.stickWidth + candleDataSet.stickInterval) + plotTopPos.X + candleDataSet.leftDefaultMargin + (candleDataSet.stickWidth - 1) / 2;
            // The ratio is inverted because screen Y grows downward: ratio 1 maps to the plot top
            // and ratio 0 to its bottom.
            double yPos = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(DataDic[columnPoint.date_time].value1)) + plotTopPos.Y;
            return new Tuple<Point, DateTime>(new Point(disPosBegin, yPos), columnPoint.date_time);
        }

        /// <summary>
        /// Builds the title row for one bar: the name, the total, each visible average and an
        /// optional adjustment note. Returns a new empty list when the bar is not in DataDic.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data realItem;
            if (DataDic.ContainsKey(dateTime))
            {
                realItem = DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar comes from the X axis, so preItem stays null when that bar is not
            // in DataDic.
            DateTime preTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);

            index_item_data preItem;
            DataDic.TryGetValue(preTime, out preItem);

            List<int> param = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.CandleTASVolumePack, _candleDataHandler.KlinePeriod);

            titleArgsList.Clear();

            titleArgsList.Add(titleArgs);
            MainTitleArgs valueStr = new MainTitleArgs("总量:" + MakeVolumeUnit(realItem.value1), BrushKeys.Gray8, null, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(valueStr);

            var lineInfos = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleTASVolumePack, _candleDataHandler.KlinePeriod);
            if (lineInfos[0].IsShow)
            {
                // The direction flag is null when there is no previous value or the value is
                // unchanged; otherwise it is true if the value rose.
                MainTitleArgs firstMaTitle = new MainTitleArgs(string.Format("MA{0}:{1}", param[0], MakeVolumeUnit(realItem.value2)), lineInfos[0].ColorIndex, preItem != null && realItem.value2 != preItem.value2 ? realItem.value2 > preItem.value2 : (bool?)null, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(firstMaTitle);
            }
            if (lineInfos[1].IsShow)
            {
                MainTitleArgs secondMaTitle = new MainTitleArgs(string.Format("MA{0}:{1}", param[1], MakeVolumeUnit(realItem.value3)), lineInfos[1].ColorIndex, preItem != null && realItem.value3 != preItem.value3 ? realItem.value3 > preItem.value3 : (bool?)null, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(secondMaTitle);
            }
            if (lineInfos[2].IsShow)
            {
                MainTitleArgs thirdMaTitle = new MainTitleArgs(string.Format("MA{0}:{1}", param[2], MakeVolumeUnit(realItem.value4)), lineInfos[2].ColorIndex, preItem != null && realItem.value4 != preItem.value4 ? realItem.value4 > preItem.value4 : (bool?)null, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(thirdMaTitle);
            }
            // The note is added only when volume exclusion is on and the adjustment status is not
            // the default.
            if (_candleDataHandler.RightOpt.IsVolumeExclude && _candleDataHandler.RightOpt.Status != RightStatus.RightDefault)
            {
                MainTitleArgs adjustedTitle = new MainTitleArgs("TAS成交量已复权", BrushKeys.Gray8, null, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(adjustedTitle);
            }
            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            for (int i = 0; i < 3; i++)
            {
                chart.AdjustVisuals(lineVisualList[i]);
            }
            chart.AdjustVisuals(macdPoLyLinePlotter);
        }

        /// <summary>
        /// Rebuilds all drawing parameters from the current plot area, axes and stick geometry, so
        /// it is needed again whenever these change.
        /// </summary>
        public override void InitVisualParameter()
        {
            for (int i = 0; i < 3; i++)
            {
                lineVisualList[i].listParameter.Clear();
                CreatePolyLineParameter(i, dataList[i], lineVisualList[i].listParameter);
            }
            macdPoLyLinePlotter.columnParameter = MacdPolyLineParameter();
        }

        /// <summary>
        /// Adds one line parameter to visualParamList, or nothing when that line is hidden, leaving
        /// that visual's parameter list empty.
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter lineParameter = new PolylineParameter();
            lineParameter.isCandle = true;
            List<IndicatorLineInfo> lineInfos = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.CandleTASVolumePack, _candleDataHandler.KlinePeriod);
            if (!lineInfos[index].IsShow)
            {
                return;
            }

            lineParameter.series_pen = lineInfos[index].pen;
            lineParameter.plot_area = plotAreaData.GetPlotArea();
            lineParameter.series_data = series_data;
            lineParameter.axis_x = BaseXAxisHandler.GetXAxis();
            lineParameter.axis_y = BaseYAxisHandler.GetYAxis();

            lineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            lineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            lineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(lineParameter);
        }

        /// <summary>
        /// Binds the column dataset to the same axes and stick geometry as the lines, so columns
        /// and lines stay horizontally aligned.
        /// </summary>
        private CandleColumnLineParameter MacdPolyLineParameter()
        {
            CandleColumnLineParameter columnLineParameter = new CandleColumnLineParameter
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
            return columnLineParameter;
        }
    }
}
