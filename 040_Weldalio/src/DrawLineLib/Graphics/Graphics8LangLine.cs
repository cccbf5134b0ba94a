/*
 * Draws a chart annotation of nine points joined by eight straight segments. The user places the
 * first two points and the other seven are derived from them. SetDefaultPoints builds points 3 to
 * 9 by stepping right by the same X width each time, and it sets each Y from earlier Y values
 * using fixed ratios. The nine point fields hold the working state. ReloadKeyPointsList copies
 * them into the inherited KeyPoints list, and the constructor, MoveHandleTo and DragWholeDrawline
 * call it after changing points, while ReSetKeyPoints reads the list back into the fields. Draw
 * and Contains both skip the figure when no point lies in the plot area.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Weldalio.DrawLineLib.Models;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
    public class Graphics8LangLine : GraphicsBase
    {
        /// <summary>
        /// Reused segment geometries for hit-testing: each call to Contains reloads _g81 to _g88
        /// with the eight consecutive point pairs, from points 1–2 in _g81 to points 8–9 in _g88.
        /// </summary>
        private LineGeometry _g81 = new LineGeometry(); 
        private LineGeometry _g82 = new LineGeometry();
        private LineGeometry _g83 = new LineGeometry();
        private LineGeometry _g84 = new LineGeometry();
        private LineGeometry _g85 = new LineGeometry();
        private LineGeometry _g86 = new LineGeometry();
        private LineGeometry _g87 = new LineGeometry();
        private LineGeometry _g88 = new LineGeometry();   
        /// <summary>
        /// The nine vertices in drawing order. _point81 and _point82 are the anchors; _point83 to
        /// _point89 are derived from them when the figure is built or when handle 2 moves, and
        /// after that each can be dragged on its own.
        /// </summary>
        private Point _point81;
        private Point _point82;
        private Point _point83;
        private Point _point84;
        private Point _point85;
        private Point _point86;
        private Point _point87;
        private Point _point88;
        private Point _point89;
        public override int ID { get { return 56; } }
        public override string Name { get { return "八浪线"; } }

        #region constructor
        
        /// <summary>
        /// Builds the figure from two anchors and fills KeyPoints with all nine points. It then
        /// takes line brush, opacity, thickness, dash style and text-mark visibility from the
        /// shared defaults for this line type.
        /// </summary>
        public Graphics8LangLine(Point pt81, Point pt82)
        {
           
            SetDefaultPoints(pt81, pt82);

            ReloadKeyPointsList();

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang8Line.IsShowTextMark;
        }

        /// <summary>
        /// Both anchors default to (0,0), so width and every Y difference are 0 and all nine points
        /// start at (0,0). Contains treats a figure whose first point is (0,0) as not hittable.
        /// </summary>
        public Graphics8LangLine() : this(new Point(), new Point())
        {
        }

        #endregion

        #region methods
        /// <summary>
        /// Clears and refills KeyPoints in point order, so index 0 is _point81 and index 8 is
        /// _point89; the list holds exactly nine entries after this call.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.Add(_point81);
            KeyPoints.Add(_point82);
            KeyPoints.Add(_point83);
            KeyPoints.Add(_point84);            
            KeyPoints.Add(_point85);
            KeyPoints.Add(_point86);
            KeyPoints.Add(_point87);
            KeyPoints.Add(_point88);
            KeyPoints.Add(_point89);
        }

        /// <summary>
        /// Reads KeyPoints back into the point fields, and the list length decides how. One entry
        /// replaces only the first point, two entries rebuild the whole figure from the two
        /// anchors, and nine entries copy each point in order. Any other count leaves the fields
        /// untouched and returns false.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count == 1)
            {
                _point81 = KeyPoints[0];

                //跨周期时修正超出数据区域的点
                if (IsCrossPeriodLine && _point82.X != -1 && _point82.Y != -1)
                {
                    // maxIndexX is the screen X of the last data index. The clamp runs only on
                    // cross-period lines whose second point has neither coordinate equal to -1,
                    // and it pulls in X values only, leaving every Y and the new first point as
                    // they are.
                    double maxIndexX = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);
                    if (_point82.X > maxIndexX) _point82.X = maxIndexX;
                    if (_point83.X > maxIndexX) _point83.X = maxIndexX;
                    if (_point84.X > maxIndexX) _point84.X = maxIndexX;
                    if (_point85.X > maxIndexX) _point85.X = maxIndexX;
                    if (_point86.X > maxIndexX) _point86.X = maxIndexX;
                    if (_point87.X > maxIndexX) _point87.X = maxIndexX;
                    if (_point88.X > maxIndexX) _point88.X = maxIndexX;
                    if (_point89.X > maxIndexX) _point89.X = maxIndexX;
                }

                // Refills the list so it again holds nine points rather than the single one it was
                // given.
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                // SetDefaultPoints assigns the fields but does not refresh KeyPoints, so the list is
                // reloaded to hold all nine points.
                SetDefaultPoints(KeyPoints[0], KeyPoints[1]);
                ReloadKeyPointsList();

                return true;
            }
            else if (KeyPoints.Count == 9)
            {
                // The list already holds these nine points in order, so no reload is needed after
                // copying.
                _point81 = KeyPoints[0];
                _point82 = KeyPoints[1];
                _point83 = KeyPoints[2];
                _point84 = KeyPoints[3];
                _point85 = KeyPoints[4];
                _point86 = KeyPoints[5];
                _point87 = KeyPoints[6];
                _point88 = KeyPoints[7];
                _point89 = KeyPoints[8];
                
                return true;
            }
            
            return false;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Nothing is drawn only when all nine points are outside the plot area; one visible
            // point is enough for all eight segments to be drawn.
            if (!InPlotArea(_point81) && !InPlotArea(_point82) && !InPlotArea(_point83) && !InPlotArea(_point84) && !InPlotArea(_point85) && !InPlotArea(_point86) && !InPlotArea(_point87) && !InPlotArea(_point88) && !InPlotArea(_point89))
                return;

            Brush brush = GetBrush();
            string digit = ChartFunction.GetDigit();
            
            Pen pen = GetPen();

            //防止设置关键点时点重合，向量计算后斜率为0，该线就画不出来了，点也会遮盖住不能操作。
            if (_point81 == _point82)
            {
                // The nudge is written to the field, so it persists after this draw: both points
                // at (50,80) leave _point82 at (51,81).
                _point82 = new Point(_point81.X + 1, _point81.Y + 1);
            }

            drawingContext.DrawLine(pen, _point81, _point82);
            drawingContext.DrawLine(pen, _point82, _point83);
            drawingContext.DrawLine(pen, _point83, _point84);
            drawingContext.DrawLine(pen, _point84, _point85);
            drawingContext.DrawLine(pen, _point85, _point86);
            drawingContext.DrawLine(pen, _point86, _point87);
            drawingContext.DrawLine(pen, _point87, _point88);
            drawingContext.DrawLine(pen, _point88, _point89);

            // && binds tighter than ||, so marks show when the nullable flag is true or while key
            // points are being set; a null flag counts as false.
            if (IsShowTextMark.HasValue && IsShowTextMark.Value || SettingKeyPoints)
            {
                DrawTextMark(drawingContext, 1, brush, digit, _point81, _point82);
                DrawTextMark(drawingContext, 2, brush, digit, _point82, _point83);
                DrawTextMark(drawingContext, 3, brush, digit, _point83, _point84);
                DrawTextMark(drawingContext, 4, brush, digit, _point84, _point85);
                DrawTextMark(drawingContext, 5, brush, digit, _point85, _point86);
                DrawTextMark(drawingContext, 6, brush, digit, _point86, _point87);
                DrawTextMark(drawingContext, 7, brush, digit, _point87, _point88);
                DrawTextMark(drawingContext, 8, brush, digit, _point88, _point89);
                // Point 9 has no following point, so its mark is given point 8 as the second
                // point.
                DrawTextMark(drawingContext, 9, brush, digit, _point89, _point88);
            }
            
            Shareable = true;
            
            base.Draw(drawingContext);
        }

        /// <summary>
        /// Hit-tests only the eight segments, each widened to LineHitTestWidth, and the || chain
        /// stops at the first segment that contains the point.
        /// </summary>
        public override bool Contains(Point point)
        {
            //图形不完整、完全超出边界时直接返回
            if (this._point81.X == 0 && this._point81.Y == 0 || !InPlotArea(_point81) && !InPlotArea(_point82) && !InPlotArea(_point83) && !InPlotArea(_point84) && !InPlotArea(_point85) && !InPlotArea(_point86) && !InPlotArea(_point87) && !InPlotArea(_point88) && !InPlotArea(_point89))
                return false;

            // The geometries are refreshed from the current points on every call, so the test
            // always follows the latest move or drag.
            this._g81.StartPoint = _point81;
            this._g81.EndPoint = _point82;
            this._g82.StartPoint = _point82;
            this._g82.EndPoint = _point83;
            this._g83.StartPoint = _point83;
            this._g83.EndPoint = _point84;
            this._g84.StartPoint = _point84;
            this._g84.EndPoint = _point85;
            this._g85.StartPoint = _point85;
            this._g85.EndPoint = _point86;
            this._g86.StartPoint = _point86;
            this._g86.EndPoint = _point87;
            this._g87.StartPoint = _point87;
            this._g87.EndPoint = _point88;
            this._g88.StartPoint = _point88;
            this._g88.EndPoint = _point89;
          
            return this._g81.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) || this._g82.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) || this._g83.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) || this._g84.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) || this._g85.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) || this._g86.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) || this._g87.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) || this._g88.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point);
        }

        public override int HandleCount { get { return 9; } }

        /// <summary>
        /// Writes the chosen point into AnchorPoint and returns it. Numbers 1 to 8 pick their own
        /// point; any other number, whether 9, 0 or 10, falls to the last branch and yields
        /// _point89.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _point81;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _point82;
            }
            else if (handleNumber == 3)
            {
                AnchorPoint.Point = _point83;
            }
            else if (handleNumber == 4)
            {
                AnchorPoint.Point = _point84;
            }
            else if (handleNumber == 5)
            {
                AnchorPoint.Point = _point85;
            }
            else if (handleNumber == 6)
            {
                AnchorPoint.Point = _point86;
            }
            else if (handleNumber == 7)
            {
                AnchorPoint.Point = _point87;
            }
            else if (handleNumber == 8)
            {
                AnchorPoint.Point = _point88;
            }
            else 
            {
                AnchorPoint.Point = _point89;
            }

            return AnchorPoint;
        }

        /// <summary>
        /// Handles 1 to 9 all get the diagonal resize cursor; numbers outside that range get the
        /// default cursor.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNWSE;
                case 3:
                    return Cursors.SizeNWSE;
                case 4:
                    return Cursors.SizeNWSE;
                case 5:
                    return Cursors.SizeNWSE;
                case 6:
                    return Cursors.SizeNWSE;
                case 7:
                    return Cursors.SizeNWSE;
                case 8:
                    return Cursors.SizeNWSE;
                case 9:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// Moves one point to the adjusted mouse position, and as in GetHandle, any number other
        /// than 1 to 8 moves _point89. Only handle 2 also rebuilds points 3 to 9, so moving handle
        /// 1 leaves the derived points where they were.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point, true);
            if (handleNumber == 1)
            {
                _point81 = point;
            }
            else if (handleNumber == 2)
            {
                _point82 = point;
            }
            else if (handleNumber == 3)
            {
                _point83 = point;
            }
            else if (handleNumber == 4)
            {
                _point84 = point;
            }
            else if (handleNumber == 5)
            {
                _point85 = point;
            }
            else if (handleNumber == 6)
            {
                _point86 = point;
            }
            else if (handleNumber == 7)
            {
                _point87 = point;
            }
            else if (handleNumber == 8)
            {
                _point88 = point;
            }
            else 
            {
                _point89 = point;
            }

            // Rebuilds points 3 to 9 from the moved second anchor. width is the X gap from point 1
            // to point 2, and each new X is the previous, already clamped X plus width. With
            // points at X 100 and 150, a plot right edge of 300 and no candles, x1=200 and x2=250,
            // x3=300 is clamped to 299, and x4=349 is clamped again to 299, so all later points
            // pile up at the edge.
            if (handleNumber == 2)
            {

                var maxIndexX = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);

                // Without candles, every X is kept one pixel inside the plot area. With candles, X
                // is limited only on cross-period lines, from one pixel inside the left edge up to
                // the X of the last data index; candle charts that are not cross-period get no
                // limit. Y values are never clamped.
                var isCandle = ChartFunction.IsCandle();
                var minMouseX = ChartFunction.GetPlotArea().Left + 1;
                var maxMouseX = ChartFunction.GetPlotArea().Right - 1;

                //X加宽度
                var width = _point82.X - _point81.X;

                var x1 = _point82.X + width;
                // The Y values start from points 1 and 2 as they stand after this move.
                var y1 = _point82.Y - (_point82.Y - _point81.Y) * 0.618;
                //数据区域范围
                if (!isCandle)
                {
                    if (x1 < minMouseX)
                        x1 = minMouseX;

                    if (x1 > maxMouseX)
                        x1 = maxMouseX;
                }
                else if (IsCrossPeriodLine)
                {
                    if (x1 < minMouseX)
                        x1 = minMouseX;

                    if (x1 > maxIndexX)
                        x1 = maxIndexX;
                }

                _point83 = new Point(x1, y1);

                var x2 = x1 + width;
                // This adds to the clamped _point83.Y, as SetDefaultPoints adds to point 3's Y.
                var y2 = (_point82.Y - _point81.Y) * 1.618 + _point83.Y;
                //数据区域范围
                if (!isCandle)
                {
                    if (x2 < minMouseX)
                        x2 = minMouseX;

                    if (x2 > maxMouseX)
                        x2 = maxMouseX;
                }
                else if (IsCrossPeriodLine)
                {
                    if (x2 < minMouseX)
                        x2 = minMouseX;

                    if (x2 > maxIndexX)
                        x2 = maxIndexX;
                }

                _point84 = new Point(x2, y2);

                var x3 = x2 + width;
                var y3 = y2 - (y2 - y1) * 0.236;
                //数据区域范围
                if (!isCandle)
                {
                    if (x3 < minMouseX)
                        x3 = minMouseX;

                    if (x3 > maxMouseX)
                        x3 = maxMouseX;
                }
                else if (IsCrossPeriodLine)
                {
                    if (x3 < minMouseX)
                        x3 = minMouseX;

                    if (x3 > maxIndexX)
                        x3 = maxIndexX;
                }

                _point85 = new Point(x3, y3);

                var x4 = x3 + width;
                var y4 = (y2 - y1) * 0.618 + y3;
                //数据区域范围
                if (!isCandle)
                {
                    if (x4 < minMouseX)
                        x4 = minMouseX;

                    if (x4 > maxMouseX)
                        x4 = maxMouseX;
                }
                else if (IsCrossPeriodLine)
                {
                    if (x4 < minMouseX)
                        x4 = minMouseX;

                    if (x4 > maxIndexX)
                        x4 = maxIndexX;
                }

                _point86 = new Point(x4, y4);

                var x5 = x4 + width;
                // Point 7 reuses point 4's Y but takes its X from the clamped x4 plus width.
                var y5 = y2;
                //数据区域范围
                if (!isCandle)
                {
                    if (x5 < minMouseX)
                        x5 = minMouseX;

                    if (x5 > maxMouseX)
                        x5 = maxMouseX;
                }
                else if (IsCrossPeriodLine)
                {
                    if (x5 < minMouseX)
                        x5 = minMouseX;

                    if (x5 > maxIndexX)
                        x5 = maxIndexX;
                }

                _point87 = new Point(x5, y5);

                var x6 = x5 + width;
                var y6 = (y4 - y5) * 0.618 + y5;
                //数据区域范围
                if (!isCandle)
                {
                    if (x6 < minMouseX)
                        x6 = minMouseX;

                    if (x6 > maxMouseX)
                        x6 = maxMouseX;
                }
                else if (IsCrossPeriodLine)
                {
                    if (x6 < minMouseX)
                        x6 = minMouseX;

                    if (x6 > maxIndexX)
                        x6 = maxIndexX;
                }

                _point88 = new Point(x6, y6);

                var x7 = x6 + width;
                var y7 = y5 - (y6 - y5) * 0.382;
                //数据区域范围
                if (!isCandle)
                {
                    if (x7 < minMouseX)
                        x7 = minMouseX;

                    if (x7 > maxMouseX)
                        x7 = maxMouseX;
                }
                else if (IsCrossPeriodLine)
                {
                    if (x7 < minMouseX)
                        x7 = minMouseX;

                    if (x7 > maxIndexX)
                        x7 = maxIndexX;
                }

                _point89 = new Point(x7, y7);
            }

            // KeyPoints is refreshed after every handle move, not only after handle 2.
            ReloadKeyPointsList();
        }

        /// <summary>
        /// Shifts all nine points by the same delta, so the shape is kept. CanMove sees every X
        /// together with deltaX, and if it refuses, no point moves at all; deltaY is not checked.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            if (!CanMove(new List<double>() { _point81.X, _point82.X, _point83.X, _point84.X, _point85.X, _point86.X, _point87.X, _point88.X, _point89.X }, deltaX, true))
                return;

            _point81.X += deltaX;
            _point81.Y += deltaY;

            _point82.X += deltaX;
            _point82.Y += deltaY;

            _point83.X += deltaX;
            _point83.Y += deltaY;

            _point84.X += deltaX;
            _point84.Y += deltaY;

            _point85.X += deltaX;
            _point85.Y += deltaY;

            _point86.X += deltaX;
            _point86.Y += deltaY;

            _point87.X += deltaX;
            _point87.Y += deltaY;

            _point88.X += deltaX;
            _point88.Y += deltaY;

            _point89.X += deltaX;
            _point89.Y += deltaY;

            ReloadKeyPointsList();
        }

        /// <summary>
        /// Sets both anchors and derives the other seven without any clamping. Each X adds width to
        /// the one before, so anchors at X 100 and 120 put points 3 to 9 at X 140, 160 and so on up
        /// to 260. When point 2 lies left of point 1, width is negative and the figure runs
        /// leftward.
        /// </summary>
        private void SetDefaultPoints(Point pt81, Point pt82)
        {
            _point81 = pt81;
            _point82 = pt82;

            //X加宽度
            var width = pt82.X - pt81.X;                                                
            var x1 = pt82.X + width;
            // For example, pt81.Y=200 and pt82.Y=100 give y1=161.8, y2=0, y3=38.2, y4=-100.0,
            // y5=0, y6=23.6 and y7=14.6. These are screen Y values, which grow downward.
            var y1 = pt82.Y - (pt82.Y - pt81.Y) * 0.618;
            _point83 = new Point(x1, y1);

            var x2 = x1 + width;
            var y2 = (pt82.Y - pt81.Y) * 1.618 + y1;
            _point84 = new Point(x2, y2);

            var x3 = x2 + width;
            var y3 = y2 - (y2 - y1) * 0.236;
            _point85 = new Point(x3, y3);

            var x4 = x3 + width;
            var y4 = (y2 - y1) * 0.618 + y2;
            _point86 = new Point(x4, y4);

            var x5 = x4 + width;
            var y5 = y2;
            _point87 = new Point(x5, y5);

            var x6 = x5 + width;
            var y6 = (y3 - y5) * 0.618 + y5;
            _point88 = new Point(x6, y6);

            var x7 = x6 + width;
            var y7 = y6 - (y6 - y5) * 0.382;
            _point89 = new Point(x7, y7);
        }
        #endregion
    }
}
