/*
 * Turns mouse input on a chart canvas into drawn graphics. Tool holds the click-driven state
 * machine: each mouse down snaps the point, advances CurChartFunction.CurrentState, and then
 * creates the graphic, records its next key point, or finalizes it. Mouse moves drag the selected
 * graphic's active handle in the meantime. NormalTool and RectangleTyeTool pick a cursor from the
 * tool type, and RectangleTyeTool also replaces the move handling with a fixed handle. The state
 * lives on the shared chart function and in the DrawlineManager singleton, so the
 * continuous-drawing and magnet switches there change how each click is handled.
 */
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using System;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DrawLineTool.Model
{
    public class NormalTool : Tool
    {
        /// <summary>
        /// Sets the tool type and how many clicks the graphic takes; the circle tool gets the
        /// ellipse cursor and every other type gets the line cursor.
        /// </summary>
        public NormalTool(ToolType tool, int handleCount)
        {
            CurToolType = tool;
            HandleCount = handleCount;
            // If loading the cursor throws, the error is logged and ToolCursor keeps its default
            // arrow cursor.
            try
            {
                if (CurToolType == ToolType.cycle)
                {
                    ToolCursor = CursorManager.Ellipse;
                }
                else
                {
                    ToolCursor = CursorManager.Line;
                }
            }
            catch (Exception e)
            {
                Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(e, "NormalTool.NormalTool", $"Load {tool} Cursor error:{e}");
            }
        }
    }

    public class RectangleTyeTool : Tool
    {
        /// <summary>
        /// Only the rectangle, box line and ellipse types get a cursor here, and any other type
        /// keeps the arrow. HandleCount is not set, so these tools keep the default of 2 and finish
        /// on the second click.
        /// </summary>
        public RectangleTyeTool(ToolType tool)
        {
            CurToolType = tool;
            try
            {
                if (CurToolType == ToolType.rectangle || CurToolType == ToolType.boxLine)
                {
                    ToolCursor = CursorManager.Rectangle;
                }
                else if (CurToolType == ToolType.ellipse)
                {
                    ToolCursor = CursorManager.Ellipse;
                }
            }
            catch (Exception e)
            {
                Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(e, "RectangleTyeTool.RectangleTyeTool", $"Load {tool} Cursor error:{e}");
            }
        }
        /// <summary>
        /// 鼠标在图表上移动
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseMove(Interface.CustomizedArgs.ChartEventArgs e)
        {
            // Only real mouse events are handled; any other event payload leaves the chart
            // untouched.
            MouseEventArgs args = e.RealEventArgs as MouseEventArgs;
            if (args != null)
            {
                Point curP = args.GetPosition(CurChartFunction.CurrentCanvas);
                // While the left button is held, handle 5 of the selected graphic follows the
                // pointer, so the shape is resized by dragging; with nothing selected the event is
                // left for the chart.
                if (args.LeftButton == MouseButtonState.Pressed)
                {
                    GraphicsBase item = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                    if (item == null)
                    {
                        return;
                    }
                    item.MoveHandleTo(curP, 5);
                    CurChartFunction.RefreshDrawing();
                    e.IsDone = true;//wpf图表内部方法不处理鼠标移动事件。
                }
                else
                {
                    // Without a pressed button, handle 5 still follows the pointer while the shape
                    // is being drawn, so a click, move, click sequence also sizes it.
                    if (CurChartFunction.CurrentState == DrawLineState.Drawling)
                    {
                        GraphicsBase item = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                        if (item != null)
                        {
                            item.MoveHandleTo(curP, 5);
                            CurChartFunction.RefreshDrawing();
                        }
                    }
                    // Before the first click, the magnet guide line is drawn at the pointer when
                    // magnet mode is on.
                    if (CurChartFunction.CurrentState == DrawLineState.Start && DrawlineManager.GetInstance().IsCixiState)
                    {
                        //开启磁吸功能
                        CurChartFunction.DrawCiXiLine(curP);
                    }
                }

            }

        }
    }

    /// <summary>
    /// Base for every drawing tool. The shared flow is OnMouseDown, then MouseDownStateChanged,
    /// then creating or updating the selected graphic. Every step reads and writes
    /// CurChartFunction, so it has to be set before any mouse method runs.
    /// </summary>
    public abstract class Tool
    {
        /// <summary>
        /// 上一个点
        /// </summary>
        public Point LastPoint { get; set; }
        /// <summary>
        /// 工具类型
        /// </summary>
        public ToolType CurToolType { get; set; }
        /// <summary>
        /// 工具的集合列表
        /// </summary>
        public DrawLineChartFunction CurChartFunction { get; set; }
        /// <summary>
        /// Number of clicks needed to finish a graphic. MouseDownStateChanged only compares it with
        /// 2 and 3, so any other value finishes on the fourth click, from the ThirdPoint state.
        /// </summary>
        public int HandleCount { get; set; } = 2;

        /// <summary>
        /// Cursor shown while the tool is active; the constructors replace it, and it stays an
        /// arrow if loading fails or the type is not matched.
        /// </summary>
        public Cursor ToolCursor { get; set; } = Cursors.Arrow;
        /// <summary>
        /// Initial horizontal span in pixels for the bull and bear profit/loss graphics, passed to
        /// GetFixedInitPoint as the offset to their second point.
        /// </summary>
        private const double PROFITLOSSWIDTH = 350;

        /// <summary>
        /// 鼠标按下处理
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public Point StartMouseDown(MouseButtonEventArgs e)
        {
            // The press position is taken relative to the chart canvas; FixPoint clamps it into
            // the plot area and aligns it to a candle, and the result is kept in LastPoint and
            // returned.
            Point curP = e.GetPosition(CurChartFunction.CurrentCanvas);
            LastPoint = FixPoint(curP, true);//按下的位置进行磁吸，松开的位置则不处理。
            return LastPoint;
        }


        /// <summary>
        /// 添加新图型
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public GraphicsBase AddNewVisual(Point point)
        {
            Weldalio.DrawLineTool.UIControl.DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();//绘画的时候隐藏hover工具条。
            GraphicsBase graphics = CreateGraphics(point);//创建图形对象

            graphics.ChartFunction = CurChartFunction;

            // Profit/loss graphics adjust their vertical position before their first key point is
            // recorded below.
            if (graphics is GraphicsProfitLossbase profitLossLine)
                profitLossLine.CorrectMouseY();

            // The new graphic becomes the selected one; later clicks and moves find it again
            // through GraphicsList.Find on IsSelected.
            graphics.IsSelected = true;
            // With cross-period drawing enabled, every tool except the base line marks its graphic
            // as cross-period and records the period it was drawn on; the trend period gets a
            // fixed ID string instead of GetRealId.
            if (DrawlineManager.GetInstance().EnableCrossPeriodDrawline && CurToolType != ToolType.BaseLine)
            {
                graphics.IsCrossPeriodLine = true;
                Weldalio.Core.Period sourcePeriod = CurChartFunction.GetPeriod();
                if (sourcePeriod.Equals(Weldalio.Core.Periods.trend))
                {
                    graphics.SourcePeriodID = "8192";
                }
                else
                {
                    graphics.SourcePeriodID = sourcePeriod.GetRealId().ToString();
                }
            }

            graphics.KeyPointToXmlPoint(0);//转换为相对点记录到绘画工具中
            // The graphic is added and the chart redrawn only after its first key point is
            // recorded, so it appears at once with a stored position.
            CurChartFunction.GraphicsList.Add(graphics);
            CurChartFunction.RefreshDrawing();
            return graphics;
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnMouseDown(MouseButtonEventArgs e)
        {
            // The state is advanced before branching, so each branch acts on the new state.
            // Example with HandleCount 3 and continuous drawing off: click 1 goes from Start to
            // Drawling and adds the graphic, click 2 goes from Drawling to SecondPoint and records
            // point 1, and click 3 goes from SecondPoint to Finish and records the final point
            // (-1).
            Point curP = StartMouseDown(e);
            MouseDownStateChanged();
            if (CurChartFunction.CurrentState == DrawLineState.Drawling)
            {
                AddNewVisual(curP);
            }
            else if (CurChartFunction.CurrentState == DrawLineState.SecondPoint)
            {
                GraphicsBase ds =
                        CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                ds?.KeyPointToXmlPoint(1);
            }
            else if (CurChartFunction.CurrentState == DrawLineState.ThirdPoint)
            {
                GraphicsBase ds =
                        CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                ds?.KeyPointToXmlPoint(2);
            }
            else if (CurChartFunction.CurrentState == DrawLineState.Finish ||
                (CurChartFunction.CurrentState == DrawLineState.Start && DrawlineManager.GetInstance().IsContinueState))
            {
                // In continuous mode a finished graphic sends the state back to Start rather than
                // Finish, so Start with that flag on also means a graphic was just completed and
                // gets its final point here.
                GraphicsBase ds =
                    CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                ds?.KeyPointToXmlPoint(-1);
            }
        }

        /// <summary>
        /// 鼠标一键弹起结束
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnMouseUp(MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 鼠标在图表上移动
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnMouseMove(Interface.CustomizedArgs.ChartEventArgs e)
        {
            // Only real mouse events are handled.
            MouseEventArgs args = e.RealEventArgs as MouseEventArgs;
            if (args != null)
            {
                Point curP = args.GetPosition(CurChartFunction.CurrentCanvas);
                // The pointer drags a handle only while a graphic is being drawn; with no selected
                // graphic the move is ignored.
                if (CurChartFunction.CurrentState == DrawLineState.SecondPoint
                    || CurChartFunction.CurrentState == DrawLineState.Drawling
                    || CurChartFunction.CurrentState == DrawLineState.ThirdPoint)
                {
                    GraphicsBase item = CurChartFunction.GraphicsList.Find(item => item.IsSelected);
                    if (item == null)
                    {
                        return;
                    }
                    // j is the handle index for the current state: 2 in Drawling, 3 in SecondPoint
                    // and 4 in ThirdPoint.
                    int j = 2;
                    switch (CurChartFunction.CurrentState)
                    {
                        case DrawLineState.SecondPoint:
                            j = 3;
                            break;
                        case DrawLineState.ThirdPoint:
                            j = 4;
                            break;
                    }
                    item.MoveHandleTo(curP, j);//激活操作句柄
                    CurChartFunction.RefreshDrawing();
                }
                if (CurChartFunction.CurrentState == DrawLineState.Start && DrawlineManager.GetInstance().IsCixiState)
                {
                    //开启磁吸功能
                    CurChartFunction.DrawCiXiLine(curP);
                }
            }
        }

        /// <summary>
        /// 鼠标按下时状态的改变
        /// </summary>
        public virtual void MouseDownStateChanged()
        {
            // Advances the drawing state for a click. With continuous drawing off, the last click
            // calls DrawlineCompleted, which sets Finish and clears the tool, and a further click
            // moves Finish to None. With it on, the last click goes back to Start, so the same
            // tool begins a new graphic on the next click.
            if (!DrawlineManager.GetInstance().IsContinueState)
            {
                if (CurChartFunction.CurrentState == DrawLineState.Start)
                {
                    CurChartFunction.CurrentState = DrawLineState.Drawling;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawling)
                {
                    // Two-handle graphics finish on the second click; the others go on to a second
                    // point.
                    if (HandleCount == 2)
                    {
                        DrawlineCompleted();
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.SecondPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.SecondPoint)
                {
                    // Three-handle graphics finish on the third click; the others go on to a third
                    // point.
                    if (HandleCount == 3)
                    {
                        DrawlineCompleted();
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.ThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.ThirdPoint)
                {
                    DrawlineCompleted();
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Finish)
                {
                    CurChartFunction.CurrentState = DrawLineState.None;
                }
            }
            else
            {
                if (CurChartFunction.CurrentState == DrawLineState.Start)
                {
                    // Every graphic is deselected before the new one is created, so later Find
                    // calls on IsSelected return only the new graphic.
                    for (int j = 0; j < CurChartFunction.GraphicsList.Count; j++)
                    {
                        CurChartFunction.GraphicsList[j].IsSelected = false;
                    }
                    CurChartFunction.CurrentState = DrawLineState.Drawling;
                }
                else if (CurChartFunction.CurrentState == DrawLineState.Drawling)
                {
                    if (HandleCount == 2)
                    {
                        CurChartFunction.CurrentState = DrawLineState.Start;
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.SecondPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.SecondPoint)
                {
                    if (HandleCount == 3)
                    {
                        CurChartFunction.CurrentState = DrawLineState.Start;
                    }
                    else
                    {
                        CurChartFunction.CurrentState = DrawLineState.ThirdPoint;
                    }
                }
                else if (CurChartFunction.CurrentState == DrawLineState.ThirdPoint)
                {
                    CurChartFunction.CurrentState = DrawLineState.Start;
                }
            }
        }

        /// <summary>
        /// 响应图表鼠标双击事件，子类重写，实现自己的特例操作 <see cref="PeriodLine"/>
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnMouseDoubleClick(Interface.CustomizedArgs.ChartEventArgs e) { }

        /// <summary>
        /// 进行磁吸并修正鼠标位置
        /// </summary>
        /// <param name="point">原始鼠标位置</param>
        /// <param name="needCixi">是否需要进行磁吸</param>
        /// <returns></returns>
        private Point FixPoint(Point point, bool needCixi)
        {
            // Clamps the point into the plot area with a small inset: 1 pixel in from the left and
            // top, 2 from the right and bottom. Example: with the plot area spanning X 0 to 500, X
            // 520 becomes 498 and X -3 becomes 1.
            Rect plotArea = CurChartFunction.PlotAreaData().GetPlotArea();

            if (point.X < plotArea.Left)
                point.X = plotArea.Left + 1;
            else if (point.X > plotArea.Right)
                point.X = plotArea.Right - 2;
            if (point.Y < plotArea.Top)
                point.Y = plotArea.Top + 1;
            else if (point.Y > plotArea.Bottom)
                point.Y = plotArea.Bottom - 2;

            // Magnet snapping replaces the point and clears the guide line only when magnet mode
            // is on and the caller asked for it; GetFixedInitPoint passes false.
            if (DrawlineManager.GetInstance().IsCixiState & needCixi)
            {
                point = CurChartFunction.GetCixiPoint(point);
                CurChartFunction.ClearCixiLine();
            }

            point.X = CurChartFunction.FixPointX(point.X); //对待计算点进行坐标值修正，使其同蜡烛位置对齐

            //当鼠标拉出K线或走势图的绘图区后，进行规整
            if (CurChartFunction.GetDatetimeByMouseX(point.X).Year == 1)
            {
                // A year of 1, DateTime's default, from the X lookup is treated as no time under
                // that X, and the point is pinned to the plot area width.
                point.X = CurChartFunction.PlotAreaData().PlotAreaWidth;
            }


            //当绘图工具为回归通道时，保证点不超过默认数据之后
            if (CurToolType == ToolType.regression && CurToolType != ToolType.BaseLine)
            {
                // For the regression channel, X is capped at the last data item: the last K-line
                // index on candle charts, otherwise the last cached trend item, or the plot width
                // when there is no trend cache.
                double j;
                if (CurChartFunction.IsCandle())
                {
                    j = CurChartFunction.GetMouseXByIndex(CurChartFunction.GetXAxisCount() - 1);
                }
                else
                {
                    var items = CurChartFunction.DataProvider.TrendDataCollection.GetCachedTrendRepliedData();
                    if (items != null)
                    {
                        int i = items.Count - 1;
                        j = CurChartFunction.DataProvider.TrendDataCollection.GetMouseXByIndex(i);
                    }
                    else
                    {
                        j = CurChartFunction.PlotAreaData().PlotAreaWidth;
                    }
                }
                if (point.X > j)
                {
                    point.X = j;
                }
            }
            return point;
        }

        /// <summary>
        /// 根据绘图工具类型创建工具对象
        /// </summary>
        /// <param name="point">图形起点</param>
        /// <returns>图形工具对象</returns>
        private GraphicsBase CreateGraphics(Point point)
        {
            // Sizes come from the manager's CurrentFunc, not from CurChartFunction. distance is
            // the default offset to the second point and miniWidth the smallest allowed X span.
            // Both are 5 pixels, or on candle charts one stick width plus one interval, for
            // example width 6 plus interval 2 gives 8.
            var plotAreaData = DrawlineManager.GetInstance().CurrentFunc;
            double distance = 5; //默认
            double miniWidth = 5;
            if (plotAreaData.IsCandle())
            {
                distance = plotAreaData.GetStickInterval() + plotAreaData.GetStickWidth(); //一个蜡烛和一个间距的长度
                miniWidth = distance;
            }
            // Many two-point tools get their second point from GetFixedInitPoint, which aligns it
            // like a real click. The rest use fixed offsets from the press point, and tools taking
            // a third point receive (-1, -1) for it.
            if (CurToolType == ToolType.halfLine)
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);//重新修正值
                return new GraphicsHalfLine(point, secondPoint);
            }

            if (CurToolType == ToolType.line)   //趋势线
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);//重新修正值
                return new GraphicsLine(point, secondPoint);
            }
            if (CurToolType == ToolType.linePath)   //小蜡烛线
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);//重新修正值
                return new GraphicsPathLine(point, secondPoint);
            }
            if (CurToolType == ToolType.periodLine)    //周期线
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);//重新修正值
                return new GraphicsPeriodLine(point, secondPoint);
            }

            if (CurToolType == ToolType.straightLine)   //直线段
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);//重新修正值
                return new GraphicsStraightLine(point, secondPoint);
            }

            if (CurToolType == ToolType.timeRuler)  //时间尺
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);//重新修正值
                return new GraphicsTimeRuler(point, secondPoint);
            }
            if (CurToolType == ToolType.arrowLine)   //箭头直线
            {
                // These four types start with a fixed 5-pixel diagonal offset, whatever the candle
                // size.
                return new GraphicsArrowLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.Lang)   //三浪段
            {
                return new Graphics3LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.Dumb)  //五浪段
            {
                return new Graphics5LangLine(point, new Point(point.X + 5, point.Y + 5));
            }
            if (CurToolType == ToolType.Line)  //八浪段
            {
                return new Graphics8LangLine(point, new Point(point.X + 5, point.Y + 5));
            }

            if (CurToolType == ToolType.amplitudeRuler)     //振幅尺
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);        //重新修正值
                return new GraphicsAmplitudeRuler(point, secondPoint);
            }

            if (CurToolType == ToolType.arc)  //江恩角度线
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);       //重新修正值
                return new GraphicsJiangEnAngleLine(point, secondPoint);
            }
            if (CurToolType == ToolType.arrow)  //速度阻力线
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);       //重新修正值
                return new GraphicsSpeedResistance(point, secondPoint);
            }
            if (CurToolType == ToolType.fibsections)  //黄金分割线
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);       //重新修正值
                return new GraphicsGoldenSectionLine(point, secondPoint);
            }
            if (CurToolType == ToolType.fibfan)  //菲波拉契扇形线
            {
                return new GraphicsFibPeriodLine(point, new Point(point.X + distance, point.Y + distance));
            }
            if (CurToolType == ToolType.aaMeasure)    //目标测量线
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);       //重新修正值
                return new GraphicsTargetMeasureLine(point, secondPoint);
            }
            if (CurToolType == ToolType.fibcircles)  //阻力拱线
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);          //重新修正值
                return new GraphicsResistanceArchLine(point, secondPoint);
            }
            if (CurToolType == ToolType.cycle)  //圆
            {
                return new GraphicsTrueCircle(point, new Point(point.X + distance, point.Y + distance));
            }
            if (CurToolType == ToolType.pitchfork)  //安德鲁叉
            {
                return new GraphicsAndrewPichForkLine(point, new Point(point.X + distance, point.Y), new Point(-1, -1));
            }
            if (CurToolType == ToolType.arrowMarkdown)  //下箭头
            {
                // Marker and text tools start with empty text; the arrow marker and the callout
                // use fixed 30- and 10-pixel diagonal offsets for their second point.
                return new GraphicsArrowMarkDown(string.Empty, point);
            }
            if (CurToolType == ToolType.arrowMarker)  //箭头标记
            {
                return new GraphicsArrowMarker(string.Empty, point, new Point(point.X + 30, point.Y + 30));
            }
            if (CurToolType == ToolType.arrowMarkup)  //上箭头
            {
                return new GraphicsArrowMarkUp(string.Empty, point);
            }
            if (CurToolType == ToolType.callout)  //注释
            {
                return new GraphicsCallout(string.Empty, point, new Point(point.X + 10, point.Y + 10));
            }
            if (CurToolType == ToolType.express)  //轨道线
            {
                return new GraphicsChannelLine(point, new Point(point.X + distance, point.Y),
                    new Point(-1, -1));
            }
            if (CurToolType == ToolType.fence)  //栅栏线
            {
                return new GraphicsFenceLine(point, new Point(point.X + distance, point.Y),
                    new Point(-1, -1));
            }
            if (CurToolType == ToolType.parallelLine)  //平行线
            {
                return new GraphicsParallelLine(point, new Point(point.X + distance, point.Y),
                    new Point(-1, -1));
            }
            if (CurToolType == ToolType.text)  //文本
            {
                return new GraphicsText(string.Empty, point);
            }
            if (CurToolType == ToolType.trendLine)  //水平线
            {
                return new GraphicsHorizonLine(point);
            }
            if (CurToolType == ToolType.verticalLine)  //垂直线
            {
                return new GraphicsVerticalLine(point);
            }
            if (CurToolType == ToolType.waveRuler)  //波浪尺
            {
                return new GraphicsWaveRuler(point, new Point(point.X + distance, point.Y + distance), new Point(-1, -1));
            }

            if (CurToolType == ToolType.rectangle)  //矩形
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);   //重新修正值
                return new GraphicsRectangle(point.X, point.Y, secondPoint.X, secondPoint.Y);
            }
            if (CurToolType == ToolType.ellipse)  //椭圆
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);   //重新修正值
                return new GraphicsEllipse(point.X, point.Y, secondPoint.X, secondPoint.Y);
            }

            if (CurToolType == ToolType.boxLine)    //新矩形
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);   //重新修正值
                return new GraphicsNewBoxLine(point.X, point.Y, secondPoint.X, secondPoint.Y);
            }

            if (CurToolType == ToolType.regression)    //回归通道
            {
                // The regression channel needs at least two candle spans between its points.
                GetFixedInitPoint(distance, miniWidth * 2, plotAreaData, ref point, out Point secondPoint);
                return new GraphicsRegressionTrend(point, secondPoint);
            }
            if (CurToolType == ToolType.BaseLine)   //基准线
            {
                // The base line starts with both points at the press position and receives the
                // chart function directly.
                return new GraphicsGraffitiLine(point, point, plotAreaData);
            }

            if (CurToolType == ToolType.percentageLine)
            {
                GetFixedInitPoint(distance, miniWidth, plotAreaData, ref point, out Point secondPoint);   //重新修正值
                return new GraphicsPercentageLine(point, secondPoint);
            }
            if (CurToolType == ToolType.triangle)   //三角形
            {
                return new GraphicsTriangle(point, new Point(point.X + distance, point.Y),
                   new Point(-1, -1));
            }
            if (CurToolType == ToolType.bullProfitLoss)   //多头盈亏线
            {
                // Profit/loss tools swap the arguments: the second point is placed 350 pixels to
                // the right, and one candle span becomes the minimum width.
                GetFixedInitPoint(PROFITLOSSWIDTH, distance, plotAreaData, ref point, out Point secondPoint);
                return new GraphicsBullProfitLossLine(point, secondPoint);
            }
            if (CurToolType == ToolType.bearProfitLoss)   //空头盈亏线
            {
                GetFixedInitPoint(PROFITLOSSWIDTH, distance, plotAreaData, ref point, out Point secondPoint);
                return new GraphicsBearProfitLossLine(point, secondPoint);
            }
            if (CurToolType == ToolType.flagChannelLine)    //旗形通道线
            {
                return new GraphicsFlagChannelLine(point, new Point(point.X + distance, point.Y + distance),
                    new Point(-1, -1), new Point(-1, -1));
            }
            // Tool types not matched above yield null.
            return null;
        }

        /// <summary>
        /// 根据缩放比修正第二控制点的固定点。
        /// 当X轴与第一个控制点距离小于 <see cref="PlotAreaData.StickInterval"/> 加 <see cref="PlotAreaData.StickWidth"/> 时重新修正为一个蜡烛和一个间距的长度
        /// </summary>
        /// <param name="distance">控制点的默认X值</param>
        /// <param name="miniWidth">X轴的最小宽度</param>
        /// <param name="chartFunction">图表函数</param>
        /// <param name="firstPoint">传入的第一个点</param>
        /// <param name="secondPoint">返回的第二个点</param>
        private void GetFixedInitPoint(double distance, double miniWidth, DrawLineChartFunction chartFunction, ref Point firstPoint, out Point secondPoint)
        {
            // The second point starts distance pixels right of the first at the same height, then
            // FixPoint clamps and aligns it without magnet snapping. If that leaves less than
            // miniWidth to the right, as when it is clamped at the right edge, it is put miniWidth
            // to the left instead. Example, ignoring candle alignment: first X 495, distance and
            // miniWidth 8, right edge 500; 503 clamps to 498, a span of 3 is below 8, so X becomes
            // 487. firstPoint is passed by ref but not changed here.
            secondPoint = new Point(firstPoint.X + distance, firstPoint.Y);
            secondPoint = FixPoint(secondPoint, false);
            if (secondPoint.X - firstPoint.X < miniWidth)
            {
                secondPoint.X = firstPoint.X - miniWidth;  //重新修正为一个蜡烛和一个间距的长度
            }
        }
        /// <summary>
        /// 手动画线结束后的处理
        /// </summary>
        private void DrawlineCompleted()
        {
            // Reached only from MouseDownStateChanged with continuous drawing off; the manager's
            // tool type is reset to None, and the next click turns Finish into None.
            CurChartFunction.CurrentState = DrawLineState.Finish;//使画线由能修改状态变为不能修改状态
            DrawlineManager.GetInstance().UnCheckZiZhuButton("");//当当前画线的子属性类不保持持续画线状态，全部变为非按下状态      
            DrawlineManager.GetInstance().ToolType = ToolType.None;
        }

    }

}
