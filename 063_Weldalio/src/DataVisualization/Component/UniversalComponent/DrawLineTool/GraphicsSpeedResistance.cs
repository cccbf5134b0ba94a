/*
 * Draws a speed-resistance fan. It has one ray from the start point through the end point and one
 * ray for each checked scale config, each extended to the plot-area edge. Draw seeds
 * _speedLinePoints with the base ray. UpdateCheckedLineProperty then appends the scaled rays and
 * their label positions and sorts them by scale, and DrawBackground fills the wedge between each
 * pair of neighbouring rays. Contains tests against the rays left by the most recent Draw, so hit
 * testing follows the last rendered geometry. Angle and scale labels appear only when
 * IsShowTextMark is true.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    using Weldalio.DataVisualization.Interface;
    using Weldalio.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// 速阻线
    /// </summary>
    public class GraphicsSpeedResistance : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Label text keyed by its screen position. It is rebuilt on each pass, starting with the
        /// "0.000" base label, and a second label at a position already used is dropped.
        /// </summary>
        private Dictionary<Point, string> _speedTaggingPoints = new Dictionary<Point, string>();
        /// <summary>
        /// Ray ends for the current pass, sorted by Scale. The base ray carries Scale -1 so it
        /// sorts ahead of configs with larger scales. Each Draw clears and rebuilds the list.
        /// </summary>
        private List<LinePropertyConfig> _speedLinePoints = new List<LinePropertyConfig>();


        /// <summary>
        /// Starts with both points at the origin, which Contains treats as not yet placed.
        /// </summary>
        public GraphicsSpeedResistance()
            : this(new Point(), new Point())
        {
        }

        public override int ID { get; } = (int)DrawLineSet.SpeedResistance;

        public override string Name { get; } = DrawLineName.SpeedResistance;

        /// <summary>
        /// Copies this tool's stored default brush, opacity, thickness, scale configs and text-mark
        /// flag.
        /// </summary>
        public GraphicsSpeedResistance(Point start, Point end)
            : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LineThickness;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.LinePropertyConfigs, new SpeedResistance());

            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.SpeedResistance.IsShowTextMark;
        }

        /// <summary>
        /// Replaces the scale configs with the ones a freshly initialised SpeedResistance panel
        /// produces.
        /// </summary>
        public void ResetDefaultValue()
        {
            SpeedResistance panel = new SpeedResistance();
            panel.InitLinePropertyConfigs();
            SetDefaultValue(panel.LinePropertyConfigs, null);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Returning here skips the rebuild below, so _speedLinePoints and the labels keep the
            // values from the previous pass.
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }

            var brush = GetBrush();
            var pen = this.GetPen();
            // Scaled rays use a dash-dot pen one unit thicker than the base ray's pen.
            var tipPen = GetPen(LineBrushKey, LineThickness + 1, DashStyles.DashDot, 1);
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();
            var baseEndPoint = _lineStart;
            var otherEndPoint = _lineEnd;
            // Extends the start-end line to the plot-area edges. Of the two clipped ends, the one
            // on the side the line was drawn towards becomes the visible end of the base ray.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _lineStart, _lineEnd, ref baseEndPoint, ref otherEndPoint);
            Point outEndPoint = default;
            if (_lineEnd.X < _lineStart.X)//选点向左画
            {
                outEndPoint = baseEndPoint;
            }
            else
            {
                outEndPoint = otherEndPoint;
            }

            VertifyShareable(_lineStart, outEndPoint, false);

            //更新选取的连线参数点
            _speedLinePoints.Clear();
            // Base ray entry. DrawBackground reads brush and opacity only from entries at index 1
            // and up, so this entry's empty brush key and zero opacity are never used for a fill
            // while it sorts first.
            _speedLinePoints.Add(new LinePropertyConfig()
            {
                Index = 0,
                Scale = -1,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = outEndPoint,
                Opacity = 0
            });
            // Appends one entry per checked config and sorts the list, so it must come after the
            // Clear and the base Add above.
            UpdateCheckedLineProperty(plotArea);
            // Shareable is checked only after UpdateCheckedLineProperty has also passed every
            // scaled ray to VertifyShareable.
            if (Shareable == false)
            {
                return;
            }
            // Fills go down first so the rays and labels drawn afterwards sit on top of them.
            DrawBackground(drawingContext);
            drawingContext.DrawLine(pen, _lineStart, outEndPoint);
            // Draws each checked config's ray to the FirstPoint that UpdateCheckedLineProperty has
            // just stored on that config.
            DrawLine(tipPen, drawingContext);

            //绘制顶点坐标价格
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    // Each key is already the text's top-left position, with the offsets applied
                    // when the label was added.
                    foreach (var linePriceDatas in _speedTaggingPoints)
                    {
                        var formattedText = ChartHelpers.GetFormattedText(linePriceDatas.Value, brush,
                            Theme.Fonts[FontKeys.Smallest]);
                        var V = new Point(linePriceDatas.Key.X, linePriceDatas.Key.Y);
                        drawingContext.DrawText(formattedText, V);
                    }
                    //文本标注角度
                    DrawSpeedAngleText(drawingContext);
                }
            }
            // Key-point numbers are drawn whether or not text marks are shown.
            DrawSpeedMultiKeyPointIndex(drawingContext, brush);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A start at the origin means the fan has not been placed yet, so it is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }
            // Tests each ray from the last Draw, the base ray included, against the hit-test pen.
            // The shared _lineGeometry is reused by rewriting its two ends for each ray.
            foreach (var item in _speedLinePoints)
            {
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
        /// Skips unchecked configs, so only the rays computed in the current pass are drawn.
        /// </summary>
        private void DrawLine(Pen pen, DrawingContext drawingContext)
        {
            foreach (var item in LineConfigs)
            {
                if (item.IsChecked == false)
                {
                    continue;
                }
                drawingContext.DrawLine(pen, _lineStart, item.FirstPoint);
            }
        }



        /// <summary>
        /// The angle is measured against the horizontal and ignores direction, so it stays between
        /// 0 and 90. For example, start (100, 200) and end (200, 100) give atan(|-100 / 100|) = 45,
        /// shown as 45°. The label sits beside the start point and is offset by quadrant.
        /// </summary>
        private void DrawSpeedAngleText(DrawingContext drawingContext)
        {
            string angle;
            var textMarkPoint = new Point();
            // A vertical line would divide by zero, so it gets 90 directly.
            if (_lineEnd.X == _lineStart.X)
            {
                angle = "90";
                if (_lineEnd.Y < _lineStart.Y)
                {
                    textMarkPoint = new Point(_lineStart.X - 30, _lineStart.Y + 10);
                }
                else
                {
                    textMarkPoint = new Point(_lineStart.X - 30, _lineStart.Y - 25);
                }
            }
            else
            {
                angle = (Math.Atan(Math.Abs((_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X))) / Math.PI * 180)
                    .ToString("F0");
                // The four quadrant tests together cover every non-vertical case. A level line
                // falls in with the upward cases through the <= test.
                if (_lineEnd.Y <= _lineStart.Y && _lineEnd.X > _lineStart.X)
                {
                    textMarkPoint = new Point(_lineStart.X - 60, _lineStart.Y - 25);
                }

                if (_lineEnd.Y > _lineStart.Y && _lineEnd.X > _lineStart.X)
                {
                    textMarkPoint = new Point(_lineStart.X - 60, _lineStart.Y + 10);
                }

                if (_lineEnd.Y <= _lineStart.Y && _lineEnd.X < _lineStart.X)
                {
                    textMarkPoint = new Point(_lineStart.X, _lineStart.Y - 25);
                }

                if (_lineEnd.Y > _lineStart.Y && _lineEnd.X < _lineStart.X)
                {
                    textMarkPoint = new Point(_lineStart.X, _lineStart.Y + 10);
                }
            }
            var angleText = ChartHelpers.GetFormattedText("角度∠：" + angle + "°", Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smaller]);
            drawingContext.DrawText(angleText, textMarkPoint);
        }

        /// <summary>
        /// Each loop pass closes a polygon from the start point along ray i - 1 to the plot edge,
        /// along the edge to ray i, and back to the start, then fills it. Neighbouring rays can end
        /// on different sides, so corner points are inserted to keep the polygon on the boundary
        /// instead of cutting across the plot.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext)
        {
            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();
            for (var i = 1; i < _speedLinePoints.Count; i++)
            {
                // Neighbouring rays whose scales differ by less than 0.01 enclose no band and are
                // skipped.
                if (Math.Abs(_speedLinePoints[i - 1].Scale - _speedLinePoints[i].Scale) < 0.01)
                {
                    continue;
                }
                var pathGeometry = new StreamGeometry();
                using (var streamGeometryContext = pathGeometry.Open())
                {
                    streamGeometryContext.BeginFigure(_lineStart, true, true);
                    streamGeometryContext.LineTo(_speedLinePoints[i - 1].FirstPoint, true, false);
                    // The branch depends on where the earlier ray ends: first right or left of the
                    // start, then above or below it. A ray ending level with the start follows the
                    // direction of the base ray in _speedLinePoints[0].
                    if (_speedLinePoints[i - 1].FirstPoint.X > _lineStart.X)
                    {
                        if (_speedLinePoints[i - 1].FirstPoint.Y < _lineStart.Y
                            || (_speedLinePoints[i - 1].FirstPoint.Y == _lineStart.Y
                                && _speedLinePoints[0].FirstPoint.Y < _lineStart.Y))
                        {
                            // The edge tests use exact equality, so they match only when the
                            // clipped point carries the plot area's exact edge coordinate. If the
                            // earlier ray ends on the top edge and the next ray also ends there,
                            // the path runs straight along it. Otherwise the path turns at the
                            // top-right corner, and also at the bottom-right corner when the next
                            // ray is not on the right edge.
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Top)
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Right)//下一个点在右边
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                    }
                                    else
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                        streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }

                            }
                            else//终点在右侧y轴
                            {
                                // The earlier ray ends on the right edge, so a corner is added
                                // only when the next ray ends on the bottom or the top edge.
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
                        else
                        {
                            // Mirror of the upper case for a ray ending at or below the start,
                            // turning at the bottom-right corner first.
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Right)//下一个点在右边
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
                            else//终点在右侧y轴
                            {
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
                    }
                    else//终点左
                    {
                        // Left-hand mirror of the branches above, turning at the left corners
                        // instead.
                        if (_speedLinePoints[i - 1].FirstPoint.Y < _lineStart.Y
                            || (_speedLinePoints[i - 1].FirstPoint.Y == _lineStart.Y
                                && _speedLinePoints[0].FirstPoint.Y < _lineStart.Y))
                        {
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Top)//终点在左上角点
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Left)//下一个点在左边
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
                            else//终点在左侧y轴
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
                        else
                        {
                            if (_speedLinePoints[i - 1].FirstPoint.Y == plotArea.Bottom)//终点在左下角点
                            {
                                if (_speedLinePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(_speedLinePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (_speedLinePoints[i].FirstPoint.X == plotArea.Left)//下一个点在左边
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
                            else//终点在左侧y轴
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
                        }
                    }

                    // Closing back to the start makes each band a wedge with its tip at the start
                    // point.
                    streamGeometryContext.LineTo(_lineStart, true, false);
                    streamGeometryContext.Close();
                }

                // Each band takes the colour of its higher-scale ray, so the lowest config colours
                // the band next to the base ray.
                var brush = Theme.SolidColorBrushes.MakeOpacityBrush(_speedLinePoints[i].Brushkey,
                    _speedLinePoints[i].Opacity);
                drawingContext.DrawGeometry(brush, null, pathGeometry);
            }
        }

        /// <summary>
        /// Ray i passes through (end.X, end.Y - (end.Y - start.Y) * scale), so scale 0 reproduces
        /// the base line and scale 1 is level with the start. For example, start (100, 200), end
        /// (200, 100) and scale 0.5 give (200, 150) before clipping. The ray is then extended to
        /// the plot edge like the base ray.
        /// </summary>
        private void UpdateCheckedLineProperty(Rect plotArea)
        {
            _speedTaggingPoints.Clear();
            //基线比例0.000的坐标
            _speedTaggingPoints.Add(new Point(_lineEnd.X + 10, _lineEnd.Y - 6), "0.000");
            foreach (var item in LineConfigs)
            {
                if (item.IsChecked == false)
                {
                    continue;
                }
                var orgDiffPrice = (_lineEnd.Y - _lineStart.Y) * item.Scale;
                var baseEndPoint = _lineStart;
                var otherEndPoint = new Point(_lineEnd.X, _lineEnd.Y - orgDiffPrice);
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, _lineStart,
                    new Point(_lineEnd.X, _lineEnd.Y - orgDiffPrice), ref baseEndPoint, ref otherEndPoint);

                Point dimPoint = default;
                // Picks the clipped end on the side of the drawing direction, as Draw does for the
                // base ray.
                if (_lineEnd.X < _lineStart.X)//选点向左画
                {
                    _speedLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = item.Index,
                        Scale = item.Scale,
                        Brushkey = item.Brushkey,
                        IsChecked = true,
                        FirstPoint = baseEndPoint,
                        Opacity = item.Opacity
                    });
                    VertifyShareable(_lineStart, baseEndPoint, false);
                    // Writes the clipped end back onto the config, where DrawLine later reads it.
                    item.FirstPoint = baseEndPoint;
                    // The scale label is placed from the point returned by
                    // GetCircleLineCrossPoint: 10 px right and 12 px below it when the line runs
                    // up, 12 px above it when the line runs down.
                    var dimCirclePoint = DrawlineUtil.GetCircleLineCrossPoint(_lineStart, _lineEnd, baseEndPoint);
                    if (_lineEnd.Y < _lineStart.Y)
                    {
                        dimPoint = new Point(dimCirclePoint.X + 10, dimCirclePoint.Y + 12);
                    }
                    else
                    {
                        dimPoint = new Point(dimCirclePoint.X + 10, dimCirclePoint.Y - 12);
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
                        FirstPoint = otherEndPoint,
                        Opacity = item.Opacity
                    });
                    VertifyShareable(_lineStart, otherEndPoint, false);
                    item.FirstPoint = otherEndPoint;
                    var dimCirclePoint = DrawlineUtil.GetCircleLineCrossPoint(_lineStart, _lineEnd, baseEndPoint);
                    if (_lineEnd.Y < _lineStart.Y)
                    {
                        dimPoint = new Point(dimCirclePoint.X + 10, dimCirclePoint.Y + 12);
                    }
                    else
                    {
                        dimPoint = new Point(dimCirclePoint.X + 10, dimCirclePoint.Y - 12);
                    }
                }
                // Dictionary.Add throws on a repeated key, so a second label that lands on the
                // same position is skipped instead.
                if (_speedTaggingPoints.ContainsKey(dimPoint) == false)
                {
                    _speedTaggingPoints.Add(dimPoint, item.Scale.ToString("F3"));
                }
            }
            // Sorting by scale puts neighbouring rays next to each other for DrawBackground.
            _speedLinePoints = _speedLinePoints.OrderBy(x => x.Scale).ToList();
        }
    }
}
