/*
 * Turns dynamic argument objects into desktop actions, reading each named string property through
 * cefWebCenter. Option trade type and option security are handed straight to the OptionPageHelper
 * singleton along with an instance id. Page switching first resolves a code through a fuzzy
 * security search, then opens the quotation page in the main LayoutWindow. The dialog methods run
 * on the WPF dispatcher and log failures instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Threading;
using CefSharp;
using Flight.Base;
using Flight.Sdk;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using Jalsavan.Sdk;
using Weldalio.DataModel.Business;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch:base_cef_dispatch
	{
		public void setChangeTradeType(dynamic dic)
		{
            // Each flag is true only when the property equals the string "1", so a missing
            // property or any other value gives false.
            bool isBuy = cefWebCenter.instance.getProperty<string>(dic, "isBuy") == "1";
            bool isCall = cefWebCenter.instance.getProperty<string>(dic, "isCall") == "1";
            string instanceId = cefWebCenter.instance.getProperty<string>(dic, "instanceId");
            OptionPageHelper.GetInstance().SetTradeType(isBuy, isCall,instanceId);
		}

		public void setOptionSecurity(dynamic dic)
		{
            string code = cefWebCenter.instance.getProperty<string>(dic, "code");
            string marketCode = cefWebCenter.instance.getProperty<string>(dic, "market");
            string instanceId = cefWebCenter.instance.getProperty<string>(dic, "instanceId");

            OptionPageHelper.GetInstance().SetOptionSecurity(marketCode,code,instanceId);
		}

        public void switchPage(object id, object period, object code)
        {
            // If parsing fails, TryParse leaves intPeriod at 0 and that value is still passed on,
            // so a period of "abc" becomes 0.
            int.TryParse(period.ToString(), out int intPeriod);
            this.SwichPeriod(intPeriod, code.ToString());
        }
    
        /// <summary>
        /// Because this method is async void, switchPage returns before the search completes, and
        /// the caller cannot observe any exception thrown after the await.
        /// </summary>
        private async void SwichPeriod(int periodId, String code)
        {
            var response = new SearchLikeSecurityReplyData(await DataCenterWrap.RequestFuzzySecurityV2(new List<string>
                                                                                                        {
                                                                                                            code
                                                                                                        }));
            // The fuzzy search can return look-alike codes, so only exact code matches are kept.
            var securities = response.securities.FindAll(sun => sun.Code.ToString() == code);
            var sec = Security.BadSecurity;
            if (securities != null && securities.Count > 0)
            {
                sec = securities[0];
                // When several markets share the code, the market from the local code database
                // wins if it gives a valid security. Otherwise the first match stays.
                if (securities.Count > 1)
                {
                    var cm = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(code);
                    if (cm != null)
                    {
                        var s = new Security(cm.MarketCode, cm.Code);
                        if (!Security.IsNullOrBad(s))
                        {
                            sec = s;
                        }
                    }
                }
            }
            var args = new KeyboardElfResultCastArgs();
            args.NewSecurity = sec;
            args.FromType = WhereFromType.OptionBuyPage;
            var wd = Application.Current.MainWindow as LayoutWindow;
            if (wd != null)
            {
                // This replaces the resolved security with a Markets.Special security built from
                // the period key, so the quotation page receives the period.
                args.NewSecurity = new Security(Markets.Special, new Period(periodId, String.Empty).Key);
                wd.MainWidget.GotoPage(PageNames.QuotationPage, args);
            }
        }

		public void showLoginWindow()
		{
			// Invoke at Send priority blocks the calling thread until the modal dialog closes.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
			{
                try
                {
                    var win = new DialogWindow
                    {
                        ContentText = "游客账户暂不支持，请先登录账户。",
                        Title = "登录账户",
                        LeftButtonText = "登录"
                    };
                    win.Owner = Application.Current.MainWindow;
                    // Only the left button, labelled for login, triggers the account change;
                    // closing the dialog any other way does nothing.
                    if (win.ShowDialog() == StandardDialogResult.Left)
                    {
                        AppService.ConsoleEvent.InvokeChangeAccout();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Quote.LogError("showLoginWindow Error,Msg=" + e.Message);
                }
            }));
		}

        public void showIndicatorEditor(dynamic dic)
        {
            // InvokeAsync returns at once. The async lambda runs as async void, so the inner try
            // is what catches errors thrown after the await.
            Application.Current.Dispatcher.InvokeAsync(new Action(async () =>
            {
                try
                {
                    string indiParam = cefWebCenter.instance.getProperty<string>(dic, "id");
                    string fromType = cefWebCenter.instance.getProperty<string>(dic, "fromType");
                    var fromTypeInt = IndicatorManagerFromType.NormalEditor;
                    // Only the exact value "indicatorWarn" selects the warning editor; anything
                    // else opens the normal editor.
                    if (!string.IsNullOrEmpty(fromType) && fromType == "indicatorWarn")
                        fromTypeInt = IndicatorManagerFromType.WarningEditor;

                    // The editor always opens with a daily period and a fixed security, whatever
                    // the argument object contains.
                    await AppService.GetService<IWindowManageService>().ShowIndicatorWinAsync(null, Periods.day.ToDto(), indiParam,null,fromTypeInt,new Security(Markets.ShangHaiFutures, "au9999").ToDto());
                }
                catch (Exception e)
                {
                    APMLogger.AddQuoteExceptionAndLocal(e, "showIndicatorEditor", "");
                }
            }));
        }
    }
}
