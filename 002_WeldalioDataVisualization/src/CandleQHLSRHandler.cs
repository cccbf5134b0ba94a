/*
 * Computes two indicator series, labelled QHL5 and QHL10, from a candle chart's quote rows and
 * draws them as polylines over the candles. CalcPlotData resets state, gets the quote rows and
 * visible candles from the base class, runs formulas.QHLSR over all rows, and then matches the
 * results to the visible candles by date. It also sets the Y-axis range from the visible slice.
 * InitVisualParameter wraps the two series in line parameters, and InitVisual adds both plotters
 * to the chart. DataDic, filled during calculation, supplies the title text, and the QHL5 series
 * drives crosshair stepping.
 */
using Google.Protobuf.Collections;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;

namespace Weldalio.DataVisualization
{
    public class CandleQHLSRHandler : CandleIndicatorsBaseDataHandler
    {
        private readonly PolyLineDataSet _qhl5SeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _qhl10SeriesData = new PolyLineDataSet();
        private readonly IPolyLineVisual _qhl5PolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _qhl10PolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// Keyed by candle date: value1 is QHL5 and value2 is QHL10. It holds only dates whose
        /// matched formula index was in range.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();
        /// <summary>
        /// One list instance is reused and returned by every GetTitleInfoDataSet call, so each call
        /// replaces what an earlier caller received.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly MainTitleArgs titleArgs = new MainTitleArgs("QHLSR", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);

        public CandleQHLSRHandler(ICandleInnerDataProvider candleDataHandler)
            : base(candleDataHandler)
        {
            visualList.Add(_qhl5PolylinePlotter);
            visualList.Add(_qhl10PolylinePlotter);

            _candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Clears only the drawing parameters. The series points and DataDic stay until the next
        /// CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            _qhl5PolylinePlotter.listParameter.Clear();
            _qhl10PolylinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            _qhl5SeriesData.Points.Clear();
            _qhl10SeriesData.Points.Clear();
            DataDic.Clear();
            // On an early return, the series and DataDic stay empty because they were cleared
            // above.
            if (!IsDataLegal(out SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, out CandleLineDataSet plotData) || calData == null || plotData == null) return;

            CalcQHLSRData(plotData.points, calData);
        }

        private void CalcQHLSRData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData)
        {
            List<double> close_list = new List<double>();
            List<double> high_list = new List<double>();
            List<double> low_list = new List<double>();
            List<double> volume_list = new List<double>();

            foreach (var item in calData)
            {
                var quote_item = item.Value;
                // NaN keeps the close, high and low lists the same length as the row count when a
                // field is missing.
                close_list.Add(quote_item.ContainsKey(QuoteFields.close) ? quote_item[QuoteFields.close].ValueAsDouble() : double.NaN);
                high_list.Add(quote_item.ContainsKey(QuoteFields.high) ? quote_item[QuoteFields.high].ValueAsDouble() : double.NaN);
                low_list.Add(quote_item.ContainsKey(QuoteFields.low) ? quote_item[QuoteFields.low].ValueAsDouble() : double.NaN);
                if (quote_item.ContainsKey(QuoteFields.transaction_volume)) volume_list.Add(quote_item[QuoteFields.transaction_volume].ValueAsDouble());
            }

            // Both outputs are sized by the close count. A row missing a price field holds NaN in
            // that list; the volume list matches in length only if every row carries volume.
            double[] qhl5 = new double[close_list.Count];
            double[] qhl10 = new double[close_list.Count];

            // Fills qhl5 and qhl10 in place, one value per quote row.
            formulas.QHLSR(close_list.ToArray(), high_list.ToArray(), low_list.ToArray(), volume_list.ToArray(), qhl5, qhl10);

            var calDataDate = calData.Keys.ToList();
            int index = 0;
            int formula_index = 0;
            foreach (var item in plotData)
            {
                DateTime current_date = item.date_time;
                // Only the first visible candle is looked up by date. Later candles step one row
                // at a time, which assumes they follow in the same order as calData. For example,
                // with rows D0..D9 and the first candle at D6, the indices run 6, 7, 8, 9. A fifth
                // candle would get 10, which is not below the length of 10, so it is skipped.
                if (index == 0)
                {
                    formula_index = calDataDate.IndexOf(current_date);
                }
                else
                {
                    formula_index += 1;
                }

                // A first date not found in calData gives -1, and that candle is skipped.
                if (formula_index < qhl5.Length && formula_index != -1)
                {
                    var dataItem = new index_item_data
                    {
                        value1 = qhl5[formula_index],
                        value2 = qhl10[formula_index]
                    };
                    // The indexer overwrites any earlier entry for the same date.
                    DataDic[current_date] = dataItem;

                    _qhl5SeriesData.Points.Add(new PolyLinePoint(dataItem.value1, current_date));
                    _qhl10SeriesData.Points.Add(new PolyLinePoint(dataItem.value2, current_date));
                }
            }

            double[] qhl5_show;
            double[] qhl10_show;
            try
            {
                // This slice covers only the visible range, so the Y range fits what is drawn.
                // With a start of 6 and 4 candles, it takes elements 6..9. When IndexOf returns
                // -1, Skip skips nothing. An empty plotData throws on [0], which leads to the
                // catch.
                qhl5_show = qhl5.Skip(calDataDate.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                qhl10_show = qhl10.Skip(calDataDate.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray(); 
            }
            catch (Exception ex)
            {
                // Fallback: the full arrays are used for scaling.
                qhl5_show = qhl5;
                qhl10_show = qhl10;

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "CandleQHLSRHandler",
                    Business = "CalcQHLSRData"
                }, ex);
            }

            // Both Y axes get the same range taken from the two visible series, and labels use
            // three decimals.
            double MinValue = GetMinValueFromIndicatorResult(new double[][] { qhl5_show, qhl10_show });
            double MaxValue = GetMaxValueFromIndicatorResult(new double[][] { qhl5_show, qhl10_show });
            BaseYAxisHandler.SetYSingleRange(MinValue, MaxValue);
            BaseYAxisHandler.SetYaSingleRange(MinValue, MaxValue);
            BaseYAxisHandler.SetDigit("F3");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.DefaultAxis;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_qhl5PolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_qhl10PolylinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            _qhl5PolylinePlotter.listParameter.Clear();
            _qhl10PolylinePlotter.listParameter.Clear();

            // Index 0 and 1 choose the QHL5 and QHL10 entries in the indicator's line settings for
            // the current period.
            CreatePolyLineParameter(0, _qhl5SeriesData, _qhl5PolylinePlotter.listParameter);
            CreatePolyLineParameter(1, _qhl10SeriesData, _qhl10PolylinePlotter.listParameter);
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter _polyLineParameter = new PolylineParameter
            {
                isCandle = true
            };
            List<IndicatorLineInfo> lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleQHLSRPack, _candleDataHandler.KlinePeriod);

