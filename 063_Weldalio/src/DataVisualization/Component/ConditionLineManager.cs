/*
 * Manages the condition-order lines drawn on a chart and keeps a latest price for the current
 * security. RegisterEvent hands five delegates to the future helper command, so that incoming
 * order lists, draw requests, eraser, cancel and clear-all events are routed here. LoadLines turns
 * each matching FuturesConditionOrder into a ConditionLine placed at the Y for its price, while
 * DrawNewLine starts a new line at the mouse. Setting security drops the old realtime
 * subscription, requests the latest price and then subscribes. Each price update re-lays out any
 * line being moved or drawn at the mouse position.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Util;
using Weldalio.Common;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.DataVisualization.Component
{
    public class ConditionLineManager : BusLineBaseManager
    {
        /// <summary>
        /// Latest price of the current security. RequestLatest and realtime pushes write it.
        /// RequestLatest stores 0 when no price can be found, and a push overwrites it only when it
        /// carries a valid latest value.
        /// </summary>
        public double lastest;


        /// <summary>
        /// The handlers are kept in fields so that RegisterEvent and UnRegisterEvent pass the same
        /// delegate instances for each event type.
        /// </summary>
        private Action<object> _loadConditionAction;
        private Action<object> _addDrawingConditionAction;
        private Action<object> _eraserConditionLineAction;
        private Action<object> _cancelConditionLineStatusAction;
        private Action<object> _clearAllConditionLinesAction;
        /// <summary>
        /// The setter always unsubscribes first, so pushes for the previous security stop before
        /// anything else happens. A new request is started only when the chart is visible and the
        /// security is neither null, bad nor forbidden. RequestData is started without being
        /// awaited.
        /// </summary>
        public override Security security
        {
            get { return _security; }
            set
            {
                _security = value;
                UnSubscribe();
                if (!_controler.ChartVisible)
                    return;
                if (Security.IsNullOrBad(value) || FutureHelper.IsForbidQuamevikOrder(security, false))
                    return;
                RequestData();
            }
        }

        /// <summary>
        /// Lines can be dragged only while the tool's LockContitionLine flag is off.
        /// </summary>
        public override bool IsAllowMove
        {
            get { return !DrawLineTools_instance.instance.LockContitionLine; }
        }
        /// <summary>
        /// Binds the five handlers here, because RegisterEvent and UnRegisterEvent read them from
        /// the fields.
        /// </summary>
        public ConditionLineManager(IBussinessLineControler chartQuamevikPosMask) : base(chartQuamevikPosMask)
        {
            DrawCursor = Resource.Cursors.CursorManager.Cursors.Pen;
            InitContextMenu();
            _loadConditionAction = ReceiveConditionInfo;
            _addDrawingConditionAction = DrawConditionNewLine;
            _eraserConditionLineAction = UserConditionEraser;
            _cancelConditionLineStatusAction = CancelConditionLineStatus;
            _clearAllConditionLinesAction = ClearAllConditionLineAction;
        }

        /// <summary>
        /// Removing the reload handler before adding it means repeated calls leave exactly one
        /// subscription.
        /// </summary>
        public override void RegisterEvent()
        {
            ConsoleCommands.notify_reloadconditionline_command.command_binding.Executed -= NotifyReloadConditionLine;
            ConsoleCommands.notify_reloadconditionline_command.command_binding.Executed += NotifyReloadConditionLine;

            //Get ConditionLines from Pro
            FutureHelperCommandArg arg = new FutureHelperCommandArg()
            {
                CommandType = FutureCommandType.Register,
                EventType = EventTypes.LoadConditionLine,
                EventAction = _loadConditionAction
            };
            // Each event type is sent first with Register and then with Load. One arg object is
            // reused and its fields are overwritten before each Execute, so the order of these
            // assignments matters.
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.CommandType = FutureCommandType.Load;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            //Register DrawConditionLine
            arg.CommandType = FutureCommandType.Register;
            arg.EventType = EventTypes.AddDrawingConditionLine;
            arg.EventAction = _addDrawingConditionAction;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.CommandType = FutureCommandType.Load;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            //Register UserConditionEraser
            arg.CommandType = FutureCommandType.Register;
            arg.EventType = EventTypes.EraserConditionLine;
            arg.EventAction = _eraserConditionLineAction;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.CommandType = FutureCommandType.Load;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            //Register CancelConditionLineStatus
            arg.CommandType = FutureCommandType.Register;
            arg.EventType = EventTypes.CancelConditionLineStauts;
            arg.EventAction = _cancelConditionLineStatusAction;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.CommandType = FutureCommandType.Load;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            //Register ClearAllConditionLines
            arg.CommandType = FutureCommandType.Register;
            arg.EventType = EventTypes.ClearAllConditionLines;
            arg.EventAction = _clearAllConditionLinesAction;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.CommandType = FutureCommandType.Load;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            // Records that the handlers are attached; UnRegisterEvent clears it again.
            IsRegisteredEvent = true;
        }

        /// <summary>
        /// Mirrors RegisterEvent with CancelEvent for the same five event types and the same
        /// delegate fields. There is no Load step.
        /// </summary>
        public override void UnRegisterEvent()
        {
            ConsoleCommands.notify_reloadconditionline_command.command_binding.Executed -= NotifyReloadConditionLine;


            FutureHelperCommandArg arg = new FutureHelperCommandArg()
            {
                CommandType = FutureCommandType.CancelEvent,
                EventType = EventTypes.LoadConditionLine,
                EventAction = _loadConditionAction
            };
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.EventType = EventTypes.AddDrawingConditionLine;
            arg.EventAction = _addDrawingConditionAction;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.EventType = EventTypes.EraserConditionLine;
            arg.EventAction = _eraserConditionLineAction;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.EventType = EventTypes.CancelConditionLineStauts;
            arg.EventAction = _cancelConditionLineStatusAction;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            arg.EventType = EventTypes.ClearAllConditionLines;
            arg.EventAction = _clearAllConditionLinesAction;
            ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);

            IsRegisteredEvent = false;
        }

        /// <summary>
        /// Builds a two-item menu, modify and delete. Both items act on MenuLine and do nothing
        /// when it is null.
        /// </summary>
        private void InitContextMenu()
        {
            contextMenu = new ContextMenu();
            MenuItem motifyItem = new MenuItem();
            motifyItem.Header = "修改条件单";
            motifyItem.Click += MotifyItem_Click;
            contextMenu.Items.Add(motifyItem);
            MenuItem deleteItem = new MenuItem();
            deleteItem.Header = "删除";
            deleteItem.Click += DeleteItem_Click;
            contextMenu.Items.Add(deleteItem);
        }

        /// <summary>
        ///  Refresh Condition Line Hide properties
        /// </summary>
        public void SetHideContent()
        {
            // The tip is shown only when all four conditions hold: the hide flag is set,
            // conditions are enabled in FlightCache, the chart is visible and the security is not
            // forbidden. In every other case it is hidden.
            if (DrawLineTools_instance.instance.HideConditionLine && FlightCache.EnableCondition &&
                _controler.ChartVisible && FutureHelper.IsForbidQuamevikOrder(security, false) == false)  //If hide condition line
                _controler.ShowVisibleTip("条件单线", true);
            else
                _controler.ShowVisibleTip("条件单线", false);
        }

        /// <summary>
        /// Handler for the reload command; it simply re-requests the line information.
        /// </summary>
        private void NotifyReloadConditionLine(object sender, ExecutedRoutedEventArgs e)
        {
            RequestLineInfo();
        }

        /// <summary>
        /// Does nothing while the chart is hidden. The tip is refreshed before anything else.
        /// </summary>
        public override void RequestLineInfo()
        {
            if (Controler.ChartVisible == false)
                return;
            SetHideContent();
            if (Security.IsNullOrBad(security) == false &&
                FutureHelper.IsForbidQuamevikOrder(security, false) == false)
            {
                // While lines are hidden, the manager removes the current lines instead of asking
                // for new ones.
                if (DrawLineTools_instance.instance.HideConditionLine)
                {
                    ClearLines();
                    return;
                }

                //刷新条件单线
                Weldalio.Sdk.FutureHelperCommandArg arg = new Weldalio.Sdk.FutureHelperCommandArg()
                {
                    CommandType = Weldalio.Sdk.FutureCommandType.Request,
                    MessageType = Weldalio.Sdk.CommandMessageType.RequestFuturesConditionOrder,
                    MessageArg = new object[]
                    {
                        security.Market.ToString(),
                        security.Code.ToString()
                    }
                };
                // Requests the condition orders for the current security's market and code, both
                // sent as strings.
                Weldalio.Sdk.ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Proceeds only when the chart is visible, the security is usable and neither
        /// IsForbidQuamevikOrder overload flags it.
        /// </summary>
        public void ReceiveConditionInfo(object conditionOrders)
        {
            if (!(!_controler.ChartVisible || FutureHelper.IsForbidQuamevikOrder(security, false) ||
                  Security.IsNullOrBad(security) ||
                  FutureHelper.IsForbidQuamevikOrder(security, out Security convertSecurity)))
            {
                // A payload that is not a List<FuturesConditionOrder> is dropped without any
                // message.
                if (!(conditionOrders is List<FuturesConditionOrder> conditions))
                    return;
                LoadLines(conditions);
            }
        }

        public void DrawConditionNewLine(object lineInfo)
        {
            // The main window gets focus only when the controller accepted the new line.
            if (_controler.ChartVisible && !FutureHelper.IsForbidQuamevikOrder(security, false) &&
                _controler.DrawNewLine(BusLineType.ConditionLine, lineInfo))
            {
                Application.Current.MainWindow.Focus();
            }
        }

        public void UserConditionEraser(object lineType)
        {
            // Focuses the main window and hands erasing of condition lines to the controller,
            // unless the chart is hidden or the security is forbidden.
            if (_controler.ChartVisible && !FutureHelper.IsForbidQuamevikOrder(security, false))
            {
                Application.Current.MainWindow.Focus();
                _controler.UserEraser(BusLineType.ConditionLine);
            }
        }

        public void CancelConditionLineStatus(object obj)
        {
            // Ignores its argument and resets the controller's status.
            _controler.ClearStatus();
        }
        #region LoadLines
        /// <summary>
        /// Load ConditionLine Infomation
        /// </summary>
        /// <param name="conditionOrders">List of ConditionLine</param>
        /// <returns></returns>
        public bool LoadLines(List<FuturesConditionOrder> conditionOrders)
        {
            // When lines are hidden, this clears them and returns false without reading the list.
            if (DrawLineTools_instance.instance.HideConditionLine)
            {
                ClearLines();
                return false;
            }
            // Reconciles the canvas with the incoming list, and the list is changed in place.
            // Lines being drawn are left alone. Idle lines are removed. A moving line keeps its
            // place when an incoming order has the same ConditionID, and that order is taken out
            // of the list so it is not drawn twice. Example: the canvas holds idle A, moving B
            // with ID "7" and drawing C, and the list holds 7 and 8. A is removed, B and C stay,
            // and only 8 is drawn.
            List<BusBaseLine> removeList = new List<BusBaseLine>();
            foreach (BusBaseLine tmpLine in _controler.BusLineList)
            {
                if (tmpLine is ConditionLine condition)
                {
                    if (tmpLine.IsDrawing == false)
                    {
                        if (tmpLine.IsMoving)
                        {
                            FuturesConditionOrder con = condition.ConditionOrder;
                            List<FuturesConditionOrder> orders = new List<FuturesConditionOrder>();
                            foreach (FuturesConditionOrder order in conditionOrders)
                            {
                                // A moving line with an empty ConditionID never matches, so it is
                                // removed.
                                if (!string.IsNullOrEmpty(con.ConditionID) && con.ConditionID == order.ConditionID)
                                {
                                    orders.Add(order);
                                }
                            }
                            if (orders.Count > 0)
                            {
                                foreach (FuturesConditionOrder list in orders)
                                    conditionOrders.Remove(list);
                            }
                            else
                                removeList.Add(tmpLine);
                        }
                        else
                            removeList.Add(tmpLine);
                    }
                }
            }
            // Removal waits until the loop over BusLineList has finished.
            removeList.ForEach((o) => { RemoveLineFromCanvas(o); });

            // Counts only the lines actually drawn; this count decides the return value.
            int resultCount = 0;
            foreach (FuturesConditionOrder condition in conditionOrders)
            {

                // For a code containing "9999", orders are compared with the code of the security
                // returned by GetMainSecurity. Any other code must match exactly. Orders for other
                // codes are skipped.
                if (security.Code.ToString().Contains("9999"))   //主力合约
                {
                    Security mainSecurity = MainContractClass.Getinstance().GetMainSecurity(security);
                    if (condition.Code.Equals(mainSecurity.Code.ToString()) == false)
                    {
                        continue;
                    }
                }
                else if (condition.Code.Equals(security.Code.ToString()) == false)
                {
                    continue;
                }

                // A negative Y from the controller means the price cannot be placed, so no line is
                // drawn for it.
                double lineY = _controler.GetCurMouseYbyValue(Convert.ToDouble(condition.ConditionPrice));

                if (lineY >= 0)    //Draw Condition Line
                {
                    ConditionLine newConditionLine = new ConditionLine(this);
                    newConditionLine.Init(condition);
                    AddLineToCanvas(newConditionLine);
                    newConditionLine.ShowLine(true, _controler.PlotArea, lineY);
                    resultCount++;
                }
            }
            // True only when at least one line was added.
            return resultCount > 0;
        }
        #endregion

        public override bool DrawNewLine(object lineInfo)
        {
            // Drawing a new line turns hiding off, so the new line is visible.
            if (DrawLineTools_instance.instance.HideConditionLine)
            {
                DrawLineTools_instance.instance.HideConditionLine = false;
            }
            if (lineInfo is FuturesConditionOrder == false)
            {
                return false;
            }
            // Works on a DeepCopy, so the code and market written below land on the copy, not on
            // the caller's order.
            FuturesConditionOrder newCondition = (lineInfo as FuturesConditionOrder).DeepCopy();
            if (security.Code.ToString().Contains("9999"))   //主力合约
            {
                Security mainSecurity = MainContractClass.Getinstance().GetMainSecurity(security);
                newCondition.Code = mainSecurity.Code.ToString();
                newCondition.Market = mainSecurity.Market.ToString();
            }
            else
            {
                newCondition.Code = security.Code.ToString();
                newCondition.Market = security.Market.ToString();
            }
            Canvas canvas = _controler.canvas;
            Point mouse = Mouse.GetPosition(canvas);
            // A NaN value at the mouse Y shows a tip at the cursor and aborts with false before
            // any line is created.
            double value = _controler.GetValuebyMouseY(mouse.Y);
            if (double.IsNaN(value))
            {
                Weldalio.Sdk.TippBox.Show("", "当前时间不允许进行画线下单操作", canvas, System.Windows.Controls.Primitives.PlacementMode.Top, mouse.Y, mouse.X, 2);
                return false;
            }
            ConditionLine conditionLine = new ConditionLine(this);
            conditionLine.Init(newCondition);
            // Marked as drawing, which makes LoadLines and ClearLines leave it in place while it
            // is being placed, unless lines are hidden.
            conditionLine.IsDrawing = true;

            // The price comes from the mouse Y. The price type is read from the line after Init.
            newCondition.ConditionPrice = value.ToString();
            newCondition.ConditionType = conditionLine.GetPricetype();
            AddLineToCanvas(conditionLine);
            conditionLine.ShowLine(false, _controler.PlotArea, mouse.Y);
            // A line that starts outside the plot area is added but collapsed.
            if (!_controler.PlotArea.Contains(mouse))
            {
                conditionLine.SetLineVisibility(Visibility.Collapsed);
            }
            // Sends the button state that matches the order's offset flag and direction.
            SetButtonStatus(GetButtonStatusType(newCondition));
            return true;
        }

        private void ClearAllConditionLineAction(object obj)
        {
            // Hands clearing of all condition lines and their status to the controller.
            _controler.ClearBussinessLineAndStatus(BusLineType.ConditionLine);
        }

        public override void ClearLines()
        {
            // Collects first and removes afterwards. Only idle lines are removed, unless lines are
            // hidden, in which case drawing and moving lines are removed too.
            List<BusBaseLine> removeLst = new List<BusBaseLine>();
            foreach (BusBaseLine line in _controler.BusLineList)
            {
                if (line is ConditionLine)
                {
                    if ((line.IsDrawing == false && line.IsMoving == false) || DrawLineTools_instance.instance.HideConditionLine)
                    {
                        removeLst.Add(line);
                    }
                }
            }
            foreach (BusBaseLine line in removeLst)
            {
                RemoveLineFromCanvas(line);
            }
        }



        /// <summary>
        /// Called by on ConditionLine Button Confirm
        /// </summary>
        public override void DrawingLineComplete()
        {
            // Resets the order buttons once a drawn line is confirmed.
            SetButtonStatus(ConditionButtonStatusType.Clear);
        }

        /// <summary>
        /// Maps the offset flag and direction to a button state. OffsetFlag 1 with direction 1
        /// gives Bid, and with any other direction gives Ask. Any other OffsetFlag with direction 1
        /// gives CloseShort, otherwise CloseLong. Example: OffsetFlag 0 and direction 2 give
        /// CloseLong.
        /// </summary>
        private ConditionButtonStatusType GetButtonStatusType(FuturesConditionOrder condition)
        {
            if (condition.OffsetFlag == 1)
            {
                if (condition.direction != 1)
                {
                    return ConditionButtonStatusType.Ask;
                }
                return ConditionButtonStatusType.Bid;
            }
            if (condition.direction != 1)
            {
                return ConditionButtonStatusType.CloseLong;
            }
            return ConditionButtonStatusType.CloseShort;
        }

        /// <summary>
        /// The status is sent as its integer value, written as a string.
        /// </summary>
        public static void SetButtonStatus(ConditionButtonStatusType statusType)
        {
            ConsoleCommands.future_helper_command.command.Execute(
                new FutureHelperCommandArg()
                {
                    CommandType = FutureCommandType.Request,
                    MessageType = CommandMessageType.ConditionButtonStatusChanged,
                    MessageArg = new string[]
                    {
                        ((int) statusType).ToString()
                    }
                }, Application.Current.MainWindow);
        }

        public override List<BusBaseLine> GetBusLines()
        {
            // Returns a new list, so callers can iterate it while lines are added or removed.
            return _controler.BusLineList.Where(line => line is ConditionLine).ToList();
        }

        #region MenuItem

        private void MotifyItem_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when the menu was opened without a line.
            if (MenuLine == null)
            {
                return;
            }
            // Opens the modify dialog with the line's order converted by ToFlightString.
            ConsoleCommands.future_helper_command.command.Execute(
                new FutureHelperCommandArg()
                {
                    CommandType = FutureCommandType.Request,
                    MessageType = CommandMessageType.ConditionsMotifyDialog,
                    MessageArg = new object[] { (MenuLine as ConditionLine).ConditionOrder.ToFlightString() }
                }, Application.Current.MainWindow);
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (MenuLine == null)
            {
                return;
            }
            // Takes the line off the controller first, then asks it to delete its data.
            _controler.RemoveLine(MenuLine);
            MenuLine.OperateData(DataOperateTypes.Delete);
        }
        #endregion

        #region Latest

        /// <summary>
        /// Captures the security before awaiting. When the security changed during the request,
        /// this call does not subscribe and leaves that to the newer call.
        /// </summary>
        private async System.Threading.Tasks.Task RequestData()
        {
            Security requested = security;
            await RequestLatest();
            // A security switched during the request is left to its own request.
            if (!requested.Equals(security)) return;
            Subscribe();
        }
        /// <summary>
        /// The one field set shared by the request, the reply parsing and the subscription.
        /// </summary>
        HashSet<QuoteField> reqFields = new HashSet<QuoteField>() { QuoteFields.latest };
        /// <summary>
        /// Request Latest 
        /// </summary>
        private async System.Threading.Tasks.Task RequestLatest()
        {
            // Works on a copy of market and code. The checks after each await compare it with
            // security to drop stale replies.
            Security tempSecu = new Security(security.Market, security.Code);
            var data = await NewProtocol.DataCenter
                .RequestRealtimeV2(tempSecu, reqFields);
            // The reply is parsed before data.Reset is called.
            var records = new RealtimeReplyData(data, reqFields);
            data.Reset();

            if (!tempSecu.Equals(security)) return;
            if (records.data.Count <= 0)
                return;

            // A reply without an entry for this security leaves lastest unchanged.
            if (!records.data.ContainsKey(tempSecu))
                return;
            var item = records.data[tempSecu];

            // The price falls back step by step: latest, then prev_close, then the close of the
            // most recent daily candle, and finally 0.
            lastest = double.NaN;
            double val = double.NaN;

            if (item.ContainsKey(QuoteFields.latest) && !item[QuoteFields.latest].IsBad())
                val = item[QuoteFields.latest].ValueAsDouble();
            if (double.IsNaN(val) && item.ContainsKey(QuoteFields.prev_close) && !item[QuoteFields.prev_close].IsBad())
                val = item[QuoteFields.prev_close].ValueAsDouble(); 

            if (!double.IsNaN(val))
                lastest = val;

            // 最新价没有时，尝试请求最新的一根价格，取其收盘价
            if (double.IsNaN(lastest))
            {
                // Asks for a single daily candle with before-right adjustment and only the close
                // field.
                RightArgs rightArgs = new RightArgs()
                    { Status = RightStatus.BeforeRight, IsVolumeExclude = false };
                var candlesFields = new List<Field> { QuoteFields.close };

                var dayCandleData = await NewProtocol.DataCenter
                    .RequestCandleV2(tempSecu, Periods.day, 1, "0", candlesFields.ConverListFiled(),
                        rightArgs);
                var dayCandles = new CandleReplyDataV2(dayCandleData, Periods.day);

                // Gives up when the reply names a different security or the current security
                // changed during the await.
                if (Security.IsNullOrBad(dayCandles.RequestSecurity) == false
                    && dayCandles.RequestSecurity != tempSecu
                    || tempSecu != security)
                {
                    return;
                }

                if (dayCandles.data.Count > 0)
                {
                    // Takes the close of the last candle in the reply.
                    var tmpitem = dayCandles.data[dayCandles.data.Count - 1];
                    if (tmpitem.ContainsKey(QuoteFields.close) && !tmpitem[QuoteFields.close].IsBad())
                    {
                        lastest = tmpitem[QuoteFields.close].ValueAsDouble();
                    }
                }
            }
            // Without any price, lastest becomes 0, never NaN.
            if (double.IsNaN(lastest)) lastest = 0;

            // Lines being moved or drawn are updated at the current mouse Y. This runs on the
            // dispatcher because Mouse and the canvas are WPF objects, and happens only while the
            // pointer is inside the plot area.
            foreach (BusBaseLine tmpLine in _controler.BusLineList)
            {
                if (tmpLine is ConditionLine conditionLine)
                {
                    if (tmpLine.IsMoving || tmpLine.IsDrawing)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var point = Mouse.GetPosition(_controler.canvas);
                            if (_controler.PlotArea.Contains(point))
                            {
                                conditionLine.UpdateConditionLine(_controler.PlotArea, point.Y);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Holds the active push jobs so UnSubscribe can stop them.
        /// </summary>
        List<DataPushJob> push_jobs = new List<DataPushJob>();
        private void Subscribe()
        {
            // Unsubscribing first leaves at most one set of jobs for the current security.
            UnSubscribe();
            IEnumerable<DataPushJob> jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security> { security }, reqFields);
            foreach (DataPushJob job in jobs)
            {
                job.Pushed += SubscribtorPushed;
            }
            push_jobs.AddRange(jobs);
        }

        public override void UnSubscribe()
        {
            // Stops every held job and empties the list, so a later Subscribe starts with no jobs.
            push_jobs.Stop();
            push_jobs.Clear();
        }

        private void SubscribtorPushed(DataPushJob push_job, DataResponse response)
        {
            // Pushes that do not change the current security are ignored.
            if (!((response as DataResponseV2).AsPushChanged().ContainsKey(security))) return;
            Dictionary<Field, object> item = new GenericSubscribePushData(response as DataResponseV2, reqFields).find_data_by_security(security);
           
            if (item == null)
                return;

            // A push without a valid latest keeps the previous value.
            if (item.ContainsKey(QuoteFields.latest) && !item[QuoteFields.latest].IsBad())
            {
                lastest = item[QuoteFields.latest].ValueAsDouble();
            }
           

            // BusLineList is copied on the dispatcher thread and the copy is iterated. Each line
            // in motion is then updated on the dispatcher, as in RequestLatest.
            foreach (BusBaseLine tmpLine in Application.Current.Dispatcher.Invoke(() => _controler.BusLineList.ToList()))
            {
                if (tmpLine is ConditionLine conditionLine)
                {
                    if (tmpLine.IsMoving || tmpLine.IsDrawing)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var point = Mouse.GetPosition(_controler.canvas);
                            if (_controler.PlotArea.Contains(point))
                            {
                                conditionLine.UpdateConditionLine(_controler.PlotArea, point.Y);
                            }
                        });
                    }
                }
            }

        }
        #endregion

    }
}
