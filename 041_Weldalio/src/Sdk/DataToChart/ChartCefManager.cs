using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk.DataToChart
{
    /// <summary>
    /// The grid's chart windows: which header field the pop-up chart was asked for, with its column, so that
    /// DataToChartConfig.GetPopDataToChart builds that field's chart; the chart pages saved for a table's
    /// windows; and what the grid tells a window's page (its data, a change of the grid's securities).
    /// A window is named by its table's id and its kind (FixedCefWindowId, PopCefWindowId), the name its
    /// browser keeps as user_data.
    /// </summary>
    public class ChartCefManager
    {
        public static ChartCefManager Instance { get; } = new ChartCefManager();

        private ChartCefManager()
        {
        }

        /// <summary>The header field whose chart is shown.</summary>
        public Field ClickField { get; set; }

        /// <summary>The column of <see cref="ClickField"/>.</summary>
        public IDDtos CurrentIDDtos { get; set; }

        /// <summary>The kind of the chart window docked beside a grid, after the table's id in a window's name.</summary>
        public const string FixedCefWindowId = "_fixed";

        /// <summary>The kind of a header field's pop-up chart window.</summary>
        public const string PopCefWindowId = "_pop";

        // The events a chart page registers for, by its window's name and this type (Util_cef_dispatch's
        // DataToChartFunc1 and DataToChartFunc2).
        private const int ChartDataEventType = 21;
        private const int SecurityChangedEventType = 22;

        /// <summary>Raised when a table's saved chart pages change, so the grids show or hide their chart buttons.</summary>
        public event Action SetChartBtnVisibleEvent;

        /// <summary>Raised when a page asks for the docked chart window of the shown grid.</summary>
        public event Action CreateChartFixedWindowEvent;

        /// <summary>The user's saved chart pages: one page (its charts) for each window name.</summary>
        public static string ChartPageFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "datatochart_page.xml");

        /// <summary>Whether the user has saved chart pages yet (until then the docked chart's tip is shown).</summary>
        public bool IsFileExit => File.Exists(ChartPageFilePath);

        /// <summary>The saved chart page of a window, or null.</summary>
        public ChartConfig GetWindowChart(string windowId)
        {
            var pages = XmlHelper.XmlDeserialize<FixedChartPageConfig>(Path.GetDirectoryName(ChartPageFilePath), Path.GetFileName(ChartPageFilePath));
            return pages?.ChartConfig?.LastOrDefault(page => page.PageID == windowId);
        }

        /// <summary>Hands a window's page the data of its fields.</summary>
        public void NotifyUpdateCefChartChanged(string windowId, ChartDataModel chartData)
        {
            CallPage(windowId, ChartDataEventType, System.Text.Json.JsonSerializer.Serialize(chartData));
        }

        /// <summary>Tells the pages of a table's windows that the grid's securities changed (they ask their data again).</summary>
        public void NotifyCefSecurityChanged(string tableId)
        {
            CallPage(tableId + FixedCefWindowId, SecurityChangedEventType);
            CallPage(tableId + PopCefWindowId, SecurityChangedEventType);
        }

        private static void CallPage(string windowId, int eventType, params object[] args)
        {
            if (!cefWebCenter.instance.EventCallbackRegistors.TryGetValue(windowId + "_" + eventType, out List<CefSharp.IJavascriptCallback> callbacks))
            {
                return;
            }
            foreach (var callback in callbacks.Where(c => c != null && !c.IsDisposed && c.CanExecute))
            {
                callback.ExecuteAsync(args);
            }
        }
    }
}
