/*
 * Draws concentric half-circle arcs centred on the first anchor, plus a dotted baseline between
 * the two anchors. Each checked config gets a FirstPoint placed Scale times the second-to-first
 * anchor vector beyond the first anchor, and the arc radius is that point's distance from the
 * centre. On each Draw, UpdateCheckedLineConfigPoint writes the FirstPoints, AddLinePoint copies
 * the checked configs into `_archLinePoints` sorted by Scale, then filled rings, arc strokes with
 * optional scale labels, and the baseline are drawn in that order. Contains tests the baseline,
 * then rebuilds each arc from LineConfigs, using the FirstPoints written by the last Draw.
 */
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// The circle centre is always `_lineStart`, and `_lineEnd` only sets the radius scale and the
    /// side of the arcs.
    /// </summary>
    class GraphicsResistanceArchLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public override int HandleCount
        {
            get
            {
                return 2;
            }
        }

        public GraphicsResistanceArchLine():  this(new Point(),new Point())
        {
        }
        /// <summary>
        /// A reusable container for hit testing. Each arc figure is added, tested and removed, so
        /// it holds at most one figure at a time.
        /// </summary>
        private PathGeometry _pathGeometry = new PathGeometry();
        /// <summary>
        /// Rebuilt on every Draw from the checked configs, with the largest Scale first.
        /// </summary>
        private List<LinePropertyConfig> _archLinePoints = new List<LinePropertyConfig>();
        public override int ID { get; } = (int)ConfigModels.ToolType.ResistanceArchLine;

        public override string Name { get; } = "圆弧形";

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
        /// Replaces the current configs with a freshly initialized default set.
        /// </summary>
        public void ResetDefaultValue()
        {
            ResistanceArchLine archLine = new ResistanceArchLine();
            archLine.InitLinePropertyConfigs();
            base.SetDefaultValue(archLine.LinePropertyConfigs);
        }
        public override void Draw(DrawingContext drawingContext)
        {
            _archLinePoints.Clear();
            // The FirstPoints must be updated before AddLinePoint copies them into
            // `_archLinePoints`.
            UpdateCheckedLineConfigPoint();
            AddLinePoint();
            // With the anchors outside the area, drawing is skipped when the first, largest-Scale
            // circle lies entirely left or right of the plot.
            if (FixedGraphicsIsOutArea(_lineStart, _lineEnd) && _archLinePoints.Count > 0)
            {
                var plotArea = ChartFunction.GetPlotArea();
                double radius = Math.Sqrt((_archLinePoints[0].FirstPoint.X - _lineStart.X) * (_archLinePoints[0].FirstPoint.X - _lineStart.X) + (_archLinePoints[0].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[0].FirstPoint.Y - _lineStart.Y));
                if (_lineStart.X + radius < plotArea.Left || _lineStart.X - radius > plotArea.Right)
                {
                    return;
                }
            }
            Shareable = true;
            Brush brush = GetBrush();
            if (_archLinePoints.Count > 0)
            {
                Drawbackground(drawingContext);
                DrawLines(drawingContext, brush);
            }
            // The baseline uses a dotted pen one pixel thicker than the arcs.
            var pen = GetPen(LineBrushKey, LineThickness + 1, DashStyles.Dot);
            drawingContext.DrawLine(pen, _lineStart, _lineEnd);
            if (SettingKeyPoints)
            {
                // While key points are being set, labels 1 and 2 are drawn just below and left of
                // the anchors.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            // An anchor at the origin means the tool has not been placed yet.
            if(_lineStart.X==0 && _lineStart.Y==0)
            {
                return false;
            }
            var plotArea = ChartFunction.GetPlotArea();
            // The same horizontal culling as in Draw, so an invisible tool cannot be hit.
            if (FixedGraphicsIsOutArea(_lineStart, _lineEnd) && _archLinePoints.Count > 0)
            {
                double radius = Math.Sqrt((_archLinePoints[0].FirstPoint.X - _lineStart.X) * (_archLinePoints[0].FirstPoint.X - _lineStart.X) + (_archLinePoints[0].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[0].FirstPoint.Y - _lineStart.Y));
                if (_lineStart.X + radius < plotArea.Left || _lineStart.X - radius > plotArea.Right)
                {
                    return false;
                }
            }
            // The centre must not sit at or past the plot edge on the side facing the second
            // anchor, horizontally or vertically, otherwise the tool is not hittable.
            if (_lineStart.X < _lineEnd.X)
            {
                if (_lineStart.X >= plotArea.Right) return false;
            }
            else
                if (_lineStart.X <= plotArea.Left) return false;
            if (_lineStart.Y < _lineEnd.Y)
            {
                if (_lineStart.Y >= plotArea.Bottom) return false;
            }
            else
                if (_lineStart.Y <= plotArea.Top) return false;
            // The baseline is tested first, then every arc.
            _lineGeometry.StartPoint = _lineStart;
            _lineGeometry.EndPoint = _lineEnd;
            if (_lineGeometry.StrokeContains(_hitTestPen, point) || IsContainLine(point))
            {
                return true;
            }
            return false;
        }

        private void UpdateCheckedLineConfigPoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item is null || !item.IsChecked)
                {
                    continue;
                }
                // FirstPoint = start + (start − end) × Scale, so the radius is |Scale| times the
                // anchor distance. For example, start (100,100), end (140,70) and Scale 0.5 give
                // (80,115) and a radius of 25, half of the 50 px anchor distance.
                var newFirstPoint = new Point(_lineStart.X + (_lineStart.X - _lineEnd.X) * item.Scale, _lineStart.Y + (_lineStart.Y - _lineEnd.Y) * item.Scale);
                item.FirstPoint = newFirstPoint;
            }
        }
        private void AddLinePoint()
        {
            foreach (var item in LineConfigs)
            {
                if (!item.IsChecked)
                {
                    continue;
                }
                // Only the fields used for drawing are copied. The sort that follows puts the
                // largest Scale first, so rings are filled from outermost inward.
                _archLinePoints.Add
                (
                    new LinePropertyConfig()
                    {
                        Index = item.Index,
                        Brushkey = item.Brushkey,
                        Scale = item.Scale,
                        IsChecked = item.IsChecked,
                        FirstPoint = item.FirstPoint,
                        Opacity = item.Opacity
                    }
                );
            }
            _archLinePoints = _archLinePoints.OrderByDescending(x => x.Scale).ToList();

        }
        public void DrawLines(DrawingContext drawingContext, Brush brush)
        {
            #region 线
            var pen = GetPen();
            DrawLinearGradientBrush(drawingContext, pen, brush);
            #endregion
        }
        /// <summary>
        /// Fills each ring with its own brush at 0.15 opacity. The outer half-circle is joined by
        /// straight segments to the next entry's half-circle, which gives a half-annulus. The last
        /// entry has no inner neighbour, so it fills a full half-disc.
        /// </summary>
        private void Drawbackground(DrawingContext drawingContext)
        {
            #region 背景
            for (int i = 0; i < _archLinePoints.Count; i++)
            {
                if (!_archLinePoints[i].IsChecked)
                {
                    continue;
                }
                double radius = Math.Sqrt((_archLinePoints[i].FirstPoint.X - _lineStart.X) * (_archLinePoints[i].FirstPoint.X - _lineStart.X) + (_archLinePoints[i].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[i].FirstPoint.Y - _lineStart.Y));
                PathFigure pathFigure = new PathFigure();
                // The arc endpoints and clockwise sweep are chosen from whether FirstPoint lies
                // below the centre in screen y. This puts the half-circle on the side facing away
                // from FirstPoint.
                if (_archLinePoints[i].FirstPoint.Y >= _lineStart.Y)
                {
                    pathFigure.StartPoint = new Point(_lineStart.X - radius, _lineStart.Y);
                    pathFigure.Segments.Add(new ArcSegment(new Point(_lineStart.X + radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                    if (i < _archLinePoints.Count - 1)
                    {
                        double innerRadius = Math.Sqrt((_archLinePoints[i + 1].FirstPoint.X - _lineStart.X) * (_archLinePoints[i + 1].FirstPoint.X - _lineStart.X) + (_archLinePoints[i + 1].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[i + 1].FirstPoint.Y - _lineStart.Y));
                        pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X - innerRadius, _lineStart.Y), true));
                        pathFigure.Segments.Add(new ArcSegment(new Point(_lineStart.X + innerRadius, _lineStart.Y), new Size(innerRadius, innerRadius), 0, false, SweepDirection.Clockwise, true));
                        pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X - radius, _lineStart.Y), true));
                    }
                }
                else
                {
                    pathFigure.StartPoint = new Point(_lineStart.X + radius, _lineStart.Y);
                    pathFigure.Segments.Add(new ArcSegment(new Point(_lineStart.X - radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                    if (i < _archLinePoints.Count - 1)
                    {
                        double innerRadius = Math.Sqrt((_archLinePoints[i + 1].FirstPoint.X - _lineStart.X) * (_archLinePoints[i + 1].FirstPoint.X - _lineStart.X) + (_archLinePoints[i + 1].FirstPoint.Y - _lineStart.Y) * (_archLinePoints[i + 1].FirstPoint.Y - _lineStart.Y));
                        pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X + innerRadius, _lineStart.Y), true));
                        pathFigure.Segments.Add(new ArcSegment(new Point(_lineStart.X - innerRadius, _lineStart.Y), new Size(innerRadius, innerRadius), 0, false, SweepDirection.Clockwise, true));
                        pathFigure.Segments.Add(new LineSegment(new Point(_lineStart.X + radius, _lineStart.Y), true));
                    }
                }
                var p = new PathGeometry();
                p.Figures.Add(pathFigure);
                var brush = SolidColorBrushes.MakeOpacityBrush(_archLinePoints[i].Brushkey, 0.15);
                drawingContext.DrawGeometry(brush, null, p);
            }
            #endregion
        }
        /// <summary>
        /// Strokes every checked arc with the same pen, built the same way as the filled outer edge
        /// in Drawbackground.
        /// </summary>
        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen pen, Brush brush)
        {
            foreach (var item in _archLinePoints)
            {
                if (item is null || !item.IsChecked)
                {
                    continue;
                }
                double radius = Math.Sqrt((item.FirstPoint.X - _lineStart.X) * (item.FirstPoint.X - _lineStart.X) + (item.FirstPoint.Y - _lineStart.Y) * (item.FirstPoint.Y - _lineStart.Y));
                PathFigure pf = new PathFigure();
                if (item.FirstPoint.Y >= _lineStart.Y)
                {
                    pf.StartPoint = new Point(_lineStart.X - radius, _lineStart.Y);
                    pf.Segments.Add(new ArcSegment(new Point(_lineStart.X + radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                }
                else
                {
                    pf.StartPoint = new Point(_lineStart.X + radius, _lineStart.Y);
                    pf.Segments.Add(new ArcSegment(new Point(_lineStart.X - radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                }
                var p1 = new PathGeometry();
                p1.Figures.Add(pf);
                drawingContext.DrawGeometry(null, pen, p1);
                #region 描述
                // Labels are drawn only when IsShowTextMark is set and true. Each shows the Scale
                // to three decimals, centred horizontally on the circle centre.
                if (IsShowTextMark.HasValue)
                {
                    if (IsShowTextMark.Value)
                    {
                        var formattedText = HelperFunctions.GetFormattedText(item.Scale.ToString("F3") ?? "", brush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                        if (item.FirstPoint.Y >= _lineStart.Y)
                        {
                            // The label sits above the arc's apex, offset by its own height plus 3
                            // px.
                            drawingContext.DrawText(formattedText, new Point(_lineStart.X - formattedText.Width / 2, _lineStart.Y - radius - formattedText.Height - 3));
                        }
                        else
                        {
                            // Here the apex is below the centre, so the label's top edge is placed
                            // at the apex.
                            drawingContext.DrawText(formattedText, new Point(_lineStart.X - formattedText.Width / 2, _lineStart.Y + radius));
                        }
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// Reads LineConfigs rather than `_archLinePoints`, and so relies on the FirstPoints
        /// written during the last Draw.
        /// </summary>
        private bool IsContainLine(Point point)
        {
            foreach (var item in LineConfigs)
            {
                if (!item.IsChecked)
                {
                    continue;
                }
                double radius = Math.Sqrt((item.FirstPoint.X - _lineStart.X) * (item.FirstPoint.X - _lineStart.X) + (item.FirstPoint.Y - _lineStart.Y) * (item.FirstPoint.Y - _lineStart.Y));
                PathFigure pf = new PathFigure();
                if (item.FirstPoint.Y >= _lineStart.Y)
                {
                    pf.StartPoint = new Point(_lineStart.X - radius, _lineStart.Y);
                    pf.Segments.Add(new ArcSegment(new Point(_lineStart.X + radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                }
                else
                {
                    pf.StartPoint = new Point(_lineStart.X + radius, _lineStart.Y);
                    pf.Segments.Add(new ArcSegment(new Point(_lineStart.X - radius, _lineStart.Y), new Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
                }
                _pathGeometry.Figures.Add(pf);
                bool isContain = _pathGeometry.StrokeContains(_hitTestPen, point);
                // The figure is removed right after the test, so the next arc is tested alone.
                _pathGeometry.Figures.Remove(pf);
                if (isContain)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
