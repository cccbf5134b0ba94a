/*
 * Works out which main-chart indicators are configured and which of them are checked, using the
 * shared indicator configuration and the system tables that map keys to display names.
 * GetMainIndicator reads the candle indicator set for the SHSZ layout. It keeps system pack keys
 * that have a main pack name, strips known prefixes from prefixed keys, and turns each result into
 * a display name through GetTurnBtnContent. GetCheckedMainIndicator then matches the overlay
 * indicator keys against that set. GetTurnBtnContent tries the display-name table first, then the
 * script manager, and finally returns the key itself.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.ContextImpl;
using System.Collections.Concurrent;

namespace Weldalio.DataVisualization.Interface
{
    public static class IndexConfigs
    {
        public static HashSet<string> GetPageIndicatorConfig(string PageName)
        {
            return IndicatorConfigManager.Instance.GetCandleIndicators(QuotationLayoutKeys.SHSZ);
        }


        /// <summary>
        /// 获取高级图空间（原来什么都不需要走SDK里的接口(currentConfig)，后来发现高级走的是MainIndicatorChart的UIConfig，
        /// 这次需求如果只用MainIndicatorChart的UIConfig，高级图会少意图，画线界面，SDK里面加了叠加指标逻辑，这里再次调用需求确定方法获取所有的UIIndicators）
        /// </summary>
        /// <returns></returns>
        public static HashSet<string> GetCheckedMainIndicator()
        {
            HashSet<string> UIIndicators = OverIndicatorConfig.Instance.GetIndicatorKeys();
            HashSet<string> MainIndicators = GetMainIndicator();
            HashSet<string> result = new HashSet<string>();
            foreach (var item in UIIndicators)
            {
                string mainIndicatorKey = "";
                // A known key counts only when its stored display name is null. Otherwise
                // mainIndicatorKey stays empty. CandleBollMelviNexPack and unknown keys go through
                // RecoverValue.
                if (!item.Equals(IndicatorKeys.CandleBollMelviNexPack) && system_variable_instance.instance.key_to_display_name.ContainsKey(item)) //同系统布林线key值
                {
                    string tmpString = item;
                    system_variable_instance.instance.key_to_display_name.TryGetValue(tmpString, out tmpString);
                    if (tmpString == null)
                        mainIndicatorKey = item;//说明是指标
                }
                else
                {
                    mainIndicatorKey = ChartHelpers.RecoverValue(item);
                }
                // MainIndicators holds names produced by GetTurnBtnContent, so the candidate key
                // counts only when it equals one of those names; duplicates collapse in the result
                // set.
                if (MainIndicators.Contains(mainIndicatorKey))
                {
                    result.Add(mainIndicatorKey);
                }
            }
            return result;
        }


        /// <summary>
        /// Resolves a key to button text in three steps: the system display-name table, then the
        /// name of the script with that ID, then the key unchanged. A key that is present in the
        /// table with a null name also falls through to the script lookup.
        /// </summary>
        public static string GetTurnBtnContent(string str)
        {
            string ori_str = str;
            system_variable_instance.instance.key_to_display_name.TryGetValue(str, out string name);
            if (name == null)
            {
                var scitem = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(str);
                if (scitem != null)
                    str = scitem.Name;
                else
                    str = ori_str;
            }
            else
            {
                str = name;
            }
            return str;
        }

        /// <summary>
        /// 判断某主图指标是否已加载，并将其对应的显示名添加到集合中
        /// </summary>
        /// <param name="key">主图指标配置键名</param>
        /// <param name="prefix">主图指标级别前缀</param>
        /// <param name="mainIndexSet">用于存储已加载主图指标的集合</param>
        private static void ProcessPrefixedMainIndicator(string key, string prefix,
             HashSet<string> mainIndexSet)
        {
            // 获取并处理指标名称
            string originalName = GetTurnBtnContent(key.Substring(prefix.Length));
            // The set keeps one copy per name, so two prefixed keys whose suffixes resolve to the
            // same name add a single entry.
            mainIndexSet.Add(originalName);
        }


        public static HashSet<string> GetMainIndicator()
        {
            HashSet<string> mainIndexSet = new HashSet<string>();
            HashSet<string> ConfigSet = GetPageIndicatorConfig(QuotationLayoutKeys.SHSZ);

            // Prefixes are tried in this order and the first match wins. A key such as UMAIN_X
            // does not match MAIN_, because StartsWith compares from the first character, so
            // UMAIN_ handles it and the suffix X is resolved.
            string[] prefixMapping = { "MAIN_", "UMAIN_", "MLMAIN_",
                "StrategyMain_", "PatternMain_", "PineScriptMain_" };
            // 使用预定义的指标(无中文名称)名称映射表
            foreach (var key in ConfigSet)
            {
                // System pack keys are settled here and never reach the prefix checks: they count
                // only when DicKeyToMainPackName has an entry for them, otherwise they are
                // skipped.
                if (system_variable_instance.instance.list_system_packname.Contains(key))
                {
                    if (system_variable_instance.instance.DicKeyToMainPackName.TryGetValue(key, out string? mainPackName))
                    {
                        mainIndexSet.Add(GetTurnBtnContent(key));
                    }
                    continue;
                }

                // 标记是否已处理为带前缀的主图指标
                bool hasProcessed = false;
                // 检查指标配置中是否包含带前缀的主图指标
                foreach (var prefix in prefixMapping)
                {
                    if (key.StartsWith(prefix))
                    {
                        ProcessPrefixedMainIndicator(key, prefix, mainIndexSet);
                        hasProcessed = true;
                        break;
                    }
                }
                //七彩k线单独处理
                if (!hasProcessed && key == "主图七彩K线")
                {
                    // A key without a known prefix counts only when it equals this one literal;
                    // every other plain key is dropped.
                    mainIndexSet.Add(GetTurnBtnContent(key));
                }
            }

            return mainIndexSet;
        }
    }
}
