/*
 * Draws a filled trend arrow from the first point (tail) to the second point (tip), with an
 * optional text label centred on the tail. Draw skips everything when HalfGraphicsIsOutArea
 * reports the points out of the area. Otherwise it rebuilds the outline through GetPathGeometry,
 * formats the label, and places the label's box above or below the tail depending on which way the
 * arrow points. Contains reuses the cached geometry and that box for hit testing. GetPathGeometry
 * sizes the head from the shaft length, gets the barb and notch points from GetPoint1 to
 * GetPoint4, and uses GetAngleRoundPoints to find where lines stop so corners can be rounded with
 * _radius.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 趋势箭头画线工具
    /// </summary>
    class GraphicsArrowMarker : GraphicsTextBase
    {
        #region 构造函数
        /// <summary>
        /// Both points start at the origin, which Contains treats as an arrow that has not been
        /// placed, so it reports no hit.
        /// </summary>
        public GraphicsArrowMarker()
            : this(String.Empty, new Point(), new Point())
        {
        }

        /// <summary>
        /// 根据文本、起始点、终止点初始化GraphicsArrowMarker的新实例
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="start">起始点</param>
        /// <param name="end">终止点</param>
        public GraphicsArrowMarker(string text, Point start, Point end)
            : base(start, end)
        {
            this.TextContent = text;
            this.TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontBrushKey;
            this.TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontFamilyName;
            this.TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextBold;
            this.TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontSize;
            this.TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextUnderline;
            this.BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
            this.BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundOpacity;
            // As in the up-arrow mark, the line brush key is seeded from the default
            // BackgroundBrushKey.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
        }
        #endregion

        //文本背景框的位置
        private Point _rectanglePoistion;

        //箭头头部的半径
        private double _radius = 2d;

        #region 画图边界点个数
        /// <summary>
        /// Handles数目
        /// </summary>
        public override int HandleCount
        {
            get
            {
                // Two handles: the tail at _firstPoint and the tip at _secondPoint.
                return 2;
            }
        }
        #endregion

        #region 画图ID
        /// <summary>
        /// 获取画图ID
        /// </summary>
        public override int ID { get; } = 103;
        #endregion

        #region 命名
        /// <summary>
        /// 命名
        /// </summary>
        public override string Name { get; } = "趋势箭头";
        #endregion

        #region 操作方法
        /// <summary>
        /// 将箭头绘制到此实例关联的图形上下文
        /// </summary>
        /// <param name="drawingContext">用于绘制箭头的图形上下文</param>
        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                IsPointInPlotArea();

                // When HalfGraphicsIsOutArea holds for the two points nothing is drawn, not even
                // the base-class part. Contains runs the same test, so a hidden arrow cannot be
                // hit.
                if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
                {
                    return;
                }
                // 对于绘制图形全部超出绘图区的话也可以设置共享的Brush
                this.Shareable = true;

                // DrawArrow also stores the fresh geometry in _pathGeometry, which Contains
                // reuses, so hit testing follows the last drawn shape.
                DrawArrow(drawingContext);

                //绘制文字
                if (string.IsNullOrEmpty(TextContent))
                {
                    if (this.IsSelected)
                    {
                        // Empty text on a selected arrow still gets a formatted placeholder
                        // prompt, so a text box is laid out and can be hit.
                        CreateFormattedText("双击输入文字", _rectanglePoistion);
                    }
                    else
                    {
                        // Unselected with no text: the text box is cleared so Contains falls back
                        // to the arrow body alone, and the method returns before any text
                        // positioning.
                        TextTargetRectangle = Rect.Empty;
                        base.Draw(drawingContext);
                        return;
                    }
                }
                else
                {
                    // The text must be formatted first because the box below is sized from
                    // FormattedText.Width and Height. The position passed here is the one stored
                    // by the previous draw.
                    CreateFormattedText(TextContent, _rectanglePoistion);
                }

                //文本格式化
                if (_firstPoint.Y > _secondPoint.Y)
                {
                    // When the tail is lower on screen than the tip, the box sits just below the
                    // tail, centred on it. With text 40 wide and 14 high and the tail at (100,
                    // 200), the corner is (100 - 20 - 8, 203) = (72, 203). The box is then 56 by
                    // 25, spanning x 72 to 128, and the text is drawn at (80, 208).
                    _rectanglePoistion = new Point(_firstPoint.X - FormattedText.Width / 2 - 8, _firstPoint.Y + 3);
                }
                else
                {
                    // Otherwise the box sits above the tail: its top is 3 + height + 11 above the
                    // tail, so its bottom edge ends 3 units above it.
                    _rectanglePoistion = new Point(_firstPoint.X - FormattedText.Width / 2 - 8, _firstPoint.Y - 3 - FormattedText.Height - 11);
                }

                //文本背景框
                TextTargetRectangle = new Rect(_rectanglePoistion, new Size(FormattedText.Width + 16, FormattedText.Height + 11));
                //文本起始点
                TextLocation = new Point(_rectanglePoistion.X + 8, _rectanglePoistion.Y + 5);
                //绘制文本
                drawingContext.DrawText(FormattedText, TextLocation);

                //绘制关键点序号
                if (this.SettingKeyPoints)
                {
                    if (_firstPoint.Y > _secondPoint.Y)
                    {
                        // Index 1 goes on the side of the tail away from the text box: above the
                        // tail when the box is below, and below it otherwise.
                        DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y - 20), _lineBrush);
                    }
                    else
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                    }

                    // Index 2 is always placed just below the tip.
                    DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
                }

                // base.Draw runs last, after the arrow and text, as it also does on the empty-text
                // return above.
                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so Draw never throws.
                Weldalio.Util.LogHelper.Quote.LogError("趋势箭头画线出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// 判断箭头是否包含给定的点
        /// </summary>
        /// <param name="point">要命中测试的点</param>
        public override bool Contains(Point point)
        {
            // A tail at the origin, as left by the parameterless constructor, counts as not placed
            // and is never hit.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }

            if (HalfGraphicsIsOutArea(_firstPoint, _secondPoint))
            {
                return false;
            }

            // Builds the geometry here when Contains runs before any Draw has cached one.
            if (this._pathGeometry == null)
            {
                _pathGeometry = this.GetPathGeometry();
            }
            // FillContains with an absolute tolerance of LineHitTestWidth also accepts points up
            // to that distance outside the filled outline, so points near the thin tail still
            // count.
            if (_pathGeometry.FillContains(point, base.LineHitTestWidth, ToleranceType.Absolute))
            {
                return true;
            }
            // Falls back to the text box. Rect.Empty, which is set when an unselected arrow has no
            // text, contains no point.
            return TextTargetRectangle.Contains(point);

        }
        #endregion

        #region 绘制箭头
        /// <summary>
        /// 绘制箭头
        /// </summary>
        /// <param name="drawingContext"></param>
        void DrawArrow(DrawingContext drawingContext)
        {
            // The geometry is rebuilt on every draw because the points and _radius can change. It
            // is filled with the background brush and drawn with no outline pen.
            _pathGeometry = this.GetPathGeometry();
            drawingContext.DrawGeometry(_backgroundBrush, null, _pathGeometry);
        }

        /// <summary>
        /// 获取路经几何线段形状
        /// </summary>
        /// <returns></returns>
        private PathGeometry GetPathGeometry()
        {
            var pathFigure = new PathFigure();
            // l is the tail-to-tip length, and r, the distance from the tip back to each barb,
            // follows a quadratic in l. For l = 300: -0.0003323 * 90000 + 0.444 * 300 - 10.5 =
            // 92.79.
            var l = Math.Sqrt((_secondPoint.Y - _firstPoint.Y) * (_secondPoint.Y - _firstPoint.Y) + (_secondPoint.X - _firstPoint.X) * (_secondPoint.X - _firstPoint.X));
            var r = -0.0003323 * l * l + 0.444 * l - 10.5;

            // Above a length of 900, or once r passes 130 (l = 600 gives 136.27), the head is
            // fixed at 130 with corner radius 3. Below 80 it is fixed at 22 (the formula gives
            // 22.89 at l = 80) with radius 1. In between, only the radius is reset to 2. _radius
            // must be set here, before the GetAngleRoundPoints calls below use it.
            if (l > 900 || r > 130)
            {
                r = 130;
                _radius = 3d;
            }
            else if (l < 80)
            {
                r = 22;
                _radius = 1d;
            }
            else
            {
                _radius = 2d;
            }

            // r1 is the step from each barb to its notch, one third of r; for r = 92.79 it is
            // 30.93.
            var r1 = r / 3d; //宽度
            var angle = 0d;

            // GetPoint1 writes angle and GetPoint2 reads it, so the two must run in this order.
            var temp1 = GetPoint1(r, ref angle);
            var temp1_1_round1 = new Point();
            var temp1_1_round2 = new Point();
            // The figure starts _radius from the tip along the edge toward the first barb, and
            // runs to _radius short of that barb.
            this.GetAngleRoundPoints(_secondPoint, temp1, out temp1_1_round1, out temp1_1_round2);
            pathFigure.StartPoint = temp1_1_round1;
            pathFigure.Segments.Add(new LineSegment(temp1_1_round2, true));

            var temp2 = GetPoint2(temp1, r1, angle);
            var temp1_2_round1 = new Point();
            var temp1_2_round2 = new Point();
            this.GetAngleRoundPoints(temp1, temp2, out temp1_2_round1, out temp1_2_round2);
            // Rounds the barb corner with an arc of radius _radius onto the edge toward the notch.
            pathFigure.Segments.Add(new ArcSegment(temp1_2_round1,
                    new Size { Height = _radius, Width = _radius }, 0, false, SweepDirection.Clockwise, true));

            // The notch corner is left sharp: the line ends exactly on temp2 and the next line
            // leaves from it.
            pathFigure.Segments.Add(new LineSegment(temp2, true));
            var temp2_1_round1 = new Point();
            var temp2_1_round2 = new Point();
            this.GetAngleRoundPoints(temp2, _firstPoint, out temp2_1_round1, out temp2_1_round2);
            // Runs to _radius short of the tail, which is a single vertex shared by both sides of
            // the shaft.
            pathFigure.Segments.Add(new LineSegment(temp2_1_round2, true));

            // GetPoint4 overwrites angle for the second side, so it must run before GetPoint3,
            // which reads it.
            var temp4 = GetPoint4(r, ref angle);
            var temp3 = GetPoint3(temp4, r1, angle);
            var temp2_2_round1 = new Point();
            var temp2_2_round2 = new Point();
            this.GetAngleRoundPoints(_firstPoint, temp3, out temp2_2_round1, out temp2_2_round2);
            // An arc rounds the tail, then the outline meets a sharp corner at the second notch,
            // temp3.
            pathFigure.Segments.Add(new ArcSegment(temp2_2_round1,
                 new Size { Height = _radius, Width = _radius }, 0, false, SweepDirection.Clockwise, true));
            pathFigure.Segments.Add(new LineSegment(temp3, true));

            var temp3_1_round1 = new Point();
            var temp3_1_round2 = new Point();
            this.GetAngleRoundPoints(temp3, temp4, out temp3_1_round1, out temp3_1_round2);
            pathFigure.Segments.Add(new LineSegment(temp3_1_round2, true));
            var temp4_round1 = new Point();
            var temp4_round2 = new Point();
            this.GetAngleRoundPoints(temp4, _secondPoint, out temp4_round1, out temp4_round2);
            // The second barb is rounded the same way, then the last arc returns to the start
            // point, rounding the tip and closing the outline.
            pathFigure.Segments.Add(new ArcSegment(temp4_round1,
                 new Size { Height = _radius, Width = _radius }, 0, false, SweepDirection.Clockwise, true));
            pathFigure.Segments.Add(new LineSegment(temp4_round2, true));
            pathFigure.Segments.Add(new ArcSegment(temp1_1_round1,
                 new Size { Height = _radius, Width = _radius }, 0, false, SweepDirection.Clockwise, true));

            PathGeometry path = new PathGeometry();
            path.Figures.Add(pathFigure);

            return path;
        }

        /// <summary>
        ///获得第1个点
        /// </summary>
        /// <param name="r">半径</param>
        /// <param name="angle">偏转角度</param>
        /// <returns></returns>
        private Point GetPoint1(double r, ref double angle)
        {
            //k为为直线AB的偏转角度
            //y为目标令点
            //x为坐标系原点

            //k计算
            if (_secondPoint.Y < _firstPoint.Y && _secondPoint.X > _firstPoint.X) 
            {
                //箭头尖端∠ABx'（x’在B点x轴的右侧，B1与B的y坐标相同）为一二象限（含y正半轴）   
                var k = (_secondPoint.X - _firstPoint.X) / (_firstPoint.Y - _secondPoint.Y);
                // Each branch covers one direction from tail to tip and measures the shaft angle
                // from a different axis. It divides by a difference that is positive there, or
                // zero only on the boundary, where Math.Atan of the infinite ratio gives 90°.
                // angle is that shaft angle minus 30, and the barb lies r from the tip along it.
                // For example, tail (100, 100), tip (400, 100) and r = 92.79 take the second
                // branch, giving angle = -30 and barb (319.64, 146.40).
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var angleArc = angle * Math.PI / 180;
                var firstX = _secondPoint.X - Math.Sin(angleArc) * r;
                var firstY = _secondPoint.Y + Math.Cos(angleArc) * r;

                return new Point { X = firstX, Y = firstY };
            }
            if (_secondPoint.Y >= _firstPoint.Y && _secondPoint.X > _firstPoint.X) 
            {
                //箭头尖端∠ABx'（x’在B点x轴的右侧，B1与B的y坐标相同）为一象限（含x轴正负半轴）
                var k = (_secondPoint.Y - _firstPoint.Y) / (_secondPoint.X - _firstPoint.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var angleArc = angle * Math.PI / 180;
                var firstX = _secondPoint.X - Math.Cos(angleArc) * r;
                var firstY = _secondPoint.Y - Math.Sin(angleArc) * r;

                return new Point { X = firstX, Y = firstY };
            }
            if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X <= _firstPoint.X)
            {
                //箭头尖端∠ABx'（x’在B点x轴的左侧，B1与B的y坐标相同）为二象限（含x负轴，y负轴）
                var k = ( _firstPoint.X - _secondPoint.X) / ( _secondPoint.Y - _firstPoint.Y);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var angleArc = angle * Math.PI / 180;
                var firstX = _secondPoint.X + Math.Sin(angleArc) * r;
                var firstY = _secondPoint.Y - Math.Cos(angleArc) * r;

                return new Point { X = firstX, Y = firstY };
            }
            else 
            {
                //箭头尖端∠ABx'（x’在B点x轴的左侧，B1与B的y坐标相同）为三象限（含y负轴，含原点）
                var k = (_firstPoint.Y - _secondPoint.Y) / (_firstPoint.X - _secondPoint.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var angleArc = angle * Math.PI / 180;
                var firstX = _secondPoint.X + Math.Cos(angleArc) * r;
                var firstY = _secondPoint.Y + Math.Sin(angleArc) * r;
                return new Point { X = firstX, Y = firstY };
            }           
        }

        /// <summary>
        /// 获得第2个点
        /// </summary>
        /// <param name="point">起始点</param>
        /// <param name="r">半径</param>
        /// <param name="angle">偏转角度</param>
        /// <returns></returns>
        private Point GetPoint2(Point point, double r, double angle)
        {
            // Uses the same branch tests as GetPoint1 so angle matches, then steps r1 from the
            // barb at an angle formed from angle and a fixed offset. Continuing the example, 37 -
            // (-30) = 67° gives the notch (331.73, 117.93), closer to the shaft than the barb.
            if (_secondPoint.Y < _firstPoint.Y && _secondPoint.X > _firstPoint.X) 
            {
                var l = (53 + angle) * Math.PI / 180;
                var myX = point.X - Math.Cos(l) * r;
                var myY = point.Y - Math.Sin(l) * r;
                return new Point { X = myX, Y = myY };
            }
            if (_secondPoint.Y >= _firstPoint.Y && _secondPoint.X > _firstPoint.X) 
            {
                var l = (37 - angle) * Math.PI / 180;
                var myX = point.X + Math.Cos(l) * r;
                var myY = point.Y - Math.Sin(l) * r;
                return new Point { X = myX, Y = myY };
            }
            if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X <= _firstPoint.X)
            {
                var l = (37 - angle) * Math.PI / 180;
                var myX = point.X + Math.Sin(l) * r;
                var myY = point.Y + Math.Cos(l) * r;
                return new Point { X = myX, Y = myY };
            }
            else 
            {
                var l = (37 - angle) * Math.PI / 180;
                var myX = point.X - Math.Cos(l) * r;
                var myY = point.Y + Math.Sin(l) * r;
                return new Point { X = myX, Y = myY };
            }
        }

        /// <summary>
        /// 获得第3个点
        /// </summary>
        /// <param name="point">起始点</param>
        /// <param name="r">半径</param>
        /// <param name="angle">偏转角度</param>
        /// <returns></returns>
        private Point GetPoint3(Point point, double r, double angle)
        {
            // Mirror of GetPoint2 for the second barb, reading the angle left by GetPoint4. In the
            // example, 37 - 60 = -23° gives (331.73, 82.07), the reflection of the first notch
            // about the shaft line y = 100.
            if (_secondPoint.Y < _firstPoint.Y && _secondPoint.X > _firstPoint.X) 
            {
                var l = (53 + angle) * Math.PI / 180;
                var myX = point.X + Math.Sin(l) * r;
                var myY = point.Y + Math.Cos(l) * r;
                return new Point { X = myX, Y = myY };
            }
            if (_secondPoint.Y >= _firstPoint.Y && _secondPoint.X > _firstPoint.X) 
            {
                var l = (37 - angle) * Math.PI / 180;
                var myX = point.X - Math.Sin(l) * r;
                var myY = point.Y + Math.Cos(l) * r;
                return new Point { X = myX, Y = myY };
            }
            if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X <= _firstPoint.X) 
            {
                var l = (37 - angle) * Math.PI / 180;
                var myX = point.X - Math.Cos(l) * r;
                var myY = point.Y - Math.Sin(l) * r;
                return new Point { X = myX, Y = myY };
            }
            else 
            {
                var l = (37 - angle) * Math.PI / 180;
                var myX = point.X + Math.Sin(l) * r;
                var myY = point.Y - Math.Cos(l) * r;
                return new Point { X = myX, Y = myY };
            }
        }

        /// <summary>
        /// 获得第4个点
        /// </summary>
        /// <param name="r">半径</param>
        /// <param name="angle">偏转角度</param>
        /// <returns></returns>
        private Point GetPoint4(double r, ref double angle)
        {
            // Finds the second barb, r from the tip, on the other side of the shaft from
            // GetPoint1's barb. In the second branch, angle is 90 minus the shaft angle minus 30.
            // The example gives angle = 60 and barb (319.64, 53.60), the mirror of (319.64,
            // 146.40).
            if (_secondPoint.Y < _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var k = (_firstPoint.Y - _secondPoint.Y) / (_secondPoint.X - _firstPoint.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var angleArc = angle * Math.PI / 180;
                var firstX = _secondPoint.X - Math.Cos(angleArc) * r;
                var firstY = _secondPoint.Y + Math.Sin(angleArc) * r;

                return new Point { X = firstX, Y = firstY };
            }
            if (_secondPoint.Y >= _firstPoint.Y && _secondPoint.X > _firstPoint.X)
            {
                var k = (_secondPoint.Y - _firstPoint.Y) / (_secondPoint.X - _firstPoint.X);
                angle = 90 - (Math.Atan(k) / Math.PI * 180) - 30;
                var angleArc = angle * Math.PI / 180;
                var firstX = _secondPoint.X - Math.Sin(angleArc) * r;
                var firstY = _secondPoint.Y - Math.Cos(angleArc) * r;

                return new Point { X = firstX, Y = firstY };
            }
            if (_secondPoint.Y > _firstPoint.Y && _secondPoint.X <= _firstPoint.X)
            {
                var k = (_secondPoint.Y - _firstPoint.Y) / (_firstPoint.X - _secondPoint.X);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var angleArc = angle * Math.PI / 180;
                var firstX = _secondPoint.X + Math.Cos(angleArc) * r;
                var firstY = _secondPoint.Y - Math.Sin(angleArc) * r;

                return new Point { X = firstX, Y = firstY };
            }
            else
            {
                var k = (_firstPoint.X - _secondPoint.X)/ (_firstPoint.Y - _secondPoint.Y);
                angle = Math.Atan(k) / Math.PI * 180 - 30;
                var angleArc = angle * Math.PI / 180;
                var firstX = _secondPoint.X + Math.Sin(angleArc) * r;
                var firstY = _secondPoint.Y + Math.Cos(angleArc) * r;
                return new Point { X = firstX, Y = firstY };
            }
        }

        /// <summary>
        /// 获取线段应该画到的标记点
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="round1"></param>
        /// <param name="round2"></param>
        private void GetAngleRoundPoints(Point point1, Point point2, out Point round1, out Point round2)
        {
            // round1 lies _radius from point1 toward point2, and round2 lies _radius from point2
            // toward point1. x and y split _radius along the segment using the squared length k.
            // For example, (0, 0) to (3, 4) with radius 2 gives k = 25, x = 1.2 and y = 1.6, so
            // round1 = (1.2, 1.6) and round2 = (1.8, 2.4).
            double k = (point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y);
            double x, y, lx_round1, lx_round2, ly_round1, ly_round2;

            if (point2.X > point1.X)
            {
                x = Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) * _radius * _radius / k);
                y = Math.Sqrt((point1.Y - point2.Y) * (point1.Y - point2.Y) * _radius * _radius / k);
                lx_round1 = point1.X + x;
                lx_round2 = point2.X - x;

                if (point2.Y > point1.Y)
                {
                    ly_round1 = point1.Y + y;
                    round1 = new Point(lx_round1, ly_round1);
                    ly_round2 = point2.Y - y;
                    round2 = new Point(lx_round2, ly_round2);
                }
                else
                {
                    ly_round1 = point1.Y - y;
                    round1 = new Point(lx_round1, ly_round1);
                    ly_round2 = point2.Y + y;
                    round2 = new Point(lx_round2, ly_round2);
                }
            }
            else if (point2.X == point1.X)
            {
                // Vertical segments are offset along y only. Coincident points also land here, so
                // k = 0 is never divided by.
                if (point2.Y > point1.Y)
                {
                    round1 = new Point(point1.X, point1.Y + _radius);
                    round2 = new Point(point2.X, point2.Y - _radius);
                }
                else
                {
                    round1 = new Point(point1.X, point1.Y - _radius);
                    round2 = new Point(point2.X, point2.Y + _radius);
                }
            }
            else
            { 
                // Leftward segments use the same offsets with the x signs reversed.
                x = Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) * _radius *_radius / k);
                y = Math.Sqrt((point1.Y - point2.Y) * (point1.Y - point2.Y) * _radius * _radius / k);
                lx_round1 =point1.X - x;  
                lx_round2 = point2.X + x;

                if (point2.Y > point1.Y)
                {
                    ly_round1 = point1.Y + y;
                    round1 = new Point(lx_round1, ly_round1);
                    ly_round2 = point2.Y - y;
                    round2 = new Point(lx_round2, ly_round2);
                }
                else
                {
                    ly_round1 = point1.Y - y;
                    round1 = new Point(lx_round1, ly_round1);
                    ly_round2 = point2.Y + y;
                    round2 = new Point(lx_round2, ly_round2);
                }
            }          
        }
        #endregion
    }
}
