/*
 * Dispatch object named "CefExternal" that serves requests for one CefWinformBrowser. Its query
 * methods read the current user id or server time, send the value back through
 * cefWebCenter.CallSuccess using the caller's argument, and also return it. Window actions are
 * marshalled onto the WPF dispatcher. For CME purchases it records the order id and checks the
 * order status when the parent window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.CMEBusiness;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.WebIntegration
{

    internal class cefsharp_dispacth : base_cef_dispatch
    {
        public cefsharp_dispacth(CefWinformBrowser webbrowser)
            : base(webbrowser)
        {

        }
        #region IDispatch 接口
        public override string name
        {
            get { return "CefExternal"; }
        }
        #endregion 

        public object createCefObject(string name, string extern_name)
		{
			// The name is compared case-insensitively, and the method returns null for every name.
			if (string.Compare(name, "Quote", true) == 0)
			{
				new Quote_cef_dispatch(m_CefWinformBrowser);
			}
			return null;
		}

		#region 交易窗口
		public void setWindowRect(object params1)
		{
		}

		#endregion
		#region 用户服务窗口
        public string GetCurrentUserId(object e)
        {

			string accessToken = NewProtocol.CurrentToken.Info.UserID;
            // The argument is passed dynamically so CallSuccess can reply to the caller that
            // supplied it.
            cefWebCenter.CallSuccess((dynamic)e, accessToken);
            return accessToken;
        }

        public long GetWeldalioServerTime(object e)
        {
            long timeStamp = converter.to_timestamp(NewProtocol.DataCenter.ServerTimeV2);
            cefWebCenter.CallSuccess((dynamic)e, timeStamp);
            return timeStamp;
        }

        public void minimizeWindow()
        {
            // Runs synchronously on the UI thread at Send priority, because window state can only
            // be changed there.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                WindowHelpers.SetParentWindowState(m_CefWinformBrowser, WindowState.Minimized);
            }));
        }
        #endregion

        #region CME
        public void OpenCMERealtimePaidResultWindow(object e)
        {
            IDictionary<string, object> json = e as IDictionary<string, object>;
            // The order id is updated only when e is a dictionary holding "orderid"; otherwise the
            // previous value stays.
            if (json?.TryGetValue("orderid", out object _orderId) == true)
            {
                CMEAccess.Instance.OrderID = _orderId.ValueAsString();
            }
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(m_CefWinformBrowser);
                if (parentWindow != null)
                {
                    // Removing the handler before adding it keeps a single subscription when this
                    // method is called more than once.
                    parentWindow.Closed -= CMEPurchaseWindowClosedHandler;
                    parentWindow.Closed += CMEPurchaseWindowClosedHandler;
                }
            }));
        }

        private void CMEPurchaseWindowClosedHandler(object sender, EventArgs e)
        {
            CMEAccess.Instance.VerifyOrderStatus();
		}
		#endregion
	}
}