            // A hidden line adds no parameter, so its plotter draws nothing after the list was
            // cleared.
            if (!lineInfoList[index].IsShow) return;

            _polyLineParameter.series_pen = lineInfoList[index].pen;
            _polyLineParameter.plot_area = plotAreaData.GetPlotArea();
            _polyLineParameter.series_data = series_data;
            _polyLineParameter.axis_x = BaseXAxisHandler.GetXAxis();
            _polyLineParameter.axis_y = BaseYAxisHandler.GetYAxis();
            // The candle stick geometry is copied so polyline points line up with the candle
            // centres.
            _polyLineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            _polyLineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            _polyLineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin; 

            visualParamList.Add(_polyLineParameter);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data cur_item = null;
            if (DataDic.ContainsKey(dateTime))
            {
                cur_item = DataDic[dateTime];
            }
            else
            {
                // A date without a computed value gives no title at all, not even the "QHLSR"
                // label.
                return new List<MainTitleArgs>();
            }
            // The previous bar is found one axis step back. If it has no entry, lastitem stays
            // null and no direction is shown.
            DateTime last_time = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            DataDic.TryGetValue(last_time, out var lastitem);

            string qhl5Text;
            string qhl10Text;
            if (cur_item != null)
            {
                qhl5Text = cur_item.value1.ToString("F3");
                qhl10Text = cur_item.value2.ToString("F3");
            }
            else
            {
                qhl5Text = "--";
                qhl10Text = "--";
            }


            titleArgsList.Clear();
            titleArgsList.Add(titleArgs);

            List<IndicatorLineInfo> lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleQHLSRPack, _candleDataHandler.KlinePeriod);
            if (lineInfoList[0].IsShow)
            {
                bool? changed = null;
                // changed is null when there is no previous value or the value is unchanged.
                // Otherwise it is true for a rise and false for a fall, for example 1.234 after
                // 1.200 gives true.
                if (lastitem != null && cur_item.value1 != lastitem.value1)
                {
                    changed = cur_item.value1 > lastitem.value1;
                }
                MainTitleArgs title = new MainTitleArgs("QHL5:" + qhl5Text, lineInfoList[0].ColorIndex, changed, ChartHelpers.DefaultParamThickness);

                titleArgsList.Add(title);
            }
            if (lineInfoList[1].IsShow)
            {
                bool? changed = null;
                if (lastitem != null && cur_item.value2 != lastitem.value2)
                {
                    changed = cur_item.value2 > lastitem.value2;
                }
                MainTitleArgs title = new MainTitleArgs("QHL10:" + qhl10Text, lineInfoList[1].ColorIndex, changed, ChartHelpers.DefaultParamThickness);

                titleArgsList.Add(title);
            }

            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // The target date is offset bars from date on the X axis. The point is looked up in
            // the QHL5 series only.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var point = _qhl5SeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);

            // The end keys ignore the looked-up date and jump to the last or first point.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? _qhl5SeriesData.Points.LastOrDefault() : _qhl5SeriesData.Points.FirstOrDefault();
            }
            if (point == null)
            {
                // A date with no point falls back to the series edge in the direction of travel.
                // An empty series returns (0,0) with the input date.
                point = offest > 0 ? _qhl5SeriesData.Points.LastOrDefault() : _qhl5SeriesData.Points.FirstOrDefault();
                if (point == null) return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }

            Point plotAreaOrigin = plotAreaData.GetPlotArea().TopLeft;
            int x_index = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime, false);
            var candleData = _candleDataHandler.GetCandleSeriesData();
            // X is the centre of the candle at x_index. For example, with origin 0, index 3, stick
            // width 7, interval 2 and margin 5, X = 27 + 5 + 3 = 35.
            double X = plotAreaOrigin.X + x_index * (candleData.stickWidth + candleData.stickInterval) + candleData.leftDefaultMargin + (candleData.stickWidth - 1) / 2.0;
            // The ratio is flipped because screen Y grows downward. For example, with ratio 0.25,
            // height 200 and origin Y 10, Y = 200 × 0.75 + 10 = 160.
            double Y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value, double.NaN, false)) + plotAreaOrigin.Y;
            Point hitPoint = new Point(X, Y);
            return new Tuple<Point, DateTime>(hitPoint, point.DateTime);
        }
    }
}
