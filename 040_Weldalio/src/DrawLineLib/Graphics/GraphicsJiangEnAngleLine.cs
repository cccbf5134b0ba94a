/*
 * Draws a fan of rays from _lineStart. Each checked config of scale s gives two rays: one to the
 * point s of the way along the horizontal through _lineEnd, one to the point s of the way along
 * the vertical through _lineEnd. The fan also gets translucent wedges between neighbouring rays,
 * scale labels and an angle label. On each Draw the two ray lists are cleared and seeded with the
 * base line. UpdateCheckedLineProperty then appends the rays, rebuilds the label dictionary and
 * sorts both lists. DrawBackground, the stroking loops and IsContainPoint all read those lists.
 * Contains and IsContainPoint share _lineGeometry, setting its endpoints for each segment they
 * test, so hit tests see the rays from the most recent Draw.
 */
using Weldalio.DrawLineLib.ConfigModels;
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.UI;
using System.Linq;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// A fan tool whose rays all start at _lineStart; UpdateCheckedLineProperty reads the scale,
    /// brush key and opacity of each ray from LineConfigs.
    /// </summary>
    public class GraphicsJiangEnAngleLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// The parameterless form places both points at (0,0); Contains treats a start of (0,0) as
        /// not yet placed and reports no hit for it.
        /// </summary>
        public GraphicsJiangEnAngleLine() : this(new Point(), new Point())
        { }

        public override int ID { get; } = (int)ToolType.JiangEnAngleLine;

        public override string Name { get; } = "江恩角度线";

        /// <summary>
        /// Ray ends for one side of the fan, rebuilt on every Draw: the base line plus one entry
        /// per checked config, sorted by stored Scale, highest first, so DrawBackground can fill
        /// between neighbours.
        /// </summary>
        private List<LinePropertyConfig> _jiangEnLeftLinePoints = new List<LinePropertyConfig>();
        /// <summary>
        /// Mirror of the left list. For a scale s ≤ 1 this list gets the point on the vertical
        /// through _lineEnd and the left list gets the point on the horizontal. For s &gt; 1 the
        /// two are swapped.
        /// </summary>
        private List<LinePropertyConfig> _jiangEnRightLinePoints = new List<LinePropertyConfig>(); 
        /// <summary>
        /// Label text keyed by screen position. Positions already present are skipped, because
        /// Dictionary.Add throws on a duplicate key, so when two configs land on one spot the first
        /// label added wins.
        /// </summary>
        private Dictionary<Point, string> _jiangEnTaggingPoints = new Dictionary<Point, string>();

        /// <summary>
        /// Copies the JiangEnAngleLine defaults from NewLinePropertyManger: pen settings, ray
        /// configs and label visibility.
        /// </summary>
        public GraphicsJiangEnAngleLine(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.DashLineType;

            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LinePropertyConfigs, new JiangEnAngleLine());
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.IsShowTextMark;
        }

        /// <summary>
        /// 重置所有默认值
        /// </summary>
        public void ResetDefaultValue()
        {
            // Builds a fresh JiangEnAngleLine and calls InitLinePropertyConfigs on it before its
            // LinePropertyConfigs go to SetDefaultValue. Here the second argument is null, where
            // the constructor passes a new JiangEnAngleLine.
            var jiangEn = new JiangEnAngleLine();
            jiangEn.InitLinePropertyConfigs();
            SetDefaultValue(jiangEn.LinePropertyConfigs, null);
        }

        /// <summary>
        /// 绘图接口
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            // When HalfGraphicsIsOutArea reports true for the two points, nothing is drawn: no
            // fan, no labels and no base.Draw.
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }

            // The brush is used for the scale labels and index marks; the pen strokes the base
            // line and every ray.
            Brush brush = GetBrush();
            Pen pen = GetPen();

            var centerPoint = _lineStart;
            var topPoint = _lineEnd;

            var calculatedCenterPoint = centerPoint;
            var calculatedTopPoint = topPoint;
            var plotArea = ChartFunction.GetPlotArea();
            // Both points are passed by ref together with the plot area. Which of the two outputs
            // becomes the far end of the base line depends on the line's direction, chosen below.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, centerPoint, topPoint, ref calculatedCenterPoint, ref calculatedTopPoint);

            // The lists persist between calls, so they are cleared before reseeding. Otherwise
            // rays from earlier frames would pile up and be filled and hit-tested again.
            _jiangEnLeftLinePoints.Clear();
            _jiangEnRightLinePoints.Clear();
            // Leftward lines (end X less than start X) take the first ref output as the far end,
            // all others the second. CalculatePoint applies the same rule to every ray, so the
            // base line and the rays are ended the same way.
            if (_lineEnd.X < _lineStart.X)
            {
                VertifyShareable(_lineStart, calculatedCenterPoint, false);                
                drawingContext.DrawLine(pen, _lineStart, calculatedCenterPoint);
                // The base line is seeded into both lists with Scale 1 and opacity 0. Stored
                // scales never exceed 1 and the sort is stable, so it stays at index 0 and forms
                // the first edge of the fills on each side. Fills take their brush from the next
                // entry, so its empty brush key is not used for filling.
                _jiangEnLeftLinePoints.Add(new LinePropertyConfig {
                    Index = 0,
                    Scale = 1 / 1d,
                    Brushkey = "",
                    IsChecked = true,
                    FirstPoint = calculatedCenterPoint,
                    Opacity = 0
                });
                _jiangEnRightLinePoints.Add(new LinePropertyConfig{
                    Index = 0,
                    Scale = 1 / 1d,
                    Brushkey = "",
                    IsChecked = true,
                    FirstPoint = calculatedCenterPoint,
                    Opacity = 0
                });
            }
            else
            {
                VertifyShareable(_lineEnd, calculatedTopPoint, false);
                drawingContext.DrawLine(pen, _lineStart, calculatedTopPoint);
                _jiangEnLeftLinePoints.Add(new LinePropertyConfig{
                    Index = 0,
                    Scale = 1 / 1d,
                    Brushkey = "",
                    IsChecked = true,
                    FirstPoint = calculatedTopPoint,
                    Opacity = 0
                });
                _jiangEnRightLinePoints.Add(new LinePropertyConfig{
                    Index = 0,
                    Scale = 1 / 1d,
                    Brushkey = "",
                    IsChecked = true,
                    FirstPoint = calculatedTopPoint,
                    Opacity = 0
                });
            }

            // Signed spans from start to end. For example, start (100,200) and end (200,100) give
            // diff_x = 100 and diff_y = -100, since screen Y grows downward.
            var diff_x = _lineEnd.X - _lineStart.X; // X方向跨度
            var diff_y = _lineEnd.Y - _lineStart.Y; // Y方向跨度

            // Must run after the seeding above: it appends the checked rays, rebuilds the labels
            // and re-sorts both lists.
            UpdateCheckedLineProperty(plotArea, diff_x, diff_y);
            // Shareable is read only after every VertifyShareable call for the base line and all
            // rays has run. When it is false, fills, rays, labels, index marks and base.Draw are
            // skipped, leaving only the base line drawn above.
            if (!Shareable)
            {
                return;
            }
            // 绘图背景区域
            DrawBackground(drawingContext, _jiangEnLeftLinePoints, plotArea);
            DrawBackground(drawingContext, _jiangEnRightLinePoints, plotArea);

            // Each list starts with the base entry, so the base line is stroked again here along
            // with the rays.
            foreach (var linePointConfig in _jiangEnLeftLinePoints)
            {               
                drawingContext.DrawLine(pen, _lineStart, linePointConfig.FirstPoint);
            }
            foreach (var linePointConfig in _jiangEnRightLinePoints)
            {
                drawingContext.DrawLine(pen, _lineStart, linePointConfig.FirstPoint);
            }

            // A null IsShowTextMark is treated the same as false.
            if (IsShowTextMark != null) {
                if (((bool)IsShowTextMark)) {
                    // 绘制标注
                    foreach (var jiangEnTag in _jiangEnTaggingPoints)
                    {
                        // Labels use the line brush and the smallest theme font, with the text's
                        // top-left corner at the stored position.
                        var text = HelperFunctions.GetFormattedText(jiangEnTag.Value, brush, Theme.Fonts[FontKeys.Smallest]);
                        var drawPoint = new Point(jiangEnTag.Key.X, jiangEnTag.Key.Y);
                        drawingContext.DrawText(text, drawPoint);
                    }
                    // The angle label is drawn only when labels are shown.
                    DrawAngleText(drawingContext);
                }
            }

            // Runs whether or not labels are shown.
            DrawSpeedMultiKeyPointIndex(drawingContext, brush);
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 检测图形是否被命中
        /// </summary>
        public override bool Contains(Point point)
        {
            // A start at (0,0), as left by the parameterless constructor, counts as unplaced and
            // never hits.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }
            var plotArea = ChartFunction.GetPlotArea();
            var centerPoint = _lineStart;
            var topPoint = _lineEnd;
            var calculatedCenterPoint = centerPoint;
            var calculatedTopPoint = topPoint;
            // Uses the same endpoint choice as Draw, so the base line tested here matches the one
            // drawn.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, centerPoint, topPoint, ref calculatedCenterPoint, ref calculatedTopPoint);
            if (_lineEnd.X < _lineStart.X)
            {
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = calculatedCenterPoint;
            }
            else
            {
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = calculatedTopPoint;
            }

            // _lineGeometry is reused and its endpoints overwritten on each test. It is checked
            // against _hitTestPen, whose stroke width sets how close the point must be.
            if (_lineGeometry.StrokeContains(_hitTestPen, point)) {
                return true;
            }

            // Falls back to the ray lists built by the last Draw; before any Draw they are empty,
            // so only the base line can be hit.
            return IsContainPoint(point);
        }

        /// <summary>
        /// 计算并且更新图形总的角度数据
        /// </summary>
        private void UpdateCheckedLineProperty(Rect plotArea, double diff_x, double diff_y) {

            // 清空标注
            _jiangEnTaggingPoints.Clear();
            // Labels are rebuilt on every call. The end point always gets "1.000", placed 10 right
            // of and 6 above _lineEnd.
            _jiangEnTaggingPoints.Add(new Point(_lineEnd.X + 10, _lineEnd.Y - 6), "1.000");
            // Unchecked configs add neither rays nor labels.
            foreach (var lineProperty in LineConfigs)
            {
                if (lineProperty.IsChecked)
                {
                    // For scale s, point_bottom lies on the horizontal through _lineEnd at X =
                    // start.X + s·diff_x, and point_left on the vertical through _lineEnd at Y =
                    // start.Y + s·diff_y. With the spans above and s = 0.5 they are (150,100) and
                    // (200,150), labelled at (160,94) and (210,138).
                    var point_bottom = new Point(diff_x * lineProperty.Scale + _lineStart.X, _lineEnd.Y);
                    var point_bottom_tag = new Point(point_bottom.X + 10, point_bottom.Y - 6);
                    // Both ray ends pass through CalculatePoint before being stored, while the
                    // label positions use the raw points.
                    var calculated_point_bottom = CalculatePoint(point_bottom, plotArea);
                    var point_left = new Point(_lineEnd.X, diff_y * lineProperty.Scale + _lineStart.Y);
                    var point_left_tag = new Point(point_left.X + 10, point_left.Y - 12);
                    var calculated_point_left = CalculatePoint(point_left, plotArea);

                    var calculateScale = lineProperty.Scale;
                    // A scale above 1 is stored as its reciprocal, so every stored scale is at
                    // most 1, and its two points go to the opposite lists from the s ≤ 1 case. For
                    // example, s = 2 gives point_bottom (300,100) and point_left (200,0), stored
                    // with Scale 0.5.
                    if (lineProperty.Scale > 1)
                    {
                        calculateScale = 1 / lineProperty.Scale;
                        _jiangEnRightLinePoints.Add(new LinePropertyConfig
                        {
                            Index = lineProperty.Index,
                            Scale = calculateScale,
                            Brushkey = lineProperty.Brushkey,
                            IsChecked = true,
                            FirstPoint = calculated_point_bottom,
                            Opacity = lineProperty.Opacity,
                        });
                        _jiangEnLeftLinePoints.Add(new LinePropertyConfig
                        {
                            Index = lineProperty.Index,
                            Scale = calculateScale,
                            Brushkey = lineProperty.Brushkey,
                            IsChecked = true,
                            FirstPoint = calculated_point_left,
                            Opacity = lineProperty.Opacity,
                        });
                        VertifyShareable(_lineStart, calculated_point_bottom, false);
                        VertifyShareable(_lineStart, calculated_point_left, false);

                        // Labels for s > 1 are placed at the reciprocal positions, start + span /
                        // s. For s = 2 that is (160,94) and (210,138), the same keys as s = 0.5,
                        // so whichever of the two configs comes first in LineConfigs supplies the
                        // label text.
                        point_bottom_tag = new Point(diff_x / lineProperty.Scale + _lineStart.X + 10,  _lineEnd.Y - 6);
                        if (!_jiangEnTaggingPoints.ContainsKey(point_bottom_tag)) {
                            _jiangEnTaggingPoints.Add(point_bottom_tag, lineProperty.Scale.ToString("F3"));
                        }
                        point_left_tag = new Point(_lineEnd.X + 10, diff_y / lineProperty.Scale + _lineStart.Y  - 12);
                        if (!_jiangEnTaggingPoints.ContainsKey(point_left_tag))
                        {
                            _jiangEnTaggingPoints.Add(point_left_tag, lineProperty.Scale.ToString("F3"));
                        }
                    }
                    else
                    {
                        if (!_jiangEnTaggingPoints.ContainsKey(point_bottom_tag)) {
                            _jiangEnTaggingPoints.Add(point_bottom_tag, lineProperty.Scale.ToString("F3"));
                        }
                        if (!_jiangEnTaggingPoints.ContainsKey(point_left_tag)) {
                            _jiangEnTaggingPoints.Add(point_left_tag, lineProperty.Scale.ToString("F3"));
                        }
                        _jiangEnLeftLinePoints.Add(new LinePropertyConfig
                        {
                            Index = lineProperty.Index,
                            Scale = calculateScale,
                            Brushkey = lineProperty.Brushkey,
                            IsChecked = true,
                            FirstPoint = calculated_point_bottom,
                            Opacity = lineProperty.Opacity,
                        });
                        _jiangEnRightLinePoints.Add(new LinePropertyConfig
                        {
                            Index = lineProperty.Index,
                            Scale = calculateScale,
                            Brushkey = lineProperty.Brushkey,
                            IsChecked = true,
                            FirstPoint = calculated_point_left,
                            Opacity = lineProperty.Opacity,
                        });
                        VertifyShareable(_lineStart, calculated_point_bottom, false);
                        VertifyShareable(_lineStart, calculated_point_left, false);
                    }
                }
            }
            // Sorting by stored scale, highest first, puts the base entry first and places
            // reciprocal scales such as 2 and 0.5 (both stored as 0.5) next to each other.
            // DrawBackground then skips such near-equal neighbours.
            _jiangEnLeftLinePoints = _jiangEnLeftLinePoints.OrderByDescending(x => x.Scale).ToList();
            _jiangEnRightLinePoints = _jiangEnRightLinePoints.OrderByDescending(x => x.Scale).ToList();
        }

        /// <summary>
        /// 必要时，计算跟绘图坐标系的交点坐标
        /// </summary>
        /// <param name="point">计算点坐标</param>
        /// <param name="plotArea">绘图坐标系</param>
        private Point CalculatePoint(Point point, Rect plotArea) {
            // Both ref outputs start as copies of the inputs, so any output the call leaves
            // unchanged falls back to that input point.
            var topPoint = point;
            var originPoint = _lineStart;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _lineStart, point, ref originPoint, ref topPoint);

            // Leftward lines use the first output, as Draw does for the base line.
            return _lineEnd.X < _lineStart.X ? originPoint : topPoint;
        }

        /// <summary>
        /// 绘制两边的背景颜色区域
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, List<LinePropertyConfig> linePoints, Rect plotArea) {
            // Fills the wedge between each pair of neighbouring rays. Starting at 1 pairs entry
            // i-1 with entry i, so a list holding only the base entry draws nothing.
            for (int i = 1; i < linePoints.Count; i++) {
                // Neighbours whose stored scales differ by less than 0.01, such as a config of 2
                // next to one of 0.5, get no fill.
                if (Math.Abs(linePoints[i - 1].Scale - linePoints[i].Scale) < 0.01)
                {
                    continue;
                }
                var streamGeometry = new StreamGeometry();
                using(var ctx = streamGeometry.Open()) {
                    // Each wedge is a closed, filled figure: from _lineStart out to the previous
                    // ray's end, around plot-area corners where needed, to the current ray's end
                    // and back.
                    ctx.BeginFigure(_lineStart, true, true);
                    ctx.LineTo(linePoints[i - 1].FirstPoint, true, false);
                    // Right-edge corners are used when the previous ray ends right of the start,
                    // left-edge corners otherwise.
                    if (linePoints[i - 1].FirstPoint.X > _lineStart.X) {
                        // Branches on whether the previous ray points upward (smaller Y on
                        // screen), or is level with the start while the first entry points upward.
                        if (linePoints[i - 1].FirstPoint.Y < _lineStart.Y || (linePoints[i - 1].FirstPoint.Y == _lineStart.Y && linePoints[0].FirstPoint.Y < _lineStart.Y)) {
                            // When the previous ray ends on the top edge: if the current end is
                            // also on the top edge, the wedge closes directly; if it is on the
                            // right edge, only TopRight is inserted; otherwise both TopRight and
                            // BottomRight are passed. For example, a previous end on the top edge
                            // and a current end mid-way down the right edge give start, previous,
                            // TopRight, current, start.
                            if (linePoints[i - 1].FirstPoint.Y == plotArea.Top) {
                                if (linePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePoints[i].FirstPoint.X == plotArea.Right)
                                    {
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                            }
                            else {
                                // When the previous end is not on the top edge, a corner is added
                                // only if the current end lies on the bottom or top edge.
                                if (linePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                }
                                else if (linePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                }
                                ctx.LineTo(linePoints[i].FirstPoint, true, false);
                            }
                        } else if (linePoints[i - 1].FirstPoint.Y == plotArea.Bottom) {
                            // A downward previous ray ending on the bottom edge mirrors the
                            // top-edge case, taking BottomRight first.
                            if (linePoints[i].FirstPoint.Y == plotArea.Bottom)
                            {
                                ctx.LineTo(linePoints[i].FirstPoint, true, false);
                            }
                            else
                            {
                                if (linePoints[i].FirstPoint.X == plotArea.Right)
                                {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                }
                                else {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                }
                                ctx.LineTo(linePoints[i].FirstPoint, true, false);
                            }
                        }
                        else {
                            if (linePoints[i].FirstPoint.Y == plotArea.Top)
                            {
                                ctx.LineTo(plotArea.TopRight, true, false);
                            }
                            else if (linePoints[i].FirstPoint.Y == plotArea.Bottom)
                            {
                                ctx.LineTo(plotArea.BottomRight, true, false);
                            }
                            ctx.LineTo(linePoints[i].FirstPoint, true, false);
                        }
                    }
                    else {
                        // The same cases, mirrored with the left-edge corners for rays ending left
                        // of the start.
                        if (linePoints[i - 1].FirstPoint.Y < _lineStart.Y || (linePoints[i - 1].FirstPoint.Y == _lineStart.Y && linePoints[0].FirstPoint.Y < _lineStart.Y))
                        {
                            if (linePoints[i - 1].FirstPoint.Y == plotArea.Top) {
                                if (linePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePoints[i].FirstPoint.X == plotArea.Left)
                                    {
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    else {
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                            }
                            else {
                                if (linePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                }
                                else if (linePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }
                                ctx.LineTo(linePoints[i].FirstPoint, true, false);
                            }
                        }
                        else if (linePoints[i - 1].FirstPoint.Y == plotArea.Bottom) {
                            if (linePoints[i].FirstPoint.Y == plotArea.Bottom)
                            {
                                ctx.LineTo(linePoints[i].FirstPoint, true, false);
                            }
                            else
                            {
                                if (linePoints[i].FirstPoint.X == plotArea.Left)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                }
                                else {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }
                                ctx.LineTo(linePoints[i].FirstPoint, true, false);
                            }
                        }
                        else {
                            if (linePoints[i].FirstPoint.Y == plotArea.Top) {
                                ctx.LineTo(plotArea.TopLeft, true, false);
                            } else if(linePoints[i].FirstPoint.Y == plotArea.Bottom)
                            {
                                ctx.LineTo(plotArea.BottomLeft, true, false);
                            }
                            ctx.LineTo(linePoints[i].FirstPoint, true, false);
                        }
                    }
                    // Returns to _lineStart. The figure was also begun as closed, so the outline
                    // ends where it began.
                    ctx.LineTo(_lineStart, true, false);
                    ctx.Close();
                }
                // The fill takes the brush key and opacity of entry i, the lower-scale ray of the
                // pair, and is drawn with no outline pen.
                Brush fillBrush = Theme.SolidColorBrushes.MakeOpacityBrush(linePoints[i].Brushkey, linePoints[i].Opacity);
                drawingContext.DrawGeometry(fillBrush, null, streamGeometry);
            }
        }

        /// <summary>
        /// 绘制角度文字
        /// </summary>
        private void DrawAngleText(DrawingContext drawingContext)
        {
            var angle = "";
            Point pt = new Point();
            // A vertical line is labelled 90 directly, which avoids dividing by a zero X span;
            // this also covers a start equal to the end.
            if (_lineEnd.X == _lineStart.X)
            {
                angle = "90";
                if (_lineEnd.Y < _lineStart.Y)
                {
                    pt = new Point(_lineStart.X - 30, _lineStart.Y + 10);
                }
                else {
                    pt = new Point(_lineStart.X - 30, _lineStart.Y - 25);
                }
            }
            else {
                // The angle in whole degrees from atan(|dy/dx|), ignoring direction. For example,
                // dx = 100 and dy = -50 give atan(0.5) ≈ 26.57°, shown as 27.
                angle = (Math.Atan(Math.Abs(1.0 * (_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X))) / Math.PI * 180).ToString("F0");
                // Label placement: 10 below the start when the line goes up or is level, 25 above
                // when it goes down; shifted 8 left for rightward lines and 52 left for leftward
                // ones.
                if (_lineEnd.Y <= _lineStart.Y && _lineEnd.X > _lineStart.X) {
                    pt = new Point(_lineStart.X - 8, _lineStart.Y + 10);
                }
                if (_lineEnd.Y > _lineStart.Y && _lineEnd.X > _lineStart.X)
                {
                    pt = new Point(_lineStart.X - 8, _lineStart.Y - 25);
                }
                if (_lineEnd.Y <= _lineStart.Y && _lineEnd.X < _lineStart.X)
                {
                    pt = new Point(_lineStart.X - 52, _lineStart.Y + 10);
                }
                if (_lineEnd.Y > _lineStart.Y && _lineEnd.X < _lineStart.X)
                {
                    pt = new Point(_lineStart.X - 52, _lineStart.Y - 25);
                }
            }
            // Drawn with theme brush C1 and the smaller font, not the line's own brush.
            var drawAngle = HelperFunctions.GetFormattedText("角度∠：" + angle + "°", Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smaller]);
            drawingContext.DrawText(drawAngle, pt);
        }

        /// <summary>
        /// 判断命中点和射线关系
        /// </summary>
        private bool IsContainPoint(Point point) {

            // Tests the segment from _lineStart to each stored ray end, left list then right, and
            // returns on the first hit. Each test overwrites the endpoints of _lineGeometry.
            foreach (var property in _jiangEnLeftLinePoints)
            {
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = property.FirstPoint;
                if (_lineGeometry.StrokeContains(_hitTestPen, point)) {
                    return true;
                }
            }
            foreach (var property in _jiangEnRightLinePoints)
            {
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = property.FirstPoint;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
