/*
 * Turns the cumulative 期转现 volume field of each trend row into per-minute volume bars on a
 * sub-chart. CalcPlotData pulls the filtered trend cache from the provider and hands it to
 * CalcVolumeData. CalcVolumeData fills _volumeSeriesData, which titles and cursor moves read, and
 * lineParameters, which holds the drawn bars, and it sets the Y range. InitVisualParameter gives
 * the plotter the lineParameters list itself, so later recalculations refill what the plotter
 * holds and ClearData empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes;
using Weldalio.Core;

using Weldalio.UI;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 趋势-期转现成交量
    /// </summary>
    public class TrendFutureQZXVolumeHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Shared by reference with volumePlotter.ListLineParameter once InitVisualParameter has
        /// run; each entry is one vertical bar.
        /// </summary>
        System.Collections.Generic.List<LineParameter> lineParameters = new System.Collections.Generic.List<LineParameter>();
        readonly IStraightLineVisual volumePlotter = new StraightLineVisual();
        /// <summary>
        /// Holds one point per row with that minute's volume difference, keyed by the row time.
        /// Title text and cursor navigation read values from here, not from the drawn bars.
        /// </summary>
        private readonly PolyLineDataSet _volumeSeriesData = new PolyLineDataSet();

        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// A single title object that each GetTitleInfoDataSet call mutates and returns inside
        /// titleArgsList, so callers always receive the same instance.
        /// </summary>
        private readonly MainTitleArgs titleArgs = new MainTitleArgs("期转现成交量", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);

        public TrendFutureQZXVolumeHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            // Asks the provider to include the QZXCJL field in trend rows; CalcVolumeData stops
            // early when the first row lacks it.
            AdditionFieldList = new List<Core.QuoteField> { QuoteFields.QZXCJL };
            titleArgsList.Add(titleArgs);
        }
        public override void ClearData()
        {
            // Clears the list that InitVisualParameter handed over, which is lineParameters
            // itself; _volumeSeriesData stays intact until the next calculation.
            volumePlotter.ListLineParameter.Clear();
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            if (_trendDataHandler == null)
            {
                return;
            }
            Core.TrendReplyData trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            // The guard checks data_ex, while CalcVolumeData iterates data. An empty data list
            // still passes through, giving no points and a 0 to 0 Y range.
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }
            CalcVolumeData(trend_replied);
        }

        /// <summary>
        /// 计算期转现成交量
        /// </summary>
        /// <param name="trend_replied"></param>
        private void CalcVolumeData(Core.TrendReplyData trend_replied)
        {
            lineParameters.Clear();
            _volumeSeriesData.Points.Clear();
            double prvMinuteValue_UA = 0;
            double prvMinuteValue_wcjl = 0;
            double max = Double.MinValue;
            double min = Double.MaxValue;
            // Only the first row is checked. If it lacks the field, both outputs stay empty
            // because they were cleared above, and the Y range is not updated.
            if (trend_replied.data.Count != 0 && !trend_replied.data[0].field_values.ContainsKey(QuoteFields.QZXCJL))
            {
                return;
            }

            foreach (var newData in trend_replied.data)
            {
                if (newData.field_values.ContainsKey(QuoteFields.QZXCJL))
                {
                    var currentValue = newData.field_values[QuoteFields.QZXCJL].ValueAsDouble();
                    // The field is cumulative, so each minute's volume is its difference from the
                    // prior row. For example, cumulative 100, 150, 150 gives 100, 50, 0, with the
                    // first row compared against 0.
                    double diffValue = currentValue - prvMinuteValue_wcjl;
                    prvMinuteValue_wcjl = currentValue;            //上一条数据
                    // A NaN difference with a non-NaN current value means the previous value was
                    // NaN. The minute then takes the whole current cumulative value, because
                    // prvMinuteValue_wcjl already holds it.
                    if (!double.IsNaN(currentValue) && double.IsNaN(diffValue))
                    {
                        diffValue = prvMinuteValue_wcjl;
                    }
                    // NaN differences fail both comparisons, so they never become the min or max.
                    if (max < diffValue)
                    {
                        max = diffValue;
                    }
                    if (min > diffValue)
                    {
                        min = diffValue;
                    }

                    _volumeSeriesData.Points.Add(new PolyLinePoint(diffValue, newData.date_time));
                }
            }

            // With no points, min stays MaxValue and max stays MinValue; both then fall back to 0
            // for the axis range.
            double minValue = double.IsNaN(min) || min == double.MinValue || min == double.MaxValue ? 0 : min;
            double maxValue = double.IsNaN(max) || max == double.MinValue || max == double.MaxValue ? 0 : max;
            BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);

            // The second pass repeats the differencing to build the bars after the Y range is set,
            // so GetLinePoint maps values on the new scale. In this pass the previous value
            // advances only on rows where both fields read.
            prvMinuteValue_wcjl = 0;
            foreach (var newData in trend_replied.data)
            {
                if (newData.field_values.ContainsKey(QuoteFields.QZXCJL))
                {
                    double lp;
                    double currentValue;
                    if (TryGetFieldValueAsDouble(newData.field_values, QuoteFields.latest, out lp) && TryGetFieldValueAsDouble(newData.field_values, QuoteFields.QZXCJL, out currentValue))
                    {
                        double diffValue = currentValue - prvMinuteValue_wcjl;
                        prvMinuteValue_wcjl = currentValue;            //上一条数据
                        if (!double.IsNaN(currentValue) && double.IsNaN(diffValue))
                        {
                            diffValue = prvMinuteValue_wcjl;
                        }
                        var linePen = ChartHelpers.DataWhitePen;
                        // Bar colour follows the latest price against the previous row's: within
                        // 1e-6 is white, higher is rise, lower is fall. A NaN on either side keeps
                        // white, and the first row compares with 0.
                        if (!double.IsNaN(lp) && !double.IsNaN(prvMinuteValue_UA))
                        {
                            if (Math.Abs(lp - prvMinuteValue_UA) < 1e-6)
                            {
                                linePen = ChartHelpers.DataWhitePen;
                            }
                            else if (lp > prvMinuteValue_UA)
                            {
                                linePen = ChartHelpers.RisePen;
                            }
                            else
                            {
                                linePen = ChartHelpers.CandleFallPen;
                            }
                        }
                        prvMinuteValue_UA = lp;
                        // A vertical segment at the row's x position, running from the value 0 to
                        // the minute volume.
                        var p1p2 = GetLinePoint(newData.date_time, 0, diffValue);
                        lineParameters.Add(new LineParameter(linePen, p1p2[0], p1p2[1], false));
                    }
                }
            }
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            BaseYAxisHandler.YRightAxisType = YAxisValueType.DoubleLine;
            // Assigns the list reference, so the plotter sees each later CalcVolumeData result
            // without being reassigned.
            volumePlotter.ListLineParameter = lineParameters;
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            var item = _volumeSeriesData.Points.Find((x) => x.DateTime == dateTime);
            // A time with no point shows a volume of 0 and no rise/fall marker.
            if (item == null)
            {
                titleArgs.TitleMsg = "期转现成交量：0";
                titleArgs.IsRise = null;
                return titleArgsList;
            }
            // The previous point is the x-axis neighbour one step back; rise is set only when both
            // points exist and their values differ.
            var preTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            var preItem = _volumeSeriesData.Points.Find((x) => x.DateTime == preTime);
            bool? isRise = null;
            if (preItem != null && item.Value != preItem.Value)
            {
                isRise = item.Value > preItem.Value;
            }
            var nowValue = item.Value;
            // A NaN value shows as 0 and clears the rise marker.
            if (double.IsNaN(nowValue))
            {
                nowValue = 0;
                isRise = null;
            }
            titleArgs.TitleMsg = $"期转现成交量：{nowValue}";
            titleArgs.IsRise = isRise;
            return titleArgsList;
        }

        public override System.Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            return GetMoveNextPointSeriesData(_volumeSeriesData, offest, date);
        }
    }
}
