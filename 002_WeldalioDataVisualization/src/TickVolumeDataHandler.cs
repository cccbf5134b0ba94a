/*
 * Draws one vertical volume bar per tick in the tick provider's visible window. CalcPlotData reads
 * that window from the provider's cache and scales the y axis from 0 to the window's largest
 * volume. It then colours each bar by comparing its latest price with the previous tick's, and
 * records each bar's volume for keyboard navigation. InitVisualParameter assigns lineParameters to
 * the plotter, and InitVisual places the plotter in the chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin;
using Weldalio.Context.Interface;

namespace Weldalio.DataVisualization
{
    public class TickVolumeDataHandler : TickIndicatorsBaseDataHandler
    {
        /// <summary>
        /// InitVisualParameter assigns this list to volumePlotter. CalcPlotData clears and refills
        /// it on each call.
        /// </summary>
        List<LineParameter> lineParameters = new List<LineParameter>();
        IStraightLineVisual volumePlotter = new StraightLineVisual();
        /// <summary>
        /// Holds one point per drawn bar (the volume at the tick's date). GetMoveNextPoint searches
        /// it.
        /// </summary>
        PolyLineDataSet keyDownSeriesData = new PolyLineDataSet();
        public TickVolumeDataHandler(ITickInnerDataProvider tickDataHandler) : base(tickDataHandler)
        {
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            if (_tickDataHandler == null)
            {
                return;
            }

            // start and to are inclusive positions into the key list of the returned cache.
            var result = _tickDataHandler.GetPartialCacheData(1, out int start, out int to);

            // An empty result returns before clearing, so the previous bars stay.
            if (result == null || result.Count <= 0) return;
            lineParameters.Clear();
            keyDownSeriesData.Clear();
            // The first bar in the window compares against 0, so any positive price draws it with
            // RisePen.
            double lastclseY = 0;
            // Starting at 0 keeps the axis top at 0 or above. A NaN volume never wins the
            // comparison.
            double maxValue = 0;
            var dates = result.Keys.ToList();
            for (int index = start; index <= to; index++)
            {
                var date = dates[index];
                double volumeVal = result[date][QuoteFields.latest_transaction_volume].ValueAsDouble();
                if (maxValue < volumeVal)
                {
                    maxValue = volumeVal;
                }

            }

            double max = double.IsNaN(maxValue) ? 0 : maxValue;
            // For example, volumes 300, 1200 and 800 give an axis of 0 to 1200 on both sides.
            BaseYAxisHandler.SetYSingleRange(0, max);
            BaseYAxisHandler.SetYaSingleRange(0, max);

            for (int index = start; index <= to; index++)
            {
                var date = dates[index];

                var tickData = result[date];
                double latestY = tickData[QuoteFields.latest].ValueAsDouble();
                double volumeVal = tickData[QuoteFields.latest_transaction_volume].ValueAsDouble();

                if (index == start - 1)
                {
                    lastclseY = tickData[QuoteFields.latest].ValueAsDouble();
                    continue;
                }

                if (maxValue < volumeVal)
                {
                    maxValue = volumeVal;
                }
                
                
                Pen drawSolidPen = ChartHelpers.DataWhitePen;
                // Prices within 1e-6 draw white, a higher price draws with RisePen and a lower one
                // with CandleFallPen. For example, 10.01 after 10.00 rises. A NaN on either side
                // keeps the bar white.
                if (!double.IsNaN(latestY) && !double.IsNaN(lastclseY))
                {
                    if (Math.Abs(latestY - lastclseY) < 1e-6)//最新===前收盘
                    {
                        drawSolidPen = ChartHelpers.DataWhitePen;
                    }
                    else if (latestY > lastclseY)
                    {
                        drawSolidPen = ChartHelpers.RisePen;
                    }
                    else
                    {
                        drawSolidPen = ChartHelpers.CandleFallPen;
                    }
                }
                lastclseY = latestY;

                // The bar runs from 0 at the base to the tick's volume at the top.
                var plotPoints = GetLinePoint(date, 0, volumeVal);
                lineParameters.Add(new LineParameter(drawSolidPen, plotPoints[0],
                    plotPoints[1], false));
                keyDownSeriesData.Points.Add(new PolyLinePoint(volumeVal, date));
            }

        }
        /// <summary>
        /// Returns the screen points of the bar's base and top at the column of the date on the x
        /// axis.
        /// </summary>
        private Point[] GetLinePoint(DateTime date, double baseValue, double topValue)
        {
            Point TopLeft = plotAreaData.GetPlotArea().TopLeft;
            Point basePoint, topPoint;
            basePoint = new Point();
            int index = (BaseXAxisHandler.GetXAxis() as DiscreteAxis<DateTime>).value_to_index(date);

            // Pixel x grows linearly with axis index: with width 600 and 101 scales, index 50
            // lands at 300 plus the left edge; with one scale the bar sits at the left edge.
            int count = BaseXAxisHandler.GetXAxis().get_count();
            basePoint.X = (count > 1 ? plotAreaData.PlotAreaWidth * index / (count - 1) : 0) + TopLeft.X;
            // Ratio is inverted because screen y grows downward; baseValue is 0 here, the bar base.
            basePoint.Y = plotAreaData.PlotAreaHeight * (1 - (BaseYAxisHandler.GetYAxis() as ContinousAxis<double>).ConvertValueToRatio(baseValue, double.NaN, false)) + TopLeft.Y;

            topPoint = new Point();
            topPoint.X = basePoint.X;
            topPoint.Y = plotAreaData.PlotAreaHeight * (1 - (BaseYAxisHandler.GetYAxis() as ContinousAxis<double>).ConvertValueToRatio(topValue, double.NaN, false)) + TopLeft.Y;

            return new Point[] { basePoint, topPoint };
        }
        /// <summary>
        /// Empties the plotter's line list and the navigation series. lineParameters itself is
        /// refilled by the next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            volumePlotter.ListLineParameter.Clear();
            keyDownSeriesData.Clear();
        }

        /// <summary>
        /// The end keys jump to the first or last bar. If no bar sits at the target date, it clamps
        /// to the last bar when moving right and the first bar otherwise. With no bars it returns
        /// (0,0) and the unchanged date. Otherwise it maps the chosen bar's top to screen
        /// coordinates, as GetLinePoint does.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {

            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            PolyLinePoint result = keyDownSeriesData.Points.Find(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                result = offest == CandleConfig.KeyRightEnd ? keyDownSeriesData.Points.LastOrDefault() : keyDownSeriesData.Points.FirstOrDefault();
            }

            if (result == null)
            {
                result = offest > 0 ? keyDownSeriesData.Points.LastOrDefault() : keyDownSeriesData.Points.FirstOrDefault();
                if (result == null)
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }

            Point TopLeft = plotAreaData.GetPlotArea().TopLeft;
            double X = plotAreaData.PlotAreaWidth * (BaseXAxisHandler.GetXAxis() as DiscreteAxis<DateTime>).value_to_index(result.DateTime) / (BaseXAxisHandler.GetScalesCount() - 1) + TopLeft.X;
            double Y = plotAreaData.PlotAreaHeight * (1 - (BaseYAxisHandler.GetYAxis() as ContinousAxis<double>).ConvertValueToRatio(result.Value, double.NaN, false)) + TopLeft.Y;
            return new Tuple<Point, DateTime>(new Point(X, Y), result.DateTime);

        }
        /// <summary>
        /// The volume panel shows no title entries.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            var topNameInfo = new List<MainTitleArgs>();
            return topNameInfo;
        }
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumePlotter, VisualType.MainVisual);
        }
        public override void InitVisualParameter()
        {
            // Volume labels have no decimals, and the right axis is typed as volume.
            BaseYAxisHandler.SetDigit("F0");
            BaseYAxisHandler.YRightAxisType = YAxisValueType.Volume;
            volumePlotter.ListLineParameter = lineParameters;
        }
    }
}
