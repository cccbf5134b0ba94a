/*
 * Base class for trend sub-chart indicator handlers that holds the X and Y axis handlers and the
 * trend data provider, and turns values into screen points. The constructor binds the X handler to
 * the provider's axis. Derived handlers call GetLinePoint or GetAuctionPoint to build vertical
 * bars and GetMoveNextPointSeriesData to move the crosshair over a PolyLineDataSet. Each
 * conversion maps a value to Y as PlotAreaHeight × (1 − axis ratio) + plot top, so the axis range
 * in effect at call time decides the result. The two auction helpers return translucent bands at
 * the left and right edges of the plot, or null when they don't apply.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;

using Weldalio.UI;

using Weldalio.Core;
using Weldalio.Sdk;

using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 趋势K线指标处理抽象类
    /// </summary>
    public abstract class TrendIndicatorsBaseDataHandler : IndicatorsBaseDataHandler
    {
        /// <summary>
        /// Backs BaseXAxisHandler; the constructor points it at the provider's X axis.
        /// </summary>
        protected TrendXAxisHandler trendXDataHandler = new TrendXAxisHandler();
        /// <summary>
        /// Backs BaseYAxisHandler until SetYAxisHandler replaces it; derived classes that override
        /// BaseYAxisHandler bypass this field.
        /// </summary>
        protected YAxisHandler trendYDataHandler = new DeputyChartYAxisHandler();

        public TrendIndicatorsBaseDataHandler(ITrendInnerDataProvider trendDataHandler)
        {
            _trendDataHandler = trendDataHandler;
            // trendDataHandler must be non-null, since GetXAxis is called on it here.
            BaseXAxisHandler.SetAxis(trendDataHandler.GetXAxis());
        }

        public override XAxisHandler BaseXAxisHandler => trendXDataHandler;

        public override YAxisHandler BaseYAxisHandler => trendYDataHandler;

        public override void SetYAxisHandler(YAxisHandler yAxisHandler)
        {
            trendYDataHandler = yAxisHandler;
        }

        protected ITrendInnerDataProvider _trendDataHandler { get; set; }

        internal List<RectParameter> GetAuctionPlotRect()
        {
            // Only a single-trend chart whose provider is a TrendDataHandler gets a band;
            // otherwise callers receive null rather than an empty list.
            if (trendXDataHandler.IsMultipleTrend || !(_trendDataHandler is TrendDataHandler))
            {
                return null;
            }
            var param = new RectParameter();
            var isShrink = (_trendDataHandler as TrendDataHandler).IsShrink;
            var rightTop = plotAreaData.GetPlotArea().TopLeft;
            // The band's width is the plot width divided by a constant chosen by the shrink state.
            // For example, a 600-wide plot and a divisor of 6 give a 100-wide band starting at the
            // left edge, where rightTop holds the top-left corner.
            var closeCut = plotAreaData.PlotAreaWidth / (isShrink ? ChartHelpers.AuctionAreaOfPlotAreaMax : ChartHelpers.AuctionAreaOfPlotAreaMin);
            var bottomLeft = new System.Windows.Point(rightTop.X + closeCut, rightTop.Y + plotAreaData.PlotAreaHeight);
            param.rect = new System.Windows.Rect(rightTop, bottomLeft);
            var brush = UI.Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity5);
            param.brush = brush;
            return new List<RectParameter> { param };
        }

        internal List<RectParameter> GetAuctionClosePlotRect()
        {
            if (trendXDataHandler.IsMultipleTrend || !(_trendDataHandler is TrendDataHandler))
            {
                return null;
            }
            var param = new RectParameter();
            var isShrink = (_trendDataHandler as TrendDataHandler).IsShrink;
            // Mirrors GetAuctionPlotRect: the band starts at the top-right corner and extends
            // closeCut to the left, with the same translucent fill.
            var rightTop = plotAreaData.GetPlotArea().TopRight;
            var closeCut = plotAreaData.PlotAreaWidth / (isShrink ? ChartHelpers.CloseAuctionAreaOfPlotAreaMax : ChartHelpers.CloseAuctionAreaOfPlotAreaMin);
            var bottomLeft = new System.Windows.Point(rightTop.X - closeCut, rightTop.Y + plotAreaData.PlotAreaHeight);
            param.rect = new System.Windows.Rect(bottomLeft, rightTop);
            var brush = UI.Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity5);
            param.brush = brush;
            return new List<RectParameter> { param };
        }

        protected virtual System.Windows.Point[] GetAuctionPoint(DateTime date, double volumeCount, bool isAsk)
        {
            var plotRectTopLeft = plotAreaData.GetPlotArea().TopLeft;
            var topPoint = new Point();
            topPoint.X = BaseXAxisHandler.GetXAxis().DateTimeToPointX(date);
            // A negative X, for a date the axis does not place, collapses both points onto the
            // plot's top-left corner.
            if (topPoint.X < 0)
            {
                return new Point[] { plotRectTopLeft, plotRectTopLeft };
            }
            // Bid bars use the usual mapping, with values growing upward. Ask bars use H − (H × (1
            // − r) − top) = H × r + top, so they grow downward from the zero line. For example,
            // with H 100, top 0, zero at ratio 0.5 and the volume at 0.8, bid runs from Y 50 to 20
            // and ask from 50 to 80.
            if (isAsk)
            {
                topPoint.Y = topPoint.Y = plotAreaData.PlotAreaHeight - (plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(0)) - plotRectTopLeft.Y);
            }
            else
            {
                topPoint.Y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(0)) + plotRectTopLeft.Y;
            }

            var bottomPoint = new Point();
            bottomPoint.X = topPoint.X;
            if (isAsk)
            {
                bottomPoint.Y = plotAreaData.PlotAreaHeight - (plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(volumeCount)) - plotRectTopLeft.Y);
            }
            else
            {
                bottomPoint.Y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(volumeCount)) + plotRectTopLeft.Y;
            }

            return new Point[] { topPoint, bottomPoint };
        }

        /// <summary>
        /// Returns a vertical segment at the date's X from value1 to value2, both mapped on the
        /// main Y axis; a value1 of 0 draws a bar up from the zero line.
        /// </summary>
        protected Point[] GetLinePoint(DateTime date, double value1, double value2)
        {
            Point plotTopLeft = plotAreaData.GetPlotArea().TopLeft;

            var topPoint = new Point();
            topPoint.X = BaseXAxisHandler.GetXAxis().DateTimeToPointX(date);
            topPoint.Y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(value1)) + plotTopLeft.Y;

            var bottomPoint = new Point();
            bottomPoint.X = topPoint.X;
            bottomPoint.Y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(value2)) + plotTopLeft.Y;

            return new Point[] { topPoint, bottomPoint };
        }
        public Tuple<System.Windows.Point, DateTime> GetMoveNextPointSeriesData(PolyLineDataSet seriesData, int offest, DateTime date)
        {
            // Steps offest positions along the x axis from date, then looks for a point at exactly
            // that time.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var item = seriesData.Points.Find(p => p.DateTime == offestDate);
            if ((offest == CandleConfig.KeyLeftEnd) || (offest == CandleConfig.KeyRightEnd))
            { //home和end键被按下
                item = offest == CandleConfig.KeyRightEnd ? seriesData.Points.LastOrDefault() : seriesData.Points.FirstOrDefault();
            }
            // When the target has no point, the cursor clamps to the last point when moving right
            // and to the first otherwise. An empty series yields (0, 0) and the unchanged date.
            if (item == null)
            {
                //当前所在的date是不在item.Candle里的
                item = offest > 0 ? seriesData.Points.LastOrDefault() : seriesData.Points.FirstOrDefault();
                if (item == null)
                {
                    return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
                }
            }
            Point plotTopLeft = plotAreaData.GetPlotArea().TopLeft;
            double pointX = BaseXAxisHandler.GetXAxis().DateTimeToPointX(item.DateTime);
            double pointY = 0;
            // While auction data is cached and the auction is shown, the point is placed on the Ya
            // axis instead of the main Y axis.
            if (_trendDataHandler.GetAuctionCacheData() != null && _trendDataHandler.GetAuctionState())
            {
                pointY = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYaAxis().ConvertValueToRatio(item.Value)) + plotTopLeft.Y;//准星的y值
            }
            else
            {
                pointY = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(item.Value)) + plotTopLeft.Y;//准星的y值
            }
            return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(pointX, pointY), item.DateTime);
        }
        #region 委托量比，委差，委买委卖手数差用到
        internal bool IsAuctionShow()
        {
            return _trendDataHandler.GetAuctionState();
        }

        internal bool IsSupportShowCloseAuction()
        {
            return FutureHelper.IsSupportShowCloseAuction(_trendDataHandler.security);
        }

        /// <summary>
        /// The value in the format given, two decimals when none is (as the candle RSI titles show).
        /// </summary>
        internal string MakeFormatData(double value, string format = "F2")
        {
            if (!double.IsNaN(value))
            {
                return value.ToString(format);
            }
            // NaN shows as zero in the same format, for example "0.00" for the default.
            return 0.ToString(format);
        }
        #endregion
    }
}
