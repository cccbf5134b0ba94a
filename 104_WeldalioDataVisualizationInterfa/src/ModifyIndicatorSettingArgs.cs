using System;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The indicator a chart's context menu acts on (EventType.DiyIndicatorManager): its name and id, whether
    /// it sits on the main chart, is a system or a Python indicator, and whether its source is to be opened
    /// for editing (set by the menu's modify entry; the close entry sends it unset).
    /// </summary>
    public class ModifyIndicatorSettingArgs : EventArgs
    {
        public ModifyIndicatorSettingArgs(string indicatorName, bool isMainChart, bool isSystemIndicator, bool isPython, string indicatorId)
        {
            IndicatorName = indicatorName;
            IsMainChart = isMainChart;
            IsSystemIndicator = isSystemIndicator;
            IsPython = isPython;
            IndicatorId = indicatorId;
        }

        public string IndicatorName { get; }

        public bool IsMainChart { get; }

        public bool IsSystemIndicator { get; }

        public bool IsPython { get; }

        public string IndicatorId { get; }

        public bool IsOpenModifySourceCode { get; set; }
    }
}
