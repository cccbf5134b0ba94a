/*
 * Handlers called from the embedded browser turn a finished registration or guest conversion into
 * a stored active user record and, in some cases, a client restart. The dictionary overloads read
 * a "cefparams" array holding the account and the plain password, plus an optional "success"
 * callback. Each one saves the user history before it runs that callback.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk.Util;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Windows;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        public void registerSuccess(dynamic dictionary = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.getCallbackProperty(dictionary, "success");
            dynamic parameters = cefWebCenter.instance.getArrayProperty(dictionary, "cefparams");
            // The password is kept as Base64 of its ASCII bytes, so "ab" becomes "YWI=".
            string password = (Convert.ToBase64String(Encoding.ASCII.GetBytes(parameters[1])));
            AuthTokenV1 token = Weldalio.Core.DataCenter.Current?.UserToken as AuthTokenV1;
            // A null token, or one that is not an AuthTokenV1, skips this step. Only a guest
            // session's record is deleted, and that happens before the new account becomes active.
            if (token is not null && token.IsGuest)
            {
                NewProtocol.UserRecordHistory.DeleteUser(NewProtocol.UserName);
            }
            NewProtocol.UserRecordHistory.SetActiveUser(new UserRecord(parameters[0], password, true, false, false, string.Empty));
            // The history is saved after SetActiveUser, so the file on disk holds the new active
            // account.
            NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryMD5Path);
            // The "success" callback is optional, and no notification is sent when it is absent.
            if (callback != null) callback.ExecuteAsync();
        }

        public void restartClient(dynamic dictionary = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.getCallbackProperty(dictionary, "success");
            dynamic parameters = cefWebCenter.instance.getArrayProperty(dictionary, "cefparams");
            string password = (Convert.ToBase64String(Encoding.ASCII.GetBytes(parameters[1])));
            NewProtocol.UserRecordHistory.SetActiveUser(new UserRecord(parameters[0], password, true, false, false, string.Empty));
            NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryMD5Path);
            // The restart is requested before the page's callback runs.
            AppHelpers.NotifyRestart(true);
            if (callback != null) callback.ExecuteAsync();
        }
        /// <summary>
        /// 游客转正成功以后，使用转正后的账号重新登陆。
        /// </summary>
        /// <param name="account">游客转正以后的登陆账号</param>
        /// <param name="password_src">明文密码</param>
        public void restartClient(object account, object password_src)
        {
            WeldalioBratenor.Current.SendActionAnywhere(24869, PageNames.GlobalPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, new[] { "游客转正成功" });
            Helpers.on_web_control_call("free_reg_success_and_login",account.ToString(),password_src.ToString());
        }
        /// <summary>
        /// hx需要重启客户端
        /// </summary>
        public void reStartHX(dynamic dictionary = null)
        {
            // The delegate is queued on the UI thread. It starts a new instance, shuts down this
            // one, and only then calls SetAutoValue(false).
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
                LoginManager.instance.SetAutoValue(false);
            }));
        }
    }
}
