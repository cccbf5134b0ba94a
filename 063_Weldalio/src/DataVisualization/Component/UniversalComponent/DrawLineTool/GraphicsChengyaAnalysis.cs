/*
 * Shows two horizontal levels across the whole plot area, a support line at the Y of lineStart and
 * a pressure line at the Y of lineEnd, each with a text label and a price. Draw records the label
 * rectangles, and Contains uses them: hovering a label opens a popup that converts both line
 * heights back to prices and passes them, with the latest close, to a ZhichengYali control.
 * SelectIndex (0 none, 1 support, 2 pressure) is shared by drawing, hit-testing and the popup, and
 * each assignment asks the chart to redraw. Handle moves and whole-line drags leave the lines in
 * place.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.DataVisualization.Interface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// A point with a negative X or Y means that line is not shown; the parameterless constructor
    /// sets both points to (-1, -1).
    /// </summary>
    public class GraphicsChengyaAnalysis : GraphicsGraffitiLine, ISelexIndexAnalysis
    {
        public override int ID => 98;

        public override string Name => "撑压分析线";

        /// <summary>
        /// Prices default to -1 and are only drawn as text; they come from the constructor or
        /// ResetPoints, not from the line positions.
        /// </summary>
        public double ZhiChengPrice { get; set; } = -1;
        public double YaliPrice { get; set; } = -1;

        protected Point lineStart;
        protected Point lineEnd;

        private ZhichengYali zhichengYali;
        private Popup lineTipPopup;

        private double LineWidth = 1;

        /// <summary>
        /// 0 means neither line is highlighted, 1 the support line, 2 the pressure line; read and
        /// written through SelectIndex.
        /// </summary>
        private uint _selectIndex = 0;

        /// <summary>
        /// Label hit boxes filled in by Draw; Contains tests whichever rectangles the most recent
        /// Draw left.
        /// </summary>
        private Rect rc_zhicheng;
        private Rect rc_yali;

        public GraphicsChengyaAnalysis(Point point1, Point point2, double priceZhicheng, double priceYali)
        {
            lineStart = point1;
            lineEnd = point2;
            ObjectColor = Colors.Yellow;
            ReloadKeyPointsList();

            ZhiChengPrice = priceZhicheng;
            YaliPrice = priceYali;
        }

        public GraphicsChengyaAnalysis() : this(new Point(-1, -1), new Point(-1, -1), -1, -1)
        {
        }

        /// <summary>
        /// KeyPoints is rebuilt so it stays in step with the new positions.
        /// </summary>
        public void ResetPoints(Point start, Point end, double priceZhicheng, double priceYali)
        {
            lineStart = start;
            lineEnd = end;
            ReloadKeyPointsList();
            ZhiChengPrice = priceZhicheng;
            YaliPrice = priceYali;
        }

        /// <summary>
        /// Index 0 is the support point and index 1 the pressure point, the order ReSetKeyPoints
        /// reads back.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.Add(lineStart);
            KeyPoints.Add(lineEnd);
        }

        /// <summary>
        /// Expects KeyPoints to hold at least two entries, as ReloadKeyPointsList leaves it.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            lineStart = KeyPoints[0];
            lineEnd = KeyPoints[1];
            return true;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (!IsVisible)
                return;
            Rect rc = ChartFunction.PlotAreaData().GetPlotArea();
            // Only the Y of each point places the line; X takes part solely in the shown/hidden
            // check.
            if (lineStart.X >= 0 && lineStart.Y >= 0)
            {
                Point left = new Point(rc.Left, lineStart.Y);
                Point right = new Point(rc.Right, lineStart.Y);

                Brush brush = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.DataUnchanged];
                Pen pen = Factory.CreateFrozenPen(brush, LineWidth);
                // The selected line gets the Blue6 brush and a pen one unit thicker, and its label
                // text uses the same brush.
                if (_selectIndex == 1)
                {
                    brush = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Blue6];
                    pen = Factory.CreateFrozenPen(brush, LineWidth + 1);
                }
                var pts = ChartHelpers.FixStraightLinePoints(left, right, pen.Thickness);
                drawingContext.DrawLine(pen, pts[0], pts[1]);

                // The support label box is 42 wide and 16 tall, starting 4 below the line at the
                // right edge; the text starts 2 in from the box's left side.
                Point p1 = new Point(right.X - 42, right.Y + 16 + 4);
                Point p2 = new Point(right.X, right.Y + 4);
                rc_zhicheng = new Rect(p1, p2);
                var formattedText = Weldalio.UI.Theme.Fonts.MakeFormattedText("支撑位", brush, Weldalio.UI.Theme.Fonts.Smaller);
                p1 = new Point(right.X - 40, right.Y + 4);
                drawingContext.DrawText(formattedText, p1);
                // The price shows as many decimals as the current market reports, so 2 digits
                // gives the format string F2.
                formattedText = Weldalio.UI.Theme.Fonts.MakeFormattedText(ZhiChengPrice.ToString(string.Format("F{0}", ChartFunction.CurrentSecurity.Market.Info.DecimalDigits)), brush, Weldalio.UI.Theme.Fonts.Smaller);
                p1 = new Point(left.X, right.Y + 4);
                drawingContext.DrawText(formattedText, p1);
            }
            if (lineEnd.X >= 0 && lineEnd.Y >= 0)
            {
                Point left = new Point(rc.Left, lineEnd.Y);
                Point right = new Point(rc.Right, lineEnd.Y);

                Brush brush = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.DataUnchanged];
                Pen pen = Factory.CreateFrozenPen(brush, LineWidth);
                if (_selectIndex == 2)
                {
                    brush = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Blue6];
                    pen = Factory.CreateFrozenPen(brush, LineWidth + 1);
                }
                var pts = ChartHelpers.FixStraightLinePoints(left, right, pen.Thickness);
                drawingContext.DrawLine(pen, pts[0], pts[1]);

                // The pressure label box sits 4 above the line instead of below it, again 42 by 16
                // at the right edge.
                Point p1 = new Point(right.X - 42, right.Y - 16 - 4);
                Point p2 = new Point(right.X, right.Y - 4);
                rc_yali = new Rect(p1, p2);
                var formattedText = Weldalio.UI.Theme.Fonts.MakeFormattedText("压力位", brush, Weldalio.UI.Theme.Fonts.Smaller);
                p1 = new Point(right.X - 40, right.Y - 16 - 4);
                drawingContext.DrawText(formattedText, p1);
                formattedText = Weldalio.UI.Theme.Fonts.MakeFormattedText(YaliPrice.ToString(string.Format("F{0}", ChartFunction.CurrentSecurity.Market.Info.DecimalDigits)), brush, Weldalio.UI.Theme.Fonts.Smaller);
                p1 = new Point(left.X, right.Y + 4);
                drawingContext.DrawText(formattedText, p1);
            }
        }

        public override bool Contains(Point point)
        {
            // Each line is tested over the full plot width with a pen LineHitTestWidth wide, the
            // same span Draw paints.
            var plotAra = ChartFunction.PlotAreaData().GetPlotArea();
            Point firstLineLeft = new Point(plotAra.Left, lineStart.Y);
            Point firstLineRight = new Point(plotAra.Right, lineStart.Y);
            Point secendLineLeft = new Point(plotAra.Left, lineEnd.Y);
            Point secendLineRight = new Point(plotAra.Right, lineEnd.Y);

            LineGeometry _lineGeometry1 = new LineGeometry(firstLineLeft, firstLineRight);
            LineGeometry _lineGeometry2 = new LineGeometry(secendLineLeft, secendLineRight);
            bool zhichengselect = _lineGeometry1.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            bool yaliselect = _lineGeometry2.StrokeContains(Weldalio.UI.Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
            // Support wins when the point is near both lines; moving off both clears a non-zero
            // selection. Every assignment triggers a redraw through the SelectIndex setter.
            if (zhichengselect)
            {
                SelectIndex = 1;
            }
            else if (yaliselect)
            {
                SelectIndex = 2;
            }
            else if (SelectIndex > 0)
            {
                SelectIndex = 0;
            }
            if (rc_yali.Contains(point) || rc_zhicheng.Contains(point))
            {
                // The popup and its control are built on the first label hover and reused
                // afterwards.
                if (lineTipPopup == null)
                {
                    zhichengYali = new ZhichengYali(this);
                    // When the ChengYaXianVote setting is off (it defaults to on) the control's
                    // feedback part is hidden.
                    if (!Helpers.GetSpecialConfig(Sdk.Functions.ChengYaXianVote, true))
                    {
                        zhichengYali.HideFeedBack();
                    }

                    lineTipPopup = new Popup()
                    {
                        Height = double.NaN,
                        AllowsTransparency = true,
                        Placement = PlacementMode.Mouse,
                        VerticalOffset = -10,
                        Child = zhichengYali
                    };
                    // These handlers keep the popup open while the pointer is over the popup
                    // itself and close it when the pointer leaves.
                    lineTipPopup.MouseEnter += (sender, e) =>
                    {
                        lineTipPopup.IsOpen = true;
                    };
                    lineTipPopup.MouseLeave += (sender, e) =>
                    {
                        lineTipPopup.IsOpen = false;
                    };
                }
                lineTipPopup.IsOpen = true;
                // Prices are read back from the line heights with GetYValueByMouseY and shown with
                // two decimals, independent of the market digits used in Draw; the last cached
                // candle's close is the first input to ModifyFenXi. Any exception, such as Last()
                // on an empty candle cache, is only logged, and the popup stays open with its
                // earlier text.
                try
                {
                    zhichengYali.YaliRun.Text = ChartFunction.DataProvider.candleDataCollection.GetYValueByMouseY(lineEnd.Y).ToString("F2");
                    zhichengYali.ZhichengRun.Text = ChartFunction.DataProvider.candleDataCollection.GetYValueByMouseY(lineStart.Y).ToString("F2");
                    zhichengYali.ModifyFenXi(
                        ChartFunction.DataProvider.candleDataCollection.GetAllCandleCacheData().Last().Value[QuoteFields.close].ValueAsDouble(),
                             ChartFunction.DataProvider.candleDataCollection.GetYValueByMouseY(lineStart.Y),
                        ChartFunction.DataProvider.candleDataCollection.GetYValueByMouseY(lineEnd.Y)
                        );
                }
                catch
                {
                    Logger.Debug("数据有误", true);
                }
                // The pressure label takes precedence when the point lies in both boxes; the
                // control receives the same index.
                SelectIndex = rc_yali.Contains(point) ? (uint)2 : 1;
                ((ISelexIndexAnalysis)zhichengYali).SelectIndex = rc_yali.Contains(point) ? (uint)2 : 1;
            }
            else
            {
                // Leaving both labels closes the popup, but it is kept for reuse.
                if (lineTipPopup != null)
                {
                    lineTipPopup.IsOpen = false;
                }
            }
            // Only the line strokes count as a hit; a label alone opens the popup but returns
            // false.
            return zhichengselect || yaliselect;
        }

        public override int HandleCount => 2;
        /// <summary>
        /// Any assignment, even of the current value, calls ChartFunction.RefreshDrawing.
        /// </summary>
        public uint SelectIndex { get { return _selectIndex; } set { _selectIndex = value; ChartFunction.RefreshDrawing(); } }
        /// <summary>
        /// Handle 1 maps to lineStart and any other number to lineEnd. The shared AnchorPoint
        /// object is updated and returned, so an earlier result changes with later calls.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // 1, 2 的顺序
            AnchorPoint.Point = handleNumber == 1 ? lineStart : lineEnd;
            return AnchorPoint;
        }

        /// <summary>
        /// When selected, returns 1 near the support line, 2 near the pressure line and -1
        /// elsewhere, without the side effects of Contains. When not selected it goes through
        /// Contains, returning 0 for a hit and -1 otherwise, so it can change SelectIndex and open
        /// or close the popup.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
            {
                int returnValue = -1;
                Rect plotAra = ChartFunction.PlotAreaData().GetPlotArea();
                Point firstLineLeft = new Point(plotAra.Left, lineStart.Y);
                Point firstLineRight = new Point(plotAra.Right, lineStart.Y);
                Point secendLineLeft = new Point(plotAra.Left, lineEnd.Y);
                Point secendLineRight = new Point(plotAra.Right, lineEnd.Y);

                LineGeometry _lineGeometry1 = new LineGeometry(firstLineLeft, firstLineRight);
                LineGeometry _lineGeometry2 = new LineGeometry(secendLineLeft, secendLineRight);
                bool zhichengselect = _lineGeometry1.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
                bool yaliselect = _lineGeometry2.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
                if (zhichengselect)
                {
                    returnValue = 1;
                }
                else if (yaliselect)
                {
                    returnValue = 2;
                }
                else if (returnValue > 0)
                {
                    returnValue = 0;
                }
                return returnValue;
            }
            else
            {
                if (Contains(point))
                {
                    return 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Every handle shows the default cursor.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            //鼠标样式修复
            return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// Empty, so dragging a handle leaves both lines where they are.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
        }

        /// <summary>
        /// Also empty; the lines stay put during a whole-line drag.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
        }
    }
}
