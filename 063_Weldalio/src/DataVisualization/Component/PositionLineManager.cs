/*
 * Keeps the chart's position lines in step with the position list for the shown security.
 * RegisterEvent hooks PositionNotify and three chart settings. RequestLineInfo asks the order
 * service for positions, and ReceivePositionInfo later filters the reply down to the shown
 * contract (or its main contract) in _futurePositions. RefreshLines then matches existing
 * PositionLine objects on the controller against that list: it reuses and moves some, removes
 * others and adds missing ones, then sends the shown positions as an UpdatePosition message.
 * PushData refreshes Lastest and Settle and moves existing lines on each data push.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface.Rpc;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using Jalsavan.Sdk;
using Jalsavan.Sdk.Extension;

namespace Weldalio.DataVisualization.Component
{
    public class PositionLineManager : BusLineBaseManager
    {
        public override bool IsAllowMove =>  false;
        /// <summary>
        /// When EnableStop is true, this reads ContractInfo.ProductClass, so it relies on
        /// ContractInfo having been set by RefreshLines, which assigns it only when the variety
        /// code is found in VarietyInfos.
        /// </summary>
        public override bool IsAllowMouseOver => FlightCacheHelper.EnableStop  && AppService.ConfigAccessor.GetTradeSettingProperty<bool>(s => s.DragCostStop, ContractInfo.ProductClass);
        public Flight.Base.VarietyInfo ContractInfo { get; set; }
        /// <summary>
        /// Filled by ReceivePositionInfo and read by RefreshLines; emptied when a null list arrives
        /// or when the login state for the contract's account type is not Enable.
        /// </summary>
        List<FuturePosition> _futurePositions = new List<FuturePosition>();

        public double Lastest { get; set; }
        public double Settle { get; set; }
        public PositionLineManager(IBussinessLineControler lineControler) : base(lineControler)
        {
            this.IsCreateLineWhenMove = true;
        }
        public override void RegisterEvent()
        {
            // Unsubscribing first means repeated RegisterEvent calls never stack duplicate
            // handlers, so each notification triggers one refresh.
            UnRegisterEvent();
            AppService.GetService<IFutureOrderHelperService>().PositionNotify += this.ReceivePositionInfo;
            // A change to the cost-line setting, the axis flip or the position setting re-runs
            // RefreshLines through ConfigChangedEvent.
            AppService.ConfigAccessor.Subscribe<Flight.Base.ChartShowConfig, Flight.Base.CostLine>(s => s.CostLine, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<Flight.Base.ChartShowConfig, bool>(s => s.KLineAxisOverTurn, ConfigChangedEvent);
            AppService.ConfigAccessor.Subscribe<Flight.Base.ChartShowConfig, int>(s => s.KLinePositionSetting, ConfigChangedEvent);
        }
        public override void UnRegisterEvent()
        {
            AppService.GetService<IFutureOrderHelperService>().PositionNotify -= this.ReceivePositionInfo;
            AppService.ConfigAccessor.Unsubscribe<Flight.Base.ChartShowConfig, Flight.Base.CostLine>(s => s.CostLine, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<Flight.Base.ChartShowConfig, bool>(s => s.KLineAxisOverTurn, ConfigChangedEvent);
            AppService.ConfigAccessor.Unsubscribe<Flight.Base.ChartShowConfig, int>(s => s.KLinePositionSetting, ConfigChangedEvent);
        }
        public override void ClearLines()
        {
            // Matches are collected first so the enumeration over BusLineList finishes before
            // RemoveLineFromCanvas runs.
            var needRemoveLines = new List<BusBaseLine>();
            foreach (var line in this._controler.BusLineList)
            {
                if (line is PositionLine)
                    needRemoveLines.Add(line);
            }
            foreach (var line in needRemoveLines)
            {
                this.RemoveLineFromCanvas(line);
            }
        }
        public override bool DrawNewLine(object lineInfo)
        {
            // Position lines come only from position data in RefreshLines, so a drawn line is
            // never accepted here.
            return false;
        }
        public override void RequestLineInfo()
        {
            if (this._controler.ChartVisible == false)
                return;
            if (Security.IsNullOrBad(this.security))
                return;
            //正在竞价，闭市等情况下禁用浮水止损
            if (SecurityHelper.IsForbidQuamevikOrder(this.security, out Security ss))
                return;
            // The request uses ss, the security handed back by IsForbidQuamevikOrder's out
            // parameter. The reply arrives later through PositionNotify into ReceivePositionInfo.
            AppService.GetService<Weldalio.Interface.Rpc.IFutureOrderHelperService>().RequestPosition(ss.ToDto());
        }

        public override async void RefreshLines()
        {
            if (this._controler.ChartVisible == false)
                return;
            if (Security.IsNullOrBad(this.security))
                return;
            //正在竞价，闭市等情况下禁用浮水止损
            if (SecurityHelper.IsForbidQuamevikOrder(this.security, true, false, true, true))
                return;

            // For a code containing "9999", positions are looked up on the main security from
            // MainContractClass instead of the shown one.
            var queryContract = this._security; //查询合约
            //这里的如果是商品期货实际上为连续合约
            //如果是合约commodity_code = 9999
            if (this._security.Code.ToString().Contains("9999"))
                queryContract = MainContractClass.Getinstance().GetMainSecurity(this._security); //回到实际期货查浮水止损

            var cfuture = new Code_F(await Weldalio.Sdk.FutureHelper.GetQuamevikOrderCode(queryContract));
            // IsStockOption picks which login state applies; if that login is not Enable, the list
            // is emptied so that every line is removed below.
            if (cfuture.IsStockOption() == false && FlightCacheHelper.FuturesLoginState != Flight.Base.FlightState.Enable)
            {
                this._futurePositions.Clear();
            }
            if (cfuture.IsStockOption() && FlightCacheHelper.StockOptionLoginState != Flight.Base.FlightState.Enable)
            {
                this._futurePositions.Clear();
            }
            // With nothing to show or the cost line switched off, an empty UpdatePosition message
            // goes out at once; the rest still runs so existing lines get removed.
            if (this._futurePositions.Count == 0 || AppService.ConfigAccessor.Get<Flight.Base.ChartShowConfig>().CostLine.CostLineStatus == false)
                _controler.SendFuncMessage(BusLineType.StopLine, BusLineFuctionType.UpdatePosition, new List<FuturePosition>());

            var varietyCode = cfuture.GetVarietyCode();
            if (VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                this.ContractInfo = VarietyManager.VarietyInfos[varietyCode];

            // Working copy: each position matched to an existing drawable line is taken out, so
            // whatever remains after the loop needs a new line.
            var needAddPositions = new List<FuturePosition>(this._futurePositions);//需要添加的浮水止损
            if (AppService.ConfigAccessor.Get<Flight.Base.ChartShowConfig>().CostLine.CostLineStatus == false)
                needAddPositions.Clear();

            var showPositions = new List<FuturePosition>();
            var needRemoveLines = new List<BusBaseLine>();     //需要删除的止损线
            // Example: given lines for (A, long) and (A, short) and only an (A, long) position,
            // the first line is reloaded and moved, and the second is removed because nothing
            // matches its Code and PosSide. If several positions match one line, the last one
            // wins.
            foreach (var line in this._controler.BusLineList)
            {
                if (line is PositionLine)
                {
                    var curLine = line as PositionLine;
                    var posLine = curLine.PositionData;
                    FuturePosition bookPos = null;
                    foreach (var pos in needAddPositions)
                    {
                        if (posLine.Code == pos.Code && posLine.PosSide == pos.PosSide)
                            bookPos = pos;
                    }
                    if (bookPos == null) //不存在则需要先删掉
                    {
                        needRemoveLines.Add(line);
                        continue;
                    }
                    curLine.LoadData(bookPos);
                    // A negative Y is treated as not drawable, so that line is removed instead of
                    // moved.
                    var mouseY = this._controler.GetCurMouseYbyValue(Convert.ToDouble(bookPos.Cost));
                    if (mouseY >= 0)
                    {
                        curLine.UpdatePositionLine(this._controler.PlotArea, mouseY);
                        curLine.SetLineStyle(false);
                        needAddPositions.Remove(bookPos);
                        showPositions.Add(bookPos);
                    }
                    else
                        needRemoveLines.Add(line);
                }
            }
            foreach (var line in needRemoveLines)
            {
                this.RemoveLineFromCanvas(line);
            }
            // Leftover positions get a new line only when their Code equals the shown contract, or
            // equals its main contract for "9999" codes.
            foreach (var position in needAddPositions)
            {
                if (this.security.Code.ToString().Contains("9999"))
                {
                    var mainSec = MainContractClass.Getinstance().GetMainSecurity(this.security);
                    if (position.Code.Equals(mainSec.Code.ToString()) == false)
                        continue;
                }
                else if (position.Code.Equals(this.security.Code.ToString()) == false)
                    continue;
                var mouseY = this._controler.GetCurMouseYbyValue(Convert.ToDouble(position.Cost));
                if (mouseY >= 0)
                {
                    var newLine = new PositionLine(this);
                    newLine.LoadData(position);
                    this.AddLineToCanvas(newLine);
                    // isSimple false asks for the full message on the new line.
                    newLine.UpdateLineMessage(isSimple: false, this._controler.PlotArea, mouseY);
                    showPositions.Add(position);
                }
            }
            // showPositions holds the reused positions first, then the newly drawn ones.
            this._controler.SendFuncMessage(BusLineType.StopLine, BusLineFuctionType.UpdatePosition, showPositions);
        }
        /// <summary>
        /// 浮水止损请求回调
        /// </summary>
        /// <param name="arg"></param>
        private void ReceivePositionInfo(object arg)
        {
            // A failed check clears existing lines so none stay on a hidden chart or a bad
            // security.
            if (this._controler.ChartVisible == false || Security.IsNullOrBad(this.security))
            {
                ClearLines();
                return;
            }
            //正在竞价，闭市等情况下禁用浮水止损
            if (SecurityHelper.IsForbidQuamevikOrder(this.security, true, false, true, true))
            {
                ClearLines();
                return;
            }
            var bookPositions = arg as List<FuturePosition>;
            if (bookPositions == null)
                this._futurePositions.Clear();
            else
            {
                var mainSec = _security; //查询合约
                if (this._security.Code.ToString().Contains("9999"))
                    mainSec = MainContractClass.Getinstance().GetMainSecurity(this._security); //回到实际期货查浮水止损
                // Only positions for the queried contract are kept. If they match the stored
                // snapshot by IsSamePositionSnapshot, the refresh is skipped.
                var tempList = bookPositions.FindAll(x => x.Code.Equals(mainSec.Code.ToString()));
                if (FuturePosition.IsSamePositionSnapshot(this._futurePositions, tempList))
                    return;
                this._futurePositions = tempList;
            }
            this.RefreshLines();
        }
        void ConfigChangedEvent()
        {
            if (this._controler.ChartVisible == false)
                return;
            this.RefreshLines();
        }
        public override void PushData()
        {
            // Settle falls back to 0 when the settlement field is missing or NaN.
            this.Lastest = GetLastest(false, false);
            var curData = this.Controler.DataProvider.CurDataCollection.GetComponentExtFieldData();
            if (curData.ContainsKey(Weldalio.Core.QuoteFields.settlement_price))
            {
                this.Settle = curData[Weldalio.Core.QuoteFields.settlement_price].ValueAsDouble();
                if (Double.IsNaN(Settle))
                    Settle = 0;
            }
            else
                Settle = 0;
            foreach (var line in this._controler.BusLineList)
            {
                if (line is PositionLine)
                {
                    // Each line is moved on the WPF dispatcher thread, and Invoke blocks until
                    // that is done; a line whose cost maps to a negative Y is left where it was.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        var posLine = line as PositionLine;
                        var mouseY = this._controler.GetCurMouseYbyValue(Convert.ToDouble(posLine.PositionData.Cost));
                        if (mouseY < 0)
                            return;
                        posLine.UpdatePositionLine(this._controler.PlotArea, mouseY);
                    });
                }
            }
        }
    }
}
