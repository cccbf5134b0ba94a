/*
 * Draws and hit-tests a three-point pitchfork: A is the first point, and B and C are the second
 * and third points. It draws a median from A through the midpoint of B and C, clipped to the plot
 * area. It adds parallel lines at each checked LineConfigs scale, fills the bands between them,
 * and draws the B–C line. Draw rebuilds two shared lists of line segments on every call: one for
 * lines on the B side and one for lines on the C side. Contains then tests against those lists, so
 * its result reflects the last Draw. While C still holds the (-1,-1) value, only an A–B line is
 * drawn.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    internal class GraphicsAndrewPichForkLine : ThreePointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public override int HandleCount { get { return 3; } }
        public override int ID { get; } = 93;//画线工具ID
        public override string Name { get; } = "安德鲁音叉线";//画线类型名称

        /// <summary>
        /// Segments on the B side of the median, rebuilt by Draw. Entry 0 starts as the Scale 0
        /// median and the list is re-sorted by descending Scale, so Contains sees the state left by
        /// the last Draw.
        /// </summary>
        private List<LinePropertyConfig> _andrewUpLinePoints = new List<LinePropertyConfig>();

        /// <summary>
        /// Segments on the C side of the median, built in step with _andrewUpLinePoints and holding
        /// the same Scale values.
        /// </summary>
        private List<LinePropertyConfig> _andrewDownLinePoints = new List<LinePropertyConfig>();

        /// <summary>
        /// Placing C at (-1,-1) makes Draw take its two-point branch, and A at (0,0) makes Contains
        /// return false until real points are set.
        /// </summary>
        public GraphicsAndrewPichForkLine() : this(new Point(0, 0), new Point(0, 0), new Point(-1, -1)) { }

        public GraphicsAndrewPichForkLine(Point first, Point second, Point third) : base(first, second, third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineThickness;
            IsExtendLine = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.IsExtendLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LinePropertyConfigs, new AndrewPichforkLine());
        }

        /// <summary>
        /// Builds a fresh AndrewPichforkLine, initialises its LinePropertyConfigs, and passes only
        /// those configs to SetDefaultValue, unlike the constructor, which also passes the object.
        /// </summary>
        public void ResetDefaultValue()
        {
            AndrewPichforkLine andrew = new AndrewPichforkLine();
            andrew.InitLinePropertyConfigs();
            SetDefaultValue(andrew.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Get the pen from the base.
            Brush brush = GetBrush();
            Pen pen = GetPen();
            bool rightWowards = true;
            Rect plotArea = ChartFunction.GetPlotArea();

            Point relactPoint1st = _firstPoint;
            Point relactPoint2nd = _secondPoint;

            // Two-point state before C is placed: A–B is clipped to the plot area and drawn either
            // in full or from A toward the side B lies on.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)//AB两点画直线
            {
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref relactPoint1st, ref relactPoint2nd);
                if (IsExtendLine)
                {
                    drawingContext.DrawLine(pen, relactPoint1st, relactPoint2nd);
                }
                else
                {
                    // In this branch the code treats relactPoint2nd as the clipped end reached
                    // going right and relactPoint1st as the end reached going left, so B left of A
                    // selects the first.
                    if (_secondPoint.X < _firstPoint.X)
                    {
                        rightWowards = false;
                    }

                    if (rightWowards)
                    {
                        drawingContext.DrawLine(pen, _firstPoint, relactPoint2nd);
                    }
                    else
                    {
                        drawingContext.DrawLine(pen, _firstPoint, relactPoint1st);
                    }
                }

                base.Draw(drawingContext);
                return;
            }

            // The median target is the midpoint of B and C. For example, B=(100,50) and
            // C=(140,150) give diff=(20,50) and andrewStart=(120,100). diffX and diffY are reused
            // as the unit step for the scaled parallel lines.
            double diffX = (_thirdPoint.X - _secondPoint.X) / 2;
            double diffY = (_thirdPoint.Y - _secondPoint.Y) / 2;
            Point andrewStart = new Point(diffX + _secondPoint.X, diffY + _secondPoint.Y);
            Point andrewMidPoint = andrewStart;
            // Without extension, a median that HalfGraphicsIsOutArea rejects suppresses the whole
            // pitchfork. Contains applies the same test, so hidden shapes cannot be hit.
            if (!IsExtendLine && HalfGraphicsIsOutArea(_firstPoint, andrewStart))
            {
                base.Draw(drawingContext);
                return;
            }

            // A median pointing straight up or down counts as rightward because the test is >=.
            rightWowards = andrewStart.X >= _firstPoint.X;
            relactPoint1st = _firstPoint;
            relactPoint2nd = andrewStart;

            // middle1begin keeps the unclipped midpoint unless extend mode replaces it with the
            // clipped start. The slope k computed next, from A to the midpoint, is what the
            // parallel lines are built from.
            Point middle1begin = andrewStart;
            
            // 计算斜率 从A到中点
            double k = (andrewStart.Y - _firstPoint.Y) / (andrewStart.X - _firstPoint.X);
            
            // Get clipped segments. 获取当前绘图区域 clipping的 直线段
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, andrewStart, ref relactPoint1st, ref relactPoint2nd);
            
            // Extend mode draws the median across the whole plot area. Otherwise it is drawn from
            // A to the clipped border point in the direction of the midpoint.
            if (IsExtendLine)
            {
                // Draw base on the one segments.
                drawingContext.DrawLine(pen, relactPoint1st, relactPoint2nd);
                middle1begin = relactPoint1st;
                andrewMidPoint = relactPoint2nd;
            }
            else
            {
                if (rightWowards)
                {
                    // Draw base on the one segments.
                    drawingContext.DrawLine(pen, _firstPoint, relactPoint2nd);
                    andrewMidPoint = relactPoint2nd;
                }
                else
                {
                    drawingContext.DrawLine(pen, _firstPoint, relactPoint1st);
                    andrewMidPoint = relactPoint1st;
                }
            }
           
            // Called with the clipped endpoints even when the drawn segment starts at A.
            VertifyShareable(relactPoint1st, relactPoint2nd);

            // Both lists are reset and seeded with the same Scale 0 median entry. Its empty brush
            // key and zero opacity mean it never supplies a band colour when it sorts last, and
            // Count > 1 later means at least one checked config was added.
            _andrewUpLinePoints.Clear();
            _andrewDownLinePoints.Clear();
            _andrewUpLinePoints.Add(new LinePropertyConfig() { Index = 0, Scale = 0, Brushkey = "", IsChecked = true, FirstPoint = middle1begin, SecondPoint = andrewMidPoint, Opacity = 0 });
            _andrewDownLinePoints.Add(new LinePropertyConfig() { Index = 0, Scale = 0, Brushkey = "", IsChecked = true, FirstPoint = middle1begin, SecondPoint = andrewMidPoint, Opacity = 0 });
            // Appends one segment per checked config to each list, then sorts both by descending
            // Scale.
            UpdateCheckedLineConfigPoint(plotArea, k, andrewStart, rightWowards, diffX, diffY);
            if (_andrewUpLinePoints.Count > 1)
            {
                if (IsExtendLine)
                {
                    // Extend mode passes A as well as the midpoint to the band filler. Bands are
                    // filled before lines are drawn so the lines stay on top.
                    DrawExtrendBackground(drawingContext, _firstPoint, andrewStart, _andrewUpLinePoints);
                    DrawExtrendBackground(drawingContext, _firstPoint, andrewStart, _andrewDownLinePoints);
                }
                else
                {
                    DrawBackground(drawingContext, andrewStart, _andrewUpLinePoints);
                    DrawBackground(drawingContext, andrewStart, _andrewDownLinePoints);
                }

                // Pen for every scaled line other than Scale 1.
                Pen dashPen = GetPen(LineBrushKey, LineThickness, DashStyles.Dot, 1);
                foreach (LinePropertyConfig cf in _andrewUpLinePoints)
                {
                    // Scale 0 entries are skipped because the median was already drawn above.
                    if (cf.Scale != 0)
                    {
                        // Scale 1 lines pass exactly through B or C, so they get the solid main
                        // pen.
                        if (cf.Scale == 1)
                        {
                            drawingContext.DrawLine(pen, cf.FirstPoint, cf.SecondPoint);
                        }
                        else
                        {
                            drawingContext.DrawLine(dashPen, cf.FirstPoint, cf.SecondPoint);
                        }
                        VertifyShareable(cf.FirstPoint, cf.SecondPoint);
                    }
                }
                foreach (LinePropertyConfig cf in _andrewDownLinePoints)
                {
                    if (cf.Scale != 0)
                    {
                        if (cf.Scale == 1)
                        {
                            drawingContext.DrawLine(pen, cf.FirstPoint, cf.SecondPoint);
                        }
                        else
                        {
                            drawingContext.DrawLine(dashPen, cf.FirstPoint, cf.SecondPoint);
                        }
                        VertifyShareable(cf.FirstPoint, cf.SecondPoint);
                    }
                }

                // After the descending sort, entry 0 is the outermost line. Its FirstPoint is the
                // point where it crosses the B–C direction, so dotted connectors join that point
                // to B and C. For example, with B=(100,50), C=(100,150) and a largest scale of
                // 1.5, the up start is (100,25) and a dotted line runs from there to B. At scale 1
                // the connector has zero length.
                if (!IsExtendLine)
                {
                    drawingContext.DrawLine(dashPen, _andrewUpLinePoints[0].FirstPoint, _secondPoint);
                    drawingContext.DrawLine(dashPen, _thirdPoint, _andrewDownLinePoints[0].FirstPoint);
                }
                // The B–C line is drawn in both branches.
                drawingContext.DrawLine(pen, _secondPoint, _thirdPoint);
            }
            else
            {
                drawingContext.DrawLine(pen, _secondPoint, _thirdPoint);
            }

            // Labels 1, 2 and 3 sit 5 px left of and 20 px above their points.
            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, (int)EKeyPointIndex.One, new Point(_firstPoint.X - 5, _firstPoint.Y - 20), brush);
                DrawKeyPointIndex(drawingContext, (int)EKeyPointIndex.Two, new Point(_secondPoint.X - 5, _secondPoint.Y - 20), brush);
                DrawKeyPointIndex(drawingContext, (int)EKeyPointIndex.Three, new Point(_thirdPoint.X - 5, _thirdPoint.Y - 20), brush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // The lists are filled only by the three-point path of Draw, so an empty list means
            // the pitchfork has not yet been drawn in that state.
            if (_andrewUpLinePoints.Count == 0)
            {
                return false;
            }

            // A still at the origin means the default-constructed shape has not been placed.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            // Repeats the midpoint and out-of-area test from Draw so a shape that is not drawn
            // cannot be hit.
            double diffX = (_thirdPoint.X - _secondPoint.X) / 2;
            double diffY = (_thirdPoint.Y - _secondPoint.Y) / 2;
            Point andrewMidPoint = new Point(diffX + _secondPoint.X, diffY + _secondPoint.Y);
            if (!IsExtendLine && HalfGraphicsIsOutArea(_firstPoint, andrewMidPoint))
            {
                return false;
            }

            Rect plotArea = ChartFunction.GetPlotArea();

            // The median end comes from the last up entry, which after the descending sort is the
            // Scale 0 median when no config has a negative scale.
            Point relactPoint1st = _firstPoint;
            Point relactPoint2nd = _andrewUpLinePoints.Last().SecondPoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _andrewUpLinePoints.Last().SecondPoint, ref relactPoint1st, ref relactPoint2nd);

            // Rebuilds the median exactly as Draw displayed it: the full clipped line in extend
            // mode, otherwise the segment from A toward the midpoint side.
            if (IsExtendLine)
            {
                // Check for hit.
                _lineGeometry.StartPoint = relactPoint1st;
                _lineGeometry.EndPoint = relactPoint2nd;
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
                    _lineGeometry.EndPoint = relactPoint2nd;
                }
                else
                {
                    _lineGeometry.StartPoint = _firstPoint;
                    _lineGeometry.EndPoint = relactPoint1st;
                }
            }

            // _lineGeometry is one shared geometry that is overwritten for each candidate segment
            // and tested with _hitTestPen's stroke width.
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            // Unlike Draw, these loops also test the Scale 0 entries and every other entry.
            if (_andrewUpLinePoints.Count > 1)
            {
                foreach (LinePropertyConfig cf in _andrewUpLinePoints)
                {
                    _lineGeometry.StartPoint = cf.FirstPoint;
                    _lineGeometry.EndPoint = cf.SecondPoint;
                    if (_lineGeometry.StrokeContains(_hitTestPen, point))
                    {
                        return true;
                    }
                }

                foreach (LinePropertyConfig cf in _andrewDownLinePoints)
                {
                    _lineGeometry.StartPoint = cf.FirstPoint;
                    _lineGeometry.EndPoint = cf.SecondPoint;
                    if (_lineGeometry.StrokeContains(_hitTestPen, point))
                    {
                        return true;
                    }
                }

                // This span joins the outermost up and down starts, which covers B, C and the
                // dotted connectors.
                _lineGeometry.StartPoint = _andrewUpLinePoints[0].FirstPoint;
                _lineGeometry.EndPoint = _andrewDownLinePoints[0].FirstPoint;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }

            // The B–C line is tested last and always, including when no checked configs exist.
            _lineGeometry.StartPoint = _secondPoint;
            _lineGeometry.EndPoint = _thirdPoint;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        /// <summary>
        /// For each checked config, builds one line through a point offset from the midpoint along
        /// B–C by Scale half-steps, toward B for the up list and toward C for the down list. Each
        /// line is clipped to the plot area with slope |k|. Non-extend lines keep only the part
        /// from the offset point onward in the median's direction.
        /// </summary>
        private void UpdateCheckedLineConfigPoint(Rect plotArea, double k, Point midPoint, bool rightWowards, double diffX, double diffY)
        {
            foreach (LinePropertyConfig c in LineConfigs)
            {
                // Null and unchecked configs add nothing, so a config list with nothing checked
                // leaves only the median in each list.
                if (c != null && c.IsChecked)
                {
                    k = Math.Abs(k);
                    // begin and end are seeded once per config and overwritten by reference. The
                    // second call for the C side receives the values produced by the first call.
                    Point begin = _firstPoint;
                    Point end = midPoint;
                    // The offset equals midpoint minus Scale times half of B→C. With midpoint
                    // (100,100), diff (0,50) and Scale 0.5, temp is (100,75). Scale 1 lands
                    // exactly on B.
                    Point temp = new Point(midPoint.X- diffX * c.Scale, midPoint.Y - diffY * c.Scale);                    

                    DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, temp, ref begin, ref end);

                    if (IsExtendLine)
                    {
                        _andrewUpLinePoints.Add(new LinePropertyConfig() { Index = c.Index, Scale = c.Scale, Brushkey = c.Brushkey, IsChecked = true, FirstPoint = begin, SecondPoint = end, Opacity = c.Opacity });
                    }
                    else
                    {
                        // Rightward lines run from the offset point to the clipped end. Leftward
                        // lines run from it to the clipped begin, mirroring how the median is
                        // drawn.
                        if (rightWowards)
                        {
                            _andrewUpLinePoints.Add(new LinePropertyConfig() { Index = c.Index, Scale = c.Scale, Brushkey = c.Brushkey, IsChecked = true, FirstPoint = temp, SecondPoint = end, Opacity = c.Opacity });
                        }
                        else
                        {
                            _andrewUpLinePoints.Add(new LinePropertyConfig() { Index = c.Index, Scale = c.Scale, Brushkey = c.Brushkey, IsChecked = true, FirstPoint = temp, SecondPoint = begin, Opacity = c.Opacity });
                        }
                    }

                    // Mirror offset toward C. With the same numbers, Scale 0.5 gives (100,125),
                    // and Scale 1 lands on C.
                    Point temp2 = new Point(midPoint.X + diffX * c.Scale, midPoint.Y + diffY * c.Scale);
                    DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, temp2, ref begin, ref end);

                    if (IsExtendLine)
                    {
                        _andrewDownLinePoints.Add(new LinePropertyConfig() { Index = c.Index, Scale = c.Scale, Brushkey = c.Brushkey, IsChecked = true, FirstPoint = begin, SecondPoint = end, Opacity = c.Opacity });
                    }
                    else
                    {
                        if (rightWowards)
                        {
                            _andrewDownLinePoints.Add(new LinePropertyConfig() { Index = c.Index, Scale = c.Scale, Brushkey = c.Brushkey, IsChecked = true, FirstPoint = temp2, SecondPoint = end, Opacity = c.Opacity });
                        }
                        else
                        {
                            _andrewDownLinePoints.Add(new LinePropertyConfig() { Index = c.Index, Scale = c.Scale, Brushkey = c.Brushkey, IsChecked = true, FirstPoint = temp2, SecondPoint = begin, Opacity = c.Opacity });
                        }
                    }
                }
            }

            // Sorting by descending Scale makes index 0 the outermost line and adjacent entries
            // neighbouring bands, which DrawBackground and Draw rely on. OrderByDescending is
            // stable, so equal scales keep their insertion order.
            _andrewUpLinePoints = _andrewUpLinePoints.OrderByDescending(x => x.Scale).ToList();
            _andrewDownLinePoints = _andrewDownLinePoints.OrderByDescending(x => x.Scale).ToList();
        }

        /// <summary>
        /// For each adjacent pair of lines, fills the polygon from the previous line's start to its
        /// clipped end, then along the plot border through any corners needed, then to the next
        /// line's end and back through both starts. andrewMidPoint's side of A decides whether the
        /// right or left corners are used. The previous end's height relative to andrewMidPoint
        /// decides whether the top or bottom corner is visited first.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, Point andrewMidPoint, List<LinePropertyConfig> andrewLinePoints)
        {
            Rect plotArea = ChartFunction.GetPlotArea();
            // Create the outline geometry.
            for (int i = 1; i < andrewLinePoints.Count; i++)
            {
                // Pairs whose scales differ by less than 0.01, such as duplicate scales, produce
                // no band.
                if (Math.Abs(andrewLinePoints[i - 1].Scale - andrewLinePoints[i].Scale) >= 0.01)
                {
                    StreamGeometry outlineGeometry = new StreamGeometry();
                    using (StreamGeometryContext ctx = outlineGeometry.Open())
                    {
                        // The figure is filled and closed. Each LineTo segment is stroked without
                        // a smooth join, but only the fill is drawn because the pen is null.
                        ctx.BeginFigure(andrewLinePoints[i - 1].FirstPoint, true, true);
                        ctx.LineTo(andrewLinePoints[i - 1].SecondPoint, true, false);
                        // A vertical median needs no corner, so the band goes straight from one
                        // end to the other.
                        if (andrewMidPoint.X == _firstPoint.X)
                        {
                            if (andrewMidPoint.Y == _firstPoint.Y)
                            {
                                // Median length zero: break leaves the for loop itself, so this
                                // band and all later bands are skipped.
                                break;
                            }

                            ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                        }
                        else if (andrewMidPoint.X > _firstPoint.X)
                        {
                            // Rightward median with the previous end at or above the midpoint: the
                            // band wraps around the top-right side of the plot area.
                            if (andrewLinePoints[i - 1].SecondPoint.Y <= andrewMidPoint.Y)
                            {
                                // The previous end is on the top edge. If the next end is also on
                                // the top edge, the edge between them is direct. If the next end
                                // is on the right edge, the path adds the top-right corner. If it
                                // is on the bottom edge, the path also adds the bottom-right
                                // corner.
                                if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Top)
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                    else
                                    {
                                        if (andrewLinePoints[i].SecondPoint.X == plotArea.Right)
                                        {
                                            ctx.LineTo(plotArea.TopRight, true, false);
                                        }
                                        else
                                        {
                                            ctx.LineTo(plotArea.TopRight, true, false);
                                            ctx.LineTo(plotArea.BottomRight, true, false);
                                        }
                                       

                                        ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                }
                                else
                                {
                                    // The previous end is on the right edge. The path adds the
                                    // bottom-right or top-right corner when the next end lies on
                                    // that edge, and goes direct when it is also on the right
                                    // edge.
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                    }
                                    ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                // Mirror of the upper case for ends below the midpoint: the path
                                // starts from the bottom edge and visits the bottom-right corner
                                // first.
                                if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Bottom)
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                    else
                                    {
                                        if (andrewLinePoints[i].SecondPoint.X == plotArea.Right)
                                        {
                                            ctx.LineTo(plotArea.BottomRight, true, false);                                           
                                        }
                                        else
                                        {
                                            ctx.LineTo(plotArea.BottomRight, true, false);
                                            ctx.LineTo(plotArea.TopRight, true, false);    
                                        }

                                        ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                    }
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                    {
                                        ctx.LineTo(plotArea.TopRight, true, false);                                        
                                    }
                                    else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                    {
                                        ctx.LineTo(plotArea.BottomRight, true, false);    
                                    }

                                    ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                        }
                        else if (andrewLinePoints[i - 1].SecondPoint.Y < andrewMidPoint.Y || (andrewLinePoints[i - 1].SecondPoint.Y == andrewMidPoint.Y && andrewLinePoints[0].SecondPoint.Y < andrewMidPoint.Y))
                        {
                            // Leftward median, upper side. An end level with the midpoint counts
                            // as upper when the outermost line's end is above the midpoint. The
                            // corner logic mirrors the rightward case using the top-left and
                            // bottom-left corners.
                            if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Top)
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.X == plotArea.Left)
                                    {
                                        ctx.LineTo(plotArea.TopLeft, true, false);                                        
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                        ctx.LineTo(plotArea.BottomLeft, true, false);    
                                    }

                                    ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);                                   
                                }
                                else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }
                                ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                            }
                        }
                        else
                        {
                            // Leftward median, lower side: the path visits the bottom-left corner
                            // first, then the top-left corner if the next end is on the top edge.
                            if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Bottom)
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.X == plotArea.Left)
                                    {
                                        ctx.LineTo(plotArea.BottomLeft, true, false);                                        
                                    }
                                    else
                                    {
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                        ctx.LineTo(plotArea.TopLeft, true, false);    
                                    }

                                    ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }
                                else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                }
                                ctx.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                            }
                        }

                        // Returns along the inner line to its start, then to the outer line's
                        // start. Close seals the polygon.
                        ctx.LineTo(andrewLinePoints[i].FirstPoint, true, false);
                        ctx.LineTo(andrewLinePoints[i-1].FirstPoint, true, false);
                        ctx.Close();
                    }

                    // Each band takes the outer (larger-scale) line's brush key and opacity. With
                    // scales 1, 0.5 and 0, the 1–0.5 band uses scale 1's colour and the 0.5–0 band
                    // uses scale 0.5's colour.
                    Brush brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(andrewLinePoints[i - 1].Brushkey, andrewLinePoints[i - 1].Opacity);
                    drawingContext.DrawGeometry(brush, null, outlineGeometry);
                }
            }
        }
    }
}
