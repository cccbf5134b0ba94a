/*
 * Draws a trend arrow from a start point to an end point, sizing its head and shaft from the
 * segment length and rounding corners with small arcs, plus an optional caption box above or below
 * the start. GetPathGeometry sizes the head and sets the shared _radius. It then chains GetPoint1
 * and GetPoint2 for the left side and GetPoint4 and GetPoint3 for the right, passing the angle
 * between each pair by ref, and trims the corners with GetAngleRoundPoints. Draw and Contains both
 * build that geometry and skip the shape when HalfGraphicsIsOutArea reports it outside; Contains
 * also tests TextTargetRectangle, which only Draw updates.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DrawLineLib.Interfaces;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 趋势箭头类。
    /// </summary>
    public class GraphicsArrowMarker : TwoPointGraphicsBase, IGraphicsTextBase
    {
        /// <summary>
        /// 控制点个数。
        /// </summary> 
        public override int HandleCount { get { return 2; } }

        #region 新增属性

        public override int ID { get; } = 103;

        public override string Name { get; } = "趋势箭头";

        #endregion
        #region Initialization

        /// <summary>
        /// Both points start at (0,0); Contains returns false while the start stays there.
        /// </summary>
        public GraphicsArrowMarker()
            : this(string.Empty, new Point(), new Point())
        { }

        /// <summary>
        /// Caption style and arrow fill come from the shared ArrowMarker defaults, and LineBrushKey
        /// is given the background key.
        /// </summary>
        public GraphicsArrowMarker(string text, Point start, Point end)
            : base(start, end)
        {
            TextContent = text;
            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.TextUnderline;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundOpacity;
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey;
        }

        #endregion

        #region Render Methods
        /// <summary>
        /// 画出箭头和箭头文字。
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                // When this returns true, nothing is drawn and TextTargetRectangle keeps its
                // previous value.
                if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
                    return;

                Shareable = true;
                DrawArrow(drawingContext);
                if (string.IsNullOrEmpty(TextContent))
                {
                    // An empty caption on a selected arrow shows a prompt so there is something to
                    // double-click; an unselected one draws no text and clears
                    // TextTargetRectangle.
                    if (this.IsSelected)
                        CreateFormattedText("双击输入文字", _rectangleLocation);
                    else
                    {
                        TextTargetRectangle = Rect.Empty;
                        base.Draw(drawingContext);
                        return;
                    }
                }
                else
                    CreateFormattedText(TextContent, _rectangleLocation);

                // The caption goes on the side of the start away from the arrow. When the end is
                // higher on screen, the box starts 3 below the start; otherwise its bottom sits 3
                // above it. For example, text 16 high gives a 27-high box at start.Y - 30.
                if (_lineStart.Y > _lineEnd.Y)
                    _rectangleLocation = new Point(_lineStart.X - FormattedText.Width / 2 - 8, _lineStart.Y + 3);
                else
                    _rectangleLocation = new Point(_lineStart.X - FormattedText.Width / 2 - 8, _lineStart.Y - 3 - FormattedText.Height - 11);

                TextTargetRectangle = new Rect(_rectangleLocation, new Size(FormattedText.Width + 16, FormattedText.Height + 11));
                TextLocation = new Point(_rectangleLocation.X + 8, _rectangleLocation.Y + 5);
                drawingContext.DrawText(FormattedText, TextLocation);

                // Label 1 follows the caption's side rule (20 above the start for a rising arrow,
                // 6 below otherwise); label 2 is always 6 below the end.
                if (this.SettingKeyPoints)
                {
                    if (_lineStart.Y > _lineEnd.Y)
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y - 20), GetBrush());
                    else
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), GetBrush());
                    DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), GetBrush());
                }

                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so the rest of this arrow's drawing for the
                // frame is simply skipped.
                ToolSet.Current.Logger?.Error("趋势箭头画线出错：" + ex.ToString());
            }
        }
        #endregion

        #region Hit Testing Methods (命中测试)
        /// <summary>
        /// 命中测试，测试点映射逻辑坐标下的点是否被选中。
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;
            if (HalfGraphicsIsOutArea(_lineStart, _lineEnd))
                return false;
            // This calls GetPathGeometry, which also resets _radius; the tolerance is
            // LineHitTestWidth in absolute units.
            if (GetPathGeometry().FillContains(point, LineHitTestWidth, ToleranceType.Absolute))
                return true;
            return TextTargetRectangle.Contains(point);
        }

        #endregion
        #region New Methods
        /// <summary>
        /// Corner rounding radius read by GetAngleRoundPoints; GetPathGeometry sets it to 1, 2 or 3
        /// from the segment length before trimming any corner.
        /// </summary>
        private double _radius = 2;
        private Point _rectangleLocation;
        private void DrawArrow(DrawingContext drawingContext)
        {
            Pen pen = Pens.MakePen(this.BackgroundBrushKey, 1, BackgroundOpacity);
            PathGeometry pathGeometry = GetPathGeometry();
            drawingContext.DrawGeometry(pen.Brush, pen, pathGeometry);
        }

        private PathGeometry GetPathGeometry()
        {
            PathFigure path = new PathFigure();
            double len = Math.Sqrt((_lineEnd.Y - _lineStart.Y) * (_lineEnd.Y - _lineStart.Y)
                                   + (_lineEnd.X - _lineStart.X) * (_lineEnd.X - _lineStart.X));

            // 箭头尺寸和线段长度的关系式为: n = -0.0003323 * x * x + 0.444 * x - 10.5， x 为线段长度，n 为箭头尺寸
            double bigL = -0.0003323 * len * len + 0.444 * len - 10.5;
            // Worked values: len 300 gives about 92.8, and len 80 gives about 22.9, close to the
            // fixed 22 used below 80. The formula peaks near 137.8 at len about 668 and exceeds
            // 130 for len about 515..821. Those lengths, and any above 900, use 130 with radius 3.
            if (len > 900 || bigL > 130)
            {
                bigL = 130;
                _radius = 3;
            }
            else if (len < 80)
            {
                bigL = 22;
                _radius = 1;
            }
            else _radius = 2;


            // smallL is how far each inner head edge runs from its head corner to the shaft; at
            // len 300 it is about 30.9.
            double smallL = bigL / 3;

            //箭头起始端到结束端的角度
            double angle = 0;

            // Order matters: GetPoint1 writes angle for GetPoint2, then GetPoint4 overwrites it
            // for GetPoint3, so the left side must finish before the right side is computed.
            Point leftHeadPoint = GetPoint1(bigL, ref angle);
            // The outline starts _radius past the tip on the edge to the left head corner. Each
            // rounded corner is cut back by _radius along both edges and bridged with a small
            // clockwise arc, and the last arc returns to round1 to close the figure.
            GetAngleRoundPoints(_lineEnd, leftHeadPoint, out Point round1, out Point round2);
            path.StartPoint = round1;
            path.Segments.Add(new LineSegment(round2, true));

            Point leftShaftPoint = GetPoint2(leftHeadPoint, smallL, angle);
            GetAngleRoundPoints(leftHeadPoint, leftShaftPoint, out Point round3, out Point round4);
            path.Segments.Add(new ArcSegment(round3, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
            path.Segments.Add(new LineSegment(leftShaftPoint, true));
            // The left shaft edge runs straight to the start and stops _radius short of it, so the
            // shaft narrows to a point at the start; the joins at the two shaft points stay sharp.
            GetAngleRoundPoints(leftShaftPoint, _lineStart, out Point round5, out Point round6);
            path.Segments.Add(new LineSegment(round6, true));

            // The right side is traced in reverse, from the start out to the right shaft point, on
            // to the right head corner and back to the tip, so the figure forms one loop.
            Point rightHeadPoint = GetPoint4(bigL, ref angle);
            Point rightShaftPoint = GetPoint3(rightHeadPoint, smallL, angle);
            GetAngleRoundPoints(_lineStart, rightShaftPoint, out Point round7, out Point round8);
            path.Segments.Add(new ArcSegment(round7, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
            path.Segments.Add(new LineSegment(rightShaftPoint, true));
            GetAngleRoundPoints(rightShaftPoint, rightHeadPoint, out Point round9, out Point round10);
            path.Segments.Add(new LineSegment(round10, true));
            GetAngleRoundPoints(rightHeadPoint, _lineEnd, out Point round11, out Point round12);
            path.Segments.Add(new ArcSegment(round11, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));
            path.Segments.Add(new LineSegment(round12, true));
            path.Segments.Add(new ArcSegment(round1, new Size(_radius, _radius), 0, false, SweepDirection.Clockwise, true));

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(path);
            return pathGeometry;
        }

        #region 获取绘制点


        /// <summary>
        /// 获取箭头第一点(起点)
        /// </summary>
        /// <param name="r"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Point GetPoint1(double r, ref double angle)
        {
            // Branches split by where the end lies from the start: up-right; right or down-right;
            // straight down or down-left; and the rest. In the last branch a straight-up arrow
            // divides by zero, giving an infinite ratio and so 90 degrees.
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double sideRatio = (_lineEnd.X - _lineStart.X) / (_lineStart.Y - _lineEnd.Y);
                angle = Math.Atan(sideRatio) / Math.PI * 180 - 30;
                double radian = angle * Math.PI / 180;
                double x = _lineEnd.X - Math.Sin(radian) * r;
                double y = _lineEnd.Y + Math.Cos(radian) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double sideRatio = (_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X);
                angle = Math.Atan(sideRatio) / Math.PI * 180 - 30;
                double radian = angle * Math.PI / 180;
                double x = _lineEnd.X - Math.Cos(radian) * r;
                double y = _lineEnd.Y - Math.Sin(radian) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double sideRatio = (_lineStart.X - _lineEnd.X) / (_lineEnd.Y - _lineStart.Y);
                angle = Math.Atan(sideRatio) / Math.PI * 180 - 30;
                double radian = angle * Math.PI / 180;
                double x = _lineEnd.X + Math.Sin(radian) * r;
                double y = _lineEnd.Y - Math.Cos(radian) * r;
                return new Point(x, y);
            }
            else
            {
                double sideRatio = (_lineStart.Y - _lineEnd.Y) / (_lineStart.X - _lineEnd.X);
                angle = Math.Atan(sideRatio) / Math.PI * 180 - 30;
                double radian = angle * Math.PI / 180;
                double x = _lineEnd.X + Math.Cos(radian) * r;
                double y = _lineEnd.Y + Math.Sin(radian) * r;
                return new Point(x, y);
            }
        }
        /// <summary>
        /// 获取箭头左部长直段上点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="r"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Point GetPoint2(Point point, double r, double angle)
        {
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double radian = (53 + angle) * Math.PI / 180;
                double x = point.X - Math.Cos(radian) * r;
                double y = point.Y - Math.Sin(radian) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double radian = (37 - angle) * Math.PI / 180;
                double x = point.X + Math.Cos(radian) * r;
                double y = point.Y - Math.Sin(radian) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double radian = (37 - angle) * Math.PI / 180;
                double x = point.X + Math.Sin(radian) * r;
                double y = point.Y + Math.Cos(radian) * r;
                return new Point(x, y);
            }
            else
            {
                double radian = (37 - angle) * Math.PI / 180;
                double x = point.X - Math.Cos(radian) * r;
                double y = point.Y + Math.Sin(radian) * r;
                return new Point(x, y);
            }
        }
        /// <summary>
        /// 获取箭头右部长直段上点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="r"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Point GetPoint3(Point point, double r, double angle)
        {
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double radian = (53 + angle) * Math.PI / 180;
                double x = point.X + Math.Sin(radian) * r;
                double y = point.Y + Math.Cos(radian) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double radian = (37 - angle) * Math.PI / 180;
                double x = point.X - Math.Sin(radian) * r;
                double y = point.Y + Math.Cos(radian) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double radian = (37 - angle) * Math.PI / 180;
                double x = point.X - Math.Cos(radian) * r;
                double y = point.Y - Math.Sin(radian) * r;
                return new Point(x, y);
            }
            else
            {
                double radian = (37 - angle) * Math.PI / 180;
                double x = point.X + Math.Sin(radian) * r;
                double y = point.Y - Math.Cos(radian) * r;
                return new Point(x, y);
            }
        }
        /// <summary>
        /// 获取箭头右部尖端上点
        /// </summary>
        /// <param name="r"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Point GetPoint4(double r, ref double angle)
        {
            if (_lineEnd.Y < _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double sideRatio = (_lineStart.Y - _lineEnd.Y) / (_lineEnd.X - _lineStart.X);
                angle = Math.Atan(sideRatio) / Math.PI * 180 - 30;
                double radian = angle * Math.PI / 180;
                double x = _lineEnd.X - Math.Cos(radian) * r;
                double y = _lineEnd.Y + Math.Sin(radian) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y >= _lineStart.Y && _lineEnd.X > _lineStart.X)
            {
                double sideRatio = (_lineEnd.Y - _lineStart.Y) / (_lineEnd.X - _lineStart.X);
                angle = 90 - Math.Atan(sideRatio) / Math.PI * 180 - 30;
                double radian = angle * Math.PI / 180;
                double x = _lineEnd.X - Math.Sin(radian) * r;
                double y = _lineEnd.Y - Math.Cos(radian) * r;
                return new Point(x, y);
            }
            else if (_lineEnd.Y > _lineStart.Y && _lineEnd.X <= _lineStart.X)
            {
                double sideRatio = (_lineEnd.Y - _lineStart.Y) / (_lineStart.X - _lineEnd.X);
                angle = Math.Atan(sideRatio) / Math.PI * 180 - 30;
                double radian = angle * Math.PI / 180;
                double x = _lineEnd.X + Math.Cos(radian) * r;
                double y = _lineEnd.Y - Math.Sin(radian) * r;
                return new Point(x, y);
            }
            else
            {
                double sideRatio = (_lineStart.X - _lineEnd.X) / (_lineStart.Y - _lineEnd.Y);
                angle = Math.Atan(sideRatio) / Math.PI * 180 - 30;
                double radian = angle * Math.PI / 180;
                double x = _lineEnd.X + Math.Sin(radian) * r;
                double y = _lineEnd.Y + Math.Cos(radian) * r;
                return new Point(x, y);
            }
        }
        /// <summary>
        /// 获取当前两点范围内，距离第一个点的半径为_radius的点[0, _radius]
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="round1"></param>
        /// <param name="round2"></param>
        private void GetAngleRoundPoints(Point point1, Point point2, out Point round1, out Point round2)
        {
            double length = (point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y);
            if (point2.X > point1.X)
            {
                double xOffset = Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) * _radius * _radius / length);
                double yOffset = Math.Sqrt((point1.Y - point2.Y) * (point1.Y - point2.Y) * _radius * _radius / length);
                double x1 = point1.X + xOffset;
                double x2 = point2.X - xOffset;
                // round1 moves toward point2 and round2 toward point1; equal Y takes the else
                // branch with a zero yOffset.
                if (point2.Y > point1.Y)
                {
                    double y1 = point1.Y + yOffset;
                    round1 = new Point(x1, y1);
                    double y2 = point2.Y - yOffset;
                    round2 = new Point(x2, y2);
                }
                else
                {
                    double y1 = point1.Y - yOffset;
                    round1 = new Point(x1, y1);
                    double y2 = point2.Y + yOffset;
                    round2 = new Point(x2, y2);
                }
            }
            else if (point2.X == point1.X)
            {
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
                double xOffset = Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) * _radius * _radius / length);
                double yOffset = Math.Sqrt((point1.Y - point2.Y) * (point1.Y - point2.Y) * _radius * _radius / length);
                double x1 = point1.X - xOffset;
                double x2 = point2.X + xOffset;
                if (point2.Y > point1.Y)
                {
                    double y1 = point1.Y + yOffset;
                    round1 = new Point(x1, y1);
                    double y2 = point2.Y - yOffset;
                    round2 = new Point(x2, y2);
                }
                else
                {
                    double y1 = point1.Y - yOffset;
                    round1 = new Point(x1, y1);
                    double y2 = point2.Y + yOffset;
                    round2 = new Point(x2, y2);
                }
            }
        }

        #endregion

        #endregion

    }
}
