/*
 * Hands out a fresh session id per call by atomically incrementing the session_id counter on the
 * instance returned by cefWebCenter.get_instance(), so calls through that instance draw from one
 * sequence.
 */
using CefSharp;
using System.Windows.Threading;
using CefSharp.Wpf;
using Weldalio.Core;
using System.Threading;
using System.Windows;
namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// WEB接入的时候，为web client提供一个独一无二的新session
    /// 因为我们内部仅需要session来区分出客户端，所以目前使用进程内全局的一个自增变量来做它的session id
    /// </summary>
    public class Session_dispacth : base_cef_dispatch
    {
        public Session_dispacth(CefWPFBrowser webbrowser) : base(webbrowser)
        {
        }

        /// <summary>
        /// 客户端获取一个session id，只有有了web后，使用浏览器的一个session从h5端获取一个独立的session才有意义
        /// </summary>
        public string cefNewSession(string name)
        {
            // Interlocked.Increment gives concurrent callers distinct values; name is ignored.
            // With the counter at 4, this returns "5".
            return Interlocked.Increment(ref cefWebCenter.get_instance().session_id).ToString();
        }
        public override bool isAsync => false;

        public override string name => "WeldalioSession";
    }
}
