/*
 * Draws horizontal price levels across the chart's plot area, between a base price and a 1.000
 * price at the 0.809, 0.618, 0.500, 0.382 and 0.191 ratios, and lets the user hover over, pick and
 * highlight one level. Draw turns each price into a screen y value, paints the lines and labels,
 * and stores seven line geometries in a fixed order. Contains and MakeHitTest later walk that list
 * to turn a mouse point into a level index. The index is kept in _selectIndex through the
 * SelectIndex property, whose setter asks the chart to redraw, so Draw then paints the chosen
 * level in the highlight colour. Contains also watches a small label area at the right end of the
 * 1.000 line and opens a popup panel there, fed with the last close price and the prices under the
 * two key points. Until Draw has run, the stored list is empty and every stroke hit test misses.
 */
using Weldalio.Core.Interfaces;
using Weldalio.DataVisualization.Component.UniversalComponent;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// Level positions come only from d100Price and dBasePrice. The two key points in lineStart and
    /// lineEnd are not read by Draw; they feed the handles, KeyPoints and the prices that Contains
    /// passes to the popup panel.
    /// </summary>
    public class GraphicsGoldenAnalysis : GraphicsGraffitiLine, ISelexIndexAnalysis
    {
        /// <summary>
        /// Popup panel, created in Contains on the first hover over the label area and reused
        /// afterwards; each later hover refreshes it through ModifyFenXi.
        /// </summary>
        private HuangjinFenge zhichengYali;
        #region 属性
        public override Int32 ID =>
            #region 数值
            99;
        #endregion
        public override string Name =>
            #region 数值
            "黄金分割线";
        #endregion

        /// <summary>
        /// Price at which the 1.000 level is drawn and the upper end of the ratio scale; it starts
        /// at -1 until a constructor or ResetPoints sets it.
        /// </summary>
        public double d100Price //1.000对应的价格
        {
            get;
            set;
        } = -1;
        /// <summary>
        /// Price of the base line, from which every ratio level is measured toward d100Price; it
        /// also starts at -1.
        /// </summary>
        public double dBasePrice //基准线1的价格
        {
            get;
            set;
        } = -1;

        /// <summary>
        /// Start key point; it is mirrored as KeyPoints[0] and returned for handle 1.
        /// </summary>
        protected Point lineStart;
        protected Point lineEnd;
        /// <summary>
        /// Written by Draw in the order base, 1.000, 0.809, 0.618, 0.500, 0.382, 0.191. The hit
        /// tests turn a line's position in this list into its selection index, so the order must
        /// match the index checks in Draw.
        /// </summary>
        private List<LineGeometry> listGeometry = new List<LineGeometry>();

        private Popup lineTipPopup; //提示框
        /// <summary>
        /// 0 means nothing is selected. 1 to 6 name the 1.000 line down to the 0.191 line, and 7
        /// names the base line, matching the checks in Draw. It is normally written through
        /// SelectIndex so the chart redraws.
        /// </summary>
        private uint _selectIndex = 0;
        /// <summary>
        /// Base stroke width. Unselected base and 1.000 lines use it as it is; highlighted lines
        /// and the shared dotted pen use it plus one.
        /// </summary>
        private double LineWidth = 1.0;
        /// <summary>
        /// Set only in Draw while the 1.000 line is visible, so at other times it keeps the area
        /// from the last such draw. Normally it spans 70 by 20 pixels above the right end of the
        /// line; near the plot's top it moves below the line.
        /// </summary>
        private Rect rc_zhicheng; //支撑阻力分析区域
        #endregion

        #region 构造函数
        /// <param name="point1">start point.</param>
        /// <param name="point2">end point.</param>
        public GraphicsGoldenAnalysis(Point point1, Point point2, double priceZhicheng, double priceYali)
        {
            // Initialize coordinates.
            this.lineStart = point1;
            this.lineEnd = point2;
            ObjectColor = Colors.Yellow;
            // KeyPoints is rebuilt from the two points just assigned, so this call must follow
            // those assignments.
            ReloadKeyPointsList();
            // priceZhicheng becomes the 1.000 price and priceYali the base price; the drawn levels
            // are computed from these two prices, not from the points.
            d100Price = priceZhicheng;
            dBasePrice = priceYali;
        }
        /// <summary>
        /// Both points and both prices start at -1, the same default the price properties carry;
        /// ResetPoints can later supply real values.
        /// </summary>
        public GraphicsGoldenAnalysis() : this(new Point(-1, -1), new Point(-1, -1), -1, -1)
        {
        }
        #endregion
        #region 方法
        /// <param name="start">start point.</param>
        /// <param name="end">end point.</param>
        public void ResetPoints(Point start, Point end, double priceZhicheng, double priceYali)
        {
            #region 数值
            // Same order as the constructor: the points first, then KeyPoints rebuilt from them,
            // then the prices. Nothing here redraws, so the new prices appear on the next Draw.
            this.lineStart = start;
            this.lineEnd = end;
            ReloadKeyPointsList();
            d100Price = priceZhicheng;
            dBasePrice = priceYali;
            #endregion 
        }

        public override void ReloadKeyPointsList()
        {
            #region 数值
            // Clearing first leaves exactly two entries, the start at index 0 and the end at index
            // 1, which ReSetKeyPoints reads back.
            KeyPoints.Clear();
            KeyPoints.Add(lineStart);
            KeyPoints.Add(lineEnd);
            #endregion 
        }
        public override bool ReSetKeyPoints()
        {
            #region 数值
            // Reverse of ReloadKeyPointsList: it copies the key points back into the fields.
            // KeyPoints must hold at least two entries, and the method always reports success.
            this.lineStart = KeyPoints[0];
            this.lineEnd = KeyPoints[1];

            return true;
            #endregion 
        }
        #endregion

        #region 基础方法
        public override void Draw(DrawingContext drawingContext)
        {
            #region 数值
            // Horizontal gap in pixels between the plot's left edge and each level's price label.
            double TextLeftMargin = 2.0;

            // A hidden drawing returns before listGeometry is rebuilt, so hit tests keep using the
            // lines from the last visible draw.
            if (!IsVisible) return;
            PlotAreaData plotAreaData = ChartFunction.PlotAreaData();
            Rect rcPlotArea = plotAreaData.GetPlotArea();

            List<LineGeometry> listTmp = new List<LineGeometry>();
            #region 计算坐标点
            // Every level is measured from dBasePrice toward d100Price by the signed gap. For
            // example, base 10 and top 20 give a gap of 10, so 0.618 is at 16.18 and 0.191 is at
            // 11.91. If d100Price is below dBasePrice, the levels sit below the base line.
            double priceDiff = d100Price - dBasePrice;
            double p809 = priceDiff * 0.809 + dBasePrice;
            double p618 = priceDiff * 0.618 + dBasePrice;
            double p500 = priceDiff * 0.5 + dBasePrice;
            double p382 = priceDiff * 0.382 + dBasePrice;
            double p191 = priceDiff * 0.191 + dBasePrice;
            // Without a data provider, or with no y-axis ranges, there is no price-to-pixel
            // mapping. Nothing is drawn in that case and listGeometry keeps its previous lines.
            if (ChartFunction.DataProvider == null || ((ContinousAxis<double>)((IBaseOuterDataProvider)ChartFunction.DataProvider.candleDataCollection).GetYAxis()).ranges.Count == 0) return;
            // All seven points share the plot's horizontal centre and differ only in y; the x
            // value matters only in the visibility checks below.
            Point pointBase = new Point((rcPlotArea.Left + rcPlotArea.Right) / 2, ChartFunction.GetMouseYbyYValue(dBasePrice)); //基准线对应的y值
            Point point100 = new Point((rcPlotArea.Left + rcPlotArea.Right) / 2, ChartFunction.GetMouseYbyYValue(d100Price)); //1.000对应的y值
            Point point809 = new Point((rcPlotArea.Left + rcPlotArea.Right) / 2, ChartFunction.GetMouseYbyYValue(p809));//0.809对应的y值
            Point point618 = new Point((rcPlotArea.Left + rcPlotArea.Right) / 2, ChartFunction.GetMouseYbyYValue(p618));//0.618对应的Y值
            Point point500 = new Point((rcPlotArea.Left + rcPlotArea.Right) / 2, ChartFunction.GetMouseYbyYValue(p500));//0.500对应的Y值
            Point point382 = new Point((rcPlotArea.Left + rcPlotArea.Right) / 2, ChartFunction.GetMouseYbyYValue(p382));//0.382对应的Y值
            Point point191 = new Point((rcPlotArea.Left + rcPlotArea.Right) / 2, ChartFunction.GetMouseYbyYValue(p191));//0.191对应的Y值
            #endregion
            // NormalBrushes colours unselected lines and labels, and TextBrushes the selected one.
            // The dotted pen is one pixel wider than LineWidth and is shared by the five ratio
            // levels when they are not selected.
            Brush NormalBrushes = Theme.Brushes[BrushKeys.DataUnchanged];
            Brush TextBrushes = Theme.Brushes[BrushKeys.Blue6];
            Pen pen = Factory.CreateFrozenPen(NormalBrushes, LineWidth + 1, DashStyles.Dot);
            #region 画图
            #region 基准线1
            // Within a completed Draw, a level is drawn and stored only when its point has
            // non-negative coordinates; otherwise a zero-length placeholder takes its slot. Each
            // full pass therefore stores seven entries in a fixed order, and the index found by
            // hit testing still names the right level.
            if (pointBase.X >= 0 && pointBase.Y >= 0)
            {
                Point Base_point1 = new Point(rcPlotArea.Left, pointBase.Y);
                Point Base_point2 = new Point(rcPlotArea.Right, pointBase.Y);
                listTmp.Add(new LineGeometry(Base_point1, Base_point2));
                // Index 7 is the base line. The hit tests would count a hit on the first stored
                // line as 0, but 0 means no selection, so they map it to 7.
                if (this._selectIndex == 7)
                {
                    ChartHelpers.DrawLineAndFixPoints(Base_point1, Base_point2, drawingContext, Factory.CreateFrozenPen(TextBrushes, LineWidth+1), LineWidth + 1);
                    // The label shows the price with two decimals; for example, a base of 10 gives
                    // base(10.00), drawn just right of the left edge.
                    FormattedText formattedText01 = Theme.Fonts.MakeFormattedText("base(" + dBasePrice.ToString("F2") + ")", TextBrushes, Theme.Fonts.Smaller);
                    Point textPoint = new Point(Base_point1.X + TextLeftMargin, Base_point2.Y);
                    drawingContext.DrawText(formattedText01, textPoint);
                }
                else
                {
                    ChartHelpers.DrawLineAndFixPoints(Base_point1, Base_point2, drawingContext, Factory.CreateFrozenPen(NormalBrushes, LineWidth), 1);
                    FormattedText formattedText01 = Theme.Fonts.MakeFormattedText("base(" + dBasePrice.ToString("F2") + ")", NormalBrushes, Theme.Fonts.Smaller);
                    Point textPoint = new Point(Base_point1.X + TextLeftMargin, Base_point2.Y);
                    drawingContext.DrawText(formattedText01, textPoint);
                }
            }
            else listTmp.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));//添加一个假线段，防止出现未知问题
            #endregion

            #region 价格1.000对应点
            if (point100.X >= 0 && point100.Y >= 0)
            {
                Point point100_point1 = new Point(rcPlotArea.Left, point100.Y);
                Point point100_point2 = new Point(rcPlotArea.Right, point100.Y);
                listTmp.Add(new LineGeometry(point100_point1, point100_point2));

                // First form of the hover area: from 70 pixels left of the right edge and 20
                // pixels above the line, down to the line's right end. For example, right 800 and
                // y 300 give the rectangle from (730, 280) to (800, 300).
                Point Center_rc = new Point(point100_point2.X - 70, point100_point2.Y - 16 - 4);
                rc_zhicheng = new Rect(Center_rc, point100_point2);//支撑阻力的范围

                FormattedText zhichengzuli = null;
                if (this._selectIndex == 1)
                {
                    Pen zhichengyali01 = Factory.CreateFrozenPen(TextBrushes, LineWidth + 1);
                    ChartHelpers.DrawLineAndFixPoints(point100_point1, point100_point2, drawingContext, zhichengyali01, LineWidth + 1);
                    FormattedText formattedText11 = Theme.Fonts.MakeFormattedText("1.000(" + d100Price.ToString("F2") + ")", TextBrushes, Theme.Fonts.Smaller);
                    // Center_rc is reused as the position of the 1.000 price label; rc_zhicheng
                    // was already built from its earlier value.
                    Center_rc = new Point(point100_point1.X + TextLeftMargin, point100_point2.Y);
                    drawingContext.DrawText(formattedText11, Center_rc);

                    // This second text goes at the right end of the line and marks the area that
                    // opens the popup in Contains.
                    zhichengzuli = Theme.Fonts.MakeFormattedText("黄金分割线", TextBrushes, Theme.Fonts.Smaller);
                }
                else
                {
                    Pen zhichengyali001 = Factory.CreateFrozenPen(NormalBrushes, LineWidth);
                    ChartHelpers.DrawLineAndFixPoints(point100_point1, point100_point2, drawingContext, zhichengyali001, 1);
                    FormattedText formattedText11 = Theme.Fonts.MakeFormattedText("1.000(" + d100Price.ToString("F2") + ")", NormalBrushes, Theme.Fonts.Smaller);
                    Center_rc = new Point(point100_point1.X + TextLeftMargin, point100_point2.Y);
                    drawingContext.DrawText(formattedText11, Center_rc);

                    zhichengzuli = Theme.Fonts.MakeFormattedText("黄金分割线", NormalBrushes, Theme.Fonts.Smaller);
                }
                // Default label position: 65 pixels left of the right edge and 20 pixels above the
                // line, inside the hover area.
                Point textPoint = new Point(point100_point2.X - 65, point100_point2.Y - 16 - 4);
                // If the label would reach above the plot's top edge, both the label and the hover
                // area move below the line. For example, with top 0 and y 10 the label sits at y
                // 10, and the area runs from y 10 to 26, starting 65 pixels left of the right
                // edge.
                if (point100_point2.Y - 16 < rcPlotArea.Top)
                {
                    textPoint = new Point(point100_point2.X - 65, point100_point2.Y);
                    this.rc_zhicheng = new Rect(textPoint, new Point(rcPlotArea.Right, point100_point2.Y + 16));
                }
                drawingContext.DrawText(zhichengzuli, textPoint);
            }
            else listTmp.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));//添加一个假线段，防止出现未知问题
            #endregion

            #region 0.809对应点
            // The five ratio levels follow one pattern and differ only in price, label text and
            // selection index, from 2 for 0.809 through 6 for 0.191.
            if (point809.X >= 0 && point809.Y >= 0)
            {
                Point point809_point1 = new Point(rcPlotArea.Left, point809.Y);
                Point point809_point2 = new Point(rcPlotArea.Right, point809.Y);
                listTmp.Add(new LineGeometry(point809_point1, point809_point2));
                Point textPoint = new Point(point809_point1.X + TextLeftMargin, point809_point2.Y);
                if (_selectIndex == 2)
                {
                    Pen Pen0809 = Factory.CreateFrozenPen(TextBrushes, LineWidth + 1);
                    ChartHelpers.DrawLineAndFixPoints(point809_point1, point809_point2, drawingContext, Pen0809, LineWidth + 1);
                    // The label shows the computed level price; for example, base 10 and top 20
                    // give 0.809(18.09).
                    FormattedText formattedText0809 = Theme.Fonts.MakeFormattedText("0.809(" + p809.ToString("F2") + ")", TextBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0809, textPoint);
                }
                else
                {
                    // Unselected ratio levels use the shared dotted pen and its thickness.
                    ChartHelpers.DrawLineAndFixPoints(point809_point1, point809_point2, drawingContext, pen, pen.Thickness);
                    FormattedText formattedText0809 = Theme.Fonts.MakeFormattedText("0.809(" + p809.ToString("F2") + ")", NormalBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0809, textPoint);
                }
            }
            else listTmp.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));//添加一个假线段，防止出现未知问题
            #endregion

            #region 0.618对应点
            if (point618.X >= 0 && point618.Y >= 0)
            {
                Point point618_point1 = new Point(rcPlotArea.Left, point618.Y);
                Point point618_point2 = new Point(rcPlotArea.Right, point618.Y);
                listTmp.Add(new LineGeometry(point618_point1, point618_point2));
                Point textPoint = new Point(point618_point1.X + TextLeftMargin, point618_point2.Y);
                if (_selectIndex == 3)
                {
                    Pen Pen0618 = Factory.CreateFrozenPen(TextBrushes, LineWidth + 1);
                    ChartHelpers.DrawLineAndFixPoints(point618_point1, point618_point2, drawingContext, Pen0618, LineWidth + 1);
                    FormattedText formattedText0618 = Theme.Fonts.MakeFormattedText("0.618(" + p618.ToString("F2") + ")", TextBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0618, textPoint);
                }
                else
                {
                    ChartHelpers.DrawLineAndFixPoints(point618_point1, point618_point2, drawingContext, pen, pen.Thickness);
                    FormattedText formattedText0618 = Theme.Fonts.MakeFormattedText("0.618(" + p618.ToString("F2") + ")", NormalBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0618, textPoint);
                }
            }
            else listTmp.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));//添加一个假线段，防止出现未知问题
            #endregion

            #region 0.500对应点
            if (point500.X >= 0 && point500.Y >= 0)
            {
                Point point500_point1 = new Point(rcPlotArea.Left, point500.Y);
                Point point500_point2 = new Point(rcPlotArea.Right, point500.Y);
                listTmp.Add(new LineGeometry(point500_point1, point500_point2));
                Point textPoint = new Point(point500_point1.X + TextLeftMargin, point500_point2.Y);
                if (_selectIndex == 4)
                {
                    Pen Pen0500 = Factory.CreateFrozenPen(TextBrushes, LineWidth + 1);
                    ChartHelpers.DrawLineAndFixPoints(point500_point1, point500_point2, drawingContext, Pen0500, LineWidth + 1);
                    FormattedText formattedText0500 = Theme.Fonts.MakeFormattedText("0.500(" + p500.ToString("F2") + ")", TextBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0500, textPoint);
                }
                else
                {
                    ChartHelpers.DrawLineAndFixPoints(point500_point1, point500_point2, drawingContext, pen, pen.Thickness);
                    FormattedText formattedText0500 = Theme.Fonts.MakeFormattedText("0.500(" + p500.ToString("F2") + ")", NormalBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0500, textPoint);
                }
            }
            else listTmp.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));//添加一个假线段，防止出现未知问题
            #endregion

            #region 0.382对应点
            if (point382.X >= 0 && point382.Y >= 0)
            {
                Point point382_point1 = new Point(rcPlotArea.Left, point382.Y);
                Point point382_point2 = new Point(rcPlotArea.Right, point382.Y);
                listTmp.Add(new LineGeometry(point382_point1, point382_point2));
                Point textPoint = new Point(point382_point1.X + TextLeftMargin, point382_point2.Y);
                if (_selectIndex == 5)
                {
                    Pen Pen0382 = Factory.CreateFrozenPen(TextBrushes, LineWidth + 1);
                    ChartHelpers.DrawLineAndFixPoints(point382_point1, point382_point2, drawingContext, Pen0382, LineWidth + 1);
                    FormattedText formattedText0382 = Theme.Fonts.MakeFormattedText("0.382(" + p382.ToString("F2") + ")", TextBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0382, textPoint);
                }
                else
                {
                    ChartHelpers.DrawLineAndFixPoints(point382_point1, point382_point2, drawingContext, pen, pen.Thickness);
                    FormattedText formattedText0382 = Theme.Fonts.MakeFormattedText("0.382(" + p382.ToString("F2") + ")", NormalBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0382, textPoint);
                }
            }
            else listTmp.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));//添加一个假线段，防止出现未知问题
            #endregion

            #region 0.191对应点
            if (point191.X >= 0 && point191.Y >= 0)
            {
                Point point191_point1 = new Point(rcPlotArea.Left, point191.Y);
                Point point191_point2 = new Point(rcPlotArea.Right, point191.Y);
                listTmp.Add(new LineGeometry(point191_point1, point191_point2));
                Point textPoint = new Point(point191_point1.X + TextLeftMargin, point191_point2.Y);
                if (_selectIndex == 6)
                {
                    Pen Pen0191 = Factory.CreateFrozenPen(TextBrushes, LineWidth + 1);
                    ChartHelpers.DrawLineAndFixPoints(point191_point1, point191_point2, drawingContext, Pen0191, LineWidth + 1);
                    FormattedText formattedText0191 = Theme.Fonts.MakeFormattedText("0.191(" + p191.ToString("F2") + ")", TextBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0191, textPoint);
                }
                else
                {
                    ChartHelpers.DrawLineAndFixPoints(point191_point1, point191_point2, drawingContext, pen, pen.Thickness);
                    FormattedText formattedText0191 = Theme.Fonts.MakeFormattedText("0.191(" + p191.ToString("F2") + ")", NormalBrushes, Theme.Fonts.Smaller);
                    drawingContext.DrawText(formattedText0191, textPoint);
                }
            }
            else listTmp.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));//添加一个假线段，防止出现未知问题
            #endregion
            #endregion
            // The finished list replaces the stored one in a single assignment, so hit tests that
            // copy it under the lock get a complete list, never one still being filled.
            lock (listGeometry)
            {
                listGeometry = listTmp.ToList();
            }
            #endregion
        }
        #region 命中测试
        public override bool Contains(Point point)
        {
            #region 数值
            bool flag = false;
            // The selection is reset before the search. Each write to SelectIndex, including each
            // step of the count below, calls RefreshDrawing.
            SelectIndex = 0;
            List<LineGeometry> listTmp = null;
            // The loop works on a copy taken under the lock, so a list swapped in by Draw
            // meanwhile does not affect it.
            lock (listGeometry)
            {
                listTmp = listGeometry.ToList();
            }
            // Counting misses turns the first hit into its list position. The 0.618 line is
            // fourth, so three misses leave the count at 3, which Draw reads as 0.618. A hit on
            // the first entry, the base line, leaves 0, which is changed to 7. LineHitTestWidth
            // sets how close the point must come to a stroke.
            foreach (var v_LineGeometry in listTmp)
            {
                if (v_LineGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point))
                {
                    flag = true;
                    if (SelectIndex == 0)
                    {
                        SelectIndex = 7;
                        break;
                    }
                    break;
                }
                else
                {
                    SelectIndex++;
                }
            }
            // With no hit, the count has run up to the list length, so it is set back to 0.
            if (flag == false)
            {
                SelectIndex = 0;
            }
            // This check is separate from the stroke search. A point inside the label area opens
            // the analysis popup and selects the 1.000 line even when no stroke was hit, yet the
            // returned flag still reflects only the stroke test.
            if (rc_zhicheng.Contains(point))
            {
                // The popup and its panel are built once and reused. The panel keeps the prices
                // passed at creation; later hovers refresh it through ModifyFenXi.
                if (lineTipPopup == null)
                {
                    zhichengYali = new HuangjinFenge(this, d100Price, dBasePrice);//支撑阻力分析
                    // HideFeedBack is called when GetSpecialConfig returns false for this key,
                    // with true as the default.
                    if (!Helpers.GetSpecialConfig(Functions.SpecialData表示客户是否显示反馈, true))
                    {
                        zhichengYali.HideFeedBack();
                    }
                    // The popup opens at the mouse, offset 10 pixels upward, and a NaN height lets
                    // it size to its content.
                    lineTipPopup = new Popup
                    {
                        Height = double.NaN,
                        AllowsTransparency = true,
                        Placement = PlacementMode.Mouse,
                        VerticalOffset = -10,
                        Child = zhichengYali,
                    };
                    // The popup is anchored to the chart canvas, so its placement is relative to
                    // the chart.
                    lineTipPopup.PlacementTarget = ChartFunction.Containers.GetChartCanvas().AsPanel();
                    // The popup stays open while the mouse is over it and closes when the mouse
                    // leaves it.
                    lineTipPopup.MouseEnter += (sender, e) =>
                    {
                        if (!lineTipPopup.IsOpen)
                        {
                            lineTipPopup.IsOpen = true;
                        }
                    };

                    lineTipPopup.MouseLeave += (sender, e) =>
                    {
                        lineTipPopup.IsOpen = false;
                    };
                }
                if (!lineTipPopup.IsOpen)
                {
                    lineTipPopup.IsOpen = true;
                }
                try
                {
                    // The panel is fed the close of the last cached candle and the prices at the y
                    // values of the two key points. Any exception, such as Last throwing on an
                    // empty cache, is caught and only logged, and the panel keeps its previous
                    // values.
                    zhichengYali.ModifyFenXi(
                                                     ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData().Last().Value[Weldalio.Core.QuoteFields.close].ValueAsDouble(),
                                                     ChartFunction.DataProvider.candleDataCollection.GetYValueByMouseY(lineStart.Y),
                                                     ChartFunction.DataProvider.candleDataCollection.GetYValueByMouseY(lineEnd.Y)
                                                     );
                }
                catch
                {
                    Logger.Debug("数据有误", true);
                }
                // Selects the 1.000 line both here and in the panel, overriding any index found by
                // the stroke search.
                SelectIndex =1;
                ((ISelexIndexAnalysis)zhichengYali).SelectIndex =1;
            }
            else if (lineTipPopup != null)
            {
                // Outside the label area, an existing popup is closed.
                lineTipPopup.IsOpen = false;
            }
            return flag;
            #endregion
        }
        #endregion
        public override Int32 HandleCount
        {
            get
            {
                // Two handles, one per key point; GetHandle maps the number to a point.
                return 2;
            }
        }
        /// <summary>
        /// Part of ISelexIndexAnalysis. Every write triggers a chart redraw, even when the value is
        /// unchanged, so Draw repaints the highlight.
        /// </summary>
        public uint SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                _selectIndex = value;
                ChartFunction.RefreshDrawing();
            }
        }
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            #region 数值
            // Handle 1 gives the start point and any other number the end point. The same
            // AnchorPoint object is updated and returned on every call.
            AnchorPoint.Point = (handleNumber == 1 ? lineStart : lineEnd);
            return AnchorPoint;
            #endregion 
        }

        public override int MakeHitTest(Point point)
        {
            // When selected, the same stroke search as in Contains runs on a local counter and
            // returns 1 to 7 for a hit line, or -1 for a miss. This path neither changes
            // SelectIndex nor touches the popup.
            if (this.IsSelected)
            {
                int selectIndexTmp = 0;
                //任意一点拉升且选中时，优先判断每一线条，以便拉动
                List<LineGeometry> listTmp = null;
                bool flag = false;
                lock (listGeometry)
                {
                    listTmp = listGeometry.ToList();
                }
                foreach (var v_LineGeometry in listTmp)
                {
                    if (v_LineGeometry.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point))
                    {
                        flag = true;
                        if (selectIndexTmp == 0)
                        {
                            selectIndexTmp = 7;
                            break;
                        }
                        break;
                    }
                    else
                    {
                        selectIndexTmp++;
                    }
                }
                if (flag == false)
                {
                    return -1;//非拉伸点
                }
                else
                {
                    return selectIndexTmp;
                }
            }

            else
            {
                // When not selected, Contains decides, and its side effects apply. A stroke hit
                // returns 0 and anything else returns -1, so hovering only over the label area
                // still returns -1 here.
                if (Contains(point))
                {
                    return 0;
                }
                return -1;
            }
        }


        public override Cursor GetHandleCursor(int handleNumber)
        {
            // The same default cursor is returned for every handle number.
            return HelperFunctions.DefaultCursor;
        }

        #endregion
        public override void MoveHandleTo(Point point, int handleNumber)
        {
        }

        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
        }
    }
}
