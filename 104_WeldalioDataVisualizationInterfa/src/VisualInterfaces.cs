using System.Collections.Generic;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Where a chart canvas files a visual: main visuals are redrawn on each replot, title visuals
    /// on each title replot, draw-line visuals are kept apart for the draw-line tools.
    /// </summary>
    public enum VisualType
    {
        MainVisual,
        TitleInfoVisual,
        DrawLineVisual,
        // Named by 063's chart components (a canvas adds
        // them and files them in no replot list).
        ImageVisual,
        AuxiiaryTextVisual,
        RELATE_YAXIS,
        KLineTargetVisual,
        // 063's time-locate shadow adds its rectangle so.
        Rectangle,
        // 063's interval statistics add their range rectangle so.
        IntervalStatitistic,
        // 063's delegate detail adds its order-volume bars so.
        Other,
        // 063's underlying-stock and valuation lines add their lines so.
        Grid,
        // 063's trend order line names the chart's own visuals so (an alias).
        chartObject = MainVisual,
        // 063's position line, trade condition line and quick-trade icon add their visuals so and draw them themselves
        // (aliases; no replot list, as the delegate detail's bars; the icon is an image).
        INTERNAL_CHART_ADD_ON = Other,
        KLine = Other,
        TwoPartsRightScrollInMainArea = ImageVisual,
        // 063's resting-order line adds its visuals so and draws them itself (an alias, as INTERNAL_CHART_ADD_ON).
        Custom = Other,
        // 063's measuring tool adds its graphic to the candle chart's draw-line layer so (an alias).
        DrawlineInKLine = DrawLineVisual,
    }

    /// <summary>
    /// Polyline series drawn from one or more polyline parameters; the tag names the line so a
    /// canvas can place other visuals relative to it.
    /// </summary>
    public interface IPolyLineVisual : IPaintDrawingVisual
    {
        List<PolylineParameter> listParameter { get; set; }

        string PolyLineTagName { get; set; }
    }

    /// <summary>
    /// Columns (volume bars, candle columns) drawn from one column parameter.
    /// </summary>
    public interface IColumnVisual : IPaintDrawingVisual
    {
        CandleColumnLineParameter columnParameter { get; set; }
    }

    /// <summary>
    /// Straight lines drawn from a list of line parameters.
    /// </summary>
    public interface IStraightLineVisual : IPaintDrawingVisual
    {
        List<LineParameter> ListLineParameter { get; set; }
    }

    /// <summary>
    /// Texts placed at chart points.
    /// </summary>
    public interface IFormattedTextVisual : IPaintDrawingVisual
    {
        FormattedTextDataSet DataParameter { get; set; }
    }

    /// <summary>
    /// Filled rectangles.
    /// </summary>
    public interface IRectVisual : IPaintDrawingVisual
    {
        List<RectParameter> rectParamter { get; set; }
        // 063's candle time belt reads the list under this name.
        List<RectParameter> RectParamter { get; }
    }

    /// <summary>
    /// Filled polygons.
    /// </summary>
    public interface IPolygonVisual : IPaintDrawingVisual
    {
        PolygonDataSet DataParameter { get; set; }
    }

    /// <summary>
    /// Vector icons placed at chart points.
    /// </summary>
    public interface ISvgVisual : IPaintDrawingVisual
    {
        List<SvgParameter> svgParameters { get; set; }
    }

    /// <summary>
    /// Texts drawn inside rectangles.
    /// </summary>
    public interface IRectFormattedTextVisual : IPaintDrawingVisual
    {
        Dictionary<RectParameter, FormattedTextPoint> RectFormattedTextParameter { get; set; }
    }
}
