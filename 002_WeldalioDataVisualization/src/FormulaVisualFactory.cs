/*
 * Turns formula output series into chart visuals for a candlestick view. Each public Draw method
 * takes one series and builds the matching visual object: candles, polylines, columns, arrows,
 * text, straight lines, polygons, images or rectangles. It fills that object's parameters with the
 * plot area, axes and bar geometry. Times become bar indexes through the candle data provider, and
 * values become Y through either the candle chart's Y axis or the indicator's own Y axis handler,
 * chosen by the constructor flag. Many methods compute pixels themselves and keep only shapes
 * whose corners lie inside the plot area. A shared flag records whether any call saw data, and
 * most coordinate methods report exceptions to the APM statistics center and return the partly
 * built visual.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Weldalio.Common;
using GalvoLin.Interface;
using Weldalio.Interface;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.Widgets;
using FontFamily = System.Windows.Media.FontFamily;
using Brush = System.Windows.Media.Brush;

namespace Weldalio.DataVisualization
{

    /// <summary>
    /// Use factory pattern for formula visual factory
    /// </summary>
    public class FormulaVisualFactory
    {
        #region Member
        /// <summary>
        /// CandleDataHandler
        /// </summary>
        private readonly ICandleInnerDataProvider _candleDataHandler;

        /// <summary>
        /// CandleDataHandler
        /// </summary>
        private readonly IPlotArea _plotAreaData;

        /// <summary>
        /// YAxisHandler
        /// </summary>
        private readonly YAxisHandler _yAxisHandler;

        /// <summary>
        /// XAxisHandler
        /// </summary>
        private readonly XAxisHandler _baseXAxisHandler;

        /// <summary>
        /// True if is main indicator
        /// </summary>
        private readonly bool _isMainIndicator;

        /// <summary>
        /// True if any drawn series has data
        /// </summary>
        private bool _isHasData;

        /// <summary>
        /// Typeface shared by DrawText and DrawLogger for every FormattedText they build. It is
        /// created once per factory from the theme's default font family with normal style, weight
        /// and stretch, so labels differ only in size and brush.
        /// </summary>
        private readonly Typeface tf = new Typeface(Theme.Fonts.DefaultFontFamily,
          FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FormulaVisualFactory"/> class.
        /// </summary>
        /// <param name="candleDataProvider">CandleDataProvider</param>
        /// <param name="plotAreaData">PlotAreaData</param>
        /// <param name="yAxisHandler">YAxisHandler</param>
        /// <param name="baseXAxisHandler">XAxisHandler</param>
        /// <param name="isMainIndicator">True if is main indicator</param>
        public FormulaVisualFactory(ICandleInnerDataProvider candleDataProvider, IPlotArea plotAreaData,
            YAxisHandler yAxisHandler, XAxisHandler baseXAxisHandler, bool isMainIndicator)
        {
            // The constructor only stores references. The plot area, axes and stick geometry are
            // read from these objects each time a Draw method runs, not here.
            this._candleDataHandler = candleDataProvider;
            this._plotAreaData = plotAreaData;
            this._yAxisHandler = yAxisHandler;
            this._baseXAxisHandler = baseXAxisHandler;
            // This flag picks the Y axis for most draw methods. True uses the candle provider's
            // axis, so the overlay shares the candles' price scale. False uses the indicator's own
            // YAxisHandler. DrawColumn, DrawStraightDotLine and DrawDotRectangle always use the
            // handler's axis, and DrawCurveRight uses its GetYaAxis.
            this._isMainIndicator = isMainIndicator;
        }
        #endregion  

        #region DrawKLine
        /// <summary>
        /// DrawKLine
        /// </summary>
        /// <param name="listPoint">ChartSeriesSet</param>
        /// <param name="color">Picker color</param>
        /// <returns>CandleVisual</returns>
        public IPaintDrawingVisual DrawKLine(List<SeriesPointItem> listPoint, Color color,int candleBodyFilled = 0)
        {
            // The candles are built from the formula points, not from the chart's own candles.
            // Stick width, interval and left margin are copied from the main candle series so
            // these candles line up with the chart's bars.
            var candleVisual = new NormalKLineVisual();

            var seriesData = new CandleLineDataSet();
            var seriesDataHandler = _candleDataHandler.GetCandleSeriesData();
            // These three geometry values decide where each bar center falls. If any differ from
            // the main series, formula candles drift sideways against the chart candles.
            seriesData.stickInterval = seriesDataHandler.stickInterval;
            seriesData.stickWidth = seriesDataHandler.stickWidth;
            seriesData.leftDefaultMargin = seriesDataHandler.leftDefaultMargin;
            // Each point must hold at least four values, or the indexer throws; this method has no
            // catch. The values go to CandlePoint in the order ListData[0], [2], [1], [3], so the
            // source order differs from the constructor's argument order, and the trailing 0 is
            // the same for every point.
            foreach (var point in listPoint)
            {
                var pointData = point.ListData;
                seriesData.Append(new CandlePoint(point.time, pointData[0], pointData[2], pointData[1], pointData[3], 0));

                // The first point whose first value is neither NaN nor zero sets _isHasData.
                // Nothing in this class sets it back to false, so once set it stays true for the
                // life of this factory.
                if (!double.IsNaN(pointData[0]) && pointData[0] != 0)
                    _isHasData = true;
            }

            // Both body brushes start as the theme F1 brush. The branches below overwrite them,
            // except when a custom color comes with candleBodyFilled nonzero. In that case the
            // bodies keep F1 and only the outlines and wicks take the custom color.
            candleVisual.CandleParameter.body_rise_brush = Theme.Brushes[BrushKeys.F1];
            candleVisual.CandleParameter.body_fall_brush = Theme.Brushes[BrushKeys.F1];

            // The color's string form is compared with the literal that the inline comment calls
            // the default color. A match selects the configured rise and fall brushes and pens
            // from CandleConfig, so these candles look like normal chart candles.
            if (color.ToString() == "#00000000")//Default color...
            {
                candleVisual.CandleParameter.body_rise_brush = CandleConfig.NormalCandleLineBodyRisePen.Brush;
                candleVisual.CandleParameter.body_fall_brush = CandleConfig.NormalCandleLineBodyFallPen.Brush;
                candleVisual.CandleParameter.border_rise_pen = CandleConfig.NormalCandleLineBorderRisePen;
                candleVisual.CandleParameter.border_fall_pen = CandleConfig.NormalCandleLineBorderFallPen;
                candleVisual.CandleParameter.line_rise_pen = CandleConfig.NormalCandleLineRisePen;
                candleVisual.CandleParameter.line_fall_pen = CandleConfig.NormalCandleLineFallPen;
            }
            else
            {
                // A custom color yields one brush and one 1-pixel pen, shared by rise, fall,
                // border and line settings. Rising and falling candles are therefore drawn the
                // same.
                var brush = Factory.CreateFrozenSolidColorBrush(color);
                var pen = Factory.CreateFrozenPen(brush, 1);
                candleVisual.CandleParameter.rise_pen = pen;
                candleVisual.CandleParameter.fall_pen = pen;
                candleVisual.CandleParameter.border_rise_pen = pen;
                candleVisual.CandleParameter.border_fall_pen = pen;
                candleVisual.CandleParameter.line_rise_pen = pen;
                candleVisual.CandleParameter.line_fall_pen = pen;
                // With the default candleBodyFilled of 0, both bodies are filled with the custom
                // color. Any other value leaves the F1 brushes set earlier.
                if (candleBodyFilled == 0)
                {
                    candleVisual.CandleParameter.body_fall_brush = brush;
                    candleVisual.CandleParameter.body_rise_brush = brush;
                }

            }

            // Plot area and X axis are read from the shared handlers at call time.
            candleVisual.CandleParameter.plot_area = _plotAreaData.GetPlotArea();
            candleVisual.CandleParameter.series_data = seriesData;
            candleVisual.CandleParameter.axis_x = _baseXAxisHandler.GetXAxis();
            candleVisual.CandleParameter.axis_y = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
            candleVisual.CandleParameter.IsShowMinMax = false;
            // VisibleFirstOpen is the open of the first point in the main candle series, not of
            // listPoint. It is NaN when the main series has no points.
            candleVisual.CandleParameter.VisibleFirstOpen = seriesDataHandler.points.Count > 0
                ? seriesDataHandler.points[0].open
                : double.NaN;
            return candleVisual;
        }
        #endregion        

        #region DrawAmericanKLine
        /// <summary>
        /// DrawAmericanKLine
        /// </summary>
        /// <param name="listPoint">List PointItem</param>
        /// <param name="color">price type color</param>
        /// <returns>Visual</returns>
        public IPaintDrawingVisual DrawAmericanKLine(List<SeriesPointItem> listPoint, Color color)
        {
            // This follows the same mapping as DrawKLine but builds an American-style visual with
            // the fixed chart rise and fall pens.
            var candleVisual = new AmericaKLineVisual();
            var seriesData = new CandleLineDataSet();

            var seriesDataHandler = _candleDataHandler.GetCandleSeriesData();
            seriesData.stickInterval = seriesDataHandler.stickInterval;
            seriesData.stickWidth = seriesDataHandler.stickWidth;
            seriesData.leftDefaultMargin = seriesDataHandler.leftDefaultMargin;
            foreach (var point in listPoint)
            {
                var pointData = point.ListData;
                // Same value order as DrawKLine: [0], [2], [1], [3]. Every point needs four
                // values, and a short list throws out of this method uncaught.
                seriesData.Append(new CandlePoint(point.time, pointData[0], pointData[2], pointData[1], pointData[3], 0));

                if (!double.IsNaN(pointData[0]) && pointData[0] != 0)
                    _isHasData = true;
            }
            // The rise and fall pens are the chart-wide ChartHelpers pens, so the same colors
            // appear as on other visuals that use them.
            candleVisual.CandleParameter.rise_pen = ChartHelpers.RisePen;
            candleVisual.CandleParameter.fall_pen = ChartHelpers.CandleFallPen;
            candleVisual.CandleParameter.plot_area = _plotAreaData.GetPlotArea();
            candleVisual.CandleParameter.series_data = seriesData;
            candleVisual.CandleParameter.axis_x = _baseXAxisHandler.GetXAxis();
            candleVisual.CandleParameter.axis_y = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
            candleVisual.CandleParameter.IsShowMinMax = false;
            return candleVisual;
        }
        #endregion   

        #region DrawCurve
        /// <summary>
        /// DrawCurve
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <param name="drawShadow">Whether or not to draw the shadow</param> 
        /// <param name="drawBroken">Whether or not to draw the broken line</param> 
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawCurve(SeriesListPoint series, bool drawShadow, bool drawBroken = false)
        {
            // The shadow and broken-line flags go straight onto the visual. The shadow flag is
            // also copied into IsCanDrawPath on the parameter further down.
            IPolyLineVisual polyLine = new Weldalio.DataVisualization.Interface.PolyLineVisual
            {
                IsDrawShadow = drawShadow,
                IsDrawBroken = drawBroken
            };
            var polyLineDataSet = new PolyLineDataSet();

            foreach (var point in series.ListData)
            {
                var paramNum = point.ListData;
                // Unlike the step, point and right-axis lines, this loop drops points whose value
                // list is null or whose first value is NaN. The point list therefore holds only
                // real values, each placed by its time. A zero value still counts as data here.
                if (paramNum == null || double.IsNaN(paramNum[0])) continue;

                polyLineDataSet.Points.Add(new PolyLinePoint(paramNum[0], point.time));
                if (!double.IsNaN(paramNum[0]))
                    _isHasData = true;
            }
            // The pen uses the series color, width and current dash style. A new brush and pen are
            // created on every call.
            var linePen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(series.color), series.width, series.CurrentDashStyle);

            var polyLineParameter = new PolylineParameter();
            polyLineParameter.series_pen = linePen;
            polyLineParameter.plot_area = _plotAreaData.GetPlotArea();
            polyLineParameter.series_data = polyLineDataSet;
            polyLineParameter.axis_x = _baseXAxisHandler.GetXAxis();
            polyLineParameter.axis_y = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
            // isCandle and the three geometry fields let the polyline put points on bar centers
            // with the same spacing as the candles. The candle series is fetched once per field.
            polyLineParameter.isCandle = true;
            polyLineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polyLineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polyLineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            // IsCanDrawPath is only ever set to true, and only when a shadow is requested;
            // otherwise it keeps the parameter's initial value.
            if (drawShadow)
            {
                polyLineParameter.IsCanDrawPath = true;
            }
            polyLine.listParameter = new List<PolylineParameter> { polyLineParameter };

            return polyLine;
        }
        #endregion     

        #region DrawStepLine
        /// <summary>
        /// DrawStepLine
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <param name="showDiamond">Can show Diamond </param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawStepLine(SeriesListPoint series, bool showDiamond = false)
        {
            // Every point is kept, NaN included, so gaps are left to StepLineVisual. Only non-NaN,
            // non-zero values set the data flag. The diamond flag is passed through to the visual.
            IPolyLineVisual polyLine = new StepLineVisual { IsShowDiamond = showDiamond };
            var polyLineDataSet = new PolyLineDataSet();

            foreach (var point in series.ListData)
            {
                var paramNum = point.ListData;
                // The indexer needs at least one value per point; an empty ListData throws, and
                // this method has no catch.
                polyLineDataSet.Points.Add(new PolyLinePoint(paramNum[0], point.time));

                if (!double.IsNaN(paramNum[0]) && paramNum[0] != 0)
                    _isHasData = true;
            }
            // Same pen recipe as DrawCurve: series color, series width and current dash style.
            var linePen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(series.color), series.width, series.CurrentDashStyle);

            var polyLineParameter = new PolylineParameter();
            polyLineParameter.series_pen = linePen;
            polyLineParameter.plot_area = _plotAreaData.GetPlotArea();
            polyLineParameter.series_data = polyLineDataSet;
            polyLineParameter.axis_x = _baseXAxisHandler.GetXAxis();
            polyLineParameter.axis_y = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
            polyLineParameter.isCandle = true;
            polyLineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polyLineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polyLineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            polyLine.listParameter = new List<PolylineParameter> { polyLineParameter };

            return polyLine;
        }
        #endregion  

        #region DrawPointLine
        /// <summary>
        /// DrawPointLine
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <param name="showCross">Can show cross </param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawPointLine(SeriesListPoint series, bool showCross)
        {
            // Mirrors DrawStepLine step for step, except that it builds a PointsLineVisual and
            // passes the cross-marker flag.
            IPolyLineVisual polyLine = new PointsLineVisual { IsShowCross = showCross };
            var polyLineDataSet = new PolyLineDataSet();

            foreach (var point in series.ListData)
            {
                var paramNum = point.ListData;
                // NaN points are added as well, so the visual decides how to show them.
                polyLineDataSet.Points.Add(new PolyLinePoint(paramNum[0], point.time));
                if (!double.IsNaN(paramNum[0]) && paramNum[0] != 0)
                    _isHasData = true;
            }
            var linePen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(series.color), series.width, series.CurrentDashStyle);

            var polyLineParameter = new PolylineParameter();
            polyLineParameter.series_pen = linePen;
            polyLineParameter.plot_area = _plotAreaData.GetPlotArea();
            polyLineParameter.series_data = polyLineDataSet;
            polyLineParameter.axis_x = _baseXAxisHandler.GetXAxis();
            polyLineParameter.axis_y = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
            polyLineParameter.isCandle = true;
            polyLineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polyLineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polyLineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            polyLine.listParameter = new List<PolylineParameter> { polyLineParameter };

            return polyLine;
        }
        #endregion

        #region GetArrowParameter
        /// <summary>
        /// GetArrowParameter
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <param name="price">Trade Price.</param>
        /// <param name="trianglePrice">Base Price</param>
        /// <param name="type">Trade Type</param>
        /// <param name="title">Title</param>
        /// <returns>ArrowParameter</returns>
        private ArrowParameter GetArrowParameter(DateTime dateTime, double price, double trianglePrice, ArrowBuySellType type, string title,double quantity)
        {

            // Arrow and triangle sizes are fixed at 9×14 and 7×11. Only direction, resource keys
            // and vertical offset depend on the type.
            ArrowParameter param = new ArrowParameter
            {
                Time = dateTime,
                Price = price,
                TrianglePrice = trianglePrice,
                ArrowSize = new Size(9, 14),
                TriangleSize = new Size(7, 11),
                Title = title,
                Quantity = quantity
            };
       
            
            // Buy and UpLine point up with positive OffsetY (4 and 10); DownLine points down with
            // -10. Sell and any other value fall to the default branch: down arrow, left triangle,
            // OffsetY -4. Buy, UpLine and DownLine all use the right triangle, so the offset's
            // sign always matches the arrow direction.
            switch (type)
            {
                case ArrowBuySellType.Buy:
                    param.ArrowDirection = ArrowDirection.Up;
                    param.ArrowResource = "DrawingGroup.MainCapitalJinChang";
                    param.TriangleResource = "DrawingGroup.RightTriangle";
                    param.OffsetY = 4;                    
                    break;
                case ArrowBuySellType.UpLine:
                    param.ArrowDirection = ArrowDirection.Up;
                    param.ArrowResource = "DrawingGroup.UpLineArrow";
                    param.TriangleResource = "DrawingGroup.RightTriangle";
                    param.OffsetY = 10;                    
                    break;
                case ArrowBuySellType.DownLine:
                    param.ArrowDirection = ArrowDirection.Down;
                    param.ArrowResource = "DrawingGroup.DownLineArrow";
                    param.TriangleResource = "DrawingGroup.RightTriangle";
                    param.OffsetY = -10;
                    break;
                default:
                    param.ArrowDirection = ArrowDirection.Down;
                    param.ArrowResource = "DrawingGroup.MainCapitalQingCang";
                    param.TriangleResource = "DrawingGroup.LeftTriangle";
                    param.OffsetY = -4;
                    break;
            }
            // A new parameter object is returned for every input; this method never returns null.
            return param;
        }
        #endregion      

        #region DrawStrategyPoint
        /// <summary>
        /// DrawStrategyPoint
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <param name="isBuy">isBuy</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawStrategyPoint(SeriesListPoint series, bool isBuy)
        {
            // Each item becomes one arrow. Items need at least six values (indexes 1, 3, 4 and 5
            // are read), and index 6 is optional.
            IArrowVisual arrowVisual = new ArrowVisual();
            var arrowDataset = new ArrowDataSet();
            foreach (var item in series.ListData)
            {
                // An item is a close order only when it has a seventh value greater than zero. For
                // example, seven values with [6] = 1 make a close order, while an item with only
                // six values never does.
                bool isCloseOrder = item.ListData.Count > 6 && item.ListData[6] > 0;
               
                // Buy arrows sit at value [3] and sell arrows at [1]; [4] becomes the triangle
                // price and [5] the quantity. Close orders become Buy or Sell according to isBuy.
                // Every other item becomes a DownLine arrow, whichever side isBuy names.
                ArrowParameter param = GetArrowParameter(item.time, isBuy ? item.ListData[3] : item.ListData[1],
                  item.ListData[4],
                  isCloseOrder ? (isBuy ? ArrowBuySellType.Buy : ArrowBuySellType.Sell) : ArrowBuySellType.DownLine,
                  item.Text, item.ListData[5]);
                // GetArrowParameter never returns null, so every item adds an arrow and sets the
                // data flag.
                if (param!=null)  
                {
                    arrowDataset.datas.Add(param);
                    _isHasData = true;
                }
                   
            }
            // The arrow dataset gets the same plot area, axes and bar geometry as the other
            // visuals, so arrows land on bar centers.
            arrowDataset.plot_area = _plotAreaData.GetPlotArea();
            arrowDataset.axis_x = _baseXAxisHandler.GetXAxis();
            arrowDataset.axis_y = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
            arrowDataset.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            arrowDataset.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            arrowDataset.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;

            arrowVisual.DataParameter = arrowDataset;
            return arrowVisual;
        }
        #endregion

        #region DrawLine
        /// <summary>
        /// DrawLine
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawCurveRight(SeriesListPoint series)
        {
            // Same loop as DrawStepLine but on a plain PolyLineVisual. The pen has no dash style.
            IPolyLineVisual polyLine = new PolyLineVisual();
            var polyLineDataSet = new PolyLineDataSet();

            foreach (var point in series.ListData)
            {
                var paramNum = point.ListData;
                polyLineDataSet.Points.Add(new PolyLinePoint(paramNum[0], point.time));
                if (!double.IsNaN(paramNum[0]) && paramNum[0] != 0)
                    _isHasData = true;
            }
            var linePen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(series.color), series.width);

            var polyLineParameter = new PolylineParameter();
            polyLineParameter.series_pen = linePen;
            polyLineParameter.plot_area = _plotAreaData.GetPlotArea();
            polyLineParameter.series_data = polyLineDataSet;
            polyLineParameter.axis_x = _baseXAxisHandler.GetXAxis();
            // The Y scale comes from the handler's GetYaAxis whatever _isMainIndicator says, so
            // this curve is scaled separately from the other series.
            polyLineParameter.axis_y = _yAxisHandler.GetYaAxis();
            polyLineParameter.isCandle = true;
            polyLineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            polyLineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            polyLineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            polyLine.listParameter = new List<PolylineParameter> { polyLineParameter };

            return polyLine;
        }
        #endregion

        #region DrawColumn
        /// <summary>
        /// DrawColumn
        /// </summary>
        /// <param name="listPoint">Item list </param>
        /// <param name="schemes">Color Scheme</param>
        /// <param name="color">Columu Color</param>
        /// <param name="is_little_column">Is little Column visual</param>
        /// <returns> DrawColumn IDrawingVisual</returns>
        public IPaintDrawingVisual DrawColumn(List<SeriesPointItem> listPoint, Color_Schemes schemes, Color color, bool is_little_column = false)
        {
            // Builds one column per point, running from 0 to the point's first value. GetColumnPen
            // chooses each column's pen and fill.
            CandleColumnVisual Visual = new CandleColumnVisual();
            CandleColumnLineParameter columu_param = new CandleColumnLineParameter();
            ColumnDataSet seriesData = new ColumnDataSet();

            // Holds the second other-data value of the most recent point whose two other values
            // were both non-NaN. It is passed to GetColumnPen as the previous close for flat bars.
            // It starts at 0, so the first flat bar is compared with 0.
            var previousCloseVol = (double)0;
            foreach (var point in listPoint)
            {
                var pointData = point.ListData;
                var pointOtherData = point.ListOtherData;

                Pen pen;
                bool isfill = false;

                // COLORSTICK, or a point with no other data, calls GetColumnPen without open or
                // close, so both stay NaN. Color then follows the value's sign: beginValue is 0,
                // so a negative value such as -3 gives the fall pen with fill.
                if (schemes == Color_Schemes.COLORSTICK || pointOtherData.Count == 0)
                {
                    pen = GetColumnPen(schemes, 0, pointData[0], color, ref isfill);
                }
                else
                {
                    // Otherwise ListOtherData[0] and [1] are passed as open and close, so the
                    // other list must hold at least two entries.
                    pen = GetColumnPen(schemes, 0, pointData[0], color, ref isfill, pointOtherData[0], pointOtherData[1], previousCloseVol);
                }

                // Each column starts at 0 and ends at the value. The last argument is -1 here and
                // in DrawDotRectangle, while DrawStickLine passes the item width.
                seriesData.points.Add(new ColumnPonit(point.time, 0, pointData[0], pen, isfill, -1));

                if (!double.IsNaN(pointData[0]) && pointData[0] != 0)
                    _isHasData = true;

                // The update comes after the pen is chosen, so each point compares with the
                // previous point's close, not its own. Example: closes 10, then a flat bar with
                // open = close = 11; 11 > 10, so it gets the rise pen, hollow.
                if (pointOtherData.Count > 0
                    && (schemes == Color_Schemes.KLine || schemes == Color_Schemes.VOLSTICK)
                    && !double.IsNaN(pointOtherData[0]) && !double.IsNaN(pointOtherData[1]))
                {
                    previousCloseVol = pointOtherData[1];
                }

            }
            columu_param.plot_area = _plotAreaData.GetPlotArea();
            columu_param.series_data = seriesData;
            columu_param.axis_x = _baseXAxisHandler.GetXAxis();
            // Columns always use the indicator's own Y axis, even when this factory serves the
            // main indicator.
            columu_param.axis_y = _yAxisHandler.GetYAxis();
            columu_param.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            columu_param.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            columu_param.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;

            // is_little_column gives 1-pixel columns; otherwise each column is as wide as a candle
            // stick.
            columu_param.LineWidth = is_little_column ? 1 : columu_param.stickWidth;

            Visual.columnParameter = columu_param;
            return Visual;
        }
        #endregion

        #region DrawStraightDotLine
        /// <summary>
        /// DrawStraightDotLine
        /// </summary>
        /// <param name="seires">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawStraightDotLine(SeriesListPoint seires)
        {
            // Draws one dashed horizontal line across the full plot width at the first item's
            // value. Later items are ignored.
            StraightLineVisual visual = new StraightLineVisual();
            // An empty series or a NaN first value returns an empty visual and leaves the data
            // flag untouched.
            if (seires.ListData.Count == 0 || double.IsNaN(seires.ListData[0].ListData[0]))
            {
                return visual;
            }
            _isHasData = true;

            var parameter = new LineParameter();
            var plotArea = _plotAreaData.GetPlotArea();
            var topLeft = plotArea.TopLeft;
            var plotWidth = plotArea.Width;
            var plotHeight = plotArea.Height;
            var price = seires.ListData[0].ListData[0];
            // The default Y comes from the indicator axis ratio: height × (1 − ratio) + top,
            // because screen Y grows downward. Example: height 200, ratio 0.25, top 20 gives 200 ×
            // 0.75 + 20 = 170.
            var plotY = plotHeight * (1 - _yAxisHandler.GetYAxis().ConvertValueToRatio(price)) + topLeft.Y;
            // When the series has both high and low, its own range replaces the axis ratio. Price
            // 15 with low 10 and high 20 gives ratio 0.5, so Y = 0.5 × height + top, the plot's
            // vertical middle.
            if (!double.IsNaN(seires.high) && !double.IsNaN(seires.low))
            {
                plotY = (1 - (price - seires.low) / (seires.high - seires.low)) * plotHeight + topLeft.Y;
            }
            var t1 = new Point(topLeft.X, plotY);
            var t2 = new Point(topLeft.X + plotWidth, plotY);

            // The dash pattern is 3 on and 5 off, measured in pen thicknesses. With the 1-pixel
            // pen below, that is a 3 px dash and a 5 px gap.
            DashStyle dashStyle = new DashStyle();
            dashStyle.Offset = 0;
            dashStyle.Dashes = new DoubleCollection();
            dashStyle.Dashes.Add(3);
            dashStyle.Dashes.Add(5);
            parameter.LinePen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(seires.color), 1, dashStyle);
            parameter.Lines.Add(new LinePoint(t1, t2));
            parameter.IsDash = true;
            visual.ListLineParameter.Add(parameter);

            return visual;
        }
        #endregion

        #region DrawStraightLine
        /// <summary>
        /// DrawLine
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawStraightLine(SeriesListPoint series)
        {
            // Items are read as start/end pairs (0-1, 2-3, …), and an odd last item is ignored.
            // Each pair becomes a segment grouped by the start item's color. Either end can be
            // shifted sideways by whole bar steps, and the segment can be extended to the plot
            // edge.
            StraightLineVisual visual = new StraightLineVisual();

            // Only the first item's value is checked for NaN here. NaN values later in the series
            // reach the coordinate math below.
            if (series.ListData.Count <= 0 || (series.ListData.Count > 0 && double.IsNaN(series.ListData[0].ListData[0])))
            {
                return visual;
            }

            if (series.ListData.Count > 0)
            {
                _isHasData = true;
            }

            var lineParameters = new Dictionary<string, LineParameter>();
            var lineStyle = series.CurrentDashStyle;
            var expand = series.Expand;
            var stickHorizontalOffset1 = series.StraightPrice1HorizontalOffset;
            var stickHorizontalOffset2 = series.StraightPrice2HorizontalOffset;
            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotHeight = plotArea.Height;
                var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();

                var range = series.ListData.Count;
                for (var i = 0; i + 1 < range; i += 2)
                {
                    var t1Data = series.ListData[i];
                    var t2Data = series.ListData[i + 1];

                    var val = t1Data.ListData[0];
                    var index = _candleDataHandler.GetIndexByDatetime(t1Data.time);

                    // Bar center X = index × (stickWidth + stickInterval) + margin + plot left +
                    // half a stick. Example: index 3, stick 6, interval 2, margin 4, left 10 gives
                    // 24 + 4 + 10 + 3 = 41.
                    var plotX1 = index * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + stickWidth / 2;
                    // A start time not found in the candle data (index -1) is pinned to the plot's
                    // left edge. The end point's equivalent below pins it to the right edge.
                    if (index == -1)
                    {
                        plotX1 = plotArea.Left;
                    }

                    var plotY1 = plotHeight * (1 - yAxis.ConvertValueToRatio(val)) + plotArea.Top;

                    val = t2Data.ListData[0];
                    var index2 = _candleDataHandler.GetIndexByDatetime(t2Data.time);

                    var plotX2 = index2 * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + stickWidth / 2;
                    if (index2 == -1)
                    {
                        plotX2 = plotArea.Right;
                    }

                    var plotY2 = plotHeight * (1 - yAxis.ConvertValueToRatio(val)) + plotArea.Top;

                    Point t1 = new Point(plotX1, plotY1);
                    // Each end moves by whole bar steps. An offset of 2 with stick 6 and interval
                    // 2 moves that end 16 px right, and a negative offset moves it left.
                    t1.X += stickHorizontalOffset1 * (stickWidth + stickInterval);
                    Point t2 = new Point(plotX2, plotY2);
                    t2.X += stickHorizontalOffset2 * (stickWidth + stickInterval);

                    Point t3;
                    // If the shifted start lies left of the plot, it is replaced by the point
                    // where the segment's line crosses the left edge. If no crossing is reported,
                    // t1 stays outside and the Contains check below drops the segment.
                    if (t1.X < plotArea.TopLeft.X)
                    {
                        if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.TopLeft, plotArea.BottomLeft, out t3))
                        {
                            t1 = t3;
                        }
                    }

                    // Extension runs only when expand is nonzero and the segment is neither
                    // near-horizontal nor near-vertical. Both tests use ChartHelpers.CompareOffset
                    // on the unshifted coordinates.
                    if (expand != 0
                        && Math.Abs(plotY2 - plotY1) > ChartHelpers.CompareOffset
                        && Math.Abs(plotX2 - plotX1) > ChartHelpers.CompareOffset)
                    {
                        // A positive ratio means Y grows with X, so the line runs downward to the
                        // right and its end is pushed to the bottom edge. A negative ratio pushes
                        // it to the top edge. If that crossing lies past the right edge, the
                        // right-edge crossing is looked up instead.
                        if ((plotY2 - plotY1) / (plotX2 - plotX1) > 0)
                        {
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.BottomLeft, plotArea.BottomRight, out t3))
                            {
                                if (t3.X > plotArea.BottomRight.X)
                                {
                                    if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.TopRight, plotArea.BottomRight, out t3))
                                    {
                                        t2 = t3;
                                    }
                                }

                                // When the inner lookup ran, it overwrote t3, so this assignment
                                // keeps its result; otherwise t3 is still the bottom-edge
                                // crossing.
                                t2 = t3;
                            }
                        }
                        else
                        {
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.TopLeft, plotArea.TopRight, out t3))
                            {
                                if (t3.X > plotArea.TopRight.X)
                                {
                                    if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.TopRight, plotArea.BottomRight, out t3))
                                    {
                                        t2 = t3;
                                    }
                                }

                                t2 = t3;
                            }
                        }
                    }
                    else if (expand != 0
                        && Math.Abs(plotX2 - plotX1) == 0) 
                    {
                        if (plotY2 < plotY1)
                        {
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.TopLeft, plotArea.TopRight, out t3))
                            {
                                t2 = t3;
                            }
                        }
                        if (plotY2 > plotY1)
                        {
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.BottomLeft, plotArea.BottomRight, out t3))
                            {
                                t2 = t3;
                            }
                        }
                    }

                    // The pen is created the first time a color appears and reused afterwards.
                    // Later segments of that color therefore take the width and dash of the first
                    // one.
                    SetLineParams(lineParameters, t1Data.Color, t1Data.width, lineStyle);

                    // Only segments with both ends inside the plot, edges included, are kept. A
                    // color can still get a line parameter even if all its segments were dropped.
                    if (plotArea.Contains(t1) && plotArea.Contains(t2))
                    {
                        lineParameters[t1Data.Color].Lines.Add(new LinePoint(t1, t2));
                    }
                }

                // The visual ends up with one line parameter per distinct color, each holding all
                // of that color's segments.
                foreach (var pair in lineParameters)
                {
                    visual.ListLineParameter.Add(pair.Value);
                }
            }
            catch (Exception ex)
            {
                // Line parameters are copied into the visual only after the loop. An exception
                // inside the loop, such as a color string ColorTranslator rejects, therefore
                // returns an empty visual after the report.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawStraightLine" }, ex);
            }

            return visual;
        }
        #endregion

        #region DrawText
        /// <summary>
        /// DrawText
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawText(SeriesListPoint series)
        {
            // Places one formatted text label per item at that item's bar and value, with
            // alignment, offset and edge handling taken from the series.
            FormattedTextVisual visual = new FormattedTextVisual();
            if (series.ListData.Count == 0 || double.IsNaN(series.ListData[0].ListData[0]))
            {
                return visual;
            }

            // The data flag is set before any label is placed, so it is true even if every label
            // is later skipped.
            _isHasData = true;
            
            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotWidth = plotArea.Width;
                var plotHeight = plotArea.Height;
                var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();

                var top_align = series.VTextAlign;
                var left_align = series.TextAlign;
                var offset = series.TextHorizontalOffset;
                var textFontSize = series.TextFontSize;

                for (int i = 0; i < series.ListData.Count; i++)
                {
                    var t1Data = series.ListData[i];
                    var val = t1Data.ListData[0];
                    var index = _candleDataHandler.GetIndexByDatetime(t1Data.time);
                    // Same bar-center formula as the line methods, computed before the index check
                    // below.
                    var plotX = index * (stickWidth + stickInterval)
                                  + 0.5 * stickWidth + leftDefaultMargin + plotArea.Left;
                    //不清楚index 为何 会 为 负数， 如果 为 负数 会显示到 plotArea 左边
                    if (index == -1)
                    {
                        // A time that is not found skips the label instead of pinning it to an
                        // edge, unlike the line methods.
                        continue;
                    }
                    // The base Y is the value's Y lifted 10 px, so labels start slightly above
                    // their value before alignment is applied.
                    var plotY = plotHeight * (1 - yAxis.ConvertValueToRatio(val)) + plotArea.Top - 10;

                    Brush brush = null;
                    // A color string starting with digits is treated as a palette index and
                    // resolved through IndexedPalette. Any other string is parsed as an HTML color
                    // by ColorTranslator. Example: "3" selects palette entry 3.
                    if (NumberRegex.IsMatch(t1Data.Color))
                    {
                        brush = IndexedPalette.IndexToBrush(Convert.ToInt32(t1Data.Color));
                    }
                    else
                    {
                        var color = ColorTranslator.FromHtml(t1Data.Color);
                        brush = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
                    }

                    // The text uses the shared typeface, the theme's smallest font size and the
                    // brush chosen above. Pixels-per-dip is read from the visual so glyphs are
                    // laid out for the current DPI.
                    var formText = new FormattedText(
                        t1Data.Text, 
                        System.Globalization.CultureInfo.CurrentCulture, 
                        System.Windows.FlowDirection.LeftToRight,
                        tf, 
                        Theme.Fonts[FontKeys.Smallest],
                        brush,
                        VisualTreeHelper.GetDpi(visual).PixelsPerDip
                        );
                    // A positive TextFontSize overrides the theme size for every label in the
                    // series.
                    if (textFontSize > 0)
                    {
                        formText.SetFontSize(textFontSize);
                    }
                    
                    FormattedTextPoint param = new FormattedTextPoint
                    {
                        formattedText = formText
                    };

                    // The horizontal offset moves the anchor by whole bar steps: an offset of -1
                    // with stick 6 and interval 2 moves it 8 px left.
                    plotX += offset * (stickWidth + stickInterval);

                    Point point = new Point(plotX, plotY);

                    // BOTTOM lifts the text by its full height so its bottom edge sits on the
                    // anchor, and CENTER lifts it by half. Otherwise the top edge sits on the
                    // anchor.
                    if (top_align == VerticalTextAlign.BOTTOM)
                    {
                        point.Y -= formText.Height;
                    }
                    else if (top_align == VerticalTextAlign.CENTER)
                    {
                        point.Y -= formText.Height / 2;
                    }

                    // LEFT places the whole text to the left of the anchor and CENTER centers it
                    // on the anchor. Otherwise the text starts at the anchor.
                    if (left_align == HorizonalTextAlign.LEFT)
                    {
                        point.X -= formText.Width;
                    }
                    else if (left_align == HorizonalTextAlign.CENTER)
                    {
                        point.X -= formText.Width / 2;
                    }


                    // Labels that would cross the left or right plot edge are dropped, not
                    // shifted.
                    if (point.X < plotArea.TopLeft.X)
                    {
                        continue;
                    }
                    if (point.X + formText.Width > plotArea.TopRight.X)
                    {
                        continue;
                    }

                    // Vertically, text is clamped inside the plot instead of dropped. The check
                    // at the top uses half the text height as a margin.
                    var offsetY = formText.Height * 0.5;
                    // Example: plot top 20, text height 12 and point.Y 24 give 24 − 6 = 18, which
                    // is above the top, so Y becomes 20 and the label touches the top edge.
                    if (point.Y - offsetY < plotArea.TopLeft.Y)
                    {
                        point.Y = plotArea.TopLeft.Y;
                    }
                    else if (point.Y + formText.Height > plotArea.BottomLeft.Y)
                    {
                        point.Y = plotArea.BottomLeft.Y - formText.Height;
                    }
                    param.drawPoint = point;
                    // The top-left corner must still lie inside the plot. A NaN coordinate fails
                    // every comparison, so labels built from NaN values are dropped here.
                    if (plotArea.Contains(point))
                    {
                        visual.DataParameter.points.Add(param);
                    }

                }
            }
            catch (Exception ex)
            {
                // Labels are added straight into the visual, so the ones placed before an
                // exception survive it. The loop stops at the failing item.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawText" }, ex);
            }

            return visual;

        }
        /// <summary>
        /// Matches strings that begin with one or more digits. Only the start is anchored, so
        /// characters after the digits are not checked by the regex.
        /// </summary>
        private static readonly Regex NumberRegex = new Regex(@"^\d+");
        #endregion

        #region DrawStickLine
        /// <summary>
        /// DrawStickLine
        /// </summary>
        /// <param name="seires">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawStickLine(SeriesListPoint seires)
        {
            // The data flag is set for any non-empty series, even if every item is later skipped
            // as NaN.
            if (seires.ListData.Count > 0)
            {
                _isHasData = true;
            }

            // Each item draws one column between its two values, [0] and [1], so every item needs
            // at least two values.
            IColumnVisual visual = new CandleColumnVisual();
            var seriesData = new ColumnDataSet();

            try
            {

                for (var i = 0; i < seires.ListData.Count; i++)
                {
                    var t1Data = seires.ListData[i];
                    var price1 = t1Data.ListData[0];
                    var price2 = t1Data.ListData[1];

                    // Items with either value NaN produce no column and leave no gap marker.
                    if (double.IsNaN(price1) || double.IsNaN(price2))
                    {
                        continue;
                    }

                    Brush fill_brush = null;
                    Pen stroke_pen = null;
                    try
                    {

                        // "Palette" followed by a number selects an indexed palette pen, and
                        // numbers outside 0–19 fall back to index 1. Example: "Palette25" gives 1
                        // and "Palette7" gives 7. Any other string is parsed as an HTML color.
                        if (t1Data.Color.IndexOf("Palette") >= 0)
                        {
                            var key = Convert.ToInt32(t1Data.Color.Replace("Palette", ""));
                            if (key > 19 || key < 0)
                            {
                                key = 1;
                            }
                            stroke_pen = Theme.Pens.MakePen(IndexedPalette.IndexToBrushKey(key));
                            fill_brush = stroke_pen.Brush;
                        }
                        else
                        {
                            System.Drawing.Color color = ColorTranslator.FromHtml(t1Data.Color);     //16进制颜色转换
                            fill_brush = Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
                            // For HTML colors, one brush is used for both fill and stroke, so the
                            // outline and body match.
                            stroke_pen = Theme.Pens.CreateFrozenPen(fill_brush);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A color that cannot be parsed falls back to palette index 1 and is
                        // reported. The column is still drawn with that pen.
                        stroke_pen = Theme.Pens.MakePen(IndexedPalette.IndexToBrushKey(1));
                        fill_brush = stroke_pen.Brush;
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawStickLine" }, ex);
                    }
                    // Text "1" marks a hollow column: clearing the fill brush makes isFill false,
                    // so only the stroke pen draws.
                    if (t1Data.Text == "1")
                    {
                        fill_brush = null;
                    }
                    var isFill = fill_brush != null;
                    // Here the last argument is the item's own width, where DrawColumn and
                    // DrawDotRectangle pass -1.
                    seriesData.points.Add(new ColumnPonit(t1Data.time, price1, price2, stroke_pen, isFill, t1Data.width));
                }

                visual.columnParameter.plot_area = _plotAreaData.GetPlotArea();
                visual.columnParameter.series_data = seriesData;
                visual.columnParameter.axis_x = _baseXAxisHandler.GetXAxis();
                visual.columnParameter.axis_y = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
                visual.columnParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                visual.columnParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                // LineWidth equals the stick width, so stick columns are as wide as candles.
                visual.columnParameter.LineWidth = visual.columnParameter.stickWidth;
                visual.columnParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            }
            catch (Exception ex)
            {
                // An exception here leaves the column parameter partly set. The visual is still
                // returned with the points gathered so far only if the exception came after
                // series_data was assigned.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawText" }, ex);
            }
            return visual;
        }
        #endregion

        #region DrawLogger
        /// <summary>
        /// DrawLogger
        /// </summary>
        /// <param name="seires">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawLogger(SeriesListPoint seires)
        {
            // Joins every item's Text into one string and draws it once at the visual's origin (0,
            // 0). It uses the theme's smallest font and the trend-line brush.
            FormattedTextVisual visual = new FormattedTextVisual();

            // Only the first item's value is checked. Item values play no other part, since the
            // text position is fixed.
            if (seires.ListData.Count == 0 || double.IsNaN(seires.ListData[0].ListData[0]))
            {
                return visual;
            }
            _isHasData = true;
            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotWidth = plotArea.Width;
                var plotHeight = plotArea.Height;

                string formatString = "";
                for (int i = 0; i < seires.ListData.Count; i++)
                {
                    // Items are joined with no separator, so each Text must carry its own spacing
                    // or line breaks.
                    formatString += seires.ListData[i].Text;
                }

                var text = seires.ListData[0];

                var formText = new FormattedText(
                     formatString,
                     System.Globalization.CultureInfo.CurrentCulture,
                     System.Windows.FlowDirection.LeftToRight,
                     tf,
                     Theme.Fonts.Smallest,
                     Theme.Brushes[BrushKeys.DataTrendLine]
                     );

                FormattedTextPoint param = 
                    new FormattedTextPoint
                    {
                        drawPoint = new Point(0, 0),
                        formattedText = formText
                    };

               
                visual.DataParameter.points.Add(param);

            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawLogger" }, ex);
            }

            return visual;
        }
        #endregion

        #region DrawStrategyArea
        /// <summary>
        /// DrawStrategyArea
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawPolygon(SeriesListPoint series)
        {
            // Builds four-sided polygons between neighbouring items. Each item's two values form a
            // vertical edge at its bar, and two consecutive edges join into one polygon.
            PolygonVisual visual = new PolygonVisual();
            if (series.ListData.Count > 0)
            {
                _isHasData = true;
            }
            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotWidth = plotArea.Width;
                var plotHeight = plotArea.Height;
                var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();

                Pen pen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(series.color));

                visual.DataParameter.pen = pen;
                // The loop slides by one, so items 0-1, 1-2, 2-3 and so on each make a polygon; n
                // items give at most n − 1 shapes.
                for (var i = 0; i + 1 < series.ListData.Count; i++)
                {
                    var t1Data = series.ListData[i].ListData;
                    var t2Data = series.ListData[i + 1].ListData;

                    // An item with fewer than two values is skipped, and the pairs on both sides
                    // of it are skipped with it.
                    if (t1Data.Count < 2 || t2Data.Count < 2)//无效数据。
                    {
                        continue;
                    }
                    double upStartPrice = t1Data[0];
                    double upEndPrice = t1Data[1];

                    double downStartPrice = t2Data[0];
                    double downEndPrice = t2Data[1];

                    var index = _candleDataHandler.GetIndexByDatetime(series.ListData[i].time);
                    var index2 = _candleDataHandler.GetIndexByDatetime(series.ListData[i + 1].time);
                    // A pair is drawn only when both times are found and fall on consecutive bars.
                    // A missing bar between two items therefore breaks the band at that point.
                    if (index < 0 || index2 < 0 || index2 - index != 1)
                    {
                        continue;
                    }

                    var upX1 = index * (stickWidth + stickInterval)
                                  + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    var upY1 = plotHeight * (1 - yAxis.ConvertValueToRatio(upStartPrice)) + plotArea.Top;

                    var upY2 = plotHeight * (1 - yAxis.ConvertValueToRatio(upEndPrice)) + plotArea.Top;

                    var downX1 = index2 * (stickWidth + stickInterval)
                                  + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    var downY1 = plotHeight * (1 - yAxis.ConvertValueToRatio(downStartPrice)) + plotArea.Top;

                    var downY2 = plotHeight * (1 - yAxis.ConvertValueToRatio(downEndPrice)) + plotArea.Top;

                    // Keeps the polygon at least 1 px wide. If the two bar centers are less than a
                    // pixel apart, the second edge is moved to exactly 1 px from the first; equal
                    // X values are left equal.
                    if (Math.Abs(downX1 - upX1) < 1)
                    {
                        if (downX1 > upX1)
                        {
                            downX1 = upX1 + 1;
                        }
                        else if (downX1 < upX1)
                        {
                            downX1 = upX1 - 1;
                        }
                    }

                    // The path starts at (upX1, upY1), goes to (upX1, upY2), across to (downX1,
                    // downY2) and back to (downX1, downY1). Closing the last side is left to the
                    // visual.
                    PolygonParameter parameter = new PolygonParameter
                    {
                        StartPoint = new Point(upX1, upY1)
                    };
                    parameter.points.Add(new Point(upX1, upY2));
                    parameter.points.Add(new Point(downX1, downY2));
                    parameter.points.Add(new Point(downX1, downY1));
                    visual.DataParameter.Polygons.Add(parameter);


                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawPolygon" }, ex);
            }

            return visual;
        }
        #endregion

        #region DrawStrategyFillArea
        /// <summary>
        /// DrawStrategyFillArea
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawPolygonFill(SeriesListPoint series)
        {
            // Builds one filled four-cornered shape from every group of four items, each corner
            // taken from its own item's time and first value.
            PolygonVisual visual = new PolygonVisual();
            if (series.ListData.Count > 0)
            {
                _isHasData = true;
            }

            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotHeight = plotArea.Height;
                var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();

                // Items 0-3 make the first shape and 4-7 the next; a trailing group of fewer than
                // four items is ignored.
                for (var i = 0; i + 3 < series.ListData.Count; i += 4)
                {
                    var t1Data = series.ListData[i];
                    var t2Data = series.ListData[i + 1];
                    var t3Data = series.ListData[i + 2];
                    var t4Data = series.ListData[i + 3];

                    // A group is skipped if any of its four items has no values, if any first
                    // value is NaN, or if any time is not found.
                    if (t1Data.ListData.Count == 0 || t2Data.ListData.Count == 0 || t3Data.ListData.Count == 0 || t4Data.ListData.Count == 0)
                    {
                        continue;
                    }

                    double upStartPrice = t1Data.ListData[0];
                    double upEndPrice = t2Data.ListData[0];

                    double downStartPrice = t3Data.ListData[0];
                    double downEndPrice = t4Data.ListData[0];

                    if (double.IsNaN(upStartPrice) || double.IsNaN(upEndPrice) || double.IsNaN(downStartPrice) || double.IsNaN(downEndPrice))
                    {
                        continue;
                    }

                    var index = _candleDataHandler.GetIndexByDatetime(t1Data.time);
                    var index2 = _candleDataHandler.GetIndexByDatetime(t2Data.time);
                    var index3 = _candleDataHandler.GetIndexByDatetime(t3Data.time);
                    var index4 = _candleDataHandler.GetIndexByDatetime(t4Data.time);

                    if (index < 0 || index2 < 0 || index3 < 0 || index4 < 0)
                    {
                        continue;
                    }

                    var upX1 = index * (stickWidth + stickInterval)
                                  + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    var upX2 = index2 * (stickWidth + stickInterval)
                                  + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;


                    var downX3 = index3 * (stickWidth + stickInterval)
                                 + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;

                    var downX4 = index4 * (stickWidth + stickInterval)
                                   + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;

                    var upY1 = plotHeight * (1 - yAxis.ConvertValueToRatio(upStartPrice)) + plotArea.Top;
                    var upY2 = plotHeight * (1 - yAxis.ConvertValueToRatio(upEndPrice)) + plotArea.Top;

                    var downY3 = plotHeight * (1 - yAxis.ConvertValueToRatio(downStartPrice)) + plotArea.Top;
                    var downY4 = plotHeight * (1 - yAxis.ConvertValueToRatio(downEndPrice)) + plotArea.Top;

                    // Unlike DrawPolygon, each corner uses its own item's time, so the four
                    // corners can lie on four different bars. The path runs item 1 → 2 → 3 → 4.
                    PolygonParameter parameter = new PolygonParameter
                    {
                        StartPoint = new Point(upX1, upY1)
                    };

                    parameter.points.Add(new Point(upX2, upY2));
                    parameter.points.Add(new Point(downX3, downY3));
                    parameter.points.Add(new Point(downX4, downY4));
                    visual.DataParameter.Polygons.Add(parameter);

                }

            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawPolygonFill" }, ex);
            }

            return visual;
        }
        #endregion

        #region DrawDotRectangle
        /// <summary>
        /// DrawDotRectangle
        /// </summary>
        /// <param name="seires">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawDotRectangle(SeriesListPoint seires)
        {
            // Draws dashed, unfilled columns. Items come in pairs: the left item gives the time,
            // one end value and the color, and the right item gives only the other end value.
            IColumnVisual visual = new CandleColumnVisual();
            if (seires.ListData.Count == 0 || double.IsNaN(seires.ListData[0].ListData[0]))
            {
                return visual;
            }

            _isHasData = true;
            try
            {
                var seriesData = new ColumnDataSet();
                var plotArea = _plotAreaData.GetPlotArea();
                var plotWidth = plotArea.Width;
                var plotHeight = plotArea.Height;
                var stickWidth =  _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                for (var i = 0; i + 1 < seires.ListData.Count; i += 2)
                {
                    var lefSiteData = seires.ListData[i];
                    var rightSiteData = seires.ListData[i + 1];
                    var val = lefSiteData.ListData[0];
                    var index = _candleDataHandler.GetIndexByDatetime(lefSiteData.time);
                    // A left time that is not found skips the pair; the right item's time is never
                    // read.
                    if (index == -1)
                    {
                        continue;
                    }
                    var rightValue = rightSiteData.ListData[0];
                    // Dash pattern 3 on, 5 off, on a 1-pixel pen in the left item's HTML color.
                    DoubleCollection dash = new DoubleCollection { 3, 5 };
                    var color = ColorTranslator.FromHtml(lefSiteData.Color);     //16进制颜色转换
                    var pen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B))
                                                         , 1, new DashStyle(dash, 0));

                    var item = new ColumnPonit(lefSiteData.time, val, rightValue, pen, false, -1);
                    item.isFill = false;
                    seriesData.points.Add(item);
                }

                visual.columnParameter.plot_area = _plotAreaData.GetPlotArea();
                visual.columnParameter.series_data = seriesData;
                visual.columnParameter.axis_x = _baseXAxisHandler.GetXAxis();
                // Always the indicator's own Y axis, as in DrawColumn.
                visual.columnParameter.axis_y = _yAxisHandler.GetYAxis();
                visual.columnParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                visual.columnParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                visual.columnParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                visual.columnParameter.LineWidth = visual.columnParameter.stickWidth;

            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawPolygon" }, ex);
            }

            return visual;
        }
        #endregion

        #region GetColumnPen
        /// <summary>
        /// GetColumnPen
        /// </summary>
        /// <param name="schemes">Color_Schemes</param>
        /// <param name="beginValue">beginValue</param>
        /// <param name="endValue">endValue</param>
        /// <param name="color">color</param>
        /// <param name="isfill">true if is fill</param>
        /// <param name="openPrice">open price</param>
        /// <param name="closePrice">close price</param>
        /// <returns>Pen</returns>
        public Pen GetColumnPen(Color_Schemes schemes, double beginValue, double endValue, Color color, ref bool isfill, double openPrice = double.NaN, double closePrice = double.NaN, double preClose = double.NaN)
        {
            // Starts from the rise pen and leaves isfill as the caller passed it; each branch may
            // switch to the fall pen with fill. In both COLORSTICK schemes only beginValue >
            // endValue matters. Example: 0 > −3 gives the fall pen, filled, while 0 vs 5 keeps the
            // rise pen and leaves isfill unchanged.
            Pen pen = ChartHelpers.RisePen;
            //转化颜色体系标准
            if (schemes == Color_Schemes.COLORSTICK)      //白底/红绿
            {
                if (beginValue > endValue)
                {
                    pen = ChartHelpers.CandleFallPen;
                    isfill = true;
                }
            }
            else if (schemes == Color_Schemes.COLORSTICK_Wide)       //黑底/无边框、红绿
            {
                if (beginValue > endValue)
                {
                    pen = ChartHelpers.CandleFallPen;
                    isfill = true;
                }
            }
            else if (schemes == Color_Schemes.KLine || schemes == Color_Schemes.VOLSTICK)
            {

                // Value order is decided first, and the open/close test below can override it.
                if (beginValue > endValue)
                {
                    pen = ChartHelpers.CandleFallPen;
                    isfill = true;
                }
                
                // With open and close both known, they decide the color. Example: open 10, close
                // 10.000005 and preClose 9.8 count as flat (the difference is under 0.00001), and
                // 10.000005 > 9.8 gives the rise pen, hollow. With the default NaN preClose, a
                // flat bar always gets the fall pen, filled.
                if (!double.IsNaN(closePrice) && !double.IsNaN(openPrice))
                {
                    if (closePrice - openPrice < 0.00001 && closePrice - openPrice > -0.00001)
                    {
                        pen = closePrice > preClose ? ChartHelpers.RisePen : ChartHelpers.CandleFallPen;
                        isfill = (closePrice > preClose) ? false : true;
                    }
                    else if (closePrice > openPrice)
                    {
                        pen = ChartHelpers.RisePen;
                        isfill = false;
                    }
                    else
                    {
                        pen = ChartHelpers.CandleFallPen;
                        isfill = true;
                    }
                }
                else if (beginValue <= endValue)
                {
                    pen = ChartHelpers.RisePen;
                    isfill = false;
                }

            }
            else     //自定义颜色（带Brush的颜色表示按照柱子颜色来）
            {
                if (schemes != Color_Schemes.Custom_Without_Brush && schemes != Color_Schemes.Palette_Without_Brush)
                {
                    Factory.CreateFrozenSolidColorBrush(color);
                }
                
                // Every other scheme draws in the given color with a hollow column, whatever the
                // values are.
                pen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(color));
                isfill = false;
            }

            return pen;
        }
        #endregion

        #region DrawImageBkgShape
        /// <summary>
        /// DrawImageBkgShape
        /// </summary>
        /// <param name="line">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawImageBkgShape(SeriesListPoint line)
        {

            // Places an image file either once at the plot's top-left or once per item at that
            // item's bar and value.
            ImageVisual visual = new ImageVisual();
            var checkLastIndex = line.CheckLastIndex;
            var imageSourceName = line.ImageSourceName;
            var plotArea = _plotAreaData.GetPlotArea();
            var plotHeight = plotArea.Height;
            var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();

            // A missing file returns an empty visual, and this method never sets the data flag.
            if (!File.Exists(imageSourceName))
            {
                return visual;
            }

            // The image is loaded once per call, and every placement shares that one image source.
            ImageSource imageSource = new BitmapImage(new Uri(imageSourceName));
            // CheckLastIndex 1 with any items draws the image once at the plot's top-left, at its
            // own size, and ignores item times and values.
            if (checkLastIndex == 1 && line.ListData.Count > 0)
            {


                ImageParameter param = new ImageParameter();
                param.ImageSource = imageSource;
                var p1 = plotArea.TopLeft;
                Point p2 = new Point(p1.X + imageSource.Width, p1.Y + imageSource.Height);
                param.ImageRect = new Rect(p1, p2);
                visual.Paramters.Add(param);
            }
            else
            {
                foreach (var item in line.ListData)
                {
                    var itemValue = item.ListData[0];
                    ImageParameter param = new ImageParameter { ImageSource = imageSource };
                    var index = _candleDataHandler.GetIndexByDatetime(item.time);
                    // Bar center as elsewhere; a time that is not found pins the image to the left
                    // edge.
                    var plotX = index * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    if (index == -1)
                    {
                        plotX = plotArea.Left;
                    }

                    var plotY = plotHeight * (1 - yAxis.ConvertValueToRatio(itemValue)) + plotArea.Top;
                    Point p1 = new Point(plotX, plotY);
                    // The image is centered on the bar and hangs down from the value's Y. Example:
                    // width 16 at X 41 spans 33–49. It is kept only if both its top-left and
                    // bottom-right corners lie inside the plot.
                    p1.X -= imageSource.Width / 2;
                    Point p2 = new Point(plotX, plotY);
                    p2.Y += imageSource.Height;
                    p2.X += imageSource.Width / 2;
                    if (plotArea.Contains(p1) && plotArea.Contains(p2))
                    {
                        param.ImageRect = new Rect(p1, p2);
                        visual.Paramters.Add(param);
                    }
                }
            }


            return visual;
        }
        #endregion

        #region DrawStraightLineVisual2   
        /// <summary>
        /// DrawLine
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawStraightLineVisual2(SeriesListPoint series)
        {
            // A plain form of DrawStraightLine: pairs of items joined bar center to bar center,
            // with no sideways offsets, edge clipping or extension.
            StraightLineVisual visual = new StraightLineVisual();

            if (series.ListData.Count <= 0 || ((series.ListData.Count > 0 && double.IsNaN(series.ListData[0].ListData[0]))))
            {
                return visual;
            }

            if (series.ListData.Count > 0)
            {
                _isHasData = true;
            }

            var lineParameters = new Dictionary<string, LineParameter>();
            var dashStyle = series.CurrentDashStyle;
            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotHeight = plotArea.Height;
                var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();

                var range = series.ListData.Count;
                for (var i = 0; i + 1 < range; i += 2)
                {
                    var t1Data = series.ListData[i];
                    var t2Data = series.ListData[i + 1];

                    var val = t1Data.ListData[0];
                    var index = _candleDataHandler.GetIndexByDatetime(t1Data.time);

                    var plotX1 = index * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    if (index == -1)
                    {
                        plotX1 = plotArea.Left;
                    }

                    var plotY1 = plotHeight * (1 - yAxis.ConvertValueToRatio(val)) + plotArea.Top;

                    val = t2Data.ListData[0];
                    var index2 = _candleDataHandler.GetIndexByDatetime(t2Data.time);

                    var plotX2 = index2 * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    // A missing end time reaches the right edge only if the start was found. If
                    // both are missing, plotX2 keeps the value computed from -1: with stick 6,
                    // interval 2 and margin 4 that is left + 4 + 3 − 8 = left − 1, outside the
                    // plot, so the segment is dropped.
                    if (index2 == -1 && index != -1)
                    {
                        plotX2 = plotArea.Right;
                    }

                    var plotY2 = plotHeight * (1 - yAxis.ConvertValueToRatio(val)) + plotArea.Top;

                    Point t1 = new Point(plotX1, plotY1);
                    Point t2 = new Point(plotX2, plotY2);



                    // The pen is registered by the start item's color before the Contains test, as
                    // in DrawStraightLine.
                    SetLineParams(lineParameters, t1Data.Color, t1Data.width, dashStyle);

                    if (plotArea.Contains(t1) && plotArea.Contains(t2))
                    {
                        lineParameters[t1Data.Color].Lines.Add(new LinePoint(t1, t2));
                    }
                }

                foreach (var pair in lineParameters)
                {
                    visual.ListLineParameter.Add(pair.Value);
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawStraightLineVisual2" }, ex);
            }

            return visual;
        }
        #endregion

        #region 绘制水平线
        /// <summary>
        /// DrawHorizonLineVisual
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawHorizontalLineVisual(SeriesListPoint series)
        {
            // Draws horizontal lines either across the full plot width or between the bars of item
            // pairs. NaN and infinite values are handled per line instead of by an early return.
            StraightLineVisual visual = new StraightLineVisual();

            if (series.ListData.Count <= 0)
            {
                return visual;
            }

            _isHasData = true;
            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotHeight = plotArea.Height;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();

                var lineParameters = new Dictionary<string, LineParameter>();
                var dashStyle = series.CurrentDashStyle;

                // Full width is used when the series asks for it or holds exactly one item. Only
                // the first item is read then, and a NaN or infinite value or ratio returns an
                // empty visual.
                if (series.IsFullWidthHorizontalLine || series.ListData.Count == 1)
                {
                    var val = series.ListData[0].ListData[0];
                    if (double.IsNaN(val) || double.IsInfinity(val))
                    {
                        return visual;
                    }

                    var ratio = yAxis.ConvertValueToRatio(val);
                    if (double.IsNaN(ratio) || double.IsInfinity(ratio))
                    {
                        return visual;
                    }

                    var plotY = plotHeight * (1 - ratio) + plotArea.Top;

                    var t1 = new Point(plotArea.Left, plotY);
                    var t2 = new Point(plotArea.Right, plotY);
                    // With no item color, the series color's string form becomes the key. Here the
                    // series width wins, and the item width is used only when the series width is
                    // not positive.
                    var colkey = string.IsNullOrWhiteSpace(series.ListData[0].Color) ? series.color.ToString() : series.ListData[0].Color;
                    var w = series.width > 0 ? series.width : series.ListData[0].width;
                    SetLineParams(lineParameters, colkey, w, dashStyle);
                    lineParameters[colkey].Lines.Add(new LinePoint(t1, t2));

                }
                else
                {
                    var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                    var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                    var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;

                    var range = series.ListData.Count;
                    // Pairs 0-1, 2-3 and so on; the break stops on a trailing odd item.
                    for (var i = 0; i < range; i += 2)
                    {
                        if (i + 1 >= range)
                        {
                            break;
                        };

                        var t1Data = series.ListData[i];
                        var t2Data = series.ListData[i + 1];
                        var val = t1Data.ListData[0];
                        // A non-finite value or ratio skips only this pair, and the remaining
                        // pairs are still drawn.
                        if (double.IsNaN(val) || double.IsInfinity(val))
                        {
                            continue;
                        }
                        var ratio = yAxis.ConvertValueToRatio(val);
                        if (double.IsNaN(ratio) || double.IsInfinity(ratio))
                        {
                            continue;
                        }
                        var index = _candleDataHandler.GetIndexByDatetime(t1Data.time);
                        var index2 = _candleDataHandler.GetIndexByDatetime(t2Data.time);

                        var plotX1 = index * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                        var plotX2 = index2 * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                        // A missing start time starts at the left edge. A missing end time reaches
                        // the right edge only if the start was found, so a pair with both missing
                        // is computed from -1 and dropped by the Contains check.
                        if (index == -1)
                        {
                            plotX1 = plotArea.Left;
                        }

                        if (index2 == -1 && index != -1)
                        {
                            plotX2 = plotArea.Right;
                        }

                        var plotY = plotHeight * (1 - ratio) + plotArea.Top;

                        Point t1 = new Point(plotX1, plotY);
                        Point t2 = new Point(plotX2, plotY);

                        if (plotArea.Contains(t1) && plotArea.Contains(t2))
                        {
                            // In the pairwise form the priority flips: the item width is used
                            // first, and the series width only when the item's is not positive.
                            var colkey = string.IsNullOrWhiteSpace(t1Data.Color) ? series.color.ToString() : t1Data.Color;
                            var w = t1Data.width > 0 ? t1Data.width : series.width;
                            SetLineParams(lineParameters, colkey, w, dashStyle);
                            lineParameters[colkey].Lines.Add(new LinePoint(t1, t2));
                        }
                    }
                }

                foreach (var kv in lineParameters.Values)
                {
                    visual.ListLineParameter.Add(kv);
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawHorizontalLineVisual" }, ex);
            }

            return visual;
        }

        /// <summary>
        /// Keeps one LineParameter per color key. The key must be a string ColorTranslator.FromHtml
        /// accepts, such as a #RRGGBB hex; one it rejects throws to the caller's catch.
        /// </summary>
        public static void SetLineParams(Dictionary<string, LineParameter> lineParameters, string colorKey, double width, DashStyle dashStyle)
        {
            if (!lineParameters.ContainsKey(colorKey))
            {
                LineParameter parameter = new LineParameter();
                lineParameters[colorKey] = parameter;

                System.Drawing.Color color = ColorTranslator.FromHtml(colorKey);     //16进制颜色转换
                // Width and dash style are fixed when the key is first seen. Later calls with the
                // same key and a different width change nothing.
                parameter.LinePen = Theme.Pens.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B)), width, dashStyle);
            }
        }
        #endregion

        #region DrawSlopeStraightLine
        /// <summary>
        /// DrawSlopeStraightLine
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawSlopeStraightLine(SeriesListPoint series)
        {
            // Draws one sloped segment per item, from the item's bar and value toward a point a
            // fixed number of bars to the right. Lines are clipped at the last bar's center and
            // optionally extended to the top or bottom edge.
            StraightLineVisual visual = new StraightLineVisual();

            if (series.ListData.Count <= 0 || (series.ListData.Count > 0 && double.IsNaN(series.ListData[0].ListData[0])))
            {
                return visual;
            }

            if (series.ListData.Count > 0)
            {
                _isHasData = true;
            }

            var lineParameters = new Dictionary<string, LineParameter>();
            var lineStyle = series.CurrentDashStyle;
            var expand = series.Expand;
            var stickHorizontalOffset1 = series.StraightPrice1HorizontalOffset;
            var slope = series.Slope;

            // When an extension is requested and no offset is given, the second point defaults to
            // two bar steps to the right.
            if (stickHorizontalOffset1 == 0 && expand != 0)
            {
                stickHorizontalOffset1 = 2;
            }

            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotHeight = plotArea.Height;
                var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
                // plotX is the center of the last bar on the candle X axis. Lines are clipped
                // against a vertical at this X rather than at the plot's right edge.
                var dataRightIndex = _candleDataHandler.GetIndexByDatetime(_candleDataHandler.GetXAxis().get_last_DateTime());
                var plotX = dataRightIndex * (stickWidth + stickInterval)
                    + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                // Horizontal run from each start point to its second point. Example: offset 2,
                // stick 6 and interval 2 give 2 × 8 = 16 px.
                var interval = stickHorizontalOffset1 * (stickWidth + stickInterval);
                for (int i = 0; i < series.ListData.Count; i++)
                {
                    var t1Data = series.ListData[i];
                    var val = t1Data.ListData[0];
                    var index = _candleDataHandler.GetIndexByDatetime(t1Data.time);
                    var plotX1 = index * (stickWidth + stickInterval)
                                 + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    //不清楚index 为何 会 为 负数， 如果 为 负数 会显示到 plotArea 左边
                    if (index == -1)
                    {
                        plotX1 = plotArea.Left;
                    }
                    // Both Y values use ConvertValueToRatio with the extra NaN and true arguments.
                    // The slope is therefore a value change per interval: t2 lies interval pixels
                    // right of t1 and slope units higher in value.
                    var plotY1 = plotHeight * (1 - yAxis.ConvertValueToRatio(val, double.NaN, true)) + plotArea.Top;

                    Point t1 = new Point(plotX1, plotY1);

                    var plotX2 = t1.X + interval;
                    var plotY2 = plotHeight * (1 - yAxis.ConvertValueToRatio(val + slope, double.NaN, true)) + plotArea.Top;
                    Point t2 = new Point(plotX2, plotY2);

                    // Items whose start, or unclipped end, lies exactly on the last bar's center
                    // are skipped.
                    if (t2.X == plotX || t1.X == plotX)
                    {
                        //画线的终点跟球起始线同个位置
                        continue;
                    }

                    Point t3;
                    // An end past the last bar is pulled back to the crossing with the vertical at
                    // plotX. An end left of the plot is pulled to the left edge.
                    if (t2.X > plotX)
                    {
                        var p1 = new Point(plotX, plotArea.TopRight.Y);
                        var p2 = new Point(plotX, plotArea.BottomRight.Y);
                        if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, p1, p2, out t3))
                        {
                            t2 = t3;
                        }
                    }
                    else
                    {
                        if (t2.X < plotArea.TopLeft.X)
                        {
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.TopLeft, plotArea.BottomLeft, out t3))
                            {
                                t2 = t3;
                            }
                        }
                    }
                    if (expand != 0)
                    {

                        // screenSlope is Y pixels per X pixel between the unclipped points, and it
                        // is set to 1 when the run is zero to avoid dividing by zero. A positive
                        // value means the line falls to the right on screen.
                        var screenSlope = ((plotX2 - plotX1) == 0 ? 1 : ((plotY2 - plotY1) / (plotX2 - plotX1)));
                        var p1 = t1;
                        var p2 = t2;
                        var p3 = plotArea.TopLeft;
                        var p4 = new Point(plotX, plotArea.TopRight.Y);
                        // expand 3 extends both ways. t1 becomes the crossing with the top edge,
                        // which runs from the left edge to plotX, and t2 the crossing with the
                        // bottom edge. Each is moved to the plotX vertical or the left edge when
                        // that crossing lies outside the span.
                        if (expand == 3)
                        {
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                            {
                                t1 = t3;
                                if (t1.X > plotX)
                                {
                                    p3 = new Point(plotX, plotArea.TopRight.Y);
                                    p4 = new Point(plotX, plotArea.BottomRight.Y);
                                    if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                    {
                                        t1 = t3;
                                    }
                                }
                                else if (t1.X < plotArea.TopLeft.X)
                                {
                                    p3 = plotArea.TopLeft;
                                    p4 = plotArea.BottomLeft;
                                    if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                    {
                                        t1 = t3;
                                    }
                                }
                            }
                            p3 = plotArea.BottomLeft;
                            p4 = new Point(plotX, plotArea.BottomRight.Y);
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                            {
                                t2 = t3;
                                if (t2.X > plotX)
                                {
                                    p3 = new Point(plotX, plotArea.TopRight.Y);
                                    p4 = new Point(plotX, plotArea.BottomRight.Y);
                                    if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                    {
                                        t2 = t3;
                                    }
                                }
                                else if (t2.X < plotArea.TopLeft.X)
                                {
                                    p3 = plotArea.TopLeft;
                                    p4 = plotArea.BottomLeft;
                                    if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                    {
                                        t2 = t3;
                                    }
                                }
                            }
                            //横着延伸到边界
                            if (screenSlope == 0)
                            {
                                t1 = new Point(plotArea.TopLeft.X, t1.Y);
                                t2 = new Point(plotX, t1.Y);
                            }
                        }
                        else
                        {
                            // The target edge is the one the line meets when followed in the
                            // chosen direction. Going left, a line that rises to the right
                            // (negative screenSlope) meets the bottom edge; going right, it meets
                            // the top edge. Lines that fall to the right are the reverse.
                            if ((int)ExpandLineDirection.LEFT_DIRECTION == expand)
                            {
                                if (screenSlope < 0)
                                {
                                    p3 = plotArea.BottomLeft;
                                    p4 = new Point(plotX, plotArea.BottomRight.Y);
                                }
                                else
                                {
                                    p3 = plotArea.TopLeft;
                                    p4 = new Point(plotX, plotArea.TopRight.Y);
                                }
                            }
                            else if ((int)ExpandLineDirection.RIGHT_DIRECTION == expand)
                            {
                                if (screenSlope < 0)
                                {
                                    p3 = plotArea.TopLeft;
                                    p4 = new Point(plotX, plotArea.TopRight.Y);
                                }
                                else
                                {
                                    p3 = plotArea.BottomLeft;
                                    p4 = new Point(plotX, plotArea.BottomRight.Y);
                                }
                            }
                            // On a crossing, only t2 moves, and it is clamped to the plotX
                            // vertical or the left edge when it lands outside them. With no
                            // crossing, a flat line runs to the left edge or to plotX, depending
                            // on the direction.
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                            {
                                t2 = t3;
                                if (t3.X > plotX)
                                {
                                    p3 = new Point(plotX, plotArea.TopRight.Y);
                                    p4 = new Point(plotX, plotArea.BottomRight.Y);
                                    if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                    {
                                        t2 = t3;
                                    }
                                }
                                else if (t3.X < plotArea.TopLeft.X)
                                {
                                    p3 = plotArea.TopLeft;
                                    p4 = plotArea.BottomLeft;
                                    if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                    {
                                        t2 = t3;
                                    }
                                }
                            }
                            else
                            {
                                if (screenSlope == 0)
                                {
                                    if (expand == (int)ExpandLineDirection.LEFT_DIRECTION)
                                    {
                                        t2 = new Point(plotArea.TopLeft.X, t1.Y);
                                    }
                                    else if (expand == (int)ExpandLineDirection.RIGHT_DIRECTION)
                                    {
                                        t2 = new Point(plotX, t1.Y);
                                    }
                                }
                            }
                        }
                    }
                    // The pen is registered by the item's color before the Contains test, so the
                    // first item of each color sets its width and dash.
                    SetLineParams(lineParameters, t1Data.Color, t1Data.width, lineStyle);

                    if (plotArea.Contains(t1) && plotArea.Contains(t2))
                    {
                        lineParameters[t1Data.Color].Lines.Add(new LinePoint(t1, t2));
                    }
                }

                foreach (var pair in lineParameters)
                {
                    visual.ListLineParameter.Add(pair.Value);
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawSlopeStraightLine" }, ex);
            }

            return visual;
        }
        #endregion

        #region DrawSlopeStraightLine_Type2
        /// <summary>
        /// 用途不同,后续可能会改动，不适合全部使用
        /// 这里主要修改以第一个的点的坐标为基础,求斜率和另一个点的坐标线，向2个水平方向
        /// </summary>
        /// <param name="series">SeriesListPoint</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawSlopeStraightLine_Type2(SeriesListPoint series)
        {
            // Draws one line per item from the item's bar and value with a slope over a fixed
            // spacing. The expand value picks which side the second point lies on, and the line is
            // clipped between the left edge and the last bar.
            StraightLineVisual visual = new StraightLineVisual();

            if (series.ListData.Count <= 0 || (series.ListData.Count > 0 && double.IsNaN(series.ListData[0].ListData[0])))
            {
                return visual;
            }

            if (series.ListData.Count > 0)
            {
                _isHasData = true;
            }

            var lineParameters = new Dictionary<string, LineParameter>();
            var lineStyle = series.CurrentDashStyle;
            var expand = series.Expand;
            var stickHorizontalOffset1 = series.StraightPrice1HorizontalOffset;
            var slope = series.Slope;
            // expand 1 negates the slope, and below it also puts the second point to the left of
            // the first. The slope therefore keeps its on-screen sense when mirrored.
            if (expand == 1)
            {
                slope = -slope;
            }


            // A missing or non-positive offset falls back to two bar steps; the original offset is
            // still checked later to decide on extension.
            var offsetSlip = stickHorizontalOffset1;
            if (stickHorizontalOffset1 <= 0)
            {
                offsetSlip = 2;
            }

            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotHeight = plotArea.Height;
                var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
                var dataRightIndex = _candleDataHandler.GetIndexByDatetime(_candleDataHandler.GetXAxis().get_last_DateTime());
                // 画线起始点， 最右边K线的中间
                var plotX = dataRightIndex * (stickWidth + stickInterval)
                    + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;

                // 斜率画线结束点， 固定是离起始点一个间距
                var interval =  offsetSlip * (stickWidth + stickInterval);

                // 起始垂直线
                Point leftHorizontalLinePoint = new Point(plotX, plotArea.TopRight.Y);
                // These two points define the vertical through the last bar's center, from top to
                // bottom, used for all right-side clipping below.
                Point RightHorizontalLinePoint = new Point(plotX, plotArea.BottomRight.Y);

                for (int i = 0; i < series.ListData.Count; i++)
                {
                    var t1Data = series.ListData[i];
                    var val = t1Data.ListData[0];
                    var index = _candleDataHandler.GetIndexByDatetime(t1Data.time);
                    var plotX1 = index * (stickWidth + stickInterval)
                                 + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    if (index == -1)
                    {
                        plotX1 = plotArea.Left;
                    }

                    var plotY1 = plotHeight * (1 - yAxis.ConvertValueToRatio(val)) + plotArea.Top;

                    Point t1 = new Point(plotX1, plotY1);
                    //恒量是线离起始点的距离 t1.X - 恒量 , t1.X + 恒量
                    var plotX2 = t1.X + interval;
                    // expand 1 puts the end interval pixels to the left. expand 2 moves the start
                    // interval pixels left while the end stays interval pixels right of the
                    // original start. Example: interval 16 and start X 100 give t1 at 84 and t2 at
                    // 116.
                    if (expand == 1)
                    {
                        plotX2 = t1.X - interval;
                    }
                    else if (expand == 2) // 靠左坐标往左
                    {
                        t1.X -= interval;
                    }

                    // This Y uses the single-argument ConvertValueToRatio, unlike
                    // DrawSlopeStraightLine.
                    var plotY2 = plotHeight * (1 - yAxis.ConvertValueToRatio(val + slope)) + plotArea.Top;
                    // 后面根据斜率计算直线如果 有效
                    if (plotY2 != plotArea.Top && plotY2 != plotArea.Bottom)
                    {

                        Point t2 = new Point(plotX2, plotY2);

                        Point t3;

                        // Both ends are clipped to the span between the left edge and the last
                        // bar's vertical, using the crossing of the line through t1 and t2.
                        if (t1.X > plotX)
                        {
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, leftHorizontalLinePoint,
                                RightHorizontalLinePoint, out t3))
                            {
                                t1 = t3;
                            }
                        }
                        else
                        {
                            if (t1.X < plotArea.TopLeft.X)
                            {
                                if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.TopLeft, plotArea.BottomLeft, out t3))
                                {
                                    t1 = t3;
                                }
                            }
                        }
                        if (t2.X > plotX)
                        {
                            if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, leftHorizontalLinePoint,
                                RightHorizontalLinePoint, out t3))
                            {
                                t2 = t3;
                            }
                        }
                        else
                        {
                            if (t2.X < plotArea.TopLeft.X)
                            {
                                if (CoordinatesHelper.TryGetTwoLineInteractionPoint(t1, t2, plotArea.TopLeft, plotArea.BottomLeft, out t3))
                                {
                                    t2 = t3;
                                }
                            }
                        }
                        // Extension applies only when no positive offset was given, meaning the
                        // default spacing is in use.
                        if (stickHorizontalOffset1 <= 0)
                        {
                            // Same rule as DrawSlopeStraightLine: Y pixels per X pixel, 1 for a
                            // zero run, positive when falling to the right.
                            var screenSlope = ((plotX2 - plotX1) == 0 ? 1 : ((plotY2 - plotY1) / (plotX2 - plotX1)));
                            var p1 = t1;
                            var p2 = t2;
                            // 默认情况 这里最后扩展到水平线终点， expand 等于 1时候， 左边， 等于2 是右边
                            var p3 = plotArea.TopLeft;
                            var p4 = new Point(plotX, plotArea.TopRight.Y);
                            // 删除竖线（）
                            if (screenSlope == 0)
                            {
                                p3 = plotArea.TopLeft;
                                p4 = plotArea.BottomLeft;
                            }

                            //修改 t1 点的坐标
                            if (expand == (int)ExpandLineDirection.LEFT_DIRECTION
                                || expand == (int)ExpandLineDirection.RIGHT_DIRECTION)
                            {
                                if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                {
                                    t1 = t3;
                                    if (t1.X > plotX)
                                    {
                                        p3 = new Point(plotX, plotArea.TopRight.Y);
                                        p4 = new Point(plotX, plotArea.BottomRight.Y);
                                        if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                        {
                                            t1 = t3;
                                        }
                                    }
                                    else if (t1.X < plotArea.TopLeft.X)
                                    {
                                        p3 = plotArea.TopLeft;
                                        p4 = plotArea.BottomLeft;
                                        if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                        {
                                            t1 = t3;
                                        }
                                    }
                                }
                            }

                            p3 = plotArea.BottomLeft;
                            p4 = new Point(plotX, plotArea.BottomRight.Y);
                            // 删除竖线（）
                            if (screenSlope == 0)
                            {
                                p3 = new Point(plotX, plotArea.TopRight.Y);
                                p4 = new Point(plotX, plotArea.BottomRight.Y);
                            }

                            // 计算最终交点
                            if (expand == 0
                                || expand == (int)ExpandLineDirection.RIGHT_DIRECTION)
                            {
                                if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                {
                                    t2 = t3;
                                    if (t2.X > plotX)
                                    {
                                        p3 = new Point(plotX, plotArea.TopRight.Y);
                                        p4 = new Point(plotX, plotArea.BottomRight.Y);
                                        if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                        {
                                            t2 = t3;
                                        }
                                    }
                                    else if (t2.X < plotArea.TopLeft.X)
                                    {
                                        p3 = plotArea.TopLeft;
                                        p4 = plotArea.BottomLeft;
                                        if (CoordinatesHelper.TryGetTwoLineInteractionPoint(p1, p2, p3, p4, out t3))
                                        {
                                            t2 = t3;
                                        }
                                    }
                                }
                            }
                        }

                        if (plotArea.Contains(t1) && plotArea.Contains(t2))
                        {
                            SetLineParams(lineParameters, t1Data.Color, t1Data.width, lineStyle);

                            if (plotArea.Contains(t1) && plotArea.Contains(t2))
                            {
                                lineParameters[t1Data.Color].Lines.Add(new LinePoint(t1, t2));
                            }
                        }
                    }
                }

                foreach (var pair in lineParameters)
                {
                    visual.ListLineParameter.Add(pair.Value);
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawSlopeStraightLine_Type2" }, ex);
            }

            return visual;
        }
        #endregion


        #region DrawRectBackground
        /// <summary>
        ///  DrawRectBackground
        /// </summary>
        /// <param name="line">line</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawRectBackground(SeriesListPoint line)
        {

            // Fills either one gradient rectangle over the whole plot or one solid band per item
            // at that item's bar.
            var visual = new RectVisual();
            var gradientColor1 = line.GradientColor1;//渐变色的颜色
            var gradientColor2 = line.GradientColor2;//渐变色的颜色
            var gradientDirection = line.GradientDirection;//渐变色的方向

            // A second gradient color other than the default switches to the single full-plot
            // gradient.
            var checkLastIndex = gradientColor2 != default(Color);
            var plotArea = _plotAreaData.GetPlotArea();
            var plotHeight = plotArea.Height;
            var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;

            // The band brush is built by parsing the first color's string form back through
            // ColorTranslator.
            var bandColor = ColorTranslator.FromHtml(gradientColor1.ToString());     //16进制颜色转换
            var brush = Factory.CreateFrozenSolidColorBrush(Color.FromArgb(bandColor.A, bandColor.R, bandColor.G, bandColor.B));

            if (checkLastIndex && line.ListData.Count > 0)
            {
                RectParameter param = new RectParameter();
                var p1 = plotArea.TopLeft;
                var p2 = plotArea.BottomRight;
                // The gradient extends past the plot's right edge by RightTagWidth, so it covers
                // the right tag strip as well.
                p2.X += _plotAreaData.RightTagWidth;
                LinearGradientBrush gradientBrush;
                // Direction 0 runs the gradient left to right and any other value top to bottom,
                // in brush-relative coordinates. The 0.6 opacity lets the chart show through.
                if (gradientDirection == 0)
                {
                    gradientBrush = new LinearGradientBrush(gradientColor1, gradientColor2, new Point(0, 0.5), new Point(1, 0.5));
                }
                else
                {
                    gradientBrush = new LinearGradientBrush(gradientColor1, gradientColor2, new Point(0.5, 0), new Point(0.5, 1));
                }
                gradientBrush.Opacity = 0.6;
                param.brush = gradientBrush;
                param.rect = new Rect(p1, p2);
                visual.rectParamter.Add(param);
            }
            else
            {
                foreach (var item in line.ListData)
                {

                    RectParameter param = new RectParameter();
                    var index = _candleDataHandler.GetIndexByDatetime(item.time);
                    // Each band is centered on its bar, one stick wide and full plot height.
                    // Example: X 41 with stick 6 spans 38–44. A time that is not found centers the
                    // band on the left edge, and bands are added without a Contains check.
                    var plotX = index * (stickWidth + stickInterval)
                                  + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    if (index == -1)
                    {
                        plotX = plotArea.Left;
                    }

                    var plotY = plotArea.Top;
                    Point p1 = new Point(plotX, plotY);
                    p1.X -= stickWidth / 2;
                    Point p2 = new Point(plotX, plotY);
                    p2.Y += plotHeight;
                    p2.X += stickWidth / 2;
                    param.rect = new Rect(p1, p2);
                    param.brush = brush;
                    visual.rectParamter.Add(param);
                }
            }

            return visual;
        }
        #endregion

        #region DrawVertLineVisual
        /// <summary>
        /// DrawVertLineVisual
        /// </summary>
        /// <param name="series">series</param>
        /// <returns>Drawing visual</returns>
        public IPaintDrawingVisual DrawVertLineVisual(SeriesListPoint series)
        {
            // Draws lines running from the top edge to the bottom edge of the plot. Each pair of
            // items gives the X at the top and the X at the bottom.
            StraightLineVisual visual = new StraightLineVisual();

            if (series.ListData.Count <= 0 || (series.ListData.Count > 0 && double.IsNaN(series.ListData[0].ListData[0])))
            {
                return visual;
            }

            if (series.ListData.Count > 0)
            {
                _isHasData = true;
            }

            var lineParameters = new Dictionary<string, LineParameter>();
            var lineStyle = series.CurrentDashStyle;
            try
            {
                var plotArea = _plotAreaData.GetPlotArea();
                var plotHeight = plotArea.Height;
                var stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                var stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                var leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                var yAxis = _isMainIndicator ? _candleDataHandler.GetYAxis() : _yAxisHandler.GetYAxis();
                double min, max;
                yAxis.GetRange(out min, out max);
                var range = series.ListData.Count;
                for (var i = 0; i + 1 < range; i += 2)
                {
                    var t1Data = series.ListData[i];
                    var t2Data = series.ListData[i + 1];

                    // Only item times set positions; values play no part beyond the first item's
                    // NaN check. If both items fall on the same bar the line is vertical,
                    // otherwise it slants.
                    var index = _candleDataHandler.GetIndexByDatetime(t1Data.time);
                    var plotX1 = index * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    if (index == -1)
                    {
                        plotX1 = plotArea.Left;
                    }

                    var plotY1 = plotArea.Top;

                    var index2 = _candleDataHandler.GetIndexByDatetime(t2Data.time);
                    var plotX2 = index2 * (stickWidth + stickInterval) + leftDefaultMargin + plotArea.Left + 0.5 * stickWidth;
                    // A missing end time puts the bottom end at the right edge, while a missing
                    // start time puts the top end at the left edge.
                    if (index2 == -1)
                    {
                        plotX2 = plotArea.Right;
                    }

                    var plotY2 = plotHeight + plotArea.Top;

                    Point t1 = new Point(plotX1, plotY1);
                    Point t2 = new Point(plotX2, plotY2);

                    // The pen is registered by the first item's color; the Contains test then
                    // keeps only lines whose ends lie within the plot's width.
                    SetLineParams(lineParameters, t1Data.Color, t1Data.width, lineStyle);

                    if (plotArea.Contains(t1) && plotArea.Contains(t2))
                    {
                        lineParameters[t1Data.Color].Lines.Add(new LinePoint(t1, t2));
                    }
                }

                foreach (var pair in lineParameters)
                {
                    visual.ListLineParameter.Add(pair.Value);
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "CandleFormulaDataHandler", Business = "DrawVertLineVisual" }, ex);
            }

            return visual;
        }
        #endregion

        #region ArrowBuySellType
        /// <summary>
        /// Kind of arrow drawn for a strategy point
        /// </summary>
        private enum ArrowBuySellType
        {
            /// <summary>
            /// DrawStrategyPoint uses Buy and Sell for close orders and DownLine for every other
            /// item. GetArrowParameter has explicit branches for Buy, UpLine and DownLine, and Sell
            /// falls to its default branch.
            /// </summary>
            Buy = 0,
            Sell = 1,
            UpLine = 2,
            DownLine = 3,
        }
        #endregion
    }
}
