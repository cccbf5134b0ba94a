/*
 * Draws the capital warehouse score as a column chart and supplies its title text and cursor
 * positions. CalcPlotData pulls close prices from the candle provider's cache and has
 * CapitalWarehouseAlgorithm score every cached bar. It keeps the scores of bars from the first
 * visible candle onward in kdj_dic by date, then turns each visible candle into a column coloured
 * by whether its score reaches 50. InitVisualParameter binds the column visual to that data set
 * and the axes. GetTitleInfoDataSet and GetMoveNextPoint read back from kdj_dic and the column
 * points, so both return empty or fallback results until CalcPlotData has run.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.DataVisualization
{
    public class CandleCapitalWarehouseHander : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Column points rebuilt on every CalcPlotData call, one per visible candle;
        /// InitVisualParameter hands this same object to the visual as its series data.
        /// </summary>
        private ColumnDataSet CapitalWarehouseSeriesData = new ColumnDataSet();
        private IColumnVisual CapitalWarehousePoLyLineVisual = new CandleColumnVisual();
        /// <summary>
        /// Score per bar date, cleared and rebuilt on each CalcPlotData; it holds only dates from
        /// the first visible candle onward.
        /// </summary>
        SortedDictionary<DateTime, CapitalWarehouseItemData> kdj_dic = new SortedDictionary<DateTime, CapitalWarehouseItemData>();
        /// <summary>
        /// Reused by GetTitleInfoDataSet, so each call clears the list that the previous call
        /// returned.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        protected YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();
        /// <summary>
        /// Registers the column visual in visualList once, at construction, before any parameters
        /// are bound to it.
        /// </summary>
        public CandleCapitalWarehouseHander(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(CapitalWarehousePoLyLineVisual);
        }
        /// <summary>
        /// The Y axis handler is the one created in the field, so CalcPlotData's range calls and
        /// the visual's axis_y both act on the same object.
        /// </summary>
        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;


        /// <summary>
        /// Rebuilds scores and columns from scratch. The data set and dictionary are cleared before
        /// the early return, so with no candles the chart ends up empty rather than keeping the
        /// previous columns.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            CapitalWarehouseSeriesData.points.Clear();
            kdj_dic.Clear();
            CandleLineDataSet candleDataSeris = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();
            if (candleDataSeris == null || candleDataSeris.points == null || candleDataSeris.points.Count == 0)
                return;
            InitLineParam();
            // Must run before the loop: the loop reads kdj_dic by every candle date, and the
            // indexer throws KeyNotFoundException if the cache had no entry for that date.
            InitPreData();
            // Both bounds start at 0 and only widen, so the range always includes zero; scores of
            // 80 and 130 give a range of 0 to 130, and scores of -20 and 60 give -20 to 60.
            double min = 0, max = 0;
            foreach (CandlePoint point in candleDataSeris.points)
            {
                DateTime date = point.date_time;
                var item_dif = kdj_dic[date];
                // Scores of 50 or more get the rising pen; a NaN score compares false and gets the
                // falling pen.
                var pen_hist = item_dif.WarehouseValue >= 50 ? ChartHelpers.RisePen : ChartHelpers.FallPen;
                CapitalWarehouseSeriesData.points.Add(new ColumnPonit(date, 0, item_dif.WarehouseValue, pen_hist, true, -1));

                // NaN scores are left out of the range, since Math.Max and Math.Min return NaN
                // when either argument is NaN.
                if (!double.IsNaN(item_dif.WarehouseValue))
                {
                    max = Math.Max(max, item_dif.WarehouseValue);
                    min = Math.Min(min, item_dif.WarehouseValue);
                }
            }
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
        }

        void InitLineParam()
        {
        }

        /// <summary>
        /// Fills kdj_dic for the visible bars. Every cached bar, including those before the first
        /// visible candle, feeds the averages, so a bar early in view can still use a full 60-bar
        /// window when the cache reaches back far enough.
        /// </summary>
        void InitPreData()
        {
            CandleLineDataSet candleDataSeris = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();
            if (candleDataSeris == null || candleDataSeris.points == null || candleDataSeris.points.Count == 0)
                return;
            DateTime curDate = candleDataSeris.points[0].date_time;

            // The cache entries are enumerated twice; both passes must see the same order so that
            // position idx in the score list matches the entry's date.
            var dicCacheData = ((ICandleOuterDataProvider)_candleDataHandler).GetPartialCacheData(132);
            List<double> closeValues = new List<double>();
            List<double> HighValues = new List<double>();
            List<double> LowValues = new List<double>();
            foreach (var cacheData in dicCacheData)
            {
                double close = cacheData.Value[QuoteFields.close].ValueAsDouble();
                double high = cacheData.Value[QuoteFields.high].ValueAsDouble();
                double low = cacheData.Value[QuoteFields.low].ValueAsDouble();
                closeValues.Add(close);
                HighValues.Add(high);
                LowValues.Add(low);
            }
            var vals = new double[closeValues.Count];

            // One score per cache entry, in the same order as closeValues.
            var warehouseList = GetCapitalWarehouseData(new AlgorithmData(closeValues));


            int idx = 0;
            foreach (var cacheData in dicCacheData)
            {
                DateTime date = cacheData.Key;
                // Bars before the first visible candle are not stored, but idx still advances so
                // it stays in step with the score list.
                if (date < curDate)
                {
                    idx++;
                    continue;
                }

                CapitalWarehouseItemData item_data = new CapitalWarehouseItemData()
                {
                    WarehouseValue = warehouseList[idx],
                };
                // Assigning through the indexer overwrites an entry for the same date instead of
                // throwing.
                kdj_dic[date] = item_data;
                idx++;
            }
        }

        private List<double> GetCapitalWarehouseData(AlgorithmData data)
        {
            var alg = new CapitalWarehouseAlgorithm(data);
            return alg.GetCapitalWarehouseData();
        }


        /// <summary>
        /// Clears only the column points held by the visual's parameter, which are
        /// CapitalWarehouseSeriesData once InitVisualParameter has run; does nothing when that
        /// series data is null.
        /// </summary>
        public override void ClearData()
        {
            ((SeriesDataSet)CapitalWarehousePoLyLineVisual.columnParameter.series_data)?.Clear();
        }

        /// <summary>
        /// Finds the column offest bars away from date and returns its screen position and date.
        /// KeyLeftEnd and KeyRightEnd jump to the first or last column; when no column sits at the
        /// target date, a positive offset falls back to the last column and any other offset to the
        /// first; with no columns at all it returns (0, 0) and the input date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var columnValue = CapitalWarehouseSeriesData.points.Find(p => p.date_time == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                columnValue = offest == CandleConfig.KeyRightEnd
                    ? CapitalWarehouseSeriesData.points.LastOrDefault()
                    : CapitalWarehouseSeriesData.points.FirstOrDefault();
            }

            if (columnValue == null)
            {
                columnValue = offest > 0 ? CapitalWarehouseSeriesData.points.LastOrDefault() : CapitalWarehouseSeriesData.points.FirstOrDefault();
                if (columnValue == null)
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }

            Point topLeft = plotAreaData.GetPlotArea().TopLeft;
            DiscreteAxis<DateTime> disteAxis = BaseXAxisHandler.GetXAxis();
            int idx = disteAxis.value_to_index(columnValue.date_time);
            CandleLineDataSet candleSeries = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData();
            // x is the middle of the column's stick: with index 3, stick width 7, interval 2,
            // margin 5 and the plot area's left edge at 0, x = 3 * 9 + 0 + 5 + 3 = 35.
            double x = idx * (candleSeries.stickWidth + candleSeries.stickInterval) + topLeft.X + candleSeries.leftDefaultMargin +
                       (candleSeries.stickWidth - 1) / 2;
            // The ratio is flipped because screen Y grows downward: ratio 1 gives topLeft.Y and
            // ratio 0 gives topLeft.Y + PlotAreaHeight.
            double y = plotAreaData.PlotAreaHeight *
                       (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(columnValue.endValue)) + topLeft.Y;

            return new Tuple<Point, DateTime>(new Point(x, y), columnValue.date_time);
        }

        /// <summary>
        /// Adds the column visual to the chart as its main visual.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(CapitalWarehousePoLyLineVisual, Weldalio.DataVisualization.Interface.VisualType.MainVisual, Weldalio.DataVisualization.Interface.CurdType.Add);
        }

        /// <summary>
        /// Binds the visual to the plot area, axes and stick geometry only when the first line
        /// entry under the CandleCciPack key is shown; otherwise columnParameter is left as it was.
        /// </summary>
        public override void InitVisualParameter()
        {
            CandleColumnLineParameter parameter = new CandleColumnLineParameter();
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(
                                    IndicatorKeys.CandleCciPack, ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod);
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(
                                    IndicatorKeys.CandleCciPack, ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod);
            if (lineInfoList[0].IsShow)
            {
                parameter.plot_area = plotAreaData.GetPlotArea();
                parameter.series_data = CapitalWarehouseSeriesData;
                parameter.axis_x = BaseXAxisHandler.GetXAxis();
                parameter.axis_y = BaseYAxisHandler.GetYAxis();
                parameter.stickInterval = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickInterval;
                parameter.stickWidth = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().stickWidth;
                parameter.leftDefaultMargin = ((ICandleOuterDataProvider)_candleDataHandler).GetCandleSeriesData().leftDefaultMargin;
                CapitalWarehousePoLyLineVisual.columnParameter = parameter;
            }
        }

        /// <summary>
        /// Builds the title entry for one date: the score to two decimals, or -- for NaN, coloured
        /// by the 50 threshold. A date not in kdj_dic returns a fresh empty list, while a known
        /// date returns the shared titleArgsList.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            titleArgsList.Clear();
            CapitalWarehouseItemData rsi_item = null;
            if (kdj_dic.ContainsKey(dateTime))
            {
                rsi_item = kdj_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar is taken from the X axis, one step back from dateTime, and may be
            // absent from kdj_dic.
            DateTime preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);

            string dif_Str = "--";
            if (rsi_item != null && !Double.IsNaN(rsi_item.WarehouseValue))
            {
                dif_Str = rsi_item.WarehouseValue.ToString("F2");
            }
            CapitalWarehouseItemData rsi_item_prev;
            kdj_dic.TryGetValue(preDate, out rsi_item_prev);

            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(
                                    IndicatorKeys.CandleCciPack, ((ICandleOuterDataProvider)_candleDataHandler).KlinePeriod);
            // Same show flag as InitVisualParameter; when it is off the list returned is empty,
            // since it was cleared above.
            if (lineInfoList[0].IsShow)
            {
                // The trend flag is true or false when the previous score exists and differs, and
                // null when there is no previous score or it is equal; 62 after 55 gives true.
                bool? dif_isRise = false;
                if (rsi_item_prev != null && rsi_item.WarehouseValue != rsi_item_prev.WarehouseValue)
                {
                    dif_isRise = rsi_item.WarehouseValue > rsi_item_prev.WarehouseValue;
                }
                else
                {
                    dif_isRise = null;
                }

                var titleArgs1 = new MainTitleArgs(dif_Str,
                     (rsi_item != null && rsi_item.WarehouseValue >= 50) ? BrushKeys.DataRise : BrushKeys.DataFall,
                     dif_isRise,
                     ChartHelpers.DefaultZeroThickness
                     );
                titleArgsList.Add(titleArgs1);
            }

            return titleArgsList;
        }
    }
}
