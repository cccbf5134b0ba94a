/*
 * Draws and maintains the chart's take-profit and stop-loss lines for the current security, and
 * turns user edits on those lines into order requests. Server pushes arrive through
 * ReceiveStopInfo and ReceivePositionInfo, which cache orders and positions filtered to the
 * security's code, or to its main security when the code contains "9999". ReceiveStopInfo then
 * calls RefreshLines, which hands a copy of the order cache to LoadLines; LoadLines matches the
 * placed StopLine objects to orders by StopID. A new line starts either from a position
 * (DrawNewLine given a FuturePosition) or from an existing order being dragged (given a
 * FutureStopOrder). PushData records the latest price in lastest and keeps any line in progress
 * following the mouse. Config subscriptions and the shared lock flag trigger ConfigChangedEvent,
 * and the context menu and hotkeys share one set of delete, modify and lock handlers that act on
 * MenuLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Interface.Rpc;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Bratenor;
using Weldalio.Util;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Flight.Base;
using Flight.Base.Contants;
using Flight.Sdk.Base;
using Weldalio.Interface.ValueGetter;
using Weldalio.BusinessModule;
using Flight.Med.Services;
using Flight.Med.Services.Kernels;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 止盈止损Manager
    /// </summary>
    public class StopLineManager : BusLineBaseManager
    {
        /// <summary>
        /// Server stop orders for the current code, replaced on each ReceiveStopInfo; RefreshLines
        /// draws from a copy of this list, and clears it first when stops are disabled.
        /// </summary>
        private List<FutureStopOrder> _stopOrders = new List<FutureStopOrder>();
        /// <summary>
        /// Positions for the current code from ReceivePositionInfo; DrawNewLine reads them to link
        /// a dragged order to the position on the opposite side.
        /// </summary>
        private List<FuturePosition> _futurePositions = new List<FuturePosition>();

        /// <summary>
        /// Latest price written by PushData; it stays NaN until the first push, and
        /// RecieveFuncMessage refuses to start a line while it is NaN.
        /// </summary>
        public double lastest = double.NaN;

        /// <summary>
        /// 连接控制器
        /// </summary>
        /// <param name="lineControler"></param>
        public StopLineManager(IBussinessLineControler lineControler) :base(lineControler)
        {
           

            this.DrawCursor = CursorManager.HandGrab;

            // Lets a line be created while the mouse moves, which is how a line started from a
            // position follows the pointer before it is placed.
            IsCreateLineWhenMove = true;

            this.InitContextMenu();
           
        }

        /// <summary>
        /// Set by RefreshLines from VarietyManager; it is null when the variety code is not found,
        /// and DrawNewLine then uses the raw position cost as the trigger price.
        /// </summary>
        Flight.Base.VarietyInfo contractInfo;
        /// <summary>
        /// 合约信息
        /// </summary>
        public Flight.Base.VarietyInfo ContractInfo
        {
            get
            {
                return contractInfo;
            }
            set
            {
                contractInfo = value;
            }
        }

        /// <summary>
        /// 当前是否可以移动
        /// </summary>
        public override bool IsAllowMove
        {
            get
            {
                // Reads the same shared flag that LockItem_Click toggles, so locking from any
                // chart stops dragging here too.
                return !BusinessDrawLineTools.GetInstance().LockStopLine;
            }
        }

        public override void ClearLines()
        {
            // Lines are gathered in a first pass and removed in a second, so BusLineList is not
            // changed while it is being enumerated; only StopLine instances that are neither
            // drawing nor moving are taken.
            List<BusBaseLine> targetLines = new List<BusBaseLine>();
            foreach (var line in _controler.BusLineList)
            {
                if (line is StopLine)
                {
                    // Placed lines are cleared. Lines in progress are kept.
                    if (!line.IsDrawing && !line.IsMoving)
                        targetLines.Add(line);
                }
            }

            foreach (var line in targetLines)
            {
                RemoveLineFromCanvas(line);
            }
        }
        #region 请求投盈
        /// <summary>
        /// 请求当前合约损盈信息
        /// </summary>
        public override void RequestLineInfo()
        {
            Security q3Mainsec;
            // Asks for stop orders only when the chart is visible, the security is valid and
            // orders are allowed; q3Mainsec comes from IsForbidQuamevikOrder and is what the
            // request is sent with.
            if (_controler.ChartVisible && !Security.IsNullOrBad(security) && !SecurityHelper.IsForbidQuamevikOrder(security, out q3Mainsec))
            {

                AppService.GetService<IFutureOrderHelperService>().RequestStopOrder(q3Mainsec.ToDto());
            }
        }

        /// <summary>
        /// 请求当前持仓信息
        /// </summary>
        public void RequestPositionLineInfo()
        {
            Security q3Mainsec;
            if (_controler.ChartVisible && !Security.IsNullOrBad(security) && !SecurityHelper.IsForbidQuamevikOrder(security, out q3Mainsec))
            {
                // Same guard as RequestLineInfo; the reply comes back through PositionNotify into
                // ReceivePositionInfo.
                AppService.GetService<IFutureOrderHelperService>().RequestPosition(q3Mainsec.ToDto());
            }
        }

        public async override void RefreshLines()
        {
            Security q3Mainsec;
            // The same guard as the request methods, so nothing is redrawn for a hidden chart or a
            // security that cannot take orders.
            if (!_controler.ChartVisible || Security.IsNullOrBad(security) || SecurityHelper.IsForbidQuamevikOrder(security, out q3Mainsec))
                return;

            // With stops disabled the cache is emptied, and LoadLines then finds no server order
            // for any placed line and removes all of them.
            if (!FlightCacheHelper.EnableStop)
            {
                _stopOrders.Clear();
            }
            // A code containing "9999" is swapped for its main security before the order code is
            // looked up, matching the filter in ReceiveStopInfo.
            Security mainSec = _security;
            if (_security.Code.ToString().Contains("9999"))
            {
                mainSec = MainContractClass.Getinstance().GetMainSecurity(_security);
            }
            // The awaited order code is parsed to get the variety code that is used as the key
            // into VarietyManager.VarietyInfos.
            Code_F code_F = new Code_F(await FutureHelper.GetQuamevikOrderCode(mainSec));
            string symbol_L = code_F.GetVarietyCode();
            ContractInfo = VarietyManager.VarietyInfos.ContainsKey(symbol_L)
                ? VarietyManager.VarietyInfos[symbol_L]
                : null;

            // LoadLines removes orders from the list it is given as it matches them, so it
            // receives a new list and _stopOrders itself keeps every cached order.
            List<FutureStopOrder> stopOrders= _stopOrders.Select(x => Helpers.DeepCopy(x)).ToList();

            LoadLines(stopOrders);
        }

        /// <summary>
        /// 接收通知消息
        /// </summary>
        public override void RecieveFuncMessage(BusLineFuctionType functionType, object data)
        {
            // Null data is ignored for every function type, so callers must pass a position for
            // drawing or a position list for updates.
            if (data == null)
                return;
            if (functionType == BusLineFuctionType.DrawNewLine || functionType == BusLineFuctionType.SelectStopLine)
            {
                Canvas canvas = _controler.canvas;
                System.Windows.Point point = System.Windows.Input.Mouse.GetPosition(_controler.canvas);
                // A line cannot start while the mouse Y maps to no value or no live price has
                // arrived in lastest; a tip is shown instead.
                if (double.IsNaN(_controler.GetValuebyMouseY(point.Y)) || double.IsNaN(lastest))
                {
                    // The tip sits at mid-height unless the pointer is within 30 px of it; for
                    // example, with a height of 400, y is 200, and a pointer at 215 moves the tip
                    // to 205.
                    double y = canvas.ActualHeight / 2;
                    if (Math.Abs(point.Y - y) < 30)
                    {
                        y = point.Y - 10;
                    }
                    TippBox.Show("", "当前时间不允许进行损盈单线操作", canvas, System.Windows.Controls.Primitives.PlacementMode.Top, y, canvas.ActualWidth / 2 - 40, 2);
                    return;
                }

                // The controller calls back into DrawNewLine with the same data, which is a
                // FuturePosition for this path.
                _controler.DrawNewLine(BusLineType.StopLine, data);


            }
            else if (functionType == BusLineFuctionType.UpdatePosition)
            {
                StopLine line = null;
                // UpdatePosition carries the fresh position list; each line still being drawn is
                // checked against it by code and side.
                List<FuturePosition> positions = data as List<FuturePosition>;
                foreach (var l in _controler.BusLineList)
                {
                    StopLine stopLine = l as StopLine;
                    if (stopLine != null && stopLine.IsDrawing)
                    {
                        FuturePosition tmp = null;
                        foreach (FuturePosition pos in positions)
                        {
                            // Every position is scanned and the last one that matches wins; a
                            // match replaces the line's linked position below.
                            if (pos.Code == stopLine.LinkPositionData.Code && pos.PosSide == stopLine.LinkPositionData.PosSide)
                            {
                                tmp = pos;
                            }
                        }

                        // When the position has gone, the line is remembered and removed after the
                        // loop; if several drawing lines lose their position, only the last one is
                        // kept in line.
                        if (tmp == null)
                        {
                            line = stopLine;
                        }
                        else
                        {
                            // The line takes the new position data, then is moved to the current
                            // mouse value so its message shows the updated figures.
                            stopLine.LinkPositionData = tmp;
                            var mouseP = Mouse.GetPosition(_controler.canvas);
                            if (!_controler.PlotArea.Contains(mouseP))
                                return;
                            var value = _controler.GetValuebyMouseY(mouseP.Y);
                            stopLine.MoveLine(_controler.PlotArea, value, mouseP.Y);
                        }
                    }
                }

                // Removal waits until after the loop so BusLineList is not changed while it is
                // enumerated.
                if (line != null)
                {
                    RemoveLineFromCanvas(line);
                }
            }
        }
        #endregion

        #region 绘制本地Line
        /// <summary>
        /// 绘制新损盈单
        /// </summary>
        /// <param name="lineInfo">
        /// DrawNewLine:FuturePosition;
        /// MoveLine:FutureStopOrder.
        /// </param>
        public override bool DrawNewLine(object lineInfo)
        {
            // Builds a StopLine from either a position (a new order, IsDrawing) or an existing
            // order (a drag, IsMoving); any other input returns false and adds nothing.
            var line = new StopLine(this);
            FutureStopOrder stopOrder = null;
            //开始移动线
            if (lineInfo is FuturePosition)
            {
                line.LinkPositionData = lineInfo as FuturePosition;

                stopOrder = new FutureStopOrder();
                // Same "9999" to main-security mapping as elsewhere, so the new order's Code
                // matches the filters in ReceiveStopInfo and LoadLines.
                if (security.Code.ToString().Contains("9999"))
                {
                    Security mainSec = MainContractClass.Getinstance().GetMainSecurity(security);
                    stopOrder.Code = mainSec.Code.ToString();
                }
                else
                {
                    stopOrder.Code = security.Code.ToString();
                }
                stopOrder.Market = security.Market.ToString();
                //根据单子类型设置交易方向
                stopOrder.OrderSide = line.LinkPositionData.PosSide.Equals("L")? "2" : "1";
                stopOrder.IsMoNi = line.LinkPositionData.IsMoNi;
                stopOrder.Volumn = line.LinkPositionData.Volumn.ToString();
                if(contractInfo != null)
                {
                    // The cost is passed to GetNearestPrice with the contract's price step and a
                    // flag that is true for side "2", and the decimal result becomes the trigger
                    // price.
                    decimal result = GetNearestPrice(line.LinkPositionData.Cost, contractInfo.PriceStep,stopOrder.OrderSide == "2");
                    stopOrder.TriggerPx = Convert.ToDouble(result);
                }
                else
                {
                    stopOrder.TriggerPx = line.LinkPositionData.Cost;

                }
                // Type "1" is take-profit and "2" is stop-loss, as LoadLines and the modify menu
                // header show; "2" is the default and stays when the trigger equals lastest or
                // lastest is NaN, because both comparisons are then false.
                stopOrder.StopType = "2";
                if (line.LinkPositionData.PosSide.Equals("L"))  //持多仓
                {
                    // Long: for example, trigger 3500 below latest 3520 gives stop-loss "2", and
                    // trigger 3540 above it gives take-profit "1".
                    if(stopOrder.TriggerPx < lastest)
                    {
                        stopOrder.StopType = "2";
                    }
                    else if(stopOrder.TriggerPx > lastest)
                    {
                        stopOrder.StopType = "1";
                    }
                }
                else   //持空仓
                {
                    // Short is the reverse: trigger 3500 below latest 3520 gives take-profit "1",
                    // and a trigger above the latest price gives stop-loss "2".
                    if (stopOrder.TriggerPx < lastest)
                    {
                        stopOrder.StopType = "1";
                    }
                    else if (stopOrder.TriggerPx > lastest)
                    {
                        stopOrder.StopType = "2";
                    }
                }
                ProductClass productClass = security.Market.IsOption() ? ProductClass.Option : ProductClass.Future;
                // The price type starts as the stop-loss setting for the option or future product
                // class and is replaced by the take-profit setting when StopType is "1".
                stopOrder.OrderType = AppService.ConfigAccessor.GetTradeSettingProperty(i => i.StopOrderPriceType, productClass);
                if (stopOrder.StopType == "1")
                {
                    stopOrder.OrderType = AppService.ConfigAccessor.GetTradeSettingProperty(i => i.StopProfitPriceType, productClass);
                }
                line.IsDrawing = true;
            }
            else if (lineInfo is FutureStopOrder)
            {
                // The line loads a copy made by DeepCopy while LinkStopOrder keeps the order that
                // was passed in; MovingLineComplete and LoadLines use LinkStopOrder's StopID to
                // find the original line.
                stopOrder = Helpers.DeepCopy<FutureStopOrder>(lineInfo as FutureStopOrder);

                line.LinkStopOrder = lineInfo as FutureStopOrder;
                // Links the first cached position on the opposite side of the order; the result is
                // null when no such position is cached.
                line.LinkPositionData = _futurePositions.Find(o => o.PosSide == ((line.LinkStopOrder.OrderSide == "1") ? "S" : "L"));
                line.IsMoving = true;
            }
            else
            {
                return false;
            }
            //损盈线zindex置前
            Panel.SetZIndex(line.pnlMessage, 101);
            //插值载入
            line.LoadData(stopOrder);
            //添加到画布
            AddLineToCanvas(line);
            //调整窗体
            var point = Mouse.GetPosition(_controler.canvas);
            line.UpdateLineMessage(false, _controler.PlotArea, point.Y);
            return true;
        }

        /// <summary>
        /// 移动止盈止损线,本地
        /// </summary>
        /// <param name="line"></param>
        public override void MovingLineComplete(BusBaseLine line)
        {
            // Expects a StopLine; when a dragged line that has a linked order finishes, the placed
            // line carrying the same StopID is removed so the order is drawn only once.
            StopLine stopLine = line as StopLine;
            //移动
            if (stopLine.LinkStopOrder != null) //移动线条
            {
                //找到线条
                StopLine oldLine = null;
                foreach (var l in _controler.BusLineList)
                {
                    StopLine stopL = l as StopLine;
                    // The dragged line itself is skipped, and the first other StopLine whose
                    // StopOrder has the linked StopID is the old copy.
                    if (stopL != null && stopL != stopLine && stopL.StopOrder.StopID == stopLine.LinkStopOrder.StopID)
                    {
                        oldLine = l as StopLine;
                        break;
                    }
                }
                if (oldLine != null)
                {
                    RemoveLineFromCanvas(oldLine);
                }
            }
        }

        #endregion

        public override void RegisterEvent()
        {
            // Unsubscribing first keeps repeated RegisterEvent calls from adding handlers twice;
            // the new Action delegates compare equal by target and method, so -= removes the
            // earlier ones.
            UnRegisterEvent();
            AppService.GetService<IFutureOrderHelperService>().StopNotify += new Action<List<FutureStopOrder>>(ReceiveStopInfo);
            AppService.GetService<IFutureOrderHelperService>().PositionNotify += new Action<List<FuturePosition>>(ReceivePositionInfo);
            // The stop-loss and take-profit display settings, axis flip and position setting all
            // trigger ConfigChangedEvent, which clears lines where needed and redraws them at the
            // current layout.
            AppService.ConfigAccessor.Subscribe<Flight.Base.ChartShowConfig, Flight.Base.StopLoss>(s => s.StopLoss, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<Flight.Base.ChartShowConfig, Flight.Base.StopProfit>(s => s.StopProfit, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<Flight.Base.ChartShowConfig, bool>(s => s.KLineAxisOverTurn, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<Flight.Base.ChartShowConfig, int>(s => s.KLinePositionSetting, ConfigChangedEvent);

            // The lock toggle raised by LockItem_Click comes back through this event, so every
            // registered manager refreshes.
            AppService.ConsoleEvent.SetStopLossLock += ConfigChangedEvent;
        }

        /// <summary>
        /// 注销事件
        /// </summary>
        public override void UnRegisterEvent()
        {
            AppService.GetService<IFutureOrderHelperService>().StopNotify -= new Action<List<FutureStopOrder>>(ReceiveStopInfo);
            AppService.GetService<IFutureOrderHelperService>().PositionNotify -= new Action<List<FuturePosition>>(ReceivePositionInfo);
            AppService.ConfigAccessor.Unsubscribe<Flight.Base.ChartShowConfig, Flight.Base.StopLoss>(s => s.StopLoss, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<Flight.Base.ChartShowConfig, Flight.Base.StopProfit>(s => s.StopProfit, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<Flight.Base.ChartShowConfig, bool>(s => s.KLineAxisOverTurn, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<Flight.Base.ChartShowConfig, int>(s => s.KLinePositionSetting, ConfigChangedEvent);
            AppService.ConsoleEvent.SetStopLossLock -= ConfigChangedEvent;

        }

        /// <summary>
        /// 推送实时数据
        /// </summary>
        public override void PushData()
        {
            //存储实时数据的最新价为后面作比较
            lastest = GetLastest(true, true);
            // After the price is stored, every stop line that is moving or being drawn is moved to
            // the pointer's current value, so its message reflects the new price.
            foreach (var line in _controler.BusLineList)
            {
                if (!(line is StopLine))
                    continue;
                if (line.IsMoving || line.IsDrawing)
                {
                    // Dispatcher.Invoke runs the move on the UI thread and waits for it; the move
                    // is skipped while the pointer is outside the plot area.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        StopLine stopLine = line as StopLine;
                        System.Windows.Point point = Mouse.GetPosition(_controler.canvas);
                        if (!_controler.PlotArea.Contains(point))
                            return;
                        var value = _controler.GetValuebyMouseY(point.Y);

                        //移动线条
                        stopLine.MoveLine(_controler.PlotArea, value, point.Y);
                    });
                }
            }
        }

        /// <summary>
        /// 控制器提供的事件
        /// </summary>
        /// <param name="hotKeyArgs"></param>
        public override void HandleHotKey(HotKeyEventArgs hotKeyArgs)
        {
            //删除线条
            if (hotKeyArgs.HotkeyEnumType == HotkeyEnum.DeleteStop)
            {
                // Hotkeys reuse the context-menu handlers with null arguments; those handlers act
                // on MenuLine, so nothing is deleted or modified when it is null.
                DeleteItem_Click(null, null);
            }
            //修改线条
            else if (hotKeyArgs.HotkeyEnumType == HotkeyEnum.ChangeStop)
            {
                MotifyItem_Click(null, null);
            }
            else if (hotKeyArgs.HotkeyEnumType == HotkeyEnum.LockStop)
            {
                LockItem_Click(null, null);
            }
        }
        #region 通知处理
        /// <summary>
        /// 接收服务器通知
        /// </summary>
        /// <param name="stopOrders"></param>
        private void ReceiveStopInfo(object stopOrders)
        {
            // When option or futures stop trading is disabled for this market, the cache and the
            // placed lines are cleared without a refresh.
            if ((security.Market.IsProOrderOption() && !FlightCacheHelper.EnableOption) || (security.Market.IsChinaFutures() && !FlightCacheHelper.EnableStop))
            {
                _stopOrders.Clear();
                ClearLines();
                return;
            }
            // No update for an invalid or blocked security; the cache keeps its previous contents.
            if (Security.IsNullOrBad(security) || SecurityHelper.IsForbidQuamevikOrder(security, FlightCacheHelper.EnableOption, false, true, true))
                return;
            // A payload that is not a List of FutureStopOrder is treated like an empty push and
            // clears the cache.
            List<FutureStopOrder> orders = stopOrders as List<FutureStopOrder>;
            if (orders == null)
            {
                _stopOrders.Clear();
            }
            else
            {
                Security mainSec = _security;
                if (_security.Code.ToString().Contains("9999"))
                {
                    mainSec = MainContractClass.Getinstance().GetMainSecurity(_security);
                }
                // Keeps only orders for the current code (or the main security's code), which
                // replaces the previous cache as a whole.
                _stopOrders = orders.FindAll(x => x.Code.Equals(mainSec.Code.ToString()));
            }
            RefreshLines();
        }

        /// <summary>
        /// 接收持仓信息
        /// </summary>
        /// <param name="arg"></param>
        private void ReceivePositionInfo(object arg)
        {
            // Positions are only cached; no line is redrawn here, and a hidden chart keeps its old
            // list.
            if (!_controler.ChartVisible || Security.IsNullOrBad(security) || SecurityHelper.IsForbidQuamevikOrder(security, FlightCacheHelper.EnableOption, false, true, true))
                return;
            List<FuturePosition> positions = arg as List<FuturePosition>;
            if (positions == null)
            {
                _futurePositions.Clear();
            }
            else
            {
                Security mainSec = _security;
                if (_security.Code.ToString().Contains("9999"))
                {
                    mainSec = MainContractClass.Getinstance().GetMainSecurity(_security);
                }
                // Filtered by the same code rule as the stop orders, so DrawNewLine looks up
                // positions for the contract shown.
                _futurePositions = positions.FindAll(x => x.Code.Equals(mainSec.Code.ToString())) ;
            }
        }

        /// <summary>
        /// Reconciles drawn lines with server orders: it drops orders of a hidden type, updates or
        /// removes each placed line by StopID, then draws lines for the orders left over; it
        /// removes entries from the stopOrders list as it matches them.
        /// </summary>
        private void LoadLines(List<FutureStopOrder> stopOrders)
        {
            List<FutureStopOrder> removeStopOrders = new List<FutureStopOrder>();
            foreach (FutureStopOrder stopOrder in stopOrders)
            {
                // Type "1" orders are dropped while take-profit display is off, and type "2" while
                // stop-loss display is off.
                if (!AppService.ConfigAccessor.Get<Flight.Base.ChartShowConfig>(null).StopProfit.StopProfitStatus
                    && stopOrder.StopType == "1")
                {
                    removeStopOrders.Add(stopOrder);
                    continue;
                }
                if (!AppService.ConfigAccessor.Get<Flight.Base.ChartShowConfig>(null).StopLoss.StopLossStatus
                    && stopOrder.StopType == "2")
                {
                    removeStopOrders.Add(stopOrder);
                    continue;
                }
            }
            foreach (FutureStopOrder stopOrder in removeStopOrders)
            {
                stopOrders.Remove(stopOrder);
            }

            #region 正在移动的止盈止损单
            // Only the first moving stop line is handled; its linked order is kept so a line
            // redrawn for the same StopID can be shown faded.
            StopLine movingLine = null;
            FutureStopOrder movingLineOrigStopOrder = null;
            foreach (var line in _controler.BusLineList)
            {
                if (line is StopLine && line.IsMoving)
                {
                    movingLine = line as StopLine;
                    //暂存未发送完成前的止盈止损
                    movingLineOrigStopOrder = ((line as StopLine).LinkStopOrder);
                    break;
                }
            }

            //所有旧的（已经有过的）线条
            List<BusBaseLine> cached = new List<BusBaseLine>();
            // Lines still being drawn have no server order yet and are left alone; every placed
            // line is either updated from a matching order or queued in cached for removal.
            foreach (var line in _controler.BusLineList)
            {
                //只操作已经放置的线条
                if (line is StopLine && !line.IsDrawing)
                {
                    StopLine stopLine = line as StopLine;
                    FutureStopOrder linkOrder = stopLine.StopOrder; //线条中的订单
                    FutureStopOrder serverOrder = null;  //服务端最新的订单

                    //寻找相同的订单
                    foreach (FutureStopOrder stopOrder in stopOrders)
                    {
                        // Orders with an empty StopID never match, so a placed line whose order
                        // has no ID is always removed.
                        if (!string.IsNullOrEmpty(linkOrder.StopID) && linkOrder.StopID == stopOrder.StopID)
                        {
                            serverOrder = stopOrder;
                        }
                    }
                    //移动线条
                    if (line == movingLine)
                    {
                        // A moving line with no server order is removed; otherwise it links the
                        // fresh order and keeps following the pointer, and that order is taken out
                        // so no second line is drawn for it.
                        if (serverOrder == null)
                        {
                            cached.Add(movingLine);
                            movingLineOrigStopOrder = null;
                        }
                        else
                        {
                            movingLine.LinkStopOrder = serverOrder;
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                System.Windows.Point point = Mouse.GetPosition(_controler.canvas);
                                var value = _controler.GetValuebyMouseY(point.Y);
                                movingLine.MoveLine(_controler.PlotArea, value, point.Y);
                            });
                            // Removing the matched order here stops the add loop below from
                            // creating a duplicate line.
                            stopOrders.Remove(serverOrder);
                        }
                        continue;
                    }
                    //没有关联的订单，删除
                    if (serverOrder == null)
                    {
                        cached.Add(line);
                        continue;
                    }
                    //重新加载损盈单
                    stopLine.LoadData(serverOrder);

                    //重新移动位置
                    double mouseY = _controler.GetCurMouseYbyValue(serverOrder.TriggerPx);

                    // A negative Y from GetCurMouseYbyValue means the trigger price cannot be
                    // placed on the chart, so the line is removed and the order stays in the list.
                    if (mouseY >= 0)
                    {
                        stopLine.UpdateStopLine(_controler.PlotArea, mouseY);

                        //删除关联的订单
                        stopOrders.Remove(serverOrder);
                    }
                    else
                    {
                        cached.Add(line);
                    }
                }
            }
            //删除多余的线条
            foreach (var line in cached)
            {
                RemoveLineFromCanvas(line);
            }
            #endregion

            //添加新的线条
            foreach (FutureStopOrder stopOrder in stopOrders)
            {
                // Each remaining order must match the current code (or the main security's code
                // when the code contains "9999"), and it gets a new line only if its trigger maps
                // to a non-negative Y.
                if (security.Code.ToString().Contains("9999"))
                {
                    Security mainSec = MainContractClass.Getinstance().GetMainSecurity(security);
                    if (!stopOrder.Code.Equals(mainSec.Code.ToString())) { continue; }
                }
                else
                {
                    if (!stopOrder.Code.Equals(security.Code.ToString())) { continue; }

                }
                double mouseY = _controler.GetCurMouseYbyValue(stopOrder.TriggerPx);
                if (mouseY >= 0)
                {
                    StopLine stopLine = new StopLine(this);
                    stopLine.LoadData(stopOrder);
                    AddLineToCanvas(stopLine);
                    stopLine.UpdateLineMessage(true, _controler.PlotArea, mouseY);
                    // A new line for the same StopID as the order of the line being dragged is
                    // drawn at half opacity, marking the original position.
                    if (movingLineOrigStopOrder != null && movingLineOrigStopOrder.StopID == stopOrder.StopID)
                    {
                        //设置透明度
                        stopLine.line.Opacity = 0.5;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 配置修改触发事件
        /// </summary>
        private void ConfigChangedEvent()
        {
            if (_controler.ChartVisible)
            {
                // If either line type is hidden, every stop line is forcibly cleared, and the
                // refresh then redraws only the types LoadLines still keeps.
                if (!AppService.ConfigAccessor.Get<Flight.Base.ChartShowConfig>(null).StopProfit.StopProfitStatus
                    || !AppService.ConfigAccessor.Get<Flight.Base.ChartShowConfig>(null).StopLoss.StopLossStatus)
                {
                    //清理已经存在的线
                    //type,true，则无条件强制清除
                    _controler.ClearBussinessLineAndStatus(BusLineType.StopLine, true);

                }
                // Runs for every config change while the chart is visible, so the lines are laid
                // out again against the axis and position settings.
                RefreshLines();
            }
        }

        /// <summary>
        /// 初始化右键菜单
        /// </summary>
        private void InitContextMenu()
        {
            // Three items (modify, delete and lock/unlock); their headers and shortcut text are
            // set again each time they become visible.
            contextMenu = new ContextMenu();
            MenuItem itemMotify = new MenuItem();
            itemMotify.Header = "修改";
            itemMotify.Click += MotifyItem_Click;
            itemMotify.IsVisibleChanged += MotifyItem_IsVisibleChanged;
            contextMenu.Items.Add(itemMotify);

            MenuItem itemDelete = new MenuItem();
            itemDelete.Header = "删除";
            itemDelete.Click += DeleteItem_Click;
            itemDelete.IsVisibleChanged += DeleteItem_IsVisibleChanged;
            contextMenu.Items.Add(itemDelete);

            MenuItem itemLock = new MenuItem();
            // The lock item's header shows the action the toggle would take;
            // LockItem_IsVisibleChanged refreshes it because hotkeys can change the flag.
            itemLock.Header = BusinessDrawLineTools.GetInstance().LockStopLine ? "解锁" : "锁定";
            itemLock.Click += LockItem_Click;
            itemLock.IsVisibleChanged += LockItem_IsVisibleChanged;
            contextMenu.Items.Add(itemLock);
        }

        /// <summary>
        /// 右键删除操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (MenuLine == null)
                return;
            //隐藏线条
            _controler.RemoveLine(MenuLine);
            //通知数据，数据处理删除逻辑
            MenuLine.OperateData(DataOperateTypes.Cancel);

            // Reads the order after the line is cancelled to report the action; the market label
            // depends on whether the market parses as an option.
            FutureStopOrder stopOrder = (MenuLine as StopLine).StopOrder;
            string marketType = Market.Parse(stopOrder.Market).IsOption() ? "期权" : "期货";

            // Orders flagged IsMoNi get one extra trailing label in the reported action; the other
            // arguments are the same.
            if (stopOrder.IsMoNi)
            {
                BratenorControl.SendActionAnywhere(24964, "Product.FutureTrade",
                                        BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.Enter, null, marketType, "条件单", "画线止盈止损", "右键删除", "模拟");
            }
            else
            {
                BratenorControl.SendActionAnywhere(24964, "Product.FutureTrade",
                                        BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.Enter, null, marketType, "条件单", "画线止盈止损", "右键删除");
            }
          
        }


        /// <summary>
        /// 右键修改操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void MotifyItem_Click(object sender, RoutedEventArgs e)
        {
            if (MenuLine == null)
                return;
            //取到线条的止盈止损对象，修改其价格
            FutureStopOrder stopOrder = (MenuLine as StopLine).StopOrder;
            // The line's own StopOrder object is changed in place: its Code is replaced with the
            // awaited order code before the order is sent for modification.
            stopOrder.Code = await FutureHelper.GetQuamevikOrderCode(new Security(stopOrder.Market, stopOrder.Code));
            //通知数据，数据处理
            AppService.GetService<IStopInteractHelpersService>().MotifyStopOrder(stopOrder.ToFlightString());

            string marketType = Market.Parse(stopOrder.Market).IsOption() ? "期权" : "期货";
            if (stopOrder.IsMoNi)
            {
                BratenorControl.SendActionAnywhere(24964, "Product.FutureTrade",
                                         BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.Enter, null, marketType, "条件单", "画线止盈止损", "右键修改", "模拟");
            }
            else
            {
                BratenorControl.SendActionAnywhere(24964, "Product.FutureTrade",
                                        BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.Enter, null, marketType, "条件单", "画线止盈止损", "右键修改");
            }

        }

        /// <summary>
        /// 右键锁定止盈止损操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LockItem_Click(object sender, RoutedEventArgs e)
        {
            // Flips the shared lock flag that IsAllowMove reads, then raises the event that
            // ConfigChangedEvent handles so every registered manager redraws.
            BusinessDrawLineTools.GetInstance().LockStopLine = !BusinessDrawLineTools.GetInstance().LockStopLine;
            AppService.ConsoleEvent.InvokeSetStopLossLock();

            bool isLock = BusinessDrawLineTools.GetInstance().LockStopLine;

            // The lock toggles even with no menu line (for example from the hotkey); only the
            // action report needs a StopLine.
            StopLine menuStopLine = MenuLine as StopLine;
            if (menuStopLine == null)
                return;
            FutureStopOrder stopOrder = menuStopLine.StopOrder;
            string marketType = Market.Parse(stopOrder.Market).IsOption() ? "期权" : "期货";

            if (stopOrder.IsMoNi)
            {
                BratenorControl.SendActionAnywhere(24964, "Product.FutureTrade",
                                         BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.Enter, null, marketType, "条件单", "画线止盈止损",
                                         isLock ? "右键锁定" : "右键解锁", "模拟");
            }
            else
            {
                BratenorControl.SendActionAnywhere(24964, "Product.FutureTrade",
                                         BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, BratenorBurying.Enter, null, marketType, "条件单", "画线止盈止损", 
                                         isLock ? "右键锁定" : "右键解锁");
            }
        }

        private void DeleteItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                MenuItem MenuEntry = sender as MenuItem;
                GlobalHotKeyModel itemHotKey = HotKeyManager.HotKeyGlobalValueList.Find(x => x.GlobalHotkeyEnum == HotkeyEnum.DeleteStop);
                // Shows the configured hotkey only when it exists, is enabled, is not empty and is
                // not the placeholder "无"; otherwise the shortcut text is cleared.
                MenuEntry.InputGestureText = itemHotKey != null && itemHotKey.GlobalEnable && !string.IsNullOrEmpty(itemHotKey.GlobalHotKeyValue) && itemHotKey.GlobalHotKeyValue != "无" ? itemHotKey.GlobalHotKeyValue : "";
            }
        }

        private void MotifyItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                MenuItem menuEntry = sender as MenuItem;
                GlobalHotKeyModel itemHotKey = HotKeyManager.HotKeyGlobalValueList.Find(x => x.GlobalHotkeyEnum == HotkeyEnum.ChangeStop);
                menuEntry.InputGestureText = itemHotKey != null && itemHotKey.GlobalEnable && !string.IsNullOrEmpty(itemHotKey.GlobalHotKeyValue) && itemHotKey.GlobalHotKeyValue != "无" ? itemHotKey.GlobalHotKeyValue : "";
                // The header names the order type: "1" is the take-profit modify label and any
                // other type is the stop-loss one.
                if (MenuLine != null)
                    menuEntry.Header = (MenuLine as StopLine).StopOrder.StopType == "1" ? "修改止盈单" : "修改止损单";
            }
        }

        private void LockItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                MenuItem menuEntry = sender as MenuItem;
                (sender as MenuItem).Header = BusinessDrawLineTools.GetInstance().LockStopLine ? "解锁" : "锁定";
                // The header was just reset from the current lock flag; the shortcut text follows
                // the same rule as the other two items.
                GlobalHotKeyModel itemHotKey = HotKeyManager.HotKeyGlobalValueList.Find(x => x.GlobalHotkeyEnum == HotkeyEnum.LockStop);
                menuEntry.InputGestureText = itemHotKey != null && itemHotKey.GlobalEnable && !string.IsNullOrEmpty(itemHotKey.GlobalHotKeyValue) && itemHotKey.GlobalHotKeyValue != "无" ? itemHotKey.GlobalHotKeyValue : "";
            }
        }
    }
}
