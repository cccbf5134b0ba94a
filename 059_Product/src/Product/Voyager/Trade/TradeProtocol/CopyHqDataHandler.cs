/*
 * Dispatches quote-side commands that the trading window sends as key=value text, choosing the
 * action by the Command key. ChangeCode switches the main window to the quotation page for a
 * resolved security. RequestCode replies to the sender with the current page's security code.
 * UpdatePriceLine and DelLinePrice add or clear entrust price lines on the trend chart, and
 * DelCondition removes a condition order by batch number. Messages without a Command, or with any
 * other value, do nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.TradeData;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Product.Voyager.Trade.Legacy;

namespace Product.Voyager.Trade.TradeProtocol
{
    class CopyHqDataHandler : IBatchProtocolHandler
    {
        public async Task ProcessBatchAsync(CopyDataMessage context)
        {
            Dictionary<string, string> dic_cmd = TradeProtocolHelper.ParseCommand(context.TradeMessage);
        
            if (dic_cmd.TryGetValue("Command", out string cmd))
            {
                if (cmd == "ChangeCode")
                {
                    // ChangeCode needs a non-empty CodeList. The market key is optional and is
                    // passed as null when absent.
                    if (dic_cmd.TryGetValue("CodeList", out string codeList) && !string.IsNullOrEmpty(codeList))
                    {
                        dic_cmd.TryGetValue("market", out string market);

                        context.ProtocalName = "ChangeCode";
                        
                        // The security is resolved before switching to the UI thread, so the
                        // dispatcher only handles the page change and the keyboard elf cast.
                        var security = await Singleton<SecurityService>.GetInstance().GetSecurityAsync(market, codeList);

                        await Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            var new_args = new KeyboardElfResultCastArgs { from_type = where_from_type.gaojiquan, new_security = security };

                            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);

                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(new_args, Application.Current.MainWindow);
                        });
                    }
                }
                else if (cmd == "RequestCode")
                {
                    context.ProtocalName = "RequestCode";
                    
                    // The page security is read on the dispatcher thread, and the result is an
                    // empty string when that security is null or bad. Example: code 600000 gives
                    // "UID=0\r\nRequestCode=600000\r\n".
                    var result = await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var security = TradeCopyDataReceiver.Current.CurrentPage.GetPageSecurity();
                        
                        if (Security.IsNullOrBad(security))
                        {
                            Logger.Error("下单请求获取代码的接口:为空");
                            return string.Empty;
                        }
                        
                        return $"UID=0\r\nRequestCode={security.Code}\r\n";
                    });
                    
                    var handle = TradeCopyDataReceiver.Current.MainWindowHandle;
                    
                    if (handle == IntPtr.Zero)
                    {
                        Logger.Error("窗口句柄:为空");
                        return;
                    }
                    
                    // The reply goes back to the requesting window from the receiver's main window
                    // handle. An empty result is still sent; only a zero handle stops the reply.
                    IpcHelpers.SendCopyStrData(handle, (IntPtr)context.SourceHwnd, result);
                }
                else if (cmd == "UpdatePriceLine")
                {
                    // Any exception from building or adding the line is caught and logged at Info
                    // level, so a malformed request does not end the handler.
                    try
                    {
                        context.ProtocalName = "UpdatePriceLine";

                        AddEntrustPriceLine(dic_cmd);
                    }
                    catch
                    {
                        Logger.Info("下单发送获取价格线微调数据失败");
                    }
                }
                else if (cmd == "DelLinePrice")
                {
                    try
                    {
                        context.ProtocalName = "DelLinePrice";
                        // Any failure while refreshing the lines is caught and only logged at Info
                        // level.
                        TrendOrderLineManager.Instanse.RefreshTradeConditonLine(0);
                    }
                    catch
                    {
                        Logger.Info("下单发送删除价格线信息失败");
                    }
                }
                else if (cmd == "DelCondition")
                {
                    context.ProtocalName = "DelCondition";
                    
                    // Without ConditionBatch nothing is deleted, but ProtocalName has already been
                    // set because it is assigned first.
                    if (dic_cmd.TryGetValue("ConditionBatch", out string conditionBatch))
                    {
                        ConditionOrderManager.DeleteConditionOrder(conditionBatch);
                    }
                    else
                    {
                        Logger.Info("下单请求删除条件单，但是没有传条件单号");
                    }
                }
            }
        }

        /// <summary>
        /// 添加委托线
        /// </summary>
        private void AddEntrustPriceLine(Dictionary<string, string> dic)
        {
            // Lines are added only for the stock currently shown in Helpers._Security; a missing,
            // empty or different Stock is ignored silently.
            if (dic.TryGetValue("Stock", out string code) && !string.IsNullOrEmpty(code) && code.Equals(Helpers._Security.Code.ToString()))
            {
                var orderData = new TrendOrderLineData(code);

                orderData.OrderType = OrderType.Currencyorder; //默认撤单为普通委托

                // A missing or unparsable Price leaves orderData.Price at whatever
                // TrendOrderLineData set it to.
                if (dic.TryGetValue("Price", out string sprice) && double.TryParse(sprice, out double price))
                {
                    orderData.Price = price;
                }

                // Type 1 gives a buy line and 2 a sell line; any other value is logged and nothing
                // is added. Example: Stock=600000, Price=10.5, Type=2 adds a sell line at 10.5
                // when 600000 is the current security.
                if (dic.TryGetValue("Type", out string type))
                {
                    if (type == "1")
                    {
                        orderData.Direction = OrderDirection.Buy;
                    }
                    else if (type == "2")
                    {
                        orderData.Direction = OrderDirection.Sell;
                    }
                    else
                    {
                        Logger.Error("AddEntrustPriceLine Unknow Type " + type);
                        return;
                    }
                }
                else
                {
                    //如果没有指定方向，则为撤单
                    orderData.OrderType = OrderType.WithdrawOrder;
                }

                // Buy, sell and withdraw lines all reach this call; an unknown Type has already
                // returned before it.
                TrendOrderLineManager.Instanse.AddTrendEndalriVoData(orderData);
            }
        }
    }
}
