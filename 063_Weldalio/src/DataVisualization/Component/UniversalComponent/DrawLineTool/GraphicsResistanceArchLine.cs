/*
 * Draws concentric half-circle arcs centred on the first handle, with a dotted line to the second
 * handle. Each checked config's FirstPoint is the second handle reflected through the first and
 * scaled by Scale; its distance to the first handle is the arc radius. Draw recomputes those
 * points on LineConfigs, copies the checked ones into _archLinePoints sorted by Scale descending,
 * fills bands, strokes the arcs and may label them. Contains first checks visibility and the
 * handle line, then rebuilds the arcs from LineConfigs, so it relies on FirstPoint values set by
 * the last Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 弧线
    /// </summary>
    class GraphicsResistanceArchLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public override int ID => 72;
        public override string Name => "圆弧形";
        public override int HandleCount => 2;
        public GraphicsResistanceArchLine() : this(new Point(), new Point())
        {
        }
        /// <summary>
        /// Reusable geometry for hit testing. IsContainLine adds one figure, tests it and removes
        /// it again, so it holds no figures between calls.
        /// </summary>
        PathGeometry _pathGeometry = new PathGeometry();
        /// <summary>
        /// Rebuilt on each Draw from the checked LineConfigs and sorted by Scale descending.
        /// Element 0 is the entry with the largest Scale.
        /// </summary>
        List<LinePropertyConfig> _archLinePoints = new List<LinePropertyConfig>();

        public GraphicsResistanceArchLine(Point basePoint, Point secondPoint) : base(basePoint, secondPoint)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.DashLineType;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LinePropertyConfigs, new ResistanceArchLine());
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.IsShowTextMark;
        }
        #region Style
        public void ResetDefaultValue()
        {
            var obj = new ResistanceArchLine();
            obj.InitLinePropertyConfigs();
            SetDefaultValue(obj.LinePropertyConfigs, null);
        }
        #endregion
        public override void Draw(DrawingContext drawingContext)
        {
            // FirstPoint values must be refreshed before they are copied, so the clear–update–copy
            // order is required.
            _archLinePoints.Clear();
            //根据锚点设置比例参数
            UpdateCheckedLineConfigPoint();
            AddLinePoint();
            //判断关键点是否在指定区域
            if (FixedGraphicsIsOutArea(_lineStart, _lineEnd) && _archLinePoints.Count > 0)
            {
                var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                // endX is the radius of the largest-Scale arc. When the handles fall outside the
                // area, drawing is skipped only if the arc's full horizontal span [start.X − r,
                // start.X + r] lies entirely left or entirely right of the plot.
                var endX = Math.Sqrt((_archLinePoints[0].FirstPoint.X - _lineStart.X) * (_archLinePoints[0].FirstPoint.X - _lineStart.X) + (_archLinePoints[0].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[0].FirstPoint.Y - _lineStart.Y));
                if (endX + _lineStart.X < plotArea.Left || _lineStart.X - endX > plotArea.Right)
                {
                    return;
                }
            }
            Shareable = true;
            var brush = GetBrush();
            if (_archLinePoints.Count > 0)
            {
                Drawbackground(drawingContext);
                DrawLines(drawingContext, brush);
            }
            // The guide line between the handles is dotted and one pixel thicker than the
            // configured line.
            var dashPen = GetPen(LineBrushKey, LineThickness + 1, DashStyles.Dot, 1);
            drawingContext.DrawLine(dashPen, _lineStart, _lineEnd);
            if (SettingKeyPoints)
            {
                // Handle numbers are drawn 5 px left of and 6 px below each handle.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            if (_lineStart.X == 0 && _lineStart.Y == 0) { return false; }
            //判断关键点是否在指定区域
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Same horizontal visibility test as Draw, so an arc that is not drawn cannot be hit.
            if (FixedGraphicsIsOutArea(_lineStart, _lineEnd) && _archLinePoints.Count > 0)
            {
                var endX = Math.Sqrt((_archLinePoints[0].FirstPoint.X - _lineStart.X) * (_archLinePoints[0].FirstPoint.X - _lineStart.X) + (_archLinePoints[0].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[0].FirstPoint.Y - _lineStart.Y));
                if (endX + _lineStart.X < plotArea.Left || _lineStart.X - endX > plotArea.Right)
                {
                    return false;
                }
            }
            // A start handle at or beyond the plot edge on the side facing the end handle makes
            // the whole drawing unhittable; the same test is repeated vertically below.
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else
            {
                if (_lineStart.X <= plotArea.Left)
                {
                    return false;
                }
            }
            if (_lineStart.Y < _lineEnd.Y)
            {
                if (_lineStart.Y >= plotArea.Bottom)
                {
                    return false;
                }
            }
            else
            {
                if (_lineStart.Y <= plotArea.Top)
                {
                    return false;
                }
            }
            _lineGeometry.StartPoint = _lineStart;
            _lineGeometry.EndPoint = _lineEnd;
            // The dotted handle line is tested first; the arcs only if it misses.
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }
            return IsContainLine(point);
        }
        void UpdateCheckedLineConfigPoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    // FirstPoint = start + (start − end) × Scale. For example, start (100,200),
                    // end (100,150) and Scale 0.5 give (100,225), so the radius is 25. In general
                    // the radius is |Scale| times the handle distance.
                    var tempLeft = new Point(_lineStart.X + (_lineStart.X - _lineEnd.X) * item.Scale, _lineStart.Y + (_lineStart.Y - _lineEnd.Y) * item.Scale);
                    item.FirstPoint = tempLeft;
                }
            }
        }
        void AddLinePoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item.IsChecked)
                {
                    _archLinePoints.Add(new LinePropertyConfig() { Index = item.Index, Brushkey = item.Brushkey, Scale = item.Scale, IsChecked = item.IsChecked, FirstPoint = item.FirstPoint, Opacity = item.Opacity });
                }
            }
            // Sorted by Scale descending; for positive scales this puts the outermost arc first.
            _archLinePoints = _archLinePoints.OrderByDescending(x => x.Scale).ToList();
        }
        public void DrawLines(DrawingContext drawingContext, Brush brush)
        {
            var pen = GetPen();
            DrawLinearGradientBrush(drawingContext, pen, brush);
        }
        /// <summary>
        /// For each arc that has a next entry, the figure joins the current arc and the next arc
        /// with straight segments and fills it at 0.15 opacity of the entry's brush. The last entry
        /// gets only its own arc, so its fill covers that half-disc.
        /// </summary>
        void Drawbackground(DrawingContext drawingContext)
        {
            for (int i = 0; i < _archLinePoints.Count; i++)
            {
                if (_archLinePoints[i].IsChecked)
                {
                    var radius = Math.Sqrt((_archLinePoints[i].FirstPoint.X - _lineStart.X) * (_archLinePoints[i].FirstPoint.X - _lineStart.X) + (_archLinePoints[i].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[i].FirstPoint.Y - _lineStart.Y));
                    PathFigure figure = new PathFigure();
                    // A FirstPoint level with or below the centre gives a clockwise sweep from
                    // left to right, which on screen (Y down) bulges upward toward the second
                    // handle. Otherwise the arc runs right to left and bulges downward.
                    if (_archLinePoints[i].FirstPoint.Y >= _lineStart.Y)
                    {
                        figure.StartPoint = new Point(_lineStart.X - radius, _lineStart.Y);
                        figure.Segments.Add(new ArcSegment(new Point(_lineStart.X + radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                        if (i < _archLinePoints.Count - 1)
                        {
                            var nextRadius = Math.Sqrt((_archLinePoints[i + 1].FirstPoint.X - _lineStart.X) * (_archLinePoints[i + 1].FirstPoint.X - _lineStart.X) + (_archLinePoints[i + 1].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[i + 1].FirstPoint.Y - _lineStart.Y));
                            figure.Segments.Add(new LineSegment(new Point(_lineStart.X - nextRadius, _lineStart.Y), true));
                            figure.Segments.Add(new ArcSegment(new Point(_lineStart.X + nextRadius, _lineStart.Y), new Size(nextRadius, nextRadius), 0, false, SweepDirection.Clockwise, true));
                            figure.Segments.Add(new LineSegment(new Point(_lineStart.X - radius, _lineStart.Y), true));
                        }
                    }
                    else
                    {
                        figure.StartPoint = new Point(_lineStart.X + radius, _lineStart.Y);
                        figure.Segments.Add(new ArcSegment(new Point(_lineStart.X - radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                        if (i < _archLinePoints.Count - 1)
                        {
                            var nextRadius = Math.Sqrt((_archLinePoints[i + 1].FirstPoint.X - _lineStart.X) * (_archLinePoints[i + 1].FirstPoint.X - _lineStart.X) + (_archLinePoints[i + 1].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[i + 1].FirstPoint.Y - _lineStart.Y));
                            figure.Segments.Add(new LineSegment(new Point(_lineStart.X + nextRadius, _lineStart.Y), true));
                            figure.Segments.Add(new ArcSegment(new Point(_lineStart.X - nextRadius, _lineStart.Y), new Size(nextRadius, nextRadius), 0, false, SweepDirection.Clockwise, true));
                            figure.Segments.Add(new LineSegment(new Point(_lineStart.X + radius, _lineStart.Y), true));
                        }
                    }
                    var geo = new PathGeometry();
                    geo.Figures.Add(figure);
                    var backgroundBrush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(_archLinePoints[i].Brushkey, 0.15);
                    drawingContext.DrawGeometry(backgroundBrush, null, geo);
                }
            }
        }
        void DrawLinearGradientBrush(DrawingContext drawingContext, Pen pen, Brush brush)
        {
            foreach (var item in _archLinePoints)
            {
                if (item != null && item.IsChecked)
                {
                    var radius = Math.Sqrt((item.FirstPoint.X - _lineStart.X) * (item.FirstPoint.X - _lineStart.X) + (item.FirstPoint.Y - _lineStart.Y) * (item.FirstPoint.Y - _lineStart.Y));
                    PathFigure figure = new PathFigure();
                    if (item.FirstPoint.Y >= _lineStart.Y)
                    {
                        figure.StartPoint = new Point(_lineStart.X - radius, _lineStart.Y);
                        figure.Segments.Add(new ArcSegment(new Point(_lineStart.X + radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                    }
                    else
                    {
                        figure.StartPoint = new Point(_lineStart.X + radius, _lineStart.Y);
                        figure.Segments.Add(new ArcSegment(new Point(_lineStart.X - radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                    }
                    var geo = new PathGeometry();
                    geo.Figures.Add(figure);
                    drawingContext.DrawGeometry(null, pen, geo);
                    // IsShowTextMark is nullable; labels are drawn only when it is explicitly
                    // true.
                    if (IsShowTextMark != null)
                    {
                        if ((bool)IsShowTextMark)
                        {
                            var scale = item.Scale;
                            // The Scale is printed with three decimals, e.g. 0.5 → "0.500".
                            var text= ChartHelpers.GetFormattedText(scale.ToString("F3") ?? "", brush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]
                            );
                            // The label is centred horizontally and placed 3 px above the top of
                            // an upward arc, or just below the bottom of a downward arc.
                            if (item.FirstPoint.Y >= _lineStart.Y)
                            {
                                drawingContext.DrawText(text, new Point(_lineStart.X - text.Width / 2, _lineStart.Y - radius - text.Height - 3));
                            }
                            else
                            {
                                drawingContext.DrawText(text, new Point(_lineStart.X - text.Width / 2, _lineStart.Y + radius));
                            }
                        }
                    }
                }
            }
        }
        bool IsContainLine(Point point)
        {
            // Walks LineConfigs rather than _archLinePoints, using the FirstPoint values written
            // by the last Draw's UpdateCheckedLineConfigPoint.
            foreach (var item in LineConfigs)
            {
                if (item.IsChecked)
                {
                    var radius = Math.Sqrt((item.FirstPoint.X - _lineStart.X) * (item.FirstPoint.X - _lineStart.X) + (item.FirstPoint.Y - _lineStart.Y) * (item.FirstPoint.Y - _lineStart.Y));
                    PathFigure figure = new PathFigure();
                    if (item.FirstPoint.Y >= _lineStart.Y)
                    {
                        figure.StartPoint = new Point(_lineStart.X - radius, _lineStart.Y);
                        figure.Segments.Add(new ArcSegment(new Point(_lineStart.X + radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                    }
                    else
                    {
                        figure.StartPoint = new Point(_lineStart.X + radius, _lineStart.Y);
                        figure.Segments.Add(new ArcSegment(new Point(_lineStart.X - radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                    }
                    _pathGeometry.Figures.Add(figure);
                    var isContain = _pathGeometry.StrokeContains(_hitTestPen, point);
                    // The figure is removed straight after the test so _pathGeometry is empty for
                    // the next config and the next call.
                    _pathGeometry.Figures.Remove(figure);
                    if (isContain)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
