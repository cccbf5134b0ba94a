/*
 * Holds numeric identifiers for event types registered by this part of the partial dispatcher
 * class.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Table;
using Weldalio.Util;
using System.Text.Json;
using System.Text.Json.Nodes;
using Syleren.Identity.Client;
using CefSharp;
using Weldalio.UGC.Service;
using Size = System.Windows.Size;
using Color = System.Windows.Media.Color;
using System.Windows;
using System.Net.Http;
using Newtonsoft.Json;
using Weldalio.Core.Interfaces;
using Weldalio.Context.Interface;
using Weldalio.MarketData;
using System.Net.NetworkInformation;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// 配合HevoUtil.js，处理来自WebCef的请求
    /// </summary>
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// Each member has an explicit value, so reordering the members leaves the numbers
        /// unchanged; no member uses 24 or 25.
        /// </summary>
        private enum registerEventTypeId
        {
            DataToChartFunc1 = 21,
            DataToChartFunc2 = 22,
            DataToChartFunc3 = 23,
            AimePay = 26,
        }
    }
}
