/*
 * Draws a set of concentric half-circle arcs centred on the first handle. Each arc's radius is the
 * start–end distance times a checked config's Scale. On each Draw, UpdateCheckedLineConfigPoint
 * writes a FirstPoint into the shared LineConfigs items. AddLinePoint then copies the checked
 * items into _archLinePoints sorted by descending Scale, and from those the code fills the bands
 * between arcs, strokes the arcs and draws a dotted start–end line. Contains tests the dotted line
 * and then rebuilds each arc from LineConfigs, so both depend on the FirstPoint values set by the
 * last Draw.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class GraphicsResistanceArchLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Scratch geometry for hit testing; IsContainLine adds one figure, tests it and removes it
        /// again, so the geometry is empty between calls.
        /// </summary>
        PathGeometry _pathGeometry = new PathGeometry();

        /// <summary>
        /// Rebuilt each Draw and sorted by descending Scale, so with non-negative scales index 0 is
        /// the largest arc.
        /// </summary>
        List<LinePropertyConfig> _archLinePoints = new List<LinePropertyConfig>();
        public override int ID
        {
            get;
        } = 72;

        public override string Name
        {
            get;
        } = "圆弧形";
        public override int HandleCount => 2;
        public GraphicsResistanceArchLine():this(new System.Windows.Point(0,0), new System.Windows.Point(0,0))
        {
        }
        public GraphicsResistanceArchLine(Point basePoint, Point secondPoint) : base(basePoint, secondPoint)
        {

            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.DashLineType;
            this.SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.LinePropertyConfigs, new ResistanceArchLine());
       
            
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.ResistanceArchLine.IsShowTextMark;
        }
        public void ResetDefaultValue()
        {
            // Takes defaults from a freshly initialised ResistanceArchLine, not from the shared
            // manager instance.
            ResistanceArchLine basePointScaleRangeLinseConfigManager = new ResistanceArchLine();
            basePointScaleRangeLinseConfigManager.InitLinePropertyConfigs();
            this.SetDefaultValue(basePointScaleRangeLinseConfigManager.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            this._archLinePoints.Clear();
            this.UpdateCheckedLineConfigPoint();
            this.AddLinePoint();
            // Skips drawing only when the largest arc's horizontal extent [x-R1, x+R1] misses the
            // plot entirely. Example: start.X -50, R1 30 and Left 0 give -20 < 0, so the arc is
            // skipped.
            if (this.FixedGraphicsIsOutArea(this._lineStart, this._lineEnd) && this._archLinePoints.Count > 0)
            {
                var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                double R1 = Math.Sqrt((this._archLinePoints[0].FirstPoint.X - this._lineStart.X) * (this._archLinePoints[0].FirstPoint.X - this._lineStart.X) + (this._archLinePoints[0].FirstPoint.Y - this._lineStart.Y) * (this._archLinePoints[0].FirstPoint.Y - this._lineStart.Y));
                if (R1 + this._lineStart.X < plotArea.Left || this._lineStart.X - R1 > plotArea.Right)
                    return;
            }
           
            var brush = this.GetBrush();
           
            if (this._archLinePoints.Count > 0)
            {
                // Fills are drawn before strokes so the arc outlines stay visible on top of the
                // bands.
                this.Drawbackground( drawingContext);
                this.DrawLines(drawingContext, brush);
            }
            // Dotted guide from centre to second handle, one unit thicker than the arcs.
            Pen dspen = Weldalio.UI.Theme.Pens.CreateFrozenPen(brush, this.LineThickness + 1, DashStyles.Dot);
            drawingContext.DrawLine(dspen, this._lineStart, this._lineEnd);
           
            if (SettingKeyPoints)
            {
                // Handle numbers are placed 5 pixels left of and 6 pixels below each handle.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }



        public override bool Contains(Point point)
        {
            if (this._lineStart.X == 0 && this._lineStart.Y == 0)
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Uses _archLinePoints from the last Draw, so before any Draw this check is skipped.
            if (this.FixedGraphicsIsOutArea(this._lineStart, this._lineEnd) && this._archLinePoints.Count > 0)
            {
                double R1 = Math.Sqrt((this._archLinePoints[0].FirstPoint.X - this._lineStart.X) * (this._archLinePoints[0].FirstPoint.X - this._lineStart.X) + (this._archLinePoints[0].FirstPoint.Y - this._lineStart.Y) * (this._archLinePoints[0].FirstPoint.Y - this._lineStart.Y));
                if (R1 + this._lineStart.X < plotArea.Left || this._lineStart.X - R1 > plotArea.Right)
                    return false;
            }
            // Rejects the hit when the start lies on or past a plot edge and the end lies further
            // beyond that same edge.
            if (this._lineStart.X < this._lineEnd.X)
            {
                if (this._lineStart.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else if (this._lineStart.X <= plotArea.Left)
            {
                return false;
            }
            if (this._lineStart.Y < this._lineEnd.Y)
            {
                if (this._lineStart.Y >= plotArea.Bottom)
                {
                    return false;
                }
            }
            else if (this._lineStart.Y <= plotArea.Top)
            {
                return false;
            }

            this._lineGeometry.StartPoint = this._lineStart;
            this._lineGeometry.EndPoint = this._lineEnd;
            // The dotted guide is hit-tested first, then the arc strokes; the filled bands never
            // count as a hit.
            if (this._lineGeometry.StrokeContains(this._hitTestPen, point))
            {
                return true;
            }
            return this.IsContainLine(point);
        }

        private void UpdateCheckedLineConfigPoint()
        {
            foreach (var item in this.LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    // FirstPoint mirrors the end through the start, scaled by Scale. Example:
                    // start (100,100), end (120,80), Scale 0.5 gives (90,110), so R =
                    // sqrt(100+100) ≈ 14.1.
                    Point point = new Point(this._lineStart.X + (this._lineStart.X - this._lineEnd.X)*item.Scale, this._lineStart.Y + (this._lineStart.Y - this._lineEnd.Y) * item.Scale);
                    item.FirstPoint = point;
                }
            }
        }
        private void AddLinePoint()
        {
            foreach (var item in this.LineConfigs)
            {
                if (item.IsChecked)
                {
                   this._archLinePoints.Add(new LinePropertyConfig() {Index=item.Index, Brushkey=item.Brushkey,Scale=item.Scale,IsChecked=item.IsChecked,FirstPoint=item.FirstPoint,Opacity=item.Opacity});
                }
            }
            // Sorting puts the widest arc first, which Drawbackground relies on to pair each arc
            // with the next smaller one.
            this._archLinePoints = this._archLinePoints.OrderByDescending((x) => x.Scale).ToList();
        }
        public void DrawLines(DrawingContext drawingContext,Brush brush)
        {
            var pen = GetPen();
            this.DrawLinearGradientBrush(drawingContext,pen ,brush);
        }

        /// <summary>
        /// Fills a closed ring between arc i and arc i+1, using entry i's Brushkey and Opacity. The
        /// last arc has no inner neighbour, so its fill closes into a half disc. The inner arc
        /// takes its side from entry i's FirstPoint, not its own.
        /// </summary>
        private void Drawbackground(DrawingContext drawingContext)
        {
            for (int i = 0; i < this._archLinePoints.Count; i++)
            {
                if (this._archLinePoints[i].IsChecked)
                {
                    double R = Math.Sqrt((this._archLinePoints[i].FirstPoint.X - this._lineStart.X) * (this._archLinePoints[i].FirstPoint.X - this._lineStart.X) + (this._archLinePoints[i].FirstPoint.Y - this._lineStart.Y) * (this._archLinePoints[i].FirstPoint.Y - this._lineStart.Y));
                    PathFigure pathFigure = new PathFigure();
                    // A FirstPoint level with or below the centre sweeps clockwise from left to
                    // right, which in screen coordinates passes over the top; otherwise the arc
                    // runs underneath.
                    if (this._archLinePoints[i].FirstPoint.Y >= this._lineStart.Y)
                    {
                        pathFigure.StartPoint = new Point(this._lineStart.X - R, this._lineStart.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(this._lineStart.X + R, this._lineStart.Y), new Size(R, R), 0, false, SweepDirection.Clockwise, true));

                        if (i < this._archLinePoints.Count - 1)
                        {
                            double R1 = Math.Sqrt((this._archLinePoints[i + 1].FirstPoint.X - this._lineStart.X) * (this._archLinePoints[i + 1].FirstPoint.X - this._lineStart.X) + (this._archLinePoints[i + 1].FirstPoint.Y - this._lineStart.Y) * (this._archLinePoints[i + 1].FirstPoint.Y - this._lineStart.Y));
                            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X - R1, this._lineStart.Y), true));
                            pathFigure.Segments.Add(new ArcSegment(new Point(this._lineStart.X + R1, this._lineStart.Y), new Size(R1, R1), 0, false, SweepDirection.Clockwise, true));
                            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X - R, this._lineStart.Y), true));
                        }
                    }
                    else
                    {
                        pathFigure.StartPoint = new Point(this._lineStart.X + R, this._lineStart.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(this._lineStart.X - R, this._lineStart.Y), new Size(R, R), 0, false, SweepDirection.Clockwise, true));

                        if (i < this._archLinePoints.Count - 1)
                        {
                            double R1 = Math.Sqrt((this._archLinePoints[i + 1].FirstPoint.X - this._lineStart.X) * (this._archLinePoints[i + 1].FirstPoint.X - this._lineStart.X) + (this._archLinePoints[i + 1].FirstPoint.Y - this._lineStart.Y) * (this._archLinePoints[i + 1].FirstPoint.Y - this._lineStart.Y));
                            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X + R1, this._lineStart.Y), true));
                            pathFigure.Segments.Add(new ArcSegment(new Point(this._lineStart.X - R1, this._lineStart.Y), new Size(R1, R1), 0, false, SweepDirection.Clockwise, true));
                            pathFigure.Segments.Add(new LineSegment(new Point(this._lineStart.X + R, this._lineStart.Y), true));
                        }
                    }
                    PathGeometry _geometry = new PathGeometry();
                    _geometry.Figures.Add(pathFigure);
                    var brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(this._archLinePoints[i].Brushkey, this._archLinePoints[i].Opacity);
                    drawingContext.DrawGeometry(brush, null, _geometry);
                }
            }
        }
        /// <summary>
        /// Strokes each arc with GetPen() and, when enabled, labels it with its Scale just beyond
        /// its apex; the label sits above an upper arc and below a lower one.
        /// </summary>
        private void DrawLinearGradientBrush(DrawingContext drawingContext,Pen pen,Brush brush)
        {
            foreach (var item in this._archLinePoints)
            {
                if (item != null && item.IsChecked)
                {
                    double R = Math.Sqrt((item.FirstPoint.X - this._lineStart.X) * (item.FirstPoint.X - this._lineStart.X) + (item.FirstPoint.Y - this._lineStart.Y) * (item.FirstPoint.Y - this._lineStart.Y));
                    PathFigure pathFigure = new PathFigure();

                    if (item.FirstPoint.Y >= this._lineStart.Y)
                    {
                        pathFigure.StartPoint = new Point(this._lineStart.X - R, this._lineStart.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(this._lineStart.X + R, this._lineStart.Y), new Size(R, R), 0, false, SweepDirection.Clockwise, true));
                    }
                    else
                    {
                        pathFigure.StartPoint = new Point(this._lineStart.X + R, this._lineStart.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(this._lineStart.X - R, this._lineStart.Y), new Size(R, R), 0, false, SweepDirection.Clockwise, true));
                    }
                    PathGeometry _geometry = new PathGeometry();
                    _geometry.Figures.Add(pathFigure);
                    drawingContext.DrawGeometry(null, pen, _geometry);
                    // A null IsShowTextMark is treated the same as false.
                    if (IsShowTextMark.HasValue)
                    {
                        if (IsShowTextMark.Value)
                        {
                            // Scale is shown with three decimals, for example 0.618 gives "0.618"
                            // and 1 gives "1.000".
                            var text = ChartHelpers.GetFormattedText((item.Scale.ToString("F3") ?? ""), brush, Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                            if (item.FirstPoint.Y >= this._lineStart.Y)
                            {
                                drawingContext.DrawText(text, new Point(this._lineStart.X - (text.Width / 2), this._lineStart.Y - R - text.Height - 3));
                            }
                            else
                            {
                                drawingContext.DrawText(text, new Point(this._lineStart.X - (text.Width / 2), this._lineStart.Y + R));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Reads LineConfigs rather than _archLinePoints, so it sees the FirstPoint values from the
        /// last UpdateCheckedLineConfigPoint. Each arc is rebuilt the same way as when drawn and
        /// tested against the stroke of _hitTestPen.
        /// </summary>
        private bool IsContainLine(Point point)
        {
            foreach (var item in this.LineConfigs)
            {
                if (item.IsChecked)
                {
                    double R = Math.Sqrt((item.FirstPoint.X - this._lineStart.X) *( item.FirstPoint.X - this._lineStart.X) + (item.FirstPoint.Y - this._lineStart.Y) *( item.FirstPoint.Y - this._lineStart.Y));
                    PathFigure pathFigure = new PathFigure();

                    if (item.FirstPoint.Y >= this._lineStart.Y)
                    {
                        pathFigure.StartPoint = new Point(this._lineStart.X - R, this._lineStart.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(this._lineStart.X + R, this._lineStart.Y), new Size(R, R), 0, false, SweepDirection.Clockwise, true));
                    }
                    else
                    {
                        pathFigure.StartPoint = new Point(this._lineStart.X + R, this._lineStart.Y);
                        pathFigure.Segments.Add(new ArcSegment(new Point(this._lineStart.X - R, this._lineStart.Y), new Size(R, R), 0, false, SweepDirection.Clockwise, true));
                    }

                    this._pathGeometry.Figures.Add(pathFigure);
                  var result =  this._pathGeometry.StrokeContains(this._hitTestPen, point);
                    // The figure is removed before returning, keeping the shared geometry empty
                    // for the next test.
                    this._pathGeometry.Figures.Remove(pathFigure);
                    if (result)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
