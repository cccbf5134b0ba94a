/*
 * Draws concentric semicircles around the first point, one for each checked line config, with a
 * radius equal to the distance between the two points multiplied by that config's Scale. Each Draw
 * recomputes the arcs in order. UpdateCheckedLineConfigPoint writes a scaled point into every
 * checked config, and AddLinePoint copies the checked configs into _archLinePoints sorted by
 * descending Scale. Drawbackground then fills the bands between consecutive arcs, and
 * DrawLinearGradientBrush strokes and labels each arc. Contains reads the points and list left by
 * the last Draw instead of recomputing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineTool.Model;
using Weldalio.Interface;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 阻力圆弧带
    /// </summary>
    internal class GraphicsResistanceArchLine : GraphicsMultiScaleLinesBase
    {
        public override int ID => 72;
        public override string Name => "圆弧形";

        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }

        public GraphicsResistanceArchLine() : this(new Point(), new Point()) { }
        /// <summary>
        /// Style and line configs come from the stored defaults for this shape, so each new
        /// instance starts from the saved settings.
        /// </summary>
        public GraphicsResistanceArchLine(Point basePoint, Point secondPoint) : base(basePoint, secondPoint)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.DashLineType;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LinePropertyConfigs, new ResistanceArchLine());
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.IsShowTextMark;
        }

        /// <summary>
        /// 重置为默认值
        /// </summary>
        public override void ResetDefaultValue()
        {
            // Applies the configs that InitLinePropertyConfigs produces on a fresh
            // ResistanceArchLine, instead of the stored defaults the constructor reads.
            var linePropertyConfigsDefaultValue = new ResistanceArchLine();
            linePropertyConfigsDefaultValue.InitLinePropertyConfigs();
            SetDefaultValue(linePropertyConfigsDefaultValue.LinePropertyConfigs);
        }

        #region 绘制
        public override void Draw(DrawingContext drawingContext)
        {
            // Cleared on every draw so that arcs for configs unchecked since the last frame
            // disappear.
            _archLinePoints.Clear();
            // Must run before AddLinePoint, which copies each config's FirstPoint; in the other
            // order the arcs would use the points from the previous draw.
            UpdateCheckedLineConfigPoint();
            AddLinePoint();
            // Culling tests only index 0, which holds the largest Scale. If that circle's
            // horizontal span ends left of the plot area or starts right of it, nothing is drawn.
            // Example: centre X 50, radius 30 and Left 100 give 80 < 100, so Draw returns.
            if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                if (_archLinePoints.Count > 0)
                {
                    var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                    double radius = Math.Sqrt(((_archLinePoints[0].FirstPoint.X - _firstPoint.X) * (_archLinePoints[0].FirstPoint.X - _firstPoint.X))
                                                + ((_archLinePoints[0].FirstPoint.Y - _firstPoint.Y) * (_archLinePoints[0].FirstPoint.Y - _firstPoint.Y)));
                    if ((radius + _firstPoint.X < plotArea.Left) || (_firstPoint.X - radius > plotArea.Right))
                    {
                        return;
                    }
                }
            }
            Shareable = true;
            if (_archLinePoints.Count > 0)
            {
                // Fills are drawn first so the arcs and labels from DrawLines sit on top of them.
                Drawbackground(drawingContext);
                DrawLines(drawingContext);
            }
            // The dotted base line is drawn even when no config is checked.
            drawingContext.DrawLine(_dotPen, _firstPoint, _secondPoint);
            // 绘制基准线端点
            if (this.SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
            }
            base.Draw(drawingContext);
        }
        #endregion

        /// <summary>
        /// 用于判断画线所选中的元素
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A first point at the origin is treated as unplaced, so nothing is hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Same culling as Draw, with the largest radius taken from the list the last Draw
            // built.
            if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                if (_archLinePoints.Count > 0)
                {
                    double radius = Math.Sqrt(((_archLinePoints[0].FirstPoint.X - _firstPoint.X) * (_archLinePoints[0].FirstPoint.X - _firstPoint.X))
                                                + ((_archLinePoints[0].FirstPoint.Y - _firstPoint.Y) * (_archLinePoints[0].FirstPoint.Y - _firstPoint.Y)));
                    if ((radius + _firstPoint.X < plotArea.Left) || (_firstPoint.X - radius > plotArea.Right))
                    {
                        return false;
                    }
                }
            }
            // Rejects a centre that lies outside the plot area on the side away from the second
            // point. With the second point to the right, a centre at or past the right edge fails;
            // otherwise a centre at or before the left edge fails. The Y test applies the same
            // rule to bottom and top.
            if (_firstPoint.X < _secondPoint.X)
            {
                if (_firstPoint.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else if (_firstPoint.X <= plotArea.Left)
            {
                return false;
            }
            if (_firstPoint.Y < _secondPoint.Y)
            {
                if (_firstPoint.Y >= plotArea.Bottom)
                {
                    return false;
                }
            }
            else if (_firstPoint.Y <= plotArea.Top)
            {
                return false;
            }

            // The dotted base line is tested first through the shared _lineGeometry; only if it
            // misses are the arcs checked.
            _lineGeometry.StartPoint = _firstPoint;
            _lineGeometry.EndPoint = _secondPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }
            return IsContainLine(point);
        }

        #region 私有方法
        /// <summary>
        /// 更新点的位置
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            // Each checked config gets first + (first - second) × Scale. For a positive Scale this
            // point lies on the line through both anchors, beyond the first point on the side away
            // from the second, at distance |first - second| × Scale. Example: first (200,200),
            // second (200,240) and Scale 0.618 give (200,175.28) and a radius of 24.72. Null or
            // unchecked configs keep their old point.
            foreach (var linePropertyConfig in this.LineConfigs)
            {
                if (linePropertyConfig == null)
                {
                    continue;
                }
                if (!linePropertyConfig.IsChecked)
                {
                    continue;
                }
                Point point = new Point(_firstPoint.X + (_firstPoint.X - _secondPoint.X) * linePropertyConfig.Scale, _firstPoint.Y + (_firstPoint.Y - _secondPoint.Y) * linePropertyConfig.Scale);
                linePropertyConfig.FirstPoint = point;
            }
        }

        /// <summary>
        /// 添加点
        /// </summary>
        private void AddLinePoint()
        {
            // New objects are stored, so the sort below never reorders LineConfigs, and later
            // edits to a config do not reach this list until the next Draw.
            foreach (var linePropertyConfig in this.LineConfigs)
            {
                if (linePropertyConfig.IsChecked)
                {
                    _archLinePoints.Add(new LinePropertyConfig
                    {
                        Index = linePropertyConfig.Index,
                        Brushkey = linePropertyConfig.Brushkey,
                        Scale = linePropertyConfig.Scale,
                        IsChecked = linePropertyConfig.IsChecked,
                        FirstPoint = linePropertyConfig.FirstPoint,
                        Opacity = linePropertyConfig.Opacity,
                    });
                }
            }
            // Descending order lets Drawbackground pair each arc with the next smaller one, and
            // gives Draw and Contains their culling radius at index 0.
            _archLinePoints = _archLinePoints.OrderByDescending(x => x.Scale).ToList();
        }

        /// <summary>
        /// 根据财务设置画线
        /// </summary>
        /// <param name="drawingContext"></param>
        public void DrawLines(DrawingContext drawingContext)
        {
            DrawLinearGradientBrush(drawingContext);
        }

        /// <summary>
        /// 绘制圆弧
        /// </summary>
        /// <param name="drawingContext"></param>
        private void Drawbackground(DrawingContext drawingContext)
        {
            // Where a smaller arc i + 1 follows, the path runs along arc i, crosses to the start
            // of arc i + 1, runs along it and returns to the start of arc i, so the fill covers
            // the band between them. The last arc has no successor and is filled as a half disc in
            // its config's brush and opacity.
            for (int i = 0; i < _archLinePoints.Count; i++)
            {
                if (_archLinePoints[i].IsChecked)
                {
                    double radius = Math.Sqrt(((_archLinePoints[i].FirstPoint.X - _firstPoint.X) * (_archLinePoints[i].FirstPoint.X - _firstPoint.X))
                                                + ((_archLinePoints[i].FirstPoint.Y - _firstPoint.Y) * (_archLinePoints[i].FirstPoint.Y - _firstPoint.Y)));
                    var pathFigure = new PathFigure();
                    // Screen Y grows downward, so a scaled point at or below the centre gives an
                    // arc swept clockwise from left to right over the top half, and a point above
                    // gives the bottom half. The band draws both of its arcs on arc i's side.
                    if (_archLinePoints[i].FirstPoint.Y >= _firstPoint.Y)
                    {
                        pathFigure.StartPoint = new Point(_firstPoint.X - radius, _firstPoint.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(_firstPoint.X + radius, _firstPoint.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                        if (i < _archLinePoints.Count - 1)
                        {
                            var newRadius = Math.Sqrt(((_archLinePoints[i + 1].FirstPoint.X - _firstPoint.X) * (_archLinePoints[i + 1].FirstPoint.X - _firstPoint.X))
                                               + ((_archLinePoints[i + 1].FirstPoint.Y - _firstPoint.Y) * (_archLinePoints[i + 1].FirstPoint.Y - _firstPoint.Y)));
                            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X - newRadius, _firstPoint.Y), true));
                            pathFigure.Segments.Add(new ArcSegment(new Point(_firstPoint.X + newRadius, _firstPoint.Y), new Size(newRadius, newRadius), 0, false, SweepDirection.Clockwise, true));
                            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X - radius, _firstPoint.Y), true));
                        }
                    }
                    else
                    {
                        pathFigure.StartPoint = new Point(_firstPoint.X + radius, _firstPoint.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(_firstPoint.X - radius, _firstPoint.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                        if (i < _archLinePoints.Count - 1)
                        {
                            var newRadius = Math.Sqrt(((_archLinePoints[i + 1].FirstPoint.X - _firstPoint.X) * (_archLinePoints[i + 1].FirstPoint.X - _firstPoint.X))
                                               + ((_archLinePoints[i + 1].FirstPoint.Y - _firstPoint.Y) * (_archLinePoints[i + 1].FirstPoint.Y - _firstPoint.Y)));
                            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X + newRadius, _firstPoint.Y), true));
                            pathFigure.Segments.Add(new ArcSegment(new Point(_firstPoint.X - newRadius, _firstPoint.Y), new Size(newRadius, newRadius), 0, false, SweepDirection.Clockwise, true));
                            pathFigure.Segments.Add(new LineSegment(new Point(_firstPoint.X + radius, _firstPoint.Y), true));
                        }
                    }
                    var pathGeometry = new PathGeometry();
                    pathGeometry.Figures.Add(pathFigure);
                    var brush = SolidColorBrushes.MakeOpacityBrush(_archLinePoints[i].Brushkey, _archLinePoints[i].Opacity);
                    drawingContext.DrawGeometry(brush, null, pathGeometry);
                }
            }
        }

        /// <summary>
        /// 绘制渐变弧线
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawLinearGradientBrush(DrawingContext drawingContext)
        {
            foreach (var lineConfig in _archLinePoints)
            {
                if (lineConfig == null)
                {
                    continue;
                }
                if (!lineConfig.IsChecked)
                {
                    continue;
                }
                // Radius and side match Drawbackground, so each stroke lies on the edge of its
                // band.
                double radius = Math.Sqrt(((lineConfig.FirstPoint.X - _firstPoint.X) * (lineConfig.FirstPoint.X - _firstPoint.X))
                                                        + ((lineConfig.FirstPoint.Y - _firstPoint.Y) * (lineConfig.FirstPoint.Y - _firstPoint.Y)));
                var pathFigure = new PathFigure();
                if (lineConfig.FirstPoint.Y >= _firstPoint.Y)
                {
                    pathFigure.StartPoint = new Point(_firstPoint.X - radius, _firstPoint.Y);
                    pathFigure.Segments.Add(new ArcSegment(new Point(_firstPoint.X + radius, _firstPoint.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                }
                else
                {
                    pathFigure.StartPoint = new Point(_firstPoint.X + radius, _firstPoint.Y);
                    pathFigure.Segments.Add(new ArcSegment(new Point(_firstPoint.X - radius, _firstPoint.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                }
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                drawingContext.DrawGeometry(null, _normalPen, pathGeometry);
                // The label is Scale with three decimals (0.5 becomes "0.500"), centred on the
                // centre's X, and placed 3 pixels above an upper arc or just below a lower one.
                if (this.IsShowTextMark == true)
                {
                    var formattedletter = ChartHelpers.GetFormattedText(lineConfig.Scale.ToString("F3") ?? "", _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                    if (lineConfig.FirstPoint.Y >= _firstPoint.Y)
                    {
                        drawingContext.DrawText(formattedletter, new Point { X = _firstPoint.X - formattedletter.Width / 2, Y = _firstPoint.Y - radius - formattedletter.Height - 3 });
                    }
                    else
                    {
                        drawingContext.DrawText(formattedletter, new Point { X = _firstPoint.X - formattedletter.Width / 2, Y = _firstPoint.Y + radius });
                    }
                }
            }
        }

        /// <summary>
        /// 点是否包含于当前画线元素中
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsContainLine(Point point)
        {
            // Uses each config's FirstPoint as set by the last Draw; any single hit returns true,
            // so config order does not matter.
            foreach (var lineConfig in this.LineConfigs)
            {
                if (lineConfig.IsChecked)
                {
                    double radius = Math.Sqrt(((lineConfig.FirstPoint.X - _firstPoint.X) * (lineConfig.FirstPoint.X - _firstPoint.X))
                                                + ((lineConfig.FirstPoint.Y - _firstPoint.Y) * (lineConfig.FirstPoint.Y - _firstPoint.Y)));
                    var pathFigure = new PathFigure();
                    if (lineConfig.FirstPoint.Y >= _firstPoint.Y)
                    {
                        pathFigure.StartPoint = new Point(_firstPoint.X - radius, _firstPoint.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(_firstPoint.X + radius, _firstPoint.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                    }
                    else
                    {
                        pathFigure.StartPoint = new Point(_firstPoint.X + radius, _firstPoint.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(_firstPoint.X - radius, _firstPoint.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                    }
                    // The arc is added to the shared _pathGeometry only for this test and removed
                    // right after, so each check sees one arc and the geometry stays empty between
                    // calls. Only the stroke is tested, so a point inside a band but away from
                    // every arc misses.
                    _pathGeometry.Figures.Add(pathFigure);
                    bool flag = _pathGeometry.StrokeContains(_hitTestPen, point);
                    _pathGeometry.Figures.Remove(pathFigure);
                    if (flag)
                    {
                        return flag;
                    }
                }
            }
            return false;          
        }
        #endregion

        #region 私有字段
        /// <summary>
        /// Scratch geometry reused by IsContainLine; it holds no figures outside that method.
        /// </summary>
        private PathGeometry _pathGeometry = new PathGeometry();
        /// <summary>
        /// Checked configs in descending Scale order, rebuilt by each Draw and read by Contains.
        /// </summary>
        private List<LinePropertyConfig> _archLinePoints = new List<LinePropertyConfig>();
        #endregion
    }
}
