/*
 * Holds one process-wide, mutable static list of CefWinformBrowser instances.
 */
using CefSharp;
using System.Collections.Generic;

namespace Weldalio.Sdk.WebIntegration
{
    static class CefManger
    {
        public static List<CefWinformBrowser> list_CefWinformBrowser = new List<CefWinformBrowser>();
    }
}
