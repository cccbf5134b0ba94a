/*
 * Draws a fan of rays from the start point: one main ray through the end point, plus one ray for
 * each checked scale in LineConfigs. A scaled ray aims at the end X with its Y moved toward the
 * start height by that fraction of the start-to-end height. Every Draw clears and rebuilds
 * _speedLinePoints and _speedTaggingPoints in UpdateCheckedLineProperty, then shades the wedges
 * between neighbouring rays, draws the rays, and adds labels and an angle readout when
 * IsShowTextMark is true. Each ray is clipped to the plot area with
 * DrawlineUtil.GetSeglineByTwoPoints, and the wedge fills pass through plot-area corners so they
 * stay inside that rectangle. Contains reads _speedLinePoints, so hit testing follows whatever the
 * last Draw produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsSpeedResistance : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Chains with two default points at (0,0); Contains treats a start at the origin as a line
        /// that was never dragged out.
        /// </summary>
        public GraphicsSpeedResistance() : this(new Point(), new Point()) { }

        public override int ID { get; } = 81;

        public override string Name { get; } = "速阻线";

        /// <summary>
        /// Maps a label position to its text. Keying by point means two labels that land on the
        /// same pixel collapse to the first one added.
        /// </summary>
        private Dictionary<Point, string> _speedTaggingPoints = new Dictionary<Point, string>();
        /// <summary>
        /// Rebuilt on each Draw: an entry with Scale -1 for the main ray, then one entry per
        /// checked config, sorted by Scale so that list neighbours bound each shaded wedge.
        /// </summary>
        private List<LinePropertyConfig> _speedLinePoints = new List<LinePropertyConfig>();
        /// <summary>
        /// Pixel offset that pushes labels to the right of the point they annotate and above or
        /// below it.
        /// </summary>
        private const int _speedLinePointOffset = 10;

        /// <summary>
        /// Copies brush, opacity, thickness, scale configs and the text-mark flag from the shared
        /// SpeedResistance defaults in NewLinePropertyManger.
        /// </summary>
        public GraphicsSpeedResistance(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineThickness;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LinePropertyConfigs, new SpeedResistance());
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.IsShowTextMark;
        }

        /// <summary>
        /// Builds a fresh SpeedResistance, initialises its configs and hands them to
        /// SetDefaultValue with a null second argument, instead of the configs read from
        /// NewLinePropertyManger that the constructor uses.
        /// </summary>
        public void ResetDefaultValue()
        {
            var svd = new SpeedResistance();
            svd.InitLinePropertyConfigs();
            SetDefaultValue(svd.LinePropertyConfigs, null);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Nothing is drawn, and nothing in _speedLinePoints is refreshed, when the line is
            // reported out of the visible area.
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
                return;

            var brush = GetBrush();
            // The main ray uses the configured dash style; the scaled rays use a dash-dot pen one
            // unit thicker.
            var pen = Pens.CreateFrozenPen(brush, LineThickness, ChartConfigManager.GetDashStyle(DashLineType));
            var dotPen = Pens.CreateFrozenPen(brush, LineThickness + 1, DashStyles.DashDot);

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
    
            var updatedLineStart = _lineStart;
            var updatedLineEnd = _lineEnd;
            // Clips the main line to the plot rectangle; the ref points receive the visible
            // segment's ends.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _lineStart, _lineEnd, ref updatedLineStart, ref updatedLineEnd);

            Point updatedFirstLinePoint;
            // Picks the far end of the main ray. When the line is drawn leftwards (end X left of
            // start X) the clipped start is used, otherwise the clipped end; every ray runs from
            // _lineStart to such a far point.
            if (_lineEnd.X < _lineStart.X)
            {
                updatedFirstLinePoint = updatedLineStart; 
            }
            else
            {
                updatedFirstLinePoint = updatedLineEnd;
            }

            // Seeds the list with the main ray at Scale -1, so after sorting it comes before any
            // scale greater than -1.
            _speedLinePoints.Clear();
            _speedLinePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Scale = -1,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = updatedFirstLinePoint,
                Opacity = 0
            });
            
            // Must run before DrawBackground and DrawLine. It appends the scaled rays to
            // _speedLinePoints and writes each checked config's FirstPoint, which both of those
            // read.
            UpdateCheckedLineProperty(plotArea);

            // Fills are painted first so that the rays and text drawn afterwards sit on top of
            // them.
            DrawBackground(drawingContext);

            // The main ray starts at the unclipped start point and ends at the clipped far point.
            drawingContext.DrawLine(pen, _lineStart, updatedFirstLinePoint);
            DrawLine(dotPen, drawingContext);

            if (IsShowTextMark != null)
            {
                if (IsShowTextMark.Value)
                {

                    // Draws the "0.000" label at the main ray's end and one label per distinct
                    // scaled-ray position, each in the line's own brush.
                    foreach (var item in _speedTaggingPoints)
                    {
                        var formatText = ChartHelpers.GetFormattedText(item.Value, brush, Theme.Fonts[FontKeys.Smallest]);
                        Point point = new Point(item.Key.X, item.Key.Y);
                        drawingContext.DrawText(formatText, point);
                    }

                    DrawSpeedAngleText(drawingContext);
                }
            }

              
           
            //多点坐标的绘制
            DrawSpeedMultiKeyPointIndex(drawingContext, brush);
           
            base.Draw(drawingContext);
        }

        /// <summary>
        /// A hit on any ray from _lineStart to an entry's FirstPoint counts, including the main
        /// ray. The test uses the wider _hitTestPen, so points near a ray also register.
        /// </summary>
        public override bool Contains(Point point)
        {
            //非法的画线（没有拖动成线）
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;

            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
                return false;

            foreach (var item in _speedLinePoints)
            {
                // One shared _lineGeometry is reused, with its endpoints overwritten for each ray
                // before the stroke test.
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = item.FirstPoint;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws only checked configs, to the FirstPoint that UpdateCheckedLineProperty set earlier
        /// in the same Draw.
        /// </summary>
        private void DrawLine(Pen pen, DrawingContext drawingContext)
        {
            foreach (var conf in LineConfigs)
            {
                if (conf.IsChecked)
                {
                    drawingContext.DrawLine(pen, _lineStart, conf.FirstPoint);
                }
            }
        }

        /// <summary>
        /// Writes the main line's slope angle as a whole number of degrees from 0 to 90, ignoring
        /// direction. The label goes 60px left of the start when the line heads right and at the
        /// start X when it heads left. It sits 25px above the start when the end is higher on
        /// screen or level, and 10px below when the end is lower.
        /// </summary>
        private void DrawSpeedAngleText(DrawingContext drawingContext)
        {

            double angle;
            Point point = new Point();
            // A vertical line is given 90° directly, which also avoids dividing by a zero X
            // difference.
            if (_lineEnd.X == _lineStart.X)
            {
                angle = 90;
                if (_lineEnd.Y < _lineStart.Y)
                {
                    point = new Point(_lineStart.X - 30, _lineStart.Y + 10);
                }
                else
                {
                    point = new Point(_lineStart.X - 30, _lineStart.Y - 25);
                }
                
            }
            else
            {
                // Example: start (100,200), end (200,100) gives atan(|-100/100|) = 45°. The end is
                // up and to the right, so the label is placed at (40,175).
                angle = Math.Atan(Math.Abs((_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X))) / Math.PI * 180;

                if (_lineEnd.Y <= _lineStart.Y && _lineEnd.X > _lineStart.X)
                {
                    point = new Point(_lineStart.X - 60, _lineStart.Y - 25);
                }

                if (_lineEnd.Y > _lineStart.Y && _lineEnd.X > _lineStart.X)
                {
                    point = new Point(_lineStart.X - 60, _lineStart.Y + 10);
                }

                if (_lineEnd.Y <= _lineStart.Y && _lineEnd.X < _lineStart.X)
                {
                    point = new Point(_lineStart.X, _lineStart.Y - 25);
                }

                if (_lineEnd.Y > _lineStart.Y && _lineEnd.X < _lineStart.X)
                {
                    point = new Point(_lineStart.X, _lineStart.Y + 10);
                }
            }


            FormattedText formattedAngle = ChartHelpers.GetFormattedText("角度∠：" + angle.ToString("F0") + "°", Theme.Brushes[BrushKeys.C1],
                                       Theme.Fonts[FontKeys.Smaller]);
            drawingContext.DrawText(formattedAngle, point);
        }

   
        
        /// <summary>
        /// For each adjacent pair in the sorted _speedLinePoints, builds a closed polygon from
        /// _lineStart to the earlier ray's far point, then through any plot-area corners lying
        /// between the two far points, then to the later ray's far point and back. The polygon is
        /// filled with the later entry's brush and opacity.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext)
        {

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            for (int i = 1; i < _speedLinePoints.Count; i++)
            {
                // Pairs whose scales differ by under 0.01, such as 0.5 and 0.505, are skipped, so
                // no fill is drawn between them.
                if (Math.Abs(_speedLinePoints[i - 1].Scale - _speedLinePoints[i].Scale) < 0.01)
                {
                    continue;
                }

                StreamGeometry polygonGeometry = new StreamGeometry();
                using (StreamGeometryContext polygonGeometryContext = polygonGeometry.Open())
                {
                    // The figure starts at the fan origin and is filled and closed.
                    polygonGeometryContext.BeginFigure(_lineStart, true, true);
                    polygonGeometryContext.LineTo(_speedLinePoints[i - 1].FirstPoint, true, false);

                    // Far points right of the origin route through the right-hand corners;
                    // otherwise the mirrored left-hand branch below is used.
                    if (_speedLinePoints[i - 1].FirstPoint.X > _lineStart.X)
                    {
                        // Decides whether the earlier far point is above the origin. A point level
                        // with the origin counts as above when entry 0, the lowest scale, is above
                        // the origin.
                        if (_speedLinePoints[i - 1].FirstPoint.Y < _lineStart.Y || (_speedLinePoints[i - 1].FirstPoint.Y == _lineStart.Y && _speedLinePoints[0].FirstPoint.Y < _lineStart.Y))
                        {
                            // On the top edge: if the next far point is also on the top edge, one
                            // straight segment is enough. Otherwise the path turns at TopRight,
                            // and also at BottomRight unless the next point lies on the right
                            // edge.
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Top)
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Right)
                                    {
                                        polygonGeometryContext.LineTo(plotArea.TopRight, true, false);
                                    }
                                    else
                                    {
                                        polygonGeometryContext.LineTo(plotArea.TopRight, true, false);
                                        polygonGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }
                                   
                                    polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }   

                            }
                            else
                            {               
                                // The earlier far point is on the right edge. The path inserts the
                                // corner of whichever top or bottom edge the next far point lands
                                // on, so the outline follows the plot border.
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    polygonGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    polygonGeometryContext.LineTo(plotArea.TopRight, true, false);
                                }
                                polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                           
                        }
                        else
                        {
                            // Mirror of the branch above for far points below the origin, starting
                            // from the bottom edge.
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Right)
                                    {
                                        polygonGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    else
                                    {
                                        polygonGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                        polygonGeometryContext.LineTo(plotArea.TopRight, true, false);
                                    }
                                    polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {

                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    polygonGeometryContext.LineTo(plotArea.TopRight, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    polygonGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                }
                                polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                    }
                    else
                    {
                        // Same logic as the right-hand side, using TopLeft and BottomLeft for rays
                        // that head leftwards.
                        if (_speedLinePoints[i - 1].FirstPoint.Y < _lineStart.Y || (_speedLinePoints[i - 1].FirstPoint.Y == _lineStart.Y && _speedLinePoints[0].FirstPoint.Y < _lineStart.Y))
                        {
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Top)
                            {

                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Left)
                                    {
                                        polygonGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    else
                                    {
                                        polygonGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                        polygonGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {  
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    polygonGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    polygonGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                }
                                polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);

                                
                            }
                         
                        }
                        else
                        {
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Left)
                                    {
                                        polygonGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    else
                                    {
                                        polygonGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                        polygonGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }

                            }
                            else
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    polygonGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    polygonGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                }
                                polygonGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                       
                    }

                    // Returns to the origin so the wedge is a closed triangle or polygon.
                    polygonGeometryContext.LineTo(_lineStart, true, false);
                    polygonGeometryContext.Close();
                }
                // A band's colour comes from its upper-scale entry i, so entry 0's brush is never
                // used as a fill.
                Brush brush = SolidColorBrushes.MakeOpacityBrush(_speedLinePoints[i].Brushkey, _speedLinePoints[i].Opacity);
                drawingContext.DrawGeometry(brush, null, polygonGeometry);
            }
        }

        /// <summary>
        /// Clears the labels, adds "0.000" 10px right of and 6px above _lineEnd, then derives each
        /// checked ray. With yDistance = (end.Y - start.Y) * Scale, the target is (end.X, end.Y -
        /// yDistance). Example: start (100,300), end (200,200), Scale 0.5 gives yDistance -50 and
        /// target (200,250), halfway between the two heights; Scale 1 gives (200,300), a level ray.
        /// </summary>
        private void UpdateCheckedLineProperty(Rect plotArea)
        {
            
            _speedTaggingPoints.Clear();
            _speedTaggingPoints.Add(new Point(_lineEnd.X + _speedLinePointOffset, _lineEnd.Y - 6), "0.000");

            foreach (var item in LineConfigs)
            {
                //判断是否是选中的线  计算出每条线的坐标
                if (item.IsChecked)
                {
                    var yDistance = (_lineEnd.Y - _lineStart.Y) * item.Scale;
                    var updatedLineStart = _lineStart;
                    var updatedLineEnd = new Point(_lineEnd.X, _lineEnd.Y - yDistance);
                    // Clips the scaled ray to the plot area, just as the main ray is clipped in
                    // Draw.
                    DrawlineUtil.GetSeglineByTwoPoints(plotArea, _lineStart, new Point(_lineEnd.X, _lineEnd.Y - yDistance), ref updatedLineStart, ref updatedLineEnd);
                    Point taggingpoint;
                    // Uses the same leftward/rightward rule as Draw to choose which clipped end is
                    // the far point.
                    if (_lineEnd.X < _lineStart.X)
                    {
                        _speedLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = item.Index,
                            Scale = item.Scale,
                            Brushkey = item.Brushkey,
                            IsChecked = true,
                            FirstPoint = updatedLineStart,
                            Opacity = item.Opacity
                        });

                        // Writes the far point back into the config itself, because DrawLine reads
                        // FirstPoint from LineConfigs rather than from _speedLinePoints.
                        item.FirstPoint = updatedLineStart;
                        Point point = DrawlineUtil.GetCircleLineCrossPoint(_lineStart, _lineEnd, updatedLineStart);
                        if (_lineEnd.Y < _lineStart.Y)
                        {
                            // The label sits 10px right of the anchor from
                            // GetCircleLineCrossPoint. It goes 12px lower when the main line rises
                            // on screen and 12px higher when it falls.
                            taggingpoint = new Point(point.X + _speedLinePointOffset, point.Y + _speedLinePointOffset + 2);
                        }
                        else
                        {
                            taggingpoint = new Point(point.X + _speedLinePointOffset, point.Y - _speedLinePointOffset - 2);
                        }
                    }
                    else
                    {
                        _speedLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = item.Index,
                            Scale = item.Scale,
                            Brushkey = item.Brushkey,
                            IsChecked = true,
                            FirstPoint = updatedLineEnd,
                            Opacity = item.Opacity
                        });

                        item.FirstPoint = updatedLineEnd;
                       
                        Point point = DrawlineUtil.GetCircleLineCrossPoint(_lineStart, _lineEnd, updatedLineStart);
                        if (_lineEnd.Y < _lineStart.Y)
                        {
                            taggingpoint = new Point(point.X + _speedLinePointOffset, point.Y + _speedLinePointOffset + 2);
                        }
                        else
                        {
                            taggingpoint = new Point(point.X + _speedLinePointOffset, point.Y - _speedLinePointOffset - 2);
                        }
                    }
                    // A second config whose label lands on an existing position keeps the first
                    // label's text.
                    if (!_speedTaggingPoints.ContainsKey(taggingpoint))
                    {
                        _speedTaggingPoints.Add(taggingpoint, item.Scale.ToString("F3"));
                    }
                }
            }
              
            // Sorts ascending by Scale so DrawBackground pairs neighbouring rays. LINQ OrderBy is
            // stable, so equal scales keep their insertion order.
            _speedLinePoints = _speedLinePoints.OrderBy<LinePropertyConfig, double>((x => x.Scale)).ToList();
        }

    }
}
