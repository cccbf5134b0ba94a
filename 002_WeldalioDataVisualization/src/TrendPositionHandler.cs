using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 趋势-持仓量: the open interest of each minute of the intraday trend (a futures or option
    /// contract's position field), drawn as a line on its own axis, as the candle chart's
    /// CandlePositionHandle draws it per bar.
    /// </summary>
    public class TrendPositionHandler : TrendIndicatorsBaseDataHandler
    {
        private readonly PolyLineDataSet positionData = new PolyLineDataSet();
        private readonly IPolyLineVisual positionPlotter = new PolyLineVisual();
        private readonly Dictionary<DateTime, double> positionDic = new Dictionary<DateTime, double>();
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();

        public TrendPositionHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            visualList.Add(positionPlotter);
            AdditionFieldList.Add(QuoteFields.position);
        }

        public override void ClearData()
        {
            positionDic.Clear();
            positionPlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            positionDic.Clear();
            positionData.Points.Clear();
            TrendReplyData trendReplied = _trendDataHandler?.GetFilterTrendCacheDic(true);
            if (trendReplied?.data == null)
            {
                return;
            }
            foreach (var item in trendReplied.data)
            {
                // A minute without a readable position is left out of the line.
                if (TryGetFieldValueAsDouble(item.field_values, QuoteFields.position, out double value) && !double.IsNaN(value))
                {
                    positionData.Points.Add(new PolyLinePoint(value, item.date_time));
                    positionDic[item.date_time] = value;
                }
            }
            double min = positionDic.Count > 0 ? positionDic.Values.Min() : 0;
            double max = positionDic.Count > 0 ? positionDic.Values.Max() : 0;
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(positionPlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            // Open interest is shown with no decimals.
            BaseYAxisHandler.SetDigit("F0");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.DoubleLine;
            positionPlotter.listParameter.Clear();
            positionPlotter.listParameter.Add(new PolylineParameter
            {
                series_pen = ChartHelpers.BollMidPen,
                plot_area = plotAreaData.GetPlotArea(),
                series_data = positionData,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
            });
        }

        /// <summary>
        /// The minute's open interest ("--" without one; the latest minute when none is chosen),
        /// rising or falling against the minute before.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            if (date == DateTime.MinValue && positionDic.Count > 0)
            {
                date = positionDic.Keys.Max();
            }
            titleArgsList.Clear();
            if (!positionDic.TryGetValue(date, out double value))
            {
                titleArgsList.Add(new MainTitleArgs("持仓量:--", BrushKeys.Yellow6, null, ChartHelpers.DefaultZeroThickness));
                return titleArgsList;
            }
            DateTime preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            bool? upOrDown = positionDic.TryGetValue(preDate, out double preValue) && preValue != value ? value > preValue : (bool?)null;
            titleArgsList.Add(new MainTitleArgs("持仓量:" + MakeUnit(value), BrushKeys.Yellow6, upOrDown, ChartHelpers.DefaultZeroThickness));
            return titleArgsList;
        }

        public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            return GetMoveNextPointSeriesData(positionData, offest, date);
        }
    }
}
