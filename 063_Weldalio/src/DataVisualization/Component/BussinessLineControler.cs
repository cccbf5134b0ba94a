/*
 * Acts as the chart component that owns business lines. The host passes events to
 * OnNotifyCustomizedEvent, which routes them to mouse, key, visibility and data handlers, and the
 * component answers through NotifyHostEvent for cursors, the crosshair and key results. Every line
 * lives in BusLineList and reaches the canvas through AddLine and RemoveLine. Per-type managers in
 * _lineManagerDic create lines, supply menus and push or request data, and they see the current
 * security through the security setter. A line's IsDrawing, IsMoving and IsSelected flags are the
 * shared state: the first drawing or moving line found decides what a mouse event does. Eraser
 * mode set by UserEraser turns the next left click into a delete.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.Resource.Cursors;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConsoleEvents = Jalsavan.Sdk.ConsoleEvents;

namespace Weldalio.DataVisualization.Component
{
    public class BussinessLineControler : IChartFunction, IBussinessLineControler
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// The lines' list, the hidden-lines label and the cursors are made here, and each kind of line gets its
        /// manager, keyed by its <see cref="BusLineType"/> (the condition lines: the only kind of this generation).
        /// </summary>
        public BussinessLineControler()
        {
            BusLineList = new List<BusBaseLine>();
            showVisibleItems = new List<string>();
            lblVisibleTip = new System.Windows.Controls.Label();
            CreateCursor();
            _lineManagerDic = new Dictionary<BusLineType, BusLineBaseManager>
            {
                { BusLineType.ConditionLine, new ConditionLineManager(this) },
            };
        }

        public ComponentType componentType
        {
            get { return ComponentType.BusinessLine; }
        }

        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public bool IsNeedReverseNotify { get; set; }

        public List<EventType> NeededEvents { get; set; }

        /// <summary>
        /// The latest price is always requested. The full set adds the previous close and, for
        /// futures, spot or option markets, the previous settlement.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            var quotes = new List<QuoteField>();
            quotes.Add(QuoteFields.latest);
            if (!isOnlySubQuotes)
            {
                quotes.Add(QuoteFields.prev_close);
                if (security.Market.IsFutureOrSpot() || security.Market.IsOption())
                    quotes.Add(QuoteFields.pre_settlement);
            }
            return quotes;
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            switch (type)
            {
                case EventType.SecurityChanged:
                    security = (e as SecurityChangedArgs).NewSecurity;
                    break;
                case EventType.LoadedEvent:
                    Loaded();
                    break;
                // Both a chart data request and a reload request make every manager ask for its
                // line info again, which RequestLinesInfo skips while the chart is hidden.
                case EventType.GetChartGlobalData:
                case EventType.RequestReLoadData:
                    RequestLinesInfo();
                    break;
                // Clearing drops every line, raises the shared clear event (handled by
                // Command_binding_Executed once registered) and requests line info again. Managers
                // push data only when the chart is visible and the security is valid.
                case EventType.ClearData:
                    ClearAllLineAndStatus();
                    ConsoleEvents.InvokeClearBusinessLineStatus();
                    RequestLinesInfo();
                    if (ChartVisible && !Security.IsNullOrBad(security))
                    {
                        foreach (var item in _lineManagerDic)
                            item.Value.PushData();
                    }
                    break;
                case EventType.IsVisibleChanged:
                    ChartVisible = (e as IsVisibleChangedArgs).IsVisible;
                    ChartQuamevikPosMask_IsVisibleChanged(ChartVisible);
                    break;
                case EventType.MouseRightButtonDown:
                    var ev = e as MouseEventArgs;
                    MouseRightButtonDown(ev);
                    break;
                case EventType.MouseDown:
                    var evm = e as MouseEventArgs;
                    MouseDown(evm);
                    break;
                case EventType.MouseUp:
                    MouseUp();
                    break;
                // Mouse moves arrive wrapped in ChartEventArgs, so the real mouse args are
                // unwrapped first, unlike the other mouse events.
                case EventType.MouseMove:
                    e = (e as ChartEventArgs).RealEventArgs;
                    MouseMove(e as MouseEventArgs);
                    break;
                // Any KeyDown routed to this component is treated as Delete, and KeyDown then
                // reports to the host whether a line was removed.
                case EventType.KeyDown:
                    var keyE = e as KeyResultArgs;
                    if (keyE.ComponentType == ComponentType.BusinessLine)
                        KeyDown("Delete");
                    break;
                // An event already marked done is ignored. If drawing or erasing is under way, the
                // status is cleared, the event is marked done and the host hears true. Otherwise
                // the host hears false, and only when the incoming Result is set.
                case EventType.GlobalKeyDownEvent:
                    var globalKeyE = e as KeyResultArgs;
                    if (globalKeyE.ComponentType == ComponentType.BusinessLine)
                    {
                        if (globalKeyE.IsDone)
                            return;
                        if (CanEscOperate())
                        {
                            ConsoleEvents.InvokeClearBusinessLineStatus();
                            globalKeyE.IsDone = true;
                            NotifyHostEvent?.Invoke(EventType.GlobalKeyDownEvent, null, new KeyResultArgs(ComponentType.BusinessLine, true));
                        }
                        else if (globalKeyE.Result)
                            NotifyHostEvent?.Invoke(EventType.GlobalKeyDownEvent, null, new KeyResultArgs(ComponentType.BusinessLine, false));
                    }
                    break;
                case EventType.ClearChartGlobalData:  
                    ClearAllLineAndStatus();
                    break;
                // Global load and global clear both make every manager push its data, with no
                // visibility or security check.
                case EventType.ClearData_GlobalAll:
                case EventType.LoadData_GlobalAll:
                    foreach (var item in _lineManagerDic)
                        item.Value.PushData();
                    break;
                default:
                    break;
            }
        }

        public void RegistComponent()
        {
            // Unsubscribing first means a repeated call never leaves the handler subscribed twice.
            // RemoveComponent also clears each manager's lines before events are registered again.
            RemoveComponent();
            ConsoleEvents.ClearBusinessLineStatus += Command_binding_Executed;
            foreach (var item in _lineManagerDic)
                item.Value.RegisterEvent();
        }

        public void RemoveComponent()
        {
            ConsoleEvents.ClearBusinessLineStatus -= Command_binding_Executed;
            foreach (var item in _lineManagerDic)
            {
                item.Value.ClearLines();
                item.Value.UnRegisterEvent();
            }
        }

        /// <summary>
        /// The field is set directly here, so managers see a security only after the setter runs.
        /// </summary>
        private Security _security = Security.BadSecurity;
        private bool _isLoaded;
        private Dictionary<BusLineType, BusLineBaseManager> _lineManagerDic;
        /// <summary>
        /// _lastOverLine holds the line hovered on its body (null when the pointer is on its
        /// message border). _lastRealOverLine holds the line hovered anywhere. MouseMove uses both
        /// to restore lines the pointer has left.
        /// </summary>
        private BusBaseLine _lastOverLine;      // 上一次的鼠标经过线
        private BusBaseLine _lastRealOverLine;  // 上一次的实际鼠标经过的线
        private bool _isEraserStatus;           // 是否为橡皮擦状态
        private BusLineType _eraserType;        // 当前橡皮擦线类型

        public bool IsTrend
        {
            get
            {
                return DataProvider.IsTrend;
            }
        }

        /// <summary>
        /// 图的显示状态状态，降低业务和图的耦合关系
        /// </summary>
        public bool ChartVisible { get; set; }

        /// <summary>
        /// 当前 Security.
        /// </summary>
        public Security security
        {
            get { return _security; }
            // Each set, even to the same value, is handed to every manager, and
            // ChartQuamevikPosMask_IsVisibleChanged relies on this to refresh lines. The null
            // check covers a set made before the dictionary exists.
            set
            {
                _security = value;
                if (_lineManagerDic == null)
                    return;
                foreach (var item in _lineManagerDic)
                    item.Value.security = value;
            }
        }

        /// <summary>
        /// 画布区.
        /// </summary>
        public Canvas canvas
        {
            get
            {
                // Fetched from the container on every access rather than cached.
                return this.Containers.GetElementMask().AsCanvas();
            }
        }

        /// <summary>
        /// 绘图区.
        /// </summary>
        public Rect PlotArea
        {
            get
            {
                return this.Containers.GetPlotAreaData().GetPlotArea();
            }
        }

        /// <summary>
        /// 左侧的Y轴
        /// </summary>
        private NumericAxis LeftYAxis
        {
            get
            {
                // Returns the Y axis matching the chart mode: trend, then candle, and tick
                // otherwise.
                if (this.DataProvider.IsTrend)
                    return this.DataProvider.trendDataCollection.GetYAxis();
                else if (this.DataProvider.IsCandle)
                    return ((IBaseOuterDataProvider)this.DataProvider.candleDataCollection).GetYAxis();
                else
                    return ((IBaseOuterDataProvider)this.DataProvider.tickDataCollection).GetYAxis();
            }
        }

        public List<BusBaseLine> BusLineList { get; set; }

        private List<string> showVisibleItems;
        private bool _lastIsOutrange;
        /// <summary>
        /// 不显示的时候出现 已隐藏  提示
        /// </summary>
        private System.Windows.Controls.Label lblVisibleTip;
        private Action<object> _cancelLineStatusAction;


        #region 鼠标
        private Cursor handCursor;                      // 鼠标自定义手型图标
        private Cursor handgrabCursor;                  // 拖动 鼠标自定义手型图标
        private Cursor eraserCurCursor;                   // 橡皮擦 图标
        private Cursor eraserHitCursor;                   // 橡皮擦 图标 光标在标注线上显示的图标
        #endregion 鼠标

        /// <summary>
        /// 创建鼠标
        /// </summary>
        private void CreateCursor()
        {
            handCursor = CursorManager.Cursors.Hand;
            handgrabCursor = CursorManager.Cursors.HandGrab;
            eraserCurCursor = CursorManager.Cursors.EraserHit;   // CursorManager holds no eraser cursor of its own, so the eraser shows its cross off a line too
            eraserHitCursor = CursorManager.Cursors.EraserHit;
        }

        private void Loaded()
        {
            // The guard adds the hidden-lines label to the mask only once, however many
            // LoadedEvents arrive.
            if (_isLoaded)
                return;
            _isLoaded = true;
            lblVisibleTip.SetForegroundKey(BrushKeys.Yellow9);
            Containers.GetElementMask().AddTopControl(lblVisibleTip, Dock.Right, false);
        }

        #region 处理画布响应事件

        private void MouseRightButtonDown(MouseEventArgs e)
        {
            BusBaseLine drawingline;
            // No menu is shown while a line is being drawn. Otherwise the manager first records
            // which line its menu acts on, then that menu is shown; it is cleared when no line is
            // under the pointer.
            if (this.GetIsDrawing(out drawingline))
                return;
            bool tmpisMouseOnMsgBorder;
            BusBaseLine line = this.GetMouseOverLine(e, out tmpisMouseOnMsgBorder);
            if (line == null)
            {
                this.canvas.ContextMenu = null;
                return;
            }
            line.LinkManager.SetMenuLine(line);
            this.canvas.ContextMenu = line.LinkManager.contextMenu;
        }

        private async void MouseDown(MouseEventArgs e)
        {
            BusBaseLine drawingline;
            // A click while drawing finishes the line. A right click cancels through the shared
            // clear event, where ClearStatus removes the unfinished line. Any other click
            // completes the line, clears IsDrawing and reports it as added.
            if (this.GetIsDrawing(out drawingline))
            {
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    ConsoleEvents.InvokeClearBusinessLineStatus();
                    return;
                }
                drawingline.LinkManager.DrawingLineComplete();  // 画当前处理中的线
                // Loops over a copy so the list may change inside OperateData or the manager
                // without breaking the enumeration.
                foreach (var temp in new List<BusBaseLine>(BusLineList))
                {
                    if (temp.IsDrawing)
                    {
                        temp.IsDrawing = false;
                        temp.OperateData(DataOperateTypes.Add);
                    }
                }

                this.SetCursor(GetHandleCursor(0));
                ConsoleEvents.InvokeClearBusinessLineStatus();
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Every selection is dropped first, so after this click at most the line under the
                // pointer is selected.
                ClearSelectedLineStatus();
                bool isMouseOnSurrounding;
                BusBaseLine mouseOverLine = GetMouseOverLine(e, out isMouseOnSurrounding);  // 鼠标落下时的经过线
                // In eraser mode one click always ends the mode. The line is deleted only when its
                // type matches _eraserType and the click lands on the line rather than its message
                // border.
                if (_isEraserStatus)
                {
                    _isEraserStatus = false;
                    SetCursor(GetHandleCursor(0));
                    if (mouseOverLine != null && _eraserType == mouseOverLine.lineType && !isMouseOnSurrounding)
                    {
                        RemoveLine(mouseOverLine);
                        mouseOverLine.OperateData(DataOperateTypes.Delete);
                    }
                    ConsoleEvents.InvokeClearBusinessLineStatus();
                }
                else
                {
                    // A movable line hit on its body starts moving: the cursor becomes the grab
                    // cursor, the crosshair is hidden and the event is marked handled. A hit on
                    // the border only selects the line.
                    if (mouseOverLine != null && mouseOverLine.LinkManager.IsAllowMove && !isMouseOnSurrounding)
                    {
                        mouseOverLine.IsMoving = true;
                        this.SetCursor(GetHandleCursor(2));
                        this.SetShowCrossLine(false);
                        e.Handled = true;
                    }
                    if (mouseOverLine != null)
                        mouseOverLine.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// 当前鼠标经过的线
        /// </summary>
        private BusBaseLine GetMouseOverLine(MouseEventArgs e, out bool isMouseOnMsgBorder)
        {
            isMouseOnMsgBorder = false;
            BusBaseLine line;
            // Returns nothing while drawing, so a drawing line is never selected, moved or given a
            // menu. Otherwise the first line in list order that reports a hit wins.
            if (this.GetIsDrawing(out line))
                return null;
            foreach (BusBaseLine temp in this.BusLineList)
            {
                Point position = e.GetPosition(this.canvas);
                if (temp.GetIsMouseOver(position, out isMouseOnMsgBorder))
                    return temp;
            }
            return null;
        }

        private void MouseMove(MouseEventArgs e)
        {
            Point mousePosition = e.GetPosition(this.canvas);
            Rect plotArea = this.PlotArea;
            bool isOutOfRange = !plotArea.Contains(mousePosition);   // 表示鼠标移出了Chart图表的范围
            // Comparing with the previous move lets work that depends on entering or leaving the
            // plot area run once per crossing.
            bool isChange = _lastIsOutrange != isOutOfRange;          // 判断鼠标移动前后的范围状态是否改变
            _lastIsOutrange = isOutOfRange;
            BusBaseLine drawingLine;
            GetIsDrawing(out drawingLine);
            // Outside the plot area a drawing line is hidden and the method returns, so hover and
            // move handling are skipped.
            if (isOutOfRange)
            {
                if (drawingLine != null)
                {
                    drawingLine.SetLineVisibility(Visibility.Hidden);
                }
                return;
            }
            if (drawingLine != null)
            {
                //线显示
                if (isChange)
                    drawingLine.SetLineVisibility(isOutOfRange ? Visibility.Hidden : Visibility.Visible);
                // While drawing, the pointer's Y becomes a price rounded to the security's
                // decimals, and the line follows it.
                double value = GetValuebyMouseY(mousePosition.Y);
                drawingLine.MoveLine(plotArea, value, mousePosition.Y);
            }
            else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
            {
                Cursor cursor = null;
                // 鼠标放开时处理
                bool isMouseOnSurrounding;  // 鼠标放开时的经过线
                BusBaseLine mouseOverLine = GetMouseOverLine(e, out isMouseOnSurrounding);
                BusBaseLine realMouseOverLine = mouseOverLine;
                if (isMouseOnSurrounding)
                    realMouseOverLine = null;
                // The eraser shows its hit cursor only over the body of a line of the erased type.
                if (_isEraserStatus)
                {
                    cursor = GetHandleCursor(3);
                    if (realMouseOverLine != null && realMouseOverLine.lineType == _eraserType)
                    {
                        SetLineShowType(realMouseOverLine, false);
                        cursor = GetHandleCursor(4);
                    }
                    SetCursor(cursor);
                }
                // The cursor changes only when the body-hovered line changes: default over empty
                // space, hand over a movable line. In eraser mode the eraser cursor chosen above
                // is set again.
                if (realMouseOverLine != _lastOverLine)
                {
                    if (!_isEraserStatus)
                    {
                        if (realMouseOverLine == null)
                        {
                            cursor = GetHandleCursor(0);
                        }
                        else
                        {
                            SetLineShowType(realMouseOverLine, false);
                            if (realMouseOverLine.LinkManager.IsAllowMove)
                                cursor = GetHandleCursor(1);
                        }
                    }
                    SetCursor(cursor);
                }
                else if (isMouseOnSurrounding && mouseOverLine != _lastRealOverLine)
                {
                    SetLineShowType(mouseOverLine, false);
                }
                else if (mouseOverLine == null && mouseOverLine != _lastRealOverLine)
                {
                    SetLineShowType(_lastRealOverLine, true);
                }
                if (_lastOverLine != null && _lastOverLine != mouseOverLine)
                    SetLineShowType(_lastOverLine, true);
                if (_lastRealOverLine != null && _lastRealOverLine != mouseOverLine)
                    SetLineShowType(_lastRealOverLine, true);
                // Kept for the next move: the body-hovered line and the line hovered anywhere.
                _lastOverLine = realMouseOverLine;
                _lastRealOverLine = mouseOverLine;
            }
            else
            {
                // 鼠标移动时正在移动的线
                BusBaseLine movingLine = GetMovingLine();
                if (movingLine != null)
                {
                    double value = GetValuebyMouseY(mousePosition.Y);
                    movingLine.MoveLine(plotArea, value, mousePosition.Y);
                }
            }
        }
        private async void MouseUp()
        {
            // Release commits every moving line as modified and restores the hand cursor and the
            // crosshair. A copy is looped over for the same reason as in MouseDown.
            foreach (var temp in new List<BusBaseLine>(BusLineList))
            {
                if (temp.IsMoving)
                {
                    temp.IsMoving = false;
                    temp.OperateData(DataOperateTypes.Modify);
                    this.SetCursor(GetHandleCursor(1));
                    this.SetShowCrossLine(true);
                }
            }
        }

        #endregion 处理画布响应事件

        private void ChartQuamevikPosMask_IsVisibleChanged(bool isVisible)
        {
            if (isVisible)
            {
                // Self-assignment runs the setter, which hands the security to every manager
                // again.
                security = security;    // 为了Chart重新显示刷新
            }
            else
            {
                ClearAllLineAndStatus();
            }
        }

        public void KeyDown(string code)
        {
            // Only Delete removes anything, and only a selected line. The host always gets exactly
            // one KeyDown result, true when a line was removed.
            if (code == "Delete")
            {
                BusBaseLine line = GetSelectedLine();
                if (line != null)
                {
                    RemoveLine(line);
                    line.OperateData(DataOperateTypes.Delete);
                    var args = new KeyResultArgs(ComponentType.BusinessLine, true);
                    NotifyHostEvent?.Invoke(EventType.KeyDown, null, args);
                    return;
                }
            }
            var eventArgs = new KeyResultArgs(ComponentType.BusinessLine, false);
            NotifyHostEvent?.Invoke(EventType.KeyDown, null, eventArgs);
        }

        #region 状态更改

        /// <summary>
        /// 命令点击的事件
        /// </summary>
        private void Command_binding_Executed()
        {
            // Runs when the shared clear event is raised after RegistComponent has subscribed it.
            ClearStatus();
            ConditionLineManager.SetButtonStatus(ConditionButtonStatusType.Clear);
        }

        /// <summary>
        /// 清除状态
        /// </summary>
        public void ClearStatus()
        {
            BusBaseLine drawingLine;
            // An unfinished drawing line is removed, not kept. Selections and eraser mode end, and
            // the cursor returns to default.
            if (GetIsDrawing(out drawingLine))
                RemoveLine(drawingLine);
            ClearSelectedLineStatus();
            _isEraserStatus = false;
            SetCursor(GetHandleCursor(0));
            ConditionLineManager.SetButtonStatus(ConditionButtonStatusType.Clear);
        }

        /// <summary>
        /// 清除指定的业务线与状态
        /// </summary>
        public void ClearBussinessLineAndStatus(BusLineType busLineType)
        {
            _isEraserStatus = false;
            if (_lineManagerDic.ContainsKey(busLineType))
            {
                foreach (var item in _lineManagerDic[busLineType].GetBusLines())
                    RemoveLine(item);
            }
            SetCursor(GetHandleCursor(0));
            ConditionLineManager.SetButtonStatus(ConditionButtonStatusType.Clear);
        }

        /// <summary>
        /// 清除所有线和状态.
        /// </summary>
        public void ClearAllLineAndStatus()
        {
            _isEraserStatus = false;
            // Each line is taken off the canvas before the list is emptied in one step. Going
            // through RemoveLine instead would change the list while it is being looped over.
            foreach (BusBaseLine temp in BusLineList)
                temp.RemoveFromCanvas(this.canvas);
            BusLineList.Clear();
            SetCursor(GetHandleCursor(0));
            ConditionLineManager.SetButtonStatus(ConditionButtonStatusType.Clear);

        }

        /// <summary>
        /// 清除线的选中状态.
        /// </summary>
        public void ClearSelectedLineStatus()
        {
            foreach (BusBaseLine temp in BusLineList)
                temp.IsSelected = false;
        }

        /// <summary>
        /// 是否能够Esc取消操作.
        /// </summary>
        /// <returns></returns>
        public bool CanEscOperate()
        {
            BusBaseLine line;
            return this.GetIsDrawing(out line) || this._isEraserStatus;
        }

        #endregion 状态更改

        #region 用户操作

        /// <summary>
        /// 创建新线
        /// </summary>
        public bool DrawNewLine(BusLineType lineType, object lineInfo)
        {
            // Hidden charts refuse new lines. ClearStatus runs first so an earlier unfinished line
            // or eraser mode does not linger. lineType must be a key of _lineManagerDic, and the
            // draw cursor is set only when the manager accepts the request.
            if (!ChartVisible)
            {
                // chart不可见时不能添加
                return false;
            }
            this.SetShowCrossLine(false);
            ClearStatus();
            var result = _lineManagerDic[lineType].DrawNewLine(lineInfo);
            if (result)
                SetCursor(_lineManagerDic[lineType].DrawCursor);
            return result;
        }

        /// <summary>
        /// 用户选择橡皮擦
        /// </summary>
        /// <param name="lineType"></param>
        public void UserEraser(BusLineType lineType)
        {
            if (!ChartVisible)
            {
                //chart不可见时不支持删除
                return;
            }
            ClearStatus();
            // Eraser mode is set after ClearStatus, which would otherwise reset it. The next left
            // click in MouseDown reads _eraserType.
            _isEraserStatus = true;
            _eraserType = lineType;
            this.SetCursor(GetHandleCursor(3));
        }

        #endregion 鼠标操作

        #region Line相关

        public bool GetIsMoving()
        {
            BusBaseLine line = this.GetMovingLine();
            return line != null;
        }

        private BusBaseLine GetMovingLine()
        {
            return this.BusLineList.FirstOrDefault(line => line.IsMoving);
        }

        private BusBaseLine GetSelectedLine()
        {
            return this.BusLineList.FirstOrDefault(line => line.IsSelected);
        }

        /// <summary>
        /// 是否正在绘制.
        /// </summary>
        /// <returns></returns>
        public bool GetIsDrawing()
        {
            BusBaseLine line;
            return this.GetIsDrawing(out line);
        }

        /// <summary>
        /// 获取正在绘制的线
        /// </summary>
        /// <param name="drawingLine"></param>
        /// <returns></returns>
        public bool GetIsDrawing(out BusBaseLine drawingLine)
        {
            // Holds the first line flagged as drawing, or null, and the bool mirrors whether one
            // was found.
            drawingLine = this.BusLineList.FirstOrDefault(line => line.IsDrawing);
            return drawingLine != null;
        }

        /// <summary>
        /// 添加线
        /// </summary>
        /// <param name="line"></param>
        public void AddLine(BusBaseLine line)
        {
            // Canvas placement and list membership change together here and in RemoveLine, keeping
            // the list matched to what is on the canvas.
            line.AddToCanvas(this.canvas);
            BusLineList.Add(line);
        }

        /// <summary>
        /// 移除线
        /// </summary>
        /// <param name="line"></param>
        public void RemoveLine(BusBaseLine line)
        {
            line.RemoveFromCanvas(this.canvas);
            BusLineList.Remove(line);
        }

        public Cursor GetHandleCursor(int type)
        {
            // Cursor codes are 1 hand, 2 grab, 3 eraser and 4 eraser over a line. Code 0 or any
            // other value gives the default cursor.
            Cursor cursor = HelperFunctions.DefaultCursor;
            if (type == 1)
            {
                cursor = handCursor;
            }
            else if (type == 2)
            {
                cursor = handgrabCursor;
            }
            else if (type == 3)
            {
                cursor = eraserCurCursor;
            }
            else if (type == 4)
            {
                cursor = eraserHitCursor;
            }
            return cursor;
        }

        /// <summary>
        /// 设置线的显示类型
        /// </summary>
        /// <param name="line"></param>
        /// <param name="showSimple"></param>
        private void SetLineShowType(BusBaseLine line, bool showSimple)
        {
            // Redraws at the line's current Y1, so only the display style changes, not the
            // position.
            line.ShowLine(showSimple, PlotArea, line.line.Y1);
        }

        #endregion
        /// <summary>
        /// 设置鼠标光标
        /// </summary>
        /// <param name="cursor"></param>
        public void SetCursor(Cursor cursor)
        {
            // The host sets the cursor, so with no subscriber nothing changes.
            this.NotifyHostEvent?.Invoke(Weldalio.DataVisualization.Interface.EventType.SetCursor, this, new CursorArgs(cursor));
        }

        /// <summary>
        /// 得到当前鼠标位置的值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public double GetCurMouseYbyValue(double value)
        {
            // Maps a price to a canvas Y, the inverse of GetValuebyMouseY shifted up one pixel.
            // With plot top 20, height 200 and a ratio of 0.75, Y is 0.25 × 200 + 20 − 1 = 69.
            // Out-of-range values and NaN results give -99.0.
            var drawMouseY = -99.0;
            if (this.LeftYAxis.is_in_range(value))
            {
                var ratio = this.LeftYAxis.ConvertValueToRatio(value, double.NaN, false);
                drawMouseY = (1.0 - ratio) * PlotArea.Height + PlotArea.TopLeft.Y - 1;
            }
            if (double.IsNaN(drawMouseY))
                drawMouseY = -99.0;
            return drawMouseY;
        }

        /// <summary>
        /// 鼠标Y轴上的坐标转为价格
        /// </summary>
        /// <param name="mouseY"></param>
        /// <returns></returns>
        public double GetValuebyMouseY(double mouseY)
        {
            // Ratio 1 is the plot's top edge and 0 its bottom. With top 20 and height 200, mouseY
            // 70 gives 1 − 50/200 = 0.75, which the axis turns into a price rounded to the
            // security's decimal count.
            var ratio = 1 - (mouseY - PlotArea.TopLeft.Y) / PlotArea.Height;
            var price = this.LeftYAxis.ConvertRatioToPrice(ratio);
            int decimalCount = (int)collection_profile.GetCodeDecimal(security);
            return Math.Round(price, decimalCount);
        }

        public void SetShowCrossLine(bool show)
        {
            // 通知图表取消掉横十字线
            var args = new ShowCrossLineArgs(show);
            NotifyHostEvent?.Invoke(EventType.ShowCrossLine, this, args);
        }

        /// <summary>
        /// 显示图表不可见时显示已隐藏
        /// </summary>
        /// <param name="item">业务线名字</param>
        public void ShowVisibleTip(string item, bool isShow)
        {
            // Each hidden item is listed once, joined by '、', with the trailing separator replaced
            // by a fixed suffix. Items A and B give 'A、B' plus the suffix, and an empty list
            // clears the label.
            if (isShow)
            {
                showVisibleItems.TryAddWithoutDuplicates(item);
            }
            else
            {
                showVisibleItems.Remove(item);
            }
            var showText = string.Empty;
            foreach (var visbleItem in showVisibleItems)
            {
                showText += visbleItem + "、";
            }
            if (!string.IsNullOrWhiteSpace(showText))
            {
                showText = showText.Substring(0, showText.Length - 1) + "已隐藏";
            }
            lblVisibleTip.Content = showText;
        }

        public void RequestLinesInfo()
        {
            // Skipped while the chart is hidden; otherwise every manager requests its line info.
            if (!ChartVisible) return;
            foreach (var item in _lineManagerDic)
                item.Value.RequestLineInfo();
        }

        public void CancelLineStatus(object obj)
        {
            // The argument is ignored; this only runs ClearStatus.
            ClearStatus();
        }
    }
}
