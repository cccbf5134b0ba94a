/*
 * Handlers that a page in the embedded CEF browser calls through the dispatcher, each reading its
 * arguments from the dynamic dic and reporting back through cefWebCenter.CallError or CallSuccess.
 * HighLightDate and OpenIndexManager check their string argument and then run their chart work on
 * the WPF UI thread through the dispatcher. GetInstallStrategy instead returns its result directly
 * as a JSON string, built from the current user's index settings file and the Pine script manager.
 */
using System.Collections.Generic;
using System.Windows;
using CefSharp;
using System.Windows.Controls;
using IronPython.Modules;
using Microsoft.Win32;
using Weldalio.Core.Protocols;
using System.Net.Http;
using Weldalio.UI.Controls;
using Weldalio.Core.DataModel;
using Weldalio.Widgets;
using System;
using Weldalio.LayoutManager;
using Weldalio.Context;
using System.IO;
using System.Linq;
using Weldalio.UGC.Service;
using Weldalio.Sdk.Util;
using System.Text.Json;
using Weldalio.ContextImpl;
using Newtonsoft.Json;
using Weldalio.Core;
using Weldalio.Table;
using System.Windows.Interop;
using Weldalio.Api;

namespace Weldalio.Sdk.WebIntegration
{
    internal partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// 高亮显示
        /// </summary>
        /// <param name="dic"></param>
        public void HighLightDate(dynamic dic = null)
        {
            // The "time" value must be a whole-number string: "123" parses to 123, while "12.5" or
            // "abc" fails TryParse and reports an error.
            dynamic timeStr = cefWebCenter.instance.getStringProperty(dic, "time");
            if (string.IsNullOrEmpty((string)timeStr))
            {
                cefWebCenter.CallError(dic, "param error: startTime or endTime is missing");
                return;
            }
            long startTimestamp = 0;
            if (!long.TryParse(timeStr, out startTimestamp))
            {
                cefWebCenter.CallError(dic, "param error: invalid timestamp format");
                return;
            }
            try
            {
                // Invoke is synchronous, so the success or error callback inside the lambda is
                // sent before this method returns, and an exception thrown in the lambda reaches
                // the catch below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Walks up from the browser control to its WeldalioWindow, then searches that
                    // window's visual tree for chart groups and uses the first one found.
                    var chartGroupList = m_CefWinformBrowser.GetNearestLogicalParentWithType<WeldalioWindow>().FindVisualChildren<IChartGroupDataInterface>();
                    var chartGroup = chartGroupList?.FirstOrDefault();
                    if (chartGroup == null)
                    {
                        cefWebCenter.CallError(dic, "chart group not found");
                        // This return leaves only the lambda, so CallSuccess is skipped for this
                        // call.
                        return;
                    }
                    var startTime = UnixTimeStampToDateTime(startTimestamp);
                    cefWebCenter.CallSuccess(dic, "success");
                });
            } catch (Exception e)
            {
                cefWebCenter.CallError(dic, "internal error: " + e.Message);
            }
        }

        public void OpenIndexManager(dynamic dic = null)
        {
            // The type string is passed unchanged to ShowFuncEditor as its second argument.
            dynamic typeStr = cefWebCenter.instance.getStringProperty(dic, "type");
            if (string.IsNullOrEmpty((string)typeStr))
            {
                cefWebCenter.CallError(dic, "param error");
                return;
            }
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var chartGroupList = m_CefWinformBrowser.GetNearestLogicalParentWithType<WeldalioWindow>().FindVisualChildren<IChartGroupDataInterface>();

                    // This check guards only against a null result from the search.
                    if (chartGroupList != null)
                        chartGroupList.First().ShowFuncEditor(null, typeStr, null);
                    cefWebCenter.CallSuccess(dic, "success");
                });
            }
            catch (Exception e)
            {
                cefWebCenter.CallError(dic, "internal error: " + e.Message);
            }
        }

        /// <summary>
        /// 获取当前已安装策略
        /// </summary>
        /// <param name="dic"></param>
        public string GetInstallStrategy(dynamic dic= null)
        {
            List<object> strategiesList = new List<object>();
            // Resolves to <base directory>/users/<current user>/index_setting/index_show.ini.
            string strSettingPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "index_setting", "index_show.ini");
            if (!File.Exists(strSettingPath))
            {
                // A missing settings file gives an empty JSON array, "[]".
                return System.Text.Json.JsonSerializer.Serialize(strategiesList);
            }
            var unifiedDesc = WeldalioHelper.ParseIniFile(strSettingPath, WeldalioHelper.ParseIniFlag.Unified);
            // Reads the "Candle" key in the SHSZ section, defaulting to empty, and splits it on
            // commas with empty entries dropped, so "A,,StrategyMain_abc" becomes ["A",
            // "StrategyMain_abc"].
            List<string> list = ini_file.GetPrivateProfileString(unifiedDesc, QuotationLayoutKeys.SHSZ, "Candle", string.Empty)
            .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var item in list)
            {
                // Only entries with this prefix count, and stripping it gives the script id, so
                // "StrategyMain_abc" yields "abc".
                if (item.StartsWith("StrategyMain_"))
                {
                    string strategyString = item.Substring("StrategyMain_".Length);
                    var script = PineScriptManagerImpl.GetInstance().GetScriptByID(strategyString);
                    // Ids that the script manager cannot resolve are left out of the result.
                    if (script != null)
                    {
                        strategiesList.Add(new
                        {
                            id = strategyString,
                            name = script.Name,
                        });
                    }
                }
            }
            // Produces an array of {id, name} objects in the order the entries appear in the ini
            // value.
            return System.Text.Json.JsonSerializer.Serialize(strategiesList);
        }


    }
}
