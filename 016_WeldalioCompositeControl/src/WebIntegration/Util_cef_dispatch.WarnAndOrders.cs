/*
 * Handles calls from the embedded CefSharp browser, each taking a dynamic argument bag whose named
 * properties are read through cefWebCenter.instance. Calls that touch WPF UI or services are
 * queued onto the application dispatcher with InvokeAsync, so the calling thread returns without
 * waiting for them. getConnectInfo gathers startup self-check facts into a pipe-delimited
 * key=value string and hands it to a JavaScript "success" callback, or hands the exception message
 * to an "error" callback.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.Warn;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using CefSharp;
using System.Linq;
using Weldalio.Util;
using System.IO;
using Flight.Base;
using Flight.Company;

namespace Weldalio.CompositeControl.WebIntegration
{
    //预警相关
    public partial class Util_cef_dispatch
    {
        //cef预警内容返回
        public void warningInformation(dynamic dic = null)
        {
            string type = cefWebCenter.instance.getProperty<string>(dic, "type");
            string list = cefWebCenter.instance.getProperty<string>(dic, "list");

            // The arguments are read before queuing; the notification runs later on the UI thread,
            // after this method has already returned.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                WarnManager.NotifyWarnDataListByFront(type, list);
            });
        }

        /// <summary>
        ///  交易组件 打开期货下单窗口。
        /// </summary>
        /// <param name="dic"></param>
        public void sendOrder(dynamic dic = null)
        {
            // Unlike openStrategyRunWindow, nothing here checks for empty values, so whatever
            // arrives is passed straight to the Security constructor.
            string market = cefWebCenter.instance.getProperty<string>(dic, "market");
            string code = cefWebCenter.instance.getProperty<string>(dic, "code");            
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Core.Security security = new Core.Security(market,code);
                // The Security is converted to a DTO before it reaches the order helper service.
                Jalsavan.Sdk.AppService.GetService<IFutureOrderHelperService>().WarnShowFutureWin(security.ToDto());
            });
        }

        /// <summary>
        /// Dispatch.getConnectInfo。开机自检。
        /// </summary>
        /// <param name="dic"></param>
        public async void getConnectInfo(dynamic dic = null)
        {
            try
            {
                IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
                // Without a live success callback the method returns quietly, and the error
                // callback is not tried either.
                if (callback == null || callback.IsDisposed) return;
                string connectInfo = string.Empty;
                bool isSoftLink = File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"users\softLinkNew.txt");
                string cefHwndPath = AppDomain.CurrentDomain.BaseDirectory + @"users\cefhwnd.txt";
                bool isCefHwnd = File.Exists(cefHwndPath);
                // These defaults keep a space after "=" when there is no main broker account,
                // whereas the filled-in forms below have none.
                string commpanyKeyValue = "Commpany= ";
                string counterKevValue = "Counter= ";
                // The ?. only covers a missing service; if the company or counter lookup fails or
                // yields null, the exception falls through to the catch block and the error
                // callback.
                if (Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>()?.GetMainBrokerAccount() != null)
                {
                    ICompany company = CompanyCollection.GetCompany(Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                    Counter counter = CompanyCollection.GetCounter(Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount());
                    commpanyKeyValue = $"Commpany=" + company.CompanyName;
                    counterKevValue = $"Counter=" + counter.CounterName;
                }
                int count = LayoutWindowManager.AllWindows.Count;
                string softLinkKeyValue = $"SoftLink={isSoftLink}";
                string qsidKeyValue = $"QSID=" + Core.Operations.Qsid.Current;
                string multiScreenCountKeyValue = $"MultiScreenCount={count}";
                // The local and cloud lists are awaited one after the other, and only their counts
                // are reported.
                List<WarnDataModel> localWarnData = await WarnManager.GetWarnDataListAsync(Weldalio.Sdk.Warn.WarnType.Local);
                var localWarnListKV = $"localWarnCount={(localWarnData.Count).ToString()}";
                List<WarnDataModel> cloudWarnData = await WarnManager.GetWarnDataListAsync(Weldalio.Sdk.Warn.WarnType.Cloud);
                var cloudWarnListKV = $"cloudWarnCount={(cloudWarnData.Count).ToString()}";
                var isCefHwndKV = $"CefHwnd={isCefHwnd}";
                // The field order is fixed, for example
                // "SoftLink=True|QSID=…|MultiScreenCount=2|Commpany= |Counter=
                // |localWarnCount=0|cloudWarnCount=3|CefHwnd=False".
                connectInfo = String.Join("|", new string[] { softLinkKeyValue, qsidKeyValue, multiScreenCountKeyValue, commpanyKeyValue, counterKevValue, localWarnListKV,cloudWarnListKV, isCefHwndKV });
                await callback.ExecuteAsync(connectInfo);
            }
            catch (Exception exception)
            {
                // The success path, including the callback call itself, reports its failure
                // through "error"; this inner try is needed because an exception escaping an async
                // void method cannot be caught by the caller.
                try{                    
                    IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "error");
                    if (callback != null && !callback.IsDisposed)
                    {
                        await callback.ExecuteAsync(exception.Message);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reporting the error is only logged and then dropped.
                    LogHelper.Quote.LogError(ex.ToString());
                }
                
            }           
        }

        /// <summary>
        /// 交易组件—策略——点击直接生成策略
        /// </summary>
        /// <param name="dic"></param>
        public void openStrategyRunWindow(dynamic dic = null) {
            string openUrl = cefWebCenter.instance.getProperty<string>(dic, "url");
            string uniqueId = cefWebCenter.instance.getProperty<string>(dic, "id");
            string titleName = cefWebCenter.instance.getProperty<string>(dic, "title");
            // Width and height are read as doubles and passed on without any range check.
            double width = cefWebCenter.instance.getProperty<double>(dic, "width");
            double height = cefWebCenter.instance.getProperty<double>(dic, "height");
            // The url, id and title must all be non-empty, or the call does nothing and gives no
            // signal back.
            if (string.IsNullOrEmpty(openUrl) || string.IsNullOrEmpty(uniqueId) || string.IsNullOrEmpty(titleName))
            {
                return;
            }
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                StrategyRunWindowManager.Instance.OpenStrategyRunWindow(openUrl, uniqueId, titleName, width, height);
            });
        }
    }
}
