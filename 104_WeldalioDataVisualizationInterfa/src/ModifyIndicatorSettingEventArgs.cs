/*
 * Carries the indicator whose settings are being changed, and whether it is a main-chart, system
 * or Python indicator.
 */
using System;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 指标修改源码 参数
    /// </summary>
    public class ModifyIndicatorSettingEventArgs : EventArgs
    {
        /// <summary>
        /// The four identifying values are fixed at construction, and only IsOpenModifySourceCode
        /// can change afterwards.
        /// </summary>
        public ModifyIndicatorSettingEventArgs(string indicatorName,bool isMainChart, bool isSystemIndicator,bool isPython)
        {
            IndicatorName = indicatorName;
            IsMainChart = isMainChart;
            IsSystemIndicator = isSystemIndicator;
            IsPython = isPython;
        }

        public string IndicatorName { get; }
        public bool IsMainChart { get; }
        public bool IsSystemIndicator { get; }
        public bool IsPython { get; }

        /// <summary>
        /// 标识为由设置 触发切换到修改源码
        /// </summary>
        public bool IsOpenModifySourceCode { get; set; }
    }
}
