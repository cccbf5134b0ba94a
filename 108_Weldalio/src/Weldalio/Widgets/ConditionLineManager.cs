/*
 * Keeps a latest price for the current security and builds, moves and removes ConditionLine
 * objects on the chart mask from FuturesConditionOrder data. Setting security cancels the old push
 * subscription and bumps requestVersion. RequestData then fetches a snapshot price, falling back
 * to the last daily close, and subscribes to pushes only if no newer security was set meanwhile.
 * The snapshot and each push refresh lastest and move any line being drawn or moved to the mouse Y
 * on the UI thread. LoadLines rebuilds lines from orders, DrawingLineComplete commits drawn lines,
 * and the context menu sends a modify command or deletes a line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes;
using Weldalio.Core.DataModel;
using Weldalio.Widgets;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public enum BusLineType
    {
        Default,
        ConditionLine
    }
    /// <summary>
    /// The integer value of each member is what SetButtonStatus sends, so the declared order sets
    /// the codes: Clear is 0 and CloseShort is 4.
    /// </summary>
    public enum ConditionButtonStatusType
    {
        Clear,
        Bid,
        Ask,
        CloseLong,
        CloseShort    
    }
    public class ConditionLineManager : BusLineBaseManager
    {
        /// <summary>
        /// Jobs returned by Subscribe are kept here so UnSubscribe can stop them and empty the
        /// list.
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// Each security assignment increments this. RequestData captures it before awaiting and
        /// compares it afterwards to drop a stale completion.
        /// </summary>
        private int requestVersion = 0;
        /// <summary>
        /// RequestLatest sets this to 0 when neither a snapshot nor a daily close gives a price. A
        /// push that yields no price leaves the previous value in place.
        /// </summary>
        public double lastest = 0;

        public override Weldalio.Core.Security security
        {
            get
            {
                return _security;
            }
            // The order matters. Pushes for the old contract stop first, then the version bump
            // stops any pending RequestData from subscribing. A null, bad or forbidden value
            // returns early and leaves no subscription at all.
            set
            {
                _security = value;
                UnSubscribe(); //取消原合约的实时数据订阅
                requestVersion++;
                // The security property already returns the new value here because _security was
                // assigned above.
                if (Security.IsNullOrBad(value) || FutureHelper.IsForbidQuamevikOrder(security, false))
                {
                    return;
                }
                RequestData();
            }
        }
        public override bool IsAllowMove 
        {
            get
            {
                // Lines can be dragged only while the shared LockContitionLine flag is false.
                return !DrawLineTools_instance.instance.LockContitionLine;
            }        
        }
        /// <summary>
        /// Both the snapshot request and the subscription ask for the latest field only.
        /// </summary>
        HashSet<QuoteField> reqFields = new HashSet<QuoteField>() { QuoteFields.latest };
      
        public ConditionLineManager(ChartQuamevikPosMask chartQuamevikPosMask) : base(chartQuamevikPosMask)
        {
            // The drawing cursor is built from the bytes of the embedded pen resource.
            MemoryStream ms = new MemoryStream(Resource.pen);
            DrawCursor = new Cursor(ms);
            InitContextMenu();
        }
        /// <summary>
        /// Example: security set to A gives version 1, then to B before A's request returns gives
        /// version 2. A's continuation sees 1 != 2 and skips Subscribe, so only B ends up
        /// subscribed.
        /// </summary>
        private async void RequestData()
        {
            int version = requestVersion;
            await RequestLatest();
            if (version != requestVersion)
            {
                return;
            }
            Subscribe();
        }
        private async Task RequestLatest()
        {
            // A copy of market and code taken at call time, compared with security after each
            // await to detect a contract change.
            var tempSecu = new Security(security.Market, security.Code);
   
            var datav2 = await NewProtocol.DataCenter.RequestRealtimeV2(tempSecu, reqFields);
            var rpl = new RealtimeReplyData(datav2, reqFields);
            // Reset is called only after RealtimeReplyData has been constructed from the response.
            datav2.Reset();

            // If security changed during the await, the reply belongs to another contract and
            // lastest is not touched.
            if (!tempSecu.Equals(security))
            {
                return;
            }
            if (rpl.data.Count <= 0)
            {
                return;
            }
            if (!rpl.data.ContainsKey(tempSecu))
            {
                return;
            }
            var map = rpl.data[tempSecu];
            // NaN marks "no price yet" for the fallback chain: snapshot latest, then the last
            // daily close, then 0.
            lastest = double.NaN;
            if (map.ContainsKey(QuoteFields.latest) && !map[QuoteFields.latest].IsBad())
            {
                lastest = map[QuoteFields.latest].ValueAsDouble();
            }

            if (double.IsNaN(lastest))
            {
                #region fail back request day history data for close.
                // The fallback asks for a single daily candle with forward rights and only the
                // close field. The close of the last returned row is used.
                var arg = new RightArgs
                {
                    Status = RightStatus.RIGHT_FORWARD,
                    IsVolumeExclude = false,
                };
                var fields = new List<Field>() { QuoteFields.close }; 
                var rsp = await NewProtocol.DataCenter.RequestCandleV2(tempSecu, Periods.day, 1, "0", fields.ConverListFiled(), arg );
                CandleReplyDataV2 candle = new CandleReplyDataV2(rsp,  Periods.day,null);

                // The reply is discarded if it names a different security, or if the chart
                // security changed during the second await.
                if (!Security.IsNullOrBad(candle.RequestSecurity) && candle.RequestSecurity != tempSecu)
                {
                    return;
                }

                if (tempSecu != security)
                {
                    return;
                }
                if (candle.data.Count > 0)
                {
                    Dictionary<Field, FieldValue> row = candle.data[candle.data.Count - 1];
                    if (row.ContainsKey(QuoteFields.close) && !row[QuoteFields.close].IsBad())
                    {
                        lastest = row[QuoteFields.close].ValueAsDouble();
                    }
                }
                #endregion
            }

            // lastest always leaves this method as a number, never NaN.
            if (double.IsNaN(lastest))
            {
                lastest = 0.0;
            }
            // After a price refresh, each condition line that is drawing or moving is repositioned
            // to the current mouse Y. The work runs through Dispatcher.Invoke because it reads the
            // mouse and the canvas. A mouse outside the plot area leaves the line unchanged.
            foreach(BusBaseLine line in quamevikPosMask.BusLineList)
            {
                if (line is ConditionLine)
                {
                    if (line.IsMoving || line.IsDrawing)
                    {
                        Application.Current.Dispatcher.Invoke(
                            () =>
                            {
                                ConditionLine cdlLine = line as ConditionLine;
                                ChartCanvas canvas = (quamevikPosMask.LinkChartGroup.get_main_chart as Chart).canvas;
                                Point point = Mouse.GetPosition(quamevikPosMask);
                                if (!canvas.plot_area.Contains(point))
                                {
                                    return;
                                }
                                cdlLine.UpdateConditionLine(canvas.plot_area, point.Y);
                            }
                        
                            );
                    }
                }
            }
        }
        private void Subscribe()
        {
            // A handler is attached to every returned job before the jobs are stored for
            // UnSubscribe.
            var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security> { security }, reqFields);
            foreach (var job in jobs)
                job.Pushed += SubscribtorPushed;
            push_jobs.AddRange(jobs);
        }

        public override void UnSubscribe()
        {
            push_jobs.Stop();
            push_jobs.Clear();
        }
        private void SubscribtorPushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Pushes that carry no change for the current security are ignored, including late
            // pushes for a contract that was already replaced.
            if(!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(security))
            {
                return;
            }
            var map = new GenericSubscribePushData(rsp_v2 as DataResponseV2, reqFields).find_data_by_security(security);
            if (map == null) return;
            // prev_close is used only when latest is missing or bad. If both are unusable, lastest
            // keeps its old value.
            double _latest = double.NaN;
            if (map.ContainsKey(QuoteFields.latest) && !map[QuoteFields.latest].IsBad())
            {
                _latest = map[QuoteFields.latest].ValueAsDouble();
            }
            if (double.IsNaN(_latest) && map.ContainsKey(QuoteFields.prev_close) && !map[QuoteFields.prev_close].IsBad())
            {
                _latest = map[QuoteFields.prev_close].ValueAsDouble();
            }
            if (!double.IsNaN(_latest))
            {
                lastest = _latest;
            }
            // The line list is read and copied through the dispatcher, and each repositioning is
            // dispatched separately.
            foreach (BusBaseLine line in Application.Current.Dispatcher.Invoke(() => quamevikPosMask.BusLineList.ToList()))
            {
                if (line is ConditionLine)
                {
                    if (line.IsMoving || line.IsDrawing)
                    {
                        Application.Current.Dispatcher.Invoke(
                            () =>
                            {
                                ConditionLine cdlLine = line as ConditionLine;
                                ChartCanvas canvas = (quamevikPosMask.LinkChartGroup.get_main_chart as Chart).canvas;
                                Point point = Mouse.GetPosition(quamevikPosMask);
                                if (!canvas.plot_area.Contains(point))
                                {
                                    return;
                                }
                                cdlLine.UpdateConditionLine(canvas.plot_area, point.Y);
                            }

                            );
                    }
                }
            }
        }
        /// <summary>
        /// Both menu items act on MenuLine and do nothing when it is null.
        /// </summary>
        private void InitContextMenu()
        {
            contextMenu = new ContextMenu();
            MenuItem motify = new MenuItem();
            motify.Header = "修改条件单";
            motify.Click += new RoutedEventHandler(MotifyItem_Click);
            contextMenu.Items.Add(motify);

            MenuItem deleItem = new MenuItem();
            deleItem.Header = "删除";
            deleItem.Click += new RoutedEventHandler(DeleteItem_Click);
            contextMenu.Items.Add(deleItem);
        }
        /// <summary>
        /// lineInfos may be one order or a list of orders. With IsDrawNewLine set, a new line is
        /// started at the mouse price and condition lines are unhidden. Otherwise the lines are
        /// rebuilt from saved orders. Returns true only if at least one line was added.
        /// </summary>
        public override bool LoadLines(object lineInfos, bool IsDrawNewLine)
        {
           
            //不同步画线委托标识位
            //需要独立画条件单的地方需要绕开
            if (IsDrawNewLine)
            {
                if (DrawLineTools_instance.instance.HideConditionLine)
                {
                    DrawLineTools_instance.instance.HideConditionLine = false;
                }
            }
            else
            {
                // While condition lines are hidden, a plain reload removes every condition line
                // and adds none.
                if (DrawLineTools_instance.instance.HideConditionLine)
                {
                    ClearLines();
                    return false;
                }
            }
         
            // Any other argument type, or null, is rejected without touching existing lines.
            if (lineInfos == null || !(lineInfos is FuturesConditionOrder) && !(lineInfos is List<FuturesConditionOrder>))
            {
                return false;
            }
            List<FuturesConditionOrder> tempLst = new List<FuturesConditionOrder>();
            if (lineInfos is FuturesConditionOrder)
            {
                tempLst.Add(lineInfos as FuturesConditionOrder);
            }
            else
            {
                // The caller's own list is used here, so matching orders removed below are removed
                // from that list too.
                tempLst = lineInfos as List<FuturesConditionOrder>;
            }

            if (!IsDrawNewLine)
            {
                List<BusBaseLine> removeLines = new List<BusBaseLine>();
                //先处理存在的单子  区分是否是修改状态  如果是修改则不移除这个单子
                foreach (BusBaseLine line in quamevikPosMask.BusLineList)
                {
                    if (line is ConditionLine)
                    {
                        //影藏条件单
                        if (DrawLineTools_instance.instance.HideConditionLine)
                        {
                            removeLines.Add(line);
                            continue;
                        }

                        if (line.IsDrawing)
                        {
                            continue;
                        }

                        // A line being moved survives only if an input order has the same
                        // non-empty ConditionID. Example: a moving line with ID "7" and input
                        // containing "7" keeps the line and drops that order, so no duplicate line
                        // is created. An unmatched moving line is removed.
                        if (line.IsMoving)
                        {
                            FuturesConditionOrder condition = (line as ConditionLine).ConditionOrder;
                            List<FuturesConditionOrder> matchCondition = new List<FuturesConditionOrder>();
                            foreach (FuturesConditionOrder con in tempLst)
                            {
                                if (!string.IsNullOrEmpty(condition.ConditionID) && condition.ConditionID == con.ConditionID)
                                {
                                    matchCondition.Add(con);
                                }
                            }
                            if (matchCondition.Count > 0)
                            {
                                foreach (FuturesConditionOrder con in matchCondition)
                                {
                                    tempLst.Remove(con);
                                }
                                continue;
                            }
                            removeLines.Add(line);
                            continue;
                        }

                        removeLines.Add(line);
                    }
                }
                foreach (BusBaseLine line in removeLines)
                {
                    RemoveFromMask(line,quamevikPosMask);
                }

            }

            int count = 0;
            foreach (FuturesConditionOrder con in tempLst)
            {
                // When the chart code contains "9999", orders are compared with the code returned
                // by GetMainSecurity. Otherwise they are compared with the chart's own code.
                // Orders that don't match are skipped.
                if (security.Code.ToString().Contains("9999"))
                {

                    Security mainSecurity = MainContractClass.Getinstance().GetMainSecurity(security);

                    if (!con.Code.Equals(mainSecurity.Code.ToString()))
                    {
                        continue;
                    }
                }
                else
                {
                    if (!con.Code.Equals(security.Code.ToString()))
                    {
                        continue;
                    }
                }

                ChartCanvas canvas = (quamevikPosMask.LinkChartGroup.get_main_chart as Chart).canvas;
                if (IsDrawNewLine)
                {
                    Point point=Mouse.GetPosition(quamevikPosMask);
                    // The price comes from the mouse Y. A NaN price shows a tip and returns false
                    // immediately, adding no line.
                    double curPrice = quamevikPosMask.GetValuebyMouseY(canvas, point.Y);
                    if (double.IsNaN(curPrice))
                    {
                        TippBox.Show("", "当前时间不允许进行画线下单操作", quamevikPosMask, System.Windows.Controls.Primitives.PlacementMode.Top, point.Y,point.X, 2);
                        return false;
                    }
                   
                    ConditionLine conditionLine = new ConditionLine(this);
                    conditionLine.Init(con, quamevikPosMask);
                    conditionLine.IsDrawing = true;
                    // The order's price and type are overwritten from the mouse position and the
                    // new line. The order button status is then set from its offset and direction.
                    con.ConditionPrice = curPrice.ToString();
                    con.ConditionType = conditionLine.GetPricetype();
                    conditionLine.SetVisibilityType(false, canvas.plot_area,point.Y);
                    AddToMask(conditionLine, quamevikPosMask);
                    SetButtonStatus(GetButtonStatusType(con));
                    count++;
                }
                else
                {
                    // A saved order's price string is converted to a Y position. A negative Y is
                    // treated as off-chart and the order is skipped.
                    double yMouse = quamevikPosMask.GetCurMouseYbyValue(canvas,Convert.ToDouble(con.ConditionPrice));
                    if (yMouse >= 0)
                    {
                        ConditionLine conditionLine = new ConditionLine(this);
                        conditionLine.Init(con, quamevikPosMask);
                        conditionLine.SetVisibilityType(true, canvas.plot_area,yMouse);
                        AddToMask(conditionLine, quamevikPosMask);
                        count++;
                    }
                }

            
            }
            return count>0;
        }
        public override void ClearLines()
        {
            List<BusBaseLine> removeLines = new List<BusBaseLine>();
            foreach (BusBaseLine line in quamevikPosMask.BusLineList)
            {
                if (line is ConditionLine)
                {
                   // Lines that are drawing or moving are kept unless condition lines are hidden;
                   // in that case every condition line is removed.
                   if(!line.IsDrawing &&  !line.IsMoving ||DrawLineTools_instance.instance.HideConditionLine)
                   {
                       removeLines.Add(line);
                   }
                }
            }
            foreach (BusBaseLine line in removeLines)
            {
                RemoveFromMask(line, quamevikPosMask);
            }
        }
        /// <summary>
        /// Each drawing line is committed with OperateData(Add), after IsDrawing is cleared. The
        /// first failure returns false, and any later drawing lines keep IsDrawing set.
        /// </summary>
        public override async Task<bool> DrawingLineComplete()
        {
            SetButtonStatus(ConditionButtonStatusType.Clear);
            foreach (BusBaseLine line in quamevikPosMask.BusLineList)
            {
                if (line is ConditionLine)
                {
                    if (line.IsDrawing)
                    {
                        line.IsDrawing = false;
                        if (!await line.OperateData(DataOperateTypes.Add))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Example: OffsetFlag 1 with direction 1 gives Bid, and any other direction gives Ask. Any
        /// other OffsetFlag with direction 1 gives CloseShort, otherwise CloseLong.
        /// </summary>
        private ConditionButtonStatusType GetButtonStatusType(FuturesConditionOrder condition)
        {
            if (condition.OffsetFlag == 1)
            {
                return condition.direction == 1 ? ConditionButtonStatusType.Bid : ConditionButtonStatusType.Ask;
            }
            else
            {
                return condition.direction == 1 ? ConditionButtonStatusType.CloseShort : ConditionButtonStatusType.CloseLong;
            }
        }

       /// <summary>
       /// Static, so it can be called without an instance. It sends the status as its integer
       /// string, for example "4" for CloseShort, through future_helper_command against the main
       /// window.
       /// </summary>
       public static void SetButtonStatus(ConditionButtonStatusType statusType)
       {
           var arg = new FutureHelperCommandArg
            {
                CommandType = FutureCommandType.QuickOrderLog,
                MessageType = CommandMessageType.SetConditionButtonStatus,
                MessageArg = new string[] { ((int)statusType).ToString() },
            };
           ((ConsoleCommand)ConsoleCommands.future_helper_command).command.Execute(arg, Application.Current.MainWindow);
       }

        /// <summary>
        /// The selected line's order is passed as its ToFlightString form with the
        /// SetMotifyCondition message.
        /// </summary>
        private async void MotifyItem_Click(object sender, RoutedEventArgs e)
        {
            if (MenuLine == null)
            {
                return;
            }
            var arg = new FutureHelperCommandArg
            {
                CommandType = FutureCommandType.QuickOrderLog,
                MessageType = CommandMessageType.SetMotifyCondition,
                MessageArg = new object[] { (MenuLine as ConditionLine).ConditionOrder.ToFlightString() },
            };
            ((ConsoleCommand)ConsoleCommands.future_helper_command).command.Execute(arg, Application.Current.MainWindow);
        }

        /// <summary>
        /// The line is removed from the mask before the delete operation runs, and the operation's
        /// result is not checked.
        /// </summary>
        private async void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (MenuLine == null)
            {
                return;
            }
            quamevikPosMask.RemoveLine(MenuLine);
            await MenuLine.OperateData(DataOperateTypes.Delete);
        }
    }
}
