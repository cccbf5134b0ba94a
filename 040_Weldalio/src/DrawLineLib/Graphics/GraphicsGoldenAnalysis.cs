using ToolSet = Weldalio.Measurablity.ToolSet;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DrawLineLib.Define;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using System;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DrawLineLib.Graphics
{
    /// <summary>
    /// Draws golden-section levels between two prices across the whole plot width; the two key
    /// points are kept only as handles and for the tip panel's analysis.
    /// </summary>
    public class GraphicsGoldenAnalysis : GraphicsGraffitiLine, ISelexIndexAnalysis
    {
        #region 构造函数
        /// <summary>
        /// Key points are rebuilt from the new line ends before the prices are stored; the prices
        /// do not take part in the key points.
        /// </summary>
        public GraphicsGoldenAnalysis(Point point1, Point point2, double priceZhicheng,double priceYali)
        {
            lineStart = point1;
            lineEnd = point2;
            ObjectColor = Colors.Yellow;
            ReloadKeyPointsList();//先形成关键点  
            d100Price = priceZhicheng;
            dBasePrice = priceYali;
        }
        /// <summary>
        /// Builds an unplaced tool; every point and price is -1 until ResetPoints is called.
        /// </summary>
        public GraphicsGoldenAnalysis():
            this(new Point(-1,-1), new Point(-1, -1),-1,-1)
        {
        }
        /// <summary>
        /// Same order as the constructor: key points come from the line ends, then the two prices
        /// are replaced.
        /// </summary>
        public void ResetPoints(Point start,Point end,double priceZhicheng,double priceYali)
        {
            lineStart = start;
            lineEnd = end;
            ReloadKeyPointsList();//先形成关键点     
            d100Price =priceZhicheng;
            dBasePrice = priceYali;
           
        }
        #endregion
        #region 属性
        //压力支撑
        public double d100Price { get; set; } = -1;
        public double dBasePrice { get; set; } = -1;

        //线条起止点
        protected Point lineStart;
        protected Point lineEnd;

        private HuangjinFenge zhichengYali;

        #endregion
         
        #region 重载函数 

        /// <summary>
        /// Key point 0 is always the start and 1 the end; ReSetKeyPoints and GetHandle rely on that
        /// order.
        /// </summary>
        public override void ReloadKeyPointsList()
        {
            KeyPoints.Clear();
            KeyPoints.Add(lineStart);
            KeyPoints.Add(lineEnd);
        }


        /// <summary>
        /// Expects KeyPoints to hold at least two entries, in the order ReloadKeyPointsList writes
        /// them.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            lineStart = KeyPoints[0];
            lineEnd = KeyPoints[1];
            return true;
        }


        /// <summary>
        /// Geometries are stored in a fixed order: base, 1.000, 0.809, 0.618, 0.500, 0.382, 0.191.
        /// Contains and MakeHitTest turn a position in that list into a level index.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {       
            if (!IsVisible)
            {
                return;
            }

            Rect rcPlot = ChartFunction.GetPlotArea();
            var lstGeometry = new System.Collections.Generic.List<LineGeometry>();

            //提前计算价格坐标
            double dNumber = d100Price - dBasePrice;
            double d809 = dNumber * 0.809 + dBasePrice;
            double d618 = dNumber * 0.618 + dBasePrice;
            double d500 = dNumber * 0.500 + dBasePrice;
            double d382 = dNumber * 0.382 + dBasePrice;
            double d191 = dNumber * 0.191 + dBasePrice;

            var currentYAxisRange = ChartFunction.GetYAxisRange();
            // A Y range of (0, 0) is taken as not yet set. Nothing is drawn then, and the previous
            // hit-test geometry is kept.
            if (currentYAxisRange.Item1 != 0 || currentYAxisRange.Item2 != 0)
            {

                // X is the plot centre; only the Y value is used for each line. The X >= 0 and Y
                // >= 0 tests below skip a level whose Y is negative.
                Point pBase = new Point((rcPlot.Left + rcPlot.Right) / 2.0, ChartFunction.GetMouseYbyYValue(this.dBasePrice));
                Point p100 = new Point((rcPlot.Left + rcPlot.Right) / 2.0, ChartFunction.GetMouseYbyYValue(d100Price));
                Point p809 = new Point((rcPlot.Left + rcPlot.Right) / 2.0, ChartFunction.GetMouseYbyYValue(d809));
                Point p618 = new Point((rcPlot.Left + rcPlot.Right) / 2.0, ChartFunction.GetMouseYbyYValue(d618));
                Point p500 = new Point((rcPlot.Left + rcPlot.Right) / 2.0, ChartFunction.GetMouseYbyYValue(d500));
                Point p382 = new Point((rcPlot.Left + rcPlot.Right) / 2.0, ChartFunction.GetMouseYbyYValue(d382));
                Point p191 = new Point((rcPlot.Left + rcPlot.Right) / 2.0, ChartFunction.GetMouseYbyYValue(d191));

                var colorJuLi = Theme.Brushes[BrushKeys.DataUnchanged];
                var colorZhiCheng = Theme.Brushes[BrushKeys.Blue6];
                // Dotted pen for the unselected 0.809 to 0.191 levels; the base and 1.000 lines
                // use solid pens.
                var penGray = Factory.CreateFrozenPen(colorJuLi, LineWidth + 1, DashStyles.Dot);

                //绘制基准位置	
                if (pBase.X >= 0 && pBase.Y >= 0)
                {
                    Point start = new Point(rcPlot.Left, pBase.Y);
                    Point end = new Point(rcPlot.Right, pBase.Y);
                    lstGeometry.Add(new LineGeometry(start, end));

                    // SelectIndex 7 stands for the base line. Contains maps a hit on list position
                    // 0 to 7 because 0 already means nothing is selected.
                    if (SelectIndex == 7)
                    {
                        //绘制直线(从左向右画)	
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, Factory.CreateFrozenPen(colorZhiCheng, LineWidth + 1), LineWidth + 1); ;

                        //填写  基准80.000     
                        var formattedText = Theme.Fonts.MakeFormattedText("base(" + dBasePrice.ToString("F2") + ")", colorZhiCheng, Theme.Fonts.Smaller);
                        Point textPoint = new Point(start.X + 2, end.Y);
                        drawingContext.DrawText(formattedText, textPoint);
                    }
                    else
                    {
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, Factory.CreateFrozenPen(colorJuLi, LineWidth), 1);

                        //填写  基准80.000     
                        var formattedText = Theme.Fonts.MakeFormattedText("base(" + dBasePrice.ToString("F2") + ")", colorJuLi, Theme.Fonts.Smaller);
                        Point textPoint = new Point(start.X + 2, end.Y);
                        drawingContext.DrawText(formattedText, textPoint);
                    }
                }
                else
                {
                    // A zero-length placeholder keeps later levels at their fixed list positions
                    // when this one is off screen.
                    lstGeometry.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));
                }


                //绘制第一个位置
                if (p100.X >= 0 && p100.Y >= 0)
                {
                    Point start = new Point(rcPlot.Left, p100.Y);
                    Point end = new Point(rcPlot.Right, p100.Y);
                    lstGeometry.Add(new LineGeometry(start, end));

                    // The label hot area is 70 wide and sits 4 to 20 units above the line at the
                    // right edge. Contains uses it to open the tip panel.
                    Point textBackground = new Point(end.X - 70, end.Y - 16 - 4);
                    this.rc_zhicheng = new Rect(textBackground, end);

                    Point zhichengTextBackground = new Point(end.X, end.Y - 4);
                    Rect zhicheng = new Rect(textBackground, zhichengTextBackground);
                    // These rectangles are built but not read; only rc_zhicheng below decides the
                    // hot area.
                    if (end.Y - 16 < rcPlot.Top)
                    {
                        Point textBackground1 = new Point(end.X - 70, end.Y);
                        Point zhichengTextBackground1 = new Point(end.X, end.Y + 16);
                        Rect zhicheng1 = new Rect(textBackground1, zhichengTextBackground1);
                    }
                    FormattedText formattedText = null;


                    // SelectIndex 1 is the 1.000 line. Contains also sets it while the mouse is
                    // over the top label.
                    if (SelectIndex == 1)
                    {
                        var boldPen = Factory.CreateFrozenPen(colorZhiCheng, LineWidth + 1);
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, boldPen, LineWidth + 1);

                        //填写  1.000   60.000	
                        formattedText = Theme.Fonts.MakeFormattedText("1.000(" + d100Price.ToString("F2") + ")", colorZhiCheng, Theme.Fonts.Smaller);
                        textBackground = new Point(start.X + 2, end.Y);
                        drawingContext.DrawText(formattedText, textBackground);

                        //填写  黄金分割线
                        formattedText = Theme.Fonts.MakeFormattedText("黄金分割线", colorZhiCheng, Theme.Fonts.Smaller);
                    }
                    else
                    {
                        var pen = Factory.CreateFrozenPen(colorJuLi, LineWidth);
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, pen, 1);

                        //填写  1.000   60.000	
                        formattedText = Theme.Fonts.MakeFormattedText("1.000(" + d100Price.ToString("F2") + ")", colorJuLi, Theme.Fonts.Smaller);
                        textBackground = new Point(start.X + 2, end.Y);
                        drawingContext.DrawText(formattedText, textBackground);

                        //填写  黄金分割线
                        formattedText = Theme.Fonts.MakeFormattedText("黄金分割线", colorJuLi, Theme.Fonts.Smaller);
                    }

                    // The title is placed 65 in from the right edge and 20 above the line. When
                    // that would cross the plot top, both the title and the hot area move to just
                    // below the line.
                    textBackground = new Point(end.X - 65, end.Y - 16 - 4);
                    if (end.Y - 16 < rcPlot.Top)
                    {
                        textBackground = new Point(end.X - 65, end.Y);
                        this.rc_zhicheng = new Rect(textBackground, new Point(rcPlot.Right, end.Y + 16));
                    }
                    drawingContext.DrawText(formattedText, textBackground);

                }
                else
                {
                    lstGeometry.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));
                    this.rc_zhicheng = Rect.Empty;
                }


                //绘制第二个位置
                if (p809.X >= 0 && p809.Y >= 0)
                {
                    Point start = new Point(rcPlot.Left, p809.Y);
                    Point end = new Point(rcPlot.Right, p809.Y);
                    lstGeometry.Add(new LineGeometry(start, end));
                    Point textBackground = new Point(start.X + 2, end.Y);

                    // Indices 2 to 6 match list positions 2 to 6 (0.809 to 0.191), so the hit
                    // index equals the position.
                    if (SelectIndex == 2)
                    {
                        var boldPen = Factory.CreateFrozenPen(colorZhiCheng, LineWidth + 1);
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, boldPen, LineWidth + 1);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.809(" + d809.ToString("F2") + ")", colorZhiCheng, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                    else
                    {
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, penGray, penGray.Thickness);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.809(" + d809.ToString("F2") + ")", colorJuLi, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                }
                else
                {
                    lstGeometry.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));
                }


                //绘制第三个位置
                if (p618.X >= 0 && p618.Y >= 0)
                {
                    Point start = new Point(rcPlot.Left, p618.Y);
                    Point end = new Point(rcPlot.Right, p618.Y);
                    lstGeometry.Add(new LineGeometry(start, end));
                    Point textBackground = new Point(start.X + 2, end.Y);

                    if (SelectIndex == 3)
                    {
                        var boldPen = Factory.CreateFrozenPen(colorZhiCheng, LineWidth + 1);
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, boldPen, LineWidth + 1);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.618(" + d618.ToString("F2") + ")", colorZhiCheng, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                    else
                    {
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, penGray, penGray.Thickness);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.618(" + d618.ToString("F2") + ")", colorJuLi, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                }
                else
                {
                    lstGeometry.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));
                }


                //绘制第四个位置
                if (p500.X >= 0 && p500.Y >= 0)
                {
                    Point start = new Point(rcPlot.Left, p500.Y);
                    Point end = new Point(rcPlot.Right, p500.Y);
                    lstGeometry.Add(new LineGeometry(start, end));
                    Point textBackground = new Point(start.X + 2, end.Y);

                    if (SelectIndex == 4)
                    {
                        var boldPen = Factory.CreateFrozenPen(colorZhiCheng, LineWidth + 1);
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, boldPen, LineWidth + 1);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.500(" + d500.ToString("F2") + ")", colorZhiCheng, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                    else
                    {
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, penGray, penGray.Thickness);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.500(" + d500.ToString("F2") + ")", colorJuLi, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                }
                else
                {
                    lstGeometry.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));
                }


                //绘制第五个位置
                if (p382.X >= 0 && p382.Y >= 0)
                {
                    Point start = new Point(rcPlot.Left, p382.Y);
                    Point end = new Point(rcPlot.Right, p382.Y);
                    lstGeometry.Add(new LineGeometry(start, end));
                    Point textBackground = new Point(start.X + 2, end.Y);

                    if (SelectIndex == 5)
                    {
                        var boldPen = Factory.CreateFrozenPen(colorZhiCheng, LineWidth + 1);
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, boldPen, LineWidth + 1);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.382(" + d382.ToString("F2") + ")", colorZhiCheng, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                    else
                    {
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, penGray, penGray.Thickness);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.382(" + d382.ToString("F2") + ")", colorJuLi, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                }
                else
                {
                    lstGeometry.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));
                }


                //绘制第六个位置
                if (p191.X >= 0 && p191.Y >= 0)
                {
                    Point start = new Point(rcPlot.Left, p191.Y);
                    Point end = new Point(rcPlot.Right, p191.Y);
                    lstGeometry.Add(new LineGeometry(start, end));
                    Point textBackground = new Point(start.X + 2, end.Y);

                    if (SelectIndex == 6)
                    {
                        var boldPen = Factory.CreateFrozenPen(colorZhiCheng, LineWidth + 1);
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, boldPen, LineWidth + 1);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.191(" + d191.ToString("F2") + ")", colorZhiCheng, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                    else
                    {
                        //绘制直线(从左向右画)
                        DrawingCanvasHelper.DrawLineAndFixPoints(start, end, drawingContext, penGray, penGray.Thickness);

                        //填写 
                        var formattedText = Theme.Fonts.MakeFormattedText("0.191(" + d191.ToString("F2") + ")", colorJuLi, Theme.Fonts.Smaller);
                        drawingContext.DrawText(formattedText, textBackground);
                    }
                }
                else
                {
                    lstGeometry.Add(new LineGeometry(new Point(0, 0), new Point(0, 0)));
                }

                // The list reference is replaced under a lock on the old list. Readers copy it
                // under the lock, so they iterate a snapshot and never the list being built.
                lock (listGeometry)
                {
                    listGeometry = lstGeometry.ToList();
                }
            }


        }
        /// <summary>
        /// Written by Draw and read by the hit tests; each access copies or swaps it under its own
        /// lock.
        /// </summary>
        System.Collections.Generic.List<LineGeometry> listGeometry = new System.Collections.Generic.List<LineGeometry>();
        public override bool Contains(Point point)
        {
            bool bRet = false;
            // Every SelectIndex write triggers a chart redraw, so each hover test repaints.
            SelectIndex = 0;
            System.Collections.Generic.List<LineGeometry> listTemp = null;
            lock (listGeometry)
            {
                listTemp = listGeometry.ToList();
            }
            foreach (var myGeometry in listTemp)
            {
                // Hit tolerance comes from LineHitTestWidth, not from the drawn line width. The
                // first hit wins, so with overlapping levels the earlier list position is chosen.
                if (myGeometry.StrokeContains(Factory.CreateFrozenPen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point))
                {
                    bRet = true;
                    if (SelectIndex == 0)
                    {
                        SelectIndex = 7;
                    }	//任意一根横线
                    break;
                }
                else
                    SelectIndex++;
            }

            if (!bRet)
            {
                SelectIndex = 0;
            }
            // The label area is tested even when no line is hit. Inside it, SelectIndex is forced
            // to 1, but the return value still only reflects line hits.
            if (this.rc_zhicheng.Contains(point))
            {
                // The popup and its panel are built once and reused; later hovers only reopen them
                // and refresh the analysis.
                if (lineTipPopup == null)
                {
                    zhichengYali = new HuangjinFenge(this, d100Price, dBasePrice);
                    // The feedback part of the panel is shown only when the controller enables
                    // EnableFeedBack.
                    if ((DrawLineControler.Current.FunctionTypes & DrawLineFunctionType.EnableFeedBack) != DrawLineFunctionType.EnableFeedBack)
                    {
                        zhichengYali.HideFeedBack();
                    }
                    lineTipPopup = new System.Windows.Controls.Primitives.Popup
                    {
                        Height = double.NaN,
                        AllowsTransparency = true,
                        Placement = PlacementMode.Mouse,
                        VerticalOffset = -10,
                        Child = zhichengYali
                    };
                    lineTipPopup.PlacementTarget = ChartFunction.CurrentCanvas;
                    // Entering the popup keeps it open even though the pointer has left the label
                    // area; leaving the popup closes it.
                    lineTipPopup.MouseEnter += (object sender, MouseEventArgs e) =>
                    {
                        if (!lineTipPopup.IsOpen)
                            lineTipPopup.IsOpen = true;
                    };
                    lineTipPopup.MouseLeave += (object sender, MouseEventArgs e) =>
                    {
                        lineTipPopup.IsOpen = false;
                    };
                }
                if (!lineTipPopup.IsOpen)
                    lineTipPopup.IsOpen = true;
                // A failure while reading candle data or updating the analysis is only logged; the
                // popup stays open with its previous content.
                try
                {
                    var candleData = ChartFunction.GetAllCandleCacheData();
                    // Passes the last close and the prices at the two key points' Y positions, not
                    // d100Price and dBasePrice.
                    zhichengYali.ModifyFenXi(candleData.GetLastValue(QuoteFields.close), ChartFunction.GetYValueByMouseY(lineStart.Y), ChartFunction.GetYValueByMouseY(lineEnd.Y));
                }
                catch
                {
                    ToolSet.Current.Logger.Debug("数据有误");
                }
                this.SelectIndex = 1;
                ((ISelexIndexAnalysis)zhichengYali).SelectIndex = 1;
            }
            else if (lineTipPopup != null)
            {
                lineTipPopup.IsOpen = false;
            }

          
           

            return bRet;
        }

        /// <summary>
        /// Two handles, matching the two key points.
        /// </summary>
        public override int HandleCount
        {
            get { return 2; }
        }
        #endregion

        #region 成员变量
        public override int ID { get; } = 99;
        public override string Name { get; } = "黄金分割线";
        private double LineWidth = 1;
        private System.Windows.Controls.Primitives.Popup lineTipPopup;
        private uint _selectIndex = default(uint);
        private Rect rc_zhicheng;

        /// <summary>
        /// Uses the level codes: 0 none, 1 for 1.000, 2 to 6 for 0.809 to 0.191, and 7 for base.
        /// </summary>
        public uint SelectIndex
        {
            get
            {
                return _selectIndex;
            }
            set
            {
                _selectIndex = value;
                ChartFunction.RefreshDrawing();
            }
        }

        #endregion
         

        /// <summary>
        /// Handle 1 is the start point; any other number returns the end point.
        /// </summary>
        public override AnchorPointModel GetHandle(int handleNumber)
        {
            AnchorPoint.Point = handleNumber == 1 ? lineStart : lineEnd;
            return AnchorPoint;
        }
        /// <summary>
        /// 获取击中测试的结果
        ///  -1 没有当中
        ///  中间点 为 0
        ///  从左到右依次为 0--HandleCount;
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override int MakeHitTest(Point point)
        {

            // When selected, this returns the level code of the line hit (7 for base), or -1. It
            // does not change SelectIndex.
            if (IsSelected)
            {
                int iIndex = 0;
                System.Collections.Generic.List<LineGeometry> listTemp = null;
                bool bRet = false;
                lock (listGeometry)
                {
                    listTemp = listGeometry.ToList();
                }
                foreach (var myGeometry in listTemp)
                {
                    if (myGeometry.StrokeContains(Factory.CreateFrozenPen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point))
                    {
                        bRet = true;
                        if (iIndex == 0) { iIndex = 7; }	//任意一根横线
                        break;
                    }
                    else
                        iIndex++;
                }
                if (!bRet)
                    return -1;
                return iIndex;
            }

            // When not selected, Contains does the test and updates SelectIndex and the popup as
            // side effects; any hit returns 0.
            if (!Contains(point))
            { return -1; }


            return 0;
        }
        public override Cursor GetHandleCursor(int handleNumber)
        {

            return HelperFunctions.DefaultCursor;

        }
        /// <summary>
        /// Handles cannot be moved; levels come only from the two prices set through the
        /// constructor or ResetPoints.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
        }

        /// <summary>
        /// Dragging the whole drawing does nothing, for the same reason.
        /// </summary>
        public override void DragWholeDrawline(double deltaX, double deltaY)
        {

        }



    }//end class
}//end namespace
