/*
 * Draws an Andrew's pitchfork from three points. A median line runs from the first point through
 * the midpoint of the second and third points, and each checked scale adds a pair of parallel
 * lines offset along the second–third segment, with filled bands between neighbouring lines. While
 * the third point is still the (-1,-1) placeholder, only the line from the first to the second
 * point is drawn. Each Draw rebuilds _andrewUpLinePoints and _andrewDownLinePoints through
 * UpdateCheckedLineConfigPoint, and Contains hit-tests against those lists. Hit testing therefore
 * reflects the last Draw and returns false until a Draw has filled them. The extend flag switches
 * lines between the full segment DrawlineUtil returns for the plot area and a ray that starts at
 * the pivot or offset point and runs in the pitchfork's direction.
 */
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 安德鲁音叉线
    /// 由三个点定義
    /// A 安德鲁的枢纽
    /// B 在开始点
    /// C 在结束点 
    /// </summary>
    class GraphicsAndrewPichForkLine : ThreePointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public override int HandleCount
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// 惟一标识
        /// </summary>
        public override int ID { get; } = 93;

        /// <summary>
        /// 对象名称
        /// </summary>
        public override string Name { get; } = "安德鲁音叉线";

        /// <summary>
        /// Segments rebuilt on each Draw. The up list holds lines offset toward the second point
        /// and the down list holds lines offset toward the third. Each list starts with a Scale-0
        /// median entry and is then sorted by descending Scale.
        /// </summary>
        private List<LinePropertyConfig> _andrewUpLinePoints = new List<LinePropertyConfig>();
        private List<LinePropertyConfig> _andrewDownLinePoints = new List<LinePropertyConfig>();

        /// <summary>
        /// 默認值
        /// </summary>
        public GraphicsAndrewPichForkLine() : this(new Point(), new Point(), new Point(-1, -1))
        {
        }

        public GraphicsAndrewPichForkLine(Point first, Point second, Point third) : base(first, second, third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineThickness;
            IsExtendLine = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.IsExtendLine;

            // Loads the per-scale line configurations from the shared default settings.
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LinePropertyConfigs, new AndrewPichforkLine());
        }

        /// <summary>
        /// Replaces the current line configurations with those of a freshly initialized
        /// AndrewPichforkLine, not with the shared defaults the constructor uses.
        /// </summary>
        public void ResetDefaultValue()
        {
            AndrewPichforkLine resetAndrewPichforkLine = new AndrewPichforkLine();
            resetAndrewPichforkLine.InitLinePropertyConfigs();

            SetDefaultValue(resetAndrewPichforkLine.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            Brush brush = GetBrush();
            Pen pen = GetPen();

            bool rightWowards = true;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            Point tempFirstPoint = _firstPoint;
            Point tempSecondPoint = _secondPoint;

            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                // DrawlineUtil replaces the two temporary points with the plot-area segment of the
                // first–second line.
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref tempFirstPoint, ref tempSecondPoint);

                if (IsExtendLine)
                {
                    drawingContext.DrawLine(pen, tempFirstPoint, tempSecondPoint);
                }
                else
                {
                    // Without extension, the line runs from the first point toward
                    // tempSecondPoint, or toward tempFirstPoint when the second point lies left of
                    // the first.
                    if (_secondPoint.X < _firstPoint.X)
                    {
                        rightWowards = false;
                    }

                    if (rightWowards)
                    {
                        drawingContext.DrawLine(pen, _firstPoint, tempSecondPoint);
                    }
                    else
                    {
                        drawingContext.DrawLine(pen, _firstPoint, tempFirstPoint);
                    }
                }

                // The base drawing still runs before the early return.
                base.Draw(drawingContext);
                return;
            }

            // This is half the vector from the second point to the third, so the median passes
            // through their midpoint. For example, second (100,200) and third (100,300) give diff
            // (0,50) and a midpoint of (100,250).
            double diffX = (_thirdPoint.X - _secondPoint.X) / 2;
            double diffY = (_thirdPoint.Y - _secondPoint.Y) / 2;

            Point andrewMidPoint = new Point(diffX + _secondPoint.X, diffY + _secondPoint.Y);

            Point tempMidPoint = andrewMidPoint;

            // Without extension, a pitchfork reported as out of the area draws only the base
            // layer.
            if (!IsExtendLine && HalfGraphicsIsOutArea(_firstPoint, andrewMidPoint))
            {
                base.Draw(drawingContext);
                return;
            }

            if (andrewMidPoint.X < _firstPoint.X)
            {
                rightWowards = false;
            }
            else
            {
                rightWowards = true;
            }

            tempFirstPoint = _firstPoint;
            tempSecondPoint = andrewMidPoint;

            Point temp1MidPoint = andrewMidPoint;

            // The median slope in screen units; for example, a pivot at (0,0) and a midpoint at
            // (100,50) give k = 0.5.
            double k = (andrewMidPoint.Y - _firstPoint.Y) / (andrewMidPoint.X - _firstPoint.X);
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, andrewMidPoint, ref tempFirstPoint, ref tempSecondPoint);

            // When extended, the whole clipped median is drawn and both median-entry ends move to
            // it. Otherwise the entry keeps the midpoint as its start and ends at the plot-area
            // endpoint in the drawing direction.
            if (IsExtendLine)
            {
                drawingContext.DrawLine(pen, tempFirstPoint, tempSecondPoint);
                temp1MidPoint = tempFirstPoint;
                tempMidPoint = tempSecondPoint;
            }
            else if (rightWowards)
            {
                drawingContext.DrawLine(pen, _firstPoint, tempSecondPoint);
                tempMidPoint = tempSecondPoint;
            }
            else
            {
                drawingContext.DrawLine(pen, _firstPoint, tempFirstPoint);
                tempMidPoint = tempFirstPoint;
            }

            VertifyShareable(tempFirstPoint, tempSecondPoint, false);
         
            // The lists are cleared so they reflect only this Draw. Both start with the median as
            // a Scale-0 entry with no brush key and zero opacity, so it acts only as a band
            // boundary.
            _andrewUpLinePoints.Clear();
            _andrewDownLinePoints.Clear();

            _andrewUpLinePoints.Add(new LinePropertyConfig() { Index = 0, Scale = 0, Brushkey = "", IsChecked = true, FirstPoint = temp1MidPoint, SecondPoint = tempMidPoint, Opacity = 0});
            _andrewDownLinePoints.Add(new LinePropertyConfig() { Index = 0, Scale = 0, Brushkey = "", IsChecked = true, FirstPoint = temp1MidPoint, SecondPoint = tempMidPoint, Opacity =0 });

            // Appends one up entry and one down entry per checked configuration, then sorts both
            // lists.
            UpdateCheckedLineConfigPoint(plotArea, k, andrewMidPoint, rightWowards, diffX, diffY);

            // More than one entry means at least one configuration is checked. Without one, only
            // the median and the second–third line appear.
            if (_andrewUpLinePoints.Count > 1)
            {
                if (IsExtendLine)
                {
                    // Extended pitchforks fill their bands through the base class's
                    // DrawExtrendBackground; otherwise DrawBackground traces each band to the plot
                    // edges.
                    DrawExtrendBackground(drawingContext, _firstPoint, andrewMidPoint, _andrewUpLinePoints, false);
                    DrawExtrendBackground(drawingContext, _firstPoint, andrewMidPoint, _andrewDownLinePoints, false);
                }
                else
                {
                    DrawBackground(drawingContext, andrewMidPoint, _andrewUpLinePoints);
                    DrawBackground(drawingContext, andrewMidPoint, _andrewDownLinePoints);
                }

                // The dotted pen shares the line's brush and thickness.
                Pen dotPen = GraphicsBase.GetPen(LineBrushKey, LineThickness, DashStyles.Dot, 1);
                

                foreach (var item in _andrewUpLinePoints)
                {
                    // The Scale-0 median is skipped because it was drawn above. A Scale-1 line is
                    // solid and every other scale is dotted.
                    if (item.Scale != 0)
                    {
                        if (item.Scale == 1)
                        {
                            drawingContext.DrawLine(pen, item.FirstPoint, item.SecondPoint);
                        }
                        else
                        {
                            drawingContext.DrawLine(dotPen, item.FirstPoint, item.SecondPoint);
                        }

                        VertifyShareable(item.FirstPoint, item.SecondPoint, false);
                    }
                }

                foreach (var item in _andrewDownLinePoints)
                {
                    if (item.Scale != 0)
                    {
                        if (item.Scale == 1)
                        {
                            drawingContext.DrawLine(pen, item.FirstPoint, item.SecondPoint);
                        }
                        else
                        {
                            drawingContext.DrawLine(dotPen, item.FirstPoint, item.SecondPoint);
                        }

                        VertifyShareable(item.FirstPoint, item.SecondPoint, false);
                    }
                }

                // Without extension, dotted connectors join the second point and the third point
                // to the start of the highest-scale up and down lines. After the descending sort,
                // index 0 holds those lines; for Scale 1 the start equals the second or third
                // point itself.
                if (!IsExtendLine)
                {
                    drawingContext.DrawLine(dotPen, _andrewUpLinePoints[0].FirstPoint, _secondPoint);
                    drawingContext.DrawLine(dotPen, _thirdPoint, _andrewDownLinePoints[0].FirstPoint);
                }
                // The second–third line is drawn in both branches.
                drawingContext.DrawLine(pen, _secondPoint, _thirdPoint);
            }
            else
            {
                drawingContext.DrawLine(pen, _secondPoint, _thirdPoint);
            }

            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y - 20), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y - 20), brush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 5, _thirdPoint.Y - 20), brush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // The lists are filled only by Draw, so nothing is hit before the first Draw.
            if (_andrewUpLinePoints.Count == 0)
            {
                return false;
            }

            // A first point at the origin, as the parameterless constructor leaves it, is treated
            // as not yet placed.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            // Recomputes the midpoint exactly as Draw does, so the out-of-area check matches what
            // was drawn.
            double diffX = (_thirdPoint.X - _secondPoint.X) / 2;
            double diffY = (_thirdPoint.Y - _secondPoint.Y) / 2;

            Point andrewMidPoint = new Point(diffX + _secondPoint.X, diffY + _secondPoint.Y);

            if (!IsExtendLine && HalfGraphicsIsOutArea(_firstPoint, andrewMidPoint))
            {
                return false;
            }

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            Point tempFirstPoint = _firstPoint;
            // The median is rebuilt through the last up entry's end point. After the descending
            // sort, that is the lowest scale, which is the Scale-0 median when every checked scale
            // is positive.
            Point tempSecondPoint = _andrewUpLinePoints.Last().SecondPoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _andrewUpLinePoints.Last().SecondPoint, ref tempFirstPoint, ref tempSecondPoint);

            // Mirrors Draw: the full clipped segment when extended, otherwise the part from the
            // pivot in the drawing direction.
            if (IsExtendLine)
            {
                _lineGeometry.StartPoint = tempFirstPoint;
                _lineGeometry.EndPoint = tempSecondPoint;
            }
            else
            {
                bool rightWowards = true;
                if (andrewMidPoint.X < _firstPoint.X)
                {
                    rightWowards = false;
                }

                if (rightWowards)
                {
                    _lineGeometry.StartPoint = _firstPoint;
                    _lineGeometry.EndPoint = tempSecondPoint;
                }
                else
                {
                    _lineGeometry.StartPoint = _firstPoint;
                    _lineGeometry.EndPoint = tempFirstPoint;
                }
            }

            if (_lineGeometry.StrokeContains(this._hitTestPen, point))
            {
                return true;
            }

            // The offset lines are tested only when some configuration produced them. Each test
            // reuses the base class's _lineGeometry by overwriting its endpoints.
            if (_andrewUpLinePoints.Count > 1)
            {
                foreach (var item in _andrewUpLinePoints)
                {
                    _lineGeometry.StartPoint = item.FirstPoint;
                    _lineGeometry.EndPoint = item.SecondPoint;

                    if (_lineGeometry.StrokeContains(this._hitTestPen, point))
                    {
                        return true;
                    }
                }

                foreach (var item in _andrewDownLinePoints)
                {
                    _lineGeometry.StartPoint = item.FirstPoint;
                    _lineGeometry.EndPoint = item.SecondPoint;

                    if (_lineGeometry.StrokeContains(this._hitTestPen, point))
                    {
                        return true;
                    }
                }

                // Also tests the segment that joins the start points of the highest-scale up and
                // down lines.
                _lineGeometry.StartPoint = _andrewUpLinePoints[0].FirstPoint;
                _lineGeometry.EndPoint = _andrewDownLinePoints[0].FirstPoint;
                if (_lineGeometry.StrokeContains(this._hitTestPen, point))
                {
                    return true;
                }
            }

            // The second–third line can be hit whether or not any offset lines exist.
            _lineGeometry.StartPoint = _secondPoint;
            _lineGeometry.EndPoint = _thirdPoint;
            if (_lineGeometry.StrokeContains(this._hitTestPen, point))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each checked configuration with scale s, this builds a line parallel to the median,
        /// using the absolute value of k. The up line passes through the midpoint − (diffX,diffY)·s
        /// and the down line through the midpoint + (diffX,diffY)·s. For example, with midpoint
        /// (100,250), diff (0,50) and s 0.5, the lines pass through (100,225) and (100,275). Null
        /// and unchecked entries are ignored.
        /// </summary>
        private void UpdateCheckedLineConfigPoint(Rect plotArea, double k, Point midPoint, bool rightWowards, double diffX, double diffY)
        {
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    k = Math.Abs(k);
                    Point tempFirstPoint = _firstPoint;
                    Point tempSecondPoint = midPoint;

                    Point changeMidPoint = new Point(midPoint.X - diffX * item.Scale, midPoint.Y - diffY * item.Scale);

                    // DrawlineUtil returns, through the two ref points, the plot-area segment of
                    // the line with slope k through the offset point.
                    DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, changeMidPoint, ref tempFirstPoint, ref tempSecondPoint);

                    // An extended line keeps the whole segment. Otherwise it starts at the offset
                    // point and ends at the segment endpoint on the pitchfork's side.
                    if (IsExtendLine)
                    {
                        _andrewUpLinePoints.Add(new LinePropertyConfig() { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = tempFirstPoint, SecondPoint = tempSecondPoint, Opacity = item.Opacity });
                    }
                    else if (rightWowards)
                    {
                        _andrewUpLinePoints.Add(new LinePropertyConfig() { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = changeMidPoint, SecondPoint = tempSecondPoint, Opacity = item.Opacity });
                    }
                    else
                    {
                        _andrewUpLinePoints.Add(new LinePropertyConfig() { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = changeMidPoint, SecondPoint = tempFirstPoint, Opacity = item.Opacity });
                    }

                    // The down line mirrors the up line across the midpoint, with the same scale,
                    // brush and opacity.
                    changeMidPoint = new Point(midPoint.X + diffX * item.Scale, midPoint.Y + diffY * item.Scale);
                    DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, changeMidPoint, ref tempFirstPoint, ref tempSecondPoint);

                    if (IsExtendLine)
                    {
                        _andrewDownLinePoints.Add(new LinePropertyConfig() { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = tempFirstPoint, SecondPoint = tempSecondPoint, Opacity = item.Opacity });
                    }
                    else if (rightWowards)
                    {
                        _andrewDownLinePoints.Add(new LinePropertyConfig() { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = changeMidPoint, SecondPoint = tempSecondPoint, Opacity = item.Opacity });
                    }
                    else
                    {
                        _andrewDownLinePoints.Add(new LinePropertyConfig() { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = changeMidPoint, SecondPoint = tempFirstPoint, Opacity = item.Opacity });
                    }
                }
            }

            // The sort by descending scale puts neighbouring lines next to each other for
            // DrawBackground and sets which entries index 0 and Last() refer to. It builds new
            // list instances.
            _andrewUpLinePoints = _andrewUpLinePoints.OrderByDescending((x) => x.Scale).ToList();
            _andrewDownLinePoints = _andrewDownLinePoints.OrderByDescending((x) => x.Scale).ToList();
        }

        /// <summary>
        /// Fills each band between neighbouring lines in one sorted list. The closed polygon runs
        /// from the outer line's start to its plot-edge end, then through any plot corners needed
        /// when the two lines end on different edges, then to the inner line's end and start, and
        /// back. Each band uses the outer (i−1) entry's brush key and opacity.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, Point andrewMidPoint, List<LinePropertyConfig> andrewLinePoints)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();

            for (int i = 1; i < andrewLinePoints.Count; i++)
            {
                // Pairs whose scales differ by less than 0.01 enclose no band and are skipped.
                if (!(Math.Abs(andrewLinePoints[i - 1].Scale - andrewLinePoints[i].Scale) < 0.01))
                {
                    StreamGeometry streamGeometry = new StreamGeometry();
                    using (StreamGeometryContext geometryContext = streamGeometry.Open())
                    {
                        geometryContext.BeginFigure(andrewLinePoints[i - 1].FirstPoint, true, true);
                        geometryContext.LineTo(andrewLinePoints[i - 1].SecondPoint, true, false);

                        // With a vertical median, the band goes straight to the inner line's end.
                        // When the pivot and the midpoint coincide, the loop ends and no further
                        // bands are filled.
                        if (andrewMidPoint.X == _firstPoint.X)
                        {
                            if (andrewMidPoint.Y == _firstPoint.Y)
                            {
                                break;
                            }
                            geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                        }
                        else if (andrewMidPoint.X > _firstPoint.X)
                        {
                            // For a rightward pitchfork, a line ending at or above the midpoint
                            // (smaller screen Y) is traced along the top edge and the right side.
                            // A line ending on the top edge reaches an inner line on the right
                            // edge through the top-right corner, and any other inner line through
                            // both right corners.
                            if (andrewLinePoints[i - 1].SecondPoint.Y <= andrewMidPoint.Y)
                            {
                                if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Top)
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                    else
                                    {
                                        if (andrewLinePoints[i].SecondPoint.X == plotArea.Right)
                                        {
                                            geometryContext.LineTo(plotArea.TopRight, true, false);
                                        }
                                        else
                                        {
                                            geometryContext.LineTo(plotArea.TopRight, true, false);
                                            geometryContext.LineTo(plotArea.BottomRight, true, false);
                                        }

                                        geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                }
                                else
                                {
                                    // Here the outer line ends off the top edge, so a corner is
                                    // added only when the inner line ends on the bottom or top
                                    // edge.
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        geometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        geometryContext.LineTo(plotArea.TopRight, true, false);
                                    }

                                    geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Bottom)
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                    else
                                    {
                                        if (andrewLinePoints[i].SecondPoint.X == plotArea.Right)
                                        {
                                            geometryContext.LineTo(plotArea.BottomRight, true, false);
                                        }
                                        else
                                        {
                                            geometryContext.LineTo(plotArea.BottomRight, true, false);
                                            geometryContext.LineTo(plotArea.TopRight, true, false);
                                        }

                                        geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        geometryContext.LineTo(plotArea.TopRight, true, false);
                                    }
                                    else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        geometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }

                                    geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                        }
                        else
                        {
                            // A leftward pitchfork uses the left corners. A line ending exactly
                            // level with the midpoint is placed by where the list's first entry
                            // ends.
                            if (andrewLinePoints[i - 1].SecondPoint.Y < andrewMidPoint.Y ||
                                (andrewLinePoints[i - 1].SecondPoint.Y == andrewMidPoint.Y && andrewLinePoints[0].SecondPoint.Y < andrewMidPoint.Y))
                            {
                                if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Top)
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                    else
                                    {
                                        if (andrewLinePoints[i].SecondPoint.X == plotArea.Left)
                                        {
                                            geometryContext.LineTo(plotArea.TopLeft, true, false);
                                        }
                                        else
                                        {
                                            geometryContext.LineTo(plotArea.TopLeft, true, false);
                                            geometryContext.LineTo(plotArea.BottomLeft, true, false);
                                        }

                                        geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        geometryContext.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        geometryContext.LineTo(plotArea.TopLeft, true, false);
                                    }

                                    geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                // Leftward lines below the midpoint mirror the case above, with
                                // the bottom-left corner first.
                                if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Bottom)
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                    else
                                    {
                                        if (andrewLinePoints[i].SecondPoint.X == plotArea.Left)
                                        {
                                            geometryContext.LineTo(plotArea.BottomLeft, true, false);
                                        }
                                        else
                                        {
                                            geometryContext.LineTo(plotArea.BottomLeft, true, false);
                                            geometryContext.LineTo(plotArea.TopLeft, true, false);
                                        }

                                        geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        geometryContext.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        geometryContext.LineTo(plotArea.BottomLeft, true, false);
                                    }

                                    geometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                        }

                        // Returns along the inner line to its start, then to the outer line's
                        // start, which closes the band.
                        geometryContext.LineTo(andrewLinePoints[i].FirstPoint, true, false);
                        geometryContext.LineTo(andrewLinePoints[i - 1].FirstPoint, true, false);

                        geometryContext.Close();
                    }

                    // The fill takes the outer line's brush key and opacity, so each band is
                    // colored by its higher-scale boundary.
                    var background = Theme.SolidColorBrushes.MakeOpacityBrush(andrewLinePoints[i - 1].Brushkey, andrewLinePoints[i - 1].Opacity);

                    drawingContext.DrawGeometry(background, null, streamGeometry);
                }


            }
        }
    }
}
