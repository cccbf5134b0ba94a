/*
 * Computes an ADTM line and its moving-average line for a candle chart and supplies what is needed
 * to draw them, label them and move a cursor along them. CalcPlotData checks the indicator inputs,
 * then CalcADTMData turns the quote history into two result arrays. It keeps only the values whose
 * dates match visible candles, both in the point sets and in a date lookup, and sets the Y range.
 * InitVisualParameter then binds those point sets to the two plotters. GetTitleInfoDataSet and
 * GetMoveNextPoint read the same point sets and lookup, so they reflect the most recent
 * CalcPlotData run.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.LayoutManager;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.DataVisualization
{
    public class CandleADTMHandler : CandleIndicatorsBaseDataHandler
    {

        /// <summary>
        /// Readonly so the same instance stays referenced by the plot parameters; CalcPlotData
        /// clears and refills its points in place rather than replacing it.
        /// </summary>
        private readonly PolyLineDataSet _adtmSeriesData = new PolyLineDataSet();

        private readonly PolyLineDataSet _adtmMaSeriesData = new PolyLineDataSet();
        private readonly IPolyLineVisual _adtmPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _adtmMaPolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// Maps each visible candle date to its pair of results (value1 is the ADTM value, value2
        /// the MA value), used for title lookups including the previous bar.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();

        /// <summary>
        /// Reused on every title request, so a list returned by GetTitleInfoDataSet is cleared and
        /// refilled by the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        public CandleADTMHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Both plotters are registered with the base visual list in this order, the ADTM line
            // first and the MA line second.
            this.visualList.Add(_adtmPolylinePlotter);
            this.visualList.Add(_adtmMaPolylinePlotter);
            _candleDataHandler = candleDataHandler;
        }
        public override void ClearData()
        {
            // Only the drawing parameters are dropped; the computed points and the date lookup
            // stay until the next CalcPlotData.
            this._adtmPolylinePlotter.listParameter.Clear();
            this._adtmMaPolylinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            // Series and lookup are emptied before the input checks, so a failed check leaves
            // empty lines and titles rather than stale values from a previous security or period.
            _adtmSeriesData.Points.Clear();
            _adtmMaSeriesData.Points.Clear();
            this.DataDic.Clear();
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> quoteHistory;
            CandleLineDataSet plotRawData;
            List<int> paramList;
            if (!this.IsDataLegalWithParamsList(IndicatorKeys.CandleADTMPack, out quoteHistory, out plotRawData, out paramList))
            {
                return;
            }
            if (quoteHistory == null || plotRawData == null)
            {
                return;
            }
            // paramList comes from the CandleADTMPack settings; its first two entries are passed
            // to the formula.
            this.CalcADTMData(plotRawData.points, quoteHistory, paramList);
        }

        private void CalcADTMData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
        {
            var open_values = new List<double>();
            var high_values = new List<double>();
            var low_values = new List<double>();
            // calData is a SortedDictionary, so values are read in ascending date order and index
            // i of each list matches quote_list[i].
            foreach (var item in calData)
            {
                if (item.Value.ContainsKey(QuoteFields.open))
                {				
                    double open_value = item.Value[QuoteFields.open].ValueAsDouble();
                    open_values.Add(open_value);
                }
                else
                {
                    open_values.Add(double.NaN);
                }

                if (item.Value.ContainsKey(QuoteFields.high))
                {				
                    double high_value = item.Value[QuoteFields.high].ValueAsDouble();
                    high_values.Add(high_value);
                }
                else
                {
                    high_values.Add(double.NaN);
                }

                if (item.Value.ContainsKey(QuoteFields.low))
                {	
                    double low_value = item.Value[QuoteFields.low].ValueAsDouble();
                    low_values.Add(low_value);
                }
                else
                {
                    low_values.Add(double.NaN);
                }
            }


            double[] adtmRes = new double[open_values.Count];
            double[] adtmMaRes = new double[open_values.Count];
            // The three price lists are passed in parallel; a quote missing open, high or low holds
            // NaN in that list, so every list stays aligned with the others and with quote_list.
            formulas.ADTM(open_values.ToArray(), high_values.ToArray(), low_values.ToArray(), adtmRes, adtmMaRes, paramList[0], paramList[1]);

            // For each visible candle, its date is located in the full sorted quote history to
            // find the matching result index. For example, with 10 quotes d0..d9 and candles
            // d5..d9, the indices are 5..9.
            var quote_list = calData.Keys.ToList();
            int scale = 0;
            int start_index = 0;
            foreach (var dt in plotData)
            {
                DateTime date_time = dt.date_time;
                // scale stays 0 here, so each candle's index is found by its own IndexOf lookup.
                if (scale != 0)
                {
                    start_index++;
                }
                else
                {
                    start_index = quote_list.IndexOf(date_time);
                }

                // A candle date not in the history (-1) or past the result arrays produces no
                // point and no lookup entry.
                if (start_index >= adtmRes.Length || start_index == -1)
                {
                    continue;
                }
                index_item_data index_item_data = new index_item_data()
                {
                    value1 = adtmRes[start_index],
                    value2 = adtmMaRes[start_index],
                };
                DataDic[date_time] = index_item_data;
                this._adtmSeriesData.Points.Add(new PolyLinePoint(index_item_data.value1, date_time));
                this._adtmMaSeriesData.Points.Add(new PolyLinePoint(index_item_data.value2, date_time));
            }
            double[] adtmWindow;
            double[] adtmMaWindow;

            try
            {
                // Restricts the range calculation to the visible span: with 100 quotes, the first
                // candle at index 60 and 40 candles, the window is results 60..99. A date not
                // found gives IndexOf -1, which Skip treats as 0.
                adtmWindow = adtmRes.Skip(quote_list.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
                adtmMaWindow = adtmMaRes.Skip(quote_list.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
            }
            catch (Exception ex)
            {
                // An exception here, such as from an empty plotData, falls back to the full result
                // arrays so a Y range can still be set, and the error is reported to the
                // statistics centre.
                adtmWindow = adtmRes;
                adtmMaWindow = adtmMaRes;
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleADTMHandler", Business = "CalcADTMData" }, ex);
            }

            double[][] combine_values = { adtmWindow, adtmMaWindow };

            // Both lines share one axis, so the min and max are taken across both windows
            // together.
            double min_value = GetMinValueFromIndicatorResult(combine_values);
            double max_value = GetMaxValueFromIndicatorResult(combine_values);

            BaseYAxisHandler.SetYSingleRange(min_value, max_value);
            BaseYAxisHandler.SetYaSingleRange(min_value, max_value);
            // Three decimals, matching the "F3" formatting of the title values.
            BaseYAxisHandler.SetDigit("F3");
            this.BaseYAxisHandler.YRightAxisType = YAxisValueType.Auto;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_adtmPolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_adtmMaPolylinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            this._adtmPolylinePlotter.listParameter.Clear();
            this._adtmMaPolylinePlotter.listParameter.Clear();
            // Index 0 selects the ADTM line settings and index 1 the MA line settings from the
            // same line-info list used for the titles.
            CreatePolyLineParameter(0, this._adtmSeriesData, this._adtmPolylinePlotter.listParameter);
            CreatePolyLineParameter(1, this._adtmMaSeriesData, this._adtmMaPolylinePlotter.listParameter);
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            PolylineParameter parameter = new PolylineParameter() { isCandle = true };
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleADTMPack, this._candleDataHandler.KlinePeriod);
            // A hidden line gets no parameter at all, so its plotter's list stays empty after the
            // Clear above.
            if (!(lineInfoList[index].IsShow))
            {
                return;
            }
            parameter.series_pen = lineInfoList[index].pen;
            parameter.plot_area = this.plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = this.BaseXAxisHandler.GetXAxis();
            parameter.axis_y = this.BaseYAxisHandler.GetYAxis();
            // Stick interval, width and left margin are copied from the candle series so each
            // point lines up with the centre of its candle.
            parameter.stickInterval = this._candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = this._candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = this._candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(parameter);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data data_set;
            if (this.DataDic.ContainsKey(dateTime))
            {
                data_set = this.DataDic[dateTime];
            }
            else
            {
                // Dates without a computed value, including those skipped during calculation, give
                // an empty title rather than placeholder text.
                return new List<MainTitleArgs>();
            }

            // The previous bar is found by stepping the X axis back one position, not by date
            // arithmetic, so gaps such as non-trading days are skipped.
            var preDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            index_item_data preDataSet;
            this.DataDic.TryGetValue(preDate, out preDataSet);
            string adtmText = "--";
            string adtmMaText = "--";
            if (data_set != null)
            {
                adtmText = data_set.value1.ToString("F3");
                adtmMaText = data_set.value2.ToString("F3");
            }

            this.titleArgsList.Clear();
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleADTMPack, this._candleDataHandler.KlinePeriod);
            // Leading gray label showing the two parameters, for example "(23,8)" when the
            // settings hold 23 and 8.
            MainTitleArgs titleArgs = new MainTitleArgs($"({paramList[0]},{paramList[1]})", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            this.titleArgsList.Add(titleArgs);

            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleADTMPack, this._candleDataHandler.KlinePeriod);

            if (lineInfoList[0].IsShow)
            {
                bool? isUp = null;
                // isUp stays null when there is no previous bar or the value is unchanged, which
                // lets the title show a neutral state; otherwise it is true for a rise and false
                // for a fall.
                if (preDataSet != null && data_set.value1 != preDataSet.value1)
                    isUp = data_set.value1 > preDataSet.value1;
                MainTitleArgs title_ADTM_Args = new MainTitleArgs("ADTM:" + adtmText, lineInfoList[0].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(title_ADTM_Args);
            }
            if (lineInfoList[1].IsShow)
            {
                bool? isUp = null;
                if (preDataSet != null && data_set.value2 != preDataSet.value2)
                    isUp = data_set.value2 > preDataSet.value2;
                MainTitleArgs title_ADTMMA_Args = new MainTitleArgs("ADTMMA:" + adtmMaText, lineInfoList[1].ColorIndex, isUp, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(title_ADTMMA_Args);
            }
            return this.titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // The target date is the candle offset steps away on the X axis, and the point is
            // looked up in the ADTM series only.
            DateTime offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var inDex = _adtmSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);

            // The left-end and right-end keys jump directly to the first or last ADTM point,
            // whatever the date lookup found.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                inDex = offest == CandleConfig.KeyRightEnd ? this._adtmSeriesData.Points.LastOrDefault() : this._adtmSeriesData.Points.FirstOrDefault();
            }

            if (inDex == null)
            {
                // When no point matches, the move is clamped: a positive offset goes to the last
                // point, and zero or a negative offset goes to the first point.
                inDex = offest > 0 ? this._adtmSeriesData.Points.LastOrDefault() : this._adtmSeriesData.Points.FirstOrDefault();
                if (inDex == null)
                {
                    // Return a default value even if we can't move
                    return new Tuple<Point, DateTime>(new Point(0.0, 0.0), date);
                }
            }

            Point topLeft = this.plotAreaData.GetPlotArea().TopLeft;
            int index = this.BaseXAxisHandler.GetXAxis().value_to_index(inDex.DateTime, false);
            CandleLineDataSet candle_line_data = this._candleDataHandler.GetCandleSeriesData();
            // Places X at the centre of the candle stick. For example, with index 3, width 7,
            // interval 2, area left 10 and margin 5, the result is 3*9+10+5+3 = 45.
            double dx = index * (candle_line_data.stickWidth + candle_line_data.stickInterval) +
                        topLeft.X + candle_line_data.leftDefaultMargin + (candle_line_data.stickWidth - 1) / 2.0;
            // Y is inverted because ratio 0 is the bottom of the area. For example, with height
            // 200, ratio 0.25 and top 20, the result is 200*0.75+20 = 170.
            double dy = this.plotAreaData.PlotAreaHeight * (1.0 -
                                                           this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(
                                                               inDex.Value, double.NaN, false)) + topLeft.Y;

            return new Tuple<Point, DateTime>(new Point(dx, dy), inDex.DateTime);
        }
    }
}
