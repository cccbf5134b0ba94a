using Weldalio.Sdk.Internals;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// The quick registration by WeChat scan (the user centre's and the main widget's "快速注册"):
        /// the sign-in server's guest registration page (<see cref="UrlType.GuestRegisterUrl"/>) with the
        /// channel id, the program's version and the current guest's name and id, in the shared web
        /// window.
        /// </summary>
        public static void wechart_reg()
        {
            var token = NewProtocol.CurrentToken;
            string url = string.Format(HttpManager.GetReplaceUrl(UrlType.GuestRegisterUrl), Qsid.Current, ApplicationHelper.GetExeVersion(), token?.Info?.Account, token?.UserId);
            open_web_window(url, "快速注册", 950, 700);
        }
    }
}
