/*
 * Draws a golden-section tool. It has a solid base line at the first point's price and horizontal
 * levels between that price and the second point's price, one for each checked config's Scale,
 * with tinted bands between neighbouring levels and optional price labels. Draw does all the work
 * each frame. It re-reads both prices from the screen points. UpdateCheckedLineConfigPoint then
 * writes each checked level's price and screen point into LineConfigs and puts a sorted copy in
 * _goldLinePoints. DrawLines fills bands from that copy and strokes lines and labels from
 * LineConfigs, so the level positions are only current after UpdateCheckedLineConfigPoint has run
 * in the same Draw call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using static Weldalio.UI.Theme;
using Weldalio.DataVisualization.Interface;
using System.Xml.Serialization;
using Weldalio.DataObject.Output.ChartObject.ChartElement;
using Weldalio.UI;
using Weldalio.DataVisualization.Component.UniversalComponent;
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsGoldenSectionLine : TwoPointGraphicsBase,GraphicsMultiScaleLinesBase
    {
        public GraphicsGoldenSectionLine() : this(new Point(), new Point())
        {
        }
        public override int ID
        {
            get
            {
                return 23;
            }
        }

        public override string Name
        {
            get { return "黄金分割线"; }
        }
        /// <summary>
        /// Prices at the start and end points, recomputed from screen Y at the start of every Draw.
        /// </summary>
        private double _basePrice = 0;
        private double _endPrice = 0;
        /// <summary>
        /// Absolute price distance between the two points; the direction is decided later by
        /// comparing _endPrice with _basePrice.
        /// </summary>
        private double _diffPrice = 0;
        /// <summary>
        /// Per-frame list of band boundaries: the base entry plus a copy of each checked level,
        /// sorted by screen Y; only DrawBackground reads it.
        /// </summary>
        private List<LinePropertyConfig> _goldLinePoints = new List<LinePropertyConfig>();

        public GraphicsGoldenSectionLine(Point basePoint, Point secondPoint) : base(basePoint, secondPoint)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LineThickness;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsShowTextMark;
            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendRightLine;
            // Level configs are seeded from the stored defaults for this tool, with a fresh
            // GoldenSectionLine passed as the second argument.
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.GoldenSectionLine.LinePropertyConfigs, new GoldenSectionLine());
        }

        /// <summary>
        /// 恢复默认值
        /// </summary>
        public void ResetDefaultValue()
        {
            // The level configs come from a newly created instance after InitLinePropertyConfigs,
            // instead of the stored defaults the constructor uses, and null is passed where the
            // constructor passes an instance.
            var allTool = new GoldenSectionLine();
            allTool.InitLinePropertyConfigs();

            SetDefaultValue(allTool.LinePropertyConfigs, null);
        }

        /// <summary>
        /// 横线垂直不绘制
        /// </summary>
        public bool IsVerticalOutPlotArea(Point ptLeft, Point ptRight)
        {
            // Screen Y grows downward, so each branch first picks the upper and lower point. The
            // span is outside when its lower end is at or above the plot top, or its upper end is
            // at or below the bottom; touching an edge counts as outside. Example: top 50, points
            // at Y 20 and 40 gives true.
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (ptLeft.Y < ptRight.Y)
            {
                if (ptRight.Y <= plotArea.Top || ptLeft.Y >= plotArea.Bottom)
                    return true;
            }
            else
            {
                //ptLeft.Y >= ptRight.Y
                if (ptLeft.Y <= plotArea.Top || ptRight.Y >= plotArea.Bottom)
                    return true;
            }
            return false;
        }
        public override void Draw(DrawingContext drawingContext)
        {
            // With neither extension set, drawing is skipped when FixedGraphicsIsOutArea reports
            // the two points as out of the area.
            if (!IsExtendLeftLine && !IsExtendRightLine && this.FixedGraphicsIsOutArea(_lineStart, _lineEnd))
                return;

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // A line extended only to the left cannot reach the plot area when both points already
            // lie left of it; the next check is the mirror case for a line extended only to the
            // right.
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
                return;
            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
                return;

            this.VertifyShareable(_lineStart, _lineEnd, true);

            // Reading prices from screen Y on every frame keeps labels and level positions in step
            // after panning or rescaling.
            _endPrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _basePrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            _diffPrice = Math.Abs(_endPrice - _basePrice);
            // Rebuilt from scratch each frame. The base entry at _lineStart goes in first as a
            // band boundary; its zero opacity makes any band it closes transparent. The checked
            // levels follow.
            _goldLinePoints.Clear();

            //黄金线b，加入第一个基础点
            _goldLinePoints.Add(new LinePropertyConfig { Index = 0, Brushkey = "", IsChecked = true, FirstPoint = _lineStart, Opacity = 0.0 });
            UpdateCheckedLineConfigPoint();

            double leftX, rightX;
            // leftX and rightX bound every band and line drawn below.
            this.GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out leftX, out rightX);
            DrawLines(drawingContext,leftX,rightX);

            if (SettingKeyPoints)
            {
                Brush brush = GetBrush();
                // Handle numbers are drawn 15 px left of the start point and 5 px right of the end
                // point, both 6 px lower.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X + 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            return IsMultiHorizonLineContains(point, false);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            MoveToHorizonTwoPoint(point, handleNumber);
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
            base.DragWholeDrawline(deltaX, deltaY);

            _endPrice = ChartFunction.GetMouseYbyYValue(_lineEnd.Y);
            _basePrice = ChartFunction.GetMouseYbyYValue(_lineStart.Y);
        }


        /// <summary>
        /// 根据是否显示
        /// 更新黄金线点的属性
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            // Each level moves from the base price toward the end price by Scale times the
            // distance. Example: base 10, end 12, so diff is 2; Scale 0.618 gives 11.236. If the
            // end were 8, the same scale would give 8.764.
            foreach (var config in LineConfigs)
            {
                if (config != null && config.IsChecked)
                {
                    double y;
                    if (_endPrice > _basePrice)
                        y = _diffPrice * config.Scale + _basePrice;
                    else
                        y = _basePrice - _diffPrice * config.Scale;

                    // The price is converted back to a screen Y. X is fixed at _lineStart.X
                    // because only the Y of a horizontal level matters.
                    var soureceY = ChartFunction.GetMouseYbyYValue(y);
                    Point point = new Point(_lineStart.X, soureceY);
                    // Writing FirstPoint and Price into the shared config is what
                    // DrawLinearGradientBrush reads later. The copy added to _goldLinePoints can
                    // be re-sorted without changing the LineConfigs order.
                    config.FirstPoint = point;
                    config.Price = y;
                    _goldLinePoints.Add(new LinePropertyConfig { Index = config.Index, Brushkey = config.Brushkey, IsChecked = config.IsChecked, FirstPoint = config.FirstPoint, Opacity = config.Opacity });

                }
            }

            // The sort follows the screen direction from start to end, so neighbouring entries
            // bound the bands DrawBackground fills.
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
            // n boundaries give n-1 bands, and with only the base entry nothing is filled. Each
            // band spans entries i-1 and i, takes the brush key and opacity of entry i, and Rect
            // accepts its two corners in either vertical order.
            for (int i = 1; i < _goldLinePoints.Count; i++)
            {
                //定义绘制范围
                Rect rect = new Rect(new Point(leftX, _goldLinePoints[i - 1].FirstPoint.Y), new Point(rightX, _goldLinePoints[i].FirstPoint.Y));

                //绘制背景
                var brush = SolidColorBrushes.MakeOpacityBrush(_goldLinePoints[i].Brushkey, _goldLinePoints[i].Opacity);
                // A null pen fills the band without an outline.
                drawingContext.DrawRectangle(brush, null, rect);
            }
        }

        private void DrawLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            Brush brush = GetBrush();

            Pen pen = this.GetPen();//绘制基础线
            // Levels other than index 5 use this dotted pen, one pixel thicker than the base line.
            Pen dotPen = GetPen(LineBrushKey, LineThickness + 1, DashStyles.Dot, 1);//绘制其他黄金点的线

            // Bands are filled first so every line and label is painted on top of them.
            DrawBackground(drawingContext, leftX, rightX);

            Point basePoint1 = new Point(leftX, _lineStart.Y);
            Point basePoint2 = new Point(rightX, _lineStart.Y);

            //绘制基础线
            this.DrawTwoPointLine(drawingContext,pen,basePoint1,basePoint2);
            var digit = ChartFunction.GetDigit();
            // IsShowTextMark is nullable; null is treated like false and hides the labels.
            if (IsShowTextMark.HasValue && IsShowTextMark.Value)
            {
                /* 基础点只有0点有标注*/
                var basePointPriceText = Weldalio.DataVisualization.Interface.ChartHelpers.GetFormattedText("base(" + _basePrice.ToString(digit) + ")", brush, Theme.Fonts[FontKeys.Smallest]);
                // The base label sits 2 px right of the left end, on the base line's Y.
                Point valueTextMark = new Point(basePoint1.X + 2, basePoint2.Y);
                drawingContext.DrawText(basePointPriceText, valueTextMark);
            }

            //绘制其他点，当黄金线点被单独画出来的时候，显示
            this.DrawLinearGradientBrush(drawingContext,pen,dotPen, brush, digit, leftX, rightX);
        }

        /// <summary>
        /// Strokes one line and label per checked level in LineConfigs order. It relies on the
        /// FirstPoint and Price values set earlier in this Draw; format is the chart's digit format
        /// passed from DrawLines.
        /// </summary>
        private void DrawLinearGradientBrush(DrawingContext drawingContext,Pen pen, Pen dotPen, Brush brush, string format, double leftX, double rightX)
        {
            
            foreach (var config in LineConfigs)
            {
                if (config != null && config.IsChecked)
                {
                    Point linePoint1 = new Point(leftX, config.FirstPoint.Y);
                    Point linePoint2 = new Point(rightX, config.FirstPoint.Y);
                    Point textPoint = new Point(linePoint1.X + 2, linePoint2.Y);

                    //只绘制分割线
                    if (config.Index == 5)
                    {
                        // Index 5 gets the same solid pen as the base line; every other checked
                        // level is dotted.
                        this.DrawTwoPointLine(drawingContext, pen, linePoint1, linePoint2);
                    }
                    else
                    {
                        this.DrawTwoPointLine(drawingContext, dotPen, linePoint1, linePoint2);
                    }

                    if (IsShowTextMark.HasValue && IsShowTextMark.Value)
                    {
                        // Scale always prints with three decimals, so 0.5 becomes "0.500",
                        // followed by the price in the chart's digit format inside parentheses.
                        var formatText = Weldalio.DataVisualization.Interface.ChartHelpers.GetFormattedText("" + (((double)config.Scale).ToString("F3")) + "(" + config.Price.ToString(format) + ")", brush, Theme.Fonts[FontKeys.Smallest]);
                        drawingContext.DrawText(formatText, textPoint);
                    }

                }
            }
        }
    }
}
