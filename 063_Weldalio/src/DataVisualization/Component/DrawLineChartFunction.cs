/*
 * Handles chart events for drawing lines and shapes: OnNotifyCustomizedEvent routes mouse and key
 * events to a Tool object cached per ToolType, and the drawn GraphicsBase shapes are kept in
 * GraphicsList. The shapes are stored as XML per account, security and candle period.
 * SaveDataToXml rewrites the file after certain mouse-ups, and LoadXmlDataDraw rebuilds the list
 * from it when data processing finishes. A distance overlay shows the bar count, price difference
 * and percent change between two points. Methods under "from host" convert between screen
 * positions, times, indexes and prices by calling the candle or trend provider, whichever is set.
 * Shared state such as the current tool, the continue-drawing flag and the current function lives
 * in the DrawlineWindow singleton.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Xml;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 画线功能
    /// </summary>
    public class DrawLineChartFunction : IChartFunction
    {
        #region public
        //图形集合
        public List<GraphicsBase> GraphicsList = new List<GraphicsBase>();

        /// <summary>
        /// 距离collectionVisual
        /// </summary>
        private readonly GraphicsDistanceLine _distanceVisual = new GraphicsDistanceLine(FontStyles.Normal, FontWeights.Normal, FontStretches.Normal, new System.Windows.Media.Color() { R = 240, G = 92, B = 12, A = 255 });

        /// <summary>
        /// 距离collectionVisual是否要调整
        /// </summary>
        bool _isAdjustDistanceVisual = false;

        //行情
        public ITrendOuterDataProvider trendDataCollection { get; set; }
        //k先
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        //逐笔
        public ITickOuterDataProvider tickDataCollection { get; set; }

        /// <summary>
        /// 容器
        /// </summary>
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// Holds 101 slots indexed by (int)ToolType. GetToolByType fills a slot the first time that
        /// type is asked for and returns the same instance after that, so a tool keeps its state
        /// between events. The array belongs to this instance, and a ToolType value of 101 or more
        /// is outside its range.
        /// </summary>
        public Tool[] tools = new Tool[101];

        /// <summary>
        /// 接收外控的事件
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 用于外部控制是否要通知到host_window
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = true;
        #endregion

        #region  IChartFunction interface

        /// <summary>
        /// OnNotifyCustomizedEvent has a branch for every type listed here. Any other EventType
        /// falls through the if/else chain and does nothing.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.MouseDown,
            EventType.MouseMove,
            EventType.MouseUp,
            EventType.TabChanged,
            EventType.DataProcessFinished,
            EventType.SecurityChanged,
            EventType.ReDrawDynamic,
            EventType.ReDrawAll,
            EventType.KeyDown,
            EventType.KeyUp,
            EventType.DoubleClick,
            EventType.RemoveComponent,
            EventType.PreviewKeyDown,
            EventType.MouseLeftButtonDown,
            EventType.RightClicked,
            EventType.IsVisibleChanged,
            EventType.MeasureDistance,
        };

        /// <summary>
        /// The KeyDown and KeyUp branches act only when the incoming KeyResultArgs carries this
        /// same ComponentType.ChartPainter value.
        /// </summary>
        public Weldalio.DataVisualization.Interface.ComponentType componentType { get; } = ComponentType.ChartPainter;

        /// <summary>
        /// 移除组件
        /// </summary>
        public void RemoveComponent()
        {
            // Only the list is cleared here. No AdjustVisuals Delete call is made, unlike the
            // SecurityChanged branch, which removes each visual before clearing.
            GraphicsList.Clear();
        }

        /// <summary>
        /// 事件处理
        /// </summary>
        /// <param name="type"></param>
        /// <param name="e"></param>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            // Each branch casts e with "as" to the args type it expects and then reads from it.
            // Most branches therefore depend on the host passing that exact args type.
            if (type == EventType.SecurityChanged)
            {
                // The new security is stored before the early return. Later saves and loads then
                // build their folder path from the new security, even when no shapes were drawn.
                this.security = (e as SecurityChangedArgs).NewSecurity;

                if (GraphicsList.Count == 0)
                {
                    return;
                }

                // Each shape's visual is removed from the container before the list is cleared. If
                // the list were cleared first, those visuals would stay on screen with nothing
                // left to find and delete them.
                foreach (GraphicsBase collectionVisual in GraphicsList)
                {
                    Containers.AdjustVisuals(collectionVisual, VisualType.Dynamic, CurdType.Delete);
                }

                GraphicsList.Clear();

                // This self-assignment exists only to run the isCixiState setter on the window.
                // The trailing comment says that setter refreshes the 赤系 component.
                DrawlineWindow.GetInstance().isCixiState = DrawlineWindow.GetInstance().isCixiState;//刷新赤系组件
            }
            else if (type == EventType.DataProcessFinished)
            {
                // The intelligent option is turned on only for a candle chart whose KlinePeriod is
                // Periods.day. The && short-circuits on isCandle(), so candleDataCollection is
                // never read when it is null on a trend chart.
                DrawlineWindow.GetInstance().drawLineControl.EnabledIntelligent((this.isCandle() && this.candleDataCollection.KlinePeriod == Periods.day));
                // Loading replaces every current shape with the contents of the file for this
                // security and period. The 赤系 refresh on the next line runs after that
                // replacement.
                LoadXmlDataDraw();
                DrawlineWindow.GetInstance().isCixiState = DrawlineWindow.GetInstance().isCixiState;//刷新赤系组件
            }
            else if (type == EventType.MouseDown)
            {
                // The window's current function is set before the tool lookup. A press therefore
                // makes this chart the target even when no tool is selected.
                DrawlineWindow.GetInstance().currentFunc = this;
                // toolType reads the tool type shared through DrawlineWindow. GetToolByType
                // returns null for None and for any type it has no case for, and that ends the
                // handling here.
                Tool tool = this.GetToolByType(toolType);
                if (tool == null)
                {
                    return;
                }
                // Tools live in this instance's own tools array, so binding chartFunction on first
                // use ties the tool to this function. The MouseMove, MouseUp and DoubleClick
                // branches repeat the same step.
                if (tool.chartFunction == null)
                {
                    tool.chartFunction = this;
                }
                //续画时，绘图状态不受鼠标左键继续影响
                if (DrawlineWindow.GetInstance().isContinueState && (e as MouseButtonEventArgs).ChangedButton == MouseButton.Right)
                {

                    // In continue-drawing mode, a right-button press ends drawing without
                    // forwarding the event to the tool. It resets the cursor to the arrow, sets
                    // the state to None and deselects every shape.
                    this.NotifyHostEvent?.Invoke(EventType.ChangeCursor, this, new CursorArgs(Cursors.Arrow));
                    // Going through the CurrentState setter also sets DrawLineOperating.IsDrawing
                    // to false, because the new value is None.
                    tool.chartFunction.CurrentState = DrawLineState.None;
                    tool.chartFunction.GraphicsList.ForEach(item => item.IsSelected = false);
                    return;
                }

                // The tool receives the raw MouseButtonEventArgs here. MouseMove instead passes
                // the ChartEventArgs wrapper.
                tool.OnMouseDown(e as MouseButtonEventArgs);
            }
            else if (type == EventType.MouseMove)
            {//如果正在画线且正在鼠标落下
                // While GraphicsList is empty, no move events reach the tool. Moves are forwarded
                // only after at least one shape exists.
                if (GraphicsList.Count == 0)
                {
                    return;
                }
                // The position is taken relative to the element mask canvas and then tested
                // against the plot area rectangle. Moves outside that rectangle are dropped.
                Point p = ((e as ChartEventArgs).realEventArgs as MouseEventArgs).GetPosition(Containers.GetElementMask().AsCanvas());
                //鼠标绘图区内
                if (!Containers.GetPlotAreaData().GetPlotArea().Contains(p))
                {
                    return;
                }
                Tool tool = this.GetToolByType(toolType);
                if (tool == null)
                {
                    return;
                }
                if (tool.chartFunction == null)
                {
                    tool.chartFunction = this;
                }
                // The ChartEventArgs wrapper is passed on unchanged. The tool has to unwrap
                // realEventArgs itself if it needs the mouse position.
                tool.OnMouseMove(e as ChartEventArgs);

            }
            else if (type == EventType.MouseUp)
            {
                // A shown distance overlay is removed and the cursor restored before any other
                // check. This happens even when no shapes exist, and TabChanged does the same.
                if (_isAdjustDistanceVisual)
                {
                    Containers.AdjustVisuals(_distanceVisual, VisualType.Dynamic, CurdType.Delete);
                    _isAdjustDistanceVisual = false;
                    SetCursor(Cursors.Arrow);
                }

                // With no shapes, the tool gets no mouse-up and nothing is saved.
                if (GraphicsList.Count == 0)
                {//不存在图线
                    return;
                }

                Tool tool = this.GetToolByType(toolType);
                if (tool == null)
                {
                    return;
                }
                if (tool.chartFunction == null)
                {
                    tool.chartFunction = this;
                }

                // The tool finishes its mouse-up first, so CurrentState below reflects the state
                // it left behind.
                tool.OnMouseUp(e as MouseButtonEventArgs);
                // Three combinations persist the shapes: ButtonClickNotStart in continue mode,
                // OverAndSelected outside continue mode, and the horizontal/vertical tool at
                // OverAndSelected in continue mode. For example, a NormalTool that ends
                // OverAndSelected in continue mode matches none of them, so the file stays as it
                // was.
                if (this.CurrentState == DrawLineState.ButtonClickNotStart && DrawlineWindow.GetInstance().isContinueState)
                {
                    SaveDataToXml();
                }
                else if (this.CurrentState == DrawLineState.OverAndSelected && !DrawlineWindow.GetInstance().isContinueState)
                {
                    SaveDataToXml();
                }
                else if (tool is ToolVerticalAndHorizontal && DrawlineWindow.GetInstance().isContinueState && this.CurrentState == DrawLineState.OverAndSelected)
                {
                    SaveDataToXml();
                }

            }
            else if (type == EventType.ReDrawDynamic || type == EventType.ReDrawAll)
            {
                // ReDrawDynamic and ReDrawAll are handled the same way. Both are skipped when
                // there is nothing to draw.
                if (GraphicsList.Count == 0)
                {//不存在图线
                    return;
                }

                // ReDraw recomputes each shape's screen position from its stored time and price
                // points. This lets shapes follow scrolling or rescaling of the chart.
                ReDraw();

            }
            else if (type == EventType.DoubleClick)
            {
                if (GraphicsList.Count == 0)
                {//不存在图线
                    return;
                }

                // The text tool gets the double-click only when at least one GraphicsText shape
                // exists. Without one, the event is ignored.
                if (GraphicsList.Find(item => item is GraphicsText) == null)
                {
                    return;
                }
                // GetToolByType always creates a ToolText for ToolType.Text, so the "as" cast
                // below yields a ToolText instance.
                Tool tool = this.GetToolByType(ToolType.Text);
                if (tool.chartFunction == null)
                {
                    tool.chartFunction = this;
                }
                (tool as ToolText).OnMouseDoubleClick(e as ChartEventArgs);

            }
            else if (type == EventType.KeyDown)
            {
                //收到删除通知
                KeyResultArgs key = e as KeyResultArgs;
                // Only delete requests addressed to ChartPainter are handled. The pointer tool's
                // bool result is sent back to the host as a KeyDown with the same component type.
                if (key.ComponentType == ComponentType.ChartPainter)
                {
                    // ToolType.Pointer always maps to a ToolPointer in GetToolByType, so this cast
                    // is not null.
                    ToolPointer pointer = this.GetToolByType(ToolType.Pointer) as ToolPointer;
                    bool success = pointer.OnKeyDeleteDown();
                    KeyResultArgs args = new KeyResultArgs(ComponentType.ChartPainter, success);
                    this.NotifyHostEvent?.Invoke(EventType.KeyDown, null, args);
                }
            }
            else if (type == EventType.KeyUp)
            {
                KeyResultArgs key = e as KeyResultArgs;
                if (key.ComponentType == ComponentType.ChartPainter)
                {
                    // Args already marked done are ignored. This branch marks them done after
                    // acting, so a second pass with the same object does nothing.
                    if (key.isDone)
                    {
                        return;
                    }

                    // While a drawing tool is active, key-up goes back to the Pointer tool,
                    // unchecks the toolbar buttons, deselects all shapes and reports success to
                    // the host as a KeyDown. The window's toolType is set directly, so the cursor
                    // update in this class's toolType setter does not run.
                    if (toolType != ToolType.None)
                    {
                        DrawlineWindow.GetInstance().toolType = ToolType.Pointer;
                        DrawlineWindow.GetInstance().UnCheckButton();
                        DrawlineWindow.GetInstance().UnCheckDeleteButton(false);

                        GraphicsList.ForEach(g => g.IsSelected = false);
                        key.isDone = true;
                        KeyResultArgs args = new KeyResultArgs(ComponentType.ChartPainter, true);
                        this.NotifyHostEvent?.Invoke(EventType.KeyDown, null, args);

                    }
                    else if (key.Result)
                    {
                        // This is reached only when no tool is active and the incoming Result is
                        // true. It reports a KeyUp with a false result to the host.
                        KeyResultArgs keyResult = new KeyResultArgs(ComponentType.ChartPainter, false);
                        this.NotifyHostEvent?.Invoke(EventType.KeyUp, null, keyResult);
                    }
                }

            }
            else if (type == EventType.RemoveComponent)
            {
                // The RemoveComponent event only deselects shapes. The RemoveComponent method
                // above, by contrast, clears the list.
                GraphicsList.ForEach(g => g.IsSelected = false);
            }
            else if (type == EventType.PreviewKeyDown)
            {
                KeyEventArgs key = e as KeyEventArgs;
                // Arrow keys deselect every shape without redrawing. The next ReDraw will then
                // include the shapes it skipped while they were selected.
                if (key.Key == Key.Up || key.Key == Key.Down || key.Key == Key.Left || key.Key == Key.Right)
                {
                    GraphicsList.ForEach(g => g.IsSelected = false);
                }
            }
            else if (type == EventType.RightClicked)
            {
                GraphicsList.ForEach(g => g.IsSelected = false);
            }
            else if (type == EventType.MouseLeftButtonDown)
            {//1.指针
                // All shapes are deselected before ReDraw, because ReDraw skips selected shapes.
                // Doing it in this order lets every non-赤系 shape be redrawn.
                GraphicsList.ForEach(g => g.IsSelected = false);
                ReDraw();
            }
            else if (type == EventType.IsVisibleChanged)
            {
                //窗口显示
                if ((e as IsVisibleChangedArgs).IsVisible)
                {
                    // Becoming visible makes this chart the window's current function. Becoming
                    // hidden changes nothing.
                    DrawlineWindow.GetInstance().currentFunc = this;
                }

            }
            else if (type == EventType.MeasureDistance)
            {
                // Args of another type cast to null and are skipped. The cursor is built from the
                // embedded pen resource bytes, and the stream is disposed right after the Cursor
                // is constructed.
                MeasureDistanceEventArgs measureArgs = e as MeasureDistanceEventArgs;
                if (measureArgs != null)
                {
                    MemoryStream stream = new MemoryStream(DrawLineTool.DrawLineResource.pen);
                    SetCursor(new Cursor(stream));
                    stream.Dispose();

                    // Each MeasureDistance event recomputes the three texts. The overlay is added
                    // on the first event, and later events only move its end.
                    DistanceDrawLine(measureArgs.StartPoint, measureArgs.EndPoint);
                }
            }
            else if (type == EventType.TabChanged)
            {
                // Switching tabs removes the overlay and resets the cursor the same way MouseUp
                // does, and clears the flag so the next measurement adds the overlay again.
                if (_isAdjustDistanceVisual)
                {
                    Containers.AdjustVisuals(_distanceVisual, VisualType.Dynamic, CurdType.Delete);
                    _isAdjustDistanceVisual = false;
                    SetCursor(Cursors.Arrow);
                }
            }

        }
        /// <summary>
        /// 距离画线
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        private void DistanceDrawLine(Point startPoint, Point endPoint)
        {
            //计算百分比数
            if (candleDataCollection == null)
            {
                // The trend calculation is used whenever no candle provider is set, so this path
                // relies on trendDataCollection being present. The text values are filled in
                // before the label position is computed.
                TrendCalculateDistance(startPoint, endPoint);
            }
            else
            {
                CandleCalculateDistance(startPoint, endPoint);
            }

            //增加绘图visual
            CalculateDrawTestPoint(startPoint, endPoint);
            // _isAdjustDistanceVisual records whether the overlay is currently in the container.
            // The first call adds it and sets both Start and End; later calls only move handle 2
            // to the new end point, so Start stays fixed until MouseUp or TabChanged removes the
            // overlay.
            if (!_isAdjustDistanceVisual)
            {
                Containers.AdjustVisuals(_distanceVisual, VisualType.Dynamic, CurdType.Add);
                _isAdjustDistanceVisual = true;
                // chartFunction, Start and End are all assigned before RefreshDrawing is called.
                _distanceVisual.chartFunction = this;
                _distanceVisual.Start = startPoint;
                _distanceVisual.End = endPoint;


                _distanceVisual.RefreshDrawing();

            }
            else
            {
                // Only the end handle moves. The start point set on the first call is kept for the
                // rest of the measurement.
                _distanceVisual.MoveHandleTo(endPoint, 2);
            }
        }

        /// <summary>
        /// 计算向量绘制文本的原始点
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        private void CalculateDrawTestPoint(Point startPoint, Point endPoint)
        {
            // The label is right-aligned when it would run past the plot width. For example, with
            // plot X 50, width 800, text width 120 and start X 760: 760+120=880 exceeds 800, so x
            // = 800-120+50 = 730. Otherwise the label starts at start.X.
            Rect plotAreaRect = Containers.GetPlotAreaData().GetPlotArea();
            var x = 0.0;
            var y = 0.0;
            if (startPoint.X + _distanceVisual.GetDrawTextWidth > plotAreaRect.Width)
            {
                x = plotAreaRect.Width - _distanceVisual.GetDrawTextWidth + plotAreaRect.X;
            }
            else
            {
                x = startPoint.X;
            }
            // The label is placed either 25 pixels above the start point or 5 pixels below it. For
            // example, with plot Y 0, height 400, text height 40 and start Y 30: 30-40+10=0 is not
            // above 400, but 30-40-5=-15 is below 0, so y = 35.
            if (startPoint.Y - _distanceVisual.GetDrawTextHeight + 10 > plotAreaRect.Height)
            {
                y = startPoint.Y - 20 - 5;
            }
            else if (startPoint.Y - _distanceVisual.GetDrawTextHeight - 5 < plotAreaRect.Y)
            {
                y = startPoint.Y + 5;
            }
            else if (startPoint.Y > endPoint.Y)
            {
                y = startPoint.Y + 5;
            }
            else
            {
                y = startPoint.Y - 20 - 5;
            }

            _distanceVisual.DrawTextPoint = new Point(x, y);
        }

        /// <summary>
        /// 分时线计算
        /// </summary>
        private void TrendCalculateDistance(Point startPoint, Point endPoint)
        {
            // The list is cleared first, so each call leaves exactly three entries: the bar count,
            // the price difference (under Charting.Percent) and the percent change (under
            // Charting.Range).
            _distanceVisual.MeasureDistanceDrawTexts.Clear();

            // Both Y values come from GetYValueByMouseY, which converts through the Y axis ratio.
            // The NaN test further down guards the text built from them.
            double startPointYValue = GetYValueByMouseY(startPoint.Y);
            double endPointYValue = GetYValueByMouseY(endPoint.Y);

            var dict = trendDataCollection.GetFloatWindowDic();
            DateTime startDatetime = this.trendDataCollection.GetDatetimeByMouseX(startPoint.X);
            DateTime endDatetime = this.trendDataCollection.GetDatetimeByMouseX(endPoint.X);
            int? number = null;
            // The times are adjusted only when four things hold: the trade time is a non-empty
            // TradeTimeSpanCollection, the provider reports auction state, and the chart is not in
            // multi status. The auction start comes from the second span when there are more than
            // two spans, and from the first span otherwise.
            if (this.security.Market.Info.TradeTime is TradeTimeSpanCollection tradeTimes && tradeTimes.Any() && trendDataCollection.GetAuctionState() && !trendDataCollection.IsMultiStatus())
            {
                DateTime auctionStartTime;
                if (tradeTimes.Count > 2)
                {
                    auctionStartTime = tradeTimes[1].start;
                }
                else
                {
                    auctionStartTime = tradeTimes[0].start;
                }

                //判断是否在非关键点，例如9:20-9:25之间，则认为是非交易时间
                if (auctionStartTime != DateTime.MinValue)
                {
                    // If both points fall before the auction start, both times become
                    // DateTime.MinValue. Otherwise, any time before the auction start (other than
                    // MinValue) is moved up to it. For example, with auction start T, a start
                    // before T and an end after T gives start = T and leaves the end unchanged.
                    if (startDatetime < auctionStartTime && endDatetime < auctionStartTime)
                    {
                        startDatetime = DateTime.MinValue;
                        endDatetime = DateTime.MinValue;
                    }
                    else
                    {
                        if (startDatetime < auctionStartTime && startDatetime != DateTime.MinValue)
                        {
                            startDatetime = auctionStartTime;
                        }

                        if (endDatetime < auctionStartTime && endDatetime != DateTime.MinValue)
                        {
                            endDatetime = auctionStartTime;
                        }
                    }
                }
            }

            // The count is set only when both indexes are non-negative; otherwise it stays null
            // and shows "--". For example, index 10 to 25 gives 15, and dragging the other way
            // gives -15, so the sign follows the drag direction.
            int startIndex = trendDataCollection.GetIndexByDatetime(startDatetime);
            int endIndex = trendDataCollection.GetIndexByDatetime(endDatetime);
            if (startIndex >= 0 && endIndex >= 0)
            {
                number = endIndex - startIndex;
            }

            var digit = trendDataCollection.GetDigit();
            string rateStr = "--";
            string pointStr = "--";
            // pointStr is end minus start in the provider's number format. If the absolute
            // difference formats the same as double.Epsilon, it shows the absolute value and
            // Epsilon as a percent; with F2, any difference that rounds to 0.00 takes this path.
            // Otherwise rate = (end-start)/|start|; for example, 10.00 to 10.50 gives 0.05, shown
            // with P2 as 5.00%.
            if (!double.IsNaN(endPointYValue) && !double.IsNaN(startPointYValue))
            {
                pointStr = (endPointYValue - startPointYValue).ToString(digit);
                var doubleEpsilon = double.Epsilon;
                var doubleEpsilonString = doubleEpsilon.ToString(digit);
                if (Math.Abs(endPointYValue - startPointYValue).ToString(digit) == doubleEpsilonString)
                {
                    rateStr = doubleEpsilon.ToString("P2");
                    pointStr = Math.Abs(endPointYValue - startPointYValue).ToString(digit);
                }
                else
                {
                    rateStr = ((endPointYValue - startPointYValue) / Math.Abs(startPointYValue)).ToString("P2");
                }
            }

            // A null count is shown as "--". The three entries are added in a fixed order:
            // distance, price difference, percent.
            _distanceVisual.MeasureDistanceDrawTexts.Add(new MeasureDistanceDrawText() { Name = Helpers.TryFindAppStringResource("Charting.Distance"), Value = number == null ? "--" : number.ToString() });
            _distanceVisual.MeasureDistanceDrawTexts.Add(new MeasureDistanceDrawText() { Name = Helpers.TryFindAppStringResource("Charting.Percent"), Value = pointStr });
            _distanceVisual.MeasureDistanceDrawTexts.Add(new MeasureDistanceDrawText() { Name = Helpers.TryFindAppStringResource("Charting.Range"), Value = rateStr });
        }

        /// <summary>
        /// K线计算
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        private void CandleCalculateDistance(Point startPoint, Point endPoint)
        {
            // The candle version fills the same three entries as the trend version, but counts
            // bars from the first block of partial cache data. That data is keyed by bar time.
            _distanceVisual.MeasureDistanceDrawTexts.Clear();

            double startPointYValue = GetYValueByMouseY(startPoint.Y);
            double endPointYValue = GetYValueByMouseY(endPoint.Y);

            //第一步：判断画线的结束点有没有K线id		
            var dict = candleDataCollection.GetPartialCacheData(0);
            DateTime startDatetime = this.candleDataCollection.GetDatetimeByMouseX(startPoint.X);
            DateTime endDatetime = this.candleDataCollection.GetDatetimeByMouseX(endPoint.X);
            int? number = null;

            // A bar count is produced only under three conditions. The cache must be non-empty,
            // the start X must lie between the first bar's X and the last bar's X plus half a
            // stick width, and the end must pass the same span test using its bar-centred X on the
            // left side and its raw X on the right side.
            if (dict != null && dict.Any())
            {
                //c.1 K线柱的中心点
                // 获得左边第一根K线柱的最左边的坐标
                var startLeftCandlePointX = candleDataCollection.GetMouseXByDatetime(dict.Keys.FirstOrDefault());
                // 终止点离主图最近k线的X坐标
                var endPointCloseCandleX = candleDataCollection.AddCrossLineToCenter(endPoint.X);
                // 1.5，计算坐标和k线出现的间隔距离
                var stickHalfWidth = candleDataCollection.stickWidth / 2;
                // The right edge is the last key's X plus half a stick width. This lets a point on
                // the right half of the last bar still count as inside the span.
                var rightCandlePointX = candleDataCollection.GetMouseXByDatetime(dict.Keys.LastOrDefault()) + stickHalfWidth;     // 最右边k线的坐标：图左侧的last k线坐标+1根k线的宽度
                if (startLeftCandlePointX <= startPoint.X && startPoint.X <= rightCandlePointX && startLeftCandlePointX <= endPointCloseCandleX && endPoint.X <= rightCandlePointX)
                {
                    if (startDatetime <= endDatetime)
                    {
                        // The count is the number of bar keys between the two times inclusive,
                        // minus one. For example, start on one bar and end four bars later gives 5
                        // keys, so the count is 4. The reversed drag counts the same span and
                        // gives -4, and both points on the same bar give 0.
                        number = dict.Keys.Count(p => p >= startDatetime && p <= endDatetime) - 1;
                    }
                    else
                    {
                        number = -dict.Keys.Count(p => p >= endDatetime && p <= startDatetime) + 1;
                    }

                }
            }

            string rateStr = "--";
            string pointStr = "--";
            if (!double.IsNaN(endPointYValue) && !double.IsNaN(startPointYValue))
            {
                // The price difference and percent are formatted exactly as in the trend
                // calculation. The only difference is that the number format is read inside the
                // NaN check.
                var digit = candleDataCollection.GetDigit();
                pointStr = (endPointYValue - startPointYValue).ToString(digit);
                var doubleEpsilon = double.Epsilon;
                var doubleEpsilonString = doubleEpsilon.ToString(digit);
                if (Math.Abs(endPointYValue - startPointYValue).ToString(digit) == doubleEpsilonString)
                {
                    rateStr = doubleEpsilon.ToString("P2");
                    pointStr = Math.Abs(endPointYValue - startPointYValue).ToString(digit);
                }
                else
                {
                    rateStr = ((endPointYValue - startPointYValue) / Math.Abs(startPointYValue)).ToString("P2");
                }
            }

            _distanceVisual.MeasureDistanceDrawTexts.Add(new MeasureDistanceDrawText() { Name = Helpers.TryFindAppStringResource("Charting.Distance"), Value = number == null ? "--" : number.ToString() });
            _distanceVisual.MeasureDistanceDrawTexts.Add(new MeasureDistanceDrawText() { Name = Helpers.TryFindAppStringResource("Charting.Percent"), Value = pointStr });
            _distanceVisual.MeasureDistanceDrawTexts.Add(new MeasureDistanceDrawText() { Name = Helpers.TryFindAppStringResource("Charting.Range"), Value = rateStr });
        }

        /// <summary>
        /// 把绘图数据保存到xml文件
        /// </summary>
        public void SaveDataToXml()
        {
            string account = NewProtocol.CurrentToken.Info.Account;
            string dir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + @"\DrawLine_New\" + this.security + "\\";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            string fileName = string.Empty;
            if (isCandle())
            {
                // The candle file name includes the period's real id, so each candle period has
                // its own file. All intraday shapes for a security share the single trend file.
                // LoadXmlDataDraw builds its name from KlinePeriod, which is the same value
                // GetPeriod returns on a candle chart.
                fileName = this.GetPeriod().GetRealId() + "_C09C8.xml";//周月年
            }
            else
            {
                fileName = "8192_109C8.xml";
            }
            fileName = dir + fileName;
            this.SaveGraphicsToXmlFile(fileName);
        }

        /// <summary>
        /// 把绘图数据保存到xml文件
        /// </summary>
        /// <param name="fileName"></param>
        private void SaveGraphicsToXmlFile(string fileName)
        {
            // The whole file is rebuilt from GraphicsList on every save and then overwritten, so
            // any shape missing from the list is dropped from disk.
            XmlDocument xmlDoc = new XmlDocument();
            //创建类型声明节点  
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlElement root = xmlDoc.CreateElement("DrawLineData");
            xmlDoc.AppendChild(root);

            foreach (GraphicsBase collectionBase in GraphicsList)
            {
                // 赤系 shapes are never written here. Shapes flagged isUpdateXmlPoint convert their
                // key points into XmlPointData first and have the flag reset. Shapes with no
                // XmlPointData are skipped.
                if (collectionBase is GraphicsCixi)
                {//赤系类型数据特殊，需要单独处理
                    continue;
                }

                if (collectionBase.isUpdateXmlPoint)
                {
                    collectionBase.KeyPointToXmlPoint();
                    collectionBase.isUpdateXmlPoint = false;
                }

                if (collectionBase.XmlPointData.Count == 0)
                {
                    continue;
                }

                XmlElement eleDrawLine = xmlDoc.CreateElement("DrawLine");
                root.AppendChild(eleDrawLine);
                // LineType must stay the first attribute written. LoadXmlDataDraw reads attributes
                // in document order, creates the shape when it meets LineType, and assigns Width
                // and Color into that object afterwards.
                eleDrawLine.SetAttribute("LineType", collectionBase.ID.ToString());
                eleDrawLine.SetAttribute("LineName", collectionBase.Name);
                eleDrawLine.SetAttribute("Width", collectionBase.LineWidth.ToString());
                // The color is stored as an integer through color_to_int. The loader reverses this
                // with int_to_color.
                eleDrawLine.SetAttribute("Color", HelperFunctions.color_to_int(collectionBase.ObjectColor).ToString());

                if (collectionBase is GraphicsText)
                {
                    eleDrawLine.SetAttribute("TextContent", (collectionBase as GraphicsText).Text);
                }

                foreach (KeyPointData pt in collectionBase.XmlPointData)
                {
                    XmlElement eleKeyPoint = xmlDoc.CreateElement("KeyPoint");
                    eleDrawLine.AppendChild(eleKeyPoint);
                    string timeString = string.Empty;
                    if (isCandle())
                    {
                        // Candlestick times use yyyyMMddHHmmss, which TryParseExactDateTime reads
                        // through its branch for lengths over 12. Intraday times use the garvitia
                        // integer form.
                        timeString = pt.realTime.ToString("yyyyMMddHHmmss");
                    }
                    else
                    {
                        // Intraday key points store the integer garvitia form of the time. The
                        // loader converts it back with from_garvitia_time when the chart is not a
                        // candle chart.
                        timeString = Helpers.to_garvitia_time(pt.realTime).ToString();
                    }

                    // Distance is written after XData. On load, when XData is short it is read as
                    // a Distance value, and this later Distance attribute then overwrites it. The
                    // loader has no branch for YDataType.
                    eleKeyPoint.SetAttribute("XData", timeString);//x
                    eleKeyPoint.SetAttribute("Distance", pt.Distance.ToString());
                    eleKeyPoint.SetAttribute("YDataType", "20480");
                    eleKeyPoint.SetAttribute("YData", pt.price.ToString());//y
                    eleKeyPoint.SetAttribute("OpenPrice", pt.open_price.ToString());//y

                }
            }

            // Other visible chart functions in the window reload from disk after this save, if
            // they show the same chart kind and period. GetPeriod returns Periods.day for any
            // trend chart, so all visible trend charts reload. Security is not compared; each one
            // loads its own security's file.
            xmlDoc.Save(fileName);

            //通知其他同周期的窗口重载数据
            foreach (DrawLineChartFunction item in DrawlineWindow.GetInstance().drawLineChartFunctions)
            {
                if (item != this && item.Containers.GetElementMask().AsCanvas().IsVisible
                    && item.isCandle() == this.isCandle() && this.GetPeriod() == item.GetPeriod())
                {
                    item.LoadXmlDataDraw();
                }
            }
        }


        /// <summary>
        /// 清空画线
        /// </summary>
        public void SaveClearAllData()
        {
            // The path is built the same way SaveDataToXml builds it, and only the file is
            // deleted. GraphicsList and the on-screen visuals are left as they are, and a missing
            // folder or file is simply skipped.
            string account = NewProtocol.CurrentToken.Info.Account;
            string dir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + @"\DrawLine_New\" + this.security + "\\";

            string fileName = "";
            if (isCandle())
            {

                fileName = this.GetPeriod().GetRealId() + "_C09C8.xml";
            }
            else
            {
                fileName = "8192_109C8.xml";
            }
            fileName = dir + fileName;

            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// 刷新画面
        /// </summary>
        public void ReDraw()
        {
            // Three kinds of shape are not redrawn: selected shapes, 赤系 shapes, and text while the
            // state is DrawingThirdPoint. A shape whose stored points cannot be mapped to key
            // points has its visual removed, but it stays in GraphicsList, so a later ReDraw can
            // add it back.
            foreach (var item in GraphicsList)
            {
                //不需要重绘的图形
                if (item.IsSelected || item is GraphicsCixi)
                {
                    continue;
                }

                if (item is GraphicsText && CurrentState == DrawLineState.DrawingThirdPoint)
                {
                    continue;
                }

                if (item.XmlPointToKeyPoint())
                {
                    // Parent is checked so that a visual already in the container is not added a
                    // second time. Only a detached shape is added before it refreshes.
                    if (item.Parent == null)
                    {
                        Containers.AdjustVisuals(item, VisualType.Dynamic, CurdType.Add);
                    }

                    item.RefreshDrawing();
                }
                else
                {
                    Containers.AdjustVisuals(item, VisualType.Dynamic, CurdType.Delete);
                }
            }
        }

        /// <summary>
        ///  从xml文件中加载绘图数据
        /// </summary>
        public void LoadXmlDataDraw()
        {
            // Loading is a full replacement: every existing visual is removed and the list cleared
            // first. If no file exists, the chart is left with no shapes.
            if (GraphicsList.Count != 0)
            {
                foreach (var collectionVisual in GraphicsList)
                {
                    Containers.AdjustVisuals(collectionVisual, VisualType.Dynamic, CurdType.Delete);
                }
                GraphicsList.Clear();
            }

            string account = NewProtocol.CurrentToken.Info.Account;
            var dir = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + @"\DrawLine_New\" + this.security + @"\";

            string fileName =
              !isCandle() ? "8192_109c8.xml" :
              $"{this.candleDataCollection.KlinePeriod.GetRealId()}_C09C8.xml";

            fileName = dir + fileName;
            if (!File.Exists(fileName))
            {
                return;
            }
            var doc = new System.Xml.XmlDocument();
            // With XmlResolver set to null, any external DTD or entity the file refers to is not
            // fetched while loading.
            doc.XmlResolver = null;
            doc.Load(fileName);
            // The root must be DrawLineData. Each child element is treated as one shape regardless
            // of its name.
            foreach (XmlNode rootNode in doc.SelectSingleNode("DrawLineData").ChildNodes)
            {
                var attrs = rootNode.Attributes;
                GraphicsBase collection = null;
                foreach (XmlAttribute item in attrs)
                {
                    var attrName = item.Name;
                    if (attrName == "LineType")
                    {
                        // The shape object is created only when LineType is reached. Width, Color
                        // and TextContent write into it, so they depend on LineType coming first,
                        // which SaveGraphicsToXmlFile ensures. Any other attribute is ignored.
                        collection = HelperFunctions.CreateGraphicsById(Convert.ToInt32(item.Value));
                        continue;
                    }

                    if (attrName == "Width")
                    {
                        collection.LineWidth = Convert.ToInt32(item.Value); continue;
                    }
                    if (attrName == "Color")
                    {
                        collection.ObjectColor = HelperFunctions.int_to_color(Convert.ToInt32(item.Value)); continue;
                    }
                    if (attrName == "TextContent")
                    {//文本内容
                        // TextContent is applied only when the created shape is a GraphicsText.
                        // For any other shape it is skipped.
                        if (collection is GraphicsText)
                        {
                            (collection as GraphicsText).Text = item.Value;
                        }
                        continue;
                    }
                }
                foreach (XmlNode childNode in rootNode.ChildNodes)
                {
                    if (childNode.Name == "KeyPoint")
                    {
                        // Each KeyPoint child becomes one KeyPointData, filled from Distance,
                        // XData, YData and OpenPrice. Any other attribute and any non-KeyPoint
                        // child is ignored.
                        var keyPointAttrs = childNode.Attributes;
                        KeyPointData keypointData = new KeyPointData();
                        foreach (XmlAttribute item in keyPointAttrs)
                        {
                            var attrName = item.Name;
                            if (attrName == "Distance") { keypointData.Distance = Convert.ToInt64(item.Value); continue; }
                            if (attrName == "XData")
                            {
                                var value = item.Value;
                                // An XData of 8 or more characters is read as a time: candle
                                // charts use TryParseExactDateTime and trend charts use
                                // from_garvitia_time. A shorter XData is stored as Distance, but
                                // only if the shape already has at least one point; for the first
                                // point it is dropped.
                                if (value.Length >= 8)
                                {
                                    if (this.isCandle())
                                    {
                                        keypointData.realTime = TryParseExactDateTime(value);
                                    }
                                    else
                                    {
                                        keypointData.realTime = Helpers.from_garvitia_time(Convert.ToInt64(value));
                                    }
                                }
                                else
                                {
                                    if (collection.XmlPointData.Count > 0)
                                    {
                                        keypointData.Distance = Convert.ToInt64(value);
                                    }
                                }
                                continue;
                            }
                            if (attrName == "YData") { keypointData.price = Convert.ToDouble(item.Value); continue; }
                            if (attrName == "OpenPrice") { keypointData.open_price = Convert.ToDouble(item.Value); continue; }

                        }

                        collection.XmlPointData.Add(keypointData);
                    }

                }

                // Every parsed shape joins the list, even when its points cannot be mapped yet.
                // Only shapes that map are added to the container and drawn, and ReDraw retries
                // the rest later.
                collection.chartFunction = this;
                GraphicsList.Add(collection);

                if (collection.XmlPointToKeyPoint())
                {
                    if (collection.Parent == null)
                    {
                        Containers.AdjustVisuals(collection, VisualType.Dynamic, CurdType.Add);
                    }

                    collection.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// 根据格式转换时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public DateTime TryParseExactDateTime(string time)
        {
            // The string is read by length. 8 characters is yyyyMMdd at midnight; up to 12
            // characters reads yyyyMMddHHmm with seconds 0; longer reads yyyyMMddHHmmss from the
            // first 14 characters. Shorter strings return default(DateTime).
            if (time.Length == 8)//年月日
            {
                var year = time.Substring(0, 4);
                var month = time.Substring(4, 2);
                var day = time.Substring(6, 2);
                return new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day));
            }
            else if (time.Length > 8 && time.Length < 13)
            {
                var year = time.Substring(0, 4);
                var month = time.Substring(4, 2);
                var day = time.Substring(6, 2);
                var hour = time.Substring(8, 2);
                var min = time.Substring(10, 2);
                return new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day), Convert.ToInt16(hour), Convert.ToInt16(min), 0);
            }
            else if (time.Length > 12)
            {
                var year = time.Substring(0, 4);
                var month = time.Substring(4, 2);
                var day = time.Substring(6, 2);
                var hour = time.Substring(8, 2);
                var min = time.Substring(10, 2);
                var sec = time.Substring(12, 2);
                return new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day), Convert.ToInt16(hour), Convert.ToInt16(min), Convert.ToInt16(sec));
            }
            return default(DateTime);
        }

        #endregion

        #region from host
        /// <summary>
        /// plotareadata data 
        /// </summary>
        /// <returns></returns>
        public IPlotArea PlotAreaData()
        {
            // This forwards to the container. The Y conversion methods below use it for the plot
            // top and height.
            return Containers.GetPlotAreaData();
        }

        public string GetDigit()
        {
            // Unlike the other mapping methods, this one checks the trend provider before the
            // candle provider. With neither set it falls back to F2.
            if (trendDataCollection != null)
            {
                return trendDataCollection.GetDigit();
            }
            if (candleDataCollection != null)
            {
                return candleDataCollection.GetDigit();
            }
            return "F2";
        }

        /// <summary>
        /// 鼠标的横坐标映射到具体时间
        /// </summary>
        public DateTime GetDatetimeByMouseX(double pt_x)
        {
            // The candle provider is checked first. With no provider the result is
            // default(DateTime).
            if (candleDataCollection != null)
            {
                return candleDataCollection.GetDatetimeByMouseX(pt_x);
            }
            else if (trendDataCollection != null)
            {
                return trendDataCollection.GetDatetimeByMouseX(pt_x);
            }
            return default(DateTime);
        }

        /// <summary>
        /// 修正水平坐标（十字线中心）
        /// </summary>
        public double FixPointX(double x)
        {
            // On candle charts the X is snapped to a bar centre through AddCrossLineToCenter. On
            // trend charts it is returned unchanged.
            if (candleDataCollection == null)
                return x;

            return candleDataCollection.AddCrossLineToCenter(x);
        }

        /// <summary>
        /// 映射到具体y值
        /// </summary>
        public double GetMouseYbyYValue(double y_value)
        {
            // For an in-range value, y = (1 - ratio) * height + top. For example, ratio 0.25,
            // height 400 and top 20 give 0.75*400+20 = 320. With no provider the result is 0.
            double y = 0;
            if (candleDataCollection != null)
            {
                // An out-of-range candle value is first converted to the axis scale for Percent or
                // Logarithm axes. It is then extrapolated linearly from ranges[0]. For example,
                // with max 12 and min 10 on a 400-pixel plot, each unit is 200 pixels, so 13 maps
                // to top - 200, above the plot.
                if (!candleDataCollection.GetYAxis().is_in_range(y_value))//不在范围之内
                {
                    switch (candleDataCollection.GetYAxis().axisYType)
                    {
                        case YAxisValueType.Percent: y_value = (y_value - candleDataCollection.GetYAxis().baseValueForPercent) / candleDataCollection.GetYAxis().baseValueForPercent; break;
                        case YAxisValueType.Logarithm: y_value = Math.Log10(y_value); break;

                    }

                    double max = (double)candleDataCollection.GetYAxis().ranges[0].max;
                    double min = (double)candleDataCollection.GetYAxis().ranges[0].min;
                    double height = (double)PlotAreaData().PlotAreaHeight / (max - min);

                    return (PlotAreaData().GetPlotArea().Top + (max - y_value) * height);
                }

                double ratio = candleDataCollection.GetYAxis().ConvertValueToRatio(y_value, double.NaN);

                y = (1 - ratio) * PlotAreaData().PlotAreaHeight + PlotAreaData().GetPlotArea().TopLeft.Y;
            }
            else if (trendDataCollection != null)
            {
                // Trend values outside the range use the same linear extrapolation, top - (value -
                // max) * height / (max - min), without any percent or log conversion.
                if (!trendDataCollection.GetYAxis().is_in_range(y_value))//不在范围之内
                {
                    double max = (double)trendDataCollection.GetYAxis().ranges[0].max;
                    double min = (double)trendDataCollection.GetYAxis().ranges[0].min;
                    double height = (double)this.PlotAreaData().PlotAreaHeight / (max - min);

                    return (PlotAreaData().GetPlotArea().Top - (y_value - max) * height);
                }

                double ratio = trendDataCollection.GetYAxis().ConvertValueToRatio(y_value, double.NaN);

                y = (1 - ratio) * PlotAreaData().PlotAreaHeight + PlotAreaData().GetPlotArea().TopLeft.Y;
            }
            return y;
        }

        /// <summary>
        /// 由y映射到具体y值
        /// </summary>
        public double GetYValueByMouseY(double mouseY)
        {
            // This is the inverse of GetMouseYbyYValue: ratio = 1 - (mouseY - top) / height. For
            // example, top 20, height 400 and mouseY 320 give ratio 0.25, which the axis then
            // converts to a price. With no provider the result is 0.
            double value = 0;
            if (candleDataCollection != null)
            {
                var ratio = 1 - (mouseY - PlotAreaData().GetPlotArea().TopLeft.Y) / PlotAreaData().PlotAreaHeight;
                value = candleDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
            }
            else if (trendDataCollection != null)
            {
                var ratio = 1 - (mouseY - PlotAreaData().GetPlotArea().TopLeft.Y) / PlotAreaData().PlotAreaHeight;
                value = trendDataCollection.GetYAxis().ConvertRatioToPrice(ratio);
            }
            return value;
        }

        /// <summary>
        /// 得到索引 n根k线的数量
        /// </summary>
        public int GetXAxisCount()
        {
            // The fallback with no provider is 0 bars.
            int count = 0;
            if (candleDataCollection != null)
            {
                count = candleDataCollection.GetXAxisCount();
            }
            else if (trendDataCollection != null)
            {
                count = trendDataCollection.GetXAxisCount();
            }
            return count;
        }

        /// <summary>
        /// 通过索引来获得具体的X坐标
        /// </summary>
        public double GetMouseXByIndex(int index)
        {
            // The fallback with no provider is -1.
            if (candleDataCollection != null)
            {
                return candleDataCollection.GetMouseXByIndex(index);
            }
            else if (trendDataCollection != null)
            {
                return trendDataCollection.GetMouseXByIndex(index);
            }
            return -1;
        }

        /// <summary>
        /// 把时间映射到具体xpt
        /// </summary>
        public double GetMouseXByDatetime(DateTime dateTime)
        {
            // The fallback with no provider is 0.
            if (candleDataCollection != null)
            {
                return candleDataCollection.GetMouseXByDatetime(dateTime);
            }
            else if (trendDataCollection != null)
            {
                return trendDataCollection.GetMouseXByDatetime(dateTime);
            }
            return 0;
        }

        /// <summary>
        /// 把时间映射到具体index
        /// </summary>
        public int GetIndexByDatetime(DateTime dateTime)
        {
            // The fallback with no provider is 0, not -1. TrendCalculateDistance calls the
            // provider directly and tests for negative indexes itself.
            if (candleDataCollection != null)
            {
                return candleDataCollection.GetIndexByDatetime(dateTime);
            }
            else if (trendDataCollection != null)
            {
                return trendDataCollection.GetIndexByDatetime(dateTime);
            }
            return 0;
        }

        /// <summary>
        /// 通过索引获得具体的时间
        /// </summary>
        public DateTime GetDateTimeByIndex(int index)
        {
            // The fallback with no provider is default(DateTime).
            if (candleDataCollection != null)
            {
                return candleDataCollection.GetDatetimeByIndex(index);
            }
            else if (trendDataCollection != null)
            {
                return trendDataCollection.GetDatetimeByIndex(index);
            }

            return default(DateTime);
        }

        /// <summary>
        /// Without a candle provider this returns a fixed 5.0.
        /// </summary>
        public double GetStickWidth()
        {
            if (candleDataCollection != null)
            {
                return candleDataCollection.GetCandleSeriesData().stickWidth;
            }

            return 5.0;
        }

        /// <summary>
        /// Without a candle provider this returns a fixed 2.0.
        /// </summary>
        public double GetStickInterval()
        {
            if (candleDataCollection != null)
            {
                return candleDataCollection.GetCandleSeriesData().stickInterval;
            }

            return 2.0;
        }

        /// <summary>
        /// 获取赤系的点
        /// </summary>
        public Point GetCixiPoint(Point pt)
        {
            // Snaps a point to the nearest high, open, low or close among the bar under the cursor
            // and up to two bars on each side. Neighbour indexes are clamped at the ends, so near
            // an edge the same bar can be tested more than once. The point is returned unchanged
            // on a trend chart or when the index is negative.
            if (!isCandle())
            {
                return pt;
            }

            int index = this.candleDataCollection.GetIndexByMouseX(pt.X);
            if (index < 0)
            {
                return pt;
            }

            // The index from GetIndexByMouseX is used directly as a position in the Values list of
            // the first partial cache block. Only a negative index is checked.
            var candlePoints = candleDataCollection.GetPartialCacheData(0).Values.ToList();
            var curPoint = candlePoints[index];
            var lastPoint = candlePoints[(index - 1 >= 0 ? index - 1 : 0)];
            var last2Point = candlePoints[(index - 2 >= 0 ? index - 2 : 0)];
            var nextPoint = candlePoints[(index + 1 < candlePoints.Count ? index + 1 : candlePoints.Count - 1)];
            var next2Point = candlePoints[(index + 2 < candlePoints.Count ? index + 2 : candlePoints.Count - 1)];

            double y_1 = 0; double y1 = 0; double y2 = 0; double y_2 = 0; double y3 = 0;

            double x_1 = candleDataCollection.GetMouseXByIndex(index);
            double distance_x = this.GetMinDistance(pt, curPoint, x_1, ref y_1);

            double x_2 = candleDataCollection.GetMouseXByIndex((index - 1 >= 0 ? index - 1 : 0));
            double distance_x1 = this.GetMinDistance(pt, lastPoint, x_2, ref y1);

            double x_3 = candleDataCollection.GetMouseXByIndex((index - 2 >= 0 ? index - 2 : 0));
            double distance_x2 = this.GetMinDistance(pt, last2Point, x_3, ref y2);

            double x_4 = candleDataCollection.GetMouseXByIndex((index + 1 < candlePoints.Count ? index + 1 : candlePoints.Count - 1));
            double distance_x3 = this.GetMinDistance(pt, nextPoint, x_4, ref y3);

            double x_5 = candleDataCollection.GetMouseXByIndex((index + 2 < candlePoints.Count ? index + 2 : candlePoints.Count - 1));
            double distance_x4 = this.GetMinDistance(pt, next2Point, x_5, ref y_2);
            // All five values are squared distances, so 2500 equals 50 pixels. The point snaps
            // only when at least one candidate lies within that distance.
            if (distance_x > 2500 && distance_x1 > 2500 && distance_x3 > 2500 &&
             distance_x2 > 2500 && distance_x4 > 2500)
            {
                return pt;
            }
            double x = 0.0;
            double y = 0.0;
            // The smallest distance wins. On ties, the earlier candidate in this chain is kept:
            // the current bar, then one bar back, two back, one forward, two forward.
            if (distance_x <= distance_x1 && distance_x <= distance_x2
                && distance_x <= distance_x3 && distance_x <= distance_x4)
            {
                x = x_1;
                y = y_1;
            }
            else if (distance_x1 <= distance_x && distance_x1 <= distance_x2
                && distance_x1 <= distance_x3 && distance_x1 <= distance_x4)
            {
                x = x_2;
                y = y1;
            }
            else if (distance_x2 <= distance_x && distance_x2 <= distance_x1
                 && distance_x2 <= distance_x3 && distance_x2 <= distance_x4)
            {
                x = x_3;
                y = y2;
            }
            else if (distance_x3 <= distance_x && distance_x3 <= distance_x1
                && distance_x3 <= distance_x2 && distance_x3 <= distance_x4)
            {
                x = x_4;
                y = y3;
            }
            else
            {
                x = x_5;
                y = y_2;
            }
            return new Point(x, y);
        }

        /// <summary>
        /// 返回最小的距离
        /// </summary>
        /// <param name="cur_pt"></param>
        /// <param name="candle_pt"></param>
        /// <param name="pt_x"></param>
        /// <param name="y_value"></param>
        /// <returns></returns>
        double GetMinDistance(Point cur_pt, Dictionary<Field, FieldValue> candle_pt, double pt_x, ref double y_value)
        {
            // Each of the four prices is converted to a screen Y at the bar's X, and the squared
            // distance to the cursor is compared. For example, with the cursor at (100,200) and
            // the bar at X 104, a high at Y 180 gives 16+400=416 and a close at Y 203 gives
            // 16+9=25, so the close wins and y_value becomes 203.
            candle_pt.TryGetValue(QuoteFields.high, out FieldValue fvHigh);
            candleDataCollection.GetMouseYbyYValue(fvHigh.ValueAsDouble(), out double mouseYHigh);
            candle_pt.TryGetValue(QuoteFields.open, out FieldValue fvOpen);
            candleDataCollection.GetMouseYbyYValue(fvOpen.ValueAsDouble(), out double mouseYOpen);
            candle_pt.TryGetValue(QuoteFields.low, out FieldValue fvLow);
            candleDataCollection.GetMouseYbyYValue(fvLow.ValueAsDouble(), out double mouseYLow);
            candle_pt.TryGetValue(QuoteFields.close, out FieldValue fvClose);
            candleDataCollection.GetMouseYbyYValue(fvClose.ValueAsDouble(), out double mouseYClose);
            double distance_1 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - mouseYHigh, 2);
            double distance_2 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - mouseYOpen, 2);
            double distance_3 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - mouseYLow, 2);
            double distance_4 = Math.Pow(cur_pt.X - pt_x, 2) + Math.Pow(cur_pt.Y - mouseYClose, 2);

            // On ties the order is high, open, low, close. The chosen Y is returned through the
            // ref parameter and its squared distance as the result.
            if (distance_1 <= distance_2 && distance_1 <= distance_3 && distance_1 <= distance_4)
            {
                y_value = mouseYHigh;
                return distance_1;
            }
            else if (distance_2 <= distance_1 && distance_2 <= distance_3 && distance_2 <= distance_4)
            {
                y_value = mouseYOpen;
                return distance_2;
            }
            else if (distance_3 <= distance_2 && distance_3 <= distance_1 && distance_3 <= distance_4)
            {
                y_value = mouseYLow;
                return distance_3;
            }
            else if (distance_4 <= distance_2 && distance_4 <= distance_3 && distance_4 <= distance_1)
            {
                y_value = mouseYClose;
                return distance_4;
            }
            return 0.0;
        }

        /// <summary>
        /// 获取周期
        /// </summary>
        public Period GetPeriod()
        {
            // A trend chart reports Periods.day. Because of this, any two trend charts compare as
            // the same period when SaveGraphicsToXmlFile decides which windows should reload.
            if (candleDataCollection != null)
            {
                return candleDataCollection.KlinePeriod;
            }
            return Periods.day;
        }

        /// <summary>
        /// 根据时间返回开盘价
        /// </summary>
        public double get_y_open_price_from_point(DateTime date)
        {
            // This finds the bar whose date_time equals the given time exactly and returns its
            // open price. It returns -1 when there is no such bar or no candle provider.
            if (candleDataCollection != null)
            {
                var point = candleDataCollection.GetCandleSeriesData().points
                    .FirstOrDefault(p => p.date_time == date);
                if (point == null)
                {
                    return -1;
                }
                return point.open;
            }
            return -1;
        }

        /// <summary>
        /// 判断显示的是否是k线窗口
        /// </summary>
        /// <returns></returns>
        public bool isCandle()
        {
            // The presence of a candle provider is what marks a chart as a candle chart. That
            // choice decides the file name, the time format in XML and many branches above.
            return this.candleDataCollection != null;
        }
        #endregion

        #region 绘图属性

        /// <summary>
        /// 绘图工具类型
        /// </summary>
        public ToolType toolType
        {
            get
            {
                // The tool type lives in the shared DrawlineWindow, so every chart function reads
                // the same value.
                return DrawlineWindow.GetInstance().toolType;
            }
            set
            {
                // The setter stores nothing; it only changes the cursor. For any value other than
                // None, GetToolByType must return a tool, because its ToolCursor is read at once.
                if (value == ToolType.None)
                {
                    SetCursor(Cursors.Arrow);
                }
                else
                {
                    var tool = GetToolByType(value);
                    SetCursor(tool.ToolCursor);
                }
            }
        }

        /// <summary>
        /// 绘图状态
        /// </summary>
        private DrawLineState _currentState;
        public DrawLineState CurrentState
        {
            set
            {
                // Any state other than None also sets DrawLineOperating.IsDrawing to true, and
                // None sets it to false.
                DrawLineOperating.IsDrawing = value != DrawLineState.None;
                _currentState = value;
            }

            get { return _currentState; }
        }


        /// <summary>
        /// 品种
        /// </summary>
        public Security security { get; set; }

        #endregion

        /// <summary>
        /// 根据ID获取工具
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Tool GetToolByType(ToolType type)
        {
            // Tools are created on first request and cached in the slot for their type. Many line
            // types share NormalTool, which is given the type, and Horizon and Vertical each get
            // their own ToolVerticalAndHorizontal. None and any unlisted type leave the slot null,
            // and a null slot is checked again on every call.
            if (this.tools[(int)type] == null)
            {
                switch (type)
                {
                    case ToolType.Line:
                    case ToolType.PeriodLine:
                    case ToolType.HalfLine:
                    case ToolType.StraightLine:
                    case ToolType.Lang8Line:
                    case ToolType.Lang5Line:
                    case ToolType.Lang3Line:
                    case ToolType.ArrowLine:
                    case ToolType.TimeRuler:
                    case ToolType.SpeedResistance:
                    case ToolType.JiangEnAngleLine:
                    case ToolType.AmplitudeRuler:
                        this.tools[(int)type] = new NormalTool(type);
                        break;
                    case ToolType.Pointer:
                        this.tools[(int)type] = new ToolPointer();
                        break;
                    case ToolType.Rectangle:
                        this.tools[(int)type] = new ToolRectangle();
                        break;
                    case ToolType.Ellipse:
                        this.tools[(int)type] = new ToolEllipse();
                        break;
                    case ToolType.ParallelLine:
                        this.tools[(int)type] = new ToolParallelLine();
                        break;
                    case ToolType.GoldenSectionLine:
                        this.tools[(int)type] = new ToolGoldenSectionLine();
                        break;
                    case ToolType.FibPeriodLine:
                        this.tools[(int)type] = new ToolFibPeriodLine();
                        break;
                    case ToolType.Text:
                        this.tools[(int)type] = new ToolText();
                        break;
                    case ToolType.WaveRuler:
                        this.tools[(int)type] = new ToolWaveRuler();
                        break;
                    case ToolType.ChannelLine:
                        this.tools[(int)type] = new ToolChannelLine();
                        break;
                    case ToolType.Delete:
                        this.tools[(int)type] = new ToolEraser();
                        break;
                    case ToolType.HorizonLine:
                    case ToolType.VerticalLine:
                        this.tools[(int)type] = new ToolVerticalAndHorizontal(type);
                        break;
                    case ToolType.ChengYa_Analysis:
                        this.tools[(int)type] = new ToolChengyaAnalysis();
                        break;
                    case ToolType.GoldenLine_Analysis:
                        this.tools[(int)type] = new ToolGoldenLineAnalysis();
                        break;
                    case ToolType.None:
                        break;
                    default:
                        break;
                }
            }
            return this.tools[(int)type];
        }

        /// <summary>
        /// 设置鼠标
        /// </summary>
        /// <param name="cursor"></param>
        public void SetCursor(Cursor cursor)
        {
            // The cursor change reaches the host only through NotifyHostEvent. With no subscriber,
            // nothing happens.
            this.NotifyHostEvent?.Invoke(EventType.ChangeCursor, this, new CursorArgs(cursor));
        }

        /// <summary>
        /// 页面初始化完成后自动进行的绘图功能（如趋势线，趋势突破线等）
        /// </summary>
        /// <param name="toolType">绘图工具类型</param>
        public void AddAtuoDrawLine(ToolType toolType)
        {
            // The tool is bound to this function if unbound and then draws on its own. The given
            // type must be one that GetToolByType creates, or the chartFunction read fails.
            Tool tool = this.GetToolByType(toolType);
            if (tool.chartFunction == null)
            {
                tool.chartFunction = this;
            }

            tool.AddAtuoDrawLine();
        }
    }
}
