/*
 * Draws a percentage retracement tool from two points. It has a dashed diagonal from _lineStart to
 * _lineEnd, a solid horizontal 0% line at _lineEnd, and one dashed horizontal line per checked
 * level in LineConfigs, with shaded bands between neighbouring levels. On each Draw the prices at
 * both points are read back from screen Y, and UpdateCheckedLineConfigPoint places each checked
 * level and computes its price. AddLinePoint then copies those levels behind a 0% entry into
 * _percentageLinePoints, sorted by Y, and drawLines paints bands, lines and labels across the span
 * from GetHorizontalExtendPoint. That order matters, since each step reads what the one before it
 * wrote.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    using Weldalio.DataVisualization.Component;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using DVChart = DataVisualization.Interface;

    public class GraphicsPercentageLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// _basePrice is the price at _lineEnd, the 0% level, and _endPrice is the price at
        /// _lineStart; both are refreshed on every Draw.
        /// </summary>
        private double _basePrice;
        private double _endPrice;
        private double _diffPrice;
        /// <summary>
        /// Per-draw copy of the levels, led by a 0% entry, used only to shade the bands between
        /// levels.
        /// </summary>
        private List<LinePropertyConfig> _percentageLinePoints = new List<LinePropertyConfig>();

        public override int ID => 39;

        public override string Name { get; } = "百分比回撤线";

        public GraphicsPercentageLine()
        : this(default, default)
        {
        }

        public GraphicsPercentageLine(Point basePoint, Point secondPoint)
            : base(basePoint, secondPoint)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineThickness;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsShowTextMark;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsExtendRightLine;

            // When the shared defaults have no levels yet, they are built before being applied to
            // this line.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.InitLinePropertyConfigs();
            }
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Visibility depends on extension. Without extension the usual out-of-area test
            // applies. Extending only left hides the tool only when both points are left of the
            // plot area, and extending only right only when both are right of it. Extending both
            // ways never returns early here.
            if (!IsExtendLeftLine && !IsExtendRightLine)
                if (FixedGraphicsIsOutArea(_lineStart, _lineEnd))
                    return;

            var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();

            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
                return;

            if (!IsExtendLeftLine && IsExtendRightLine && this._lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
                return;

            // Prices are computed first because UpdateCheckedLineConfigPoint reads _basePrice,
            // _endPrice and _diffPrice.
            _basePrice = this.ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _endPrice = this.ChartFunction.GetYValueByMouseY(_lineStart.Y);
            _diffPrice = Math.Abs(_endPrice - _basePrice);

            _percentageLinePoints.Clear();
            // The leading 0% entry sits at _lineEnd. Its brush and opacity are not used, because
            // DrawBackground colours each band with the later entry's brush; it only serves as the
            // first band's edge.
            _percentageLinePoints.Add(new LinePropertyConfig() 
            { 
                Index = 0,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = _lineEnd,
                Opacity = 0,
            });

            // Levels must be positioned first, because AddLinePoint copies each level's
            // FirstPoint.
            UpdateCheckedLineConfigPoint();
            AddLinePoint();

            // GetHorizontalExtendPoint supplies the left and right X shared by the 0% line, every
            // level line and the bands.
            GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out double drawMinX, out double drawMaxX);
            drawLines(drawingContext, drawMinX, drawMaxX);

            if (SettingKeyPoints)
            {
                var brush = GetBrush();
                // Index labels sit 15 px left of the start point and 5 px right of the end point,
                // 6 px below each.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X + 5, _lineEnd.Y + 6), brush);
            }

            VertifyShareable(_lineStart, _lineEnd);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // The diagonal is tested first, then the 0% line across the same span that Draw uses.
            _lineGeometry.StartPoint = this._lineStart;
            _lineGeometry.EndPoint = this._lineEnd;

            if (_lineGeometry.StrokeContains(this._hitTestPen, point))
            {
                return true;
            }

            GetHorizontalExtendPoint(_lineStart, _lineEnd, ChartFunction.PlotAreaData().GetPlotArea(), out double drawMinX, out double drawMaxX);
            var minPoint = new Point(drawMinX, _lineEnd.Y);
            var maxPoint = new Point(drawMaxX, _lineEnd.Y);

            _lineGeometry.StartPoint = minPoint;
            _lineGeometry.EndPoint = maxPoint;

            if (_lineGeometry.StrokeContains(_hitTestPen, point)) 
            {
                return true;
            }

            // The remaining level lines are tested by IsMultiHorizonLineContains.
            return this.IsMultiHorizonLineContains(point, false);
        }

        public void ResetDefaultValue()
        {
            // Levels come from a newly built PercentageLine default, not from the shared defaults
            // that the constructor reads.
            var newDefault = new PercentageLine();
            newDefault.InitLinePropertyConfigs();
            SetDefaultValue(newDefault.LinePropertyConfigs);
        }

        private void UpdateCheckedLineConfigPoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item is not null && item.IsChecked)
                {
                    double price;
                    // The level price moves from the base price toward the price at the start
                    // point by Scale of their difference. With base 10 and start 20 the difference
                    // is 10, so Scale 0.382 yields 13.82; with base 20 and start 10 it yields
                    // 16.18.
                    if (this._basePrice > this._endPrice)
                    {
                        price = this._basePrice - (this._diffPrice * item.Scale);
                    }
                    else
                    {
                        price = this._basePrice + (this._diffPrice * item.Scale);
                    }

                    // Position follows the same rule on screen. With _lineStart.Y 100 and
                    // _lineEnd.Y 300, heightDiff is -200, so Scale 0.5 places the level at Y 200.
                    // Scale 0 sits on the end point and Scale 1 on the start point, and every
                    // level uses the end point's X.
                    var heightDiff = this._lineStart.Y - this._lineEnd.Y;
                    Point newLineStart = new Point(this._lineEnd.X, this._lineEnd.Y + (heightDiff * item.Scale));
                    item.FirstPoint = newLineStart;
                    item.Price = price;
                }
            }
        }

        private void AddLinePoint()
        {
            foreach (var item in LineConfigs)
            {
                if (item.IsChecked)
                {
                    this._percentageLinePoints.Add(new LinePropertyConfig()
                        {
                            Index = item.Index,
                            Brushkey = item.Brushkey,
                            IsChecked = item.IsChecked,
                            FirstPoint = item.FirstPoint,
                            Opacity = item.Opacity
                        });
                }
            }

            // For levels with Scale zero or more, sorting runs from the 0% entry toward the start
            // point: ascending Y when the start is lower on screen, descending otherwise. This way
            // neighbouring entries bound each band.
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
            // Each band spans from the previous entry's Y to this entry's Y across the full width
            // and takes this entry's brush and opacity. With fewer than two entries nothing is
            // filled.
            for (int i = 1; i < _percentageLinePoints.Count; i++)
            {
                var rectArea = new Rect(new Point(leftX, _percentageLinePoints[i - 1].FirstPoint.Y), new Point(rightX, _percentageLinePoints[i].FirstPoint.Y));
                var brush = Theme.SolidColorBrushes.MakeOpacityBrush(_percentageLinePoints[i].Brushkey, _percentageLinePoints[i].Opacity);
                drawingContext.DrawRectangle(brush, null, rectArea);
            }
        }

        public void drawLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            Brush brush = GetBrush();
            Pen lineColor = GetPen();
            Pen dotPen = GetPen(LineBrushKey, LineThickness, DVChart.ChartConfigManager.GetDashStyle(1), 1);

            // Bands are painted first so the lines and labels drawn after them stay on top.
            DrawBackground(drawingContext, leftX, rightX);

            var leftPoint = new Point(leftX, _lineEnd.Y);
            var rightPoint = new Point(rightX, _lineEnd.Y);

            // The 0% line is solid, while the diagonal and the level lines use the dashed pen.
            DrawTwoPointLine(drawingContext, lineColor, leftPoint, rightPoint);
            DrawTwoPointLine(drawingContext, dotPen, _lineStart, _lineEnd);

            var format = ChartFunction.GetDigit();

            // IsShowTextMark is nullable; a null value shows no labels, the same as false.
            if (IsShowTextMark.HasValue)
            {
                if (IsShowTextMark.Value)
                {
                    /// 画0%的价格
                    var fornmattedText = ChartHelpers.GetFormattedText(_basePrice.ToString(format) + ", 0.00%", brush, Theme.Fonts[FontKeys.Smallest]);
                    // The 0% label sits 2 px right of the left end and 18 px above the line.
                    Point newPoint = new Point(leftPoint.X + 2, rightPoint.Y - 18);
                    drawingContext.DrawText(fornmattedText, newPoint);
                }
            }

            /// 画线
            DrawLinearGradientBrush(drawingContext, dotPen, brush, format, leftX, rightX);
        }

        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen dotPen, Brush brush, string format, double leftX, double rightX)
        {
            // Walks LineConfigs directly rather than the sorted copy. It draws each checked
            // level's dashed line and, when marks are on, its label 4 px in from and 16 px above
            // the left end.
            foreach (var item in this.LineConfigs)
            {
                if (item is not null && item.IsChecked)
                {
                    var point = item.FirstPoint;
                    var leftP = new Point(leftX, item.FirstPoint.Y);
                    var rightP = new Point(rightX, item.FirstPoint.Y);

                    var leftTextP = new Point(leftP.X + 4, rightP.Y - 16);

                    drawingContext.DrawLine(dotPen, leftP, rightP);

                    if (this.IsShowTextMark.HasValue)
                    {
                        if (this.IsShowTextMark.Value)
                        {
                            FormattedText text;
                            // The percentage is shown negative when the levels move down in price:
                            // a Scale of 0.5 reads -50.00% when the base price is above the start
                            // price, and 50.00% otherwise.
                            if (this._basePrice > this._endPrice)
                            {
                                text = ChartHelpers.GetFormattedText(item.Price.ToString(format) + ", " + (item.Scale * -100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);
                            }
                            else
                            {
                                text = ChartHelpers.GetFormattedText(item.Price.ToString(format) + ", " + (item.Scale * 100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);
                            }
                            drawingContext.DrawText(text, leftTextP);
                        }
                    }
                }
            }
        }
    }

}
