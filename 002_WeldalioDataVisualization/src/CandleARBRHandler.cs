/*
 * Computes the AR and BR indicator lines for a candle chart's sub-panel and serves them for
 * drawing, title text and crosshair movement. CalcPlotData takes the checked quote rows and the
 * plotted points and passes aligned open/high/low/close arrays to formulas.ARBR. It then fills two
 * polyline data sets and a date-keyed lookup, and sets the Y range from the visible slice.
 * InitVisualParameter should run after CalcPlotData, because the parameters it builds refer to the
 * filled data sets and to the Y axis whose range was just set. GetTitleInfoDataSet and
 * GetMoveNextPoint read the same lookup and AR series, so they only see the results of the last
 * calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    public class CandleARBRHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// AR line points, one for each plotted date that maps to a calculated row. They are
        /// rebuilt on every CalcPlotData and handed to the AR plotter in CreatePolyLineParameter.
        /// </summary>
        private readonly PolyLineDataSet _arSeriesData = new PolyLineDataSet();
        private readonly PolyLineDataSet _brSeriesData = new PolyLineDataSet();

        /// <summary>
        /// Drawing objects for the two lines. The constructor adds them to visualList and
        /// InitVisual adds them to the chart; InitVisualParameter refills their parameter lists.
        /// </summary>
        private readonly IPolyLineVisual _arPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual _brPolylinePlotter = new PolyLineVisual();

        /// <summary>
        /// AR (value1) and BR (value2) by plotted date, read by GetTitleInfoDataSet for the current
        /// and the previous bar.
        /// </summary>
        private readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();
        /// <summary>
        /// Reused for every title request. The list returned by GetTitleInfoDataSet is this
        /// instance, so its contents change on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        protected YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();

        public CandleARBRHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            this.visualList.Add(this._arPolylinePlotter);
            this.visualList.Add(this._brPolylinePlotter);

            this._candleDataHandler = candleDataHandler;
        }

        /// <summary>
        /// Every Y-axis call in this class, including range and digit settings, goes to the
        /// deputy-chart handler held in the field above.
        /// </summary>
        public override YAxisHandler BaseYAxisHandler => this.deputyChartNormalYAxisHandler;

        /// <summary>
        /// Drops only the plotters' drawing parameters; the series and DataDic keep their values
        /// until the next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            this._arPolylinePlotter.listParameter.Clear();
            this._brPolylinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Cleared before the validity check, so an early return leaves empty lines and no
            // title data instead of values from the previous calculation.
            this._arSeriesData.Points.Clear();
            this._brSeriesData.Points.Clear();
            this.DataDic.Clear();

            // calData holds the quote rows keyed by date that feed the calculation, plotData holds
            // the bars on screen, and paramList carries the indicator parameters.
            if (!this.IsDataLegalWithParamsList(IndicatorKeys.CandleARBRPack, out var calData, out var plotData, out var paramList))
              return;

            if (calData == null || plotData == null) return;
            this.CalcARBRData(plotData.points, calData, paramList);
        }

        /// <summary>
        /// A row missing a price field holds NaN in that list, so the four lists stay aligned with
        /// each other and with the keys of calData.
        /// </summary>
        private void CalcARBRData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData,
          List<int> paramList)
        {
            var closeList = new List<double>();
            var highList = new List<double>();
            var lowList = new List<double>();
            var openList = new List<double>();
            foreach (var item in calData)
            {
                if (item.Value.ContainsKey(QuoteFields.close))
                {
                    double close = item.Value[QuoteFields.close].ValueAsDouble();
                    closeList.Add(close);
                }
                else
                {
                    closeList.Add(double.NaN);
                }

                if (item.Value.ContainsKey(QuoteFields.high))
                {
                    double high = item.Value[QuoteFields.high].ValueAsDouble();
                    highList.Add(high);
                }
                else
                {
                    highList.Add(double.NaN);
                }

                if (item.Value.ContainsKey(QuoteFields.low))
                {
                    double low = item.Value[QuoteFields.low].ValueAsDouble();
                    lowList.Add(low);
                }
                else
                {
                    lowList.Add(double.NaN);
                }

                if (item.Value.ContainsKey(QuoteFields.open))
                {
                    double open = item.Value[QuoteFields.open].ValueAsDouble();
                    openList.Add(open);
                }
                else
                {
                    openList.Add(double.NaN);
                }
            }

            // Output arrays are sized by the close count, so indicator index j lines up with the
            // j-th key of calData.
            var nARList = new double[closeList.Count];
            var nBRList = new double[closeList.Count];

            // formulas.ARBR fills nARList and nBRList in place, one value per calData row, and
            // receives only the first entry of paramList.
            formulas.ARBR(closeList.ToArray(), highList.ToArray(), lowList.ToArray(), openList.ToArray(), nARList, nBRList,
              paramList[0]);

            var dateTimes = calData.Keys.ToList();
            var i = 0;
            var j = 0;
            foreach (var point in plotData)
            {
                var date_time = point.date_time;
                if (i == 0)
                {
                    j = dateTimes.IndexOf(date_time);
                }
                else
                {
                    j = j + 1;
                }

                // j is the position of this point's date among the calData keys. A date that is
                // not found (-1) or lies past the end of the result arrays is skipped, so the
                // lines and DataDic can have fewer entries than plotData.
                if (j >= nARList.Length || j == -1) continue;
                var data = new index_item_data {value1 = nARList[j], value2 = nBRList[j]};
                // Assigning through the indexer means a repeated plotted date overwrites the
                // earlier entry instead of throwing.
                this.DataDic[date_time] = data;
                this._arSeriesData.Points.Add(new PolyLinePoint(data.value1, date_time));
                this._brSeriesData.Points.Add(new PolyLinePoint(data.value2, date_time));
            }


            double[] viewNarlist;
            double[] viewBarlist;
            try
            {
                // Limits the Y range to the bars on screen. With 120 calculated rows, the first
                // plotted date at key index 20 and 100 plotted points, Skip(20).Take(100) keeps
                // indicator values 20 through 119. A date that is not found gives -1, which Skip
                // treats as zero.
                var plotStartIndex = dateTimes.IndexOf(plotData[0].date_time);
                viewNarlist = nARList.Skip(plotStartIndex).Take(plotData.Count).ToArray();
                viewBarlist = nBRList.Skip(plotStartIndex).Take(plotData.Count).ToArray();
            }
            catch (Exception ex)
            {
                viewNarlist = nARList;
                viewBarlist = nBRList;

                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(CandleARBRHandler),
                    Business = nameof(CalcARBRData)
                }, ex);
            }
            
            // Min and max are taken over both lines together, so AR and BR share one scale.
            var min = this.GetMinValueFromIndicatorResult(viewNarlist, viewBarlist);
            var max = this.GetMaxValueFromIndicatorResult(viewNarlist, viewBarlist);

            this.BaseYAxisHandler.SetYSingleRange(min, max);
            this.BaseYAxisHandler.SetYaSingleRange(min, max);
            // Three decimals, matching the F3 text used in the title.
            this.BaseYAxisHandler.SetDigit("F3");
            this.BaseYAxisHandler.YRightAxisType = YAxisValueType.YA_Pixle_Value;
        }


        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(this._arPolylinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(this._brPolylinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            this._arPolylinePlotter.listParameter.Clear();
            this._brPolylinePlotter.listParameter.Clear();
            // Index 0 and index 1 select the AR and BR entries of the configured line info list,
            // which also supplies each line's pen.
            this.CreatePolyLineParameter(0, this._arSeriesData, this._arPolylinePlotter.listParameter);
            this.CreatePolyLineParameter(1, this._brSeriesData, this._brPolylinePlotter.listParameter);
        }


        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var parameter = new PolylineParameter {isCandle = true};
            var lineInfos =
              Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleARBRPack, this._candleDataHandler.KlinePeriod);
            // A hidden line adds no parameter, so its plotter's list stays empty after
            // InitVisualParameter.
            if (!lineInfos[index].IsShow) return;
            parameter.series_pen = lineInfos[index].pen;
            // The plot area and the stick width, interval and margin are read at this call from
            // the candle data, giving the line the same x layout as the candles.
            parameter.plot_area = this.plotAreaData.GetPlotArea();
            parameter.series_data = series_data;
            parameter.axis_x = this.BaseXAxisHandler.GetXAxis();
            parameter.axis_y = this.BaseYAxisHandler.GetYAxis();
            parameter.stickInterval = this._candleDataHandler.GetCandleSeriesData().stickInterval;
            parameter.stickWidth = this._candleDataHandler.GetCandleSeriesData().stickWidth;
            parameter.leftDefaultMargin = this._candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(parameter);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data current_item_data;
            // A date with no calculated value yields an empty list, so no title is produced for
            // it.
            if (this.DataDic.ContainsKey(dateTime))
            {
                current_item_data = this.DataDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // The previous bar's date comes from stepping the X axis back one position. If DataDic
            // has no entry for that date, pre_item_data stays null and both isAdd flags stay null.
            var preDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            this.DataDic.TryGetValue(preDate, out index_item_data pre_item_data);
            var rText = "--";
            var bText = "--";
            if (current_item_data != null)
            {
                rText = current_item_data.value1.ToString("F3");
                bText = current_item_data.value2.ToString("F3");
            }

            var parameter = Singleton<IndicatorParamterManager>.GetInstance()
              .GetParamList(IndicatorKeys.CandleARBRPack, this._candleDataHandler.KlinePeriod);

            this.titleArgsList.Clear();

            // The first entry shows the configured parameter in parentheses, for example "(26)",
            // in gray with zero thickness.
            var targ = new MainTitleArgs(string.Format("({0})", parameter[0]), BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
            this.titleArgsList.Add(targ);

            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance()
              .GetLineInfoList(IndicatorKeys.CandleARBRPack, this._candleDataHandler.KlinePeriod);

            if (lineInfoList[0].IsShow)
            {
                bool? isAdd;
                // isAdd is true when the value rose from the previous bar, false when it fell, and
                // null when it is unchanged or there is no previous value. For example, AR 105.2
                // after 98.7 gives true.
                if (pre_item_data != null && current_item_data.value1 != pre_item_data.value1)
                {
                    isAdd = current_item_data.value1 > pre_item_data.value1;
                }
                else
                {
                    isAdd = null;
                }

                var arTitle = new MainTitleArgs("AR:" + rText, lineInfoList[0].ColorIndex, isAdd, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(arTitle);
            }

            // BR follows the same rule using value2.
            if (lineInfoList[1].IsShow)
            {
                bool? isAdd;
                if (pre_item_data != null && current_item_data.value2 != pre_item_data.value2)
                {
                    isAdd = current_item_data.value2 > pre_item_data.value2;
                }
                else
                {
                    isAdd = null;
                }

                var brTitle = new MainTitleArgs("BR:" + bText, lineInfoList[1].ColorIndex, isAdd, ChartHelpers.DefaultParamThickness);
                this.titleArgsList.Add(brTitle);
            }

            return this.titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // The target date is found by stepping offest positions along the X axis and then
            // matched against the AR series. The two end keys replace this with the first or last
            // AR point.
            var offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var viewPoint = this._arSeriesData.Points.Find(p => p.DateTime == offestDate);

            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                viewPoint = offest == CandleConfig.KeyRightEnd
                  ? this._arSeriesData.Points.LastOrDefault()
                  : this._arSeriesData.Points.FirstOrDefault();
            }

            // 如果拿不到点,切换坐标类型会拿不到当前偏移的点,需要获取最后一个点
            if (viewPoint == null)
            {
                // When no point matches, moving right falls back to the last point and moving left
                // to the first. With an empty series the method returns (0,0) with the input date.
                viewPoint = offest > 0 ? this._arSeriesData.Points.LastOrDefault() : this._arSeriesData.Points.FirstOrDefault();
                if (viewPoint == null)
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }

            var plot_area = this.plotAreaData.GetPlotArea().TopLeft;

            var value_index = this.BaseXAxisHandler.GetXAxis().value_to_index(viewPoint.DateTime);

            var candleSeriesData = this._candleDataHandler.GetCandleSeriesData();
            // x centres the marker on its candle. Index 3, stick width 7, interval 2, plot left 10
            // and margin 5 give 3*9+10+5+3 = 45.
            var position_x = value_index * (candleSeriesData.stickWidth + candleSeriesData.stickInterval) + plot_area.X +
                             candleSeriesData.leftDefaultMargin + (candleSeriesData.stickWidth - 1) / 2;
            // y inverts the axis ratio because screen y grows downward. Height 200, ratio 0.25 and
            // top 20 give 200*0.75+20 = 170.
            var position_y = this.plotAreaData.PlotAreaHeight *
                               (1.0 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(viewPoint.Value)) +
                             plot_area.Y;

            return new Tuple<Point, DateTime>(new Point(position_x, position_y), viewPoint.DateTime);
        }
    }
}
