/*
 * Browser pages call these methods through CefSharp when a guest account becomes a registered one.
 * Each method deletes the guest user and saves the user history to UserHistoryMD5Path. Some
 * methods also record the new account as the active user, send a Bratenor action, ask the
 * application to restart, or run the page's "success" callback.
 */
using System;
using System.Text;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Sdk;
using CefSharp;
using PageNames = Weldalio.Context.Misc.PageNames;


namespace Weldalio.CompositeControl.WebIntegration
{
	public partial class Util_cef_dispatch : base_cef_dispatch
	{
		public void registerSuccess(dynamic dictionary = null)
		{
			Weldalio.Sdk.NewProtocol.UserRecordHistory.DeleteGuestUser();

			IJavascriptCallback callback = cefWebCenter.get_instance().GetCallbackProperty(dictionary, "success");
			dynamic cefParams = cefWebCenter.get_instance().GetArrayProperty(dictionary, "cefparams");
			// cefParams[1] is converted to ASCII bytes and then to Base64, so "abc" is stored as
			// "YWJj". Encoding.ASCII turns non-ASCII characters into '?' first.
			Weldalio.Sdk.NewProtocol.UserRecordHistory.SetActiveUser(new UserRecord(cefParams[0], Convert.ToBase64String(Encoding.ASCII.GetBytes(cefParams[1])), true, false, false, string.Empty));

			//写数据
			Weldalio.Sdk.NewProtocol.UserRecordHistory.Save(Weldalio.Sdk.NewProtocol.UserHistoryMD5Path);
			// This runs last, so the page hears of success only after the history is written. The
			// ?. skips the call when no callback was obtained.
			callback?.ExecuteAsync();
		}

		public void restartClient(dynamic dictionary = null)
		{
			Weldalio.Sdk.NewProtocol.UserRecordHistory.DeleteGuestUser();
			BratenorControl.SendActionAnywhere(24869, PageNames.GlobalPage, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, 0, null, new string[1] { "游客转正成功" });

			IJavascriptCallback callback = cefWebCenter.get_instance().GetCallbackProperty(dictionary, "success");
			dynamic cefParams = cefWebCenter.get_instance().GetArrayProperty(dictionary, "cefparams");
			Weldalio.Sdk.NewProtocol.UserRecordHistory.SetActiveUser(new UserRecord(cefParams[0], Convert.ToBase64String(Encoding.ASCII.GetBytes(cefParams[1])), true, false, false, string.Empty));

			Weldalio.Sdk.NewProtocol.UserRecordHistory.Save(Weldalio.Sdk.NewProtocol.UserHistoryMD5Path);

			// The restart is requested before the page callback runs.
			Weldalio.Sdk.Util.AppHelpers.NotifyRestart(true);
			callback?.ExecuteAsync();
		}

		/// <summary>
		/// 试玩客户端注册成功后调用，并直接登录试玩客户端
		/// </summary>
		public void restartClient(dynamic account, dynamic password_src)
		{
			Weldalio.Sdk.NewProtocol.UserRecordHistory.DeleteGuestUser();
			// The history is saved before any new user is set. The credentials go to
			// on_web_control_call instead of a UserRecord.
			Weldalio.Sdk.NewProtocol.UserRecordHistory.Save(Weldalio.Sdk.NewProtocol.UserHistoryMD5Path);
			BratenorControl.SendActionAnywhere(24869, PageNames.GlobalPage, Weldalio.Bratenor.BratenorKeyInput.NoneKey, Weldalio.Bratenor.BratenorMouseInput.LeftButtonDown, 0, null, new string[1] { "游客转正成功" });
			Weldalio.Sdk.Helpers.on_web_control_call("free_reg_success_and_login", account.ToString(), password_src.ToString());
		}

		public void reStartHX(dynamic dictionary = null)
		{
			// The dictionary is ignored, and no page callback runs.
			Weldalio.Sdk.Util.AppHelpers.NotifyRestart(true);
		}
	}
}
