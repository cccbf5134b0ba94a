using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 市场情绪 (SCQX): the market mood of an index on each day, the share of its rising members
    /// among the rising and falling ones (in %), from the day candles' rise and fall counts, which
    /// the candle group adds to its candle request (AdditionFieldList). Day candles only.
    /// </summary>
    public class CandleSCQXHandler : CandleIndicatorsBaseDataHandler
    {
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly PolyLineDataSet moodData = new PolyLineDataSet();
        private readonly IPolyLineVisual moodPlotter = new PolyLineVisual();

        public CandleSCQXHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            AdditionFieldList = new List<QuoteField> { QuoteFields.rise_count, QuoteFields.fall_count };
            visualList.Add(moodPlotter);
        }

        private bool IsDayPeriod => _candleDataHandler.KlinePeriod == Periods.day;

        /// <summary>
        /// The mood of each given day that has rise and fall counts (none where both are zero).
        /// </summary>
        public static SortedDictionary<DateTime, double> MoodByDay(IDictionary<DateTime, Dictionary<Field, FieldValue>> rows, IEnumerable<DateTime> days)
        {
            var result = new SortedDictionary<DateTime, double>();
            foreach (var day in days)
            {
                if (rows == null || !rows.TryGetValue(day, out var row)
                    || !row.TryGetValue(QuoteFields.rise_count, out var rise) || !row.TryGetValue(QuoteFields.fall_count, out var fall))
                {
                    continue;
                }
                double up = rise.ValueAsDouble(), down = fall.ValueAsDouble();
                if (double.IsNaN(up) || double.IsNaN(down) || up + down <= 0)
                {
                    continue;
                }
                result[day] = up / (up + down) * 100;
            }
            return result;
        }

        public override void ClearData()
        {
            moodData.Points.Clear();
            moodPlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            moodData.Points.Clear();
            var candles = _candleDataHandler.GetCandleSeriesData()?.points ?? new List<CandlePoint>();
            if (IsDayPeriod && candles.Count > 0)
            {
                var moods = MoodByDay(_candleDataHandler.GetPartialCacheData(), candles.Select(c => c.date_time));
                moodData.Points.AddRange(moods.Select(m => new PolyLinePoint(m.Value, m.Key)));
            }
            BaseYAxisHandler.SetYSingleRange(0, 100);
            BaseYAxisHandler.SetYaSingleRange(0, 100);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(moodPlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            var candles = _candleDataHandler.GetCandleSeriesData();
            moodPlotter.listParameter.Clear();
            moodPlotter.listParameter.Add(new PolylineParameter
            {
                isCandle = true,
                series_pen = ChartHelpers.BollMidPen,
                plot_area = plotAreaData.GetPlotArea(),
                series_data = moodData,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickInterval = candles.stickInterval,
                stickWidth = candles.stickWidth,
                leftDefaultMargin = candles.leftDefaultMargin
            });
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            titleArgsList.Clear();
            if (!IsDayPeriod)
            {
                titleArgsList.Add(new MainTitleArgs("市场情绪  统计 : 该指标只在日线周期下有效。", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness));
                return titleArgsList;
            }
            var point = moodData.Points.FirstOrDefault(p => p.DateTime == dateTime);
            titleArgsList.Add(new MainTitleArgs("市场情绪:" + (point == null ? "--" : point.Value.ToString("F2") + "%"), BrushKeys.Yellow6, null, ChartHelpers.DefaultZeroThickness));
            return titleArgsList;
        }
    }
}
