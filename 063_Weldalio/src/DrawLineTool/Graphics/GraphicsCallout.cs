/*
 * Draws a chart callout: a rounded text box whose outline grows a pointed tail toward a lead
 * point, along with its hit testing and handle dragging. Draw checks the plot area and builds the
 * text at the second point. It then paints the background through DrawBackground, which draws
 * either a plain rounded rectangle (lead point inside the box) or a path built by GetPathGeometry
 * and kept in _pathGeometry. Contains reuses that stored path and builds one only if none exists
 * yet, so hit testing follows the shape from the latest draw. Handles 1 and 2 move the lead point
 * and the second point, and handle 3 sets the box width from its drag distance.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 注释
    /// </summary>
    internal class GraphicsCallout : GraphicsTextBase
    {
        /// <summary>
        /// Corner radius in pixels for the rounded box. It is also half the width of the tail's
        /// base on a mid-edge, so a tail attached to the middle of an edge is 12 pixels wide.
        /// </summary>
        int _radius = 6;

        /// <summary>
        /// 注释的构造函数
        /// </summary>
        public GraphicsCallout()
            : this(string.Empty, new Point(0, 0), new Point(0, 0))
        {

        }

        /// <summary>
        /// 注释的构造函数
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="leadPoint">指示点</param>
        /// <param name="rectPoint">第二个点</param>
        public GraphicsCallout(string text, Point leadPoint, Point rectPoint)
            : base(leadPoint, rectPoint)
        {
            // Style values all come from the callout defaults, so a new callout starts with the
            // current default look. The border settings map onto the base class's line brush,
            // opacity, thickness and dash properties.
            this.TextContent = text;
            this.TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontBrushKey;
            this.TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontFamilyName;
            this.TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextBold;
            this.TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextFontSize;
            this.TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.TextUnderline;
            this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundBrushKey;
            this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundOpacity;
            this.BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BackgroundVisible;
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderDashType;
            this.BorderVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderVisible;
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Callout.BorderBrushKey;
        }

        // ID
        public override int ID => 68;

        // 名称
        public override string Name => "注释";

        // 控制点数量
        public override int HandleCount => 3;

        /// <summary>
        /// 绘制UI
        /// </summary>
        /// <param name="drawingContext">图形上下文</param>
        public override void Draw(DrawingContext drawingContext)
        {
            // Any exception while drawing is logged and swallowed, so a failure leaves whatever
            // was already painted this frame and never reaches the rendering caller. The
            // background is painted before the text so the fill never covers the glyphs.
            try
            {
                // 判断是否在当前可视区间内，若不在则直接返回
                this.IsPointInPlotArea();
                // The callout is skipped only when both the lead point and the second point lie
                // outside the visible plot area; one visible point is enough to draw it.
                if (!this.InPlotArea(_firstPoint) && !this.InPlotArea(_secondPoint))
                {
                    return;
                }

                Shareable = true;
                // A null brush means no fill. DrawBackground then draws only the outline, or
                // nothing at all when the border is hidden and the callout is not selected.
                Brush backgoundBrush = null;
                if (this.BackgroundVisible)
                {
                    backgoundBrush = _backgroundBrush;
                }

                // 创建
                this.CreateFormattedText(this.TextContent, _secondPoint);
                ChartFunction.PlotAreaData().GetPlotArea();

                // 绘制背景
                this.DrawBackground(drawingContext, backgoundBrush);

                // 绘制文本
                drawingContext.DrawText(this.FormattedText, TextLocation);

                // Index labels are offset from their points: label 1 sits 10 pixels left of and 6
                // below the lead point, and label 2 sits 10 left of and 30 above the second point.
                if (SettingKeyPoints)
                {
                    this.DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 10, _firstPoint.Y + 6), _lineBrush);
                    this.DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 10, _secondPoint.Y - 30), _lineBrush);
                }

                Shareable = true;
                // The base drawing runs last, so whatever it paints lies on top of the callout's
                // background, text and index labels.
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("注释画线出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// 判断当前直线是否被选中
        /// </summary>
        /// <param name="point">位置</param>
        /// <returns>选中则返回true，否则返回false</returns> 
        public override bool Contains(Point point)
        {
            // Mirrors the visibility test in Draw: a callout with neither point in the plot area
            // cannot be hit.
            if (!this.InPlotArea(_firstPoint) && !this.InPlotArea(_secondPoint))
            {
                return false;
            }

            // A lead point at the origin counts as unplaced. The parameterless constructor puts
            // both points there, so a fresh callout never reports a hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            // Same inclusive inside test as DrawBackground. When the lead point lies within or on
            // the box, the drawn shape is a plain rectangle, so only the rectangle is hit tested
            // and no tail exists.
            if (_firstPoint.X >= this.TextTargetRectangle.Left)
            {
                if (_firstPoint.Y >= this.TextTargetRectangle.Top)
                {
                    if (_firstPoint.X <= this.TextTargetRectangle.Right)
                    {
                        if (_firstPoint.Y <= this.TextTargetRectangle.Bottom)
                        {
                            return this.TextTargetRectangle.Contains(point);
                        }
                    }
                }
            }

            // The path is normally left here by the last DrawBackground and is built only when
            // absent. After the points move, it still reflects the shape as last drawn until the
            // next draw refreshes it.
            if (_pathGeometry == null)
            {
                _pathGeometry = this.GetPathGeometry();
            }

            // LineHitTestWidth is passed as an absolute flattening tolerance for the curved
            // corners, so the tested outline may deviate from the exact one by up to that many
            // pixels.
            if (_pathGeometry.FillContains(point, LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取控制点的鼠标指针
        /// </summary>
        /// <param name="handleNumber">控制点的ID</param>
        /// <returns>当前控制点的鼠标指针</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Both point handles show the diagonal resize cursor and the width handle shows the
            // horizontal one; any other number falls back to the shared default cursor.
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNWSE;
                case 3:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// 返回某个控制点
        /// </summary>
        /// <param name="handleNumber">控制点编号</param>
        /// <returns>控制点对象</returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // One AnchorPoint instance is overwritten and returned on every call, so a caller
            // holding an earlier result sees it change on the next GetHandle call.
            if (handleNumber == 1)
            {
                this.AnchorPoint.Point = _firstPoint;
                this.AnchorPoint.IsKeyPoint = true;
            }
            else if (handleNumber == 2)
            {
                this.AnchorPoint.Point = _secondPoint;
                this.AnchorPoint.IsKeyPoint = true;
            }
            else
            {
                // Every number other than 1 and 2 yields the width handle, placed on the box's
                // right edge at half the box height below the second point's Y. Example: box X
                // 100, width 80, height 30 and second point Y 50 give (180, 65).
                this.AnchorPoint.Point = new Point(TextTargetRectangle.X + TextTargetRectangle.Width, _secondPoint.Y + TextTargetRectangle.Height / 2);
                this.AnchorPoint.IsKeyPoint = false;
            }

            return this.AnchorPoint;
        }

        /// <summary>
        /// 移动控制点
        /// </summary>
        /// <param name="point">当前点</param>
        /// <param name="handleNumber">当前控制点</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Each point handle passes the drop position through FixMousePoint, ignores whether it
            // was adjusted, stores it, and rebuilds the key point list so the list matches the
            // moved point.
            if (handleNumber == 1)
            {
                bool isFix;
                point = this.FixMousePoint(point, out isFix, true);
                _firstPoint = point;
                this.ReloadKeyPointsList();
            }
            else if (handleNumber == 2)
            {
                bool isFix;
                point = this.FixMousePoint(point, out isFix, true);
                _secondPoint = point;
                this.ReloadKeyPointsList();
            }
            else
            {
                // Width dragging takes effect only in the edit state; in any other state handle 3
                // does nothing.
                if (ChartFunction.CurrentState == DrawLineState.Edit)
                {
                    // The width is the horizontal distance from the second point to the pointer,
                    // with a floor of 20 pixels. Second point X 100 dragged to 110 gives 10,
                    // raised to 20; dragged to 250 gives 150. Dragging left of the second point
                    // also ends at 20.
                    this.TextRectPixLength = point.X - _secondPoint.X;
                    if (this.TextRectPixLength <= 20)
                    {
                        this.TextRectPixLength = 20;
                    }

                    this.TextMaxLength = 1;
                }
            }
        }

        /// <summary>
        /// 绘制"注释"的背景
        /// </summary>
        /// <param name="drawingContext">作图上下文</param>
        /// <param name="backgoundBrush">用于绘制背景的画刷</param>
        private void DrawBackground(DrawingContext drawingContext, Brush backgoundBrush)
        {
            // 第一个点是否在矩形区域内
            if (_firstPoint.X >= TextTargetRectangle.Left)
            {
                // All four bounds are inclusive, so a lead point lying exactly on the box edge
                // also counts as inside and gets no tail.
                if (_firstPoint.Y >= TextTargetRectangle.Top)
                {
                    if (_firstPoint.X <= TextTargetRectangle.Right)
                    {
                        if (_firstPoint.Y <= TextTargetRectangle.Bottom)
                        {
                            // 如果第一个点在矩形区域内，直接画矩形
                            drawingContext.DrawRoundedRectangle(backgoundBrush, (this.BorderVisible || this.IsSelected) ? _normalPen : null, TextTargetRectangle, _radius, _radius);
                            // Returning here leaves _pathGeometry untouched, which is why Contains
                            // repeats this inside test instead of relying on the stored path.
                            return;
                        }
                    }
                }
            }

            // The path is rebuilt on every draw outside the inside case and stored in the field,
            // which keeps Contains in step with what was painted.
            _pathGeometry = this.GetPathGeometry();
            // Selection forces the outline even when the border is turned off. With a null brush
            // this call draws the outline alone.
            if (this.BorderVisible ||
                this.IsSelected)
            {
                // 直接画填充、并且有边框
                drawingContext.DrawGeometry(backgoundBrush, _normalPen, _pathGeometry);
            }
            else
            {
                // With no border, no selection and no fill brush, nothing is drawn for the
                // background.
                if (backgoundBrush != null)
                {
                    // 只有填充
                    drawingContext.DrawGeometry(backgoundBrush, null, _pathGeometry);
                }
            }
        }

        /// <summary>
        /// 获取路径几何图形
        /// </summary>
        /// <returns>PathGeometry</returns>
        private PathGeometry GetPathGeometry()
        {
            // Builds one figure that starts at the lead point, runs along the box outline in
            // screen-clockwise order with radius-sized arcs at the corners, and then returns to
            // the lead point. The two lines touching the lead point form the tail. The branch is
            // chosen by where the lead point lies relative to the box.
            PathFigure figure = new PathFigure();
            figure.StartPoint = _firstPoint;

            // In the corner cases the tail replaces the nearest corner. The outline skips that
            // corner's arc, and both tail lines meet the box where that arc would have started and
            // ended.
            if (_firstPoint.X <= TextTargetRectangle.Left)
            {
                // 点在左上方
                if (_firstPoint.Y <= TextTargetRectangle.Top)
                {
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                }
                else if (_firstPoint.Y > TextTargetRectangle.Top && _firstPoint.Y < TextTargetRectangle.Bottom)
                {
                    // 点在最左边，但Y位置在Top和bottom中间
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 - _radius), true));
                    // Mid-edge cases attach the tail to the middle of the edge facing the point,
                    // with a base twice the radius wide. Example: box Top 100 and height 40 give a
                    // left-edge base from Y 114 to Y 126, and the outline climbs from 114 around
                    // all four corners back to 126.
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 + _radius), true));
                }
                else if (_firstPoint.Y >= TextTargetRectangle.Bottom)
                {
                    // 点在矩形区域的左下方
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                    figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                    figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                }
            }
            else if (_firstPoint.X > TextTargetRectangle.Left && _firstPoint.X < TextTargetRectangle.Right && _firstPoint.Y >= TextTargetRectangle.Bottom)
            {
                // 点在矩形范围下方
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 - _radius, TextTargetRectangle.Bottom), true));
                // The base is centred on the bottom edge regardless of the point's X. Box Left 200
                // and width 100 put it at X 244 to 256 whether the point is below X 210 or X 290.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 + _radius, TextTargetRectangle.Bottom), true));
            }
            else if (_firstPoint.X >= TextTargetRectangle.Right && _firstPoint.Y >= TextTargetRectangle.Bottom)
            {
                // 如果点在矩形区域右下角外
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), true));
                // For the bottom-right corner, the tail meets the box at (Right − radius, Bottom)
                // and at (Right, Bottom − radius).
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
            }
            else if (_firstPoint.X >= TextTargetRectangle.Right && _firstPoint.Y > TextTargetRectangle.Top && _firstPoint.Y < TextTargetRectangle.Bottom)
            {
                // 如果点在矩形区域右侧外
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 + _radius), true));
                // The right-edge base is walked from its lower end (middle + radius) around the
                // box to its upper end (middle − radius), the reverse of the left-edge case.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + TextTargetRectangle.Height / 2 - _radius), true));
            }
            else if (_firstPoint.X > TextTargetRectangle.Right && _firstPoint.Y < TextTargetRectangle.Top)
            {
                // 如果点在矩形区域右上角外
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), true));
                // This branch needs X strictly right of the box and Y strictly above it. The tail
                // meets the box at (Right, Top + radius) and at (Right − radius, Top).
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
            }
            else if (_firstPoint.X > TextTargetRectangle.Left && _firstPoint.X <= TextTargetRectangle.Right && _firstPoint.Y <= TextTargetRectangle.Top)
            {
                // 如果点在矩形区域上方
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 + _radius, TextTargetRectangle.Top), true));
                // The base is centred on the top edge, walked from middle + radius clockwise
                // around the box back to middle − radius.
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Top), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Top + _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Right, TextTargetRectangle.Bottom - _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Right - _radius, TextTargetRectangle.Bottom), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Bottom), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Bottom - _radius), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left, TextTargetRectangle.Top + _radius), true));
                figure.Segments.Add(new ArcSegment(new Point(TextTargetRectangle.Left + _radius, TextTargetRectangle.Top), new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(TextTargetRectangle.Left + TextTargetRectangle.Width / 2 - _radius, TextTargetRectangle.Top), true));
            }

            // This line back to the lead point draws the tail's second side, because the figure is
            // not marked closed. When the lead point is inside the box no branch above matches,
            // but both callers handle that case before building a path.
            figure.Segments.Add(new LineSegment(_firstPoint, true));
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(figure);

            return pathGeometry;
        }
    }
}
