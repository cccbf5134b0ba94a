/*
 * Draws a fan of rays from the first anchor: a direction ray through the second anchor, plus rays
 * for each checked LinePropertyConfig. Those extra rays pass through points that divide the
 * horizontal and vertical sides of the box between the anchors by the config's Scale. Each Draw
 * rebuilds two lists of ray ends, one for rays between the direction ray and the vertical and one
 * for rays between it and the horizontal. It then fills the wedges between neighbouring rays,
 * draws the rays, and optionally writes scale and angle labels. Contains tests the direction ray
 * and then the rays stored by the most recent Draw, so hit-testing follows what was last painted.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsJiangEnAngleLine: TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public override int ID => 82;
        public override string Name => "江恩角度线";
                
        /// <summary>
        /// After each Draw, index 0 is the direction ray with Scale 1 and later entries move toward
        /// the vertical through the first anchor; FirstPoint holds each ray's far end clipped to
        /// the plot area.
        /// </summary>
        private List<LinePropertyConfig> _jiangEnLeftLinePoints = new List<LinePropertyConfig>();
        /// <summary>
        /// Same layout for the rays lying between the direction ray and the horizontal through the
        /// first anchor.
        /// </summary>
        private List<LinePropertyConfig> _jiangEnRightLinePoints = new List<LinePropertyConfig>();
        /// <summary>
        /// Maps a label position to the scale text drawn there; keying by position lets a scale and
        /// its reciprocal share one label.
        /// </summary>
        private Dictionary<Point, string> _jiangEnTaggingPoints = new Dictionary<Point, string>();

        public GraphicsJiangEnAngleLine() : this(new Point(), new Point())
        {
        }

        public GraphicsJiangEnAngleLine(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.DashLineType;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.LinePropertyConfigs, new JiangEnAngleLine());
            // IsShowTextMark can be null, and null suppresses the labels just as false does.
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.JiangEnAngleLine.IsShowTextMark;
        }

        /// <summary>
        /// 江恩角度线工具重置还原默认配置参数
        /// </summary>
        public void ResetDefaultValue()
        {
            // A reset builds a fresh default model and passes null as SetDefaultValue's second
            // argument, unlike the constructor.
            JiangEnAngleLine model = new JiangEnAngleLine();
            model.InitLinePropertyConfigs();
            SetDefaultValue(model.LinePropertyConfigs, null);
        }       

        public override void Draw(DrawingContext drawingContext)
        {
            // This tool has no extend option, so the out-of-area check always applies.
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }
            Brush brush = GetBrush();
            //方向线
            Pen pen = Theme.Pens.CreateFrozenPen(brush, LineThickness, ChartConfigManager.GetDashStyle(DashLineType));

            Point startpoint = _lineStart;
            Point endpoint = _lineEnd;
            Point direction_point1 = startpoint;
            Point direction_point2 = endpoint;
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Same clipping as the half line: the first ref end is used when the direction heads
            // left, the second otherwise.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, startpoint, endpoint, ref direction_point1, ref direction_point2);

            //方向射线
            _jiangEnLeftLinePoints.Clear();
            // Both lists are rebuilt on every Draw, and Contains later reads whatever this Draw
            // leaves in them.
            _jiangEnRightLinePoints.Clear();

            // A vertical direction (equal X) takes the second clipped end, as in the half line.
            if (_lineEnd.X < _lineStart.X)
            {
                drawingContext.DrawLine(pen, _lineStart, direction_point1);

                //记录方向所有点
                _jiangEnLeftLinePoints.Add(new LinePropertyConfig { Index = 0, Scale = 1, Brushkey = "", IsChecked = true, FirstPoint = direction_point1, Opacity = 0 });
                // The seed entry in both lists is the direction ray itself, with Scale 1 and
                // opacity 0. Fills use the brush of the second ray of each pair, and the seed
                // stays at index 0 after sorting, so its empty brush key is never used for a fill.
                _jiangEnRightLinePoints.Add(new LinePropertyConfig { Index = 0, Scale = 1, Brushkey = "", IsChecked = true, FirstPoint = direction_point1, Opacity = 0 });
            }
            else
            {
                drawingContext.DrawLine(pen, _lineStart, direction_point2);

                //记录方向所有点
                _jiangEnLeftLinePoints.Add(new LinePropertyConfig { Index = 0, Scale = 1, Brushkey = "", IsChecked = true, FirstPoint = direction_point2, Opacity = 0 });
                _jiangEnRightLinePoints.Add(new LinePropertyConfig { Index = 0, Scale = 1, Brushkey = "", IsChecked = true, FirstPoint = direction_point2, Opacity = 0 });
            }

            //根据勾选的线生成对应的坐标
            double diff_x = _lineEnd.X - _lineStart.X;
            // diff_x and diff_y are the run and rise from the first anchor to the second; every
            // scaled ray point is built from them.
            double diff_y = _lineEnd.Y - _lineStart.Y;
            // Must run after the seed entries are added, because it appends to the same lists and
            // then sorts them.
            UpdateCheckedLineProperty(plotArea, diff_x, diff_y);
            
            //背景区域填充
            DrawBackground(drawingContext, _jiangEnLeftLinePoints, plotArea);
            // Wedges are filled before any ray is stroked, so each ray is painted over the
            // shading.
            DrawBackground(drawingContext, _jiangEnRightLinePoints, plotArea);

            foreach (var item in _jiangEnLeftLinePoints)
            {
                drawingContext.DrawLine(pen, _lineStart, item.FirstPoint);
            }

            foreach (var item in _jiangEnRightLinePoints)
            {
                drawingContext.DrawLine(pen, _lineStart, item.FirstPoint);
            }

            if (IsShowTextMark != null)
            {
                // The scale and angle labels appear only when the flag is true.
                if (IsShowTextMark.Value)
                {
                    //分数标注
                    foreach (KeyValuePair<Point, string> item in _jiangEnTaggingPoints)
                    {
                        FormattedText formattedText = Weldalio.Interface.ChartHelpers.GetFormattedText(item.Value, brush, Theme.Fonts[FontKeys.Smallest]);
                        Point point = new Point(item.Key.X, item.Key.Y);
                        drawingContext.DrawText(formattedText, point);
                    }

                    //角度标注
                    DrawAngleText(drawingContext);
                }
            }

            DrawSpeedMultiKeyPointIndex(drawingContext, brush);
            base.Draw(drawingContext);
        }      

        public override bool Contains(Point point)
        {
            // An anchor at exactly (0,0) marks a figure that has not been placed.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            Point startpoint = _lineStart;
            Point endpoint = _lineEnd;
            Point direction_point1 = startpoint;
            Point direction_point2 = endpoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, startpoint, endpoint, ref direction_point1, ref direction_point2);

            // Mirrors the direction choice in Draw so the tested ray matches the painted one.
            if (_lineEnd.X < _lineStart.X)
            {
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = direction_point1;
            }
            else
            {
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = direction_point2;
            }

            if (_lineGeometry.StrokeContains(_hitTestPen, point))
            {
                return true;
            }

            // If the direction ray misses, the rays kept from the last Draw are tested. Before the
            // first Draw the lists are empty, so only the direction ray can be hit.
            return IsContainPoint(point);
        }

        /// <summary>
        /// 更新勾选的线是否选中状态
        /// </summary>
        private void UpdateCheckedLineProperty(Rect plotArea, double diff_x, double diff_y)
        {
            _jiangEnTaggingPoints.Clear();
            // The second anchor always gets the 1.000 label, 10 px right of and 6 px above it.
            _jiangEnTaggingPoints.Add(new Point(_lineEnd.X + 10, _lineEnd.Y - 6), "1.000");
            foreach (var item in LineConfigs)
            {
                if (item.IsChecked)
                {
                    // With start (100,200) and end (200,100), diff_x is 100 and diff_y is -100.
                    // For Scale 0.5 this point is (150,100) on the horizontal through the end.
                    // scalePoint2 below is (200,150) on the vertical through the end, giving rays
                    // of slope -2 and -0.5 from the start.
                    Point scalePoint = new Point(diff_x * item.Scale + _lineStart.X, _lineEnd.Y); //比例点
                    Point scaletxPoint = new Point(scalePoint.X + 10, scalePoint.Y - 6);
                    // CalculatePoint extends the ray from the first anchor through the scale point
                    // out to the plot-area edge.
                    Point yScalePoints = CalculatePoint(scalePoint, plotArea);

                    Point scalePoint2 = new Point(_lineEnd.X, diff_y * item.Scale + _lineStart.Y); //比例点
                    Point scaletxPoint2 = new Point(scalePoint2.X + 10, scalePoint2.Y - 12);
                    Point xScalePoints = CalculatePoint(scalePoint2, plotArea);

                    double _scale = item.Scale;
                    // A Scale above 1 is stored as its reciprocal and its rays swap lists. With
                    // the example anchors, Scale 2 gives a horizontal point (300,100), the same
                    // slope -0.5 ray as Scale 0.5's vertical point, so it joins the rays near the
                    // horizontal.
                    if (item.Scale > 1)
                    {
                        _scale = 1 / item.Scale;
                        
                        // 大于1的设置为小于1的线值，避免线值相同导致浅一点不显示
                        // 这里有点绕：本来 0.25 现在存储为 4，另外一端代表 0.75，所以 4 和  0.75 设置为相同线值  
                        _jiangEnRightLinePoints.Add(new LinePropertyConfig { Index = item.Index,Scale = _scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = yScalePoints, Opacity = item.Opacity });
                        _jiangEnLeftLinePoints.Add(new LinePropertyConfig { Index = item.Index,Scale = _scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = xScalePoints, Opacity = item.Opacity });

                        // Label positions for a Scale above 1 use division, so they land where the
                        // reciprocal's labels would. With the example anchors, Scale 2 gives
                        // (160,94), the same key as Scale 0.5's horizontal label, and whichever
                        // config comes first in LineConfigs keeps its text.
                        scalePoint = new Point(diff_x / item.Scale + _lineStart.X + 10, _lineEnd.Y - 6);
                        //大于1 + 小于1 可能相同，比如：4 和 0.25 需滤重，同时线值设置为小于1 的线值
                        if (!_jiangEnTaggingPoints.ContainsKey(scalePoint))
                        {
                            _jiangEnTaggingPoints.Add(scalePoint, item.Scale.ToString("F3"));
                        }

                        // The vertical label works the same way: Scale 2 gives (210,138), matching
                        // Scale 0.5's scaletxPoint2.
                        scalePoint2 = new Point(_lineEnd.X + 10, diff_y / item.Scale + _lineStart.Y - 12);
                        if (!_jiangEnTaggingPoints.ContainsKey(scalePoint2))
                        {
                            _jiangEnTaggingPoints.Add(scalePoint2, item.Scale.ToString("F3"));
                        }
                    }
                    else
                    {
                        // Keys are compared by exact Point equality, so a reciprocal pair shares a
                        // label only when the computed coordinates match exactly.
                        if (!_jiangEnTaggingPoints.ContainsKey(scaletxPoint))
                        {
                            _jiangEnTaggingPoints.Add(scaletxPoint, item.Scale.ToString("F3"));
                        }
                        if (!_jiangEnTaggingPoints.ContainsKey(scaletxPoint2))
                        {
                            _jiangEnTaggingPoints.Add(scaletxPoint2, item.Scale.ToString("F3"));
                        }                        
                        // For Scale 1 or below, the ray through the horizontal-side point goes to
                        // the left list (nearer the vertical) and the ray through the
                        // vertical-side point goes to the right list.
                        _jiangEnLeftLinePoints.Add(new LinePropertyConfig { Index = item.Index, Scale = _scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = yScalePoints, Opacity = item.Opacity });
                        _jiangEnRightLinePoints.Add(new LinePropertyConfig { Index = item.Index, Scale = _scale, Brushkey = item.Brushkey, IsChecked = true, FirstPoint = xScalePoints, Opacity = item.Opacity });
                    }
                }
            }

            //刻度排序
            _jiangEnLeftLinePoints = _jiangEnLeftLinePoints.OrderByDescending(x => x.Scale).ToList();
            // Sorting by descending Scale puts the direction ray first and orders each fan outward
            // from it, which DrawBackground needs to pair neighbouring rays. OrderByDescending is
            // stable, so ties keep insertion order and the seed stays ahead of a configured Scale
            // 1.
            _jiangEnRightLinePoints = _jiangEnRightLinePoints.OrderByDescending(x => x.Scale).ToList();
        }

        /// <summary>
        /// Clips the ray from the first anchor through the given point and returns the end on the
        /// same side as the main direction. That is the first ref end when the second anchor lies
        /// left of the first, and the second otherwise.
        /// </summary>
        private Point CalculatePoint(Point point,Rect plotArea)
        {
            Point scale1 = point;
            Point scale2 = _lineStart;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _lineStart, point, ref scale2, ref scale1);
            if (_lineEnd.X < _lineStart.X)
            {
                return scale2;
            }

            return scale1;
        }

        /// <summary>
        /// 背景色
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, List<LinePropertyConfig> linePoints,Rect plotArea)
        {
            // Each pass fills the wedge between ray i-1 and ray i; a list with fewer than two
            // entries fills nothing.
            for (int i = 1; i < linePoints.Count; i++)
            {
                //两条相同的不填充
                if (Math.Abs(linePoints[i - 1].Scale - linePoints[i].Scale) < 0.010)
                {
                    // The threshold is 0.01, so the seed and a configured Scale 1 never get a
                    // wedge between them.
                    continue;
                }

                StreamGeometry myStreamGeometry = new StreamGeometry();
                using (StreamGeometryContext ctx = myStreamGeometry.Open())
                {
                    // The closed figure runs from the first anchor out to ray i-1's far end, along
                    // the plot-area border through any corners it needs, to ray i's far end, and
                    // back.
                    ctx.BeginFigure(_lineStart, true, true);
                    ctx.LineTo(linePoints[i-1].FirstPoint, true, false);
                    // The outer test picks the right or left side by the far end's X. The next
                    // test picks the upper or lower half; an end level with the anchor counts as
                    // upper when the direction ray's end (index 0) is above the anchor.
                    if (linePoints[i-1].FirstPoint.X > _lineStart.X)
                    {
                        if (linePoints[i - 1].FirstPoint.Y < _lineStart.Y
                            || (linePoints[i - 1].FirstPoint.Y == _lineStart.Y && linePoints[0].FirstPoint.Y < _lineStart.Y))
                        {
                            // Edges are matched by exact equality, so the clipped ends must sit
                            // exactly on the plot-area edge values. Example with plot area
                            // (0,0)-(400,300): ray i-1 ends on the top edge at (300,0) and ray i
                            // on the right edge at (400,50), so the path adds the corner (400,0)
                            // before reaching (400,50).
                            if (linePoints[i-1].FirstPoint.Y == plotArea.Top)
                            {
                                if (linePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePoints[i].FirstPoint.X == plotArea.Right)
                                    {                                       
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                    }else
                                    {
                                        // Ray i ends on neither the top nor the right edge, so the
                                        // path goes round both right-hand corners to reach it on
                                        // the bottom edge.
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                    }
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);   
                                }
                            }
                            else
                            {
                                // Ray i-1 ends on the right edge here, so a corner is added only
                                // when ray i reaches the top or bottom edge.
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
                        }
                        else
                        {
                            // The lower half mirrors the upper one, taking corners from the bottom
                            // edge first.
                            if (linePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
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
                                    else
                                    {
                                        ctx.LineTo(plotArea.BottomRight, true, false);
                                        ctx.LineTo(plotArea.TopRight, true, false);
                                    }
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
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
                    
                    }
                    else
                    {
                        // The left side mirrors the right side, using the left-hand corners of the
                        // plot area.
                        if (linePoints[i - 1].FirstPoint.Y < _lineStart.Y
                            || (linePoints[i - 1].FirstPoint.Y == _lineStart.Y && linePoints[0].FirstPoint.Y < _lineStart.Y))
                        {
                            if (linePoints[i - 1].FirstPoint.Y == plotArea.Top)
                            {
                                if (linePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePoints[i].FirstPoint.X == plotArea.Left)
                                    {
                                        
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                    }else
                                    {
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                    }
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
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
                        else
                        {
                            if (linePoints[i - 1].FirstPoint.Y == plotArea.Bottom)
                            {
                                if (linePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                                else
                                {
                                    if (linePoints[i].FirstPoint.X == plotArea.Left)
                                    {
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                        
                                    }else
                                    {
                                        ctx.LineTo(plotArea.BottomLeft, true, false);
                                        ctx.LineTo(plotArea.TopLeft, true, false);
                                    }
                                    ctx.LineTo(linePoints[i].FirstPoint, true, false);
                                }
                            }
                            else
                            {
                                if (linePoints[i].FirstPoint.Y == plotArea.Top)
                                {
                                    ctx.LineTo(plotArea.TopLeft, true, false);
                                }
                                else if (linePoints[i].FirstPoint.Y == plotArea.Bottom)
                                {
                                    ctx.LineTo(plotArea.BottomLeft, true, false);
                                }
                                ctx.LineTo(linePoints[i].FirstPoint, true, false);
                            }
                        }
                    }

                    ctx.LineTo(_lineStart, true, false);
                    ctx.Close();
                }

                //背景色
                Brush brush = Theme.SolidColorBrushes.MakeOpacityBrush(linePoints[i].Brushkey, linePoints[i].Opacity);
                // Each wedge takes the brush key and opacity of ray i, the lower-Scale ray of the
                // pair, and has no outline because the pen is null.
                drawingContext.DrawGeometry(brush, null, myStreamGeometry);
            }
        }

        /// <summary>
        /// 角度标注
        /// </summary>
        private void DrawAngleText(DrawingContext drawingContext)
        {
            string angleStr;
            Point markPoint = new Point();

            // A vertical direction is labelled 90 directly, so the division below never divides by
            // zero.
            if (_lineEnd.X == _lineStart.X)
            {
                angleStr = "90";
                if (_lineEnd.Y < _lineStart.Y)
                {
                    markPoint = new Point(_lineStart.X - 30, _lineStart.Y + 10);
                }
                else
                {
                    markPoint = new Point(_lineStart.X - 30, _lineStart.Y - 25);
                }
            }
            else
            {
                // The angle is measured from the horizontal in whole degrees, ignoring direction:
                // start (100,200) and end (200,100) give atan(1), shown as 45.
                angleStr = (Math.Atan(Math.Abs((_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X))) / Math.PI * 180).ToString("F0");
                // The label sits below the anchor when the direction points up on screen and above
                // it when it points down, shifted further left when the direction points left.
                // Together the four tests cover every case with unequal X.
                if (_lineEnd.Y <= _lineStart.Y && _lineEnd.X > _lineStart.X)
                {
                    markPoint = new Point(_lineStart.X - 8, _lineStart.Y + 10);
                }
                if (_lineEnd.Y > _lineStart.Y && _lineEnd.X > _lineStart.X)
                {
                    markPoint = new Point(_lineStart.X - 8, _lineStart.Y - 25);
                }
                if (_lineEnd.Y <= _lineStart.Y && _lineEnd.X < _lineStart.X)
                {
                    markPoint = new Point(_lineStart.X - 52, _lineStart.Y + 10);
                }
                if (_lineEnd.Y > _lineStart.Y && _lineEnd.X < _lineStart.X)
                {
                    markPoint = new Point(_lineStart.X - 52, _lineStart.Y - 25);
                }
            }

            // The angle label uses the fixed C1 theme brush and the Smaller font, not the line's
            // own brush.
            FormattedText formattedText = Weldalio.Interface.ChartHelpers.GetFormattedText($"角度∠：{angleStr}°", Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smaller]);
            drawingContext.DrawText(formattedText, markPoint);
        }

        private bool IsContainPoint(Point point)
        {
            // Each stored ray is tested by reusing _lineGeometry, and the direction ray is tested
            // again as each list's seed.
            foreach (var item in _jiangEnLeftLinePoints)
            {
                _lineGeometry.StartPoint = _lineStart;
                _lineGeometry.EndPoint = item.FirstPoint;
                if (_lineGeometry.StrokeContains(_hitTestPen, point))
                {
                    return true;
                }
            }

            foreach (var item in _jiangEnRightLinePoints)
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
    }
}
