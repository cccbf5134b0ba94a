/*
 * Models a five-wave chart line as six points: the caller supplies the first two, and points 3 to
 * 6 are derived from them with 0.618, 1.618 and 0.236 ratios while stepping right by the X gap
 * between the first two. The six private point fields hold the working shape. ReloadKeyPointsList
 * copies them into the inherited KeyPoints list, and ReSetKeyPoints copies them back or rebuilds
 * them from two points. Draw and Contains both work on the five segments between consecutive
 * points. MoveHandleTo and DragWholeDrawline change the fields and then reload KeyPoints so the
 * list and the fields agree.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Models;
using Weldalio.DrawLineLib.Util;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// <pre>
    ///   5浪线：Price ID = 57.
    ///   输入两点绘制，依据输入画线形状预设5浪线对应数值点进行绘制
    ///   1.KeyPoints 数据存储格式（6个点）：
    ///         绘制 5浪线点1：KeyPoints[0]   5浪线点1_x值：KeyPoints[0].X,  5浪线点1_y值：KeyPoints[0].Y
    ///         绘制 5浪线点2：KeyPoints[1]   5浪线点2_x值：KeyPoints[1].X,  5浪线点2_y值：KeyPoints[1].Y
    ///         绘制 5浪线点3：KeyPoints[2]   5浪线点3_x值：KeyPoints[2].X,  5浪线点3_y值：KeyPoints[2].Y
    ///         绘制 5浪线点4：KeyPoints[3]   5浪线点4_x值：KeyPoints[3].X,  5浪线点4_y值：KeyPoints[3].Y
    ///         绘制 5浪线点5：KeyPoints[4]   5浪线点5_x值：KeyPoints[4].X,  5浪线点5_y值：KeyPoints[4].Y
    ///         绘制 5浪线点6：KeyPoints[5]   5浪线点6_x值：KeyPoints[5].X,  5浪线点6_y值：KeyPoints[5].Y
    ///   2.对外数据存储格式：
    ///         drawline_5lang_params = { param1=x1.y1, param2=x2.y2, param3=x3.y3, param4=x4.y4, param5=x5.y5, param6=x6.y6 }
    ///         parm1对应5浪线点1
    ///         parm2对应5浪线点2
    ///         parm3对应5浪线点3
    ///         parm4对应5浪线点4
    ///         parm5对应5浪线点5
    ///         parm6对应5浪线点6.
    /// </pre>
    /// </summary>
    public class Graphics5LangLine : GraphicsBase
    {
        #region Fields
        /// <summary>
        /// These fields hold the six points in drawing order. KeyPoints reflects them only after
        /// ReloadKeyPointsList, so a change to a field needs a reload before KeyPoints is used
        /// again.
        /// </summary>
        private Point _point51;
        private Point _point52;
        private Point _point53;
        private Point _point54;
        private Point _point55;
        private Point _point56;
        #endregion Fields

        #region Construct
        /// <summary>
        /// Initializes a new instance of the <see cref="Graphics5LangLine"/> class.
        /// </summary>
        /// <param name="pt51">Point 1.</param>
        /// <param name="pt52">Point 2.</param>
        public Graphics5LangLine(Point pt51, Point pt52)
        {
            // Points 3 to 6 are derived before KeyPoints is filled, so the list starts with six
            // entries. With the parameterless constructor both inputs are (0,0), the step and
            // heights are zero, and all six points land on (0,0).
            this.SetDefaultPoints(pt51, pt52);

            this.ReloadKeyPointsList();

            // Style defaults come from the five-wave entry of NewLinePropertyManger and are
            // assigned after the points are built.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang5Line.IsShowTextMark;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Graphics5LangLine"/> class.
        /// </summary>
        public Graphics5LangLine()
            : this(new Point(), new Point())
        {
        }
        #endregion Construct

        #region Properties
        /// <summary>
        /// Gets inner LineID
        /// InnerLineID
        /// </summary>
        public override int ID { get; } = 57;

        /// <summary>
        /// Gets inner LineName
        /// 线的名称
        /// </summary>
        public override string Name { get; } = "五浪线";

        /// <summary>
        /// 线段上关键点的数量
        /// 5浪线是6个关键点
        /// </summary>
        public override int HandleCount => 6;
        #endregion Properties

        #region CoreFunction
        /// <summary>
        /// 刷新关键点集合
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            // Clearing first keeps exactly six entries in field order, which the count-of-6 branch
            // of ReSetKeyPoints depends on.
            KeyPoints.Clear();

            KeyPoints.Add(this._point51);
            KeyPoints.Add(this._point52);
            KeyPoints.Add(this._point53);
            KeyPoints.Add(this._point54);
            KeyPoints.Add(this._point55);
            KeyPoints.Add(this._point56);
        }

        /// <summary>
        /// 广播通知后重新设置关键点
        /// 在经过其他风格线的事件回推后，这里用于重设线段上所有的关键点.
        /// </summary>
        /// <returns>true if success.</returns>
        public override bool ReSetKeyPoints()
        {
            // The KeyPoints count decides how the fields are restored. One point replaces only
            // point 1 and keeps points 2 to 6. Two points rebuild the whole shape. Six points are
            // copied back as they are. Any other count, such as 4, leaves the fields as they were
            // and returns false.
            if (this.KeyPoints.Count == 1)
            { // 1个点,取第一个点
                this._point51 = this.KeyPoints[0];
                // For a cross-period line, points 2 to 6 are pulled left so none lies beyond maxX,
                // the X that GetMouseXByIndex gives for the last X-axis index. Only X changes. The
                // clamp is skipped when point 2 has -1 in X or Y.
                if (this.IsCrossPeriodLine && this._point52.X != -1 && this._point52.Y != -1)
                {
                    var maxX = this.ChartFunction.GetMouseXByIndex(this.ChartFunction.GetXAxisCount() - 1);
                    if (this._point52.X > maxX)
                    {
                        this._point52.X = maxX;
                    }

                    if (this._point53.X > maxX)
                    {
                        this._point53.X = maxX;
                    }

                    if (this._point54.X > maxX)
                    {
                        this._point54.X = maxX;
                    }

                    if (this._point55.X > maxX)
                    {
                        this._point55.X = maxX;
                    }

                    if (this._point56.X > maxX)
                    {
                        this._point56.X = maxX;
                    }
                }

                // Grows KeyPoints from one entry back to six.
                this.ReloadKeyPointsList();

                return true;
            }
            else if (this.KeyPoints.Count == 2)
            { // 初始化的时候，会有2个点
                // This derives points 3 to 6 from the two given points, then reloads KeyPoints to
                // hold all six.
                this.SetDefaultPoints(this.KeyPoints[0], this.KeyPoints[1]);
                this.ReloadKeyPointsList();
                return true;
            }
            else if (this.KeyPoints.Count == 6)
            {
                // KeyPoints already holds six entries in field order, so no reload is needed.
                this._point51 = this.KeyPoints[0];
                this._point52 = this.KeyPoints[1];
                this._point53 = this.KeyPoints[2];
                this._point54 = this.KeyPoints[3];
                this._point55 = this.KeyPoints[4];
                this._point56 = this.KeyPoints[5];
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 按照画线数据画线.
        /// </summary>
        /// <param name="drawingContext">用于线段绘制的上下文,类型为DrawingContext.</param>
        public override void Draw(DrawingContext drawingContext)
        {
            // Drawing is skipped only when all six points are outside the plot area; one visible
            // point is enough to draw the whole line.
            if (!this.InPlotArea(this._point51) && !this.InPlotArea(this._point52) && !this.InPlotArea(this._point53) && !this.InPlotArea(this._point54) && !this.InPlotArea(this._point55) && !this.InPlotArea(this._point56))
            {
                return;
            }

            var pen = this.GetPen();
            var brush = this.GetBrush();
            var sDigit = this.ChartFunction.GetDigit();
            // Coincident first and second points are separated by one unit in X and Y so the first
            // segment has length. Only the field changes; KeyPoints keeps the old point until the
            // next reload.
            if (this._point51 == this._point52)
            {
                this._point52 = new Point(this._point51.X + 1, this._point51.Y + 1);
            }

            // Five segments join consecutive points, from 1 to 2 through 5 to 6.
            drawingContext.DrawLine(pen, this._point51, this._point52);
            drawingContext.DrawLine(pen, this._point52, this._point53);
            drawingContext.DrawLine(pen, this._point53, this._point54);
            drawingContext.DrawLine(pen, this._point54, this._point55);
            drawingContext.DrawLine(pen, this._point55, this._point56);
            // Marks are shown when the user setting is true, or while SettingKeyPoints is set
            // regardless of that setting. Each mark gets its point number and the next point.
            // Point 6 has no next point, so it is paired with point 5.
            if ((this.IsShowTextMark.HasValue && this.IsShowTextMark.Value) || this.SettingKeyPoints)
            {
                this.DrawTextMark(drawingContext, 1, brush, sDigit, this._point51, this._point52);
                this.DrawTextMark(drawingContext, 2, brush, sDigit, this._point52, this._point53);
                this.DrawTextMark(drawingContext, 3, brush, sDigit, this._point53, this._point54);
                this.DrawTextMark(drawingContext, 4, brush, sDigit, this._point54, this._point55);
                this.DrawTextMark(drawingContext, 5, brush, sDigit, this._point55, this._point56);
                this.DrawTextMark(drawingContext, 6, brush, sDigit, this._point56, this._point55);
            }

            // The line is flagged as shareable after its segments are drawn, before base.Draw
            // runs.
            this.Shareable = true;

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 设置线段的默认值点.
        /// </summary>
        /// <param name="pt51">5浪线点1.</param>
        /// <param name="pt52">5浪线点2.</param>
        private void SetDefaultPoints(Point pt51, Point pt52)
        {
            // Points 1 and 2 are stored as given. The derived points below depend only on these
            // two arguments, not on earlier field values.
            this._point51 = pt51;
            this._point52 = pt52;

            // Each new point steps right by the X distance from point 1 to point 2. Points 3 and 4
            // follow the same rules as the three-wave line. Point 5 comes back from point 4 by
            // 23.6% of the point 3 to point 4 height, and point 6 lies 61.8% of that height beyond
            // point 5. For example, (100,200) and (140,150) give (180,180.9), (220,69.1),
            // (260,95.48) and (300,26.39). Only the fields change; KeyPoints is not touched.
            var value = pt52.X - pt51.X;
            var x_51 = pt52.X + value;
            var y_52 = pt52.Y - ((pt52.Y - pt51.Y) * 0.618);
            this._point53 = new Point(x_51, y_52);

            var x_52 = x_51 + value;
            var y_51 = ((pt52.Y - pt51.Y) * 1.618) + pt52.Y;
            this._point54 = new Point(x_52, y_51);

            var x_53 = x_52 + value;
            var y_54 = y_51 - ((y_51 - y_52) * 0.236);
            this._point55 = new Point(x_53, y_54);

            var x_54 = x_53 + value;
            var y_53 = ((y_51 - y_52) * 0.618) + y_54;
            this._point56 = new Point(x_54, y_53);
        }
        #endregion CoreFunction

        #region  数据特征检测

        /// <summary>
        /// 画线的 击中区域 检测.
        /// 来到这里用点坐标去判断，就已经不需要点数据信息了
        /// </summary>
        /// <param name="point">项目中的点数据是Point类型,通过mouse事件获取的数据类型是Point类型.</param>
        /// <returns>true if success.</returns>
        public override bool Contains(Point point)
        {
            // A first point at exactly (0,0), as the parameterless constructor leaves it, is
            // treated as not yet placed, and this check returns false for it.
            if (this._point51.X == 0 && this._point51.Y == 0)
            {
                return false;
            }

            // As in Draw, the hit test is skipped when no point is inside the plot area.
            if (!this.InPlotArea(this._point51) && !this.InPlotArea(this._point52) && !this.InPlotArea(this._point53) && !this.InPlotArea(this._point54) && !this.InPlotArea(this._point55) && !this.InPlotArea(this._point56))
            {
                return false;
            }

            // The five geometry fields are reused and set to the current segments on each call, so
            // no new geometry is created for each mouse test.
            this._g51.StartPoint = this._point51;
            this._g51.EndPoint = this._point52;
            this._g52.StartPoint = this._point52;
            this._g52.EndPoint = this._point53;
            this._g53.StartPoint = this._point53;
            this._g53.EndPoint = this._point54;
            this._g54.StartPoint = this._point54;
            this._g54.EndPoint = this._point55;
            this._g55.StartPoint = this._point55;
            this._g55.EndPoint = this._point56;

            // A segment is hit when the point lies inside a stroke of width LineHitTestWidth along
            // it; the pen serves only for that width. The || chain stops at the first segment that
            // is hit, testing from segment 1 to 2 onward.
            return this._g51.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth), point) ||
                this._g52.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth), point) ||
                this._g53.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth), point) ||
                this._g54.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth), point) ||
                this._g55.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth), point);
        }

        /// <summary>
        /// Scratch geometries for Contains, one per segment. Their points are overwritten before
        /// each use, so nothing carries over between calls.
        /// </summary>
        private LineGeometry _g51 = new LineGeometry();
        private LineGeometry _g52 = new LineGeometry();

        private LineGeometry _g53 = new LineGeometry();

        private LineGeometry _g54 = new LineGeometry();

        private LineGeometry _g55 = new LineGeometry();
        #endregion  点选/框选 检测

        #region  拖动检测及实现
        /// <summary>
        /// 获取指定句柄点位置
        /// 获取指定的点数据用于判断是否处于画线选中状态.
        /// </summary>
        /// <param name="handleNumber">1: first point in collection 2: second point...a: tenth point in collection.</param>
        /// <returns>返回点数据List集合.</returns>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Handle numbers 1 to 5 select their own point; any other number, including 0 or
            // values above 6, selects point 6. The point is written into AnchorPoint, and that
            // object is returned.
            if (handleNumber == 1)
            {
                this.AnchorPoint.Point = this._point51;
            }
            else if (handleNumber == 2)
            {
                this.AnchorPoint.Point = this._point52;
            }
            else if (handleNumber == 3)
            {
                this.AnchorPoint.Point = this._point53;
            }
            else if (handleNumber == 4)
            {
                this.AnchorPoint.Point = this._point54;
            }
            else if (handleNumber == 5)
            {
                this.AnchorPoint.Point = this._point55;
            }
            else
            {
                this.AnchorPoint.Point = this._point56;
            }

            return this.AnchorPoint;
        }

        /// <summary>
        /// Gets handle cursor.
        /// </summary>
        /// <param name="handleNumber">1 to 6.</param>
        /// <returns>鼠标点选对应的光标状态值.</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Handles 1 to 6 share the diagonal resize cursor; any other number gets the default
            // cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    return Cursors.SizeNWSE;
            }

            return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// 鼠标拖拽——绘制状态
        /// 拖拽手柄点到位置,拖拽第二点时重新计算后续各点.
        /// </summary>
        /// <param name="point">鼠标拖拽到面板的数值点.</param>
        /// <param name="handleNumber">鼠标命中的画线的关键点,只有是第二点命中的时候,执行下面的逻辑操作.</param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The mouse point is passed through FixMousePoint first, and the adjusted result is
            // what gets stored.
            point = this.FixMousePoint(point, true);

            // Handles 1 and 3 to 6 move only their own point, and numbers outside 1 to 5 move
            // point 6. Handle 2 also rebuilds points 3 to 6 below.
            if (handleNumber == 1)
            {
                this._point51 = point;
            }
            else if (handleNumber == 2)
            {
                this._point52 = point;
            }
            else if (handleNumber == 3)
            {
                this._point53 = point;
            }
            else if (handleNumber == 4)
            {
                this._point54 = point;
            }
            else if (handleNumber == 5)
            {
                this._point55 = point;
            }
            else
            {
                this._point56 = point;
            }

            // Dragging point 2 rebuilds points 3 to 6, each stepping right by the point 1 to point
            // 2 X gap. Each derived X is clamped as follows. On a non-candle chart it stays within
            // the plot area, shrunk by one unit per side. On a candle chart it is clamped only for
            // a cross-period line, between the left edge and maxX. A candle chart without
            // cross-period is left unclamped, and no Y is clamped.
            if (handleNumber == 2)
            {
                var maxX = this.ChartFunction.GetMouseXByIndex(this.ChartFunction.GetXAxisCount() - 1);
                var isCandleType = this.ChartFunction.IsCandle();
                var leftX = this.ChartFunction.GetPlotArea().Left + 1;
                var rightX = this.ChartFunction.GetPlotArea().Right - 1;

                var value = this._point52.X - this._point51.X;
                var x_51 = this._point52.X + value;
                var y_52 = this._point52.Y - ((this._point52.Y - this._point51.Y) * 0.618);

                if (!isCandleType)
                {
                    if (x_51 < leftX)
                    {
                        x_51 = leftX;
                    }

                    if (x_51 > rightX)
                    {
                        x_51 = rightX;
                    }
                }
                else
                {
                    if (this.IsCrossPeriodLine)
                    {
                        if (x_51 < leftX)
                        {
                            x_51 = leftX;
                        }

                        if (x_51 > maxX)
                        {
                            x_51 = maxX;
                        }
                    }
                }

                this._point53 = new Point(x_51, y_52);

                // Point 4 steps from the clamped X of point 3, so a clamp on point 3 shifts points
                // 4 to 6 too. Its Y adds the 1.618 height to point 3's Y, whereas SetDefaultPoints
                // adds it to point 2's Y. With (100,200) and (140,150), point 3 is (180,180.9) and
                // point 4 is (220,100).
                var x_52 = x_51 + value;
                var y_51 = ((this._point52.Y - this._point51.Y) * 1.618) + this._point53.Y;

                if (!isCandleType)
                {
                    if (x_52 < leftX)
                    {
                        x_52 = leftX;
                    }

                    if (x_52 > rightX)
                    {
                        x_52 = rightX;
                    }
                }
                else
                {
                    if (this.IsCrossPeriodLine)
                    {
                        if (x_52 < leftX)
                        {
                            x_52 = leftX;
                        }

                        if (x_52 > maxX)
                        {
                            x_52 = maxX;
                        }
                    }
                }

                this._point54 = new Point(x_52, y_51);

                // Point 5 comes back from point 4 by 23.6% of the point 3 to point 4 height,
                // measured from the values rebuilt here. Continuing the example, that height is
                // 100 - 180.9 = -80.9, so point 5 is (260,119.09).
                var x_53 = x_52 + value;
                var y_55 = y_51 - ((y_51 - y_52) * 0.236);

                // The clamps compound along the chain. On a non-candle chart with a plot area from
                // 0 to 250, point 5 at X 260 becomes 249. Point 6 then starts from 249 + 40 = 289
                // and is also clamped to 249, so both end on the same X.
                if (!isCandleType)
                {
                    if (x_53 < leftX)
                    {
                        x_53 = leftX;
                    }

                    if (x_53 > rightX)
                    {
                        x_53 = rightX;
                    }
                }
                else
                {
                    if (this.IsCrossPeriodLine)
                    {
                        if (x_53 < leftX)
                        {
                            x_53 = leftX;
                        }

                        if (x_53 > maxX)
                        {
                            x_53 = maxX;
                        }
                    }
                }

                this._point55 = new Point(x_53, y_55);

                var x_54 = x_53 + value;
                // Point 6 lies 61.8% of the point 3 to point 4 height beyond point 5. In the
                // example that gives -80.9 * 0.618 + 119.09, so point 6 is (300,69.1) before
                // clamping.
                var y_56 = ((y_51 - y_52) * 0.618) + y_55;

                if (!isCandleType)
                {
                    if (x_54 < leftX)
                    {
                        x_54 = leftX;
                    }

                    if (x_54 > rightX)
                    {
                        x_54 = rightX;
                    }
                }
                else
                {
                    if (this.IsCrossPeriodLine)
                    {
                        if (x_54 < leftX)
                        {
                            x_54 = leftX;
                        }

                        if (x_54 > maxX)
                        {
                            x_54 = maxX;
                        }
                    }
                }

                this._point56 = new Point(x_54, y_56);
            }

            // Reloads KeyPoints so it matches whichever fields changed above.
            this.ReloadKeyPointsList();
        }

        /// <summary>
        /// 选中时鼠标拖动画线.
        /// </summary>
        /// <param name="deltaX">与上一个关键点的X差值.</param>
        /// <param name="deltaY">与上一个关键点的Y差值.</param>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            // CanMove judges from the six X values and deltaX whether the move is allowed. When it
            // refuses, nothing moves, Y included.
            if (!this.CanMove(new List<double> { this._point51.X, this._point52.X, this._point53.X, this._point54.X, this._point55.X, this._point56.X }, deltaX, true))
            {
                return;
            }

            // Shifting every point by the same offsets keeps the shape and its ratios intact.
            this._point51.X += deltaX;
            this._point51.Y += deltaY;
            this._point52.X += deltaX;
            this._point52.Y += deltaY;
            this._point53.X += deltaX;
            this._point53.Y += deltaY;
            this._point54.X += deltaX;
            this._point54.Y += deltaY;
            this._point55.X += deltaX;
            this._point55.Y += deltaY;
            this._point56.X += deltaX;
            this._point56.Y += deltaY;

            this.ReloadKeyPointsList();
        }
        #endregion 拖动检测及实现
    }
}
