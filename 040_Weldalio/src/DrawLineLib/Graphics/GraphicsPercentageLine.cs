/*
 * Draws a percentage retracement from two handles. A solid horizontal 0% line runs at the second
 * handle (_lineEnd), with a dotted horizontal line for each checked entry in LineConfigs. Each
 * entry sits at its Scale fraction of the vertical distance toward the first handle (_lineStart).
 * Each Draw converts both handles to prices through ChartFunction, writes each checked config's
 * screen position and price back into it, and copies those configs into a Y-sorted working list.
 * It then fills coloured bands between neighbouring levels before stroking lines and labels.
 * Contains tests the diagonal, the 0% line and then IsMultiHorizonLineContains.
 */
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// 百分比回撤线
    /// </summary>
    public class GraphicsPercentageLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// Recomputed on every Draw: _basePrice comes from _lineEnd.Y and _endPrice from
        /// _lineStart.Y, so the base is the price at the second handle.
        /// </summary>
        private double _basePrice; // 短坐标线的短坐标代表的价格。
        private double _endPrice;  // 短坐标线的长坐标代表的价格。
        private double _diffPrice; // 短坐标线相差的价格量 Math.abs(_endPrice - _basePrice)。
        /// <summary>
        /// Working list rebuilt on each Draw: a 0% entry at _lineEnd plus copies of the checked
        /// configs, ordered by Y so that DrawBackground can pair neighbours.
        /// </summary>
        private List<LinePropertyConfig> _percentageLinePoints = new List<LinePropertyConfig>();
        public override int ID { get; } = 39;
        public override string Name { get; } = "百分比回撤线";
        public GraphicsPercentageLine() : this(new Point(), new Point())
        {
        }
        public GraphicsPercentageLine(Point basePoint, Point secondPoint) : base(basePoint, secondPoint)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineThickness;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsShowTextMark;
            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsExtendRightLine;
            // If the shared defaults have no level configs yet, they are initialised first. This
            // changes the shared defaults, not just this instance.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.InitLinePropertyConfigs();
            }
            this.SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs, null);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            //对象超出范围
            if (!(IsExtendLeftLine || IsExtendRightLine) && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
                return;
            var plotArea = ChartFunction.GetPlotArea();
            // With only the left side extended, the lines run leftward from the handles, so they
            // can still reach the plot area unless both handles are already left of it. The
            // right-only check mirrors this.
            if (IsExtendLeftLine == true && IsExtendRightLine == false && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
                return;
            if (IsExtendLeftLine == false && IsExtendRightLine == true && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
                return;


            // 首先计算
            this._basePrice = ChartFunction.GetYValueByMouseY(this._lineEnd.Y);
            this._endPrice = ChartFunction.GetYValueByMouseY(this._lineStart.Y);
            // The difference is kept absolute, and direction comes later from comparing _basePrice
            // with _endPrice. Example: base 100 and end 80 give a difference of 20.
            this._diffPrice = Math.Abs(_endPrice - _basePrice);

            // 重置following的线条数据
            _percentageLinePoints.Clear();
            // 添加默认的参考线 (_basePrice相对于_basePrice的百分比为0%)
            _percentageLinePoints.Add(new LinePropertyConfig() { Index = 0, Brushkey = "", IsChecked = true, FirstPoint = _lineEnd, Opacity = 0 });
            // 更新已经选择了的点
            UpdateCheckedLineConfigPoint();
            //添加辅助线点
            this.AddLinePoint();

            // 得到拉长后的参考线
            this.GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out double leftX, out double rightX);

            // drawLines reads the FirstPoint values refreshed just above, so it must run after
            // UpdateCheckedLineConfigPoint and AddLinePoint.
            drawLines(drawingContext, leftX, rightX);

            if (this.SettingKeyPoints)
            {
                Brush brush = GetBrush();
                // Index 1 sits to the left of the first handle and index 2 to the right of the
                // second.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X + 5, _lineEnd.Y + 6), brush);
            }

            this.VertifyShareable(_lineStart, _lineEnd, true);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // The diagonal between the handles is tested first.
            _lineGeometry.StartPoint = this._lineStart;
            _lineGeometry.EndPoint = this._lineEnd;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
                return true;
            // 参考线
            var plotArea = ChartFunction.GetPlotArea();
            // The 0% line is rebuilt with the same extension Draw uses, so the hit area matches
            // what is shown.
            this.GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out double leftX, out double rightX);
            var startPoint = new Point(leftX, _lineEnd.Y);
            var endPoint = new Point(rightX, _lineEnd.Y);
            _lineGeometry.StartPoint = startPoint;
            _lineGeometry.EndPoint = endPoint;
            // IsMultiHorizonLineContains is consulted only if the 0% line misses.
            return _lineGeometry.StrokeContains(_hitTestPen, point) || this.IsMultiHorizonLineContains(point, false);
        }

        public void ResetDefaultValue()
        {
            // Uses a fresh PercentageLine rather than the shared defaults, so resetting this
            // drawing leaves the shared configuration unchanged.
            var defaultProperty = new PercentageLine();
            defaultProperty.InitLinePropertyConfigs();
            this.SetDefaultValue(defaultProperty.LinePropertyConfigs, null);
        }

        private void UpdateCheckedLineConfigPoint()
        {
            //!!!遍历线的点。
            foreach (var linePoint in LineConfigs)
            {
                if (linePoint != null && linePoint.IsChecked)
                {
                    double newPrice = 0.0;
                    // When the base price is above the end price, levels step downward from the
                    // base. Example: base 100, end 80, Scale 0.382 gives 100 - 20 × 0.382 = 92.36.
                    if (this._basePrice > this._endPrice)
                    {
                        newPrice = this._basePrice - (_diffPrice * linePoint.Scale);
                    }
                    else
                    {
                        newPrice = _basePrice + (_diffPrice * linePoint.Scale);
                    }
                    // Screen Y is interpolated from _lineEnd toward _lineStart, where Scale 0
                    // lands on _lineEnd and 1 on _lineStart. Example: end Y 200 and start Y 100
                    // give diffY -100, so Scale 0.5 lands at Y 150. X stays at _lineEnd.X.
                    var diffY = _lineStart.Y - _lineEnd.Y;
                    Point newPoint = new Point(_lineEnd.X, _lineEnd.Y + (diffY * linePoint.Scale));
                    linePoint.FirstPoint = newPoint;
                    linePoint.Price = newPrice;
                }
            }
        }

        private void AddLinePoint()
        {
            foreach (var linePoint in LineConfigs)
            {
                if (linePoint.IsChecked)
                {
                    // Only the fields needed for banding are copied. Sorting the working list
                    // therefore leaves the order of LineConfigs alone.
                    _percentageLinePoints.Add(new LinePropertyConfig()
                    {
                        Index = linePoint.Index,
                        Brushkey = linePoint.Brushkey,
                        IsChecked = linePoint.IsChecked,
                        FirstPoint = linePoint.FirstPoint,
                        Opacity = linePoint.Opacity
                    });
                }
            }
            // Sorting by Y in the direction from _lineEnd toward _lineStart makes neighbouring
            // entries adjacent levels, with the 0% entry at one end when all Scales are in the 0–1
            // range.
            if (this._lineStart.Y > this._lineEnd.Y)
            {
                this._percentageLinePoints = this._percentageLinePoints.OrderBy(x => x.FirstPoint.Y).ToList();
            }
            else
            {
                this._percentageLinePoints = this._percentageLinePoints.OrderByDescending(x => x.FirstPoint.Y).ToList();
            }
        }

        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            // Band i spans from the previous level to level i and takes level i's brush and
            // opacity. The 0% entry, with an empty key and zero opacity, only serves as the first
            // band's edge. Levels at Y 200, 176 and 150 give two bands.
            for (var i = 1; i < this._percentageLinePoints.Count; ++i)
            {
                Rect rect = new Rect(new Point(leftX, _percentageLinePoints[i - 1].FirstPoint.Y),
                                    new Point(rightX, _percentageLinePoints[i].FirstPoint.Y));
                var brush = Theme.SolidColorBrushes.MakeOpacityBrush(_percentageLinePoints[i].Brushkey, _percentageLinePoints[i].Opacity);
                drawingContext.DrawRectangle(brush, null, rect);
            }
        }
        public void drawLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            Brush brush = GetBrush();
            Pen pen = GetPen();
            // Dotted pen for the diagonal and the level lines. The solid pen is used only for the
            // 0% line.
            Pen dotPen = GetPen(LineBrushKey, LineThickness, ChartFunction.GetDashStyle(1), 1);
            // Bands are painted first so that the lines and text drawn after them stay on top.
            this.DrawBackground(drawingContext, leftX, rightX);

            Point start = new Point(leftX, _lineEnd.Y);
            Point end = new Point(rightX, _lineEnd.Y);
            DrawTwoPointLine(drawingContext, pen, start, end);
            DrawTwoPointLine(drawingContext, dotPen, _lineStart, _lineEnd);
            string format = ChartFunction.GetDigit();
            if (IsShowTextMark != null && (bool)IsShowTextMark)
            {
                // The 0% label shows the base price and sits just above the left end of the
                // reference line.
                var text = HelperFunctions.GetFormattedText(this._basePrice.ToString(format) + ", 0.00%", brush, Theme.Fonts[FontKeys.Smallest]);
                Point sa = new Point(start.X + 2, end.Y - 18);
                drawingContext.DrawText(text, sa);
            }
            this.DrawLinearGradientBrush(drawingContext, dotPen, brush, format, leftX, rightX);
        }

        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen dotPen, Brush brush, string format, double leftX, double rightX)
        {
            //!!!遍历线的点。
            foreach (var linePoint in LineConfigs)
            {
                if (linePoint != null && linePoint.IsChecked)
                {
                    Point ls = new Point(leftX, linePoint.FirstPoint.Y);
                    Point le = new Point(rightX, linePoint.FirstPoint.Y);
                    // Each level's label sits 4 px right of the line's left end and 16 px above
                    // the line.
                    Point textPoint = new Point(ls.X + 4, le.Y - 16);

                    DrawTwoPointLine(drawingContext, dotPen, ls, le);

                    if (IsShowTextMark != null && (bool)IsShowTextMark)
                    {
                        FormattedText text;
                        // When the base price is above the end price, the levels fall, so the
                        // percentage is shown negative. Scale 0.382 becomes -38.20%.
                        if (_basePrice > _endPrice)
                        {
                            text = HelperFunctions.GetFormattedText(linePoint.Price.ToString(format) + ", " + (linePoint.Scale * -100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);
                        }
                        else
                        {
                            text = HelperFunctions.GetFormattedText(linePoint.Price.ToString(format) + ", " + (linePoint.Scale * 100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);
                        }
                        drawingContext.DrawText(text, textPoint);
                    }
                }
            }
        }
    }
}
