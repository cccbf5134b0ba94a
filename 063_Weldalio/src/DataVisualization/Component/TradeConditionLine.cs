/*
 * Draws horizontal order lines on a trend or candle chart and turns mouse gestures on them into
 * trade commands. GetEntrustDatas fills the shared tradeLines list with three kinds of entry: a
 * pending price line from the static TradePrice, today's orders, and condition orders. PlotLine
 * empties four visuals, lets DrawLine add line, box, text and icon parameters for each entry, then
 * renders them. OnNotifyCustomizedEvent routes host events: mouse down flags the line under the
 * cursor, mouse move drags it or hit-tests its labels, and mouse up submits the new price or
 * performs a click. InitVisual must run before anything drawn can appear in the container.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.DataVisualization.Interface;
using static Weldalio.UI.Theme;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using System.Windows.Input;
using Weldalio.Sdk.TradeData;
using Weldalio.UI;
using Weldalio.Core.Protocols;
using System.Linq;
using GalvoLin.Interface;
using Weldalio.DrawLineLib;
using DashStyle = System.Windows.Media.DashStyle;
using DashStyles = System.Windows.Media.DashStyles;
using EdgeMode = System.Windows.Media.EdgeMode;
using FormattedText = System.Windows.Media.FormattedText;
using Pen = System.Windows.Media.Pen;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Implements the chart component contract for one chart. The constructor subscribes to entrust
    /// and condition-order replot events and registers with LineCollisionResolver, so an instance
    /// reacts to those events from the moment it is built.
    /// </summary>
    public class TradeConditionLine : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        /// <summary>
        /// Like the trend collection above, the candle and tick collections are passed straight
        /// through to DataProvider, so DataProvider must be set before any of these members is read
        /// or written.
        /// </summary>
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        private const int margin = 6;
        private const int leftRightPadding_one = 7;
        private const int topBottomPadding_one = 1;
        /// <summary>
        /// Horizontal gap in pixels between a price tag's left edge and its text, used by DrawLine
        /// and DrawPriceBlock for the tags on both sides of the plot.
        /// </summary>
        private const int leftRightPadding_two = 5;
        /// <summary>
        /// Vertical tolerance in pixels for "on a line": IsHotSort and the hover loop in mouse move
        /// compare abs(pointY - lineY) &lt; 9. For example, a line at Y 200 reacts to any Y
        /// strictly between 191 and 209, so Y 209 itself misses.
        /// </summary>
        private const int hotAreaLimit = 9;
        /// <summary>
        /// Set once InitVisual has given the four visuals their Z index and added them to the
        /// container. Render events call InitVisual repeatedly, so without this flag the same
        /// visuals would be added again on every render.
        /// </summary>
        private bool _isInit;
        /// <summary>
        /// Marks "no pending trade price". EntrustConfigChanged keeps the current TradePrice when
        /// an event carries this value, and a security change resets TradePrice to it.
        /// GetEntrustDatas needs a price above zero, so the price line disappears after a reset.
        /// </summary>
        public const double InvalidPrice = -1;

        /// <summary>
        /// When true, DrawLine expands a solid line into its detail label, cancel button, lock
        /// button and tips. Most redraw paths set it false. Only hovering on a line or a successful
        /// click hit test sets it true.
        /// </summary>
        private bool _isShowMessage;
        /// <summary>
        /// Last cursor this component asked the host to show. Leaving the lines restores the
        /// default cursor only when a different cursor was set, so the host is not asked to change
        /// the cursor on every move.
        /// </summary>
        Cursor PreCursor = null;
        /// <summary>
        /// Updated from IsVisibleChanged. InitVisual is called only when the value becomes true.
        /// </summary>
        bool _mainChartVisible { get; set; }

        /// <summary>
        /// Chooses the side of the plot area for labels and tags. In trend mode, mouse move sets it
        /// true when the last data point lies right of the plot's middle, so labels move away from
        /// the newest data.
        /// </summary>
        private bool _isShowLeft { get; set; } = true;

        /// <summary>
        /// Records that this component hid the crosshair. The component then asks the host to show
        /// the crosshair again only to undo a hide it caused, never one made elsewhere.
        /// </summary>
        bool _isHiddenByMe = false;

        /// <summary>
        /// Order-line visibility always reads the trend setting, whatever the chart family.
        /// DrawLine and IsHotSort also require IsTrend, so order lines never appear on candle
        /// charts.
        /// </summary>
        bool _isShowEntrust
        {
            get { return TradeConfing.TrendEndalriVo.IsEnabled; }
        }
        /// <summary>
        /// Condition-line visibility reads the candle setting on candle charts and the trend
        /// setting on trend charts.
        /// </summary>
        bool _isShowCondition
        {
            get
            {
                if (!IsTrend)
                {
                    return TradeConfing.CandleConditionOrderLine.IsEnabled;
                }
                else
                {
                    return TradeConfing.TrendConditionOrderLine.IsEnabled;
                }
            }
        }
        /// <summary>
        /// True only when both order lines and condition lines are switched off. Several handlers
        /// then return at once. The mouse down, up and leave handlers still act when the point is
        /// on the price line, because that line has no visibility setting of its own.
        /// </summary>
        bool _isAllHide
        {
            get
            {
                return !((this._isShowEntrust) || (this._isShowCondition));
            }
        }

        /// <summary>
        /// Starts as Security.BadSecurity and changes only on a SecurityChanged event with a
        /// different security. Every manager lookup and trade command in this class uses it.
        /// </summary>
        private Security _security { get; set; } = Security.BadSecurity;
        /// <summary>
        /// Shared by every step. GetEntrustDatas rebuilds it, drag and hover logic edit it,
        /// PlotLine walks it in order so later entries are drawn over earlier ones, and the hit
        /// tests search it front to back.
        /// </summary>
        private List<TradeLine> tradeLines = new List<TradeLine>();

        /// <summary>
        /// The four visuals hold drawing parameters for icons, filled boxes with text, straight
        /// lines and plain rectangles. ClearGraphData empties them, DrawLine refills them and
        /// PlotGraphData renders them. InitVisual places them in the container.
        /// </summary>
        readonly SvgVisual _svgVisual = new SvgVisual();
        /// <summary>
        /// Aliased edge mode on the shape visuals draws one-pixel lines and borders without
        /// antialiasing, so they stay sharp instead of spreading over two pixel rows.
        /// </summary>
        readonly RectFormattedTextVisual _rectFormattedTextVisual = new RectFormattedTextVisual { EdgeMode = EdgeMode.Aliased };
        readonly StraightLineVisual _positionVisual = new StraightLineVisual { EdgeMode = EdgeMode.Aliased };
        readonly RectVisual _positionRectVisual = new RectVisual { EdgeMode = EdgeMode.Aliased };
        /// <summary>
        /// Pen settings for condition lines follow the same candle-or-trend choice as
        /// _isShowCondition. DrawPriceLine reads this brush key together with the opacity and
        /// thickness below.
        /// </summary>
        private string ConditionOrderBrushKey
        {
            get
            {
                if (!IsTrend)
                {
                    return TradeConfing.CandleConditionOrderLine.BrushKey;
                }
                return TradeConfing.TrendConditionOrderLine.BrushKey;
            }
        }
        private double ConditionOrderOpacity
        {
            get
            {
                if (!IsTrend)
                {
                    return TradeConfing.CandleConditionOrderLine.Opacity;
                }
                return TradeConfing.TrendConditionOrderLine.Opacity;
            }
        }
        private int ConditionOrderLineThickness
        {
            get
            {
                if (!IsTrend)
                {
                    return TradeConfing.CandleConditionOrderLine.LineThickness;
                }
                return TradeConfing.TrendConditionOrderLine.LineThickness;
            }
        }

        /// <summary>
        /// Set once a drag has really moved a line. On mouse up, this flag makes the handler submit
        /// the new price through UpdateTrendOrderPrice instead of treating the release as a click.
        /// </summary>
        bool _isDraged { get; set; }
        /// <summary>
        /// Set on mouse down over a line and cleared on mouse up or leave. While it is set, mouse
        /// move runs the drag branch and skips all hover logic.
        /// </summary>
        bool _isClike { get; set; }

        /// <summary>
        /// Events this component lists as needed. OnNotifyCustomizedEvent also has a case for
        /// EventTestHotArea, which does not appear in this list.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.SecurityChanged,
            EventType.CrossLineMouseMove,
            EventType.LoginDoneResult,
            EventType.IsVisibleChanged,
            EventType.Render,
            EventType.ConditionTradesChanged,
            EventType.TrendOrderLineChanged,
            EventType.CandleOrderLineChanged,
            EventType.EquityChanged,
            EventType.CrossLineMouseLeftButtonDown,
            EventType.CrossLineMouseLeftButtonUp,
            EventType.CrossLineMouseLeave,
            EventType.CrossLineMouseDoubleClick,
            EventType.CrossLineMouseEnter
        };

        /// <summary>
        /// Static, so every instance shares one pending trade price. It is set from
        /// EntrustReplotEvent, and it is reset to InvalidPrice whenever any instance sees its
        /// security change.
        /// </summary>
        public static double TradePrice { get; set; } = -1;
        private ComponentType _componentType = ComponentType.TradeConditionLine;

        public ComponentType componentType => _componentType;
        public ChartFamily chartFamily { get; set; }
        /// <summary>
        /// Selects between trend and candle data for every price/Y conversion, digit format and
        /// setting lookup in this class.
        /// </summary>
        public bool IsTrend => this.chartFamily == ChartFamily.Trend;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// The handlers subscribed here read Containers, so they rely on Containers having been
        /// assigned by the time any replot event is published.
        /// </summary>
        public TradeConditionLine()
        {
            AggregatorInstance.EventAggregator.Subscribe<EntrustReplotEvent>(EntrustConfigChanged);
            AggregatorInstance.EventAggregator.Subscribe<ConditionOrderReplotEvent>(ConditionOrderChanged);
            LineCollisionResolver.AddTradeConditionLine(this);
        }

        /// <summary>
        /// Stores the event price unless it equals InvalidPrice. For example, an event with price
        /// -1 only triggers a rebuild. The stored price survives even when the canvas is hidden;
        /// the rebuild and replot are then skipped and happen on the next visibility change.
        /// </summary>
        private void EntrustConfigChanged(EntrustReplotEvent argEvent)
        {
            if (argEvent.Price != InvalidPrice)
            {
                TradeConditionLine.TradePrice = argEvent.Price;
            }

            // Drawing is skipped while the mask canvas is not visible, so a hidden chart does no
            // rebuild work for each event.
            if (!Containers.GetElementMask().AsCanvas().IsVisible) return;
            this._isShowMessage = false;
            this.GetEntrustDatas();
            this.PlotLine();
        }
        /// <summary>
        /// Rebuilds and replots when condition orders change, but only while the mask canvas is
        /// visible. The static TradePrice is left untouched here.
        /// </summary>
        private void ConditionOrderChanged(ConditionOrderReplotEvent argEvent)
        {
            if (!Containers.GetElementMask().AsCanvas().IsVisible) return;
            this.GetEntrustDatas();
            this.PlotLine();
        }
        /// <summary>
        /// Rebuilds the list from scratch in three groups: the price line first, then today's
        /// orders, then condition orders. Orders are only read while logged in. New TradeLine
        /// objects replace the old ones, so all drag, hover and drawing flags are lost on every
        /// rebuild.
        /// </summary>
        public void GetEntrustDatas()
        {
            tradeLines.Clear();

            // The price line needs a positive TradePrice and IsShowPriceLine. For example,
            // TradePrice -1 or 0 adds no entry, and neither does any price on a candle chart whose
            // stored order type is TrendOrder.
            if (TradeConditionLine.TradePrice > 0 && IsShowPriceLine)
            {
                TradeLine lineData = new TradeLine();
                lineData.price = TradeConditionLine.TradePrice;
                lineData.Type = LineType.PriceLine;
                lineData.Data = TradeConditionLine.TradePrice;
                tradeLines.Add(lineData);
            }
            if (trader_instance.instance.is_loging)
            {
                // Today's orders for the current security. Entries whose order_status is 3 or 4
                // are skipped, and each other entry becomes an order line at its order price.
                var xiaDanInfos = TradePointManager.instance.GetTodayDatas(this._security);
                foreach (XiaDanTradeData item in xiaDanInfos)
                {
                    if (item.order_status != 3 && item.order_status != 4)
                    {
                        TradeLine lineData = new TradeLine();
                        lineData.price = item.price;
                        lineData.Type = LineType.EndalriVo;
                        EndalriVo endalriVo = new EndalriVo();
                        endalriVo.xiaDanTradeData = item;
                        lineData.Data = endalriVo;
                        tradeLines.Add(lineData);
                    }
                }

                // Each condition order becomes a line at its TriggerPrice. The order data is
                // wrapped in an EndalriVo, which also carries that line's hover flags.
                var conditionOrder = ConditionOrderManager.FindConditionOrder(this._security);
                foreach (ConditionOrderData item in conditionOrder)
                {
                    TradeLine lineData = new TradeLine();
                    lineData.price = item.TriggerPrice;
                    lineData.Type = LineType.ConditionLine;
                    EndalriVo endalriVo = new EndalriVo();
                    endalriVo.ConditionOrderData = item;
                    lineData.Data = endalriVo;
                    tradeLines.Add(lineData);
                }
            }
        }
        /// <summary>
        /// Allows the price line unless the stored trend order data for this security has
        /// OrderType.TrendOrder and the chart is a candle chart. With no data, or on a trend chart,
        /// the line is allowed.
        /// </summary>
        public bool IsShowPriceLine
        {
            get
            {
                bool isShowPriceLine = true;
                var data = TrendOrderLineManager.Instanse.GetTrendOrderData(_security);
                if (data is not null)
                {
                    if (data.OrderType == OrderType.TrendOrder)
                    {
                        if (!this.IsTrend)
                            isShowPriceLine = false;
                    }
                }
                return isShowPriceLine;
            }
        }
        /// <summary>
        /// Single entry for host events. The branches share tradeLines and the _isClike/_isDraged
        /// flags, so the gesture order matters: down flags the line under the cursor, move replaces
        /// it at the new price, and up submits or clicks.
        /// </summary>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                #region 切换标的物
                case EventType.SecurityChanged:
                    {
                        var combineEvent = e as SecurityChangedArgs;
                        // Only a real change of security resets the shared TradePrice, rebuilds,
                        // replots and notifies the condition window. A repeated event with the
                        // same security changes nothing.
                        if (combineEvent.NewSecurity != this._security)
                        {
                            TradeConditionLine.TradePrice = TradeConditionLine.InvalidPrice;
                            this._security = combineEvent.NewSecurity;
                            this.GetEntrustDatas();
                            this._isShowMessage = false;
                            this.PlotLine();
                            // Runs after the replot so the condition order window follows the
                            // newly shown security.
                            this.NotifyXiadanCodeChanged();
                        }
                    }
                    break;
                #endregion

                case EventType.ConditionTradesChanged:
                    // InitVisual runs before the hide check, so the visuals are registered even
                    // when nothing is drawn. Marking every entry isDrawingLine makes PlotLine take
                    // its full redraw branch; without it PlotLine would leave the old drawing on
                    // screen.
                    InitVisual();
                    if (_isAllHide) return;
                    foreach (var item in tradeLines)
                    {
                        item.isDrawingLine = true;
                    }
                    this._isShowMessage = false;
                    this.PlotLine();
                    break;
                #region 登录结果
                case EventType.LoginDoneResult:
                    // On login the list is rebuilt from the managers. On logout the visuals are
                    // emptied and rendered blank. PlotLine then runs in both cases, and while
                    // logged out it clears again.
                    if (trader_instance.instance.is_loging)
                    {
                        this.GetEntrustDatas();
                    }
                    else
                    {
                        ClearGraphData();
                        PlotGraphData();
                    }
                    this._isShowMessage = false;
                    PlotLine();
                    break;
                #endregion

                #region Service 更新。

                case EventType.IsVisibleChanged:
                    {
                        // The list is rebuilt whether the chart becomes visible or hidden.
                        // InitVisual runs only on becoming visible, so visuals are first added
                        // once there is something to show.
                        this.GetEntrustDatas();
                        _mainChartVisible = (e as IsVisibleChangedArgs).IsVisible;
                        if (_mainChartVisible)
                        {
                            InitVisual();
                        }
                        this._isShowMessage = false;
                        PlotLine();
                    }
                    break;
                // These events redraw the current list without rebuilding it. New orders therefore
                // appear only through the replot events, login, visibility or security changes.
                case EventType.CrossLineMouseEnter:
                case EventType.EquityChanged:
                case EventType.TrendOrderLineChanged:
                case EventType.CandleOrderLineChanged:
                case EventType.Render:
                    {
                        InitVisual();
                        if (_isAllHide) return;
                        foreach (var item in tradeLines)
                        {
                            item.isDrawingLine = true;
                        }
                        this._isShowMessage = false;
                        PlotLine();
                    }
                    break;
                #endregion
                #region 鼠标按下
                
                case EventType.CrossLineMouseLeftButtonDown:
                    {
                        // With both line kinds hidden, a press is still handled when it lands on
                        // the price line.
                        if (_isAllHide && !IsPointInPriceLine(GetMousePoint(e))) return;
                        var mouseEvent = e as MouseButtonEventArgs;
                        if (mouseEvent == null) return;
                        //对方已经处理了，这里不处理了。
                        if (mouseEvent.Handled) return;
                        // Only a pressed left button can start a drag.
                        if (mouseEvent.LeftButton != MouseButtonState.Pressed) return;
                        var mousePoint = GetMousePoint(e);
                        // With isDraged true, IsHotSort flags the first visible line within
                        // hotAreaLimit as dragged. _isClike then switches mouse move to the drag
                        // branch until the button is released.
                        var hot = IsHotSort(mousePoint ,true);
                        if (hot)
                        {
                            _isClike = true;
                        }
                        break;
                    }
                #endregion
                #region 鼠标移动
                
                case EventType.CrossLineMouseMove:
                    try
                    {
                        // Drag branch: the first entry flagged IsDraged is replaced by a new entry
                        // at the price under the cursor. The loop breaks right after the list
                        // changes, so the enumeration never resumes over a modified list.
                        if (_isClike)
                        {
                            foreach (var item in tradeLines)
                            {
                                if (item.IsDraged)
                                {
                                    item.IsDraged = false;
                                    switch (item.Type)
                                    {
                                        // The price line's entry is removed here and re-added
                                        // below at the new price. Order and condition lines
                                        // instead rebuild the whole list, which drops the old
                                        // entry along with its stale flags.
                                        case LineType.PriceLine:
                                            tradeLines.Remove(item);
                                            break;
                                        case LineType.EndalriVo:
                                            // While lines are locked, an order line is not moved.
                                            // Its dragged flag is already cleared, so later moves
                                            // in the same press find no dragged entry and return
                                            // at once.
                                            if (TradeConfing.TrendEndalriVo.IsLock)
                                            {
                                                return;
                                            }
                                            GetEntrustDatas();
                                            break;
                                        case LineType.ConditionLine:
                                            // Condition lines obey the same lock setting as order
                                            // lines.
                                            if (TradeConfing.TrendEndalriVo.IsLock)
                                            {
                                                return;
                                            }
                                            GetEntrustDatas();
                                            break;
                                        default:
                                            break;
                                    }

                                    // The cursor Y is clamped to one pixel inside the plot area
                                    // before conversion, so dragging past an edge pins the line at
                                    // that edge's price.
                                    Point point = GetMousePoint(e);
                                    point = AdjustMousePoint(point);
                                    double _price;
                                    // GetOrderPrice returns text formatted to the chart's digits,
                                    // so parsing yields a rounded price. If parsing fails, _price
                                    // is 0.
                                    var number = double.TryParse(this.GetOrderPrice(point.Y), out _price);
                                    TradeLine tradeLine = new TradeLine();
                                    double orderY;
                                    this.GetMouseYbyYValue(_price, out orderY);
                                    // A negative price becomes 0. Any other price goes through
                                    // AdjustDraggedPrice, which steps it by ticks until the chart
                                    // can place it.
                                    tradeLine.price = _price < 0 ? 0 : AdjustDraggedPrice(_price);
                                    tradeLine.Type = item.Type;
                                    tradeLine.Data = item.Data;
                                    tradeLine.IsDraged = true;
                                    // The new entry is drawn solid and keeps IsDraged, so the next
                                    // move finds it again and mouse up can submit its price. The
                                    // Data object is shared with the removed entry, so hover flags
                                    // carry over.
                                    tradeLine.isFullLine = true;
                                    tradeLines.Add(tradeLine);
                                    this._isShowMessage = false;
                                    PlotLine();
                                    _isDraged = true;
                                    break;
                                }
                            }
                            // While the button is held, all hover handling below is skipped.
                            return;
                        }
                        // The point is measured on the mask canvas. Any exception in this branch
                        // is caught below and logged.
                        var pt = ((e as ChartEventArgs).RealEventArgs as MouseEventArgs).GetPosition(Containers.GetElementMask().AsCanvas());
                        // Hover branch: IsHotSort marks the first nearby visible line as solid and
                        // due for drawing.
                        if (this.IsHotSort(pt))
                        {
                            // Where LineCollisionResolver reports a position line at this point,
                            // cursor and crosshair handling are left alone.
                            if (!LineCollisionResolver.IsPointInPositionLine(this, pt))
                            {
                                if (Containers.CrossLineController.IsShowCrossLine())
                                {
                                    // Remembers the hide, so the crosshair is shown again later
                                    // only because of this component.
                                    _isHiddenByMe = true;
                                    NotifyHostEvent?.Invoke(EventType.HideCrossLine, this, null);
                                }
                                // Without a click, MakeHitTest only updates hover flags. Over a
                                // label or button the default cursor shows. Elsewhere on a line a
                                // vertical-resize cursor shows it can be dragged, unless lines are
                                // locked and the point is off the price line.
                                bool isClick = MakeHitTest(pt);
                                if (isClick)
                                {
                                    this.SetCursor(HelperFunctions.DefaultCursor);
                                    PreCursor = HelperFunctions.DefaultCursor;
                                }
                                else if (!TradeConfing.TrendEndalriVo.IsLock || IsPointInPriceLine(pt))
                                {
                                    this.SetCursor(Cursors.SizeNS);
                                    PreCursor = Cursors.SizeNS;
                                }
                                else
                                {
                                    this.SetCursor(HelperFunctions.DefaultCursor);
                                    PreCursor = HelperFunctions.DefaultCursor;
                                }
                            }

                            // In trend mode labels go left when the last data point lies right of
                            // the plot's middle. For example, with Left 0 and Right 800 the middle
                            // is 400, so a last point at X 500 sets _isShowLeft true and one at X
                            // 300 sets it false.
                            if (this.IsTrend)
                            {
                                if (DataProvider.trendDataCollection.GetCachedTrendRepliedData().data.Count != 0)
                                {
                                    var date_time = DataProvider.trendDataCollection.GetCachedTrendRepliedData().data.Last().date_time;
                                    this._isShowLeft = DataProvider.trendDataCollection.GetMouseXByDatetime(date_time) > (Containers.GetPlotAreaData().GetPlotArea().Left + Containers.GetPlotAreaData().GetPlotArea().Right) / 2d;
                                }
                            }
                            // The first entry still marked isDrawingLine is moved to the end of
                            // the list, so PlotLine draws it last, over the other lines.
                            foreach (var item in tradeLines)
                            {
                                if (item.isDrawingLine)
                                {
                                    tradeLines.Remove(item);
                                    tradeLines.Add(item);
                                    break;
                                }
                            }
                            // The hovered line is drawn with its details.
                            this._isShowMessage = true;
                            PlotLine();
                            // After the draw, every line within hotAreaLimit is marked for drawing
                            // again but dashed. The next move's IsHotSort turns the nearest one
                            // solid again, and the others stay dashed.
                            foreach (var item in tradeLines)
                            {
                                var mouseY = GetMouseY(item.price);
                                if (Math.Abs(pt.Y - mouseY) < hotAreaLimit)
                                {
                                    item.isDrawingLine = true;
                                    item.isFullLine = false;
                                }
                            }
                        }
                        else
                        {
                            // Off every line: the default cursor and the crosshair are restored if
                            // this component changed them. All hover flags are then cleared so no
                            // label stays highlighted.
                            if (!LineCollisionResolver.IsPointInPositionLine(this, pt))
                            {
                                if (PreCursor != null && PreCursor != HelperFunctions.DefaultCursor)
                                {
                                    this.SetCursor(HelperFunctions.DefaultCursor);
                                    PreCursor = HelperFunctions.DefaultCursor;
                                }
                                if (_isHiddenByMe)
                                {
                                    this._isHiddenByMe = false;
                                    NotifyHostEvent?.Invoke(EventType.ShowCrossLine, this, null);
                                }
                            }
                            foreach (var item in tradeLines)
                            {
                                // A price line's Data is a double, so only order and condition
                                // entries have hover flags to reset.
                                if (item.Type == LineType.EndalriVo || item.Type == LineType.ConditionLine)
                                {
                                    (item.Data as EndalriVo).isMouseEnter = false;
                                    (item.Data as EndalriVo).isMouseEnterMessage = false;
                                    (item.Data as EndalriVo).isMouseEnterLock = false;
                                }
                            }
                            _isShowMessage = false;
                            PlotLine();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors during a move are logged and not rethrown to the host's mouse
                        // handling.
                        Logger.Error($"{ex}", true);
                    }
                    break;
                #endregion
                case EventType.CrossLineMouseLeftButtonUp:
                case EventType.CrossLineMouseLeave:
                    {
                        // As on mouse down, hidden line kinds still let the price line react.
                        if (_isAllHide && !IsPointInPriceLine(GetMousePoint(e))) return;
                        // Release or leave always ends the press, so later moves are no longer
                        // treated as a drag.
                        _isClike = false;
                        var pt = GetMousePoint(e);
                        if (_isDraged)
                        {
                            // A finished drag submits the new price. When an order or condition
                            // command was sent, the list is rebuilt from the managers and
                            // replotted. A moved price line returns false and keeps its dragged
                            // position on screen.
                            var ret = this.UpdateTrendOrderPrice();
                            if (ret)
                            {
                                GetEntrustDatas();
                                PlotLine();
                            }
                            _isDraged = false;
                        }
                        else
                        {
                            // Without a drag, MakeHitTest acts as a click only on a button
                            // release; leaving the chart just updates hover flags. A hit redraws
                            // with details shown.
                            bool isClick = MakeHitTest(pt, type == EventType.CrossLineMouseLeftButtonUp);
                            if (isClick)
                            {
                                _isShowMessage = true;
                                PlotLine();
                            }
                        }
                        break;
                    }
                #region 鼠标左键双击
                
                case EventType.CrossLineMouseDoubleClick:
                    {
                        // A double-click cancels lines that carry IsDraged, a flag set by the
                        // preceding mouse down through IsHotSort. This IsHotSort call passes no
                        // isDraged, so it only confirms the point is near a line.
                        if (_isAllHide) return;
                        var pt = GetMousePoint(e);
                        if (IsHotSort(pt))
                        {
                            foreach (var item in tradeLines)
                            {
                                // Every flagged order line gets a cancel command, and the mouse
                                // event is marked handled so later handlers skip it.
                                if (item.Type == LineType.EndalriVo && item.IsDraged)
                                {
                                    List<XiaDanTradeData> info = new List<XiaDanTradeData>();
                                    info.Add((item.Data as EndalriVo).xiaDanTradeData);
                                    trade_commands.instance.SendTradeRepealCommand(this._security, info);
                                    ((e as ChartEventArgs).RealEventArgs as MouseButtonEventArgs).Handled = true;
                                }
                                // Flagged condition lines are cancelled the same way, and IsDone
                                // is also set on the chart event args.
                                if (item.Type == LineType.ConditionLine && item.IsDraged)
                                {
                                    trade_commands.instance.SendRepealConditionOrderData(this._security, (item.Data as EndalriVo).ConditionOrderData);
                                    var evtArg = e as ChartEventArgs;
                                    (evtArg.RealEventArgs as MouseButtonEventArgs).Handled = true;
                                    evtArg.IsDone = true;

                                    WeldalioBratenor.Current.SendActionNew(IsTrend ? 28303 : 28304, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDoubleClick, "个股", "图表", GetBratenorName(), "条件单", "双击取消");

                                }
                            }
                            // The extra args are marked handled whenever the point was near a
                            // line, even when no line carried the dragged flag.
                            if (e is ChartEventExtraArgs nativeArgs)
                            {
                                nativeArgs.IsHandled = true;
                            }
                        }

                    }
                    break;
                    #endregion
                case EventType.EventTestHotArea:
                    // Host hot-area test: the point is claimed when it lies on a visible condition
                    // line, a visible order line or the price line.
                    OnTestMouseHotArea(e as TestMouseArgs);
                    break;
            }
        }

        private void OnTestMouseHotArea(TestMouseArgs args)
        {
            if (args == null) return;
            if (IsPointInConditionLine(args.Point) 
                || IsPointInEndalriVo(args.Point) 
                || IsPointInPriceLine(args.Point))
            {
                args.IsHandled = true;
            }
        }

        /// <summary>
        /// True when any line of the given type lies within 9 pixels of the point vertically, the
        /// same value as hotAreaLimit. X is ignored, so any point across the chart width counts.
        /// </summary>
        public bool IsPointInLine(Point pt, LineType lineType)
        {
            foreach (var item in tradeLines)
            {
                if (item.Type == lineType)
                {
                    var mouseY = GetMouseY(item.price);
                    if (Math.Abs(pt.Y - mouseY) < 9)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Order lines count only on trend charts with order lines enabled, matching what DrawLine
        /// draws.
        /// </summary>
        public bool IsPointInEndalriVo(Point pt)
        {
            return IsTrend && _isShowEntrust && IsPointInLine(pt, LineType.EndalriVo);
        }

        /// <summary>
        /// Condition lines count only while their setting for the current chart family is on.
        /// </summary>
        public bool IsPointInConditionLine(Point pt)
        {
            return _isShowCondition && IsPointInLine(pt, LineType.ConditionLine);
        }

        /// <summary>
        /// The price line counts regardless of any setting.
        /// </summary>
        public bool IsPointInPriceLine(Point pt)
        {
            return IsPointInLine(pt, LineType.PriceLine);
        }
        /// <summary>
        /// Clamps Y to one pixel inside the plot area and leaves X alone. For example, with Top 20
        /// and Bottom 400, Y 10 becomes 21, Y 450 becomes 399 and Y 200 stays 200.
        /// </summary>
        private Point AdjustMousePoint(Point pt)
        {
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            pt.Y = Math.Max(pt.Y, plotArea.Top + 1);
            pt.Y = Math.Min(pt.Y, plotArea.Bottom - 1);
            return pt;
        }
        /// <summary>
        /// Steps a price by whole ticks until the provider can place it. The limits are the prices
        /// at one pixel inside the bottom edge (limitLeft) and the top edge (limitRight). The first
        /// loop moves a low price up; the second moves a high price down.
        /// </summary>
        private double AdjustDraggedPrice(double draggedPrice)
        {
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            double _price = draggedPrice;
            double priceTick = this.PriceTick;
            double limitLeft = double.Parse(this.GetOrderPrice(plotArea.Bottom - 1));
            double limitRight = double.Parse(this.GetOrderPrice(plotArea.Top + 1));
            double orderY;
            // For example, with tick 0.01 and limits 9.80 to 10.40, a price of 10.00 that the
            // provider accepts stops both loops at once and is returned unchanged.
            while (_price < limitRight)
            {
                if (this.GetMouseYbyYValue(_price, out orderY)) break;
                _price += priceTick;
            }
            // The loop stops at the first accepted price or at limitLeft, so the result stays
            // within the limits even if no price is accepted.
            while (_price > limitLeft)
            {
                if (this.GetMouseYbyYValue(_price, out orderY)) break;
                _price -= priceTick;
            }
            return _price;
        }
        /// <summary>
        /// Tick size follows the display format: "F3" gives 0.001, and any other format gives 0.01.
        /// </summary>
        private double PriceTick
        {
            get
            {
                if (this.GetDigitWrapper() == "F3")
                {
                    return 0.001;
                }
                return 0.01;
            }
        }
        /// <summary>
        /// When the condition window was opened by a chart click to buy or sell, the new security
        /// is passed on and the window type is reset to Trade. This happens once for each such
        /// opening.
        /// </summary>
        private void NotifyXiadanCodeChanged()
        {
            if (ConditionOrderManager.ConditionOrderWndType == ConditionOrderWndType.ClickConditionBuy
                || ConditionOrderManager.ConditionOrderWndType == ConditionOrderWndType.ClickConditionSell)
            {
                trade_commands.instance.NotifyConditionCodeChanged(this._security);
                ConditionOrderManager.ConditionOrderWndType = ConditionOrderWndType.Trade;
            }
        }
        /// <summary>
        /// 绘制线
        /// </summary>
        public void PlotLine()
        {
            // An empty list or a logged-out state clears the visuals and renders them blank.
            // Otherwise a redraw happens only when some entry is marked isDrawingLine. DrawLine
            // clears that flag, so every later redraw must be requested by marking entries again.
            try
            {
                if (tradeLines.Count == 0||!trader_instance.instance.is_loging)
                {
                    ClearGraphData();
                    PlotGraphData();
                }
                else if (tradeLines.Any(p => p.isDrawingLine))
                {
                    ClearGraphData();
                    foreach (var item in tradeLines)
                    {
                        DrawLine(item);
                    }
                    PlotGraphData();
                }
            }
            catch(Exception ex)
            {
                // Drawing errors are reported to the APM statistics center under this widget and
                // business name and are not rethrown.
                var apm=new Weldalio.Sdk.Apm.WidgetStatisticInfo();
                apm.WidgetName="TradeConditionLine";
                apm.Business="PlotLine";
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(apm, ex);
            }
           
        }
        /// <summary>
        /// Empties the parameter lists of all four visuals. Every caller in this class follows it
        /// with PlotGraphData.
        /// </summary>
        private void ClearGraphData()
        {
            _positionVisual.ListLineParameter.Clear();
            _rectFormattedTextVisual.RectFormattedTextParameter.Clear();
            _positionRectVisual.rectParamter.Clear();
            _svgVisual.svgParameters.Clear();
        }

        /// <summary>
        /// Renders the four visuals in this order: lines, plain rectangles, text boxes, then icons.
        /// </summary>
        private void PlotGraphData()
        {
            _positionVisual.DoPlot();
            _positionRectVisual.DoPlot();
            _rectFormattedTextVisual.DoPlot();
            _svgVisual.DoPlot();
        }
        /// <summary>
        /// Adds drawing parameters for one entry. Nothing is added when the provider cannot place
        /// the price, so off-scale lines vanish. The label box starts 8 pixels above the line and
        /// is pushed up to stay in the plot: with Bottom 400 and line Y 395, y is 387, and since
        /// 387+17 &gt; 400, y becomes 384.
        /// </summary>
        public void DrawLine(TradeLine item)
        {
            if (item == null) return;
            double mouseY;
            var ret = this.GetMouseYbyYValue(item.price, out mouseY);
            if (ret)
            {

                var plotArea = Containers.GetPlotAreaData().GetPlotArea();
                if (item.isDrawingLine)
                {
                    item.isDrawingLine = false;
                }
                // The label box is 16 pixels high around the line, so its top sits 8 pixels above
                // the line's Y.
                double y = mouseY - 8;
                if (y + 16 + 1 > plotArea.Bottom)
                {
                    y = plotArea.Bottom - 16;
                }
                // Rounding keeps label boxes on whole pixels.
                y = Math.Round(y);
                string digirString = GetDigitWrapper();
                string priceString = item.price.ToString(digirString);

                switch (item.Type)
                {
                    // The price line spans the plot and the right tag area, and its price tag
                    // always sits just past that area on the right.
                    case LineType.PriceLine:
                        {
                            FormattedText formattedText = Fonts.MakeFormattedText(priceString ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                            Point start = new Point(plotArea.Right + TagWidth, y - 2);
                            Point end = new Point(plotArea.Right + TagWidth + ChartHelpers.LeftAxisWidth, y + ChartHelpers.SliderHeight - 1);
                            _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = new Pen(Brushes[BrushKeys.T2], 0.1), brush = Brushes[BrushKeys.T2] },
                                new FormattedTextPoint(new Point(plotArea.Right + TagWidth + leftRightPadding_two, y + 1), formattedText));
                            // The dash pattern is 3 on and 6 off, in units of pen thickness, with
                            // offset 2. It is used unless the line is marked full, in which case
                            // the line is solid.
                            _positionVisual.ListLineParameter.Add(new LineParameter(Pens.MakePen(BrushKeys.Gray8, 1, item.isFullLine ? DashStyles.Solid : new DashStyle(new List<double> { 3, 6 }, 2)), new Point(plotArea.Left, mouseY), new Point(plotArea.Right + TagWidth, mouseY), false));
                        }
                        break;
                    case LineType.EndalriVo:
                        // Order lines are drawn only on trend charts with order lines enabled.
                        // Their tag sits in the left axis area or just right of the plot,
                        // depending on _isShowLeft.
                        if (_isShowEntrust && IsTrend)
                        {
                            FormattedText formattedText = Fonts.MakeFormattedText(priceString ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);

                            // On the left, the tag spans LeftAxisWidth ending at the plot's left
                            // edge. On the right, it starts at the plot's right edge, not past the
                            // tag area as the price line's does.
                            Point start = new Point(_isShowLeft ? plotArea.Left - ChartHelpers.LeftAxisWidth : plotArea.Right, y - 2);
                            Point end = new Point(_isShowLeft ? plotArea.Left : plotArea.Right + ChartHelpers.LeftAxisWidth, y + ChartHelpers.SliderHeight - 1);

                            Rect rect = new Rect(start, end);
                            _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = rect, pen = new Pen(Brushes[BrushKeys.T2], 0.1), brush = Brushes[BrushKeys.T2] },
                                new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left - formattedText.Width - leftRightPadding_two : plotArea.Right + leftRightPadding_two, y + 1), formattedText));
                            _positionVisual.ListLineParameter.Add(new LineParameter(Pens.MakePen(TradeConfing.TrendEndalriVo.BrushKey, TradeConfing.TrendEndalriVo.LineThickness, TradeConfing.TrendEndalriVo.Opacity, item.isFullLine ? DashStyles.Solid : new DashStyle(new List<double> { 3, 6 }, 2)), new Point(plotArea.Left, mouseY), new Point(plotArea.Right, mouseY), false));
                            // The direction label depends only on order_direct being "B". Any
                            // other value gets the second label.
                            var directionLabel = (item.Data as EndalriVo).xiaDanTradeData.order_direct == "B" ? Languages.GetCurrentLanguageText("买入", false, false) : Languages.GetCurrentLanguageText("卖出", false, false);
                            // Details appear only while hovering on a solid line. From the outer
                            // edge inward they are: the cancel button, the amount or quantity
                            // label, and the lock button. The tip for the hovered part goes below
                            // the line, or above it near the bottom.
                            if (_isShowMessage && item.isFullLine)
                            {
                                // The amount is price times wtsl. UintTenThousand switches the
                                // label between showing wtsl as a quantity and showing this amount
                                // formatted by ConverVolumeToString.
                                var volume = (item.Data as EndalriVo).xiaDanTradeData.price * (item.Data as EndalriVo).xiaDanTradeData.wtsl;
                                var cancelText = Fonts.MakeFormattedText(Languages.GetCurrentLanguageText("撤单", false, false) ?? "", (item.Data as EndalriVo).isMouseEnter ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                                var orderText = Fonts.MakeFormattedText(TradeConfing.TrendEndalriVo.UintTenThousand ? $"{directionLabel}{Languages.GetCurrentLanguageText("数量", false, false)}:{(item.Data as EndalriVo).xiaDanTradeData.wtsl}" : (directionLabel + Languages.GetCurrentLanguageText("金额", false, false) + ":" + Helpers.ConverVolumeToString(volume, 1, 1, "F2")),
                                    (item.Data as EndalriVo).isMouseEnterMessage ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                                var isLock = TradeConfing.TrendEndalriVo.IsLock ? Languages.GetCurrentLanguageText("单击后解锁，可拖动", false, false) : Languages.GetCurrentLanguageText("单击后锁定，不可拖动", false, false);
                                var lockTipText = Fonts.MakeFormattedText(isLock ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                                var doubleClick = (item.Data as EndalriVo).isMouseEnter ? "双击委托线可快速撤单" : "单击切换数量/金额";
                                var clickTipText = Fonts.MakeFormattedText(Languages.GetCurrentLanguageText(doubleClick, false, false) ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                                //绘制按钮
                                var lockButtonStart = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 18 + 10 + 14 : plotArea.Right - orderText.Width - cancelText.Width - 18 - 14 - 10 - 18, y);
                                // The lock button is 18 pixels square and sits after the cancel
                                // and amount labels. MakeHitTest repeats these offsets, so both
                                // places must change together. For example, on the left with Left
                                // 50, cancel 24 and amount 90 wide, it starts at X 50+24+90+42 =
                                // 206.
                                var lockButtonEnd = new Point(lockButtonStart.X + 18, lockButtonStart.Y + 18);
                                var lockButtonRect = new Rect(lockButtonStart, lockButtonEnd);
                                _positionRectVisual.rectParamter.Add(new RectParameter { rect = lockButtonRect, pen = new Pen(Weldalio.UI.Theme.Brushes[BrushKeys.F1], 0.0), brush = (item.Data as EndalriVo).isMouseEnterLock ? Brushes[BrushKeys.F4] : Brushes[BrushKeys.F3] });
                                _svgVisual.svgParameters.Add(new SvgParameter { rect = lockButtonRect, imageSource = TradeConfing.TrendEndalriVo.IsLock ? ((item.Data as EndalriVo).isMouseEnterLock ? Drawings["DrawingGroup.EnterLockLine"] : Drawings["DrawingGroup.LockLine"]) : ((item.Data as EndalriVo).isMouseEnterLock ? Drawings["DrawingGroup.EnterUnLockLine"] : Drawings["DrawingGroup.UnLockLine"]) });
                                //绘制锁按钮说明
                                double yOfSlogan = y + lockTipText.Height + 40;
                                // The tip box normally runs from y+30 down to y+height+40. When
                                // that passes the plot bottom it flips above the line. For
                                // example, with y 380, tip height 14 and Bottom 400, 434 > 400, so
                                // the box spans 350 up to 326 and the text sits at 330.
                                double yZero = y + 30;
                                double yOfZero = y + 34;
                                if (yOfSlogan > plotArea.Bottom)
                                {
                                    yOfSlogan = y - lockTipText.Height - 40;
                                    yZero = y - 30;
                                    yOfZero = y - lockTipText.Height - 36;
                                }
                                double thickness = 1;
                                start = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + orderText.Width + cancelText.Width + 18 + 10 + 14 + 10 : plotArea.Right - lockTipText.Width - 14 - 12, yZero, thickness);
                                end = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + orderText.Width + cancelText.Width + lockTipText.Width + 18 + 10 + 28 + 10 : plotArea.Right - 12, yOfSlogan, thickness);
                                // The lock tip is drawn only while the lock button is hovered.
                                if ((item.Data as EndalriVo).isMouseEnterLock)
                                {
                                    _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = new Pen(Brushes[BrushKeys.F4], thickness), brush = Brushes[BrushKeys.F1] },
                                        new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + orderText.Width + cancelText.Width + 18 + 10 + 21 + 10 : plotArea.Right - lockTipText.Width - 7 - 12, yOfZero), lockTipText));
                                }

                                thickness = 1;
                                // The amount label box has the F4 border while hovered and F3
                                // otherwise. MakeHitTest tests the same rectangle.
                                start = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + cancelText.Width + 12 + 14 : plotArea.Right - orderText.Width - cancelText.Width - 12 - 14 - 10, y, thickness);
                                end = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 12 + 10 + 14 : plotArea.Right - cancelText.Width - 12 - 14, y + orderText.Height + 2, thickness);
                                _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = (item.Data as EndalriVo).isMouseEnterMessage ? new Pen(Brushes[BrushKeys.F4], thickness) : new Pen(Brushes[BrushKeys.F3], thickness), brush = Brushes[BrushKeys.F1] },
                                    new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + cancelText.Width + 12 + 14 + 5 : plotArea.Right - orderText.Width - cancelText.Width - 12 - 14 - 5, y + 1), orderText));
                                //绘制文本。
                                double yOfSloganEntrust = y + clickTipText.Height + 40;
                                // The click tip uses the same flip-above rule as the lock tip.
                                double yZeroEntrust = y + 30;
                                double yOfZeroEntrust = y + 34;
                                if (yOfSloganEntrust > plotArea.Bottom)
                                {
                                    yOfSloganEntrust = y - clickTipText.Height - 40;
                                    yZeroEntrust = y - 30;
                                    yOfZeroEntrust = y - clickTipText.Height - 36;
                                }
                                double thicknessEntrust = 1;
                                Point tipStart = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + cancelText.Width + 12 + 10 + 14 + 10 : plotArea.Right - clickTipText.Width - 14, yZeroEntrust, thicknessEntrust);
                                end = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + cancelText.Width + clickTipText.Width + 12 + 10 + 28 + 10 : plotArea.Right, yOfSloganEntrust, thicknessEntrust);
                                // The tip is drawn while the amount label is hovered. When the
                                // cancel button is hovered, the same box is drawn, shifted 40
                                // pixels left on the left side. MakeHitTest sets these flags one
                                // at a time, so hover produces at most one of the two.
                                if ((item.Data as EndalriVo).isMouseEnterMessage)
                                {
                                    _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter
                                    {
                                        rect = new Rect(tipStart, end),
                                        pen = new Pen(Brushes[BrushKeys.F4], thicknessEntrust),
                                        brush = Brushes[BrushKeys.F1]
                                    },
                                        new FormattedTextPoint(
                                            new Point(
                                                _isShowLeft ?
                                                plotArea.Left + cancelText.Width + 12 + 10 + 21 + 10 :
                                                plotArea.Right - clickTipText.Width - 7,
                                                yOfZeroEntrust),
                                clickTipText));
                                }

                                // The tip text was chosen at the top of this block by
                                // isMouseEnter, so the cancel hover shows the double-click hint
                                // and the amount hover shows the switch hint.
                                if ((item.Data as EndalriVo).isMouseEnter)
                                {
                                    if (_isShowLeft)
                                    {
                                        tipStart.X -= 40;
                                        end.X -= 40;
                                    }
                                    _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter
                                    {
                                        rect = new Rect(tipStart, end),
                                        pen = new Pen(Brushes[BrushKeys.F4], thicknessEntrust),
                                        brush = Brushes[BrushKeys.F1]
                                    },
                                        new FormattedTextPoint(
                                            new Point(
                                                _isShowLeft ? plotArea.Left + cancelText.Width + 12 + 10 + 21 - 30 : plotArea.Right - clickTipText.Width - 7,
                                                yOfZeroEntrust),
                                clickTipText));
                                }
                                // The cancel button sits at the plot's outer edge and is filled F4
                                // while hovered.
                                start = new Point(_isShowLeft ? plotArea.Left + 6 : plotArea.Right - cancelText.Width - 6 - 14, y);
                                end = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + 6 + 14 : plotArea.Right - 6, y + cancelText.Height + 2);
                                _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter
                                {
                                    rect = new Rect(start, end),
                                    pen = new Pen(Brushes[BrushKeys.F1], 0),
                                    brush = (item.Data as EndalriVo).isMouseEnter ? Brushes[BrushKeys.F4] : Brushes[BrushKeys.F3]
                                },
                                    new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + 6 + 7 : plotArea.Right - cancelText.Width - 6 - 7, y + 1), cancelText));
                            }
                            else
                            {
                                // Without details, only a small direction label box is drawn at
                                // the plot edge.
                                FormattedText directionText = Fonts.MakeFormattedText(directionLabel ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                                double thickness = 1;
                                start = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + 6 : plotArea.Right - directionText.Width - 6 - 14, y, thickness);
                                end = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + directionText.Width + 6 + 14 : plotArea.Right - 6, y + directionText.Height + 2, thickness);
                                _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = new Pen(Brushes[BrushKeys.F3], thickness), brush = Brushes[BrushKeys.F1] },
                                    new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + 6 + 7 : plotArea.Right - directionText.Width - 6 - 7, y + 1), directionText));
                            }
                        }
                        break;
                    case LineType.ConditionLine:
                        {
                            if (_isShowCondition)
                            {
                                // Condition lines are drawn only while their setting for the
                                // current chart family is on.
                                DrawConditionLine(item, priceString, y, mouseY);
                            }

                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Width of the right tag area. Price and condition lines extend over it.
        /// </summary>
        private double TagWidth => Containers.GetPlotAreaData().GetRightTagArea().Width;
        /// <summary>
        /// Price tag for condition lines. It sits in the left axis area when _isShowLeft is set,
        /// and otherwise past the right tag area. It differs from the order-line tag, which sits
        /// directly at the plot's right edge.
        /// </summary>
        private void DrawPriceBlock(string price, double y)
        {
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            FormattedText formattedText = Fonts.MakeFormattedText(price ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
            Point start = new Point(_isShowLeft ? plotArea.Left - ChartHelpers.LeftAxisWidth : plotArea.Right + TagWidth, y - 2);
            Point end = new Point(_isShowLeft ? plotArea.Left : plotArea.Right + TagWidth + ChartHelpers.LeftAxisWidth, y + ChartHelpers.SliderHeight - 1);
            _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = new Pen(Brushes[BrushKeys.T2], 0.1), brush = Brushes[BrushKeys.T2] },
                new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left - formattedText.Width - leftRightPadding_two : plotArea.Right + TagWidth + leftRightPadding_two, y + 1), formattedText));
        }
        /// <summary>
        /// Condition lines use the family-specific pen settings and, like the price line, extend
        /// across the right tag area. They are dashed unless full.
        /// </summary>
        private void DrawPriceLine(bool isFullLine, double mouseY)
        {
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            _positionVisual.ListLineParameter.Add(new LineParameter(Pens.MakePen(ConditionOrderBrushKey, ConditionOrderLineThickness, ConditionOrderOpacity, isFullLine ? DashStyles.Solid : new DashStyle(new List<double> { 3, 6 }, 2)), new Point(plotArea.Left, mouseY), new Point(plotArea.Right + TagWidth, mouseY), false));
        }

        /// <summary>
        /// ConditionCallWay "3" shows EntrustMoney with a currency suffix. Any other value shows
        /// EntrustAmount.
        /// </summary>
        private string GetAmountInfo(EndalriVo lineData)
        {
            if (lineData.ConditionOrderData.ConditionCallWay == "3")
            {
                return $"{lineData.ConditionOrderData.EntrustMoney}元";
            }
            return lineData.ConditionOrderData.EntrustAmount.ToString();
        }

        /// <summary>
        /// Draws the tag and the line first, then the same detail layout as order lines, except
        /// that the amount label starts with the price. Amount data comes from GetAmountInfo.
        /// </summary>
        private void DrawConditionLine(TradeLine item, string price, double y, double mouseY)
        {
            DrawPriceBlock(price, y);
            DrawPriceLine(item.isFullLine, mouseY);
            EndalriVo lineData = (item.Data as EndalriVo); 
            var directionLabel = lineData.ConditionOrderData.Operation == "B" ? Languages.GetCurrentLanguageText("条件买入", false, false) : Languages.GetCurrentLanguageText("条件卖出", false, false);
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            // Widening the local copy of the plot rectangle moves Right by TagWidth, so right-side
            // labels align with the line's end. MakeHitTest adds TagWidth to Right for the same
            // reason.
            plotArea.Width += TagWidth;
            if (_isShowMessage && item.isFullLine)
            {

                var cancelText = Fonts.MakeFormattedText(Languages.GetCurrentLanguageText("取消", false, false) ?? "", 
                    lineData.isMouseEnter ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                var orderText = Fonts.MakeFormattedText(price + " " + directionLabel + ":" + GetAmountInfo(lineData),
                    lineData.isMouseEnterMessage ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                var isLock = TradeConfing.TrendEndalriVo.IsLock ? Languages.GetCurrentLanguageText("单击后解锁，可拖动", false, false) : Languages.GetCurrentLanguageText("单击后锁定，不可拖动", false, false);
                var lockTipText = Fonts.MakeFormattedText(isLock ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                var clickTipText = Fonts.MakeFormattedText(Languages.GetCurrentLanguageText("双击条件单可快速取消", false, false) ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);

                //绘制锁按钮
                var lockButtonStart = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 18 + 10 + 14 : plotArea.Right - orderText.Width - cancelText.Width - 18 - 14 - 10 - 18, y);
                // The lock button is rounded to whole pixels so the icon and its box line up
                // crisply.
                lockButtonStart.X = Math.Round(lockButtonStart.X);
                lockButtonStart.Y = Math.Round(lockButtonStart.Y);
                var lockButtonEnd = new Point(lockButtonStart.X + 18, lockButtonStart.Y + 18);
                var lockButtonRect = new Rect(lockButtonStart, lockButtonEnd);
                _positionRectVisual.rectParamter.Add(new RectParameter { rect = lockButtonRect, pen = new Pen(Brushes[BrushKeys.F1], 0.0), brush = lineData.isMouseEnterLock ? Brushes[BrushKeys.F4] : Brushes[BrushKeys.F3] });
                _svgVisual.svgParameters.Add(new SvgParameter { rect = lockButtonRect, imageSource = TradeConfing.TrendEndalriVo.IsLock ? (lineData.isMouseEnterLock ? Drawings["DrawingGroup.EnterLockLine"] : Drawings["DrawingGroup.LockLine"]) : (lineData.isMouseEnterLock ? Drawings["DrawingGroup.EnterUnLockLine"] : Drawings["DrawingGroup.UnLockLine"]) });
                //绘制锁按钮说明

                double yOfSlogan = y + lockTipText.Height + 40;
                double yZero = y + 30;
                double yOfZero = y + 34;
                // Same flip-above rule as the order-line tips when the tip would pass the plot
                // bottom.
                if (yOfSlogan > plotArea.Bottom)
                {
                    yOfSlogan = y - lockTipText.Height - 40;
                    yZero = y - 30;
                    yOfZero = y - lockTipText.Height - 36;
                }

                double thickness = 1;
                var start = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + orderText.Width + cancelText.Width + 18 + 10 + 14 + 10 : plotArea.Right - lockTipText.Width - 14 - 12, yZero, thickness);
                var end = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + orderText.Width + cancelText.Width + lockTipText.Width + 18 + 10 + 28 + 10 : plotArea.Right - 12, yOfSlogan, thickness);
                // The lock tip is shown only while the lock button is hovered.
                if (lineData.isMouseEnterLock)
                {
                    _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = new Pen(Brushes[BrushKeys.F4], thickness), brush = Brushes[BrushKeys.F1] },
                    new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + orderText.Width + cancelText.Width + 18 + 10 + 21 + 10 : plotArea.Right - lockTipText.Width - 7 - 12, yOfZero), lockTipText));
                }
                thickness = 1;
                start = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + cancelText.Width + 12 + 14 : plotArea.Right - orderText.Width - cancelText.Width - 12 - 14 - 10, y, thickness);
                end = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 12 + 10 + 14 : plotArea.Right - cancelText.Width - 12 - 14, y + orderText.Height + 2, thickness);
                _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = lineData.isMouseEnterMessage ? new Pen(Brushes[BrushKeys.F4], thickness) : new Pen(Brushes[BrushKeys.F3], thickness), brush = Brushes[BrushKeys.F1] },
                    new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + cancelText.Width + 12 + 14 + 5 : plotArea.Right - orderText.Width - cancelText.Width - 12 - 14 - 5, y + 1), orderText));

                //绘制文本。

                double yOfSloganDouble = y + clickTipText.Height + 40;
                double yZeroDouble = y + 30;
                double yOfZeroDouble = y + 34;
                if (yOfSloganDouble > plotArea.Bottom)
                {
                    yOfSloganDouble = y - clickTipText.Height - 40;
                    yZeroDouble = y - 30;
                    yOfZeroDouble = y - clickTipText.Height - 36;
                }
                double thicknessDouble = 1;
                // On the left, the click tip here is placed from fixed offsets of Left rather than
                // after the cancel button's width.
                start = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + 10 + 14 + 10 : plotArea.Right - clickTipText.Width - 14, yZeroDouble, thicknessDouble);
                end = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + cancelText.Width + clickTipText.Width + 10 + 14 : plotArea.Right, yOfSloganDouble, thicknessDouble);
                // For condition lines, this tip belongs only to the cancel button hover. Hovering
                // the amount label shows no tip.
                if (lineData.isMouseEnter)
                {
                    _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = new Pen(Brushes[BrushKeys.F4], thicknessDouble), brush = Brushes[BrushKeys.F1] },
                    new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + 10 + 21 + 10 : plotArea.Right - clickTipText.Width - 7, yOfZeroDouble), clickTipText));
                }

                // The cancel button sits at the outer edge and is filled F4 while hovered.
                start = new Point(_isShowLeft ? plotArea.Left + 6 : plotArea.Right - cancelText.Width - 6 - 14, y);
                end = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + 6 + 14 : plotArea.Right - 6, y + cancelText.Height + 2);
                _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = new Pen(Brushes[BrushKeys.F1], 0), brush = lineData.isMouseEnter ? Brushes[BrushKeys.F4] : Brushes[BrushKeys.F3] },
                    new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + 6 + 7 : plotArea.Right - cancelText.Width - 6 - 7, y + 1), cancelText));
            }
            else
            {
                // Without details, only the direction label box is drawn.
                FormattedText directionText = Fonts.MakeFormattedText(directionLabel ?? "", SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);

                double thickness = 1;
                var start = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + 6 : plotArea.Right - directionText.Width - 6 - 14, y, thickness);
                var end = ChartHelpers.FixLinePointsByBorderThickness(_isShowLeft ? plotArea.Left + directionText.Width + 6 + 14 : plotArea.Right - 6, y + directionText.Height + 2, thickness);
                _rectFormattedTextVisual.RectFormattedTextParameter.Add(new RectParameter { rect = new Rect(start, end), pen = new Pen(Brushes[BrushKeys.F3], thickness), brush = Brushes[BrushKeys.F1] },
                    new FormattedTextPoint(new Point(_isShowLeft ? plotArea.Left + 6 + 7 : plotArea.Right - directionText.Width - 6 - 7, y + 1), directionText));
            }
        }
        /// <summary>
        /// The cursor change is sent to the host as a SetCursor event. The event starts with an
        /// empty delegate, so this call never meets a null handler.
        /// </summary>
        public void SetCursor(Cursor cursor)
        {
            NotifyHostEvent?.Invoke(EventType.SetCursor, this, new CursorArgs(cursor));
        }
        /// <summary>
        /// One-time setup. All four visuals get the condition-order Z index and are added to the
        /// container as KLine visuals. The redraw and visibility handlers call this before drawing.
        /// </summary>
        public void InitVisual()
        {
            if (!this._isInit)
            {
                // All four visuals share one Z index, so they stack together relative to the other
                // chart layers.
                CanvasLayered.SetZIndex(_positionVisual.AsDrawingVisual(), TrendCandleZIndexValue.ConditionOrderLine);
                CanvasLayered.SetZIndex(_svgVisual.AsDrawingVisual(), TrendCandleZIndexValue.ConditionOrderLine);
                CanvasLayered.SetZIndex(_positionRectVisual.AsDrawingVisual(), TrendCandleZIndexValue.ConditionOrderLine);
                CanvasLayered.SetZIndex(_rectFormattedTextVisual.AsDrawingVisual(), TrendCandleZIndexValue.ConditionOrderLine);
                Containers.AdjustVisuals(_positionVisual, VisualType.KLine, CurdType.CreateCurd);
                Containers.AdjustVisuals(_positionRectVisual, VisualType.KLine, CurdType.CreateCurd);
                Containers.AdjustVisuals(_rectFormattedTextVisual, VisualType.KLine, CurdType.CreateCurd);
                Containers.AdjustVisuals(_svgVisual, VisualType.KLine, CurdType.CreateCurd);
                this._isInit = true;
            }
        }
        /// <summary>
        /// Submits the first dragged entry it can act on, then stops. A price line sends a trend or
        /// condition order and returns false. An order line sends an adjust command and returns
        /// true. A condition line sends a modify command and returns true. Entries that cannot be
        /// submitted are passed over.
        /// </summary>
        public bool UpdateTrendOrderPrice()
        {
            foreach (var item in tradeLines)
            {
                switch (item.Type)
                {
                    // A dragged price line is used only when stored order data exists for this
                    // security. Its OrderType picks the command, and the sell-side window type
                    // picks the position variant.
                    case LineType.PriceLine:
                        var trendOrderData = TrendOrderLineManager.Instanse.GetTrendOrderData(_security);
                        if (item.IsDraged && trendOrderData is not null)
                        {
                            var digirString = this.GetDigitWrapper();
                            if (trendOrderData.OrderType == OrderType.TrendOrder)
                            {
                                trade_commands.instance.DoTrendOrder(_security, trendOrderData.Direction, item.price.ToString(digirString));
                            }
                            else if (trendOrderData.OrderType == OrderType.ConditionOrder)
                            {
                                if (ConditionOrderManager.ConditionOrderWndType == ConditionOrderWndType.ClickConditionSell)
                                {
                                    trade_commands.instance.DoPositionConditionXiadan(_security, item.price.ToString(digirString));
                                }
                                else
                                {
                                    trade_commands.instance.DoConditionXiadan(_security, item.price.ToString(digirString));
                                }
                            }
                            // Returning false means mouse up does not rebuild the list, so the
                            // price line stays where it was dropped.
                            return false;
                        }
                        break;
                    // Order lines can be adjusted only on trend charts while lines are unlocked.
                    case LineType.EndalriVo:
                        if (item.IsDraged && !TradeConfing.TrendEndalriVo.IsLock&& IsTrend)
                        {
                            var digirString = this.GetDigitWrapper();
                            // Formatting to the chart's digits and parsing back rounds the price.
                            // For example, 10.4567 with "F2" becomes 10.46.
                            double.TryParse(item.price.ToString(digirString), out double orderPrice);
                            List<XiaDanTradeData> xiaDanTradeDatas = new List<XiaDanTradeData>();
                            xiaDanTradeDatas.Add((item.Data as EndalriVo).xiaDanTradeData);
                            trade_commands.instance.SendTradeAdjustCommand(this._security, orderPrice, xiaDanTradeDatas);
                            WeldalioBratenor.Current.SendActionNew(28948, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "分时委托线", "拖动改单");
                            return true;
                        }
                        break;
                    // Condition lines can be modified while unlocked on either chart family.
                    case LineType.ConditionLine:
                        if (item.IsDraged && !TradeConfing.TrendEndalriVo.IsLock)
                        {
                            var digirString = this.GetDigitWrapper();
                            // A price of 0, produced when a drag yields a negative price, is
                            // logged instead of sent. The method still returns true, so the caller
                            // rebuilds and the line snaps back.
                            if (item.price > 0)
                            {
                                trade_commands.instance.SendModifyConditionOrderData(this._security, (item.Data as EndalriVo).ConditionOrderData, item.price.ToString(digirString));
                                WeldalioBratenor.Current.SendActionNew(IsTrend ? 28305 : 28306, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDrag, "个股", "图表", GetBratenorName(), "条件单", "拖动");
                            }
                            else
                            {
                                Logger.Error($"[{nameof(TradeConditionLine)}] Bad Price({item.price}).Cannot Modify Condition Line.");
                            }
                            return true;
                        }
                        break;
                    default:
                        break;
                }
            }
            return false;
        }
        /// <summary>
        /// Tests the amount label, cancel button and lock button of each order line (trend charts
        /// only) and each condition line. The rectangles are rebuilt from text widths as DrawLine
        /// lays them out. A hover sets only the hit part's flag; a click runs its action. Returns
        /// true at the first hit, and entries passed over get their flags cleared.
        /// </summary>
        bool MakeHitTest(Point point, bool isClick = false)
        {
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            foreach (var item in tradeLines)
            {
                var (itemtype, itemprice, itemdata) = (item.Type, item.price, item.Data);
                // Order lines are only tested on trend charts, matching where DrawLine draws them.
                // Price lines are never tested here.
                if (itemtype == LineType.EndalriVo && IsTrend)
                {
                    var y = this.GetMouseY(itemprice);
                    // Same label offset and bottom clamp as DrawLine, so the rectangles match what
                    // is drawn. Unlike DrawLine, the value is not rounded.
                    y = y - 8;
                    if (y + 16 + 1 > Containers.GetPlotAreaData().GetPlotArea().Bottom)
                    {
                        y = Containers.GetPlotAreaData().GetPlotArea().Bottom - 16;
                    }
                    var directionLabel = (itemdata as EndalriVo).xiaDanTradeData.order_direct == "B" ? Languages.GetCurrentLanguageText("买入", false, false) : Languages.GetCurrentLanguageText("卖出", false, false);
                    var volume = (itemdata as EndalriVo).xiaDanTradeData.price * (itemdata as EndalriVo).xiaDanTradeData.wtsl;
                    var cancelText = Fonts.MakeFormattedText(Languages.GetCurrentLanguageText("撤单", false, false) ?? "", (itemdata as EndalriVo).isMouseEnter ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                    var orderText = Fonts.MakeFormattedText(TradeConfing.TrendEndalriVo.UintTenThousand ? $"{directionLabel}{Languages.GetCurrentLanguageText("数量", false, false)}:{(itemdata as EndalriVo).xiaDanTradeData.wtsl}" : (directionLabel + Languages.GetCurrentLanguageText("金额", false, false) + ":" + Helpers.ConverVolumeToString(volume, 1, 1, "F2")),
                        (itemdata as EndalriVo).isMouseEnterMessage ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                    Point start = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + 12 + 14 : plotArea.Right - orderText.Width - cancelText.Width - 12 - 14 - 10, y);
                    Point end = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 12 + 10 + 14 : plotArea.Right - cancelText.Width - 12 - 14, y + orderText.Height + 2);
                    Rect rect = new Rect(start, end);


                    // Clicking the amount label flips the global quantity/amount setting, so every
                    // order line's label changes at the next draw.
                    if (rect.Contains(point))
                    {
                        if (isClick)
                        {
                            // Toggles UintTenThousand between true and false.
                            if (!TradeConfing.TrendEndalriVo.UintTenThousand)
                            {
                                TradeConfing.TrendEndalriVo.UintTenThousand = true;
                            }
                            else
                            {
                                TradeConfing.TrendEndalriVo.UintTenThousand = false;
                            }
                            WeldalioBratenor.Current.SendActionNew(28948, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "分时委托线", "委托信息切换");
                        }
                        else
                        {
                            (itemdata as EndalriVo).isMouseEnterMessage = true;
                            (itemdata as EndalriVo).isMouseEnter = false;
                            (itemdata as EndalriVo).isMouseEnterLock = false;
                        }
                        return true;
                    }
                    start = new Point(_isShowLeft ? plotArea.Left + 6 : plotArea.Right - cancelText.Width - 6 - 14, y);
                    end = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + 6 + 14 : plotArea.Right - 6, y + cancelText.Height + 2);
                    rect = new Rect(start, end);
                    // Clicking the cancel button sends a cancel command for this order only.
                    if (rect.Contains(point))
                    {
                        if (isClick)
                        {
                            List<XiaDanTradeData> info = new List<XiaDanTradeData>();
                            info.Add((item.Data as EndalriVo).xiaDanTradeData);
                            trade_commands.instance.SendTradeRepealCommand(this._security, info);
                            WeldalioBratenor.Current.SendActionNew(28948, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "分时委托线", "撤单");
                        }
                        else
                        {
                            (itemdata as EndalriVo).isMouseEnter = true;
                            (itemdata as EndalriVo).isMouseEnterMessage = false;
                            (itemdata as EndalriVo).isMouseEnterLock = false;
                        }
                        return true;
                    }
                    //绘制取消锁按钮
                    start = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 18 + 10 + 14 : plotArea.Right - orderText.Width - cancelText.Width - 18 - 14 - 10 - 20, y - 1);
                    end = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 18 + 10 + 14 + 20 : plotArea.Right - orderText.Width - cancelText.Width - 18 - 14 - 10, y + 18);
                    rect = new Rect(start, end);
                    if (rect.Contains(point))
                    {
                        if (isClick)
                        {
                            // A lock toggle clears this line's dragged flag and flips the lock
                            // shared by order and condition lines.
                            item.IsDraged = false;
                            TradeConfing.TrendEndalriVo.IsLock = !TradeConfing.TrendEndalriVo.IsLock;
                            WeldalioBratenor.Current.SendActionNew(28949, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "分时委托线", "锁定状态切换");
                        }
                        else
                        {
                            (itemdata as EndalriVo).isMouseEnterLock = true;
                            (itemdata as EndalriVo).isMouseEnter = false;
                            (itemdata as EndalriVo).isMouseEnterMessage = false;
                        }
                        return true;
                    }
                    (itemdata as EndalriVo).isMouseEnter = false;
                    (itemdata as EndalriVo).isMouseEnterMessage = false;
                    (itemdata as EndalriVo).isMouseEnterLock = false;
                }
                else if (itemtype == LineType.ConditionLine)
                {
                    // Condition lines are tested on both chart families, using the same label
                    // offset and bottom clamp as drawing.
                    var y = this.GetMouseY(itemprice);
                    y = y - 8;
                    if (y + 16 + 1 > Containers.GetPlotAreaData().GetPlotArea().Bottom)
                    {
                        y = Containers.GetPlotAreaData().GetPlotArea().Bottom - 16;
                    }
                    var digirString = this.GetDigitWrapper();
                    var priceString = itemprice.ToString(digirString);
                    EndalriVo data = itemdata as EndalriVo;
                    // A condition entry without EndalriVo data ends the whole test with false, so
                    // lines after it are not tested.
                    if (data == null) return false;
                    var directionLabel = data.ConditionOrderData.Operation == "B" ? Languages.GetCurrentLanguageText("条件买入", false, false) : Languages.GetCurrentLanguageText("条件卖出", false, false);
                    var cancelText = Fonts.MakeFormattedText(Languages.GetCurrentLanguageText("取消", false, false) ?? "", data.isMouseEnter ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);
                    var orderText = Fonts.MakeFormattedText(priceString + " " + directionLabel + ":" + GetAmountInfo(data),
                        data.isMouseEnterMessage ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);

                    // Right-side rectangles add TagWidth, matching DrawConditionLine's widened
                    // plot area.
                    Point start = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + 12 + 14 : plotArea.Right + TagWidth - orderText.Width - cancelText.Width - 12 - 14 - 10, y);
                    Point end = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 12 + 10 + 14 : plotArea.Right + TagWidth - cancelText.Width - 12 - 14, y + orderText.Height + 2);
                    Rect rect = new Rect(start, end);
                    // Clicking a condition line's amount label only reports a hit and toggles
                    // nothing. Hovering it highlights the label.
                    if (rect.Contains(point))
                    {
                        if (!isClick)
                        {
                            data.isMouseEnterMessage = true;
                            data.isMouseEnter = false;
                            data.isMouseEnterLock = false;
                        }
                        return true;
                    }
                    var formattedText = Fonts.MakeFormattedText(Languages.GetCurrentLanguageText("取消", false, false) ?? "", data.isMouseEnter ? SolidColorBrushes[BrushKeys.C1] : SolidColorBrushes[BrushKeys.C2], Fonts.Smaller);

                    //绘制取消按钮
                    start = new Point(_isShowLeft ? plotArea.Left + 6 : plotArea.Right + TagWidth - formattedText.Width - 6 - 14, y);
                    // The cancel hit box is one pixel shorter than the drawn button, whose height
                    // is text height + 2.
                    end = new Point(_isShowLeft ? plotArea.Left + formattedText.Width + 6 + 14 : plotArea.Right + TagWidth - 6, y + formattedText.Height + 1);
                    rect = new Rect(start, end);
                    if (rect.Contains(point))
                    {
                        if (isClick)
                        {
                            trade_commands.instance.SendRepealConditionOrderData(_security, data.ConditionOrderData);
                            WeldalioBratenor.Current.SendActionNew(IsTrend ? 28301 : 28302, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", GetBratenorName(), "条件单", "取消");
                        }
                        else
                        {
                            data.isMouseEnter = true;
                            data.isMouseEnterMessage = false;
                            data.isMouseEnterLock = false;
                        }
                        return true;
                    }
                    //绘制取消锁按钮
                    start = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 18 + 10 + 14 : plotArea.Right + TagWidth - orderText.Width - cancelText.Width - 18 - 14 - 10 - 20, y - 1);
                    end = new Point(_isShowLeft ? plotArea.Left + cancelText.Width + orderText.Width + 18 + 10 + 14 + 20 : plotArea.Right + TagWidth - orderText.Width - cancelText.Width - 18 - 14 - 10, y + 18);
                    rect = new Rect(start, end);
                    // The lock toggle here flips the same shared lock that order lines use.
                    if (rect.Contains(point))
                    {
                        if (isClick)
                        {
                            item.IsDraged = false;
                            TradeConfing.TrendEndalriVo.IsLock = !TradeConfing.TrendEndalriVo.IsLock;
                            WeldalioBratenor.Current.SendActionNew(IsTrend ? 28299 : 28300, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", GetBratenorName(), "条件单", "锁定/解锁");
                        }
                        else
                        {
                            data.isMouseEnterLock = true;
                            data.isMouseEnter = false;
                            data.isMouseEnterMessage = false;
                        }
                        return true;
                    }
                    // A miss on this line clears all its hover flags before the next line is
                    // tested.
                    data.isMouseEnter = false;
                    data.isMouseEnterMessage = false;
                    data.isMouseEnterLock = false;
                }
            }
            // No part of any line was hit, so the caller treats the point as plain line area or
            // empty space.
            return false;
        }
        /// <summary>
        /// Text passed to SendActionNew naming the chart family.
        /// </summary>
        private string GetBratenorName()
        {
            if (IsTrend) return "分时";
            return "K线";
        }
        /// <summary>
        /// Marks the first visible line within hotAreaLimit of the point's Y as solid and due for
        /// drawing, and with isDraged also flags it as dragged. Order lines are skipped on candle
        /// charts or when disabled, and condition lines when disabled. The price line is always
        /// considered. Only the first match in list order is marked.
        /// </summary>
        bool IsHotSort(Point point, bool isDraged = false)
        {
            foreach (var item in tradeLines)
            {
                // These skips match IsPointInEndalriVo and IsPointInConditionLine, so a hidden
                // line is never hot.
                if (item.Type == LineType.EndalriVo && !IsTrend) continue;
                if (item.Type == LineType.EndalriVo && !_isShowEntrust) continue;
                if (item.Type == LineType.ConditionLine && !_isShowCondition) continue;
                var mouseY = this.GetMouseY(item.price);
                if (Math.Abs(point.Y - mouseY) < hotAreaLimit)
                {
                    item.isDrawingLine = true;
                    item.isFullLine = true;
                    if (isDraged)
                    {
                        item.IsDraged = true;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the provider's Y and drops its success flag, so callers get whatever Y the
        /// provider reports even for prices it could not place.
        /// </summary>
        public double GetMouseY(double price)
        {
            var mouseY = 0.0;
            if (IsTrend)
            {
                DataProvider.trendDataCollection.GetMouseYbyYValue(price, out mouseY);
            }
            else
            {
                DataProvider.candleDataCollection.GetMouseYbyYValue(price, out mouseY);
            }
            return mouseY;
        }
        /// <summary>
        /// Returns the provider's success flag as well as the Y. DrawLine and AdjustDraggedPrice
        /// rely on that flag.
        /// </summary>
        public bool GetMouseYbyYValue(double price, out double mouseY)
        {
            if (IsTrend)
            {
                return DataProvider.trendDataCollection.GetMouseYbyYValue(price, out mouseY);
            }
            else
            {
                return DataProvider.candleDataCollection.GetMouseYbyYValue(price, out mouseY);
            }
        }
        /// <summary>
        /// Format string for prices on the active chart, such as "F3". PriceTick and all price
        /// labels depend on it.
        /// </summary>
        public string GetDigitWrapper()
        {
            if (!IsTrend)
            {
                return DataProvider.candleDataCollection.GetDigit();
            }
            return DataProvider.trendDataCollection.GetDigit();
        }
        /// <summary>
        /// Trend charts convert Y through their provider. Candle charts turn Y into a ratio from
        /// the bottom and let the Y axis turn that into a price. The result is formatted with the
        /// chart's digits.
        /// </summary>
        private string GetOrderPrice(double mouseY)
        {
            if (IsTrend)
            {
                var trendYvalue = DataProvider.trendDataCollection.GetYValueByMouseY(mouseY);
                var digit = DataProvider.trendDataCollection.GetDigit();
                return trendYvalue.ToString(digit);
            }
            // The ratio is 1 at the top edge and 0 at the bottom. For example, with Top 20 and
            // height 400, Y 120 gives 1 - 100/400 = 0.75.
            var scaleValue = 1 - (mouseY - (Containers.GetPlotAreaData().GetPlotArea().TopLeft.Y)) / Containers.GetPlotAreaData().PlotAreaHeight;
            var price = ((IBaseOuterDataProvider)DataProvider.candleDataCollection).GetYAxis().ConvertRatioToPrice(scaleValue);
            var digiterString = DataProvider.candleDataCollection.GetDigit();
            return price.ToString(digiterString);
        }
        /// <summary>
        /// Returns the Y axis of whichever provider matches the chart family.
        /// </summary>
        public NumericAxis GetYAxisWrapper()
        {
            if (!IsTrend)
            {
                return ((IBaseOuterDataProvider)DataProvider.candleDataCollection).GetYAxis();
            }
            return DataProvider.trendDataCollection.GetYAxis();
        }
        /// <summary>
        /// Accepts a ChartEventArgs wrapping MouseEventArgs, or a MouseEventArgs directly, and
        /// measures the position on the mask canvas.
        /// </summary>
        Point GetMousePoint(EventArgs e)
        {
            if (e is ChartEventArgs chartEventArgs)
            {
                if (((ChartEventArgs)e).RealEventArgs is MouseEventArgs mouseEventArgs)
                {
                    var position = mouseEventArgs.GetPosition(Containers.GetElementMask().AsCanvas());
                    return position;
                }
            }
            else if (e is MouseEventArgs mouseEventArgs)
            {
                var position = mouseEventArgs.GetPosition(Containers.GetElementMask().AsCanvas());
                return position;
            }
            // Any other argument gives the point (0,0).
            return new Point();
        }
        /// <summary>
        /// This component supplies no quote fields.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        /// <summary>
        /// Starts with an empty delegate, so invoking it never finds it null.
        /// </summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent = delegate { };

        /// <summary>
        /// Nothing happens at registration or removal. Setup is done in the constructor and in
        /// InitVisual.
        /// </summary>
        public void RegistComponent()
        {
        }

        public void RemoveComponent()
        {
        }
    }
}
