/*
 * Draws a set of horizontal level lines set by two anchor points on a price chart. Each checked
 * level config gets a price equal to the base price plus or minus the base-to-end price distance
 * times its Scale, and that price is turned back into a screen Y. Draw recomputes the prices,
 * rebuilds a sorted list of level points, fills colored bands between neighbouring levels, and
 * then draws the base line, the level lines and their optional labels. LineConfigs is shared
 * between two steps: UpdateCheckedLineConfigPoint writes FirstPoint and Price into it, and
 * DrawLinearGradientBrush reads them back, so the update must run first.
 */
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsGoldenSectionLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        public override int ID { get; } = 23;
        public override string Name { get; } = "黄金分割线";
        /// <summary>
        /// Prices at the start and end anchors, read from their screen Ys; _diffPrice is never
        /// negative, so the direction of the levels comes from comparing _endPrice with _basePrice.
        /// </summary>
        private double _basePrice;
        private double _endPrice;
        private double _diffPrice;

        //存储黄金分割线所有点
        private List<LinePropertyConfig> _goldLinePoints = new List<LinePropertyConfig>();

        public GraphicsGoldenSectionLine() : this(new Point(0, 0), new Point(0, 0))
        {

        }

        /// <summary>
        /// Copies line style and extend flags from the shared default settings, then passes the
        /// default per-level configs to SetDefaultValue.
        /// </summary>
        public GraphicsGoldenSectionLine(Point basePoint, Point secondPoint)
            : base(basePoint, secondPoint)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineThickness;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendRightLine;
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LinePropertyConfigs, new GoldenSectionLine());
        }

        /// <summary>
        /// Takes its defaults from a freshly initialized GoldenSectionLine rather than from the
        /// shared default settings, and passes null as the second argument.
        /// </summary>
        public void ResetDefaultValue()
        {
            var l = new GoldenSectionLine();
            l.InitLinePropertyConfigs();
            SetDefaultValue(l.LinePropertyConfigs, null);
        }

        /// <summary>
        /// True when the vertical span between the two points lies wholly above or wholly below the
        /// plot area; a span that only touches an edge also counts as outside. The branch puts the
        /// smaller Y, which is higher on screen, against Top: with Top 50, Bottom 400 and Ys 10 and
        /// 40, 40 &lt;= 50 gives true.
        /// </summary>
        public bool IsVerticalOutPlotArea(Point ptLeft, Point ptRight)
        {
            var rect = ChartFunction.GetPlotArea();
            if (ptLeft.Y < ptRight.Y)
            {
                if (ptRight.Y <= rect.Top || ptLeft.Y >= rect.Bottom)
                {
                    return true;
                }
            }
            else
            {
                if (ptLeft.Y <= rect.Top || ptRight.Y >= rect.Bottom)
                {
                    return true;
                }
            }
            return false;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // With neither extension set, only the two anchors matter, so the drawing is skipped
            // when they fall outside the area.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }
            var rect = ChartFunction.GetPlotArea();
            // Extending only to the left can never reach the plot area when both anchors already
            // lie left of it; the next check is the same rule on the right.
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < rect.Left && _lineEnd.X < rect.Left)
            {
                return;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > rect.Right && _lineEnd.X > rect.Right)
            {
                return;
            }

            VertifyShareable(_lineStart, _lineEnd, true);
            // Prices are read again from the current screen Ys on every draw, so the levels follow
            // zooming and scrolling.
            _endPrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            _diffPrice = Math.Abs(_endPrice - _basePrice);

            //重新计算当前勾选的点的位置
            _goldLinePoints.Clear();
            // Seeds the list with the base line so that it becomes one edge of a band; its zero
            // opacity makes a band transparent whenever it is the upper entry of a pair in
            // DrawBackground.
            _goldLinePoints.Add(new LinePropertyConfig
            {
                Index = 0,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = _lineStart,
                Opacity = 0
            });
            //黄金分割线一定绘制的，所以需要结束点的y值要选出来，不能用原来选中的结束点坐标获取matrix的位置，因为node在screen坐标重写被截了
            UpdateCheckedLineConfigPoint();

            // Yields the left and right X bounds shared by every horizontal line, based on the
            // extend flags.
            GetHorizontalExtendPoint(_lineStart, _lineEnd, rect, out double lX, out double rX);
            DrawLines(drawingContext, lX, rX);

            //绘制两端点的序号
            if (SettingKeyPoints)
            {
                var b = GetBrush();
                // Index labels sit 15 px left of the start anchor and 5 px right of the end
                // anchor, both 6 px below.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), b);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X + 5, _lineEnd.Y + 6), b);
            }
            // Runs after the lines so that whatever the base paints lies on top of them.
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return IsMultiHorizonLineContains(point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            MoveToHorizonTwoPoint(point, handleNumber);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);
            // Keeps the prices in step with the moved anchors; _diffPrice is left as it is and
            // recalculated on the next Draw.
            _endPrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
        }

        //将重新绘画的点更新到属性里面
        private void UpdateCheckedLineConfigPoint()
        {
            foreach (var config in LineConfigs)
            {
                if (config != null && config.IsChecked)
                {
                    //计算得出点是基于start的偏移量了
                    double yValue = _endPrice > _basePrice ? _diffPrice * config.Scale + _basePrice : _basePrice - _diffPrice * config.Scale;
                    var mouseY = ChartFunction.GetMouseYbyYValue(yValue);
                    // Only the Y matters, because every level is drawn horizontally between the
                    // shared left and right bounds.
                    var pt = new Point(_lineStart.X, mouseY);
                    config.FirstPoint = pt;
                    config.Price = yValue;
                    // A copy is added so that the sorting below reorders _goldLinePoints without
                    // touching LineConfigs.
                    _goldLinePoints.Add(new LinePropertyConfig
                    {
                        Index = config.Index,
                        Brushkey = config.Brushkey,
                        IsChecked = config.IsChecked,
                        FirstPoint = config.FirstPoint,
                        Opacity = config.Opacity
                    });
                }
            }

            // Sorting by Y ascending when the end is below the start, and descending otherwise,
            // runs the list from the start side toward the end side, so neighbouring entries are
            // adjacent levels.
            if (_lineEnd.Y > _lineStart.Y)
            {
                _goldLinePoints = _goldLinePoints.OrderBy(x => x.FirstPoint.Y).ToList();
            }
            else
            {
                _goldLinePoints = _goldLinePoints.OrderByDescending(x => x.FirstPoint.Y).ToList();
            }
        }

        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            //下面循环是由下往上画
            for (int i = 1; i < _goldLinePoints.Count; i++)
            {
                // Rect built from two corners normalizes itself, so the band is valid whichever of
                // the two Ys is larger; each band takes the color and opacity of entry i.
                var rect = new Rect(new Point(leftX, _goldLinePoints[i - 1].FirstPoint.Y), new Point(rightX, _goldLinePoints[i].FirstPoint.Y));
                //一定要先绘制分割区域的颜色，不然就会覆盖虚线
                var bg = SolidColorBrushes.MakeOpacityBrush(_goldLinePoints[i].Brushkey, _goldLinePoints[i].Opacity);
                // A null pen draws the band with no outline.
                drawingContext.DrawRectangle(bg, null, rect);
            }
        }

        private void DrawLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            //绘制黄金分割的线
            var brush = GetBrush();
            var pen = GetPen();
            // The dotted pen is one unit thicker than the main line.
            var dotPen = GetPen(LineBrushKey, LineThickness + 1, DashStyles.Dot);
            DrawBackground(drawingContext, leftX, rightX);

            var basePt = new Point(leftX, _lineStart.Y);
            var basePt2 = new Point(rightX, _lineStart.Y);
            //绘制基础的那条线
            DrawTwoPointLine(drawingContext, pen, basePt, basePt2);

            var format = ChartFunction.GetDigit();
            // IsShowTextMark is nullable, and null is handled the same as false.
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    var baseText = HelperFunctions.GetFormattedText($"base({_basePrice.ToString(format)})", brush, Theme.Fonts[FontKeys.Smallest]);
                    var baseTextPt = new Point(basePt.X + 2, basePt2.Y);
                    drawingContext.DrawText(baseText, baseTextPt);
                }
            }

            // Reads the FirstPoint and Price values that UpdateCheckedLineConfigPoint wrote in
            // this same Draw pass.
            DrawLinearGradientBrush(drawingContext, pen, dotPen, brush, format, leftX, rightX);
        }

        //根据配置的开关和金额来绘制
        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen pen, Pen dotPen, Brush brush, string format, double leftX, double rightX)
        {
            foreach (var config in LineConfigs)
            {
                if (config != null && config.IsChecked)
                {
                    var pt = config.FirstPoint;
                    var pt1 = new Point(leftX, config.FirstPoint.Y);
                    var pt2 = new Point(rightX, config.FirstPoint.Y);
                    var textPt = new Point(pt1.X + 2, pt2.Y);
                    // The level whose Index is 5 is drawn with the solid pen; every other checked
                    // level is drawn dotted.
                    if (config.Index == 5)
                    {
                        DrawTwoPointLine(drawingContext, pen, pt1, pt2);
                    }
                    else
                    {
                        DrawTwoPointLine(drawingContext, dotPen, pt1, pt2);
                    }

                    if (IsShowTextMark.HasValue)
                    {
                        if (IsShowTextMark.Value)
                        {
                            // The label shows Scale with three decimals, for example 0.382,
                            // followed by the price in the chart's digit format inside
                            // parentheses.
                            var text = HelperFunctions.GetFormattedText($"{config.Scale:F3}({config.Price.ToString(format)})", brush, Theme.Fonts[FontKeys.Smallest]);
                            drawingContext.DrawText(text, textPt);
                        }
                    }
                }
            }
        }
    }
}
