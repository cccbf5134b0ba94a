/*
 * Passes the process's command-line arguments to CefSharp's SelfHost entry point and returns its
 * exit code.
 */
using CefSharp;
using CefSharp.BrowserSubprocess;
using CefSharp.SchemeHandler;
using CefSharp.WinForms;
using System.Windows.Forms;

namespace Weldalio.Sdk.WebIntegration
{
    static class CefAppliction
    {
        public static int MainArgs(string[] args)
        {
            return SelfHost.Main(args);
        }
    }
}
