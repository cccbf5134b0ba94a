/*
 * Holds one process-wide list of CefWPFBrowser instances in a shared static field.
 */
using CefSharp;
using Microsoft.Win32;
using System.Collections.Generic;

namespace Weldalio.CompositeControl.WebIntegration
{
    public static class CefManager
    {
        public static List<CefWPFBrowser> CefWinformBrowserList = new List<CefWPFBrowser>();
    }
}
