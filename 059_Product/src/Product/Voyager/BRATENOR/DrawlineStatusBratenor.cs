/*
 * Registers four drawing-tool status reporters with BratenorData.GetPageStatusFuncNewRules, each
 * pairing a function with a list of status names. Each function is an iterator that yields exactly
 * one string. That string is either the lock state of the drawline toolbar or whether the cixi,
 * crossperioddrawline or lianxu setting is on, as read from the drawline config profile. Because
 * the bodies are iterators, the state is read when the enumerator is advanced, not when Track
 * registers it.
 */
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.ConfigModels;
using System.Collections.Generic;

namespace Product.Voyager.BRATENOR
{
    class DrawlineStatusBratenor
    {
        /// <summary>
        /// Each call appends four more rules, so running it twice registers every reporter twice.
        /// </summary>
        public static void Track()
        {
            Weldalio.Sdk.BratenorData.GetPageStatusFuncNewRules.Add(
                new Weldalio.Sdk.BratenorData.GlobalStatus() 
                { 
                    func = DrawlineStatusBratenor.GetDrawlineFixedState, 
                    statusNameList = new List<string>() {"个股", "图表", "画线工具栏" } 
                }
            );
            Weldalio.Sdk.BratenorData.GetPageStatusFuncNewRules.Add(
                new Weldalio.Sdk.BratenorData.GlobalStatus()
                {
                    func = DrawlineStatusBratenor.GetDrawlineCiXiState,
                    statusNameList = new List<string>() { "个股", "k线", "分时", "节点吸附" }
                }
            );
            Weldalio.Sdk.BratenorData.GetPageStatusFuncNewRules.Add(
                new Weldalio.Sdk.BratenorData.GlobalStatus()
                {
                    func = DrawlineStatusBratenor.GetDrawlineCrossPeriodState,
                    statusNameList = new List<string>() { "个股", "k线", "分时", "跨周期画线" }
                }
            );
            Weldalio.Sdk.BratenorData.GetPageStatusFuncNewRules.Add(
                new Weldalio.Sdk.BratenorData.GlobalStatus()
                {
                    func = DrawlineStatusBratenor.GetDrawlineLianXuState,
                    statusNameList = new List<string>() { "个股", "k线", "分时", "连续画线" }
                }
            );
        }

        /// <summary>
        /// 解锁：item9
        /// </summary>
        internal static IEnumerator<string> GetDrawlineFixedState()
        {
            // IsFixed true yields 锁定; false yields 解锁.
            yield return DrawlineStateManager.GetInstance().IsFixed ? "锁定" : "解锁";
        }

        /// <summary>
        /// 磁吸：item5
        /// </summary>
        internal static IEnumerator<string> GetDrawlineCiXiState()
        {
            // The enum member's name becomes the config key, for example cixi.
            yield return GetDrawlineIniStates(DrawlineConfigNames.cixi.ToString());
        }

        /// <summary>
        /// 跨周期：item6
        /// </summary>
        internal static IEnumerator<string> GetDrawlineCrossPeriodState()
        {
            yield return GetDrawlineIniStates(DrawlineConfigNames.crossperioddrawline.ToString());
        }

        /// <summary>
        /// 连续：item7
        /// </summary>
        internal static IEnumerator<string> GetDrawlineLianXuState()
        {
            yield return GetDrawlineIniStates(DrawlineConfigNames.lianxu.ToString());
        }

        /// <summary>
        /// true：打开  其余关闭
        /// </summary>
        private static string GetDrawlineIniStates(string key)
        {
            // The match ignores case: True or TRUE yield 打开, and any other value, including empty,
            // yields 关闭.
            return DrawlineConfigSetting.GetInitProfile(key).ToLower() == "true"
                ? "打开"
                : "关闭";
        }
    }
}
