using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One parameter scheme of an indicator for a period: its id and its parameters and lines
    /// (IndicatorParamterManager.GetIndicatorConfigParamter).
    /// </summary>
    public class IndicatorScheme
    {
        public int SchemeId { get; set; }

        public IndicatorParamter IndicatorParamter { get; set; } = new IndicatorParamter();
    }

    /// <summary>
    /// A scheme's parameters and lines.
    /// </summary>
    public class IndicatorParamter
    {
        public List<IndicatorParamsInfo> ParamList { get; set; } = new List<IndicatorParamsInfo>();

        public List<IndicatorLineInfo> LineInfoList { get; set; } = new List<IndicatorLineInfo>();
    }
}
