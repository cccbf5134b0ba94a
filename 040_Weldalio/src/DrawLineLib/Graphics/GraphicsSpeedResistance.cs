/*
 * Draws a speed-resistance fan. A solid main line runs from the start point through the end point
 * to the plot edge, and each checked scale config adds a dash-dot line from the start to the plot
 * edge. Translucent fills sit between neighbouring lines, with scale labels and an angle readout.
 * Draw drives everything: it clips the main line, then UpdateCheckedLineProperty rebuilds
 * _speedLinePoints and _speedTaggingPoints and writes each checked config's clipped end into its
 * FirstPoint. Only after that do DrawBackground, DrawLine and the label code read those results.
 * Contains hit-tests against the _speedLinePoints left by the most recent Draw, so it finds
 * nothing until Draw has rebuilt them.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// The constructor loads colour, opacity, thickness, scale configs and the label flag from the
    /// SpeedResistance defaults; ResetDefaultValue replaces only the scale configs.
    /// </summary>
    public class GraphicsSpeedResistance : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public GraphicsSpeedResistance() : this(default, default)
        {
        }
        public override int ID =>
            81;
        public override string Name => "速阻线";
        /// <summary>
        /// Maps each label's top-left position to its text; because the key is the point, two
        /// scales whose labels land on the same spot keep only the first.
        /// </summary>
        private Dictionary<Point, string> _speedTaggingPoints = new Dictionary<Point, string>();
        /// <summary>
        /// Rebuilt on every Draw: one Scale -1 entry for the main line plus a copy of each checked
        /// config with its clipped end point, sorted by Scale for DrawBackground and reused for hit
        /// testing.
        /// </summary>
        private List<LinePropertyConfig> _speedLinePoints = new List<LinePropertyConfig>();
        public GraphicsSpeedResistance(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineThickness;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LinePropertyConfigs, new SpeedResistance());
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.IsShowTextMark;
        }
        public void ResetDefaultValue()
        {
            SpeedResistance speedResistance = new SpeedResistance();
            speedResistance.InitLinePropertyConfigs();
            // Unlike the constructor, this passes newly initialised configs rather than the stored
            // defaults, and null as the second argument.
            SetDefaultValue(speedResistance.LinePropertyConfigs, null);
        }
        public override void Draw(DrawingContext drawingContext)
        {
            // When HalfGraphicsIsOutArea reports the line out of area, nothing is drawn and the
            // cached lists keep their previous contents.
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }
            Brush brush = GetBrush();
            Pen pen = GetPen();
            // Scale lines use a dash-dot pen one unit thicker than LineThickness so they stand
            // apart from the solid main line.
            Pen dashDotPen = GetPen(LineBrushKey, LineThickness + 1, DashStyles.DashDot, 1);
            Rect plotArea = ChartFunction.GetPlotArea();
            Point refLineStart = _lineStart;
            Point refLineEnd = _lineEnd;
            // Clips the line through start and end to the plot area. The end the line points
            // toward is taken next: refLineStart when the end lies left of the start, otherwise
            // refLineEnd.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _lineStart, _lineEnd, ref refLineStart, ref refLineEnd);
            Point point = (_lineEnd.X < _lineStart.X) ? refLineStart : refLineEnd;
            VertifyShareable(_lineStart, point, false);
            _speedLinePoints.Clear();
            // The main line enters the list as Scale -1 with an empty brush key and zero opacity.
            // After sorting by Scale it precedes any config with a larger scale and forms the
            // first edge of the first fill wedge.
            _speedLinePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Scale = -1,
                Brushkey = ""
                ,
                IsChecked = true,
                FirstPoint = point,
                Opacity = 0,
            });
            // Must run before the Shareable check and before any drawing, because it fills in the
            // config end points and labels that every later step reads.
            UpdateCheckedLineProperty(plotArea);
            // Shareable is checked after all the VertifyShareable calls above and inside
            // UpdateCheckedLineProperty; when it is false nothing is drawn, though the lists have
            // already been rebuilt.
            if (!Shareable)
            {
                return;
            }
            // Fills are painted first so the lines and labels land on top of them.
            DrawBackground(drawingContext);
            drawingContext.DrawLine(pen, _lineStart, point);
            DrawLine(dashDotPen, drawingContext);
            // A null IsShowTextMark is treated like false: neither scale labels nor the angle are
            // drawn.
            if (IsShowTextMark != null)
            {
                if (IsShowTextMark.Value)
                {
                    foreach (KeyValuePair<Point, string> item in _speedTaggingPoints)
                    {
                        FormattedText formattedText = HelperFunctions.GetFormattedText(item.Value, brush, Theme.Fonts[FontKeys.Smallest]);
                        Point labelOrigin = new Point(item.Key.X, item.Key.Y);
                        drawingContext.DrawText(formattedText, labelOrigin);
                    }
                    DrawSpeedAngleText(drawingContext);
                }
            }
            DrawSpeedMultiKeyPointIndex(drawingContext, brush);
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            // A start at the origin is treated as an unplaced line and is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }
            // Each candidate segment runs from the start to a clipped end cached by the last Draw.
            // The shared _lineGeometry is overwritten for every segment and tested with the
            // hit-test pen's stroke width.
            foreach (LinePropertyConfig speedLinePoint in _speedLinePoints)
            {
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = speedLinePoint.FirstPoint;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }
            return false;
        }
        private void DrawLine(Pen pen, DrawingContext drawingContext)
        {
            // Iterates LineConfigs rather than _speedLinePoints, relying on
            // UpdateCheckedLineProperty having set FirstPoint for every checked config earlier in
            // the same Draw.
            foreach (LinePropertyConfig lineConfig in LineConfigs)
            {
                if (lineConfig.IsChecked)
                {
                    drawingContext.DrawLine(pen, _lineStart, lineConfig.FirstPoint);
                }
            }
        }
        private void DrawSpeedAngleText(DrawingContext drawingContext)
        {
            string text;
            Point point = default;
            // A vertical line would divide by zero in the slope, so it is reported as 90 directly.
            // Its label sits 30 left of the start, below the start when the line goes up and above
            // it when it goes down.
            if (_lineEnd.X == _lineStart.X)
            {
                text = "90";
                point = (_lineEnd.Y < _lineStart.Y) ? new Point(_lineStart.X - 30, _lineStart.Y + 10) : new Point(_lineStart.X - 30, _lineStart.Y - 25);
            }
            else
            {
                // Angle to the horizontal in whole degrees from the absolute slope. For example,
                // start (100,200) and end (200,100) give atan(100/100) = 45, shown the same for
                // rising and falling lines.
                text = (Math.Atan(Math.Abs((_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X))) / System.Math.PI * 180).ToString("F0");
                // The four cases cover every non-vertical direction, so point is always set. Lines
                // heading right put the label 60 left of the start and lines heading left put it
                // at the start's X. It goes 25 above when the end is level or higher, 10 below
                // when it is lower.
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
            FormattedText formattedText = HelperFunctions.GetFormattedText("角度∠：" + text + "°", Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smaller]);
            drawingContext.DrawText(formattedText, point);
        }
        private void DrawBackground(DrawingContext drawingContext)
        {
            Rect plotArea = ChartFunction.GetPlotArea();
            // Each pair of neighbouring entries in the Scale-sorted list bounds one wedge from the
            // start point; pairs whose scales differ by less than 0.01 are skipped as coincident
            // lines.
            for (int i = 1; i < _speedLinePoints.Count; i++)
            {
                if (!(System.Math.Abs(_speedLinePoints[i - 1].Scale - _speedLinePoints[i].Scale) < 0.01))
                {
                    StreamGeometry streamGeometry = new StreamGeometry();
                    using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
                    {
                        // The figure runs start, previous line's edge point, any plot corners
                        // needed, current line's edge point, then back to start. This keeps the
                        // fill along the plot boundary instead of cutting across it when the two
                        // points sit on different edges.
                        streamGeometryContext.BeginFigure(_lineStart, true, true);
                        streamGeometryContext.LineTo(_speedLinePoints[i - 1].FirstPoint, true, false);
                        // Lines heading right of the start walk the right-hand corners and the
                        // others the left-hand ones; Y grows downward, so a smaller Y means above
                        // the start.
                        if (_speedLinePoints[i - 1].FirstPoint.X > _lineStart.X)
                        {
                            // A point level with the start counts as the upper case only when the
                            // main line, entry 0, points upward.
                            if (_speedLinePoints[i - 1].FirstPoint.Y < _lineStart.Y || (_speedLinePoints[i - 1].FirstPoint.Y == _lineStart.Y && _speedLinePoints[0].FirstPoint.Y < _lineStart.Y))
                            {
                                // Edge checks use exact equality, so they depend on the clip
                                // points lying exactly on plotArea's edges.
                                if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Top)
                                {
                                    if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                    {
                                        streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                    }
                                    else
                                    {
                                        if (_speedLinePoints[i].FirstPoint.X == plotArea.Right)
                                        {
                                            streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                        }
                                        else
                                        {
                                            // Going from the top edge to a point on neither the
                                            // top nor the right edge, the path passes both
                                            // right-hand corners.
                                            streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                            streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                        }
                                        streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                    }
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                    {
                                        streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                    }
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                // Mirror of the top-edge case: starting on the bottom edge the
                                // path goes via BottomRight, and also via TopRight when the next
                                // point is not on the right edge.
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Right)
                                    {
                                        streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    else
                                    {
                                        streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                        streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                    }
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                // Here the previous point lies on the right edge; the corner
                                // toward the next point is added when that point is on the top or
                                // bottom edge.
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                }
                                streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                        else if (_speedLinePoints[i - 1].FirstPoint.Y < _lineStart.Y || (_speedLinePoints[i - 1].FirstPoint.Y == _lineStart.Y && _speedLinePoints[0].FirstPoint.Y < _lineStart.Y))
                        {
                            // The left-hand cases mirror the right-hand ones, using TopLeft and
                            // BottomLeft.
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Top)
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Left)
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    else
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                        streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                }
                                else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                }
                                streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                        else if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                        {
                            if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                            {
                                streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                            else
                            {
                                if (_speedLinePoints[i].FirstPoint.X == plotArea.Left)
                                {
                                    streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                }
                                else
                                {
                                    streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                    streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                }
                                streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                            }
                        }
                        else
                        {
                            if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                            {
                                streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                            }
                            else if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                            {
                                streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                            }
                            streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                        }
                        streamGeometryContext.LineTo(_lineStart, true, false);
                        streamGeometryContext.Close();
                    }
                    // Each wedge takes the brush and opacity of its second, higher-scale entry, so
                    // the main line's empty brush and zero opacity fill nothing while it sorts
                    // first.
                    Brush brush = Theme.SolidColorBrushes.MakeOpacityBrush(_speedLinePoints[i].Brushkey, _speedLinePoints[i].Opacity);
                    drawingContext.DrawGeometry(brush, null, streamGeometry);
                }
            }
        }
        private void UpdateCheckedLineProperty(Rect plotArea)
        {
            _speedTaggingPoints.Clear();
            // The main line is labelled 0.000 just right of and above its end point; a scale of 0
            // reproduces exactly the main line.
            _speedTaggingPoints.Add(new Point(_lineEnd.X + 10, _lineEnd.Y - 6), "0.000");
            foreach (LinePropertyConfig lineConfig in LineConfigs)
            {
                if (lineConfig.IsChecked)
                {
                    // A config's line keeps the end X but has (1 − Scale) times the main line's
                    // rise. For start (100,200), end (200,100) and Scale 0.5: num = -50, so the
                    // target is (200,150), half the rise; Scale 1 gives a horizontal line.
                    double num = (_lineEnd.Y - _lineStart.Y) * lineConfig.Scale;
                    Point refLineStart = _lineStart;
                    Point refLineEnd = new Point(_lineEnd.X, _lineEnd.Y - num);
                    DrawlineUtil.GetSeglineByTwoPoints(plotArea, _lineStart, new Point(_lineEnd.X, _lineEnd.Y - num), ref refLineStart, ref refLineEnd);
                    Point point;
                    // Picks the clip point in the direction of travel, using the same rule as for
                    // the main line.
                    if (_lineEnd.X < _lineStart.X)
                    {
                        _speedLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = lineConfig.Index,
                            Scale = lineConfig.Scale,
                            Brushkey = lineConfig.Brushkey,
                            IsChecked = true,
                            FirstPoint = refLineStart,
                            Opacity = lineConfig.Opacity
                        });
                        VertifyShareable(_lineStart, refLineStart, false);
                        // Writes the clipped point back into the shared config, where DrawLine
                        // reads it; the copy in _speedLinePoints carries the same point for fills
                        // and hit tests.
                        lineConfig.FirstPoint = refLineStart;
                        // The label sits 10 right of the point GetCircleLineCrossPoint returns, 12
                        // below it when the main line rises and 12 above it when it falls.
                        Point circleLineCrossPoint = DrawlineUtil.GetCircleLineCrossPoint(_lineStart, _lineEnd, refLineStart);
                        point = (_lineEnd.Y < _lineStart.Y) ? new Point(circleLineCrossPoint.X + 10, circleLineCrossPoint.Y + 12) : new Point(circleLineCrossPoint.X + 10, circleLineCrossPoint.Y - 12);
                    }
                    else
                    {
                        _speedLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = lineConfig.Index,
                            Scale = lineConfig.Scale,
                            Brushkey = lineConfig.Brushkey,
                            IsChecked = true,
                            FirstPoint = refLineEnd,
                            Opacity = lineConfig.Opacity
                        });
                        VertifyShareable(_lineStart, refLineEnd, false);
                        lineConfig.FirstPoint = refLineEnd;
                        Point labelCrossPoint = DrawlineUtil.GetCircleLineCrossPoint(_lineStart, _lineEnd, refLineStart);
                        point = (_lineEnd.Y < _lineStart.Y) ? new Point(labelCrossPoint.X + 10, labelCrossPoint.Y + 12) : new Point(labelCrossPoint.X + 10, labelCrossPoint.Y - 12);
                    }
                    // A label whose position is already taken is skipped. The text is the scale to
                    // three decimals, for example 0.5 becomes 0.500.
                    if (!_speedTaggingPoints.ContainsKey(point))
                    {
                        _speedTaggingPoints.Add(point, lineConfig.Scale.ToString("F3"));
                    }
                }
            }
            // Sorting by Scale lets DrawBackground pair neighbouring lines; OrderBy is stable, so
            // equal scales keep their config order.
            _speedLinePoints = _speedLinePoints.OrderBy((LinePropertyConfig x) => x.Scale).ToList();
        }
    }
}
