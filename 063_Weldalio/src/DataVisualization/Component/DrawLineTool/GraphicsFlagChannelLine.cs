/*
 * Draws a flag channel from up to four points joined in order by three segments, plus a dotted
 * triangle, optionally filled, whose apex is where the line through points 1 and 3 meets the line
 * through points 2 and 4. Draw works out the triangle and stores its corners in _flagPoint1 to
 * _flagPoint3. Contains hit-tests the segments and those stored corners, so a hit test reflects
 * the last Draw. A third or fourth point at (-1,-1) ends the drawing at the earlier segments.
 * Handles 1 to 4 map to the four points, and ReSetKeyPoints and ReloadKeyPointsList copy them
 * between the fields and the inherited KeyPoints list.
 */
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 旗形通道线
    /// </summary>
    class GraphicsFlagChannelLine : GraphicsBase
    {
        /// <summary>
        /// These are the corners of the drawn path in the order they are joined, and KeyPoints and
        /// the handles use the same order.
        /// </summary>
        private Point _linePoint1;
        private Point _linePoint2;
        private Point _linePoint3;
        private Point _linePoint4;

        /// <summary>
        /// Triangle corners are written by Draw and read by Contains. Each Draw resets them to
        /// (-1,-1) before building a new triangle.
        /// </summary>
        private Point _flagPoint1;
        private Point _flagPoint2;
        private Point _flagPoint3;

        /// <summary>
        /// This pen is used only for hit testing and is LineHitTestWidth wide; StrokeContains
        /// depends on its width, not its colour.
        /// </summary>
        protected Pen _hitTestPen;

        public override int ID { get { return 108; } }
        public override string Name { get { return "旗形通道线"; } }

        public override int HandleCount { get { return 4; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsFlagChannelLine()
            : this(new Point(), new Point(), new Point(), new Point())
        {

        }
        /// <summary>
        /// One LineGeometry is reused by IsContain for every segment test, with its ends
        /// overwritten before each test.
        /// </summary>
        LineGeometry _g = new LineGeometry();
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        /// <param name="point4"></param>
        public GraphicsFlagChannelLine(Point point1, Point point2, Point point3, Point point4)
        {
            _linePoint1 = point1;
            _linePoint2 = point2;
            _linePoint3 = point3;
            _linePoint4 = point4;

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundVisible;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.IsShowTextMark;
            // The hit-test pen is created once here and reused by every hit test.
            _hitTestPen = Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null);
        }

        #region 方法函数
        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // Clearing the corners first stops Contains from hitting a triangle left by an earlier
            // Draw when this pass exits before building a new one.
            _flagPoint1.X = -1;
            _flagPoint1.Y = -1;
            _flagPoint2.X = -1;
            _flagPoint2.Y = -1;
            _flagPoint3.X = -1;
            _flagPoint3.Y = -1;

            //画价格的数字
            string digit = ChartFunction.GetDigit();

            Brush brush = GetBrush();
            Pen pen = GetPen();

            //判断，只有_linePoint1和_linePoint2
            if (_linePoint1 == _linePoint2)
            {
                // Equal first and second points are pulled apart by (1,1) so the first segment and
                // its marks have a direction. This changes the stored point, not only the drawn
                // one.
                _linePoint2 = new Point(_linePoint1.X + 1, _linePoint1.Y + 1);
            }
            drawingContext.DrawLine(pen, _linePoint1, _linePoint2);

            // A third point still at (-1,-1), or one equal to the first point, ends the drawing
            // after the first segment.
            if ((_linePoint3.X == -1 && _linePoint3.Y == -1) || _linePoint1 == _linePoint3)
            {
                // Marks show when IsShowTextMark is true or while key points are being set; a null
                // IsShowTextMark counts as off.
                if ((IsShowTextMark.HasValue && IsShowTextMark.Value) || SettingKeyPoints)
                {
                    DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                    DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint1);
                }

                base.Draw(drawingContext);
                return;
            }

            drawingContext.DrawLine(pen, _linePoint2, _linePoint3);

            // Without a fourth point the drawing stops at two segments and three marks.
            if (_linePoint4.X == -1 && _linePoint4.Y == -1)
            {

                if ((IsShowTextMark.HasValue && IsShowTextMark.Value) || SettingKeyPoints)
                {
                    //画有点号的小红点
                    DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                    DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint3);
                    DrawTextMark(drawingContext, 3, brush, digit, _linePoint3, _linePoint2);
                }
                base.Draw(drawingContext);
                return;
            }
            drawingContext.DrawLine(pen, _linePoint3, _linePoint4);
            if ((IsShowTextMark.HasValue && IsShowTextMark.Value) || SettingKeyPoints)
            {
                //画有点号的小红点
                DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint3);
                DrawTextMark(drawingContext, 3, brush, digit, _linePoint3, _linePoint4);
                DrawTextMark(drawingContext, 4, brush, digit, _linePoint4, _linePoint3);
            }


            //只有可以四个点齐全的时候，才可以去计算两线的交点，从而画出里边那条线
            //而之前会先画一个外边空的旗幡图
            //里边的实心部分，只有再那条线标记完成之后，才能画出里边的旗幡图
            //外边的旗幡图
            Pen backgroudDashPen = Theme.Pens.CreateFrozenPen(brush, LineThickness, DashStyles.Dot);
            // The triangle outline is dotted at LineThickness in the line brush. The fill is the
            // background brush at BackgroundOpacity and is used only when BackgroundVisible is
            // set.
            Brush backgroudBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            //外层的线，起始点到起始点在一起的点
            Point pointout1, pointout2;
            // The apex is where the infinite lines through points 1 and 3 and through points 2 and
            // 4 cross. When TryGetTwoLineInteractionPoint finds no crossing, no triangle is drawn
            // and the corners stay at (-1,-1).
            var isHaveTwoLineInteraction = DrawlineUtil.TryGetTwoLineInteractionPoint(_linePoint1, _linePoint3, _linePoint2, _linePoint4, out pointout1);
            if (!isHaveTwoLineInteraction)
            {
                base.Draw(drawingContext);
                return;
            }

            //最左和最右的点
            Rect area = ChartFunction.PlotAreaData().GetPlotArea();
            Point pleft, pright;
            // pleft and pright are the points with the smallest and the largest X.
            GetLeftRightPoint(out pleft, out pright);
            // Either check returns without the triangle and without base.Draw. The first needs the
            // apex left of every point yet right of the plot area, and the second needs it right
            // of every point yet left of the plot area.
            if (pointout1.X < pleft.X && pointout1.X > area.Right)
            {
                return;
            }
            if (pointout1.X > pright.X && pointout1.X < area.Left)
            {
                return;
            }

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // isFilled and isClosed are both true, so the last corner joins back to the apex
                // and the triangle can take the background fill.
                context.BeginFigure(pointout1, true, true);

                _flagPoint1 = pointout1;

                // The triangle reaches from the apex to the point farthest from it in X: pright
                // when the apex lies left of all points, otherwise pleft.
                if (pointout1.X < pleft.X)
                {
                    context.LineTo(pright, true, false);
                    _flagPoint2 = pright;

                    // The third corner lies on the vertical through the far point, built from that
                    // point and one 10 below it. It is taken where that vertical meets the line
                    // through points 2 and 4 when the far point is point 1 or 3, and otherwise the
                    // line through points 1 and 3. Example: a far point 3 at (200,50) gives the
                    // corner where the 2–4 line crosses X = 200.
                    if (pright == _linePoint1 || pright == _linePoint3)
                    {
                        Point pointoutP2out4;
                        DrawlineUtil.TryGetTwoLineInteractionPoint(pright, new Point(pright.X, pright.Y + 10), _linePoint2, _linePoint4, out pointoutP2out4);
                        context.LineTo(pointoutP2out4, true, false);

                        _flagPoint3 = pointoutP2out4;
                    }
                    else
                    {
                        Point pointoutP2out3;
                        DrawlineUtil.TryGetTwoLineInteractionPoint(pright, new Point(pright.X, pright.Y + 10), _linePoint1, _linePoint3, out pointoutP2out3);
                        context.LineTo(pointoutP2out3, true, false);

                        _flagPoint3 = pointoutP2out3;
                    }
                }
                else
                {
                    context.LineTo(pleft, true, false);
                    _flagPoint2 = pleft;

                    if (pleft == _linePoint1 || pleft == _linePoint3)
                    {
                        Point pointoutP2out4;
                        DrawlineUtil.TryGetTwoLineInteractionPoint(pleft, new Point(pleft.X, pleft.Y + 10), _linePoint2, _linePoint4, out pointoutP2out4);
                        context.LineTo(pointoutP2out4, true, false);

                        _flagPoint3 = pointoutP2out4;
                    }
                    else
                    {
                        Point pointoutP2out3;
                        DrawlineUtil.TryGetTwoLineInteractionPoint(pleft, new Point(pleft.X, pleft.Y + 10), _linePoint1, _linePoint3, out pointoutP2out3);
                        context.LineTo(pointoutP2out3, true, false);

                        _flagPoint3 = pointoutP2out3;
                    }
                }

                context.Close();
                // Without a visible background only the dotted outline is drawn.
                if (BackgroundVisible)
                {
                    drawingContext.DrawGeometry(backgroudBrush, backgroudDashPen, geometry);
                }
                else
                {
                    drawingContext.DrawGeometry(null, backgroudDashPen, geometry);
                }
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 判断某点是否在图形内部
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // The 3–4 segment is tested only when a fourth point is set. The triangle edges use
            // the corners stored by the last Draw.
            return IsContain(point, _linePoint1, _linePoint2)
                || IsContain(point, _linePoint2, _linePoint3)
                || (!(_linePoint4.X == -1 && _linePoint4.Y == -1) && IsContain(point, _linePoint3, _linePoint4))

                || IsContain(point, _flagPoint1, _flagPoint2)
                || IsContain(point, _flagPoint2, _flagPoint3)
                || IsContain(point, _flagPoint3, _flagPoint1);
        }

        /// <summary>
        /// 移动整个图形
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            //如果图形移动后碰到左右两边的边缘，则不允许移动
            if (!CanMove(new List<double> { _linePoint1.X, _linePoint2.X, _linePoint3.X, _linePoint4.X }, deltaX, true))
            {
                return;
            }

            // All four points move by the same delta, and KeyPoints is rebuilt to match them.
            _linePoint1.X += deltaX;
            _linePoint1.Y += deltaY;
            _linePoint2.X += deltaX;
            _linePoint2.Y += deltaY;
            _linePoint3.X += deltaX;
            _linePoint3.Y += deltaY;
            _linePoint4.X += deltaX;
            _linePoint4.Y += deltaY;

            ReloadKeyPointsList();
        }

        /// <summary>
        /// 获取指定点
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Any handle number other than 1 to 3 returns the fourth point. The inherited
            // AnchorPoint object is updated and returned rather than a new one.
            if (handleNumber == 1)
            {
                AnchorPoint.Point = _linePoint1;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = _linePoint2;
            }
            else if (handleNumber == 3)
            {
                AnchorPoint.Point = _linePoint3;
            }
            else
            {
                AnchorPoint.Point = _linePoint4;
            }
            return AnchorPoint;
        }


        /// <summary>
        /// 获取指定节点鼠标光标形状
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Every valid handle uses the same diagonal resize cursor.
            if (handleNumber >= 1 && handleNumber <= 4)
                return Cursors.SizeNWSE;
            return HelperFunctions.DefaultCursor;
        }


        /// <summary>
        /// 移动节点到指定点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The point passes through FixMousePoint before it is stored. As in GetHandle, any
            // handle outside 1 to 3 sets the fourth point.
            point = FixMousePoint(point, true);

            //只修改起始点
            if (handleNumber == 1)
            {
                _linePoint1 = point;
            }
            else if (handleNumber == 2)
            {
                _linePoint2 = point;
            }
            else if (handleNumber == 3)
            {
                _linePoint3 = point;
            }
            else
            {
                _linePoint4 = point;
            }

            ReloadKeyPointsList();
        }

        /// <summary>
        /// 重新读取关键点
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            // The list always ends with four entries in field order, unset points included.
            KeyPoints.Clear();
            KeyPoints.Add(_linePoint1);
            KeyPoints.Add(_linePoint2);
            KeyPoints.Add(_linePoint3);
            KeyPoints.Add(_linePoint4);
        }

        /// <summary>
        /// 重新赋值各个关键点
        /// </summary>
        /// <returns></returns>
        public override bool ReSetKeyPoints()
        {
            //如果list只有1，证明之前已经创建了，只需要修改lineStart
            if (KeyPoints.Count == 1)
            {
                // The first Count entries of KeyPoints overwrite the matching fields, and the
                // later fields keep their values.
                _linePoint1 = KeyPoints[0];
                // When IsCrossPeriodLine is set and the next point has neither coordinate at -1,
                // that point is passed through FixMousePoint again before the list is rebuilt.
                if (IsCrossPeriodLine && (_linePoint2.X != -1 && _linePoint2.Y != -1))
                {
                    _linePoint2 = FixMousePoint(_linePoint2, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            //只有在_keyPoints有两个坐标的时候才会进入这里
            else if (KeyPoints.Count == 2)
            {
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                if (IsCrossPeriodLine && (_linePoint3.X != -1 && _linePoint3.Y != -1))
                {
                    _linePoint3 = FixMousePoint(_linePoint3, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 3)
            {
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                _linePoint3 = KeyPoints[2];
                if (IsCrossPeriodLine && (_linePoint4.X != -1 && _linePoint4.Y != -1))
                {
                    _linePoint4 = FixMousePoint(_linePoint4, true);
                }
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 4)
            {
                // With four entries the fields are copied and the list is left as it is, without a
                // reload.
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                _linePoint3 = KeyPoints[2];
                _linePoint4 = KeyPoints[3];
                return true;
            }
            // Any other count, including an empty list, changes nothing and returns false.
            return false;
        }

        /// <summary>
        /// 获取绘图区域内的起始点、截止点
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        private void GetLeftRightPoint(out Point left, out Point right)
        {
            // Both start at the first point and only strict comparisons follow, so on equal X the
            // earlier point wins. Unset (-1,-1) points are compared like any other.
            left = _linePoint1;
            right = _linePoint1;
            if (_linePoint2.X < left.X)
            {
                left = _linePoint2;
            }
            if (_linePoint3.X < left.X)
            {
                left = _linePoint3;
            }
            if (_linePoint4.X < left.X)
            {
                left = _linePoint4;
            }
            if (_linePoint2.X > right.X)
            {
                right = _linePoint2;
            }
            if (_linePoint3.X > right.X)
            {
                right = _linePoint3;
            }
            if (_linePoint4.X > right.X)
            {
                right = _linePoint4;
            }
        }

        private bool IsContain(Point point, Point point1, Point point2)
        {
            // The shared _g takes this segment's ends, so each call overwrites the segment from
            // the previous call.
            _g.StartPoint = point1;
            _g.EndPoint = point2;
            return _g.StrokeContains(_hitTestPen, point);
        }
        #endregion
    }
}
