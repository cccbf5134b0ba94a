/*
 * Exposes the candle chart's indicators and drawings to callers as JSON, and lets them add,
 * install or remove indicators. The target chart is found in the main window's visual tree: the
 * first CandleChartGroup that is not a mini chart. Its IndicatorGroupName decides which entries
 * are marked active, and its Security decides which candidates apply. Adding a PineScript first
 * test-runs the source, then creates and saves the script, registers it through
 * IndicatorUpdateHelper for the SHSZ layout page, and shows it on every non-mini candle group.
 * Removals and installs also go through IndicatorUpdateHelper or a console command. Afterwards the
 * code refreshes the indicator bar or clears the candle cache so the change shows up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Newtonsoft.Json.Linq;
using Weldalio.Util;

namespace Product.Voyager
{
    /// <summary>
    /// 指标和画线服务
    /// </summary>
    public class IndicatorService
    {
        /// <summary>
        /// Keys in key_to_display_name that start with this prefix, in any case, count as built-in
        /// candle indicators in DeleteIndex.
        /// </summary>
        private const string CANDLE_KEY_PREFIX = "candle";
        /// <summary>
        /// Element type strings. The same values are compared with script and model types, written
        /// into the JSON elementType field, and lower-cased for matching in GetElements.
        /// </summary>
        private const string ELEMENT_TYPE_PINESCRIPT = "PineScript";
        private const string ELEMENT_TYPE_STRATEGY = "Strategy";
        private const string ELEMENT_TYPE_PATTERN = "Pattern";
        private const string ELEMENT_TYPE_OTHER_INDICATOR = "otherIndicator";
        private const string ELEMENT_TYPE_DRAWING = "drawing";
        /// <summary>
        /// Chart type values. They are written into the JSON chartType field and passed to
        /// CloseQuoteIndex to close an indicator on the main or sub chart.
        /// </summary>
        private const string CHART_TYPE_MAIN = "main";
        private const string CHART_TYPE_SUB = "sub";

        /// <summary>
        /// Maps display names of Python indicators to pack keys, ignoring case. In this class only
        /// the keys are read, as a membership test in DeleteIndex.
        /// </summary>
        private static readonly Dictionary<string, string> PythonIndicatorNameToKeyDict = new(StringComparer.OrdinalIgnoreCase)
        {
            { "主图七彩K线", "UMAIN_主图七彩K线" },
            { "一目均衡表", "UFUTU_一目均衡表" },
            { "DMA", "UFUTU_DMA" },
            { "SAR", "UFUTU_SAR" },
            { "融资融券", "UFUTU_融资融券" },
            { "ARBR", "UFUTU_ARBR" },
            { "BBI", "UFUTU_BBI" },
            { "DPO", "UFUTU_DPO" },
            { "MTM", "UFUTU_MTM" },
            { "TRIX", "UFUTU_TRIX" },
            { "新DMA", "UFUTU_新DMA" }
        };

        /// <summary>
        /// 关闭指标
        /// </summary>
        public static bool DeleteIndex(string indexName, bool isRemove = true)
        {
            try
            {
                // All lookups and updates in this method run against the SHSZ layout page.
                var pageName = QuotationLayoutKeys.SHSZ;

                IndicatorConfigManager.Instance.GetCandleIndicators(pageName);
                // Builds a map from display name to the first matching candle key. GroupBy merges
                // display names that differ only in case, so ToDictionary never sees a duplicate
                // key. The dictionary itself uses the default comparer, so a lookup must match the
                // grouped name's casing exactly, while the Python table matches any case.
                var builtInNameToKeyDict = system_variable_instance.instance.key_to_display_name
                    .Where(pair => pair.Key.StartsWith(CANDLE_KEY_PREFIX, StringComparison.OrdinalIgnoreCase))
                    .GroupBy(pair => pair.Value, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First().Key);

                // Built-in and Python indicators are only closed on both charts, never removed
                // from the list, and this branch returns true whatever isRemove is.
                if (builtInNameToKeyDict.TryGetValue(indexName, out _) || PythonIndicatorNameToKeyDict.TryGetValue(indexName, out _))
                {
                    NavigationService.CloseQuoteIndex(indexName, CHART_TYPE_MAIN);
                    NavigationService.CloseQuoteIndex(indexName, CHART_TYPE_SUB);
                    return true;
                }

                // For other names, look up a script by name first, then treat indexName as a
                // script ID.
                var pine = PineScriptManagerImpl.GetInstance().GetScriptByName(indexName);
                pine ??= PineScriptManagerImpl.GetInstance().GetScriptByID(indexName);
                string fullId = null;
                if (pine != null)
                {
                    fullId = IndicatorEntity.GetFullId(pine.ID, pine);
                }
                else
                {
                    // With no script found, indexName counts as a script-style pack only when some
                    // PinePrefix + indexName is a key of the user pack models. The first prefix
                    // that matches wins.
                    var allModels = IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic();
                    foreach (var prefix in IndicatorEntity.PinePrefix)
                    {
                        if (allModels.ContainsKey(prefix + indexName))
                        {
                            fullId = prefix + indexName;
                            break;
                        }
                    }
                }
                // An empty fullId means the name matched nothing, so the method returns false
                // without touching the charts.
                if (!string.IsNullOrEmpty(fullId))
                {
                    // With isRemove false, the indicator stays in the configured list and is only
                    // closed on the main and sub charts.
                    if (!isRemove)
                    {
                        NavigationService.CloseQuoteIndex(indexName, CHART_TYPE_MAIN);
                        NavigationService.CloseQuoteIndex(indexName, CHART_TYPE_SUB);
                        return true;
                    }
                    if (pine != null)
                    {
                        return RemoveScriptIndicator(pageName, pine);
                    }
                    else
                    {
                        // In this branch pine is null, so id is indexName and the entry is removed
                        // by name. The bar is refreshed only when the update reports Success.
                        var id = pine?.ID ?? indexName;
                        var result = IndicatorUpdateHelper.UpdateIndicatorList(id, indexName, pine, false, pageName);
                        if (result == IndicatorUpdateHelper.UpdateResult.Success)
                        {
                            RefreshCandleIndicatorBar(pageName);
                            return true;
                        }
                        return false;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message and reported as false.
                LoggerAi.Error($"DeleteIndex 异常: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 刷新"已添加指标"栏，使删除操作实时生效。
        /// </summary>
        private static void RefreshCandleIndicatorBar(string pageName)
        {
            var chartGroup = GetCandleChartGroup();
            // A missing or hidden chart group is not reloaded.
            if (chartGroup == null || !chartGroup.IsVisible) return;
            // Re-reads the configured indicator IDs after the change and passes them to the chart
            // group, which rebuilds its bar from them.
            var indicatorIds = IndicatorConfigManager.Instance.GetCandleIndicators(pageName).ToList();
            chartGroup.ReloadIndicators(indicatorIds, pageName);
        }

        /// <summary>
        /// 删除脚本类指标（PineScript/Strategy/Pattern）
        /// </summary>
        private static bool RemoveScriptIndicator(string pageName, IPineScript pine)
        {
            // 创建删除脚本的参数
            var args = new IndicatorOperationArgs
            {
                IsAdd = false,
                PageName = pageName,
                IndicatorId = pine.ID,
                PineScript = pine
            };

            // 使用 ConsoleCommands.IndicatorOperationCommand 执行删除操作
            var command = ConsoleCommands.IndicatorOperationCommand.command;
            // The command runs with the main window as its target. Success is then judged from the
            // configuration, not from the command.
            command.Execute(args, System.Windows.Application.Current.MainWindow);

            // 检查删除是否成功
            var candleIds = IndicatorConfigManager.Instance.GetCandleIndicators(pageName).ToList();
            var fullId = IndicatorEntity.GetFullId(pine.ID, pine);
            // Removal counts as done when the script's full ID is no longer among the page's
            // candle indicators. If the ID was never listed, this also returns true.
            return !candleIds.Contains(fullId);
        }

        /// <summary>
        /// 获取主图的CandleChartGroup
        /// </summary>
        public static CandleChartGroup GetCandleChartGroup()
        {
            var mainWindow = System.Windows.Application.Current?.MainWindow;
            if (mainWindow == null) return null;

            // Searches the whole visual tree of the main window and returns the first group that
            // is not a mini chart. Returns null if there is no such group or no main window.
            var allChartGroups = LayoutAnalyzer.FindVisualChildren<CandleChartGroup>(mainWindow);
            foreach (var chartGroup in allChartGroups.ToList())
            {
                // 如果当前对象不为空且不是小图，则符合条件
                if (!chartGroup.IsMiniChart)
                {
                    return chartGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取主图的TrendChartGroup（分时图）
        /// </summary>
        public static TrendChartGroup GetTrendChartGroup()
        {
            var mainWindow = System.Windows.Application.Current?.MainWindow;
            if (mainWindow == null) return null;

            // Same first-non-mini search as GetCandleChartGroup, over TrendChartGroup controls.
            var allChartGroups = LayoutAnalyzer.FindVisualChildren<TrendChartGroup>(mainWindow);
            foreach (var chartGroup in allChartGroups.ToList())
            {
                // 如果当前对象不为空且不是小图，则符合条件
                if (!chartGroup.IsMiniChart)
                {
                    return chartGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// 生成唯一的 IndicatorName
        /// </summary>
        public static string GenerateUniqueIndicatorName(string indexName, bool isMain, string sourceCode)
        {
            var param = new PineScriptParam
            {
                Name = indexName,
                Type = ELEMENT_TYPE_PINESCRIPT,
                PineScriptObject = sourceCode
            };
            // Each call creates a new script in the manager, so the name is unique because the
            // manager's ID is. UpdateScript then applies the same parameters again.
            var pine = PineScriptManagerImpl.GetInstance().CreateScript(param);
            PineScriptManagerImpl.GetInstance().UpdateScript(pine.ID, param);
            var id = pine.ID;
            // The prefix records the chart. An ID of 42 gives PineScriptMain_42 for the main chart
            // and PineScript_42 otherwise. AddPineScripIndicatorAsync strips this prefix to get
            // the ID back.
            return isMain ? $"PineScriptMain_{id}" : $"PineScript_{id}";
        }

        /// <summary>
        /// 添加派生类指标
        /// </summary>
        public static async Task<string> AddPineScripIndicatorAsync(string indexName, bool isMain, string sourceCode)
        {
            try
            {
                var helper = new CandlePineScriptFormulaDataHandler();
                // The script is test-run against this fixed security before anything is created.
                var security = new Weldalio.Core.Security("USZA300033");
                var toastResult = await helper.TestPineScript(security, sourceCode);
                // A failed test is detected by a fixed failure word in the result message. That
                // message is returned to the caller, and nothing is created or saved.
                if (toastResult.Msg.Contains("失败"))
                {
                    LoggerAi.Info(toastResult.Msg);
                    return toastResult.Msg;
                }

                // From here on, indexName holds the generated prefixed name, which becomes both
                // the model name and its indicator key.
                indexName = GenerateUniqueIndicatorName(indexName, isMain, sourceCode);
                var model = new IndicatorModel
                {
                    Name = indexName,
                    IsMain = isMain,
                    IsDraft = false,
                    Description = "AI创建的pineScript指标",
                    Params = "",
                    SourceCode = sourceCode,
                    IsReadonly = false,
                    IndicatorKey = indexName,
                    Type = ELEMENT_TYPE_STRATEGY, // pineScript类型应该是：type: Strategy
                    ExtraYLines =""
                };

                // Saves the model as a script file before the indicator list is updated.
                IndicatorFileHelper.TrySavePineScriptFile(model, false, true);
                // 加载到图表
                var pageName = QuotationLayoutKeys.SHSZ;
                string realId = null;
                IPineScript pineScript = null;
                // Recovers the script ID from the generated name (PineScriptMain_42 gives 42) and
                // reloads that script. If neither prefix matches, realId and pineScript stay null
                // and the full name is used as the ID below.
                if (indexName.StartsWith("PineScriptMain_", StringComparison.Ordinal))
                {
                    realId = indexName.Substring("PineScriptMain_".Length);
                    pineScript = PineScriptManagerImpl.GetInstance().GetScriptByID(realId);
                }
                else if (indexName.StartsWith("PineScript_", StringComparison.Ordinal))
                {
                    realId = indexName.Substring("PineScript_".Length);
                    pineScript = PineScriptManagerImpl.GetInstance().GetScriptByID(realId);
                }
                var result = IndicatorUpdateHelper.UpdateIndicatorList(
                    indicatorId: realId ?? indexName,
                    indicatorName: pineScript?.Name,
                    script: pineScript,
                    isAdd: true,
                    pageName: pageName);
                // A failed registration returns a message naming the result. The script and its
                // saved file already exist at this point.
                if (result != IndicatorUpdateHelper.UpdateResult.Success)
                {
                    LoggerAi.Error($"AddPineScripIndicatorAsync 添加指标失败 indexName={indexName} result={result}");
                    return $"添加失败: {result}";
                }

                // 2. 获取主图表 (MainWindow 包含周期选择和指标条)
                var mainWindow = System.Windows.Application.Current?.MainWindow;
                // When the main window is missing, the indicator is already registered and only
                // the chart refresh is skipped.
                if (mainWindow == null) return "主窗口为空，无法刷新图表";

                var allChartGroups = LayoutAnalyzer.FindVisualChildren<CandleChartGroup>(mainWindow);
                // Unlike GetCandleChartGroup, this loop touches every non-mini candle group, not
                // only the first.
                foreach (var chartGroup in allChartGroups.ToList())
                {
                    if (!chartGroup.IsMiniChart)
                    {
                        // 调用ShowChart方法，自动匹配
                        if (pineScript != null && realId != null)
                        {
                            // Showing the chart needs both the ID and the loaded script, so a name
                            // without a recognised prefix is registered but not shown.
                            chartGroup.ShowChart(realId, pineScript.Name, isMain);
                        }
                        // 刷新图表
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The data feed restart is queued at ApplicationIdle priority. It runs
                            // after pending dispatcher work rather than inside this loop.
                            chartGroup.RestartDataFeed();
                        }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    }
                }
                return "添加成功";
            }
            catch (Exception ex)
            {
                // Exceptions, including those from the test run, come back as a failure message
                // instead of being thrown.
                LoggerAi.Error($"异常: {ex.Message}");
                return $"操作失败: {ex.Message}";
            }
        }

        /// <summary>
        /// 根据传入的元素类型获取对应的图表元素
        /// </summary>
        public static JArray GetElements(string elementType)
        {
            // The result is an array of arrays: [indicators, drawings] for no type or an unknown
            // type, [drawings] for drawing, and [filtered indicators] for one of the four
            // indicator types.
            var result = new JArray();
            // Both lists are gathered up front, whichever type is asked for.
            var indicators = GetIndicators();
            var drawings = DrawLineService.GetListChartElements();

            if (string.IsNullOrEmpty(elementType))
            {
                result.Add(indicators);
                result.Add(drawings);
                return result;
            }

            // Matching ignores surrounding spaces and case, so " Drawing " selects drawings.
            string normalized = elementType.Trim().ToLowerInvariant();
            if (normalized == ELEMENT_TYPE_DRAWING.ToLowerInvariant())
            {
                result.Add(drawings);
                return result;
            }

            var indicatorTypes = new HashSet<string>
            {
                ELEMENT_TYPE_PINESCRIPT.ToLowerInvariant(),
                ELEMENT_TYPE_STRATEGY.ToLowerInvariant(),
                ELEMENT_TYPE_PATTERN.ToLowerInvariant(),
                ELEMENT_TYPE_OTHER_INDICATOR.ToLowerInvariant()
            };
            if (indicatorTypes.Contains(normalized))
            {
                var filtered = new JArray();
                foreach (var item in indicators)
                {
                    string curType = item["elementType"]?.ToString()?.ToLowerInvariant();
                    if (curType == normalized)
                    {
                        // otherIndicator entries also need isClientOriginalIndicator set to true.
                        // A missing flag counts as not true, so the entry is skipped.
                        if (normalized == ELEMENT_TYPE_OTHER_INDICATOR.ToLowerInvariant() &&
                            item["isClientOriginalIndicator"]?.Value<bool>() != true)
                        {
                            continue;
                        }
                        filtered.Add(item);
                    }
                }
                result.Add(filtered);
                return result;
            }

            // An unrecognised type falls back to returning everything, the same as an empty one.
            result.Add(indicators);
            result.Add(drawings);
            return result;
        }

        /// <summary>
        /// 获取周期列表
        /// </summary>
        /// <returns></returns>
        public static JArray GetPeriods()
        {
            var result = new JArray();
            var tags = FindUiHelper.GetAllPeriodTags();

            foreach (var tag in tags)
            {
                // Each period tag carries its command info in Tag. Tags without it, or with an
                // empty name, are skipped. The rest become periodName/periodID pairs, with the ID
                // taken from the period's Key.
                var cmdInfo = tag.Tag as QuotationBarCommandInfo;
                if (cmdInfo != null && !string.IsNullOrEmpty(cmdInfo.name))
                {
                    var basicPeriod = new JObject
                    {
                        { "periodName", cmdInfo.name },
                        { "periodID", cmdInfo.period.Key }
                    };
                    result.Add(basicPeriod);
                }
            }
            return result;
        }

        /// <summary>
        /// 判断脚本是否可编辑 / Check if script is editable
        /// 检查脚本的所有者
        /// </summary>
        private static bool IsEditable(IPineScript script)
        {
            // 用户自己的脚本可编辑，平台内置脚本不可编辑
            return script.Owner == "user";
        }

        /// <summary>
        /// 功能套装和图表指标
        /// </summary>
        public static JArray GetIndicators()
        {
            var indicatorCandidates = new JArray();

            // With no main candle group there is nothing to read active state from, so an empty
            // array is returned.
            var chartGroup = GetCandleChartGroup();
            if (chartGroup == null)
            {
                return indicatorCandidates;
            }

            // The keys stored under candle_index for the chart group's layout decide which entries
            // are marked active.
            var selectedList = GetIndicatorKeys(chartGroup.IndicatorGroupName);

            // 脚本类型：从PineScriptManager获取
            foreach (var script in PineScriptManagerImpl.GetInstance().GetAllScripts())
            {
                string elementType = GetIndicatorType(script);
                // Every script in the manager is listed, whether or not it is on the chart.
                // Overlay scripts go to the main chart and all others to the sub chart. isActive
                // matches the stored keys by ID or by name.
                var indicatorModel = new JObject
                {
                    { "elementId", script.ID },
                    { "elementName", script.Name },
                    { "elementType", elementType },
                    { "chartType", script.Model == "overlay" ? CHART_TYPE_MAIN : CHART_TYPE_SUB },
                    { "indicatorType", script.Owner },
                    { "editable", IsEditable(script)},
                    { "isActive", selectedList.Contains(script.ID) || selectedList.Contains(script.Name) },
                    { "isClientOriginalIndicator", false }
                };
                indicatorCandidates.Add(indicatorModel);
            }
            // Adds display names to the stored keys, because panel buttons and menus are matched
            // by their visible text.
            var namesToCheck = new HashSet<string>(selectedList);
            foreach (var key in selectedList)
            {
                // Keys known to key_to_display_name, except the Boll pack key, are turned into
                // their toggle-button text. The Boll key and unknown keys go through RecoverValue
                // instead.
                if (!key.Equals(indictorskeys.CandleBollMelviNexPack) &&
                    system_variable_instance.instance.key_to_display_name.ContainsKey(key))
                {
                    namesToCheck.Add(IndexConfigs.GetTurnBtnContent(key));
                }
                else
                {
                    namesToCheck.Add(ChartHelpers.RecoverValue(key));
                }
            }

            // 从可缩放面板提取指标名
            AddIndicatorsFromScalable(indicatorCandidates, namesToCheck, false, CHART_TYPE_SUB);
            // The sub panel is read before the main one, so a name found on both keeps the sub
            // chart type. Names already used by scripts are skipped on both panels.
            AddIndicatorsFromScalable(indicatorCandidates, namesToCheck, true, CHART_TYPE_MAIN);
            return indicatorCandidates;
        }

        /// <summary>
        /// 指标管理器企业版完整候选列表。
        /// </summary>
        public static JArray GetIndicatorManagerAvailableOtherIndicators()
        {
            var indicatorCandidates = new JArray();

            var chartGroup = GetCandleChartGroup();
            if (chartGroup == null)
            {
                return indicatorCandidates;
            }

            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Candidates come from GetIndicatorManagerCandidates for the chart's security, in that
            // order. The first entry for each display name wins, compared without case, and empty
            // display names are dropped.
            foreach (var indicator in GetIndicatorManagerCandidates(chartGroup.Security))
            {
                string displayName = GetDisplayIndicatorName(indicator.PackName);
                if (string.IsNullOrEmpty(displayName) || names.Contains(displayName))
                {
                    continue;
                }

                // Only entries whose syntax flags classify them as otherIndicator are offered.
                if (!string.Equals(GetIndicatorElementType(indicator), ELEMENT_TYPE_OTHER_INDICATOR, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Candidates are never marked active. User packs are editable and typed as user;
                // all others are typed as system and flagged client-original.
                var indicatorModel = new JObject
                {
                    { "elementId", indicator.PackName },
                    { "elementName", displayName },
                    { "elementType", ELEMENT_TYPE_OTHER_INDICATOR },
                    { "chartType", indicator.IsMainPack ? CHART_TYPE_MAIN : CHART_TYPE_SUB },
                    { "indicatorType", indicator.IsDiyPack ? "user" : "system" },
                    { "editable", indicator.IsDiyPack },
                    { "isActive", false },
                    { "isCandidate", true },
                    { "isClientOriginalIndicator", !indicator.IsDiyPack }
                };
                indicatorCandidates.Add(indicatorModel);
                names.Add(displayName);
            }
            return indicatorCandidates;
        }

        /// <summary>
        /// Installs and loads a candidate chosen by pack name or display name. Returns false only
        /// when the update helper fails. No chart, a blank name, no match, or a match that is not
        /// otherIndicator all return true with no change; matchedCandidate tells the caller whether
        /// a candidate was found. displayName stays the input unless a match supplies its display
        /// name.
        /// </summary>
        public static bool EnsureIndicatorManagerCandidateInstalledAndLoaded(string indicatorName, out string displayName, out bool matchedCandidate)
        {
            displayName = indicatorName;
            matchedCandidate = false;
            var chartGroup = GetCandleChartGroup();
            if (chartGroup == null || string.IsNullOrWhiteSpace(indicatorName))
            {
                return true;
            }

            string targetDisplayName;
            var indicator = FindIndicatorManagerCandidate(chartGroup.Security, indicatorName, out targetDisplayName);
            if (indicator == null)
            {
                return true;
            }

            displayName = targetDisplayName;
            matchedCandidate = true;
            if (!string.Equals(GetIndicatorElementType(indicator), ELEMENT_TYPE_OTHER_INDICATOR, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // A system Python pack is copied into the user's candle folder before loading. User
            // packs and non-Python packs are loaded in place.
            if (!indicator.IsDiyPack && indicator.IsPythonPack)
            {
                CopySystemIndicatorToUserDirectory(indicator.PackName);
            }

            // The pack's flags are forwarded so the helper knows the chart and script language.
            // The page is SHSZ, as elsewhere in this class.
            var result = IndicatorUpdateHelper.UpdateIndicatorList(
                indicator.PackName,
                displayName,
                null,
                true,
                QuotationLayoutKeys.SHSZ,
                indicator.IsMainPack,
                indicator.IsPythonPack,
                indicator.IsMyLanguageSyntax,
                indicator.IsStrategySyntax,
                indicator.IsPatternSyntax,
                indicator.IsPineScriptSyntax);

            bool success = result == IndicatorUpdateHelper.UpdateResult.Success;
            if (!success)
            {
                LoggerAi.Error($"AddSystemIndicator 安装并加载待选指标失败 indicatorName={displayName} packName={indicator.PackName} result={result}");
                return false;
            }

            // On success, cached candle indicators are cleared so the next read sees the new
            // entry.
            IndicatorConfigManager.Instance.ClearCandleCache();
            return true;
        }

        /// <summary>
        /// Returns the first candidate whose pack name or display name equals the trimmed input,
        /// ignoring case, in the order given by GetIndicatorManagerCandidates. With no match it
        /// returns null, and displayName keeps the untrimmed input.
        /// </summary>
        private static IndicatorPackInfo FindIndicatorManagerCandidate(Weldalio.Core.Security security, string indicatorName, out string displayName)
        {
            displayName = indicatorName;
            string normalized = indicatorName.Trim();
            foreach (var indicator in GetIndicatorManagerCandidates(security))
            {
                string curDisplayName = GetDisplayIndicatorName(indicator.PackName);
                if (string.Equals(indicator.PackName, normalized, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(curDisplayName, normalized, StringComparison.OrdinalIgnoreCase))
                {
                    displayName = curDisplayName;
                    return indicator;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies a pack folder from modules/System_Index under the base directory into
        /// users/&lt;current user&gt;/function/candle. If packName.py already exists there, it
        /// returns true without copying; otherwise it returns the result of the copy.
        /// </summary>
        private static bool CopySystemIndicatorToUserDirectory(string packName)
        {
            string sourceDir = System.IO.Path.Combine(Weldalio.Sdk.IndicatorFileManager.BaseDir, "modules", "System_Index", packName);
            string targetDir = System.IO.Path.Combine(
                Weldalio.Sdk.IndicatorFileManager.BaseDir,
                "users",
                Helpers.GetCurUserName(),
                "function",
                "candle");

            if (System.IO.File.Exists(System.IO.Path.Combine(targetDir, packName + ".py")))
            {
                return true;
            }
            return Weldalio.DataVisualization.Component.IndicatorFileManager.Copy(sourceDir, targetDir, false);
        }

        /// <summary>
        /// Builds the candidate list in a fixed order: one fixed entry, the listZhutuPackname
        /// packs, the pack list for the account's level, the futures pack when the security
        /// qualifies, system Python files, user Python files, then non-draft custom models. Callers
        /// that match or deduplicate keep the earlier entry.
        /// </summary>
        private static List<IndicatorPackInfo> GetIndicatorManagerCandidates(Weldalio.Core.Security security)
        {
            // The account level chooses between the Level1 and Level2 pack lists, and also
            // controls whether one system file is offered below.
            bool isLevel2 = Weldalio.Core.Auth.V1.AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport);
            var candidates = new List<IndicatorPackInfo>
            {
                new IndicatorPackInfo("一目均衡表", false, false, true, false, false, false, false, false)
            };

            foreach (var packName in CommonPackName.listZhutuPackname)
            {
                candidates.Add(new IndicatorPackInfo(packName, true, false, false, false, false, false, false, false));
            }

            var applicablePackNames = isLevel2
                ? CommonPackName.Level2ListMelvinexPackname
                : CommonPackName.Level1ListMelvinexPackname;

            foreach (var packName in applicablePackNames)
            {
                candidates.Add(new IndicatorPackInfo(packName, false, false, false, false, false, false, false, false));
            }

            if (Helpers.IsQzxFuture(security))
            {
                candidates.Add(new IndicatorPackInfo(indictorskeys.CandleFutureQZXPack, false, false, false, false, false, false, false, false));
            }

            foreach (var systemIndicator in Weldalio.Sdk.IndicatorFileManager.GetCustomIndicatorPathFilesListWithSuffix(false, ".py"))
            {
                // System files are skipped when they duplicate the fixed entry added first, when
                // named F10演示, when named 融资融券 on a China futures market, and when named 主力净额
                // outside Level2.
                if (systemIndicator.PackName == "一目均衡表" ||
                    systemIndicator.PackName == "F10演示" ||
                    (systemIndicator.PackName == "融资融券" && IsChinaFuturesMarket(security.Market)) ||
                    (systemIndicator.PackName == "主力净额" && !isLevel2))
                {
                    continue;
                }
                candidates.Add(systemIndicator);
            }

            candidates.AddRange(Weldalio.Sdk.IndicatorFileManager.GetUserCustomIndicatorDicWithSuffix(".py").Values.ToList());

            // Draft models are left out. Each remaining model becomes a user entry whose syntax
            // flags come from model.Type; a Strategy model sets only the strategy flag.
            foreach (var model in IndicatorConfig.GetCustomIndicatorModels())
            {
                if (model.IsDraft)
                {
                    continue;
                }
                candidates.Add(new IndicatorPackInfo(
                    model.Name,
                    model.IsMain,
                    true,
                    false,
                    model.Type == "MyLanguage",
                    false,
                    model.Type == ELEMENT_TYPE_STRATEGY,
                    model.Type == ELEMENT_TYPE_PATTERN,
                    model.Type == ELEMENT_TYPE_PINESCRIPT));
            }

            return candidates;
        }

        /// <summary>
        /// True when the market is one of the five listed futures markets.
        /// </summary>
        private static bool IsChinaFuturesMarket(Weldalio.Core.Market market)
        {
            return market.IsOneOf(
                Markets.IndexFuture,
                Markets.ShangHaiFutures,
                Markets.DaLianFutures,
                Markets.ZhengZhouFutures,
                Markets.SpecialFutures);
        }

        /// <summary>
        /// Resolves a pack name to its UI name by checking key_to_display_name, then
        /// DicKeyToMainPackName, then falling back to RecoverValue on the pack name. Null or empty
        /// input is returned unchanged.
        /// </summary>
        private static string GetDisplayIndicatorName(string packName)
        {
            if (string.IsNullOrEmpty(packName))
            {
                return packName;
            }

            if (system_variable_instance.instance.key_to_display_name.TryGetValue(packName, out var displayName))
            {
                return displayName;
            }

            if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(packName, out displayName))
            {
                return displayName;
            }

            return ChartHelpers.RecoverValue(packName);
        }

        /// <summary>
        /// Flag precedence is PineScript, then Strategy, then Pattern. A pack with none of these
        /// flags is otherIndicator.
        /// </summary>
        private static string GetIndicatorElementType(IndicatorPackInfo indicator)
        {
            if (indicator.IsPineScriptSyntax)
            {
                return ELEMENT_TYPE_PINESCRIPT;
            }
            if (indicator.IsStrategySyntax)
            {
                return ELEMENT_TYPE_STRATEGY;
            }
            if (indicator.IsPatternSyntax)
            {
                return ELEMENT_TYPE_PATTERN;
            }
            return ELEMENT_TYPE_OTHER_INDICATOR;
        }

        /// <summary>
        /// 判断指标元素类型 / Determine indicator element type
        /// 判断指定的脚本是什么类型的指标：PineScript、策略型、形态型或其他指标
        /// </summary>
        private static string GetIndicatorType(IPineScript script)
        {
            // Null type or name count as empty and fall through to otherIndicator. A script named
            // exactly Pattern or PineScript is otherIndicator before its type is checked.
            string type = script.Type ?? string.Empty;
            string name = script.Name ?? string.Empty;
            LoggerAi.Info($"GetIndicatorType - Script Type: '{type}', Name: '{name}'");
            // 名字为Pattern或PineScript时按其他指标处理
            if ((name == ELEMENT_TYPE_PATTERN || name == ELEMENT_TYPE_PINESCRIPT))
            {
                 LoggerAi.Info($"GetIndicatorType - 返回 otherIndicator (特殊名称)");
                 return ELEMENT_TYPE_OTHER_INDICATOR;
            }

            // Type comparisons are exact and case-sensitive, so "strategy" in lower case falls
            // through to otherIndicator.
            if (type == ELEMENT_TYPE_PINESCRIPT)
            {
                LoggerAi.Info($"GetIndicatorType - 返回 PineScript");
                return ELEMENT_TYPE_PINESCRIPT;
            }
            if (type == ELEMENT_TYPE_STRATEGY)
            {
                LoggerAi.Info($"GetIndicatorType - 返回 Strategy");
                return ELEMENT_TYPE_STRATEGY;
            }
            if (type == ELEMENT_TYPE_PATTERN)
            {
                LoggerAi.Info($"GetIndicatorType - 返回 Pattern");
                return ELEMENT_TYPE_PATTERN;
            }

            LoggerAi.Info($"GetIndicatorType - 返回 otherIndicator (默认)");
            return ELEMENT_TYPE_OTHER_INDICATOR;
        }

        /// <summary>
        /// Reads the comma-separated candle_index value for the named layout into a set. Empty
        /// items are dropped but items are not trimmed, so "a, b" yields "a" and " b".
        /// </summary>
        private static HashSet<string> GetIndicatorKeys(string name)
        {
            string str = personal_center.instance.GetLayoutValue(name, "candle_index");
            return str.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries).ToHashSet();
        }

        /// <summary>
        /// 从可缩放面板提取其他指标信息
        /// </summary>
        private static void AddIndicatorsFromScalable(JArray result, HashSet<string> selectedList, bool isMain, string chartType)
        {
            // isMain picks the main or sub indicator panel. If the panel cannot be found, nothing
            // is added.
            var scrollable = FindUiHelper.FindIndicatorScalable(isMain);
            if (scrollable == null) return;

            // Names already in result, including scripts and entries from an earlier panel, are
            // excluded so each elementName appears once.
            var excludedNames = new HashSet<string>(
                result.Children<JObject>()
                    .Select(obj => obj.Value<string>("elementName"))
                    .Where(id => !string.IsNullOrEmpty(id))
            );

            // 提取按钮形式的指标
            var buttons = LayoutAnalyzer.FindVisualChildren<WeldalioTextToggleButton>(scrollable)
                .Where(btn => btn.IsVisible && btn.ActualWidth > 0 && btn.ActualHeight > 0)
                .ToList();

            // Only buttons that are visible and laid out with a nonzero size count, so hidden or
            // collapsed buttons are not listed.
            foreach (var button in buttons)
            {
                var textBlock = button.Content as TextBlock;
                if (textBlock?.Text != null)
                {
                    var indicatorName = textBlock.Text.ToString();
                    // Buttons and menu items use their visible text as both ID and name.
                    // selectedList here is the name set built in GetIndicators, so isActive
                    // compares display text.
                    bool isClientOriginalIndicator = IsClientOriginalIndicator(button.Tag as IndicatorInfo);
                    if (!excludedNames.Contains(indicatorName))
                    {
                        var indicatorModel = new JObject
                        {
                            { "elementId", indicatorName },
                            { "elementName", indicatorName },
                            { "elementType", ELEMENT_TYPE_OTHER_INDICATOR },
                            { "chartType", chartType },
                            { "isActive", selectedList.Contains(indicatorName) },
                            { "indicatorType", "system" },
                            { "editable", false },
                            { "isClientOriginalIndicator", isClientOriginalIndicator }
                        };
                        result.Add(indicatorModel);
                        excludedNames.Add(indicatorName);
                    }
                }
            }

            // 提取菜单形式的指标
            if (scrollable.IndexMenu?.Items != null)
            {
                // Menu entries are handled after buttons, so a name present as both keeps the
                // button's client-original flag.
                foreach (MenuItem menu in scrollable.IndexMenu.Items)
                {
                    var text = menu.Header?.ToString();
                    if (!string.IsNullOrEmpty(text))
                    {
                        bool isClientOriginalIndicator = IsClientOriginalIndicator(GetIndicatorInfo(menu));
                        if (!excludedNames.Contains(text))
                        {
                            var indicatorModel = new JObject
                            {
                                { "elementId", text },
                                { "elementName", text },
                                { "elementType", ELEMENT_TYPE_OTHER_INDICATOR },
                                { "chartType", chartType },
                                { "isActive", selectedList.Contains(text) },
                                { "indicatorType", "system" },
                                { "editable", false },
                                { "isClientOriginalIndicator", isClientOriginalIndicator }
                            };
                            result.Add(indicatorModel);
                            excludedNames.Add(text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A menu item's Tag holds either a toggle button whose own Tag is the IndicatorInfo, or
        /// the IndicatorInfo directly. Anything else yields null.
        /// </summary>
        private static IndicatorInfo GetIndicatorInfo(MenuItem menu)
        {
            if (menu.Tag is System.Windows.Controls.Primitives.ToggleButton toggleButton)
            {
                return toggleButton.Tag as IndicatorInfo;
            }
            return menu.Tag as IndicatorInfo;
        }

        /// <summary>
        /// 判断该指标是否是客户版原生支持的系统指标。
        /// </summary>
        private static bool IsClientOriginalIndicator(IndicatorInfo indicatorInfo)
        {
            // Missing info or an empty pack key means the indicator is not client-original.
            if (indicatorInfo == null || string.IsNullOrEmpty(indicatorInfo.PackKey))
            {
                return false;
            }

            // Script-language packs and keys with a PinePrefix are excluded even when registered
            // as system packs. Only the remaining keys are checked with IsSystemPack.
            if (IsScriptIndicatorType(indicatorInfo.PackType) || IsPineScriptRelatedPackKey(indicatorInfo.PackKey))
            {
                return false;
            }

            return system_variable_instance.instance.IsSystemPack(indicatorInfo.PackKey);
        }

        /// <summary>
        /// PineScript, Strategy and Pattern are the script languages. Any other language type
        /// returns false.
        /// </summary>
        private static bool IsScriptIndicatorType(IndicatorLanguageType packType)
        {
            return packType == IndicatorLanguageType.PineScript ||
                   packType == IndicatorLanguageType.Strategy ||
                   packType == IndicatorLanguageType.Pattern;
        }

        /// <summary>
        /// True when the key starts with any PinePrefix, ignoring case.
        /// </summary>
        private static bool IsPineScriptRelatedPackKey(string packKey)
        {
            return IndicatorEntity.PinePrefix.Any(prefix => packKey.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

    }
}
