/*
 * Handles candle-chart indicator work for the embedded web page and the desktop UI. Add and remove
 * requests are queued onto the WPF dispatcher, and the actual change is left to a console command.
 * Each page's indicator list is stored as a comma-separated "Candle" key in a per-user
 * index_show.ini, which helpers here read back into the charts or rewrite. Web-callable methods
 * read their inputs from the dynamic dic argument and report back to the page through
 * cefWebCenter.CallSuccess or CallError.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CefSharp;
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.UI.Theming;
using Weldalio.Util;
using System.IO;
using Weldalio.Core.DataModel;
using System.Linq;
using Weldalio.Sdk.Util;

namespace Weldalio.Sdk.WebIntegration
{
    partial class Util_cef_dispatch : base_cef_dispatch
    {
        /// <summary>
        /// 在k线图中添加一个指标
        /// </summary>
        public static void AddCandleIndicator(string pageName, string id, IPineScript pineScript)
        {
            // BeginInvoke queues the work on the UI thread and returns at once, so the indicator
            // may not be added yet when this method returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    IndicatorOperationArgs args = new IndicatorOperationArgs()
                    {
                        IsAdd = true,
                        PageName = pageName,
                        IndicatorId = id,
                        PineScript = pineScript
                    };
                    ConsoleCommands.IndicatorOperationCommand.command.Execute(args, Application.Current.MainWindow);

                    // The match is exact and case-sensitive, and it runs after the add command has
                    // executed.
                    if (pineScript.Type == "Strategy")
                    {
                        CurrentStrategyContext.CurrentStrategyId = id;
                    }
                }));
        }

        /// <summary>
        /// 在k线图中删除一个指标
        /// </summary>
        public static void RemoveCandleIndicator(string pageName, string id, IPineScript pineScript)
        {
            // The work is queued the same way as in AddCandleIndicator, with IsAdd false, and
            // CurrentStrategyContext is left unchanged.
            Application.Current.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    IndicatorOperationArgs args = new IndicatorOperationArgs()
                    {
                        IsAdd = false,
                        PageName = pageName,
                        IndicatorId = id,
                        PineScript = pineScript
                    };
                    ConsoleCommands.IndicatorOperationCommand.command.Execute(args, Application.Current.MainWindow);
                }));
        }

        public static string GetFullId(string id, IPineScript pineScript)
        {
            return IndicatorEntity.GetFullId(id, pineScript);
        }

        /// <summary>
        /// Returns silently if there is no main window or no ini file. Otherwise it hands the
        /// page's ids to every IChartGroupDataInterface found under the main window. Empty entries
        /// are dropped but ids are not trimmed, so "MA,,BOLL," gives [MA, BOLL].
        /// </summary>
        private static void ReloadIndicatorList(string pageName)
        {
            Window mainWindow = Application.Current?.MainWindow;
            if (mainWindow == null)
                return;
            string iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users",
                Helpers.GetCurUserName(),
                "index_setting",
                "index_show.ini");
            if (!File.Exists(iniPath))
                return;
            IniDictionary oIni = WeldalioHelper.ParseIniFile(iniPath, WeldalioHelper.ParseIniFlag.AllowNoQuote);
            List<string> indicatorIds = ini_file.GetPrivateProfileString(oIni, pageName, "Candle", string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var chartGroup in VirtualTreeHelpers.FindVisualChildren<IChartGroupDataInterface>(mainWindow))
            {
                chartGroup.ReloadIndicators(indicatorIds, pageName);
            }
        }
        
        /// <summary>
        /// Renames an entry in the candle_index layout value of both the given page and
        /// "MultiPeriodStock". Every exact match is replaced, and the value is written back only if
        /// something changed. For example, "MA,BOLL" with MA renamed to EMA becomes "EMA,BOLL,",
        /// with a trailing comma added.
        /// </summary>
        private static void UpdateCandleIndexConfig(string pageName, string oldName, string newName)
        {
            foreach (string ln in new string[] { pageName, "MultiPeriodStock" })
            {
                var v = personal_center.instance.GetLayoutValue(ln, "candle_index");
                if (!string.IsNullOrEmpty(v))
                {
                    var splits = v.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    var x = false;
                    for (var i = 0; i < splits.Count; i++)
                    {
                        if (splits[i] == oldName)
                        {
                            splits[i] = newName;
                            x = true;
                        }
                    }
                    if (x)
                    {
                        var changedv = String.Join(",", splits) + ",";
                        personal_center.instance.SetValue("layout_set/layout_btn_state/" + ln + "/candle_index", changedv, true);
                    }
                }
            }
        }

        /// <summary>
        /// The starting list comes from the page's Candle key, then the "Default" section, then the
        /// built-in SHSZ indicators. Entries are trimmed and empty ones dropped. The user folder
        /// comes from the login token account, not from Helpers.GetCurUserName as in
        /// ReloadIndicatorList.
        /// </summary>
        private static void UpdateCandleIndicatorList(string pageName, Action<List<string>> modifier )
        {
            string userName = NewProtocol.CurrentToken.Info.Account;
            string resourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", userName, "index_setting", "index_show.ini");
            // Creating the folder first lets the write below succeed for a user who has no
            // settings file yet.
            Directory.CreateDirectory(Path.GetDirectoryName(resourcePath));
            var iniDic = WeldalioHelper.ParseIniFile(resourcePath, WeldalioHelper.ParseIniFlag.AllowNoQuote);
            var rt = ini_file.GetPrivateProfileString(iniDic, pageName, "Candle", string.Empty);
            if (string.IsNullOrEmpty(rt))
            {
                rt = ini_file.GetPrivateProfileString(iniDic, "Default", "Candle", string.Empty);
            }

            var ids = new List<string>();
            if (!string.IsNullOrEmpty(rt))
            {
                ids = rt.Split(',').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToList();
            }
            else
            {
                //如果没有配置，那么用默认的沪深京
                 ids = IndicatorConfigManager.Instance.GetCandleIndicators(QuotationLayoutKeys.SHSZ).ToList();
            }
            // The modifier edits the list in place, and whatever it holds afterwards is what gets
            // written.
            modifier(ids);
            // Removing every copy and then appending one leaves exactly one CFQ entry, and it
            // comes last: [CFQ, MA, CFQ] becomes [MA, CFQ].
            if(ids.Contains(indictorskeys.CandleCFQSet))
            {
                ids.RemoveAll((string x) => { return x == indictorskeys.CandleCFQSet; });
                ids.Add(indictorskeys.CandleCFQSet);
            }
            // Joined without a trailing comma, unlike the layout value written in
            // UpdateCandleIndexConfig.
            var values = String.Join(",", ids);
            WinApi.WritePrivateProfileString(pageName, "Candle", values, resourcePath);
        }

        /// <summary>
        /// 获取指标配置
        /// </summary>
        public void getPineScriptInstall(dynamic dic = null)
        {
            var id = cefWebCenter.instance.getStringProperty(dic, "scriptId");
            if (!string.IsNullOrEmpty(id))
            {
                IPineScript pineScript = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(id);
                if (pineScript == null)
                {
                    cefWebCenter.CallError(dic, "script not exist");
                    return;
                }
                // Installation is judged only against the SHSZ candle set, using ContainsId's
                // prefix-tolerant match.
                var exist = IndicatorConfigManager.Instance.GetCandleIndicators(QuotationLayoutKeys.SHSZ);
                bool bo = ContainsId(exist, id);
                // The result goes to the page as the string "true" or "false", not as a boolean.
                cefWebCenter.CallSuccess(dic, bo?"true":"false");
            }
            else
            {
                cefWebCenter.CallError(dic, "scriptId is empty");
            }

        }

        /// <summary>
        /// Names containing an underscore are compared by the text after their first underscore,
        /// and other names are compared whole. For example, "abc_123" matches "123", and "a_b_c"
        /// matches "b_c". An empty or null id never matches.
        /// </summary>
        public static bool ContainsId(HashSet<string> names, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            foreach (var name in names)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    var indedx = name.IndexOf('_');
                    if (indedx >= 0)
                    {
                        if (name.Substring(indedx + 1) == id)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (name == id)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void closePineScriptEdit(dynamic dic = null)
        {
            // The close is queued on the UI thread, and success is reported right away, before the
            // pane has actually closed.
            Application.Current.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    OpenQuotePageRightEventArgs args = new OpenQuotePageRightEventArgs();
                    args.Operation = OpenQuotePageRightEventArgs.Action.Close;
                    ConsoleCommands.OpenQuotePageRightPageCommand.command.Execute(args, Application.Current.MainWindow);
                }));
            cefWebCenter.CallSuccess(dic, "");
        }

        /// <summary>
        /// Because the method is async void, the caller cannot await it, so failures from reading
        /// "cefparams", fetching the block data or running the callback are caught and sent to the
        /// error callback instead. If the success callback is missing or disposed, nothing is sent
        /// to the page.
        /// </summary>
        public async void getCustomBlockQuery(dynamic dic = null)
        {
            try
            {
                int bidType = cefWebCenter.instance.getProperty<int>(dic, "cefparams");
                var callName = (IJavascriptCallback) cefWebCenter.instance.getCallbackProperty(dic, "success");

                if (callName != null && !callName.IsDisposed)
                {
                    var json = NewProtocol.BlockStock.GetBlockXn(bidType);
                    await callName.ExecuteAsync(json);
                }
            }
            catch (Exception e)
            {
                cefWebCenter.CallError(dic, e.Message);
            }
        }
    }
}
