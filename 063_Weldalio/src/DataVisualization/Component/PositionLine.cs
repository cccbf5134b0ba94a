/*
 * Draws a horizontal line at the cost price of the current security's position on an intraday
 * trend or candle chart, and lets the user drag from that line to place a conditional order at the
 * price where the mouse is released. The chart host sends every input through
 * OnNotifyCustomizedEvent, where mouse events move the _isClick and _isDragged flags and PlotLine
 * redraws from those flags. PlotLine leaves the line's pixel Y in mouseY, and the hit tests
 * compare the pointer against a 9-pixel band around it. InitVisual registers the four visuals with
 * the container once, and the constructor subscribes to replot requests and registers with
 * LineCollisionResolver, which decides whether the pointer is on a trade line instead.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Weldalio.Util;
using Weldalio.Sdk.TradeData;
using Weldalio.Sdk.Config;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    public class PositionLine : IChartFunction
    {
        private bool mainChartVisible;
        private Security security { get; set; } = Security.BadSecurity;
        private readonly RectVisual positionRectVisual = new RectVisual();
        private readonly StraightLineVisual positionVisual = new StraightLineVisual()
        {
            EdgeMode = EdgeMode.Aliased
        };
        private readonly FormattedTextVisual positionTextVisual = new FormattedTextVisual();
        private readonly RectFormattedTextVisual rectFormattedTextVisual = new RectFormattedTextVisual();
        public ChartFamily chartFamily { get; set; }
        public ComponentType componentType { get; } = ComponentType.PositionLine;
        public bool IsNeedReverseNotify { get; set; } = true;
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() {
            EventType.INIT_VISUAL,
            EventType.SECURITY_CHANGED,
            EventType.IsVisibleChanged,
            EventType.ChartReload,
            EventType.ChartParamChanged,
            EventType.LEFT_BUTTON_DOWN,
            EventType.LEFT_BUTTON_UP,
            EventType.MOUSE_MOVE,
            EventType.MOUSE_UP,
            EventType.POSITION_UPDATED,
            EventType.CONTAINER_CHANGED
        };

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public PositionLine()
        {
            // Config changes redraw the line without the label, so no mouse state is needed here.
            AggregatorInstance.EventAggregator.Subscribe<PositionLineReplotEvent>(PositionLineConfigChanged);            
            // Registering lets IsMouseInTradeLine later ask LineCollisionResolver about trade
            // lines that overlap this component.
            LineCollisionResolver.AddPositionLine(this);
        }

        private void PositionLineConfigChanged(PositionLineReplotEvent argEvent)
        {
            PlotLine(false);
        }

        public void RegistComponent() { }

        public void RemoveComponent() { }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.INIT_VISUAL:
                    InitVisual();
                    break;
                case EventType.SECURITY_CHANGED:
                    // Only stores the security and does not redraw. The args are expected to be
                    // SecurityChangedArgs.
                    security = (e as SecurityChangedArgs).NewSecurity;
                    break;
                case EventType.IsVisibleChanged:
                    mainChartVisible = (e as IsVisibleChangedArgs).IsVisible;
                    PlotLine(false);
                    break;
                case EventType.CONTAINER_CHANGED:
                case EventType.ChartParamChanged:
                    // 叉线隐藏的时候，置灰条件单管理工具栏，此时鼠标滚轮滚动会导致相关内容刷新，触发事件，相关内容重绘
                    // 由于重绘的上下文特点，刷新的数据可能不是最新的，图表会缺失部分内容（例如函数的一部分线段）  
                    // 所以对关联了交易线的图表，额外判断一个前置条件“IsShow”
                    if (!IsShow) break;
                    PlotLine(false);
                    break;
                case EventType.LEFT_BUTTON_DOWN:
                    // A trade line under the pointer takes priority, and a click is armed only
                    // inside the position line's band.
                    if (IsMouseInTradeLine(e)) break;
                    if (!IsMouseInPositionLine(e)) break;
                    _isClick = true;
                    break;
                case EventType.LEFT_BUTTON_UP:
                case EventType.MOUSE_UP:
                    // A plain click that ends on a trade line is dropped. A drag that ends there
                    // still places the order below.
                    if (IsMouseInTradeLine(e) && !_isDragged) { _isClick = false; break; }
                    if (_isDragged)
                    {
                        Point pt = GetMousePoint(e);
                        // Clamping keeps the release point inside the plot area, so the order
                        // price comes from a valid chart Y even if the mouse was released outside
                        // it.
                        pt = AdjustMousePoint(pt);
                        var orderPrice = GetOrderPrice(pt.Y);
                        trade_commands.instance.DoPositionConditionXiadan(security, GetFormattedOrderPrice(orderPrice));
                        if (chartFamily == ChartFamily.Trend)
                            WeldalioBratenor.Current.SendActionNew(28307, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDrag,
                                            new string[] { "个股", "图表", "分时", "持仓成本线", "拖动创建条件单" });
                        else
                            WeldalioBratenor.Current.SendActionNew(28308, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDrag,
                                            new string[] { "个股", "图表", "K线", "持仓成本线", "拖动创建条件单" });

                    }
                    // Both flags are reset on every button-up, so the next press starts a fresh
                    // click/drag cycle.
                    _isClick = false;
                    _isDragged = false;
                    break;
                case EventType.MOUSE_MOVE:
                    if (!IsShow) break;
                    if (IsMouseInTradeLine(e) && !_isDragged) // 判断鼠标是否在交易线上，鼠标在交易线上保持交易线光标
                    {
                        // The cursor is restored only if this component set SizeNS earlier, which
                        // leaves a trade line's own cursor alone.
                        if (_prevCursor == Cursors.SizeNS)
                            SetCursor(Cursors.Arrow);
                        break;
                    }
                    Point point = GetMousePoint(e);
                    point = AdjustMousePoint(point);
                    var price = GetOrderPrice(point.Y);
                    if (IsMouseInPositionLine(e))
                    {
                        // The crosshair is hidden while hovering the line, and _isHiddenByMe
                        // records that this component hid it, so only this component shows it
                        // again below.
                        if (Containers.CrossLineController.IsShowCrossLine())
                        {
                            _isHiddenByMe = true;
                            NotifyHostEvent?.Invoke(EventType.HideCrossLine, this, null);
                        }
                        SetCursor(Cursors.SizeNS);
                        if (_isClick && !_isDragged) // 点击后移动判定为开始拖动 相当于拖动开始  鼠标抬起判定为拖动结束
                        {
                            _isDragged = true;
                        }
                        // While the pointer is in the band, the line is drawn solid with its
                        // cost/amount label, plus the drag preview when dragging.
                        PlotLine(true, price);
                        break;
                    }
                    // During a drag that leaves the band the crosshair stays hidden and the SizeNS
                    // cursor is kept. PlotLine still draws the preview because _isDragged is set.
                    if (!_isDragged && _isHiddenByMe)
                    {
                        _isHiddenByMe = false;
                        NotifyHostEvent?.Invoke(EventType.ShowCrossLine, this, null);
                    }
                    if (!_isDragged && _prevCursor == Cursors.SizeNS)
                        SetCursor(Cursors.Arrow);
                    PlotLine(false, price);
                    break;
                case EventType.POSITION_UPDATED:
                    // The label is drawn whenever trader_instance.instance.is_loging is true.
                    PlotLine(trader_instance.instance.is_loging);
                    break;
                case EventType.ChartReload:
                    if (!IsShow) break; // 持仓线显示情况下才响应数据重载
                    PlotLine(false);
                    break;
                case EventType.TEST_MOUSE_HOT_AREA:
                    OnTestMouseHotArea(e as TestMouseArgs);
                    break;
            }
        }

        // 检查鼠标是否在持仓线上
        private void OnTestMouseHotArea(TestMouseArgs args)
        {
            // Claims the hot area for points in the band, or anywhere while a drag is active (see
            // IsPointInPositionLine).
            if (args == null) return;
            if (IsPointInPositionLine(args.Point))
                args.IsHandled = true;
        }

        /// <summary>
        /// 从获取鼠标位置
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private Point GetMousePoint(EventArgs e)
        {
            // Positions are taken relative to the element mask canvas, the same space that mouseY
            // and the plot area use. Other args give (0,0).
            if (e is MouseEventArgs mouse) return mouse.GetPosition(Containers.GetElementMask().AsCanvas());
            if (e is ChartEventArgs chartEvent) return (chartEvent.RealEventArgs as MouseEventArgs).GetPosition(Containers.GetElementMask().AsCanvas());
            return new Point();
        }

        /// <summary>
        /// 判断鼠标是否在成本线上
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool IsMouseInPositionLine(EventArgs e)
        {
            Point pt = GetMousePoint(e);
            // The test is strict, so with _hotAreaLimit 9 a pointer at mouseY±8.9 hits and one at
            // ±9 misses. When no line is drawn, mouseY is NaN and the comparison is always false.
            return Math.Abs(pt.Y - mouseY) < _hotAreaLimit;
        }

        private bool IsMouseInTradeLine(EventArgs e)
        {
            Point pt = GetMousePoint(e);
            return LineCollisionResolver.IsPointInTradeLine(this, pt);
        }

        public void SetCursor(Cursor cursor)
        {
            // The last cursor set is remembered so MOUSE_MOVE can tell whether SizeNS came from
            // this component.
            _prevCursor = cursor;
            NotifyHostEvent?.Invoke(EventType.SET_CURSOR, this, new CursorArgs(cursor));
        }

        private double GetOrderPrice(double y)
        {
            var result = 0d;
            // Trend charts convert Y through the provider. Candle charts build a ratio that is 1
            // at the plot top and 0 at the bottom, then map it to a price on the Y axis.
            if (chartFamily == ChartFamily.Trend) result = DataProvider.trendDataCollection.GetYValueByMouseY(y);
            else
            {
                // Example: top 20, height 200, y 70 gives (20-70)/200+1 = 0.75, three quarters of
                // the way up the axis.
                var percentYaxis = (Containers.GetPlotAreaData().GetPlotArea().TopLeft.Y - y) / Containers.GetPlotAreaData().PlotAreaHeight + 1d;
                result = DataProvider.candleDataCollection.GetYAxis().ConvertRatioToPrice(percentYaxis);
            }
            return result;
        }

        private Point AdjustMousePoint(Point pt)
        {
            Rect area = Containers.GetPlotAreaData().GetPlotArea();
            // Example: plot area top 20, bottom 220, y 5 becomes 21 and y 300 becomes 219, one
            // pixel inside each edge.
            pt.Y = Math.Max(pt.Y, area.Top + 1);
            pt.Y = Math.Min(pt.Y, area.Bottom - 1);
            return pt;
        }

        public string GetDigitWrapper()
        {
            if (chartFamily == ChartFamily.Trend) return DataProvider.trendDataCollection.GetDigit();
            else return DataProvider.candleDataCollection.GetDigit();
        }

        private string GetFormattedOrderPrice(double price)
        {
            // The string from GetDigit is used as a .NET numeric format string, so the order price
            // keeps the chart's decimal precision.
            string format;
            if (chartFamily == ChartFamily.Trend) {
                format = DataProvider.trendDataCollection.GetDigit();
                return price.ToString(format);
            } else {
                format = DataProvider.candleDataCollection.GetDigit();
                return price.ToString(format);
            }
        }

        public NumericAxis GetYAxisWrapper()
        {
            if (chartFamily == ChartFamily.Trend) return DataProvider.trendDataCollection.GetYAxis();
            else return DataProvider.candleDataCollection.GetYAxis();
        }

        /// <summary>
        /// Lines and tags are extended by this width so they cross the right-hand tag area as well
        /// as the plot.
        /// </summary>
        double TagWidth => Containers.GetPlotAreaData().GetRightTagArea().Width;

        // 持仓数量显示在左侧或右侧位置
        bool showLeft
        {
            get
            {
                // Only trend charts can move the label to the left. Candle charts, and trend
                // charts with no cached data, keep it on the right.
                if (chartFamily == ChartFamily.Trend)
                {
                    var data = DataProvider.trendDataCollection.GetCachedTrendRepliedData();
                    if (data != null && data.data.Count != 0)
                    {
                        var lastTime = data.data.Last().date_time;
                        var xRight = DataProvider.trendDataCollection.GetMouseXByDatetime(lastTime);
                        var xMid = (Containers.GetPlotAreaData().GetPlotArea().Left + Containers.GetPlotAreaData().GetPlotArea().Right) / 2.0;
                        // Example: plot left 0, right 400, mid 200. If the last point is at x 250
                        // the curve has passed the middle, so the label goes left.
                        return xRight > xMid;
                    }
                }
                return false;
            }
        }

        /// <param name="showinformation">是否有鼠标进入由主方法调用，默认无</param>
        /// <param name="draggedPrice">专门为拖动条件单服务</param>
        private void PlotLine(bool showinformation, double draggedPrice = 0)
        {
            // All four visuals are emptied first, so each call rebuilds the whole drawing from the
            // current state.
            positionVisual.ListLineParameter.Clear();
            positionTextVisual.DataParameter.Clear();
            positionRectVisual.rectParamter.Clear();
            rectFormattedTextVisual.RectFormattedTextParameter.Clear();
            var posData = PositionManager.FindPositionData(security);
            // The cost line needs the feature enabled, the main chart visible, a valid security
            // and a position record. Otherwise mouseY becomes NaN, which disables the hit tests.
            if (IsShow && mainChartVisible && !Security.IsNullOrBad(security) && posData != null)
            {
                var brushKey = chartFamily == ChartFamily.Trend ? TradeConfing.TrendPositionLine.BrushKey : TradeConfing.CandlePositionLine.BrushKey;
                var opacity = chartFamily == ChartFamily.Trend ? TradeConfing.TrendPositionLine.Opacity : TradeConfing.CandlePositionLine.Opacity;
                var thickness = chartFamily == ChartFamily.Trend ? TradeConfing.TrendPositionLine.LineThickness : TradeConfing.CandlePositionLine.LineThickness;
                var price = posData.CostPrice;
                var amount = posData.ActualAmount;
                // Falls back to StockBalance when ActualAmount truncates to zero, e.g. 0.4 casts
                // to 0.
                if ((long)amount == 0)
                    amount = posData.StockBalance;
                bool ret;
                if (chartFamily == ChartFamily.Trend)
                    ret = DataProvider.trendDataCollection.GetMouseYbyYValue(price, out mouseY);
                else
                    ret = DataProvider.candleDataCollection.GetMouseYbyYValue(price, out mouseY);
                if (ret)
                {
                    // The line is solid while the label is shown and dashed (3 on, 6 off, offset
                    // 2) otherwise.
                    positionVisual.ListLineParameter.Add(new LineParameter(Theme.Pens.MakePen(brushKey, thickness, opacity, showinformation ? DashStyles.Solid : new DashStyle(new List<double>() { 3, 6 }, 2)),
                    new Point(Containers.GetPlotAreaData().GetPlotArea().Left, mouseY),
                    new Point(Containers.GetPlotAreaData().GetPlotArea().Right + TagWidth, mouseY),
                    false));
                    if (showinformation)
                    {
                        var padding = 4.0;
                        // Cost is always shown with three decimals, independent of the chart's
                        // digit format.
                        var pair = String.Format("成本: {0}  数量: {1}", price.ToString("F3"), amount);
                        var ft = Theme.Fonts.MakeFormattedText(pair, Theme.Brushes[brushKey], ChartHelpers.LabelFontSize);
                        var rt = new Rect(0, 0, Math.Round(ft.Width), Math.Round(ft.Height));
                        // The background box is 18 high and 8 wider than the text (padding 4 on
                        // each side). Example: text width 100 gives a 108-wide box.
                        var rr = new Rect(0, 0, rt.Width + padding * 2, 18);
                        // Both rects are centred vertically on mouseY and snapped to half pixels
                        // so the 1-pixel border stays crisp.
                        rt.Offset(Math.Round(Containers.GetPlotAreaData().GetPlotArea().Left) + padding + 0.5, Math.Round(mouseY - rt.Height / 2) + 0.5);
                        rr.Offset(Math.Round(Containers.GetPlotAreaData().GetPlotArea().Left) + 0.5, Math.Round(mouseY - rr.Height / 2) + 0.5);
                        if (showLeft)
                        {
                            rt.Offset(6, 0);
                            rr.Offset(6, 0);
                        }
                        else
                        {
                            // Right placement puts the box's right edge 4 pixels before the end of
                            // the tag area, with the text a further 4 (padding) inside it.
                            rt.Offset(Containers.GetPlotAreaData().GetPlotArea().Width + TagWidth - rt.Width - padding * 2 - 4, 0);
                            rr.Offset(Containers.GetPlotAreaData().GetPlotArea().Width + TagWidth - rr.Width - 4, 0);
                        }
                        // The box is filled with BrushKeys.F1 and outlined in the line's own
                        // brush, so the label matches the line colour.
                        positionRectVisual.rectParamter.Add(
                           new RectParameter()
                           {
                               rect = rr,
                               radiusX = 2,
                               radiusY = 2,
                               pen = new Pen(Theme.Brushes[brushKey], 1.0),
                               brush = Theme.Brushes[BrushKeys.F1]
                           });
                        positionTextVisual.DataParameter.points.Add(new FormattedTextPoint(new Point(rt.Left, rt.Top), ft));
                    }
                }
            }
            else mouseY = double.NaN;
            if (_isDragged)
            {
                double toCreate = 0;
                // Formatting and re-parsing the dragged price snaps the preview line to the exact
                // price that would be submitted on release.
                if (chartFamily == ChartFamily.Trend) DataProvider.trendDataCollection.GetMouseYbyYValue(double.Parse(GetFormattedOrderPrice(draggedPrice)), out toCreate);
                else DataProvider.candleDataCollection.GetMouseYbyYValue(double.Parse(GetFormattedOrderPrice(draggedPrice)), out toCreate);
                // The price tag box starts 8 above the preview Y. If a 16-high box plus one pixel
                // would pass the plot bottom, it is pinned to bottom-16. Example: bottom 300,
                // toCreate 295 gives 287, and 304 > 300 pins it to 284.
                double fixedToCreate = toCreate - 8;
                if (fixedToCreate + 16 + 1 > Containers.GetPlotAreaData().GetPlotArea().Bottom) fixedToCreate = Containers.GetPlotAreaData().GetPlotArea().Bottom - 16;
                var ft = Theme.Fonts.MakeFormattedText(GetFormattedOrderPrice(draggedPrice) ?? "", Theme.SolidColorBrushes[BrushKeys.C2], Theme.Fonts.Smaller);
                // The tag sits just right of the tag area and is LeftAxisWidth wide, with the text
                // inset 5 pixels.
                var rt = new Point(Containers.GetPlotAreaData().GetPlotArea().Right + TagWidth, fixedToCreate - 2);
                var rl = new Point(Containers.GetPlotAreaData().GetPlotArea().Right + TagWidth + ChartHelpers.LeftAxisWidth, fixedToCreate + ChartHelpers.SliderHeight - 1);
                rectFormattedTextVisual.RectFormattedTextParameter.Add(
                   new RectParameter()
                   {
                       rect = new Rect(rt, rl),
                       pen = new Pen(Theme.Brushes[BrushKeys.T2], 0.1),
                       brush = Theme.Brushes[BrushKeys.T2]
                   },
                   new FormattedTextPoint(new Point(Containers.GetPlotAreaData().GetPlotArea().Right + TagWidth + 5, fixedToCreate + 1), ft));
                // The gray dashed preview line stays at the unclamped toCreate even when the tag
                // box was pinned.
                positionVisual.ListLineParameter.Add(new LineParameter(Theme.Pens.MakePen(BrushKeys.Gray8, 1.0, new DashStyle(new List<double>() { 3, 6 }, 2)),
                    new Point(Containers.GetPlotAreaData().GetPlotArea().Left, toCreate),
                    new Point(Containers.GetPlotAreaData().GetPlotArea().Right + TagWidth, toCreate),
                    false));
            }

            // DoPlot runs for all four visuals on every call, so anything that was cleared and not
            // re-added disappears.
            positionVisual.DoPlot();
            positionRectVisual.DoPlot();
            positionTextVisual.DoPlot();
            rectFormattedTextVisual.DoPlot();
        }

        private bool IsShow
        {
            get
            {
                // Visibility comes only from the per-family trade config, so the trend and candle
                // lines are switched separately.
                if (chartFamily == ChartFamily.Trend) return TradeConfing.TrendPositionLine.IsEnabled;
                else return TradeConfing.CandlePositionLine.IsEnabled;
            }
        }

        public IOuterDataProvider DataProvider { get; set; }
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        /// <summary>
        /// The candle property forwards to DataProvider in the same way as the trend one above.
        /// </summary>
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public IGetContainer Containers { get; set; }

        private Cursor _prevCursor;
        /// <summary>
        /// Holds the pixel Y of the cost line from the last PlotLine, or NaN when no line was
        /// drawn.
        /// </summary>
        private double mouseY;
        private bool isInit = false;
        private bool _isClick = false; // 点击
        private bool _isDragged = false; // 拖动
        private bool _isHiddenByMe = false; // 十字叉由我导致隐藏
        /// <summary>
        /// Half-height of the hit band in pixels around mouseY.
        /// </summary>
        private const int _hotAreaLimit = 9;

        public void InitVisual()
        {
            // The guard keeps repeated INIT_VISUAL events from adding the visuals to the container
            // twice.
            if (isInit) return;
            // All four visuals share the create-order-line z-index, so the line, label and drag
            // tag stack together.
            CanvasLayered.SetZIndex(positionVisual.AsDrawingVisual(), TrendCandleZIndexValue.CreateOrderLine);
            CanvasLayered.SetZIndex(positionRectVisual.AsDrawingVisual(), TrendCandleZIndexValue.CreateOrderLine);
            CanvasLayered.SetZIndex(positionTextVisual.AsDrawingVisual(), TrendCandleZIndexValue.CreateOrderLine);
            CanvasLayered.SetZIndex(rectFormattedTextVisual.AsDrawingVisual(), TrendCandleZIndexValue.CreateOrderLine);

            Containers.AdjustVisuals(positionVisual, VisualType.INTERNAL_CHART_ADD_ON, CurdType.Create);
            Containers.AdjustVisuals(positionRectVisual, VisualType.INTERNAL_CHART_ADD_ON, CurdType.Create);
            Containers.AdjustVisuals(positionTextVisual, VisualType.INTERNAL_CHART_ADD_ON, CurdType.Create);
            Containers.AdjustVisuals(rectFormattedTextVisual, VisualType.INTERNAL_CHART_ADD_ON, CurdType.Create);
            isInit = true;
        }

        public List<Weldalio.Core.QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // The component draws from position data and requests no quote fields.
            return new List<QuoteField>();
        }

        public bool IsPointInPositionLine(Point pt)
        {
            // While dragging this returns true anywhere, so the component keeps the mouse hot area
            // until the button is released.
            return IsShow && (_isDragged || Math.Abs(pt.Y - mouseY) < _hotAreaLimit);
        }
    }

}
