/*
 * Draws a risk/reward tool on a price chart. The tool is a horizontal entry line from LineStart to
 * LineEnd, plus two levels at BasePrice*(1+Scale) and BasePrice*(1-Scale) taken from the two
 * LineConfigs entries. Each Draw call reads the entry price from LineStart.Y and rebuilds
 * ProfitLossConfigLines as level, entry placeholder, level. It then paints the two shaded zones,
 * the lines and their labels. Dragging handles 3 to 6 writes a new Scale back into LineConfigs,
 * and the next Draw turns that Scale into a snapped price and a screen point.
 */
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 盈亏比画线工具基类
    /// </summary>
    public abstract class GraphicsProfitLossbase : TwoPointGraphicsBase
    {
        public override int HandleCount { get { return 6; } } //有6个关键点可以被移动

        //基准价
        public double BasePrice { get; set; }

        /// <summary>
        /// Label prefix for the first level's row, which sits above its line.
        /// </summary>
        protected string FirstContent { get; set; }
        /// <summary>
        /// Label prefix for the third row, the second level, whose label sits below its line.
        /// </summary>
        protected string SecondContent { get; set; }

        /// <summary>
        /// 止损、入场、止盈配置
        /// </summary>
        protected List<LinePropertyConfig> ProfitLossConfigLines { get; set; } = new System.Collections.Generic.List<LinePropertyConfig>();

        /// <summary>
        /// Only forwards the two points to TwoPointGraphicsBase; LineConfigs are expected to hold
        /// exactly two entries before Draw does anything.
        /// </summary>
        public GraphicsProfitLossbase(Point start, Point end) : base(start, end)
        { }

        /// <summary>
        /// 绘制收益亏损线及收备注
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // With no extension, the tool is skipped when both ends lie on the same outer side of
            // the plot area. With one side extended, it is skipped only when both ends are beyond
            // that side. With both sides extended, it is always drawn.
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (!this.IsExtendLeftLine && !this.IsExtendRightLine)
            {
                if ((LineStart.X < plotArea.Left && LineEnd.X < plotArea.Left) ||
                    (LineStart.X > plotArea.Right && LineEnd.X > plotArea.Right))
                    return;
            }
            else if (this.IsExtendLeftLine && !this.IsExtendRightLine && LineStart.X < plotArea.Left && LineEnd.X < plotArea.Left)
                return;
            else if (!this.IsExtendLeftLine && this.IsExtendRightLine && LineStart.X > plotArea.Right && LineEnd.X > plotArea.Right)
                return;

            // Every later step indexes LineConfigs[0] and [1], so any other count draws nothing
            // (the base Draw is skipped too).
            if (LineConfigs.Count != 2)
                return;

            // The entry price is re-derived from the screen Y on every draw, so vertical scrolling
            // or rescaling keeps the levels relative to the entry.
            this.BasePrice = this.ChartFunction.GetYValueByMouseY(LineStart.Y);
            // Cleared before the rebuild, because UpdateCheckedLineConfigPoint appends three
            // entries per call.
            ProfitLossConfigLines.Clear();
            UpdateCheckedLineConfigPoint();

            double leftX, rightX;
            // Works out the horizontal span, which may be stretched to the plot edges when the
            // line is extended.
            this.GetHorizontalExtendPoint(LineStart, LineEnd, plotArea, out leftX, out rightX);

            DrawProfitLossLines(drawingContext, leftX, rightX);

            //显示关键点
            if (SettingKeyPoints)
            {
                var brush = this.GetBrush();
                // The index labels are offset so "1" sits left of the start point and "2" right of
                // the end point, both slightly below the line.
                GraphicsBase.DrawKeyPointIndex(drawingContext, 1, new Point(LineStart.X - 15, LineStart.Y + 6), brush);
                GraphicsBase.DrawKeyPointIndex(drawingContext, 2, new Point(LineEnd.X + 5, LineEnd.Y + 6), brush);
            }
            VertifyShareable(LineStart, LineEnd);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return base.IsMultiHorizonLineContains(point);
        }

        #region 拖动关键点

        /// <summary>
        /// 重写
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Handles 1 and 2 are the line ends; 3 and 4 are the left ends of the two levels; 5
            // and 6 are the right ends of the two levels at LineEnd.X. Any number above 5 falls
            // into the last branch and behaves as handle 6.
            if (handleNumber == 1)
            {
                AnchorPoint.Point = LineStart;
                AnchorPoint.IsKeyPoint = true;
            }
            else if (handleNumber == 2)
            {
                AnchorPoint.Point = LineEnd;
                AnchorPoint.IsKeyPoint = true;
            }
            else if (handleNumber == 3)
            {
                if (LineConfigs[0].IsChecked)
                    AnchorPoint.Point = LineConfigs[0].FirstPoint;
                else
                    AnchorPoint.Point = new Point(-1, -1);
                AnchorPoint.IsKeyPoint = false;
            }
            else if (handleNumber == 4)
            {
                if (LineConfigs[1].IsChecked)
                    AnchorPoint.Point = LineConfigs[1].FirstPoint;
                else
                    AnchorPoint.Point = new Point(-1, -1);
                AnchorPoint.IsKeyPoint = false;
            }
            else if (handleNumber == 5)
            {
                if (LineConfigs[0].IsChecked)
                    AnchorPoint.Point = new Point(LineEnd.X, LineConfigs[0].FirstPoint.Y);
                else
                    AnchorPoint.Point = new Point(-1, -1);
                AnchorPoint.IsKeyPoint = false;
            }
            else
            {
                if (LineConfigs[1].IsChecked)
                    AnchorPoint.Point = new Point(LineEnd.X, LineConfigs[1].FirstPoint.Y);
                else
                    AnchorPoint.Point = new Point(-1, -1);
                AnchorPoint.IsKeyPoint = false;
            }

            return AnchorPoint;
        }

        /// <summary>
        /// 重写
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // All six handles share the diagonal resize cursor; numbers outside 1 to 6 get the
            // default cursor.
            if (handleNumber >= 1 && handleNumber <= 6)
                return Cursors.SizeNWSE;
            else
                return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// 画线工具设置关键点，目前是由外部调用的
        /// 返回值：
        /// true：成功
        /// false：失败（可能是关键点个数不正确）
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            // With one key point, the start is reset from it, and in cross-period mode the end is
            // re-snapped by FixMousePoint. The snap is skipped when either coordinate of the end
            // is -1.
            if (KeyPoints.Count == 1) //跨周期画线
            {
                //如果只有一个点，起始点重新设定，结束点放到当前鼠标位置
                this._lineStart = KeyPoints[0];
                if (this.IsCrossPeriodLine)
                {
                    if (_lineEnd.X != -1 && _lineEnd.Y != -1)
                        _lineEnd = FixMousePoint(_lineEnd);
                } 
                ReloadKeyPointsList();
                return true;
            }
            else if (KeyPoints.Count == 2)
            {
                //起始点选择第一个关键点
                this._lineStart = KeyPoints[0];
                //结束点选择第2个关键点
                //在横向上与起始点保持平齐
                this._lineEnd = new Point(KeyPoints[1].X, KeyPoints[0].Y);
                // With two key points, the end takes only the second point's X and reuses the
                // first point's Y, so the entry line stays horizontal. This branch does not call
                // ReloadKeyPointsList.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 重写
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            point = FixMousePoint(point);

            // One bar's width is the minimum horizontal gap kept between start and end.
            double step = GetSingleKLineSpace();

            switch (handleNumber)
            {
                case 1:
                case 3:
                case 4:
                    // Handles 1, 3 and 4 move only the start's X; its Y stays fixed. Example: with
                    // step 10 and LineEnd.X 200, a drag to X 195 is pushed to 190. A drag exactly
                    // onto LineEnd.X also goes to the left side.
                    if (Math.Abs(point.X - LineEnd.X) < step)
                    {
                        if (point.X > LineEnd.X)
                            point = new Point(LineEnd.X + step, point.Y);
                        else
                            point = new Point(LineEnd.X - step, point.Y);
                    }

                    LineStart = new Point(point.X, LineStart.Y);
                    break;
                case 2:
                case 5:
                case 6:
                    // Handles 2, 5 and 6 move only the end's X. A drag exactly onto LineStart.X is
                    // pushed to the right, to LineStart.X + step.
                    if (Math.Abs(point.X - LineStart.X) < step)
                    {
                        if (point.X >= LineStart.X)
                            point = new Point(LineStart.X + step, point.Y);
                        else
                            point = new Point(LineStart.X - step, point.Y);
                    }

                    LineEnd = new Point(point.X, LineEnd.Y);
                    break;
                default:
                    break;
            }

            // The level handles also set a new Scale from the mouse Y, using the point after the X
            // clamp. Handles 3 and 5 drive the first level; 4 and 6 drive the second.
            if (handleNumber == 3)
                UpdateLineConfigValue(0, point);
            else if (handleNumber == 4)
                UpdateLineConfigValue(1, point);
            else if (handleNumber == 5)
                UpdateLineConfigValue(0, point);
            else if (handleNumber == 6)
                UpdateLineConfigValue(1, point);

            ReloadKeyPointsList();
        }
        #endregion 拖动关键点

        /// <summary>
        /// 更新画线对象
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            // Index 0 is snapped to the price step with the true flag and index 1 with the false
            // flag. Each config's FirstPoint and Price are written back into LineConfigs before a
            // copy is added to ProfitLossConfigLines.
            int i = 0;
            foreach (LinePropertyConfig cfg in LineConfigs)
            {
                // Example: base 100 with Scale 0.05 gives 105 for index 0, before snapping to the
                // price step.
                double price = BasePrice * (1 + cfg.Scale);
                double step = ChartFunction.GetPriceStep();
                if (i == 0)
                {
                    price = DrawlineUtil.GetNearestPrice(price, step, true);
                }
                else
                {
                    price = DrawlineUtil.GetNearestPrice(price, step, false);
                }

                // For the second config, an invisible entry row is inserted first, so the list
                // order is first level, entry, second level. DrawBackground and
                // DrawProfitLossLines rely on this order through indices 0, 1 and 2.
                if (i == 1)
                {
                    // 占位，不显示
                    ProfitLossConfigLines.Add(new LinePropertyConfig()
                    {
                        Index = 0,
                        Brushkey = LineBrushKey,
                        IsChecked = true,
                        Scale = 0,
                        FirstPoint = this._lineStart,
                        Opacity = 0,
                    });

                    // Recomputes the second level below the entry and snaps it the same way.
                    // Example: base 100 and Scale 0.05 give a price of 95 before snapping.
                    price = DrawlineUtil.GetNearestPrice(BasePrice * (1 - cfg.Scale), step, false);
                }

                // The snapped price is turned back into a screen Y at the start's X, so the level
                // lines start where the entry line starts.
                double p = ChartFunction.GetMouseYbyYValue(price);
                Point fPoint = new Point(LineStart.X, p);
                cfg.FirstPoint = fPoint;
                cfg.Price = price;

                ProfitLossConfigLines.Add(new LinePropertyConfig()
                {
                    Index = cfg.Index,
                    Scale = (price - BasePrice) / BasePrice,
                    Brushkey = cfg.Brushkey,
                    IsChecked = cfg.IsChecked,
                    FirstPoint = cfg.FirstPoint,
                    Opacity = cfg.Opacity,
                    Price = cfg.Price,
                    Content = cfg.Content
                });
                i++;
            }
        }

        /// <summary>
        /// Fills the band between row i and row 1, the entry placeholder, across the drawn span.
        /// Rect accepts the two corners in either vertical order.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext, int i, double leftX, double rightX)
        {
            if (ProfitLossConfigLines[i].IsChecked)
            {
                // This rectangle uses the level's own brush and opacity; an unchecked level gets
                // no fill.
                var lRg = new Rect(new Point(leftX, ProfitLossConfigLines[i].FirstPoint.Y), new Point(rightX, ProfitLossConfigLines[1].FirstPoint.Y));
                var brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(ProfitLossConfigLines[i].Brushkey, ProfitLossConfigLines[i].Opacity);
                drawingContext.DrawRectangle(brush, null, lRg);
            }
        }

        private void DrawProfitLossLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            var thickPen = this.GetPen(); 
            var digit = ChartFunction.GetDigit();

            // Rows 0 and 2 get the two zones; row 1 is the entry and has no zone of its own.
            DrawBackground(drawingContext, 0, leftX, rightX);
            DrawBackground(drawingContext, 2, leftX, rightX);

            // The counter i follows the position in ProfitLossConfigLines, including unchecked
            // rows, so it always identifies first level, entry or second level.
            int i = 0;

            foreach (var config in ProfitLossConfigLines)
            {
                if (config != null && config.IsChecked)
                {
                    // Despite its name, tmpRightPoint is the left end of the row's line.
                    var tmpRightPoint = new Point(leftX, config.FirstPoint.Y);
                    var rightPoint = new Point(rightX, config.FirstPoint.Y);

                    // 画线
                    drawingContext.DrawLine(thickPen, tmpRightPoint, rightPoint);

                    if (IsShowTextMark.HasValue && IsShowTextMark.Value)
                    {
                        // 绘制备注文字（标签）
                        // 字体颜色，是画线对象的颜色
                        var brush = Weldalio.UI.Theme.Brushes[config.Brushkey];

                        // 盈亏金额
                        var betPrice = config.Price - BasePrice;
                        // For the tool whose ID is 107, the sign of the difference is flipped, so
                        // both tool variants share this labelling code.
                        if (this.ID == 107)
                        {
                            betPrice *= -1;
                        }

                        // Label format: prefix, price, difference from entry, and that difference
                        // as a percentage with two decimals. Example: price 105 and base 100 give
                        // 5.00 and 5.00. Row 1 is then overwritten with the entry price and a
                        // fixed ratio text, and row 2 with the SecondContent prefix.
                        var content = FirstContent + ":" + config.Price.ToString(digit) + "(" + betPrice.ToString(digit) + ", " + (betPrice / BasePrice * 100).ToString("F2") + "%";
                        if (i == 1)
                        {
                            content = "开仓:" + BasePrice.ToString(digit) + ",风险回报比:1.00";
                        }
                        if (i == 2)
                            content = SecondContent + ":" + config.Price.ToString(digit) + "(" + betPrice.ToString(digit) + ", " + (betPrice / BasePrice * 100).ToString("F2") + "%";

                        var formattedText = Weldalio.DataVisualization.Interface.ChartHelpers.GetFormattedText(content, Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], Weldalio.UI.Theme.Fonts[Weldalio.UI.FontKeys.Smallest]);
                        // Centres the label over the line's midpoint; the 4 pixels of padding on
                        // each side are matched by the +8 width of the background rectangle below.
                        double centerX = tmpRightPoint.X + ((rightPoint.X - tmpRightPoint.X) / 2) - formattedText.Width / 2 - 4;
                        // By default the label sits above its line; row 1 is centred on its line
                        // and row 2 sits 5 pixels below it.
                        double centerY = rightPoint.Y - formattedText.Height - 11;
                        if (i == 1)
                        {
                            centerY = rightPoint.Y - formattedText.Height / 2 - 5;
                        }
                        if (i == 2)
                        {
                            centerY = rightPoint.Y + 5;
                        }
                        var centerRect = new Rect(new Point(centerX, centerY), new Size(formattedText.Width + 8, formattedText.Height+6));
                        drawingContext.DrawRoundedRectangle(brush, null, centerRect, 3, 3);

                        var centerPoint = new Point(centerRect.X + 4, centerRect.Y+3);
                        drawingContext.DrawText(formattedText, centerPoint);
                    }
                }
                i++;
            }
        }

        private void UpdateLineConfigValue(int i, Point point)
        {
            // Does nothing unless exactly two configs exist, matching the guard in Draw.
            if (LineConfigs == null || LineConfigs.Count != 2)
                return;

            // Only Scale really drives the next draw; UpdateCheckedLineConfigPoint recomputes
            // FirstPoint from the snapped price, so the dragged Y is snapped to the price step.
            LineConfigs[i].FirstPoint = point;

            var price = ChartFunction.GetYValueByMouseY(point.Y);
            if (i == 0)
            {
                // The first level measures distance above the entry and the second distance below,
                // each clamped at 0. Example: base 100 and a drag to 110 gives 0.1 for index 0. A
                // drag to 90 gives 0 for index 0 but 0.1 for index 1.
                LineConfigs[i].Scale = price - BasePrice < 0 ? 0 : (price - BasePrice) / BasePrice;
            }
            else
            {
                LineConfigs[i].Scale = BasePrice - price < 0 ? 0 : (BasePrice - price) / BasePrice;
            }
        }
    }
}
