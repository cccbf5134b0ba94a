/*
 * Draws a percentage retracement tool between two anchor points on a price chart. The second
 * anchor fixes the base price and the first anchor the end price, and each checked level in
 * LineConfigs sits at the base plus or minus its Scale fraction of the gap between them. Draw
 * turns the anchors into prices, writes each level's price and screen point back into its config,
 * and builds a sorted copy of the levels. It then shades the bands between neighbouring levels and
 * draws the base line, the dotted segment between the anchors, one dotted line per level and
 * optional labels. Contains uses the same anchors and horizontal span to hit-test the segment, the
 * base line and the level lines, and default settings come from the shared PercentageLine entry in
 * NewLinePropertyManger.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.Field.Chart.Manage;
using Weldalio.Field.Chart.Theme;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsPercentageLine : GraphicsMultiScaleLinesBase
    {
        public GraphicsPercentageLine() :
            this(default(Point), default(Point))
        { 
        
        }
    
        /// <summary>
        /// _basePrice and _endPrice are the prices at the second and first anchor, and _diffPrice
        /// is the absolute gap between them; all three are recomputed from screen Y at the start of
        /// every Draw, so they follow panning and zooming.
        /// </summary>
        private double _basePrice;
        private double _endPrice;

        private double _diffPrice;

        /// <summary>
        /// Rebuilt on every Draw: a zero-opacity seed entry at the second anchor plus copies of the
        /// checked level configs, sorted by Y so that neighbouring entries bound the shaded bands.
        /// </summary>
        private List<LinePropertyConfig> _percentageLinePoints = new List<LinePropertyConfig>();

        public override int ID => 39;

        public override string Name => "百分比回撤线";

        /// <summary>
        /// Copies brush, opacity, thickness, label and extension flags from the shared defaults; if
        /// the shared level list has no entries, InitLinePropertyConfigs fills it before
        /// SetDefaultValue applies it.
        /// </summary>
        public GraphicsPercentageLine(Point basePoint,Point secondPoint):base(basePoint,secondPoint)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LineThickness;
            this.IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsShowTextMark;
            this.IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsExtendLeftLine;
            this.IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.IsExtendRightLine;
            if (NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs.Count == 0)
            {
                NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.InitLinePropertyConfigs();
            }
            this.SetDefaultValue(NewLinePropertyManger.NewDrawlineDefaultProperty.PercentageLine.LinePropertyConfigs, null);

        }

        public override void Draw(DrawingContext drawingContext)
        {
          
            // Without extensions the shape is bounded by its anchors, so it is skipped when
            // FixedGraphicsIsOutArea reports the anchors as outside the visible area.
            if (!IsExtendLeftLine && !IsExtendRightLine)
            {
                if (FixedGraphicsIsOutArea(_firstPoint, _secondPoint))
                {
                    return;
                }
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // With only one extension the lines run outward in that direction alone, so if both
            // anchors lie beyond that same edge nothing can reach the plot area; for example,
            // left-only with both X values less than plotArea.Left.
            if (IsExtendLeftLine && !IsExtendRightLine && _firstPoint.X < plotArea.Left && _secondPoint.X < plotArea.Left)
            {
                return;
            }
            else if (!IsExtendLeftLine && IsExtendRightLine && _firstPoint.X > plotArea.Right && _secondPoint.X > plotArea.Right)
            {
                return;
            }

            // Prices come from converting screen Y back to chart values; the second anchor's price
            // is the 0% base.
            _basePrice = ChartFunction.GetYValueByMouseY(_secondPoint.Y);
            _endPrice = ChartFunction.GetYValueByMouseY(_firstPoint.Y);
            _diffPrice = Math.Abs(_endPrice-_basePrice);
            _percentageLinePoints.Clear();
            // The seed entry supplies the band edge at the base level, and its zero opacity keeps
            // any band it colours transparent.
            this._percentageLinePoints.Add(new LinePropertyConfig { Index=0,Brushkey="",IsChecked=true, FirstPoint = this._secondPoint, Opacity = 0 });
            // Order matters: UpdateCheckedLineConfigPoint writes each checked level's FirstPoint
            // and Price, which AddLinePoint copies and DrawLinearGradientBrush later reads.
            this.UpdateCheckedLineConfigPoint();
            this.AddLinePoint();

            // After sorting, the first and last entries give the vertical span of all levels;
            // drawing stops when that span lies wholly above or below the plot area, checked for
            // either sort direction.
            double startY = this._percentageLinePoints[0].FirstPoint.Y;
            double endY = this._percentageLinePoints[this._percentageLinePoints.Count - 1].FirstPoint.Y;
            if (startY > endY) 
            {
                if (startY <= plotArea.Top || endY >= plotArea.Bottom)
                {
                    return;
                }
            }
            else if(endY <= plotArea.Top || startY >= plotArea.Bottom)
            {
                return;
            }
       
            double extendLeftX;
            double extendRightX;
            // The left and right X from GetHorizontalExtendPoint bound the base line, the bands
            // and every level line; Contains computes them the same way, so hit-testing matches
            // what is drawn.
            GetHorizontalExtendPoint(_firstPoint, _secondPoint, plotArea, out extendLeftX, out extendRightX);
            drawLines(drawingContext, extendLeftX, extendRightX);           

            if (this.SettingKeyPoints)
            {
                // Index labels are offset so that 1 sits left of the first anchor and 2 sits right
                // of the second, both 6 px below.
                this.DrawKeyPointIndex(drawingContext, 1, new Point(this._firstPoint.X - 15, this._firstPoint.Y + 6), this._lineBrush);
                this.DrawKeyPointIndex(drawingContext, 2, new Point(this._secondPoint.X + 5, this._secondPoint.Y + 6), this._lineBrush);
            }
            this.Shareable = true;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // Hit-test order: the dotted segment between the anchors, then the base line at the
            // second anchor's Y over the same span Draw uses, then the level lines through
            // IsMultiHorizonLineContains.
            if (this.IsContainsPoint(point,_firstPoint,_secondPoint))
            {
                return true;
            }
            double extendLeftX;
            double extendRightX;
            GetHorizontalExtendPoint(_firstPoint, _secondPoint,ChartFunction.PlotAreaData().GetPlotArea(), out extendLeftX, out extendRightX);
            var point3 = new Point(extendLeftX, this._secondPoint.Y);
            var point4 = new Point(extendRightX, this._secondPoint.Y);
            if (this.IsContainsPoint(point, point3, point4))
            {
                return true;
            }
            return IsMultiHorizonLineContains(point, false);
        }

        public override void ResetDefaultValue()
        {
            // Builds a fresh PercentageLine model and applies its freshly initialised level
            // configs, so the reset does not read NewLinePropertyManger's shared configs.
            PercentageLine model = new PercentageLine();
            model.InitLinePropertyConfigs();
            this.SetDefaultValue(model.LinePropertyConfigs, null);
        }

        /// <summary>
        /// Moves each checked level from the base price toward the end price by Scale times the
        /// gap, then maps that price back to screen Y at the first anchor's X. For example, base
        /// 10, end 12 and Scale 0.5 give 11, and base 12, end 10 and Scale 0.5 also give 11. Null
        /// and unchecked entries keep their previous point and price.
        /// </summary>
        private void UpdateCheckedLineConfigPoint()
        {
            foreach (var item in this.LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    double currPrice;
                    if (this._basePrice > this._endPrice)
                    {
                        currPrice = _basePrice - this._diffPrice * item.Scale;
                    }
                    else
                    {
                        currPrice = _basePrice + this._diffPrice * item.Scale;
                    }
                 
                    double currMouseY;
                    ChartFunction.GetMouseYbyYValue(currPrice,out currMouseY);
                    var newPoint = new Point(this._firstPoint.X, currMouseY);                
                    item.FirstPoint = newPoint;
                    item.Price = currPrice;
                }
            }
        }

        /// <summary>
        /// Checked levels are copied into the working list, so the sort below reassigns only
        /// _percentageLinePoints and leaves the order of LineConfigs alone.
        /// </summary>
        private void AddLinePoint()
        {
            foreach (var item in this.LineConfigs)
            {
                if (item.IsChecked)
                {
                    this._percentageLinePoints.Add(
                      new LinePropertyConfig { Index=item.Index,Brushkey = item.Brushkey, IsChecked = item.IsChecked, FirstPoint = item.FirstPoint, Opacity = item.Opacity });
                }
            }
            // When the first anchor is lower on screen (larger Y), entries run by increasing Y,
            // otherwise by decreasing Y; for scales between 0 and 1 the list therefore starts at
            // the base level and walks toward the first anchor.
            if (this._firstPoint.Y > this._secondPoint.Y)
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
            // Each band runs from the previous entry's Y to this entry's Y and takes this entry's
            // brush and opacity; n entries give n-1 bands, so a lone seed entry draws nothing.
            for (int i = 1; i < this._percentageLinePoints.Count; i++)
            {
                var currRectension = new Rect(new Point(leftX, this._percentageLinePoints[i - 1].FirstPoint.Y), new Point(rightX, this._percentageLinePoints[i].FirstPoint.Y));
                var currBackground = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(this._percentageLinePoints[i].Brushkey,this._percentageLinePoints[i].Opacity);
                drawingContext.DrawRectangle(currBackground,default(Pen), currRectension);
            }
        }
      
        public void drawLines(DrawingContext drawingContext, double leftX,double rightX)
        {
            // Bands are drawn first so the lines and text drawn afterwards appear on top of the
            // shading.
            this.DrawBackground(drawingContext,leftX,rightX);
            Point hPoint1 = new Point(leftX, _secondPoint.Y);
            Point hPoint2 = new Point(rightX, _secondPoint.Y);
            // A solid base line at the second anchor's price spans the full horizontal range,
            // followed by the dotted diagonal between the anchors.
            this.DrawTwoPointLine(drawingContext,_normalPen, hPoint1, hPoint2);
            this.DrawTwoPointLine(drawingContext, _dotPen, this._firstPoint, this._secondPoint);
            string format = ChartFunction.GetDigit();
            // IsShowTextMark is nullable, and both null and false hide the labels; the base label
            // pairs the base price with the fixed text 0.00%.
            if (this.IsShowTextMark.HasValue)
            {
                if (this.IsShowTextMark.Value)
                {
                    FormattedText mark = DrawlineUtil.GetFormattedText(_basePrice.ToString(format) + ", " + "0.00%", _lineBrush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                    Point markPoint = new Point(hPoint1.X + 2, hPoint2.Y - 18);
                    drawingContext.DrawText(mark, markPoint);
                }
            }
            this.DrawLinearGradientBrush(drawingContext, _dotPen, _lineBrush, format, leftX,rightX);
        }

        /// <summary>
        /// Draws a dotted horizontal line for each checked level at the Y set by
        /// UpdateCheckedLineConfigPoint and, when labels are on, its price and percentage. The
        /// percentage is negated when the base price is above the end price, so Scale 0.382 reads
        /// -38.20% on a falling retracement.
        /// </summary>
        private void DrawLinearGradientBrush(DrawingContext drawingContext, Pen dotPen, Brush brush, string format, double leftX, double rightX)
        {
            foreach (var item in this.LineConfigs)
            {
                if (item != null && item.IsChecked)
                {
                    Point basePoint1 = new Point(leftX, item.FirstPoint.Y);
                    Point basePoint2 = new Point(rightX, item.FirstPoint.Y);
                    // The label sits 4 px right of the left bound and 16 px above its line.
                    Point markPoint = new Point(basePoint1.X + 4, basePoint2.Y - 16);

                    drawingContext.DrawLine(dotPen, basePoint1, basePoint2);
                    if (this.IsShowTextMark.HasValue)
                    {
                        if (this.IsShowTextMark.Value)
                        {
                            FormattedText markText;
                            if (this._basePrice > this._endPrice)
                            {
                                markText = DrawlineUtil.GetFormattedText(item.Price.ToString(format) + ", " + (item.Scale * -100).ToString("F2") + "%", brush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                            }
                            else
                            {
                                markText = DrawlineUtil.GetFormattedText(item.Price.ToString(format) + ", " + (item.Scale * 100).ToString("F2") + "%", brush, Weldalio.UI.Theme.Fonts[FontKeys.Smallest]);
                            }

                            drawingContext.DrawText(markText, markPoint);

                        }
                    }
                }
            }
        }
    }
}
