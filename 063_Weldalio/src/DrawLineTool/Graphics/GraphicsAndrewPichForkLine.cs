/*
 * Draws and hit-tests a three-point pitchfork on the chart's plot area. The first point anchors a
 * median line aimed at the midpoint of the second and third points. Each checked scale config adds
 * a pair of lines through points offset from that midpoint along the second-to-third segment, one
 * toward each end. Draw rebuilds _andrewUpLinePoints and _andrewDownLinePoints through
 * UpdateCheckedLineConfigPoint, fills bands between neighbouring entries, then strokes the lines.
 * Contains reads the lists Draw left behind, so it finds hits only after Draw has run with a
 * placed third point. A third point of (-1,-1) marks a figure still being placed, and then only
 * the first-to-second line is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using static Weldalio.UI.Theme;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsAndrewPichForkLine : GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = 93;

        public override string Name { get; } = "安德鲁音叉线";

        /// <summary>
        /// Starts with first and second at (0,0) and third at the (-1,-1) marker. Draw treats that
        /// third point as not yet placed, and Contains treats a first point of (0,0) as unplaced.
        /// </summary>
        public GraphicsAndrewPichForkLine()
            : this(new Point(), new Point(), new Point(-1, -1))
        {
        }

        public GraphicsAndrewPichForkLine(Point first, Point second, Point third)
            : base(first, second, third)
        {
            // Brush, opacity, thickness and extend flag are copied from the AndrewPichforkLine
            // entry of the shared default property set, so a new figure starts with the stored
            // user defaults.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LineThickness;
            this.IsExtendLine = NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.IsExtendLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.AndrewPichforkLine.LinePropertyConfigs, new Weldalio.DrawLineTool.Model.AndrewPichforkLine());
        }

        /// <summary>
        /// Unlike the constructor, this takes its scale configs from a newly created model after
        /// InitLinePropertyConfigs, not from the stored default property set, and passes null as
        /// the second argument.
        /// </summary>
        public override void ResetDefaultValue()
        {
            Weldalio.DrawLineTool.Model.AndrewPichforkLine andrewPichforkLine = new Weldalio.DrawLineTool.Model.AndrewPichforkLine();
            andrewPichforkLine.InitLinePropertyConfigs();
            SetDefaultValue(andrewPichforkLine.LinePropertyConfigs, null);
        }

        /// <summary>
        /// Rebuilt on every three-point Draw. Entry 0 of each list holds the median line with Scale
        /// 0; the other entries hold one line per checked config on the second-point side (up) or
        /// the third-point side (down). Contains reads these lists without rebuilding them.
        /// </summary>
        private List<LinePropertyConfig> _andrewUpLinePoints = new List<LinePropertyConfig>();
        private List<LinePropertyConfig> _andrewDownLinePoints = new List<LinePropertyConfig>();

        /// <summary>
        /// One handle for each of the three defining points.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Two-point mode draws only the first-to-second line. Three-point mode draws the median,
        /// the scale lines with their filled bands, and the second-to-third handle segment, then
        /// optional key-point labels, and always finishes with base.Draw.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            // Marks whether the figure opens toward larger X. It decides which end of a clipped
            // segment is the far end when the line is not extended.
            bool rightWowards = true;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            Point newFirst = _firstPoint;
            Point newSecond = _secondPoint;
            // The third point is still the (-1,-1) marker from construction, so the figure is
            // still being placed.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                // newFirst and newSecond receive the clipped segment through the two points. The
                // branches below use newSecond as the rightward end and newFirst as the leftward
                // end.
                DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref newFirst, ref newSecond);
                if (this.IsExtendLine)
                {
                    drawingContext.DrawLine(_solidPen, newFirst, newSecond);
                }
                else
                {
                    // When not extended, the line runs from the first point out to the plot-area
                    // end on the side the second point lies on, so it reads as a ray rather than a
                    // full line.
                    if (_secondPoint.X < _firstPoint.X)
                    {
                        rightWowards = false;
                    }

                    if (rightWowards)
                    {
                        drawingContext.DrawLine(_solidPen, _firstPoint, newSecond);
                    }
                    else
                    {
                        drawingContext.DrawLine(_solidPen, _firstPoint, newFirst);
                    }
                }

                base.Draw(drawingContext);
                return;
            }

            // defX and defY are half of the second-to-third vector, so andrewMidPoint is the
            // midpoint. For example, second (100,200) and third (100,300) give defX 0, defY 50 and
            // a midpoint of (100,250).
            var defX = (_thirdPoint.X - _secondPoint.X) / 2;
            var defY = (_thirdPoint.Y - _secondPoint.Y) / 2;
            Point andrewMidPoint = new Point(defX + _secondPoint.X, defY + _secondPoint.Y);
            var andrewUnlimtedMidPoint = andrewMidPoint;

            // When the line is not extended and HalfGraphicsIsOutArea reports true, nothing of the
            // pitchfork is drawn. The lists keep their last contents, and Contains returns false
            // for this same case.
            if (!this.IsExtendLine && this.HalfGraphicsIsOutArea(_firstPoint, andrewMidPoint))
            {
                base.Draw(drawingContext);
                return;
            }

            // Direction is judged from the first point to the midpoint, not to the second point as
            // in two-point mode.
            if (andrewMidPoint.X < _firstPoint.X)
            {
                rightWowards = false;
            }
            else
            {
                rightWowards = true;
            }

            newFirst = _firstPoint;
            newSecond = andrewMidPoint;
            // Defaults to the midpoint, but the extended branch replaces it with the clipped left
            // end. These two points become the stored median entry used by both lists.
            var andrewUnlimtedFirstPoint2 = andrewMidPoint;
            // Slope of the median. When both X values match, the double division yields an
            // infinite value, or NaN if the two points coincide.
            var k = (andrewMidPoint.Y - _firstPoint.Y) / (andrewMidPoint.X - _firstPoint.X);
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, andrewMidPoint, ref newFirst, ref newSecond);
            if (this.IsExtendLine)
            {
                drawingContext.DrawLine(_solidPen, newFirst, newSecond);
                andrewUnlimtedFirstPoint2 = newFirst;
                andrewUnlimtedMidPoint = newSecond;
            }
            else
            {
                // The median runs from the first point to the far plot-area end on its side, and
                // that end is kept as the median entry's second point.
                if (rightWowards)
                {
                    drawingContext.DrawLine(_solidPen, _firstPoint, newSecond);
                    andrewUnlimtedMidPoint = newSecond;
                }
                else
                {
                    drawingContext.DrawLine(_solidPen, _firstPoint, newFirst);
                    andrewUnlimtedMidPoint = newFirst;
                }
            }

            // Shareable is only ever set to true here and in the loops below; this method never
            // clears it.
            if (DrawlineUtil.IsLineCrossPlotArea(plotArea, newFirst, newSecond))
            {
                this.Shareable = true;
            }

            // Both lists are cleared before the median entry is added, so each Draw starts from
            // exactly one Scale 0 entry per list.
            _andrewUpLinePoints.Clear();
            _andrewDownLinePoints.Clear();
            _andrewUpLinePoints.Add(new LinePropertyConfig { Index = 0, Scale = 0, Brushkey = "", IsChecked = true, FirstPoint = andrewUnlimtedFirstPoint2, SecondPoint = andrewUnlimtedMidPoint, Opacity = 0 });
            _andrewDownLinePoints.Add(new LinePropertyConfig { Index = 0, Scale = 0, Brushkey = "", IsChecked = true, FirstPoint = andrewUnlimtedFirstPoint2, SecondPoint = andrewUnlimtedMidPoint, Opacity = 0 });
            // Adds one line per checked config to each list and sorts both lists by descending
            // Scale.
            UpdateCheckedLineConfigPoint(plotArea, k, andrewMidPoint, rightWowards, defX, defY);
            // A count above 1 means at least one config was checked. Otherwise only the
            // second-to-third handle segment is drawn.
            if (_andrewUpLinePoints.Count > 1)
            {
                // Bands are filled before any line is stroked, so the lines are painted on top of
                // the fills.
                if (IsExtendLine)
                {
                    DrawExtrendBackground(drawingContext, _firstPoint, andrewMidPoint, _andrewUpLinePoints, false);
                    DrawExtrendBackground(drawingContext, _firstPoint, andrewMidPoint, _andrewDownLinePoints, false);
                }
                else
                {
                    DrawBackground(drawingContext, andrewMidPoint, _andrewUpLinePoints);
                    DrawBackground(drawingContext, andrewMidPoint, _andrewDownLinePoints);
                }
                foreach (var item in _andrewUpLinePoints)
                {
                    // Scale 0 entries are the median, which was already stroked above, so they are
                    // skipped. Scale 1 lines pass through the second and third points and use the
                    // solid pen; every other scale uses the dotted pen.
                    if (item.Scale != 0)
                    {
                        if (item.Scale == 1)
                        {
                            drawingContext.DrawLine(_solidPen, item.FirstPoint, item.SecondPoint);
                        }
                        else
                        {
                            drawingContext.DrawLine(_dotPen, item.FirstPoint, item.SecondPoint);
                        }
                        if (DrawlineUtil.IsLineCrossPlotArea(plotArea, item.FirstPoint, item.SecondPoint))
                        {
                            this.Shareable = true;
                        }
                    }
                }
                foreach (var item in _andrewDownLinePoints)
                {
                    if (item.Scale != 0)
                    {
                        if (item.Scale == 1)
                        {
                            drawingContext.DrawLine(_solidPen, item.FirstPoint, item.SecondPoint);
                        }
                        else
                        {
                            drawingContext.DrawLine(_dotPen, item.FirstPoint, item.SecondPoint);
                        }
                        if (DrawlineUtil.IsLineCrossPlotArea(plotArea, item.FirstPoint, item.SecondPoint))
                        {
                            this.Shareable = true;
                        }
                    }
                }
                // After the sort, entry 0 has the largest scale. In non-extended mode its
                // FirstPoint is the offset point itself, so these dotted segments carry the handle
                // line from the second and third points out to the outermost scale lines.
                if (!IsExtendLine)
                {
                    drawingContext.DrawLine(_dotPen, _andrewUpLinePoints[0].FirstPoint, _secondPoint);
                    drawingContext.DrawLine(_dotPen, _thirdPoint, _andrewDownLinePoints[0].FirstPoint);
                }
                // The handle segment between the second and third points is always solid and is
                // drawn after the bands so it stays visible.
                drawingContext.DrawLine(_solidPen, _secondPoint, _thirdPoint);
            }
            else
            {
                drawingContext.DrawLine(_solidPen, _secondPoint, _thirdPoint);
            }
            // Labels 1 to 3 are placed 5 units left of and 20 units above their points.
            if (this.SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y - 20), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y - 20), _lineBrush);
                DrawKeyPointIndex(drawingContext, 3, new Point(_thirdPoint.X - 5, _thirdPoint.Y - 20), _lineBrush);
            }

            base.Draw(drawingContext);
        }

        /// <summary>
        /// For each checked, non-null config, this offsets the midpoint by diffX and diffY times
        /// Scale: subtracting moves toward the second point (up list), adding moves toward the
        /// third (down list). For midpoint (100,250) with diff (0,50) and Scale 0.5, the offset
        /// points are (100,225) and (100,275). At Scale 1 they land exactly on the second and third
        /// points.
        /// </summary>
        private void UpdateCheckedLineConfigPoint(Rect plotArea, double k, Point midPoint, bool rightWowards, double diffX, double diffY)
        {
            foreach (var item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    // Every scale line uses the absolute value of the median's slope.
                    k = Math.Abs(k);
                    // These seed values are the ref arguments for the first
                    // GetSeglineByOnePointAndK call. The second call reuses whatever that call
                    // wrote into them.
                    Point lineFirstPoint = _firstPoint;
                    Point lineSecondPoint = midPoint;
                    Point newMid = new Point(midPoint.X - diffX * item.Scale, midPoint.Y - diffY * item.Scale);
                    DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, newMid, ref lineFirstPoint, ref lineSecondPoint);
                    // Extended entries store both clipped ends. Non-extended entries start at the
                    // offset point and end at the far clipped end on the figure's side, so
                    // SecondPoint is always the far end that DrawBackground traces along the
                    // plot-area border.
                    if (this.IsExtendLine)
                    {
                        _andrewUpLinePoints.Add(new LinePropertyConfig { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = lineFirstPoint, SecondPoint = lineSecondPoint, Opacity = item.Opacity });
                    }
                    else
                    {
                        if (rightWowards)
                        {
                            _andrewUpLinePoints.Add(new LinePropertyConfig { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = newMid, SecondPoint = lineSecondPoint, Opacity = item.Opacity });
                        }
                        else
                        {
                            _andrewUpLinePoints.Add(new LinePropertyConfig { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = newMid, SecondPoint = lineFirstPoint, Opacity = item.Opacity });
                        }
                    }
                    var tempPoint = new Point(midPoint.X + diffX * item.Scale, midPoint.Y + diffY * item.Scale);
                    DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, tempPoint, ref lineFirstPoint, ref lineSecondPoint);
                    if (this.IsExtendLine)
                    {
                        _andrewDownLinePoints.Add(new LinePropertyConfig { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = lineFirstPoint, SecondPoint = lineSecondPoint, Opacity = item.Opacity });
                    }
                    else
                    {
                        if (rightWowards)
                        {
                            _andrewDownLinePoints.Add(new LinePropertyConfig { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = tempPoint, SecondPoint = lineSecondPoint, Opacity = item.Opacity });
                        }
                        else
                        {
                            _andrewDownLinePoints.Add(new LinePropertyConfig { Index = item.Index, Scale = item.Scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = tempPoint, SecondPoint = lineFirstPoint, Opacity = item.Opacity });
                        }
                    }
                }
            }
            // Descending order puts the widest lines first and, for non-negative scales, the Scale
            // 0 median last. Draw and Contains rely on index 0 being the outermost line, and
            // Contains relies on the last entry being the median.
            this._andrewUpLinePoints = this._andrewUpLinePoints.OrderByDescending(x => x.Scale).ToList();
            this._andrewDownLinePoints = this._andrewDownLinePoints.OrderByDescending(x => x.Scale).ToList();
        }

        /// <summary>
        /// Fills the band between each pair of neighbouring lines in the sorted list. Each polygon
        /// runs from the outer line's start to its far end, around any plot-area corners between
        /// the two far ends, and back along the inner line to its start.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, Point andrewMidPoint, List<LinePropertyConfig> andrewLinePoints)
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Pairs are (i-1, i), so a list holding only the median produces no bands.
            for (int i = 1; i < andrewLinePoints.Count; i++)
            {
                // Lines whose scales differ by less than 0.01 would make an empty band, so that
                // pair is skipped.
                if (Math.Abs(andrewLinePoints[i - 1].Scale - andrewLinePoints[i].Scale) < 0.01)
                {
                    continue;
                }
                StreamGeometry streamGeometry = new StreamGeometry();
                using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
                {

                    streamGeometryContext.BeginFigure(andrewLinePoints[i - 1].FirstPoint, isFilled: true, isClosed: true);
                    streamGeometryContext.LineTo(andrewLinePoints[i - 1].SecondPoint, true, false);
                    // A vertical median needs no corner routing, and the far ends are joined
                    // directly.
                    if (andrewMidPoint.X == _firstPoint.X)
                    {
                        if (andrewMidPoint.Y == _firstPoint.Y)
                        {
                            // When the midpoint coincides with the first point, this leaves the
                            // loop, so no band is filled for this pair or any later one.
                            break;
                        }

                        streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                    }
                    else if (andrewMidPoint.X > _firstPoint.X)
                    {
                        // In WPF, Y grows downward. A far end at or above the midpoint on screen
                        // belongs to the upper side, where the band may need to wrap around
                        // TopRight.
                        if (andrewLinePoints[i - 1].SecondPoint.Y <= andrewMidPoint.Y)
                        {
                            // The comparisons with plot-area edges use exact equality, so they
                            // depend on the clipped far ends lying exactly on plotArea's edges. If
                            // the outer end is on the top edge and the inner one is not, the path
                            // follows the border through TopRight, and also through BottomRight
                            // when the inner end is not on the right edge.
                            if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Top)
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.X == plotArea.Right)
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                    }
                                    else
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                        streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                // The outer end is on the right edge here. A corner is added only
                                // when the inner end lies on the bottom or the top edge.
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                }
                                else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                }
                                streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                            }
                        }
                        else
                        {
                            // Mirror of the upper-side case for far ends below the midpoint,
                            // wrapping through BottomRight first.
                            if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Bottom)
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.X == plotArea.Right)
                                    {
                                        streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    else
                                    {
                                        streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                        streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                    }
                                    streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(plotArea.TopRight, true, false);
                                }
                                else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(plotArea.BottomRight, true, false);
                                }
                                streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                            }
                        }
                    }
                    else
                    {
                        // Left-opening figure, mirrored onto the left edge and its corners. When
                        // the outer far end is exactly level with the midpoint, the side is chosen
                        // from where the outermost line's far end lies.
                        if (andrewLinePoints[i - 1].SecondPoint.Y < andrewMidPoint.Y || andrewLinePoints[i - 1].SecondPoint.Y == andrewMidPoint.Y && andrewLinePoints[0].SecondPoint.Y < andrewMidPoint.Y)
                        {
                            if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Top)
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.X == plotArea.Left)
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    else
                                    {
                                        streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                        streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                }
                                else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                }
                                streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                            }
                        }
                        else
                        {
                            if (andrewLinePoints[i - 1].SecondPoint.Y == plotArea.Bottom)
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                                else
                                {
                                    if (andrewLinePoints[i].SecondPoint.X == plotArea.Left)
                                    {
                                        streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    else
                                    {
                                        streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                        streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                                }
                            }
                            else
                            {
                                if (andrewLinePoints[i].SecondPoint.Y == plotArea.Top)
                                {
                                    streamGeometryContext.LineTo(plotArea.TopLeft, true, false);
                                }
                                else if (andrewLinePoints[i].SecondPoint.Y == plotArea.Bottom)
                                {
                                    streamGeometryContext.LineTo(plotArea.BottomLeft, true, false);
                                }
                                streamGeometryContext.LineTo(andrewLinePoints[i].SecondPoint, true, false);
                            }
                        }
                    }
                    // Closes the band back along the inner line to its start and then to the outer
                    // line's start.
                    streamGeometryContext.LineTo(andrewLinePoints[i].FirstPoint, true, false);
                    streamGeometryContext.LineTo(andrewLinePoints[i - 1].FirstPoint, true, false);
                    streamGeometryContext.Close();
                }
                // The band takes the brush and opacity of its outer, higher-scale line.
                Brush backBrush = SolidColorBrushes.MakeOpacityBrush(andrewLinePoints[i - 1].Brushkey, andrewLinePoints[i - 1].Opacity);
                drawingContext.DrawGeometry(backBrush, null, streamGeometry);
            }
        }

        /// <summary>
        /// Hit-tests the median, every stored scale line, the segment joining the outermost line
        /// starts, and the second-to-third segment, in that order. It uses the points cached by the
        /// last Draw.
        /// </summary>
        public override bool Contains(Point point)
        {
            // An empty list means no three-point Draw has run, as in two-point mode, so nothing
            // can be hit.
            if (_andrewUpLinePoints.Count == 0)
            {
                return false;
            }
            // A first point at (0,0) is the value the parameterless constructor gives, so the
            // figure is treated as unplaced.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            // Recomputes the midpoint the same way Draw does, so the out-of-area check matches
            // what was drawn.
            var defX = (_thirdPoint.X - _secondPoint.X) / 2;
            var defY = (_thirdPoint.Y - _secondPoint.Y) / 2;
            Point andrewMidPoint = new Point(defX + _secondPoint.X, defY + _secondPoint.Y);
            if (!IsExtendLine && this.HalfGraphicsIsOutArea(_firstPoint, andrewMidPoint))
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            Point firstPoint = _firstPoint;
            // The last entry after the sort is normally the Scale 0 median. Its far end serves as
            // the second point for re-clipping the median through the first point.
            Point secondPoint = _andrewUpLinePoints.Last().SecondPoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _andrewUpLinePoints.Last().SecondPoint, ref firstPoint, ref secondPoint);
            // Mirrors the median as Draw stroked it: the full clipped segment when extended, or
            // from the first point to the clipped end on the side the midpoint lies on.
            if (IsExtendLine)
            {
                _lineGeometry.StartPoint = firstPoint;
                _lineGeometry.EndPoint = secondPoint;
            }
            else
            {
                var rightWowards = true;
                if (andrewMidPoint.X < _firstPoint.X)
                {
                    rightWowards = false;
                }
                if (rightWowards)
                {
                    _lineGeometry.StartPoint = _firstPoint;
                    _lineGeometry.EndPoint = secondPoint;
                }
                else
                {
                    _lineGeometry.StartPoint = _firstPoint;
                    _lineGeometry.EndPoint = firstPoint;
                }
            }
            // _hitTestPen sets how close to the median stroke the point must be to count as a hit.
            if (_lineGeometry.StrokeContains(this._hitTestPen, point))
            {
                return true;
            }
            // The scale lines and the joining segment exist only when at least one config was
            // checked, matching the branch in Draw.
            if (_andrewUpLinePoints.Count > 1)
            {
                foreach (var item in _andrewUpLinePoints)
                {
                    if (IsContainsPoint(point, item.FirstPoint, item.SecondPoint))
                    {
                        return true;
                    }
                }
                foreach (var item in _andrewDownLinePoints)
                {
                    if (IsContainsPoint(point, item.FirstPoint, item.SecondPoint))
                    {
                        return true;
                    }
                }
                // Joins the starts of the outermost up and down lines, which covers the dotted
                // handle extensions Draw adds in non-extended mode.
                if (IsContainsPoint(point, _andrewUpLinePoints[0].FirstPoint, _andrewDownLinePoints[0].FirstPoint))
                {
                    return true;
                }
            }
            // The second-to-third segment is tested even when no config is checked, because Draw
            // always strokes it.
            if (IsContainsPoint(point, _secondPoint, _thirdPoint))
            {
                return true;
            }
            return false;
        }
    }
}
