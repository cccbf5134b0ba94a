/*
 * Draws two horizontal lines across the whole plot width, one at lineStart.Y labelled 支撑位 with
 * ZhiChengPrice and one at lineEnd.Y labelled 压力位 with YaliPrice, each skipped while its point is
 * negative. Draw records a small label rectangle beside the right end of each line, and Contains
 * uses them to open a ZhichengYali popup filled with values read back from the chart. Hit testing
 * writes SelectIndex, each write asks the chart to redraw, and Draw then highlights the selected
 * line. The handle-move and drag overrides leave the points unchanged; ResetPoints and
 * ReSetKeyPoints reposition the lines.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DrawLineLib.Define;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.Core;
using System;
using Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsChengyaAnalysis : GraphicsGraffitiLine, ISelexIndexAnalysis
    {
        /// <summary>
        /// Pixel positions of the two lines; only their Y is used for drawing and hit testing, and
        /// a negative coordinate hides that line in Draw.
        /// </summary>
        protected Point lineStart;
        protected Point lineEnd;

        /// <summary>
        /// KeyPoints is rebuilt from the two points right away so it matches lineStart and lineEnd
        /// before anything reads it.
        /// </summary>
        public GraphicsChengyaAnalysis(Point point1, Point point2, double priceZhicheng, double priceYali)
        {
            lineStart = point1;
            lineEnd = point2;
            ObjectColor = Colors.Yellow;
            ReloadKeyPointsList();
            ZhiChengPrice = priceZhicheng;
            YaliPrice = priceYali;
        }

        /// <summary>
        /// Points and prices start at -1, so Draw shows nothing until real values are supplied.
        /// </summary>
        public GraphicsChengyaAnalysis()
            : this(new Point(-1, -1), new Point(-1, -1), -1, -1)
        {
        }

        public override int ID { get; } = 98;

        public override string Name { get; } = "撑压分析线";

        public double ZhiChengPrice { get; set; } = -1;

        public double YaliPrice { get; set; } = -1;

        /// <summary>
        /// Base pen width; the selected line is drawn one unit thicker.
        /// </summary>
        private double LineWidth = 1;

        /// <summary>
        /// Repositions both lines and their prices and rebuilds KeyPoints, without requesting a
        /// redraw.
        /// </summary>
        public void ResetPoints(Point start, Point end, double priceZhicheng, double priceYali)
        {
            this.lineStart = start;
            this.lineEnd = end;
            ReloadKeyPointsList();
            this.ZhiChengPrice = priceZhicheng;
            this.YaliPrice = priceYali;
        }

        private ZhichengYali zhichengYali;

        private Popup lineTipPopup;

        /// <summary>
        /// Label areas beside the right end of each line, updated only in Draw, so Contains tests
        /// against the rectangles from the most recent draw.
        /// </summary>
        private Rect rc_zhicheng;

        private Rect rc_yali;

        /// <summary>
        /// Keeps KeyPoints at exactly two entries in the order start, end, which ReSetKeyPoints
        /// reads back by index.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.Add(lineStart);
            KeyPoints.Add(lineEnd);
        }

        /// <summary>
        /// Copies KeyPoints[0] and [1] back into the line points, so KeyPoints must hold at least
        /// two entries.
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
            var plotArea = ChartFunction.GetPlotArea();
            if (lineStart.X >= 0 && lineStart.Y >= 0)
            {
                Point left = new Point(plotArea.Left, lineStart.Y);
                Point right = new Point(plotArea.Right, lineStart.Y);

                Brush brush = Theme.Brushes[BrushKeys.DataUnchanged];
                Pen pen = Factory.CreateFrozenPen(brush, LineWidth);
                // _selectIndex 1 marks the support line as selected: it switches to the Blue6
                // brush and a pen one unit wider, and its texts use the same brush.
                if (_selectIndex == 1)
                {
                    brush = Theme.Brushes[BrushKeys.Blue6];
                    pen = Factory.CreateFrozenPen(brush, LineWidth + 1);
                }
                var DrawPoints = DrawingCanvasHelper.FixStraightLinePoints(left, right, pen.Thickness);
                var drawpoint1 = DrawPoints[0];
                var drawpoint2 = DrawPoints[1];
                drawingContext.DrawLine(pen, drawpoint1, drawpoint2);
                // The support label box is 42 by 16 pixels, lying 4 to 20 pixels below the line's
                // right end.
                Point p1 = new Point(right.X - 42, right.Y + 16 + 4);
                Point p2 = new Point(right.X, right.Y + 4);
                rc_zhicheng = new Rect(p1, p2);

                //画数值
                FormattedText formattedText = Theme.Fonts.MakeFormattedText("支撑位", brush, Theme.Fonts.Smaller);
                var p = new Point(right.X - 40, right.Y + 4);
                drawingContext.DrawText(formattedText, p);
                // The price is formatted with the current market's decimal digit count, e.g. "F2"
                // for 2 digits, and drawn just below the line at the plot's left edge.
                formattedText = Theme.Fonts.MakeFormattedText(ZhiChengPrice.ToString(string.Format("F{0}", ChartFunction.CurrentSecurity.Market.Info.DecimalDigits)),
                                                              brush,
                                                              Theme.Fonts.Smaller);
                p = new Point(left.X, right.Y + 4);
                drawingContext.DrawText(formattedText, p);
            }
            if (lineEnd.X >= 0 && lineEnd.Y >= 0)
            {
                Point left = new Point(plotArea.Left, lineEnd.Y);
                Point right = new Point(plotArea.Right, lineEnd.Y);

                Brush brush = Theme.Brushes[BrushKeys.DataUnchanged];
                Pen pen = Factory.CreateFrozenPen(brush, LineWidth);
                if (_selectIndex == 2)
                {
                    brush = Theme.Brushes[BrushKeys.Blue6];
                    pen = Factory.CreateFrozenPen(brush, LineWidth + 1);
                }
                var DrawPoints = DrawingCanvasHelper.FixStraightLinePoints(left, right, pen.Thickness);
                var drawpoint1 = DrawPoints[0];
                var drawpoint2 = DrawPoints[1];
                drawingContext.DrawLine(pen, drawpoint1, drawpoint2);

                // The resistance label box mirrors the support one: 42 by 16 pixels lying 4 to 20
                // pixels above the line's right end.
                Point p1 = new Point(right.X - 42, right.Y - 16 - 4);
                Point p2 = new Point(right.X, right.Y - 4);
                rc_yali = new Rect(p1, p2);

                //画数值
                FormattedText formattedText = Theme.Fonts.MakeFormattedText("压力位", brush, Theme.Fonts.Smaller);
                var p = new Point(right.X - 40, right.Y - 16 - 4);
                drawingContext.DrawText(formattedText, p);
                formattedText = Theme.Fonts.MakeFormattedText(YaliPrice.ToString(string.Format("F{0}", ChartFunction.CurrentSecurity.Market.Info.DecimalDigits)),
                                                              brush,
                                                              Theme.Fonts.Smaller);
                // The resistance price is drawn below its line at the left edge, while its label
                // text sits above the line.
                p = new Point(left.X, right.Y + 4);
                drawingContext.DrawText(formattedText, p);
            }
        }

        public override bool Contains(Point point)
        {
            //相对当前绘图区域的值
            var plotArea = ChartFunction.GetPlotArea();
            Point supportLeft = new Point(plotArea.Left, lineStart.Y);
            Point supportRight = new Point(plotArea.Right, lineStart.Y);
            Point resistanceLeft = new Point(plotArea.Left, lineEnd.Y);
            Point resistanceRight = new Point(plotArea.Right, lineEnd.Y);

            LineGeometry supportLine = new LineGeometry(supportLeft, supportRight);
            LineGeometry resistanceLine = new LineGeometry(resistanceLeft, resistanceRight);

            // Each test uses a fresh pen of width LineHitTestWidth, so a point hits when it lies
            // within that stroke; the support line is tested first and wins when both lines are
            // near the point.
            bool onSupport = supportLine.StrokeContains(Factory.CreateFrozenPen(Brushes.Black,LineHitTestWidth), point);
            bool onResistance = resistanceLine.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);

            if (onSupport)
            {
                SelectIndex = 1;
            }
            else if (onResistance)
            {
                SelectIndex = 2;
            }
            else
            {
                // The selection is cleared only when set, because every SelectIndex write calls
                // RefreshDrawing.
                if (SelectIndex > 0)
                    SelectIndex = 0;
            }


            //如果是支撑或者压力的标志
            if (rc_yali.Contains(point) || rc_zhicheng.Contains(point))
            {
                // The popup and its ZhichengYali content are built on the first label hover and
                // reused afterwards.
                if (lineTipPopup == null)
                {
                    zhichengYali = new ZhichengYali(this);
                    // The feedback part of the popup is hidden unless the controller's
                    // FunctionTypes include the EnableFeedBack flag.
                    if ((DrawLineControler.Current.FunctionTypes & DrawLineFunctionType.EnableFeedBack) !=
                        DrawLineFunctionType.EnableFeedBack)
                    {
                        zhichengYali.HideFeedBack();
                    }

                    lineTipPopup = new Popup
                    {
                        Height = double.NaN,
                        AllowsTransparency = true,
                        Placement = PlacementMode.MousePoint,
                        VerticalOffset = -10,
                        Child = zhichengYali,
                    };

                    // These handlers keep the popup open while the mouse is over it and close it
                    // when the mouse leaves.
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
                try
                {
                    // Pixel Y values are turned back into chart values and shown with two
                    // decimals; ModifyFenXi also receives the last close price. Any exception here
                    // is only logged, leaving the popup open with the text it already had.
                    zhichengYali.YaliRun.Text = ChartFunction.GetYValueByMouseY(lineEnd.Y).ToString("F2");
                    zhichengYali.ZhichengRun.Text = ChartFunction.GetYValueByMouseY(lineStart.Y).ToString("F2");
                    var data = ChartFunction.GetAllCandleCacheData();
                    zhichengYali.ModifyFenXi(data.GetLastValue(QuoteFields.close),ChartFunction.GetYValueByMouseY(lineStart.Y),ChartFunction.GetYValueByMouseY(lineEnd.Y));
                }
                catch
                {
                    ToolSet.Current.Logger?.Debug("数据有误");
                }

                // A label hit selects the line it belongs to, 2 for the resistance label and
                // otherwise 1, and the same choice is passed to the popup content.
                SelectIndex = (uint)(rc_yali.Contains(point) ? 2 : 1);

                ((ISelexIndexAnalysis)zhichengYali).SelectIndex = (uint)(rc_yali.Contains(point) ? 2 : 1);
            }
            else
            {
                // Moving off both labels closes the popup if it has been created.
                if (lineTipPopup != null)
                    lineTipPopup.IsOpen = false;
            }

            // Only the lines themselves count as a hit; a label hover changes selection and the
            // popup but returns false unless the point is also on a line.
            return onSupport || onResistance;
        }

        public override int HandleCount => 2;

        private uint _selectIndex = 0;
        /// <summary>
        /// Every write, even of the same value, calls ChartFunction.RefreshDrawing so Draw can show
        /// the new highlight.
        /// </summary>
        public uint SelectIndex
        {
            set
            {
                _selectIndex = value;
                ChartFunction.RefreshDrawing();
            }
            get
            {
                return _selectIndex;
            }
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            // Handle 1 is the support point and every other number gives the resistance point; the
            // same AnchorPoint object is updated and returned each time.
            AnchorPoint.Point = handleNumber == 1 ? lineStart : lineEnd;
            return AnchorPoint;
        }

        public override int MakeHitTest(Point point)
        {
            // When selected, returns 1 on the support line, 2 on the resistance line and -1
            // elsewhere, without touching SelectIndex.
            if (IsSelected)
            {
                int ret = -1;
                //相对当前绘图区域的值
                var plotArea = ChartFunction.GetPlotArea();
                Point supportLeft = new Point(plotArea.Left, lineStart.Y);
                Point supportRight = new Point(plotArea.Right, lineStart.Y);
                Point resistanceLeft = new Point(plotArea.Left, lineEnd.Y);
                Point resistanceRight = new Point(plotArea.Right, lineEnd.Y);

                LineGeometry supportLine = new LineGeometry(supportLeft, supportRight);
                LineGeometry resistanceLine = new LineGeometry(resistanceLeft, resistanceRight);

                bool onSupport = supportLine.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);
                bool onResistance = resistanceLine.StrokeContains(Factory.CreateFrozenPen(Brushes.Black, LineHitTestWidth), point);

                if (onSupport)
                {
                    ret = 1;
                }
                else if (onResistance)
                {
                    ret = 2;
                }
                else
                {
                    if (ret > 0)
                        ret = 0;
                }
                return ret;
            }
            else
            {
                // When not selected, returns 0 for a hit on either line and -1 otherwise; Contains
                // also updates SelectIndex and the popup as a side effect.
                if (Contains(point))
                {
                    return 0;
                }
                return -1;
            }
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// Leaves both points unchanged, so handle drags do not move the lines.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
        }

        /// <summary>
        /// Leaves both points unchanged when the whole drawing is dragged.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {
        }
    }
}
