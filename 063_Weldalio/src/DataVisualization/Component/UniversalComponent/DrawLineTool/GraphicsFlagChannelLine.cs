using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    class GraphicsFlagChannelLine : GraphicsBase
    {
        /// <summary>
        /// The four user-placed points, in placement order; (-1, -1) means the point is not set
        /// yet.
        /// </summary>
        private Point _linePoint1;
        private Point _linePoint2;
        private Point _linePoint3;
        private Point _linePoint4;

        /// <summary>
        ///旗形填充区域的三个顶点
        /// </summary>
        private Point _flagPoint1;
        /// <summary>
        /// Draw rewrites the triangle corners on each call; they stay at (-1, -1) when no triangle
        /// is drawn.
        /// </summary>
        private Point _flagPoint2;
        private Point _flagPoint3;

        /// <summary>
        /// A wide pen used only for hit tests, built once from the hit-test width in place at
        /// construction.
        /// </summary>
        protected Pen _hitTestPen;

        public override int ID
        {
            get { return 108; }
        }

        public override string Name
        {
            get { return "旗形通道线"; }
        }

        public override int HandleCount
        {
            get { return 4; }
        }

        /// <summary>
        /// GraphicsFlagChannelLine的默认构造函数，所有点均位于原点
        /// </summary>
        public GraphicsFlagChannelLine()
            : this(new Point(), new Point(), new Point(), new Point())
        {

        }

        public GraphicsFlagChannelLine(Point point1, Point point2, Point point3, Point point4)
        {
            _linePoint1 = point1;
            _linePoint2 = point2;
            _linePoint3 = point3;
            _linePoint4 = point4;

            // Each instance starts with the shared default style for flag channels, including the
            // triangle's background settings.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.BackgroundVisible;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.FlagChannel.IsShowTextMark;

            _hitTestPen = Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth);
        }

        /// <summary>
        /// Reusable geometry for IsContain, moved onto each tested segment instead of allocating a
        /// new one every time.
        /// </summary>
        private LineGeometry _g = new LineGeometry();
        /// <summary>
        /// Override function that is called when the shape should render itself.
        /// </summary>
        /// <param name="drawingContext">The DrawingContext object to use for rendering the shape.</param>
        public override void Draw(DrawingContext drawingContext)
        {
            // Triangle corners are cleared at the start of each draw, so a frame without a
            // triangle leaves nothing stale for Contains to test.
            _flagPoint1.X = -1;
            _flagPoint1.Y = -1;
            _flagPoint2.X = -1;
            _flagPoint2.Y = -1;
            _flagPoint3.X = -1;
            _flagPoint3.Y = -1;
            string digit = ChartFunction.GetDigit();

            Brush brush = GetBrush();
            Pen pen = GetPen();
            // Equal first and second points are nudged apart by one unit in X and Y so the first
            // segment has length. This changes the stored point, not just the drawing.
            if (_linePoint1 == _linePoint2)
            {
                _linePoint2 = new Point(_linePoint1.X + 1, _linePoint1.Y + 1);
            }
            drawingContext.DrawLine(pen, _linePoint1, _linePoint2);
            // With no third point, or a third point equal to the first, only the first segment and
            // the marks for points 1 and 2 are drawn.
            if ((_linePoint3.X == -1 && _linePoint3.Y == -1) || _linePoint1 == _linePoint3)
            {
                if (IsShowTextMark != null && IsShowTextMark == true || SettingKeyPoints)
                {
                    DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                    DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint1);
                }
                base.Draw(drawingContext);
                return;
            }
            drawingContext.DrawLine(pen, _linePoint2, _linePoint3);
            // Without a fourth point, the drawing stops after segment 2-3 and three marks.
            if (_linePoint4.X == -1 && _linePoint4.Y == -1)
            {
                if (IsShowTextMark != null && IsShowTextMark == true || SettingKeyPoints)
                {
                    DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                    DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint3);
                    DrawTextMark(drawingContext, 3, brush, digit, _linePoint3, _linePoint2);
                }
                base.Draw(drawingContext);
                return;
            }
            drawingContext.DrawLine(pen, _linePoint3, _linePoint4);
            if (IsShowTextMark != null && IsShowTextMark == true || SettingKeyPoints)
            {
                DrawTextMark(drawingContext, 1, brush, digit, _linePoint1, _linePoint2);
                DrawTextMark(drawingContext, 2, brush, digit, _linePoint2, _linePoint3);
                DrawTextMark(drawingContext, 3, brush, digit, _linePoint3, _linePoint4);
                DrawTextMark(drawingContext, 4, brush, digit, _linePoint4, _linePoint3);
            }
            // The triangle uses a dotted outline in the line colour and a background brush with
            // the configured opacity.
            Pen p2weihao = GetPen(LineBrushKey, LineThickness, DashStyles.Dot);
            Brush p2Background = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            Point intersectPoint;
            //求两条边线延长后的交点
            if (!DrawlineUtil.GetTwoLineInteractionPoint(_linePoint1, _linePoint3, _linePoint2, _linePoint4, out intersectPoint))
            {
                // Parallel edges have no intersection, so no triangle is drawn.
                base.Draw(drawingContext);
                return;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            Point left, right;
            GetLeftRightPoint(out left, out right);
            // Both checks return when the intersection and all four points lie wholly beyond the
            // right edge, or wholly beyond the left edge. These returns skip base.Draw and leave
            // Shareable as it was.
            if (intersectPoint.X < left.X && intersectPoint.X > plotArea.Right)
            {
                return;
            }
            if (intersectPoint.X > right.X && intersectPoint.X < plotArea.Left)
            {
                return;
            }

            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext ctx = g.Open())
            {
                // The triangle's first corner is the intersection of the two extended edges.
                ctx.BeginFigure(intersectPoint, true /* is filled */, true /* is closed */);
                _flagPoint1 = intersectPoint;
                // If the intersection lies left of every point, the flag opens to the right and
                // its second corner is the rightmost point. Otherwise the leftmost point is used.
                if (intersectPoint.X < left.X)
                {
                    ctx.LineTo(right, true, false);
                    _flagPoint2 = right;
                    if (right == _linePoint1 || right == _linePoint3)
                    {
                        Point flagPoint3;
                        DrawlineUtil.GetTwoLineInteractionPoint(right, new Point(right.X, right.Y + 10), _linePoint2, _linePoint4, out flagPoint3);
                        ctx.LineTo(flagPoint3, true, false);
                        _flagPoint3 = flagPoint3;
                    }
                    else
                    {
                        Point flagPoint3;
                        DrawlineUtil.GetTwoLineInteractionPoint(right, new Point(right.X, right.Y + 10), _linePoint1, _linePoint3, out flagPoint3);
                        ctx.LineTo(flagPoint3, true, false);
                        _flagPoint3 = flagPoint3;
                    }
                }
                else
                {
                    ctx.LineTo(left, true, false);
                    _flagPoint2 = left;
                    if (left == _linePoint1 || left == _linePoint3)
                    {
                        Point flagPoint3;
                        DrawlineUtil.GetTwoLineInteractionPoint(left, new Point(left.X, left.Y + 10), _linePoint2, _linePoint4, out flagPoint3);
                        ctx.LineTo(flagPoint3, true, false);
                        _flagPoint3 = flagPoint3;
                    }
                    else
                    {
                        Point flagPoint3;
                        DrawlineUtil.GetTwoLineInteractionPoint(left, new Point(left.X, left.Y + 10), _linePoint1, _linePoint3, out flagPoint3);
                        ctx.LineTo(flagPoint3, true, false);
                        _flagPoint3 = flagPoint3;
                    }

                }
                ctx.Close();

                // The outline is always drawn; the fill is added only when BackgroundVisible is
                // set.
                if (BackgroundVisible)
                {
                    drawingContext.DrawGeometry(p2Background, p2weihao, g);
                }
                else
                {
                    drawingContext.DrawGeometry(null, p2weihao, g);
                }
            }
            Shareable = true;
            base.Draw(drawingContext);
        }
        /// <summary>
        /// Returns true if the point passed in lies (approximately) on the line represented
        /// by this object.
        /// </summary>
        /// <param name="point">The test point to determine whether or not it lies on this
        /// instance of GraphicsFlagChannelLine.</param>
        /// <returns>true if the point lies on (or near) the line, false otherwise.</returns>
        public override bool Contains(Point point)
        {
            // A hit on any of the three segments or any triangle side counts. When no triangle was
            // drawn, all its corners sit at (-1, -1), so those sides collapse to one point.
            return IsContain(point, _linePoint1, _linePoint2)
                || IsContain(point, _linePoint2, _linePoint3)
                || IsContain(point, _linePoint3, _linePoint4)
                || IsContain(point, _flagPoint1, _flagPoint2)
                || IsContain(point, _flagPoint2, _flagPoint3)
                || IsContain(point, _flagPoint3, _flagPoint1);
        }
        /// <summary>
        /// Moves the entire shape by the passed in delta X and Y values.
        /// </summary>
        /// <param name="deltaX">The delta is applied to the 
        /// X coordinates of the points of the line.</param>
        /// <param name="deltaY">The delta is applied to the 
        /// Y coordinates of the points of the line.</param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // CanMove receives every current X and deltaX. When it refuses, no point moves, so the
            // shape never shifts partly.
            if (!CanMove(new List<double> { _linePoint1.X, _linePoint2.X, _linePoint3.X, _linePoint4.X }, deltaX))
            {
                return;
            }
            // All four points shift by the same delta, unset ones included, and the key point list
            // is then rebuilt to match.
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
        /// Returns the corresponding handle points.
        /// </summary>
        /// <param name="handleNumber">The handle number.</param>
        /// <returns>A <see cref="AnchorPointModel"/> which describes the
        /// location of the selection handle.</returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Handle numbers other than 1 to 3 all map to point 4. The same AnchorPoint object is
            // updated and returned on each call.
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
        /// Overrides Figure.GetHandleCursor(int handleNumber) 
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // All four handles share one diagonal-resize cursor; any other number gets the default
            // cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    return Cursors.SizeNWSE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// Overrides Figure.MoveHandleTo(Point point, int handleNumber) 
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The point is adjusted by FixMousePoint before it is stored, and KeyPoints is then
            // rebuilt.
            point = FixMousePoint(point);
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

        public override void ReloadKeyPointsList()
        {
            // Always lists all four points in order, unset (-1, -1) ones included, so the list has
            // four entries after every reload.
            KeyPoints.Clear();
            KeyPoints.Add(_linePoint1);
            KeyPoints.Add(_linePoint2);
            KeyPoints.Add(_linePoint3);
            KeyPoints.Add(_linePoint4);
        }

        /// <summary>
        /// Copies the first N key points back into the line points for N from 1 to 4, and returns
        /// false for any other count. When IsCrossPeriodLine is set, the next point after those
        /// copied, if already placed, is passed through FixMousePoint. Counts 1 to 3 then rebuild
        /// KeyPoints with all four points; count 4 leaves the list untouched.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count == 1)
            {
                _linePoint1 = KeyPoints[0];
                if (IsCrossPeriodLine)
                {
                    if (_linePoint2.X != -1 && _linePoint2.Y != -1)
                    {
                        _linePoint2 = FixMousePoint(_linePoint2);
                    }
                }
                ReloadKeyPointsList();
                return true;
            }
            if (KeyPoints.Count == 2)
            {
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                if (IsCrossPeriodLine)
                {
                    if (_linePoint3.X != -1 && _linePoint3.Y != -1)
                    {
                        _linePoint3 = FixMousePoint(_linePoint3);
                    }
                }
                ReloadKeyPointsList();
                return true;
            }
            if (KeyPoints.Count == 3)
            {
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                _linePoint3 = KeyPoints[2];
                if (IsCrossPeriodLine)
                {
                    if (_linePoint4.X != -1 && _linePoint4.Y != -1)
                    {
                        _linePoint4 = FixMousePoint(_linePoint4);
                    }
                }
                ReloadKeyPointsList();
                return true;
            }
            if (KeyPoints.Count == 4)
            {
                _linePoint1 = KeyPoints[0];
                _linePoint2 = KeyPoints[1];
                _linePoint3 = KeyPoints[2];
                _linePoint4 = KeyPoints[3];
                return true;
            }
            return false;
        }

        //得到左右两端的点
        private void GetLeftRightPoint(out Point left, out Point right)
        {
            // Both start from point 1, and only a strictly smaller or larger X replaces them, so
            // on ties the earlier point wins.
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

        /// <summary>
        /// Tests one segment against the wide hit-test pen by moving the shared geometry onto it.
        /// </summary>
        private bool IsContain(Point point, Point point1, Point point2)
        {
            _g.StartPoint = point1;
            _g.EndPoint = point2;
            return _g.StrokeContains(_hitTestPen, point);
        }
    }
}
