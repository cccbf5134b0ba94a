/*
 * Applies a change to one page's candle-chart indicator list and pushes it out.
 * UpdateIndicatorList reads the page's current indicator IDs and adds or removes one ID. It then
 * hands the set to SaveIndicatorToFile, records the name label's visibility in personal_center,
 * and finally calls RefreshAllChartGroups. That method reapplies the list to each non-mini
 * CandleChartGroup in the main window's visual tree. Any exception is logged and turned into a
 * false return.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 指标更新助手类 - 统一管理指标列表的持久化和图表刷新。
    /// </summary>
    public class IndicatorUpdateHelper
    {
        /// <summary>
        /// 更新指标列表（供指标中心替换/添加/移除/策略保存时使用）
        /// </summary>
        /// <param name="indicatorId">指标ID（指标中心传的是 indicatorID，策略传的 id）</param>
        /// <param name="indicatorName">指标名称（指标中心用于文字标签，策略传空）</param>
        /// <param name="script">策略对象（非 null = 添加/替换用户策略，null = 移除指标或内置指标）</param>
        /// <param name="isAdd">是否添加(true)/移除(false)</param>
        /// <param name="pageName">页面名称，默认使用 SHSZ</param>
        public static bool UpdateIndicatorList(string indicatorId, string indicatorName, IPineScript script, bool isAdd, string pageName = null)
        {
            try
            {
                // A null page name falls back to the SHSZ layout key, so callers can omit it.
                if (pageName == null)
                    pageName = QuotationLayoutKeys.SHSZ;

                // 1. 读取当前指标列表
                var allIndicators = IndicatorConfigManager.Instance.GetCandleIndicators(pageName).ToList();

                // 2. 计算要添加/移除的 ID
                string idToUpdate = null;
                // For a script, the key comes from GetFullId(indicatorId, script), and the label
                // uses script.Name. Otherwise the raw indicatorId is the key, so a removal must
                // pass the same form that was added.
                if (script != null)
                {
                    idToUpdate = IndicatorEntity.GetFullId(indicatorId, script);
                    // 用策略名覆盖 indicatorName 用于文字标签
                    indicatorName = script.Name;
                }
                else
                {
                    idToUpdate = indicatorId;
                }

                // 3. 添加或移除
                if (isAdd)
                {
                    // The Contains check keeps the list free of duplicates. New IDs go to index 0,
                    // so adding A and then B gives [B, A].
                    if (!allIndicators.Contains(idToUpdate))
                        allIndicators.Insert(0, idToUpdate);
                }
                else
                {
                    // Remove drops only the first match and does nothing if the ID is absent. The
                    // editor check below receives the raw indicatorId, not the full ID.
                    allIndicators.Remove(idToUpdate);

                    // 策略被删除时，关闭当前正编辑该策略的编辑窗口
                    CurrentStrategyContext.CloseStrategyEditorIfCurrent(indicatorId);
                }

                // 4. 保存到配置文件
                system_variable_instance.instance.SaveIndicatorToFile(pageName, allIndicators.ToHashSet());

                // 5. 持久化到 personal_center（仅用于"文字标签"显隐）
                //
                // 文字标签（候选栏显示名称）和实际指标是两套独立机制：
                // - 文字标签：personal_center 的 candle_index，只控制候选栏是否显示名称
                // - 实际指标：通过 ReStoreDefaultIndicators 刷新图表
                // 统一走 SetLayoutValue（持久化进 personal_center）
                if (!string.IsNullOrEmpty(indicatorName))
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + pageName + "/candle_index", indicatorName, isAdd ? "true" : "false");

                // 6. 刷新图表：遍历 MainWindow 中的所有 CandleChartGroup
                RefreshAllChartGroups(allIndicators, pageName);

                return true;
            }
            catch (Exception ex)
            {
                // Steps that finished before the exception, such as the file save, stay in effect.
                Logger.Error("UpdateIndicatorList 异常: " + ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// 刷新 MainWindow 中所有 CandleChartGroup 的指标
        /// </summary>
        /// <param name="allIndicators">已排序的完整指标列表</param>
        /// <param name="pageName">页面名</param>
        private static void RefreshAllChartGroups(List<string> allIndicators, string pageName)
        {
            Window mainWin = System.Windows.Application.Current?.MainWindow;
            // Without a running application or main window, the refresh is skipped, but the saved
            // list stands.
            if (mainWin == null) return;

            // ToList collects all groups before any of them is refreshed.
            var chartGroups = VirtualTreeHelpers.FindVisualChildren<CandleChartGroup>(mainWin).ToList();
            foreach (CandleChartGroup group in chartGroups)
            {
                // Mini charts keep their indicators unchanged.
                if (!group.IsMiniChart)
                {
                    // 主图表：重新应用完整指标列表
                    group.ReStoreDefaultIndicators(allIndicators, pageName);
                }
                // 迷你图表不需要处理
            }
        }
    }
}
