/*
 * Models a three-wave chart line as four points: the caller supplies the first two, and points 3
 * and 4 are derived from them with 0.618 and 1.618 height ratios while stepping right by the X gap
 * between the first two. The four private point fields hold the working shape. ReloadKeyPointsList
 * copies them into the inherited KeyPoints list, and ReSetKeyPoints copies KeyPoints back into the
 * fields or rebuilds them from two points. Draw and Contains both work on the three segments
 * between consecutive points. MoveHandleTo and DragWholeDrawline edit the fields and then reload
 * KeyPoints so the list and the fields agree.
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
    ///   3浪线：Price ID = 58.
    ///   输入两点绘制，依据输入画线形状预设3浪线对应数值点进行绘制
    ///   1.KeyPoints 数据存储格式（4个点）：
    ///         绘制 3浪线点1：KeyPoints[0]   3浪线点1_x值：KeyPoints[0].X,  3浪线点1_y值：KeyPoints[0].Y
    ///         绘制 3浪线点2：KeyPoints[1]   3浪线点2_x值：KeyPoints[1].X,  3浪线点2_y值：KeyPoints[1].Y
    ///         绘制 3浪线点3：KeyPoints[2]   3浪线点3_x值：KeyPoints[2].X,  3浪线点3_y值：KeyPoints[2].Y
    ///         绘制 3浪线点4：KeyPoints[3]   3浪线点4_x值：KeyPoints[3].X,  3浪线点4_y值：KeyPoints[3].Y
    ///   2.对外数据存储格式：
    ///         drawline_3lang_params = { param1=x1.y1, param2=x2.y2, param3=x3.y3, param4=x4.y4}
    ///         parm1对应3浪线点1
    ///         parm2对应3浪线点2
    ///         parm3对应3浪线点3
    ///         parm4对应3浪线点4.
    /// </pre>
    /// </summary>
    public class Graphics3LangLine : GraphicsBase
    {
        #region Fields
        /// <summary>
        /// These fields hold the shape in drawing order. KeyPoints mirrors them only after
        /// ReloadKeyPointsList runs, so code that changes a field has to reload before KeyPoints is
        /// read again.
        /// </summary>
        private Point _point31;
        private Point _point32;
        private Point _point33;
        private Point _point34;
        #endregion Fields

        #region Construct
        /// <summary>
        /// Initializes a new instance of the <see cref="Graphics3LangLine"/> class.
        /// </summary>
        /// <param name="pt31">Point 1.</param>
        /// <param name="pt32">Point 2.</param>
        public Graphics3LangLine(Point pt31, Point pt32)
        {
            // Points 3 and 4 are derived here, so all four fields are set before
            // ReloadKeyPointsList fills KeyPoints. With the parameterless constructor both inputs
            // are (0,0), so the X step and the heights are zero and all four points land on (0,0).
            this.SetDefaultPoints(pt31, pt32);

            this.ReloadKeyPointsList();

            // Style defaults come from the three-wave entry of NewLinePropertyManger and are
            // assigned after the points are built.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.DashLineType;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.Lang3Line.IsShowTextMark;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Graphics3LangLine"/> class.
        /// </summary>
        public Graphics3LangLine()
            : this(new Point(), new Point())
        {
        }
        #endregion Construct

        #region Properties
        /// <summary>
        /// Gets inner LineID
        /// InnerLineID
        /// </summary>
        public override int ID { get; } = 58;

        /// <summary>
        /// Gets inner LineName
        /// 线的名称
        /// </summary>
        public override string Name { get; } = "三浪线";

        /// <summary>
        /// 线段上关键点的数量
        /// 3浪线是4个关键点
        /// </summary>
        public override int HandleCount => 4;
        #endregion Properties

        #region CoreFunction

        /// <summary>
        /// 刷新关键点集合
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            // Clearing first keeps the list at exactly four entries in field order, which
            // ReSetKeyPoints depends on when it finds a count of 4.
            KeyPoints.Clear();

            KeyPoints.Add(this._point31);
            KeyPoints.Add(this._point32);
            KeyPoints.Add(this._point33);
            KeyPoints.Add(this._point34);
        }

        /// <summary>
        /// 广播通知后重新设置关键点
        /// 在经过其他风格线的事件回推后，这里用于重设线段上所有的关键点.
        /// </summary>
        /// <returns>true if success.</returns>
        public override bool ReSetKeyPoints()
        {
            // The KeyPoints count decides how the fields are restored. One point replaces only
            // point 1 and keeps points 2 to 4. Two points rebuild the whole shape. Four points are
            // copied back as they are. Any other count leaves the fields untouched and returns
            // false.
            if (this.KeyPoints.Count == 1)
            { // 1个点,取第一个点
                this._point31 = this.KeyPoints[0];
                // For a cross-period line, points 2 to 4 are pulled left so none lies beyond maxX,
                // the X that GetMouseXByIndex gives for the last X-axis index. Only X is clamped;
                // Y is kept. The clamp is skipped when point 2 has -1 in either X or Y.
                if (this.IsCrossPeriodLine && this._point32.X != -1 && this._point32.Y != -1)
                {
                    var maxX = this.ChartFunction.GetMouseXByIndex(this.ChartFunction.GetXAxisCount() - 1);
                    if (this._point32.X > maxX)
                    {
                        this._point32.X = maxX;
                    }

                    if (this._point33.X > maxX)
                    {
                        this._point33.X = maxX;
                    }

                    if (this._point34.X > maxX)
                    {
                        this._point34.X = maxX;
                    }
                }

                // Grows KeyPoints from one entry back to four so later readers see the full shape.
                this.ReloadKeyPointsList();

                return true;
            }
            else if (this.KeyPoints.Count == 2)
            { // 初始化的时候，会有2个点
                // This derives points 3 and 4 from the two given points, and KeyPoints is then
                // rebuilt to four entries.
                this.SetDefaultPoints(this.KeyPoints[0], this.KeyPoints[1]);
                this.ReloadKeyPointsList();
                return true;
            }
            else if (this.KeyPoints.Count == 4)
            {
                // KeyPoints already holds four entries in field order, so no reload follows.
                this._point31 = this.KeyPoints[0];
                this._point32 = this.KeyPoints[1];
                this._point33 = this.KeyPoints[2];
                this._point34 = this.KeyPoints[3];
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
            // Drawing is skipped only when none of the four points is inside the plot area; if at
            // least one is visible, the whole line is drawn.
            if (!this.InPlotArea(this._point31) && !this.InPlotArea(this._point32) && !this.InPlotArea(this._point33) && !this.InPlotArea(this._point34))
            {
                return;
            }

            var brush = this.GetBrush();
            var sDigit = this.ChartFunction.GetDigit();
            var pen = this.GetPen();
            // Coincident first and second points are separated by one unit in X and Y so the first
            // segment has length. The field itself changes, while KeyPoints keeps the old point
            // until the next reload.
            if (this._point31 == this._point32)
            {
                this._point32 = new Point(this._point31.X + 1, this._point31.Y + 1);
            }

            // Three segments join consecutive points: 1 to 2, 2 to 3 and 3 to 4.
            drawingContext.DrawLine(pen, this._point31, this._point32);
            drawingContext.DrawLine(pen, this._point32, this._point33);
            drawingContext.DrawLine(pen, this._point33, this._point34);

            // Marks are shown when the user setting is true, or while SettingKeyPoints is set even
            // if the setting is false or null. Each mark gets its point number and a neighbouring
            // point. Point 4 has no next point, so it is paired with point 3.
            if ((this.IsShowTextMark.HasValue && this.IsShowTextMark.Value) || this.SettingKeyPoints)
            {
                this.DrawTextMark(drawingContext, 1, brush, sDigit, this._point31, this._point32);
                this.DrawTextMark(drawingContext, 2, brush, sDigit, this._point32, this._point33);
                this.DrawTextMark(drawingContext, 3, brush, sDigit, this._point33, this._point34);
                this.DrawTextMark(drawingContext, 4, brush, sDigit, this._point34, this._point33);
            }

            // The line is flagged as shareable once its own segments are drawn, before base.Draw
            // runs.
            this.Shareable = true;

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 设置线段的默认值点.
        /// </summary>
        /// <param name="pt31">3浪线点1.</param>
        /// <param name="pt32">3浪线点2.</param>
        private void SetDefaultPoints(Point pt31, Point pt32)
        {
            // Points 3 and 4 step right by the X distance from point 1 to point 2. Point 3 comes
            // back from point 2 by 61.8% of the point 1 to point 2 height, and point 4 lies 161.8%
            // of that height beyond point 2. For example, (100,200) and (140,150) give a step of
            // 40 and a height of -50, so point 3 is (180,180.9) and point 4 is (220,69.1). Only
            // the fields change; KeyPoints is not touched.
            this._point31 = pt31;
            this._point32 = pt32;

            var value = pt32.X - pt31.X;
            var x_31 = pt32.X + value;
            var y_32 = pt32.Y - ((pt32.Y - pt31.Y) * 0.618);
            this._point33 = new Point(x_31, y_32);

            var x_32 = x_31 + value;
            var y_31 = ((pt32.Y - pt31.Y) * 1.618) + pt32.Y;
            this._point34 = new Point(x_32, y_31);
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
            if (this._point31.X == 0 && this._point31.Y == 0)
            {
                return false;
            }

            if (!this.InPlotArea(this._point31) && !this.InPlotArea(this._point32) && !this.InPlotArea(this._point33) && !this.InPlotArea(this._point34))
            {
                return false;
            }

            // The three geometry fields are reused and set to the current segments on each call,
            // so no new geometry is created for each mouse test.
            this._g31.StartPoint = this._point31;
            this._g31.EndPoint = this._point32;
            this._g32.StartPoint = this._point32;
            this._g32.EndPoint = this._point33;
            this._g33.StartPoint = this._point33;
            this._g33.EndPoint = this._point34;

            // A segment is hit when the point lies inside a stroke of width LineHitTestWidth drawn
            // along it; the pen serves only for that width. The || operator stops at the first
            // segment that is hit.
            return this._g31.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth), point) ||
                this._g32.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth), point) ||
                this._g33.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Gray1, this.LineHitTestWidth), point);
        }
        /// <summary>
        /// Scratch geometries for Contains. Their start and end points are overwritten before each
        /// use, so they carry nothing from one call to the next.
        /// </summary>
        private LineGeometry _g31 = new LineGeometry();
        private LineGeometry _g32 = new LineGeometry();
        private LineGeometry _g33 = new LineGeometry();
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
            // Handle numbers 1 to 3 select their own point; any other number, including 0 or
            // values above 4, selects point 4. The chosen point is written into AnchorPoint, and
            // that object is returned.
            if (handleNumber == 1)
            {
                this.AnchorPoint.Point = this._point31;
            }
            else if (handleNumber == 2)
            {
                this.AnchorPoint.Point = this._point32;
            }
            else if (handleNumber == 3)
            {
                this.AnchorPoint.Point = this._point33;
            }
            else
            {
                this.AnchorPoint.Point = this._point34;
            }

            return this.AnchorPoint;
        }

        /// <summary>
        /// Gets handle cursor.
        /// </summary>
        /// <param name="handleNumber">1 to 4.</param>
        /// <returns>鼠标点选对应的光标状态值.</returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Handles 1 to 4 share the diagonal resize cursor; any other number gets the default
            // cursor.
            switch (handleNumber)
            {
                case 1:
                case 2:
                case 3:
                case 4:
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

            // Handles 1, 3 and 4 move only their own point, and numbers outside 1 to 3 move point
            // 4. Handle 2 also rebuilds points 3 and 4 below.
            if (handleNumber == 1)
            {
                this._point31 = point;
            }
            else if (handleNumber == 2)
            {
                this._point32 = point;
            }
            else if (handleNumber == 3)
            {
                this._point33 = point;
            }
            else
            {
                this._point34 = point;
            }

            // Dragging point 2 rebuilds points 3 and 4 from points 1 and 2 with the same X step
            // and 0.618 ratio as SetDefaultPoints. The derived X values are clamped as follows. On
            // a non-candle chart they stay within the plot area, shrunk by one unit on each side.
            // On a candle chart they are clamped only for a cross-period line, between the left
            // edge and maxX. A candle chart without cross-period does no clamping, and Y is never
            // clamped.
            if (handleNumber == 2)
            {
                var maxX = this.ChartFunction.GetMouseXByIndex(this.ChartFunction.GetXAxisCount() - 1);
                var isCandleType = this.ChartFunction.IsCandle();
                var leftX = this.ChartFunction.GetPlotArea().Left + 1;
                var rightX = this.ChartFunction.GetPlotArea().Right - 1;

                var value = this._point32.X - this._point31.X;
                var x_31 = this._point32.X + value;
                var y_32 = this._point32.Y - ((this._point32.Y - this._point31.Y) * 0.618);

                if (!isCandleType)
                {
                    if (x_31 < leftX)
                    {
                        x_31 = leftX;
                    }

                    if (x_31 > rightX)
                    {
                        x_31 = rightX;
                    }
                }
                else
                {
                    if (this.IsCrossPeriodLine)
                    {
                        if (x_31 < leftX)
                        {
                            x_31 = leftX;
                        }

                        if (x_31 > maxX)
                        {
                            x_31 = maxX;
                        }
                    }
                }

                this._point33 = new Point(x_31, y_32);

                // Point 4 steps from the clamped X of point 3, so clamping point 3 also shifts
                // point 4. Its Y adds the 1.618 height to point 3's Y, whereas SetDefaultPoints
                // adds it to point 2's Y. With (100,200) and (140,150), point 4 becomes (220,100)
                // here instead of (220,69.1).
                var x_32 = x_31 + value;
                var y_31 = ((this._point32.Y - this._point31.Y) * 1.618) + this._point33.Y;

                // The same clamping rules apply to point 4. For example, on a non-candle chart
                // whose plot area runs from 0 to 200, an X of 220 becomes 199.
                if (!isCandleType)
                {
                    if (x_32 < leftX)
                    {
                        x_32 = leftX;
                    }

                    if (x_32 > rightX)
                    {
                        x_32 = rightX;
                    }
                }
                else
                {
                    if (this.IsCrossPeriodLine)
                    {
                        if (x_32 < leftX)
                        {
                            x_32 = leftX;
                        }

                        if (x_32 > maxX)
                        {
                            x_32 = maxX;
                        }
                    }
                }

                this._point34 = new Point(x_32, y_31);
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
            // CanMove judges from the four X values and deltaX whether the move is allowed. When
            // it refuses, nothing moves, Y included.
            if (!this.CanMove(new List<double> { this._point31.X, this._point32.X, this._point33.X, this._point34.X }, deltaX, true))
            {
                return;
            }

            // Shifting every point by the same offsets keeps the shape, so the derived ratios
            // still hold after a drag.
            this._point31.X += deltaX;
            this._point31.Y += deltaY;
            this._point32.X += deltaX;
            this._point32.Y += deltaY;
            this._point33.X += deltaX;
            this._point33.Y += deltaY;
            this._point34.X += deltaX;
            this._point34.Y += deltaY;

            this.ReloadKeyPointsList();
        }
        #endregion 拖动检测及实现
    }
}
