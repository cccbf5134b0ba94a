/*
 * Draws a volume bar chart under the trend chart and shows a one-line title with the volume at the
 * cursor. CalcPlotData passes the filtered trend cache to CalcVolumeData, which first turns the
 * cumulative QZXCJL field into per-point differences for the y range, title and cursor, then
 * builds the bars from differences of transaction_volume, coloured by the change in latest price.
 * InitVisualParameter hands the bar list to the plotter, so it shows the result of the last
 * calculation.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    public class TrendTasVolumeHandler : TrendIndicatorsBaseDataHandler
    {
        private List<LineParameter> lineParameters = new List<LineParameter>();
        private readonly IStraightLineVisual volumePlotter = new StraightLineVisual();

        private readonly PolyLineDataSet _volumeSeriesData = new PolyLineDataSet();
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// One title object is reused and updated in place on each query, and it is the only entry
        /// in titleArgsList.
        /// </summary>
        private readonly MainTitleArgs titleArgs = new MainTitleArgs("TAS成交量：", BrushKeys.Gray8);

        public TrendTasVolumeHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            // Asks the data provider for the extra QZXCJL field; the transaction_volume and latest
            // fields used for the bars are not added here.
            AdditionFieldList = new List<QuoteField>() { QuoteFields.QZXCJL };
            titleArgsList.Add(titleArgs);
        }

        public override void ClearData()
        {
            volumePlotter.ListLineParameter.Clear();
            _volumeSeriesData.Points.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            if (_trendDataHandler == null) return;
            TrendReplyData trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }

            CalcVolumeData(trend_replied);
        }

        /// <summary>
        /// 计算TAS成交量
        /// </summary>
        /// <param name="trend_replied"></param>
        private void CalcVolumeData(TrendReplyData trend_replied)
        {
            lineParameters.Clear();
            _volumeSeriesData.Points.Clear();

            double lastValue = 0;
            double lastTjl = 0;
            double yAxisMax = double.MinValue;
            double yAxisMin = double.MaxValue;

            // If the first item lacks QZXCJL, the method returns with the series and bars already
            // cleared and the y range unchanged.
            if (trend_replied.data.Count != 0 && !trend_replied.data[0].field_values.ContainsKey(QuoteFields.QZXCJL))
            {
                return;
            }
            foreach (TrendReplyDataItem item in trend_replied.data)
            {

                if (!item.field_values.ContainsKey(QuoteFields.QZXCJL))
                {
                    continue;
                }
                var csVol = item.field_values[QuoteFields.QZXCJL].ValueAsDouble();
                // Each difference is cumulative minus previous cumulative: 100, 250, 400 give 100,
                // 150, 150, and the first point counts in full because lastTjl starts at 0.
                var dif = csVol - lastTjl;
                lastTjl = csVol;
                // When the previous cumulative was NaN but the current one is not, the whole
                // current cumulative stands in for the difference.
                if (!double.IsNaN(csVol) && double.IsNaN(dif))
                {
                    dif = lastTjl;
                }
                // NaN differences fail both comparisons, so they never move the bounds; if nothing
                // moved them, the untouched sentinels fall back to 0 below.
                if (yAxisMax < dif) yAxisMax = dif;
                if (yAxisMin > dif) yAxisMin = dif;

                _volumeSeriesData.Points.Add(new PolyLinePoint(dif, item.date_time));

            }

            var min = double.IsNaN(yAxisMin) || yAxisMin == double.MinValue || yAxisMin == double.MaxValue ? 0 : yAxisMin;
            var max = double.IsNaN(yAxisMax) || yAxisMax == double.MinValue || yAxisMax == double.MaxValue ? 0 : yAxisMax;
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);


            // Second pass for the bars. lastTjl is reset here, so the first bar counts in full.
            lastTjl = 0;
            foreach (TrendReplyDataItem item in trend_replied.data)
            {


                // Items missing either latest or transaction_volume get no bar, so the bar count
                // can differ from the series point count.
                if (!TryGetFieldValueAsDouble(item.field_values, QuoteFields.latest, out double close))
                {
                    continue;
                }

                if (!TryGetFieldValueAsDouble(item.field_values, QuoteFields.transaction_volume, out double current_cc_vol))
                {
                    continue;
                }
                var dif = current_cc_vol - lastTjl;
                lastTjl = current_cc_vol;
                if (!double.IsNaN(current_cc_vol) && double.IsNaN(dif))
                {
                    dif = lastTjl;
                }
                Pen penColor = ChartHelpers.DataWhitePen;
                // The first bar compares against 0 and is usually red or falling; a change within
                // 0.000001 counts as unchanged and uses the white pen.
                if (!double.IsNaN(close) && !double.IsNaN(lastValue))
                {
                    if (Math.Abs(close - lastValue) < 0.000001)
                        penColor = ChartHelpers.DataWhitePen;
                    else if (close > lastValue) penColor = ChartHelpers.RisePen;
                    else penColor = ChartHelpers.CandleFallPen;
                }


                // Stored even when NaN, so the next bar after a NaN price gets the white pen.
                lastValue = close;
                var points = GetLinePoint(item.date_time, 0, dif);
                lineParameters.Add(new LineParameter(penColor, points[0], points[1]));
            }

        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumePlotter);
        }

        /// <summary>
        /// Relies on lineParameters keeping the same list object: CalcVolumeData clears and refills
        /// it in place, so the plotter sees the new bars.
        /// </summary>
        public override void InitVisualParameter()
        {
            BaseYAxisHandler.YRightAxisType = YAxisValueType.成交量;
            volumePlotter.ListLineParameter = lineParameters;

        }

        /// <summary>
        /// Returns the shared list with its single title updated; the value is printed unformatted,
        /// and the rise flag stays null when the previous slot has no point or an equal value.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue && _volumeSeriesData.Points.Count > 0)
            {
                dateTime = _volumeSeriesData.Points.LastOrDefault().DateTime;
            }

            PolyLinePoint findItem = _volumeSeriesData.Points.Find(x => x.DateTime == dateTime);
            if (findItem == null)
            {
                return new List<MainTitleArgs>();
            }
            var last_date = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);

            PolyLinePoint lastItem = _volumeSeriesData.Points.Find(x => x.DateTime == last_date);
            bool? isRise = null;
            if (lastItem != null && findItem.Value != lastItem.Value)
            {
                isRise = findItem.Value > lastItem.Value;
            }
            titleArgs.TitleMsg = $"TAS成交量：{findItem.Value}";
            titleArgs.IsRise = isRise;
            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Navigation follows the first-pass QZXCJL differences, not the bar heights.
            return GetMoveNextPointSeriesData(_volumeSeriesData, offest, date);
        }
    }
}
