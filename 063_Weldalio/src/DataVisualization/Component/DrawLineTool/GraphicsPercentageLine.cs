/*
 * Draws a percentage retracement: a dotted diagonal from the start point to the end point, a solid
 * base line through the end point, and a dotted horizontal level for each checked LineConfigs
 * entry, with coloured bands between neighbouring levels. Both prices are read from the points'
 * pixel Y on every Draw. UpdateCheckedLineConfigPoint then places each checked level at a fraction
 * of the price gap and stores its price and position on the config. AddLinePoint copies and sorts
 * those levels for the band fill. The left and right extension flags decide whether drawing is
 * skipped and how far the horizontals reach.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;


namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsPercentageLine : TwoPointGraphicsBase, GraphicsMultiScaleLinesBase
    {
        /// <summary>
        /// _basePrice is the price at _lineEnd and _endPrice the price at _lineStart. _diffPrice is
        /// their absolute gap. All three are refreshed in each Draw that passes the visibility
        /// checks.
        /// </summary>
        private double _basePrice;
        private double _endPrice;
        private double _diffPrice;

        public override int ID { get; } = 39;
        public override string Name { get; } = "百分比回撤线";
        public GraphicsPercentageLine()
            : this(new Point(), new Point())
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
            // The stored level defaults are initialised on first use, so a new line does not take
            // an empty level list.
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.InitLinePropertyConfigs();
            }
            SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs);

        }
        /// <summary>
        /// Working list of the base line plus the checked levels. It is rebuilt and sorted on every
        /// Draw, and only DrawBackground reads it.
        /// </summary>
        private List<LinePropertyConfig> _percentageLinePoints = new List<LinePropertyConfig>();
        public override void Draw(DrawingContext drawingContext)
        {
            // Without extension, the fixed two-point area check decides. With one-sided extension,
            // drawing is skipped only when both points are beyond the opposite edge. E.g. with
            // left-only extension the lines still reach the plot unless both points are left of
            // plotArea.Left.
            if (!IsExtendLeftLine && !IsExtendRightLine && FixedGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (IsExtendLeftLine && !IsExtendRightLine && _lineStart.X < plotArea.Left && _lineEnd.X < plotArea.Left)
            {
                return;
            }
            if (!IsExtendLeftLine && IsExtendRightLine && _lineStart.X > plotArea.Right && _lineEnd.X > plotArea.Right)
            {
                return;
            }
            _basePrice = ChartFunction.GetYValueByMouseY(_lineEnd.Y);
            _endPrice = ChartFunction.GetYValueByMouseY(_lineStart.Y);
            _diffPrice = Math.Abs(_endPrice - _basePrice);//价格差
            _percentageLinePoints.Clear();
            // Seed entry for the base line at _lineEnd. Its opacity of 0 makes any band that takes
            // its colour transparent; where it falls after sorting depends on the levels'
            // positions.
            _percentageLinePoints.Add(new LinePropertyConfig
            {
                Index = 0,
                Brushkey = "",
                IsChecked = true,
                FirstPoint = _lineEnd,
                Opacity = 0
            });
            // Levels must be positioned before AddLinePoint copies their FirstPoint values.
            UpdateCheckedLineConfigPoint();
            AddLinePoint();
            double leftX, rightX;
            GetHorizontalExtendPoint(_lineStart, _lineEnd, plotArea, out leftX, out rightX);

            drawLines(drawingContext, leftX, rightX);


            if (SettingKeyPoints)
            {

                Brush bgBrush = GetBrush();
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), bgBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X + 5, _lineEnd.Y + 6), bgBrush);
            }

            base.Draw(drawingContext);
        }

        /// <summary>
        /// Tests the diagonal first, then the base line at the end point's Y across the extended
        /// width, and finally the level lines through IsMultiHorizonLineContains.
        /// </summary>
        public override bool Contains(Point point)
        {
            _lineGeometry.StartPoint = _lineStart;
            _lineGeometry.EndPoint = _lineEnd;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
                return true;
            double leftX, rightX;
            GetHorizontalExtendPoint(_lineStart, _lineEnd, ChartFunction.PlotAreaData().GetPlotArea(), out leftX, out rightX);
            Point basePoint = new Point(leftX, _lineEnd.Y);
            Point secondPoint = new Point(rightX, _lineEnd.Y);

            _lineGeometry.StartPoint = basePoint;
            _lineGeometry.EndPoint = secondPoint;
            if (_lineGeometry.StrokeContains(_hitTestPen, point))
                return true;
            return IsMultiHorizonLineContains(point);
        }

        /// <summary>
        /// Applies a level set built from a new PercentageLine rather than the stored defaults the
        /// constructor uses.
        /// </summary>
        public void ResetDefaultValue()
        {
            var percentageLine = new PercentageLine();
            percentageLine.InitLinePropertyConfigs();
            this.SetDefaultValue(percentageLine.LinePropertyConfigs);
        }

        /// <summary>
        /// 更新勾选的线属性点坐标
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    double y;
                    // Each level moves from the base price toward the end price. E.g. base 100,
                    // end 80, gap 20, Scale 0.382 gives y = 100 - 20 × 0.382 = 92.36; with base 80
                    // and end 100 it gives 80 + 7.64 = 87.64.
                    if (_basePrice > _endPrice)
                    {
                        y = _basePrice - _diffPrice * item.Scale;
                    }
                    else
                    {
                        y = _basePrice + _diffPrice * item.Scale;
                    }
                    double pixelY;
                    // Converts the level price back to a pixel Y at the start point's X. The price
                    // is kept for the level's text label.
                    ChartFunction.GetMouseYbyYValue(y, out pixelY);
                    Point firstPoint = new Point(_lineStart.X, pixelY);
                    item.FirstPoint = firstPoint;
                    item.Price = y;
                }
            }
        }

        private void AddLinePoint()
        {
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item.IsChecked)
                {
                    _percentageLinePoints.Add(new LinePropertyConfig
                    {
                        Index = item.Index,
                        Brushkey = item.Brushkey,
                        IsChecked = item.IsChecked,
                        FirstPoint = item.FirstPoint,
                        Opacity = item.Opacity
                    });
                }
            }

            // Sorted by pixel Y, ascending when the start point is lower on screen than the end
            // point and descending otherwise, so neighbouring entries bound adjacent bands.
            if (_lineStart.Y > _lineEnd.Y)
            {
                _percentageLinePoints = _percentageLinePoints.OrderBy(x => x.FirstPoint.Y).ToList();
           }
            else
            {
                _percentageLinePoints = _percentageLinePoints.OrderByDescending(x => x.FirstPoint.Y).ToList();
            }
        }
        private void DrawBackground(DrawingContext drawingContext, double leftX, double rightX)
        {
            // Band i spans from entry i-1 to entry i across the extended width and takes entry i's
            // colour and opacity, so n entries give n-1 bands. A Rect built from two corners
            // accepts either Y order.
            for (int i = 1; i < _percentageLinePoints.Count; i++)
            {
                Rect range = new Rect(new Point(leftX, _percentageLinePoints[i - 1].FirstPoint.Y), new Point(rightX, _percentageLinePoints[i].FirstPoint.Y));

                //以线属性的brushkey绘制背景色
                Brush brush = SolidColorBrushes.MakeOpacityBrush(_percentageLinePoints[i].Brushkey, _percentageLinePoints[i].Opacity);

                drawingContext.DrawRectangle(brush, null, range);
            }
        }

        /// <summary>
        /// Paint order matters: the bands come first so the lines and text land on top of them.
        /// Then come the solid base line, the dotted diagonal between the two points, the 0% label
        /// and the level lines.
        /// </summary>
        public void drawLines(DrawingContext drawingContext, double leftX, double rightX)
        {
            Brush brush = GetBrush();
            var pen = Pens.CreateFrozenPen(brush, LineThickness, null);
            var dotPen = Pens.CreateFrozenPen(brush, LineThickness, ChartConfigManager.GetDashStyle(1));
            //底色
            this.DrawBackground(drawingContext, leftX, rightX);
            //base线
            Point basePoint = new Point(leftX, _lineEnd.Y);
            Point secondPoint = new Point(rightX, _lineEnd.Y);
            DrawTwoPointLine(drawingContext, pen, basePoint, secondPoint);
            //移动线
            DrawTwoPointLine(drawingContext, dotPen, _lineStart, _lineEnd);
            string format = ChartFunction.GetDigit();
            if (IsShowTextMark == true)
            {
                FormattedText ft = ChartHelpers.GetFormattedText(_basePrice.ToString(format) + ", 0.00%", brush, Theme.Fonts[FontKeys.Smallest]);
                Point ftp = new Point(basePoint.X + 2, secondPoint.Y - 18);
                drawingContext.DrawText(ft, ftp);
            }

            DrawLinearGradientBrush(drawingContext, dotPen, brush, format, leftX, rightX);
        }

        /// <summary>
        /// Draws a dotted horizontal and an optional label for each checked level. It relies on the
        /// Price and FirstPoint that UpdateCheckedLineConfigPoint set earlier in the same Draw.
        /// </summary>
        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen dotPen, Brush brush, string format, double leftX, double rightX)
        {
            foreach (LinePropertyConfig item in LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    Point firstPoint = item.FirstPoint;

                    Point start = new Point(leftX, item.FirstPoint.Y);
                    Point end = new Point(rightX, item.FirstPoint.Y);
                    Point Textpoint = new Point(start.X + 4, end.Y - 16);
                    drawingContext.DrawLine(dotPen, start, end);
                    if (IsShowTextMark == true)
                    {
                        FormattedText ft;
                        // The sign follows direction. When the base price is above the end price
                        // the levels show as negative, e.g. Scale 0.382 gives "-38.20%". Otherwise
                        // it gives "38.20%".
                        if (_basePrice > _endPrice)
                        {
                            ft = ChartHelpers.GetFormattedText(item.Price.ToString(format) + ", " + (item.Scale * -100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);
                        }
                        else
                        {
                            ft = ChartHelpers.GetFormattedText(item.Price.ToString(format) + ", " + (item.Scale * 100).ToString("F2") + "%", brush, Theme.Fonts[FontKeys.Smallest]);
                        }
                        drawingContext.DrawText(ft, Textpoint);
                    }
                }
            }
        }


    }
}
