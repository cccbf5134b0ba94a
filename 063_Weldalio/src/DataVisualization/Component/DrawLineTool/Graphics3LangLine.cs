/*
 * Draws a wave line of three segments through four points. The first two points come from the
 * user. The constructor and a two-point reset derive the third and fourth with 0.618 and 1.618
 * ratios, and dragging the second handle derives them again. The points live both in four private
 * fields and in the inherited KeyPoints list. ReloadKeyPointsList copies the fields into the list
 * and ReSetKeyPoints copies the list back, so edits to the fields are followed by a reload. Draw
 * strokes the segments and optional text marks; Contains hit-tests the same segments with a
 * widened pen.
 */
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 画三浪线
    /// </summary>
    public class Graphics3LangLine : GraphicsBase
    {
        /// <summary>
        /// The four wave points in drawing order: segments run 31→32, 32→33 and 33→34.
        /// </summary>
        private Point _point31;
        private Point _point32;
        private Point _point33;
        private Point _point34;

        /// <summary>
        /// Reused by Contains, which sets their endpoints on every call.
        /// </summary>
        private readonly LineGeometry _g31 = new LineGeometry();
        private readonly LineGeometry _g32 = new LineGeometry();
        private readonly LineGeometry _g33 = new LineGeometry();

        #region IGraphics成员实现

        public override int ID => 58;

        public override string Name => "三浪线";

        #endregion

        #region 构造函数

        /// <summary>
        /// Derives all four points from the first two, then applies the stored Lang3Line defaults.
        /// The parameterless overload passes (0,0) twice, which makes all four points (0,0).
        /// </summary>
        public Graphics3LangLine(Point pt31, Point pt32)
        {
            SetDefaultPoints(pt31, pt32);
            ReloadKeyPointsList();

            //  应用默认属性
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.DashLineType;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.IsShowTextMark;
        }

        public Graphics3LangLine() : this(default, default) { }

        #endregion

        #region IGraphics成员实现

        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.Add(_point31);
            KeyPoints.Add(_point32);
            KeyPoints.Add(_point33);
            KeyPoints.Add(_point34);
        }

        /// <summary>
        /// Accepts only 1, 2 or 4 key points; any other count returns false and leaves the fields
        /// unchanged. With one point only the first is replaced. In cross-period mode the rest are
        /// then pulled back to the last bar's X, unless _point32 has a -1 coordinate. With two
        /// points the wave is derived again. With four the fields are copied, and no reload is
        /// needed because the list already holds them.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count == 1)
            {
                _point31 = KeyPoints[0];
                if (IsCrossPeriodLine && _point32.X != -1 && _point32.Y != -1)
                {
                    var maxX = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);
                    if (_point32.X > maxX)
                    {
                        _point32.X = maxX;
                    }

                    if (_point33.X > maxX)
                    {
                        _point33.X = maxX;
                    }

                    if (_point34.X > maxX)
                    {
                        _point34.X = maxX;
                    }
                }

                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                SetDefaultPoints(KeyPoints[0], KeyPoints[1]);
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 4)
            {
                _point31 = KeyPoints[0];
                _point32 = KeyPoints[1];
                _point33 = KeyPoints[2];
                _point34 = KeyPoints[3];
                return true;
            }
            return false;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Returns early only when none of the four points lies inside the plot area.
            if (!InPlotArea(_point31) && !InPlotArea(_point32) && !InPlotArea(_point33) && !InPlotArea(_point34))
                return;

            var brush = GetBrush();
            var digitInfo = ChartFunction.GetDigit();
            var pen = GetPen();
            // Nudges the second point so the first segment has a nonzero length. This changes the
            // stored field, not just the drawing.
            if (_point31 == _point32)
            {
                _point32 = new Point(_point31.X + 1, _point31.Y + 1);
            }

            drawingContext.DrawLine(pen, _point31, _point32);
            drawingContext.DrawLine(pen, _point32, _point33);
            drawingContext.DrawLine(pen, _point33, _point34);
            // A null IsShowTextMark counts as off, except while key points are being set. The
            // fourth mark passes (34,33), keeping the pattern of the labelled point first and its
            // neighbour second.
            if ((IsShowTextMark != null && IsShowTextMark.Value) || SettingKeyPoints)
            {
                DrawTextMark(drawingContext, 1, brush, digitInfo, _point31, _point32);
                DrawTextMark(drawingContext, 2, brush, digitInfo, _point32, _point33);
                DrawTextMark(drawingContext, 3, brush, digitInfo, _point33, _point34);
                DrawTextMark(drawingContext, 4, brush, digitInfo, _point34, _point33);
            }

            //绘制关键节点标识
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // A first point at (0,0) is taken as not yet placed, matching the parameterless
            // constructor.
            if (_point31.X == 0 && _point31.Y == 0)
                return false;

            if (!InPlotArea(_point31) && !InPlotArea(_point32) && !InPlotArea(_point33) && !InPlotArea(_point34))
                return false;

            _g31.StartPoint = _point31;
            _g31.EndPoint = _point32;

            _g32.StartPoint = _point32;
            _g32.EndPoint = _point33;

            _g33.StartPoint = _point33;
            _g33.EndPoint = _point34;

            //检查线段，反色，扩大测试范围，方便选中
            return
                _g31.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) ||
                _g32.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point) ||
                _g33.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point);
        }

        #endregion

        #region 关键点手柄操作

        public override int HandleCount => 4;

        /// <summary>
        /// Handles 1–4 map to the four points, and any other number maps to the fourth. The same
        /// AnchorPoint instance is updated and returned on every call.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1: AnchorPoint.Point = _point31; break;
                case 2: AnchorPoint.Point = _point32; break;
                case 3: AnchorPoint.Point = _point33; break;
                case 4: AnchorPoint.Point = _point34; break;
                default: AnchorPoint.Point = _point34; break;
            }

            return AnchorPoint;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return handleNumber switch
            {
                1 => Cursors.SizeNWSE,
                2 => Cursors.SizeNWSE,
                3 => Cursors.SizeNWSE,
                4 => Cursors.SizeNWSE,
                _ => HelperFunctions.DefaultCursor,
            };
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The raw mouse point goes through FixMousePoint before it is stored. Handles 1, 3 and
            // 4 move only their own point.
            point = FixMousePoint(point, true);
            switch (handleNumber)
            {
                case 1: _point31 = point; break;
                case 2: _point32 = point; break;
                case 3: _point33 = point; break;
                case 4: _point34 = point; break;
                default: _point34 = point; break;
            }

            #region 调整其它点跟随

            // Example: 31 (100,200) and 32 (150,100) give xOffset 50. Then 33 becomes (200,
            // 100-(-100)*0.618=161.8) and 34 becomes (250, -100*1.618+161.8=0).
            if (handleNumber == 2)//以0.618绘制后续节点
            {
                var minXmax = ChartFunction.GetMouseXByIndex(ChartFunction.GetXAxisCount() - 1);
                var isCandle = ChartFunction.IsCandle();
                var left = ChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Left + 1;
                var right = ChartFunction.Containers.MasterChart.GetPlotAreaData().GetPlotArea().Right - 1;

                //第二个节点相对第一个节点的X偏移
                var xOffset = _point32.X - _point31.X;

                var xValue = _point32.X + xOffset;
                var yValue = _point32.Y - (_point32.Y - _point31.Y) * 0.618;
                // X is clamped inside the plot area inset by 1 on non-candle charts. On candle
                // charts it is clamped only in cross-period mode, to the left edge and the last
                // bar's X. Y is never clamped.
                if (!isCandle)
                {
                    if (xValue < left)
                    {
                        xValue = left;
                    }
                    if (xValue > right)
                    {
                        xValue = right;
                    }
                }
                else if (IsCrossPeriodLine)
                {
                    #region 处理K线图

                    if (xValue < left)
                    {
                        xValue = left;
                    }

                    if (xValue > minXmax)
                    {
                        xValue = minXmax;
                    }
                    #endregion
                }
                _point33 = new Point(xValue, yValue);


                var x34 = xValue + xOffset;
                var y34 = (_point32.Y - _point31.Y) * 1.618 + _point33.Y;

                if (!isCandle)
                {
                    if (x34 < left)
                    {
                        x34 = left;
                    }
                    if (x34 > right)
                    {
                        x34 = right;
                    }
                }
                else if (IsCrossPeriodLine)
                {
                    #region 处理K线图
                    if (x34 < left)
                    {
                        x34 = left;
                    }
                    if (x34 > minXmax)
                    {
                        x34 = minXmax;
                    }
                    #endregion
                }

                _point34 = new Point(x34, y34);
            }

            #endregion

            ReloadKeyPointsList();
        }


        /// <summary>
        /// If CanMove rejects the horizontal shift, nothing moves, not even vertically. Otherwise
        /// all four points shift by the same delta.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            //  跨帧画线增加判断，禁止跨循环最大值
            if (!CanMove(new List<double>() { _point31.X, _point32.X, _point33.X, _point34.X }, deltaX, true))
            {
                return;
            }

            _point31.X += deltaX;
            _point31.Y += deltaY;

            _point32.X += deltaX;
            _point32.Y += deltaY;

            _point33.X += deltaX;
            _point33.Y += deltaY;

            _point34.X += deltaX;
            _point34.Y += deltaY;
            //  重新设置关键点
            ReloadKeyPointsList();
        }
        #endregion

        #region 私有函数

        /// <summary>
        /// Has no clamping, unlike MoveHandleTo, and doesn't reload KeyPoints; callers do that.
        /// Example: 31 (100,200) and 32 (150,100) give 33 (200,161.8). Point 34 is based on pt32.Y:
        /// (250, -100*1.618+100=-61.8).
        /// </summary>
        private void SetDefaultPoints(Point pt31, Point pt32)
        {
            _point31 = pt31;
            _point32 = pt32;

            var xOffset = pt32.X - pt31.X;

            var x33 = pt32.X + xOffset;
            var y33 = pt32.Y - (pt32.Y - pt31.Y) * 0.618;
            _point33 = new Point(x33, y33);

            var x34 = x33 + xOffset;
            var y34 = (pt32.Y - pt31.Y) * 1.618 + pt32.Y;
            _point34 = new Point(x34, y34);
        }

        #endregion
    }
}
