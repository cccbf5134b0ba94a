/*
 * Turns indicator IDs and names into the keys saved in a page's candle indicator list. For custom
 * packs it adds a prefix that marks a main-chart or sub-chart pack, and it strips that prefix
 * again to get the real ID. UpdateIndicatorList reads and normalizes the saved list, inserts or
 * removes the computed key, saves the list and refreshes the config cache, then writes the layout
 * selection state when the indicator has any names. Before an add of a main indicator it checks
 * the main-indicator limit, then reloads every chart group in the main window and re-reads the
 * list to confirm the change. Main-indicator counting and selection state both match by display
 * name against the layout's candle_index value, so the key-to-name dictionaries on
 * system_variable_instance link the two stores. A null page name falls back to the SHSZ layout
 * key.
 */
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Weldalio.Sdk.Common;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 指标更新帮助类
    /// 统一处理主图指标和附图指标的添加、删除和相互转换
    /// </summary>
    public static class IndicatorUpdateHelper
    {
        /// <summary>
        /// 指标操作结果
        /// </summary>
        public enum UpdateResult
        {
            Success,
            /// <summary>
            /// Returned only when adding a main indicator while the page already has at least the
            /// configured number of checked main indicators. At that point the saved list already
            /// holds the new key, but the selection state, chart refresh and verification are
            /// skipped.
            /// </summary>
            MainIndicatorLimitExceeded,
            Failed
        }

        /// <summary>
        /// Prefixes recognized on saved keys, each paired with a main-chart flag. Lookups walk the
        /// array in order and stop at the first ordinal StartsWith match. A longer prefix must
        /// therefore come before any shorter prefix it begins with: PineScriptMain_ is listed
        /// before PineScript_, so "PineScriptMain_X" strips to "X" rather than "Main_X".
        /// </summary>
        private static readonly (string Prefix, bool IsMain)[] CustomPrefixMap =
        {
            ("PineScriptMain_", true),
            ("StrategyMain_", true),
            ("PatternMain_", true),
            ("UMAIN_", true),
            ("MLMAIN_", true),
            ("PineScript_", false),
            ("UFUTU_", false),
            ("MLFUTU_", false),
        };

        /// <summary>
        /// Each key goes through the save rule as both ID and name, with no script. An already
        /// prefixed key is kept as is, while an unprefixed key may gain a prefix from the
        /// system_variable_instance pack lookups. Blank results are dropped and null input gives an
        /// empty list. Stored lists are read through this so that they compare equal to freshly
        /// built full keys.
        /// </summary>
        public static List<string> NormalizeIndicatorKeys(IEnumerable<string> indicatorKeys)
        {
            return (indicatorKeys ?? Enumerable.Empty<string>())
                .Select(key => BuildFullKeyByExpanderSaveRule(key, key, null))
                .Where(key => !string.IsNullOrWhiteSpace(key))
                .ToList();
        }

        /// <summary>
        /// 根据保存规则生成 layout 保存 key。
        /// </summary>
        public static string BuildFullKeyByExpanderSaveRule(
            string indicatorId,
            string indicatorName,
            IPineScript script,
            bool? isMainPack = null,
            bool? isPythonPack = null,
            bool? isMyLanguageSyntax = null,
            bool? isStrategySyntax = null,
            bool? isPatternSyntax = null,
            bool? isPineScriptSyntax = null)
        {
            // With a script, the flags come from the script itself. Model "overlay" means main
            // unless isMainPack overrides it, and Type selects strategy, pattern or PineScript.
            // The Python and MyLanguage flags are forced to false, and indicatorName is not used.
            if (script != null)
            {
                // A blank ID falls back to the script's own ID; otherwise the trimmed ID is used.
                string packName = string.IsNullOrWhiteSpace(indicatorId) ? script.ID : indicatorId.Trim();
                bool isMain = isMainPack ?? string.Equals(script.Model, "overlay", StringComparison.OrdinalIgnoreCase);
                bool isStrategy = string.Equals(script.Type, "Strategy", StringComparison.OrdinalIgnoreCase);
                bool isPattern = string.Equals(script.Type, "Pattern", StringComparison.OrdinalIgnoreCase);
                bool isPine = string.Equals(script.Type, "PineScript", StringComparison.OrdinalIgnoreCase);
                // Example: a script with Model "overlay", Type "Strategy" and ID "abc" gives
                // "StrategyMain_abc". With a non-overlay model and the same type, the sub-chart
                // rule has no strategy case, so the result is plain "abc".
                return BuildFullKeyByExpanderSaveRule(packName, isMain, isPythonPack: false, isMyLanguageSyntax: false, isStrategy, isPattern, isPine);
            }

            // Without a script, the pack name is chosen from the ID and the name. A blank or
            // already prefixed result is returned unchanged, so the key is not prefixed twice.
            string normalizedPackName = ResolveSavePackName(indicatorId, indicatorName);
            if (string.IsNullOrWhiteSpace(normalizedPackName) || HasCustomPrefix(normalizedPackName))
            {
                return normalizedPackName;
            }

            string packNameForPrefix = normalizedPackName;
            // Each flag left null is looked up by pack name: main-ness through IsMainIndicator and
            // each syntax kind through system_variable_instance. Passing explicit flags skips
            // those lookups.
            bool resolvedIsMain = isMainPack ?? IsMainIndicator(normalizedPackName, null);
            bool resolvedIsPythonPack = isPythonPack ?? system_variable_instance.instance.IsPythonPack(normalizedPackName);
            bool resolvedIsMyLanguageSyntax = isMyLanguageSyntax ?? system_variable_instance.instance.IsMyLanguagePack(normalizedPackName);
            bool resolvedIsStrategySyntax = isStrategySyntax ?? system_variable_instance.instance.IsStrategyScriptPack(normalizedPackName);
            bool resolvedIsPatternSyntax = isPatternSyntax ?? system_variable_instance.instance.IsPatternScriptPack(normalizedPackName);
            bool resolvedIsPineScriptSyntax = isPineScriptSyntax ?? system_variable_instance.instance.IsPineScriptPack(normalizedPackName);
            return BuildFullKeyByExpanderSaveRule(
                packNameForPrefix,
                resolvedIsMain,
                resolvedIsPythonPack,
                resolvedIsMyLanguageSyntax,
                resolvedIsStrategySyntax,
                resolvedIsPatternSyntax,
                resolvedIsPineScriptSyntax);
        }

        /// <summary>
        /// Chooses between the trimmed ID and the trimmed name. An ID with a custom prefix wins
        /// first, then a name with one. Next, the name is used when the ID starts with "0x" and a
        /// name exists. Otherwise the ID is used, or the name if the ID is blank. Examples: ID
        /// "0x12" with name "MyInd" gives "MyInd"; ID "MA" with name "Moving Average" gives "MA".
        /// </summary>
        private static string ResolveSavePackName(string indicatorId, string indicatorName)
        {
            string trimmedId = indicatorId?.Trim();
            string trimmedName = indicatorName?.Trim();

            if (!string.IsNullOrWhiteSpace(trimmedId) && HasCustomPrefix(trimmedId))
            {
                return trimmedId;
            }

            if (!string.IsNullOrWhiteSpace(trimmedName) && HasCustomPrefix(trimmedName))
            {
                return trimmedName;
            }

            if (!string.IsNullOrWhiteSpace(trimmedId)
                && trimmedId.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(trimmedName))
            {
                return trimmedName;
            }

            return string.IsNullOrWhiteSpace(trimmedId) ? trimmedName : trimmedId;
        }

        private static bool HasCustomPrefix(string indicatorId)
        {
            // Case-sensitive ordinal check against every CustomPrefixMap entry; null or empty
            // input is false.
            return !string.IsNullOrEmpty(indicatorId)
                   && CustomPrefixMap.Any(item => indicatorId.StartsWith(item.Prefix, StringComparison.Ordinal));
        }

        /// <summary>
        /// Final assembly step for both public paths. A blank or already prefixed name passes
        /// through unchanged. Otherwise the chosen prefix is prepended, or the name is returned
        /// bare when no flag selects a prefix.
        /// </summary>
        private static string BuildFullKeyByExpanderSaveRule(
            string packName,
            bool isMainPack,
            bool isPythonPack,
            bool isMyLanguageSyntax,
            bool isStrategySyntax,
            bool isPatternSyntax,
            bool isPineScriptSyntax)
        {
            if (string.IsNullOrWhiteSpace(packName) || HasCustomPrefix(packName))
            {
                return packName;
            }

            string prefix = ResolveSavePrefix(isMainPack, isPythonPack, isMyLanguageSyntax, isStrategySyntax, isPatternSyntax, isPineScriptSyntax);
            if (string.IsNullOrEmpty(prefix))
            {
                return packName;
            }

            return prefix + packName;
        }

        private static string ResolveSavePrefix(
            bool isMainPack,
            bool isPythonPack,
            bool isMyLanguageSyntax,
            bool isStrategySyntax,
            bool isPatternSyntax,
            bool isPineScriptSyntax)
        {
            // The strategy and pattern flags only count for main packs. A sub-chart strategy or
            // pattern pack gets no prefix unless it is also flagged Python, MyLanguage or
            // PineScript.
            if (isMainPack)
            {
                return ResolveMainSavePrefix(isPythonPack, isMyLanguageSyntax, isStrategySyntax, isPatternSyntax, isPineScriptSyntax);
            }

            return ResolveDeputySavePrefix(isPythonPack, isMyLanguageSyntax, isPineScriptSyntax);
        }

        private static string ResolveMainSavePrefix(
            bool isPythonPack,
            bool isMyLanguageSyntax,
            bool isStrategySyntax,
            bool isPatternSyntax,
            bool isPineScriptSyntax)
        {
            // The first true flag wins, in this order: PineScript, strategy, pattern, Python,
            // MyLanguage. A main pack flagged both PineScript and Python therefore gets
            // PineScriptMain_.
            if (isPineScriptSyntax)
            {
                return "PineScriptMain_";
            }

            if (isStrategySyntax)
            {
                return "StrategyMain_";
            }

            if (isPatternSyntax)
            {
                return "PatternMain_";
            }

            if (isPythonPack)
            {
                return "UMAIN_";
            }

            if (isMyLanguageSyntax)
            {
                return "MLMAIN_";
            }

            return string.Empty;
        }

        private static string ResolveDeputySavePrefix(
            bool isPythonPack,
            bool isMyLanguageSyntax,
            bool isPineScriptSyntax)
        {
            // The sub-chart order is PineScript, Python, MyLanguage; an empty result makes the
            // caller save the key without a prefix.
            if (isPineScriptSyntax)
            {
                return "PineScript_";
            }

            if (isPythonPack)
            {
                return "UFUTU_";
            }

            if (isMyLanguageSyntax)
            {
                return "MLFUTU_";
            }

            return string.Empty;
        }

        /// <summary>
        /// 从完整key中提取真实ID（去掉自定义指标前缀）
        /// 如果没有前缀，返回原始key
        /// </summary>
        public static string GetRealIndicatorId(string fullKey)
        {
            // Null or empty input gives an empty string, not null.
            if (string.IsNullOrEmpty(fullKey))
            {
                return string.Empty;
            }

            // Only the first matching prefix is removed, in map order. For example, "UMAIN_RSI"
            // gives "RSI", and "RSI" comes back unchanged.
            foreach ((string prefix, _) in CustomPrefixMap)
            {
                if (fullKey.StartsWith(prefix, StringComparison.Ordinal))
                {
                    return fullKey.Substring(prefix.Length);
                }
            }

            return fullKey;
        }

        /// <summary>
        /// 判断当前key是否对应同一个指标
        /// 同时兼容带前缀和不带前缀的真实保存ID
        /// </summary>
        private static bool IsSameIndicatorKey(string currentKey, string targetFullKey, string targetRealKey)
        {
            // An exact full-key match is tried first, then a match on the stored key with its
            // prefix stripped. So when the target real key is "X", a stored "UFUTU_X" or bare "X"
            // also matches, even if the target full key is "UMAIN_X".
            if (string.Equals(currentKey, targetFullKey, StringComparison.Ordinal))
            {
                return true;
            }

            return string.Equals(GetRealIndicatorId(currentKey), targetRealKey, StringComparison.Ordinal);
        }

        /// <summary>
        /// 判断指标是否为主图指标（通用）
        /// </summary>
        private static bool IsMainIndicator(string indicatorId, IPineScript script)
        {
            // 如果有 IPineScript 对象，直接判断
            if (script != null)
            {
                // A script decides by its Model alone; its Type is not consulted here.
                return string.Equals(script.Model, "overlay", StringComparison.OrdinalIgnoreCase);
            }

            // 否则通过 packname 判断
            if (string.IsNullOrEmpty(indicatorId))
            {
                return false;
            }

            // 检查前缀
            if (indicatorId.StartsWith("PineScriptMain_")
                || indicatorId.StartsWith("StrategyMain_")
                || indicatorId.StartsWith("PatternMain_")
                || indicatorId.StartsWith("UMAIN_")
                || indicatorId.StartsWith("MLMAIN_"))
            {
                return true; // 这些前缀的指标是主图
            }

            // 附图前缀
            if (indicatorId.StartsWith("PineScript_")
                || indicatorId.StartsWith("UFUTU_")
                || indicatorId.StartsWith("MLFUTU_"))
            {
                return false; // 附图前缀
            }

            // 否则检查真实ID是否在 DicKeyToMainPackName 中
            string realId = GetRealIndicatorId(indicatorId);
            // Any ID without a known prefix counts as main only when DicKeyToMainPackName contains
            // it, checked both in stripped and in whole form.
            return system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(realId) ||
                   system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(indicatorId);
        }

        /// <summary>
        /// 获取已选主图指标总数，排除当前要操作的指标（如果操作的是主图）
        /// </summary>
        public static int GetSelectedMainIndicatorCount(string pageName = null, string excludeIndicatorId = null)
        {
            // Counts saved-list keys that are main indicators and whose display name is checked in
            // the layout's candle_index value. A main key that is in the list but unchecked is not
            // counted. The excluded ID is compared against both the full key and the stripped pack
            // name.
            pageName ??= Weldalio.Core.QuotationLayoutKeys.SHSZ;

            // 1. 获取当前选中的指标列表（layout_set 中 candle_index）
            var checkedNames = personal_center.instance.GetLayoutValue(pageName, "candle_index")
                                              .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                              .Select(n => ChartHelpers.RecoverValue(n.Trim())) // 这是显示名称列表
                                              .ToHashSet();

            // 2. 获取包名（和下面的显示名对应起来）
            var selectedKeys = NormalizeIndicatorKeys(IndicatorConfigManager.Instance.GetCandleIndicators(pageName));

            // Example: the list holds "UMAIN_A" and "B", B is in DicKeyToMainPackName, and
            // candle_index holds only A's display name. B is skipped as unchecked, so the result
            // is 1.
            int mainCount = 0;
            foreach (var key in selectedKeys)
            {
                // 只处理主图指标（带主图标识或用户级主图前缀的）
                if (system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(key) ||
                    key.StartsWith("PineScriptMain_") ||
                    key.StartsWith("StrategyMain_") ||
                    key.StartsWith("PatternMain_") ||
                    key.StartsWith("UMAIN_") ||
                    key.StartsWith("MLMAIN_"))
                {
                    string packname = key;
                    // 处理带前缀的ID
                    foreach ((string prefix, _) in CustomPrefixMap) 
                    {
                        if (key.StartsWith(prefix)) {
                            packname = key.Substring(prefix.Length);
                            break;
                        }
                    }

                    // 排除当前正在操作的指标（如果有的话）
                    if (!string.IsNullOrEmpty(excludeIndicatorId) &&
                        (packname == excludeIndicatorId || key == excludeIndicatorId))
                    {
                        continue;
                    }

                    // 将包名转换为显示名称
                    string displayName = null;
                    // Display names are looked up in this order: key_to_display_name by full key,
                    // DicKeyToMainPackName, the script cache by pack name, then the user indicator
                    // model by full key. The user model only counts when its IsMain is set.
                    if (system_variable_instance.instance.key_to_display_name.ContainsKey(key))
                    {
                        displayName = system_variable_instance.instance.key_to_display_name[key];
                    }
                    else if (system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(key))
                    {
                        displayName = system_variable_instance.instance.DicKeyToMainPackName[key];
                    }
                    else
                    {
                        // 自定义脚本指标：优先从脚本缓存读取名称，其次从用户指标模型读取
                        IPineScript cachedScript = PineScriptManagerImpl.GetInstance()?.GetScriptByID(packname);
                        if (cachedScript != null)
                        {
                            displayName = cachedScript.Name;
                        }
                        else if (IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic().TryGetValue(key, out var model) && model.IsMain)
                        {
                            displayName = model.Name;
                        }
                    }

                    // 只统计当前选中的主图指标（通过显示名称对应）
                    if (!string.IsNullOrEmpty(displayName) && checkedNames.Contains(displayName))
                    {
                        mainCount++;
                    }
                }
            }

            return mainCount;
        }

        /// <summary>
        /// Adds or removes one indicator on a page and reports Success, MainIndicatorLimitExceeded
        /// or Failed. Any exception is logged and reported as Failed.
        /// </summary>
        public static UpdateResult UpdateIndicatorList(
            string indicatorId, 
            string indicatorName, 
            IPineScript script,
            bool isAdd,
            string pageName = null,
            bool? isMainPack = null,
            bool? isPythonPack = null,
            bool? isMyLanguageSyntax = null,
            bool? isStrategySyntax = null,
            bool? isPatternSyntax = null,
            bool? isPineScriptSyntax = null)
        {
            try
            {
                pageName ??= Weldalio.Core.QuotationLayoutKeys.SHSZ;

                // ✅ 步骤1：读取原始配置列表
                List<string> allIndicators = NormalizeIndicatorKeys(IndicatorConfigManager.Instance.GetCandleIndicators(pageName));

                string fullKey = null;
                string realKey = null;
                var isMain = false;

                // ✅ 步骤2：计算保存到 layout_set 的完整 key（包含用户前缀）
                if (script != null)
                {
                    // With a script, the key comes from the script's flags. The script's name
                    // replaces the passed name for selection matching, and realKey stays the raw
                    // ID that was passed in.
                    fullKey = BuildFullKeyByExpanderSaveRule(indicatorId, indicatorName, script);
                    indicatorName = script.Name;
                    isMain = string.Equals(script.Model, "overlay", StringComparison.OrdinalIgnoreCase);
                    realKey = indicatorId;
                }
                else
                {
                    // 常规指标
                    fullKey = BuildFullKeyByExpanderSaveRule(indicatorId, indicatorName, null, isMainPack, isPythonPack, isMyLanguageSyntax, isStrategySyntax, isPatternSyntax, isPineScriptSyntax);
                    // Without a script, the real key is the built key with its prefix stripped.
                    // Main-ness comes from the explicit flag, or else from the prefix and
                    // dictionary check on the full key.
                    realKey = GetRealIndicatorId(fullKey);
                    isMain = isMainPack ?? IsMainIndicator(fullKey, null);
                }

                // ✅ 步骤3：根据操作类型修改列表
                if (isAdd)
                {
                    // 添加：不重复
                    if (!allIndicators.Contains(fullKey))
                    {
                        // New keys go to the front of the list; an identical existing key leaves
                        // the order untouched.
                        allIndicators.Insert(0, fullKey);
                    }
                }
                else
                {
                    // 删除：同时删除带前缀和不带前缀的真实ID
                    allIndicators.RemoveAll(key => IsSameIndicatorKey(key, fullKey, realKey ?? indicatorId));
                    // Removal matches by full key or by stripped real key. The raw ID stands in
                    // for the real key when it is null.
                    CurrentStrategyContext.CloseStrategyEditorIfCurrent(realKey ?? indicatorId);
                }

                // ✅ 步骤4：保存到本地配置文件
                system_variable_instance.instance.SaveIndicatorToFile(pageName, allIndicators);
                // Runs before the main-count and verification reads below, both of which read the
                // list through IndicatorConfigManager again.
                IndicatorConfigManager.Instance.RefreshCandleCacheSync(pageName);

                // ✅ 步骤5：只有当前指标可能被用户选中过时，才同步 layout 选中状态。
                // 这样不会把所有未选择指标批量写入 layout，导致协议/缓存需要清理。
                var selectionNames = GetSelectionNames(indicatorId, realKey, indicatorName, script);
                if (selectionNames.Count > 0)
                {
                    // 添加时检查主图数量限制
                    if (isAdd && isMain)
                    {
                        // The count takes no exclusion and only includes keys whose display name
                        // is already checked. The indicator being added therefore counts only if
                        // it was checked before. Example: with a limit of 3 and 3 checked main
                        // indicators, the method returns MainIndicatorLimitExceeded.
                        int currentCount = GetSelectedMainIndicatorCount(pageName); 

                        int maxMain = IndicatorParamterManager.GetInstance().CandleIndicatorsLimit;
                        if (currentCount >= maxMain)
                        {
                            return UpdateResult.MainIndicatorLimitExceeded;
                        }
                    }

                    // Selection state is written only here. An indicator with no resolvable names
                    // stays in the saved list but is left out of the layout.
                    UpdateIndicatorSelectionState(indicatorId, indicatorName, script, isAdd, pageName, realKey);
                }

                // ✅ 步骤6：通知所有图表组刷新
                // 无论是否能成功操作 其实都要刷新主窗口图表上的指标
                RefreshAllChartGroups(allIndicators, pageName);

                // ✅ 步骤7：验证操作是否成功
                if (!VerifyOperationSuccess(fullKey, isAdd, pageName))
                {
                    Logger.Warning($"指标操作验证失败: indicatorId={indicatorId}, isAdd={isAdd}", true);
                    return UpdateResult.Failed;
                }

                return UpdateResult.Success;
            }
            catch (Exception ex)
            {
                Logger.Error($"UpdateIndicatorList 异常: {ex.Message}", true);
                return UpdateResult.Failed;
            }
        }

        /// <summary>
        /// 验证操作是否成功
        /// </summary>
        private static bool VerifyOperationSuccess(string fullKey, bool isAdd, string pageName)
        {
            // Re-reads and normalizes the saved list, then checks that the full key is present
            // after an add or absent after a remove. A removal that matched only by stripped real
            // key still needs the full key itself to be gone. Read errors count as failure.
            try
            {
                List<string> indicators = NormalizeIndicatorKeys(IndicatorConfigManager.Instance.GetCandleIndicators(pageName));

                return isAdd ? indicators.Contains(fullKey) : !indicators.Contains(fullKey);
            }
            catch (Exception ex)
            {
                Logger.Error($"验证操作失败: {ex.Message}", true);
                return false;
            }
        }

        /// <summary>
        /// 刷新所有图表组
        /// </summary>
        private static void RefreshAllChartGroups(List<string> allIndicators, string pageName)
        {
            // Returns without refreshing when there is no current application or main window.
            var mainWindow = System.Windows.Application.Current?.MainWindow;
            if (mainWindow == null) return;

            var chartGroups = VirtualTreeHelpers.FindVisualChildren<Sdk.IChartGroupDataInterface>(mainWindow);
            // ToList snapshots the chart groups found in the visual tree; each group reloads from
            // the same list and page.
            foreach (var group in chartGroups.ToList())
            {
                group.ReloadIndicators(allIndicators, pageName);
            }
        }

        /// <summary>
        /// 更新 layout 中的选中状态。这里使用显示名称，匹配指标工坊复选框页的选中方式。
        /// </summary>
        public static void UpdateIndicatorSelectionState(
            string indicatorId,
            string indicatorName,
            IPineScript script,
            bool isSelected,
            string pageName = null,
            string realKey = null)
        {
            // For each name from GetSelectionNames, "true" or "false" is written under the page's
            // candle_index button-state path. An indicator known by several names has each of them
            // set.
            pageName ??= Weldalio.Core.QuotationLayoutKeys.SHSZ;

            foreach (var name in GetSelectionNames(indicatorId, realKey, indicatorName, script))
            {
                personal_center.instance.SetLayoutValue(
                    $"layout_set/layout_btn_state/{pageName}/candle_index",
                    name,
                    isSelected ? "true" : "false");
            }
        }

        /// <summary>
        /// Collects every name the layout might use for this indicator. These are the trimmed given
        /// name, the display, pack and main pack names mapped from both the raw ID and the real
        /// key, and the script name. The ordinal set drops duplicates and blanks are skipped, so an
        /// empty set means nothing can be matched in the layout.
        /// </summary>
        private static HashSet<string> GetSelectionNames(string indicatorId, string realKey, string indicatorName, IPineScript script)
        {
            var names = new HashSet<string>(StringComparer.Ordinal);

            void AddName(string name)
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    names.Add(name.Trim());
                }
            }

            void AddMappedName(string key)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    return;
                }

                if (system_variable_instance.instance.key_to_display_name.TryGetValue(key, out var displayName))
                {
                    AddName(displayName);
                }
                if (system_variable_instance.instance.DicKeyToPackName.TryGetValue(key, out var packName))
                {
                    AddName(packName);
                }
                if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out var mainPackName))
                {
                    AddName(mainPackName);
                }
            }

            AddName(indicatorName);
            AddMappedName(indicatorId);
            AddMappedName(realKey);

            if (script != null)
            {
                AddName(script.Name);
            }
            else
            {
                // The cache lookup uses the real key and falls back to the raw ID when the real
                // key is null.
                var cachedScript = PineScriptManagerImpl.GetInstance()?.GetScriptByID(realKey ?? indicatorId);
                if (cachedScript != null)
                {
                    AddName(cachedScript.Name);
                }
            }

            return names;
        }
    }
}
