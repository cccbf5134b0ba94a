/*
 * Exposes calls, under the name "XdMgr", that a CefSharp web page uses to work with the Xiadan
 * trading client: checking whether it is logged in, registering or removing per-type JavaScript
 * callbacks kept in cefWebCenter's shared callbacktype_dic, and sending a quick order command.
 * Each call reads its arguments from the dynamic dic through cefWebCenter helpers and reports
 * exceptions back to the page through CallError. The fast-call entry points move onto the WPF
 * dispatcher thread before touching the trading window.
 */
#region using

using CefSharp;
using Weldalio.Core.Protocols;
using Weldalio.UI.Theming;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Weldalio.Sdk.WebIntegration
{
	internal class XdMgr_dispatch : base_cef_dispatch
	{
		public XdMgr_dispatch(CefWinformBrowser webbrowser) : base(webbrowser)
		{
            
		}

        public void isXiadanRun(dynamic dic = null)
		{
			try
			{
                var is_login_xiadan = false;
                // True only when a tracked login entry has an ExeName of exactly "Xiadan"
                // (case-sensitive) and is_login set; an empty list gives false.
                if (XiaDanHelper.list_hWndLogin.Where(login => login.ExeName.Equals("Xiadan") && login.is_login).Any())
                {
                    is_login_xiadan = true;
                }
                cefWebCenter.CallSuccess(dic, is_login_xiadan);
            }
			catch (Exception ex)
			{
                cefWebCenter.CallError(dic, ex.Message);
			}
		}

        public void unRegisterJsonEx(dynamic dic = null)
        {
            try
            {
                string registerType = cefWebCenter.get_instance().getStringProperty(dic, "callbacktype");
                //根据传过来的功能type，移除定义的全局callback
                if (registerType.Length > 0)
                {
                    // An empty callbacktype leaves the dictionary unchanged; on success no
                    // callback is invoked, only errors are reported.
                    cefWebCenter.get_instance().callbacktype_dic.Remove(registerType);
                }
            }
            catch (Exception ex)
            {
                cefWebCenter.CallError(dic, ex.Message);
            }
        }

        public void registerJsonEx(dynamic dic = null)
        {
            try
            {
                //json
                string jsoncode = cefWebCenter.get_instance().getStringProperty(dic, "request");

                string registerType = cefWebCenter.get_instance().getStringProperty(dic, "callbacktype");

                //回调函数
                IJavascriptCallback callback = cefWebCenter.get_instance().getCallbackProperty(dic, "success");

                // A callback is stored only when both a success function and a non-empty type are
                // given; registering the same type again replaces the earlier callback, so each
                // type holds at most one.
                if (callback != null && registerType.Length > 0)
                {
                    if (!cefWebCenter.get_instance().callbacktype_dic.ContainsKey(registerType))
                    {
                        cefWebCenter.get_instance().callbacktype_dic.Add(registerType, callback);
                    }
                    else
                    {
                        cefWebCenter.get_instance().callbacktype_dic[registerType] = callback;
                    }
                    Logger.Debug($"[cef]收到Web:消息id:{registerType},消息内容:{jsoncode}");
                }

                if (jsoncode.Length > 0)
                {
                    // The request JSON is forwarded even when no callback was stored, and an empty
                    // request is skipped.
                    trade_commands.instance.registerJsonEx(jsoncode);
                }
            }
            catch (Exception ex)
            {
                cefWebCenter.CallError(dic, ex.Message);
            }
        }


        public void fastCallXIadan(dynamic dic = null)
        {
            // Invoke blocks the caller until DofastCall has finished on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action<object>(DofastCall), dic);
        }

        public void fastCallXiadan(dynamic dic = null)
        {
            // Same behaviour as fastCallXIadan; both spellings lead to DofastCall.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action<object>(DofastCall), dic);
        }

        public void DofastCall(dynamic dic = null)
        {
            try
			{
				var handle_xiadan = trader_instance.get_instance().handle_xiadan;
                // If no handle is recorded or it no longer names a live window, call_xia_dan runs
                // with empty arguments and the page's cmd, code and info are ignored.
                if (handle_xiadan <= 0 || !WinApi.IsWindow((IntPtr)handle_xiadan))
                {
                    trade_commands.instance.call_xia_dan("", "", "");
                }
                else
                {
                    string cmd = cefWebCenter.get_instance().getStringProperty(dic, "cmd");
                    string code = cefWebCenter.get_instance().getStringProperty(dic, "code");
                    string info = cefWebCenter.get_instance().getStringProperty(dic, "info");
                    trade_commands.instance.FastCallXiadanSingle(cmd, code, info, hide_active: false, pop_up: true, close_alert: true, return_result: false, handle_xiadan, "0");
                }
                
                //callback
                IJavascriptCallback callback = cefWebCenter.get_instance().getCallbackProperty(dic, "success");
                // Success is reported with true after either branch, unless the callback has been
                // disposed.
                if (callback != null && !callback.IsDisposed)
                {
                    callback.ExecuteAsync(true);
                }
            }
			catch (Exception ex)
			{
                cefWebCenter.CallError(dic, ex.Message);
            }
		}

		public override bool isAsync => true;

		public override string name => "XdMgr";
	}

}
