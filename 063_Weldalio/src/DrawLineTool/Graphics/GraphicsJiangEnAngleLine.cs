/*
 * Draws a fan of rays out from the first anchor, one pair of rays for each checked scale in
 * LineConfigs, fills the wedges between neighbouring rays, and labels the scales and the slope
 * angle of the base ray. Each Draw clips the base segment to the plot area and decides whether the
 * drawing is shown. UpdateCheckedLineProperty then turns every checked scale into ray endpoints,
 * sorted into one list of rays nearer the vertical and one nearer the horizontal. DrawBackground
 * fills between consecutive rays of each list, the rays are stroked with the normal pen, and
 * DrawAngleText adds the angle. Contains hit-tests against the lists left by the most recent Draw,
 * so it finds nothing until Draw has filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.UI;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsJiangEnAngleLine : GraphicsMultiScaleLinesBase
    {
        public override int ID => 82;


        public override string Name => "江恩角度线";

        /// <summary>
        /// Endpoints of the rays nearer the vertical through the first anchor. Each entry's
        /// FirstPoint is the clipped endpoint and its Scale is folded to at most 1. The list is
        /// rebuilt on every Draw and sorted by that Scale in descending order, so entries with
        /// Scale 1 come first.
        /// </summary>
        private List<LinePropertyConfig> _jiangEnLeftLinePoints = new List<LinePropertyConfig>();
        /// <summary>
        /// The matching list for rays nearer the horizontal through the first anchor. A scale-1
        /// config adds the same endpoint to both lists.
        /// </summary>
        private List<LinePropertyConfig> _jiangEnRightLinePoints = new List<LinePropertyConfig>();

        /// <summary>
        /// Maps each label's screen position to the scale text shown there. It is keyed by Point,
        /// so when two configs put their labels on the same spot, only the first text is kept.
        /// </summary>
        private Dictionary<Point, string> _jiangEnTaggingPoints = new Dictionary<Point, string>();

        public GraphicsJiangEnAngleLine() : this(new Point(), new Point())
        {
        }

        public GraphicsJiangEnAngleLine(Point start, Point end) : base(start, end)
        {
            // Copies pen brush, opacity, thickness and dash style from the JiangEnAngleLine
            // defaults held by NewLinePropertyManger.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.DashLineType;
            // Sets IsChecked on every enumerated default config whose Scale is exactly 1 before
            // the list is passed on, so the base ray is checked in each new drawing whatever the
            // stored default says.
            foreach (var model in NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LinePropertyConfigs)
            {
                if (model.Scale == 1)
                {
                    model.IsChecked = true;
                }
            }

            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LinePropertyConfigs, new Model.JiangEnAngleLine());
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.IsShowTextMark;
        }

        /// <summary>
        /// Rebuilds the scale list from a fresh Model.JiangEnAngleLine after
        /// InitLinePropertyConfigs and passes null where the constructor passes a model. Unlike the
        /// constructor, it neither forces the scale-1 entry to checked nor touches the pen style.
        /// </summary>
        public override void ResetDefaultValue()
        {
            var config = new Model.JiangEnAngleLine();
            config.InitLinePropertyConfigs();
            SetDefaultValue(config.LinePropertyConfigs, null);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // When HalfGraphicsIsOutArea reports the anchors out of area, nothing is drawn and the
            // ray lists keep their previous contents. Contains applies the same test first, so in
            // this state the old lists are never hit-tested.
            if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
                return;
            var point1 = _firstPoint;
            var point2 = _secondPoint;
            var pt1 = point1;
            var pt2 = point2;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // pt1 and pt2 start as the two anchors and receive the clipped segment through both.
            // Which one is used next depends on whether the drawing runs leftward.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, point1, point2, ref pt1, ref pt2);
            // Both lists are emptied here because UpdateCheckedLineProperty only appends to them;
            // without this, each redraw would stack another copy of every ray.
            _jiangEnLeftLinePoints.Clear();
            _jiangEnRightLinePoints.Clear();
            // When the second anchor lies left of the first, the base ray runs toward pt1,
            // otherwise toward pt2. If that ray crosses the plot area, the drawing is enabled.
            if (_secondPoint.X < _firstPoint.X)
            {
                if (DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, pt1))
                {
                    Shareable = true;
                }
            }
            else
            {
                if (DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, pt2))
                {
                    Shareable = true;
                }
            }

            // diffX and diffY form the base vector from the first to the second anchor in screen
            // units, and every scaled ray is derived from it. For example, anchors (100,200) and
            // (200,100) give diffX 100 and diffY -100.
            var diffX = _secondPoint.X - _firstPoint.X;
            var diffY = _secondPoint.Y - _firstPoint.Y;
            // This must run before any painting below: it fills both ray lists and the label map.
            // It can also set Shareable itself when a scaled ray crosses the plot area even though
            // the base ray does not.
            UpdateCheckedLineProperty(plotArea, diffX, diffY);

            // The return comes after the lists are rebuilt, so Contains still has current rays to
            // test even when nothing is painted.
            if (!Shareable)
            {
                return;
            }

            // Fills are painted before the rays, so the strokes lie on top of the wedge fills.
            DrawBackground(drawingContext, _jiangEnLeftLinePoints, plotArea);
            DrawBackground(drawingContext, _jiangEnRightLinePoints, plotArea);
            // Each ray is a straight segment from the first anchor to its clipped endpoint.
            // Scale-1 entries exist in both lists, so that ray is stroked twice.
            foreach (var modelConfig in _jiangEnLeftLinePoints)
            {
                drawingContext.DrawLine(_normalPen, _firstPoint, modelConfig.FirstPoint);
            }

            foreach (var modelConfig in _jiangEnRightLinePoints)
            {
                drawingContext.DrawLine(_normalPen, _firstPoint, modelConfig.FirstPoint);
            }

            // A null IsShowTextMark is handled like false: no scale labels and no angle text are
            // drawn.
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    // Each label is drawn at its precomputed offset position with the line brush
                    // and the smallest theme font.
                    foreach (var item in _jiangEnTaggingPoints)
                    {
                        var angleFt = DrawlineUtil.GetFormattedText(item.Value, _lineBrush,
                            Theme.Fonts[FontKeys.Smallest]);
                        var textPoint = new Point(item.Key.X, item.Key.Y);
                        drawingContext.DrawText(angleFt, textPoint);
                    }

                    DrawAngleText(drawingContext);
                }
            }
            
            // DrawSpeedMultiKeyPointIndex and base.Draw run whether or not the labels were shown.
            DrawSpeedMultiKeyPointIndex(drawingContext);
            //绘制选中区域
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first anchor at the origin is treated as not yet placed, so nothing is hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
                return false;
            // Hit-testing uses the lists built by the last Draw; before any Draw they are empty
            // and nothing matches.
            return IsContainPoint(point);
        }

        /// <summary>
        /// 根据偏移量获取相关的关键点
        /// </summary>
        /// <param name="plotArea">绘图区域</param>
        /// <param name="diffX">X坐标偏移量</param>
        /// <param name="diffY">Y坐标偏移量</param>
        private void UpdateCheckedLineProperty(Rect plotArea, double diffX, double diffY)
        {
            // Only the label map is cleared here; the ray lists are cleared by Draw, so calling
            // this method on its own would append to the previous rays.
            _jiangEnTaggingPoints.Clear();
            foreach (var configModel in LineConfigs)
            {
                if (!configModel.IsChecked)
                    continue;
                // The horizontal-side point keeps the second anchor's Y and scales the X offset.
                // With anchors (100,200) and (200,100) and Scale 0.5, xFactor is 150, pointFactor
                // is (150,100) and its label sits at (160,94).
                var xFactor = diffX * configModel.Scale + _firstPoint.X;
                var pointFactor = new Point(xFactor, _secondPoint.Y);
                var textPointFactor = new Point(pointFactor.X + 10, pointFactor.Y - 6);

                // The result is the endpoint that GetSeglineByTwoPoints gives for the line from
                // the first anchor through pointFactor, so only pointFactor's direction survives.
                // DrawBackground later compares these endpoints exactly against the plot-area
                // edges.
                var point1 = CalculatePoint(pointFactor, plotArea);

                // The vertical-side point keeps the second anchor's X and scales the Y offset. In
                // the same example, yFactor is 150, yPointFactor is (200,150) and its label sits
                // at (210,138).
                var yFactor = diffY * configModel.Scale + _firstPoint.Y;
                var yPointFactor = new Point(_secondPoint.X, yFactor);
                var yTextPointFactor = new Point(yPointFactor.X + 10, yPointFactor.Y - 12);

                var point2 = CalculatePoint(yPointFactor, plotArea);

                // Scales above 1 are stored as their reciprocal, so configs 2 and 0.5 both store
                // 0.5. Their rays point the same way, because (2·dx, dy) is parallel to (dx,
                // 0.5·dy). The sort places them next to each other, and DrawBackground then skips
                // the empty wedge between them.
                var scale = configModel.Scale;
                // For a Scale above 1, the stretched-X ray point1 is the flatter one, so it goes
                // to the right list and point2 to the left. This is the reverse of the branch for
                // scales below 1.
                if (configModel.Scale > 1)
                {
                    scale = 1 / configModel.Scale;
                    _jiangEnRightLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = configModel.Index,
                        Scale = scale,
                        Brushkey = configModel.Brushkey,
                        IsChecked = true,
                        FirstPoint = point1,
                        Opacity = configModel.Opacity
                    });
                    _jiangEnLeftLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = configModel.Index,
                        Scale = scale,
                        Brushkey = configModel.Brushkey,
                        IsChecked = true,
                        FirstPoint = point2,
                        Opacity = configModel.Opacity
                    });
                    // Each scaled ray is also tested, so the drawing is shown as soon as any of
                    // its rays crosses the plot area.
                    if (!Shareable && DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, point1))
                    {
                        Shareable = true;
                    }

                    if (!Shareable && DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, point2))
                    {
                        Shareable = true;
                    }

                    // The label for Scale S is placed where its steeper ray crosses the horizontal
                    // through the second anchor: for S = 2 in the example, that is (160,94). A 0.5
                    // config produces the same key, so whichever comes first in LineConfigs
                    // supplies the text.
                    textPointFactor = new Point((diffX / configModel.Scale) + _firstPoint.X + 10,
                        _secondPoint.Y - 6);

                    // The ContainsKey guard is needed because Dictionary.Add throws on a duplicate
                    // key.
                    if (!_jiangEnTaggingPoints.ContainsKey(textPointFactor))
                        _jiangEnTaggingPoints.Add(textPointFactor, configModel.Scale.ToString("F3"));

                    // Mirrors the previous label on the vertical through the second anchor, where
                    // the flatter ray crosses it: (210,138) for S = 2 in the example.
                    yTextPointFactor = new Point((_secondPoint.X + 10), (diffY / configModel.Scale) + _firstPoint.Y-12);

                    if (!_jiangEnTaggingPoints.ContainsKey(yTextPointFactor))
                        _jiangEnTaggingPoints.Add(yTextPointFactor, configModel.Scale.ToString("F3"));
                }
                else if (configModel.Scale == 1)
                {
                    // With Scale 1, both candidate points equal the second anchor, so one label is
                    // enough and both lists receive the same endpoint. No crossing test is needed
                    // here because Draw already tested the base ray.
                    if (!_jiangEnTaggingPoints.ContainsKey(textPointFactor))
                        _jiangEnTaggingPoints.Add(textPointFactor, configModel.Scale.ToString("F3"));

                    _jiangEnLeftLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = configModel.Index,
                        Scale = scale,
                        Brushkey = configModel.Brushkey,
                        IsChecked = true,
                        FirstPoint = point1,
                        Opacity = configModel.Opacity
                    });
                    _jiangEnRightLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = configModel.Index,
                        Scale = scale,
                        Brushkey = configModel.Brushkey,
                        IsChecked = true,
                        FirstPoint = point2,
                        Opacity = configModel.Opacity
                    });
                }
                else
                {
                    // Scales below 1 keep their value. point1 is the steeper ray and goes to the
                    // left list, point2 is the flatter one and goes to the right list, and each
                    // gets its own label at its unclipped position.
                    if (!_jiangEnTaggingPoints.ContainsKey(textPointFactor))
                        _jiangEnTaggingPoints.Add(textPointFactor, configModel.Scale.ToString("F3"));
                    if (!_jiangEnTaggingPoints.ContainsKey(yTextPointFactor))
                        _jiangEnTaggingPoints.Add(yTextPointFactor, configModel.Scale.ToString("F3"));
                    _jiangEnLeftLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = configModel.Index,
                        Scale = scale,
                        Brushkey = configModel.Brushkey,
                        IsChecked = true,
                        FirstPoint = point1,
                        Opacity = configModel.Opacity
                    });
                    _jiangEnRightLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = configModel.Index,
                        Scale = scale,
                        Brushkey = configModel.Brushkey,
                        IsChecked = true,
                        FirstPoint = point2,
                        Opacity = configModel.Opacity
                    });
                    if (!Shareable && DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, point1))
                    {
                        Shareable = true;
                    }

                    if (!Shareable && DrawlineUtil.IsLineCrossPlotArea(plotArea, _firstPoint, point2))
                    {
                        Shareable = true;
                    }
                }
            }

            // Descending order puts Scale 1 first and each following entry further from the base
            // ray, which is the neighbour order DrawBackground fills between.
            _jiangEnLeftLinePoints =
                _jiangEnLeftLinePoints.OrderByDescending(x => x.Scale).ToList();

            _jiangEnRightLinePoints = _jiangEnRightLinePoints.OrderByDescending(x => x.Scale).ToList();
        }

        /// <summary>
        /// Makes the same choice Draw makes for the base ray. The output bound to the first-anchor
        /// argument (pt2) is used when the drawing runs leftward; otherwise the output bound to the
        /// passed point (pt1) is used.
        /// </summary>
        private Point CalculatePoint(Point point, Rect plotArea)
        {
            var pt1 = point;
            var pt2 = _firstPoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, point, ref pt2, ref pt1);
            if (_secondPoint.X < _firstPoint.X)
            {
                return pt2;
            }

            return pt1;
        }

        /// <summary>
        /// 绘制面范围内的多边形绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="linePointsConfig">线的类型</param>
        /// <param name="plotArea">绘制区域</param>
        private void DrawBackground(DrawingContext drawingContext, List<LinePropertyConfig> linePointsConfig,
            Rect plotArea)
        {
            // Each polygon spans a pair of neighbouring rays, so the loop starts at 1, and a list
            // with fewer than two rays fills nothing.
            for (int i = 1; i < linePointsConfig.Count; i++)
            {
                // Rays with nearly equal Scale point the same way and would enclose no area.
                if (Math.Abs(linePointsConfig[i - 1].Scale - linePointsConfig[i].Scale) < 0.01)
                    continue;
                var streamGeometry = new StreamGeometry();
                using (var ctx = streamGeometry.Open())
                {
                    // The figure is filled and closed, and it starts at the first anchor, which is
                    // the apex of every wedge.
                    ctx.BeginFigure(_firstPoint, true, true);
                    ctx.LineTo(linePointsConfig[i - 1].FirstPoint, true, false);
                    // Endpoints to the right of the first anchor are routed through the right-hand
                    // plot corners; the else branch mirrors every case with the left-hand corners.
                    if (linePointsConfig[i - 1].FirstPoint.X > _firstPoint.X)
                    {
                        // Chooses between the upper and lower half. Screen Y grows downward, so a
                        // smaller Y is above the anchor; a ray exactly level with the anchor takes
                        // the side of the list's first ray.
                        if (linePointsConfig[i - 1].FirstPoint.Y < _firstPoint.Y ||
                            (linePointsConfig[i - 1].FirstPoint.Y == _firstPoint.Y &&
                             linePointsConfig[0].FirstPoint.Y < _firstPoint.Y))
                        {
                            // Example: in a plot area from (0,0) to (800,600), with the anchor at
                            // (100,500), a previous endpoint (300,0) and a next endpoint
                            // (800,350), the path runs anchor → (300,0) → TopRight (800,0) →
                            // (800,350) → anchor.
                            if (linePointsConfig[i - 1].FirstPoint.Y == plotArea.Top)
                            {
                                if (linePointsConfig[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePointsConfig[i].FirstPoint.X == plotArea.Right)
                                    {
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                    }
                                    else
                                    {
                                        // A next endpoint on the bottom edge needs both right
                                        // corners; without them, the fill would cut straight
                                        // across the plot area.
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                    }

                                    ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                // The previous endpoint is on the right edge. A corner is added
                                // only when the next endpoint has reached the bottom or top edge;
                                // two endpoints on the right edge join directly.
                                if (linePointsConfig[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                }
                                else if (linePointsConfig[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                }

                                ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                            }
                        }
                        else
                        {
                            // Same routing for the lower half, with the corners visited from the
                            // bottom.
                            if (linePointsConfig[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                if (linePointsConfig[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePointsConfig[i].FirstPoint.X == plotArea.Right)
                                    {
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                    }

                                    ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                if (linePointsConfig[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopRight, true, false);
                                }
                                else if (linePointsConfig[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomRight, true, false);
                                }

                                ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                            }
                        }
                    }
                    else
                    {
                        // Left-hand mirror of the upper and lower cases above, using TopLeft and
                        // BottomLeft.
                        if (linePointsConfig[i - 1].FirstPoint.Y < _firstPoint.Y ||
                            (linePointsConfig[i - 1].FirstPoint.Y == _firstPoint.Y &&
                             linePointsConfig[0].FirstPoint.Y < _firstPoint.Y))
                        {
                            if (linePointsConfig[i - 1].FirstPoint.Y == plotArea.Top)
                            {
                                if (linePointsConfig[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePointsConfig[i].FirstPoint.X == plotArea.Left)
                                    {
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                    }

                                    ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                if (linePointsConfig[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                }
                                else if (linePointsConfig[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }

                                ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                            }
                        }
                        else
                        {
                            if (linePointsConfig[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                if (linePointsConfig[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePointsConfig[i].FirstPoint.X == plotArea.Left)
                                    {
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                    }

                                    ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                if (linePointsConfig[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }
                                else if (linePointsConfig[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                }

                                ctx.LineTo(linePointsConfig[i].FirstPoint, true, false);
                            }
                        }
                    }

                    // The figure returns to the apex so that it closes as a wedge.
                    ctx.LineTo(_firstPoint, true, false);
                    ctx.Close();
                }

                // The wedge colour comes from the outer ray of the pair (index i) at that config's
                // opacity. The geometry is filled with no outline pen.
                var backGroundBrush =
                    Theme.SolidColorBrushes.MakeOpacityBrush(linePointsConfig[i].Brushkey,
                        linePointsConfig[i].Opacity);

                drawingContext.DrawGeometry(backGroundBrush, null, streamGeometry);
            }
        }


        /// <summary>
        /// 绘制角度文字
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawAngleText(DrawingContext drawingContext)
        {
            string angle;
            var textPoint = new Point();
            // A vertical base ray would make the slope divide by zero, so it is labelled 90
            // directly. The text sits left of the anchor, below it when the ray points up.
            if (_secondPoint.X == _firstPoint.X)
            {
                angle = "90";
                if (_secondPoint.Y < _firstPoint.Y)
                {
                    textPoint = new Point(_firstPoint.X - 30, _firstPoint.Y + 10);
                }
                else
                {
                    textPoint = new Point(_firstPoint.X - 30, _firstPoint.Y - 25);
                }
            }
            else
            {
                // The angle is measured from the horizontal and ranges from 0 to 90 whatever the
                // direction: anchors (100,200) and (200,100) give a slope of 1 and the text "45".
                var ang = Math.Abs((_secondPoint.Y - _firstPoint.Y) / (_secondPoint.X - _firstPoint.X));
                angle = (Math.Atan(ang) / Math.PI * 180).ToString("F0");
                // The X values differ in this branch, so exactly one of the four tests matches.
                // The text goes on the vertical side opposite the ray, and further left when the
                // ray runs leftward; a horizontal ray counts as upward.
                if (_secondPoint.Y <= _firstPoint.Y && _secondPoint.X > _firstPoint.X)
                {
                    textPoint = new Point(_firstPoint.X - 8, _firstPoint.Y + 10);
                }

                if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X > _firstPoint.X)
                {
                    textPoint = new Point(_firstPoint.X - 8, _firstPoint.Y - 25);
                }

                if (_secondPoint.Y <= _firstPoint.Y && _secondPoint.X < _firstPoint.X)
                {
                    textPoint = new Point(_firstPoint.X - 52, _firstPoint.Y + 10);
                }

                if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X < _firstPoint.X)
                {
                    textPoint = new Point(_firstPoint.X - 52, _firstPoint.Y - 25);
                }
            }

            // The angle text uses brush C1 and the smaller font, unlike the scale labels, which
            // use the line brush.
            var angleFt = DrawlineUtil.GetFormattedText("角度∠：" + angle + "°", Theme.Brushes[BrushKeys.C1],
                Theme.Fonts[FontKeys.Smaller]);
            drawingContext.DrawText(angleFt, textPoint);
        }

        /// <summary>
        /// Only the ray segments from the first anchor to each endpoint are tested; a click inside
        /// a wedge fill but away from every ray is not a hit.
        /// </summary>
        private bool IsContainPoint(Point point)
        {
            foreach (var modelConfig in _jiangEnLeftLinePoints)
            {
                if (IsContainsPoint(point, _firstPoint, modelConfig.FirstPoint))
                {
                    return true;
                }
            }

            foreach (var modelConfig in _jiangEnRightLinePoints)
            {
                if (IsContainsPoint(point, _firstPoint, modelConfig.FirstPoint))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
