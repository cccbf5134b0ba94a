/*
 * Exposes, under the name "Info", whether the hosting browser currently carries the NewInfoDialog
 * status flag.
 */
using CefSharp;

namespace Weldalio.Sdk.WebIntegration
{
    class InfoDispatch : base_cef_dispatch
    {

        public InfoDispatch(CefWinformBrowser webbrowser) : base(webbrowser)
        {

        }

        public override string name => "Info";

        /// <summary>
        /// 跳转到其他资讯页面（p.html）
        /// </summary>
        public void CanJumpToNewInfoUrl(dynamic dic = null)
        {
            if (dic == null)
            {
                return;
            }

            // The answer is 1 when the flag is set and 0 otherwise; a null request gets no reply
            // at all.
            var bi = m_CefWinformBrowser.WebBrowserStatus.HasFlag(WebBrowserStatus.NewInfoDialog) ? 1 : 0;

            cefWebCenter.CallSuccess(dic, bi);
        }
    }
}
