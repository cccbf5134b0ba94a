/*
 * Holds an indicator's parameter list and line list, and projects them into parallel lists of
 * defaults. Each getter yields one entry per element, in list order, so results drawn from the
 * same list line up by index. ParamList has no initializer, so it must be assigned before
 * GetDefaultLeftParamName or GetDefaultParam are called, or Select throws on null; LineInfoList
 * starts empty.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk
{
    public class IndicatorParamters
    {
        /// <summary>
        /// 参数列表
        /// </summary>
        public List<IndicatorParamsInfo> ParamList { get; set; }

        public List<string> GetDefaultLeftParamName()
        {

            return ParamList.Select(it => it.DisplayName).ToList();
        }

        /// <summary>
        /// Reads _defaultParamValue rather than ParamValue, so values set by the user are not
        /// reflected.
        /// </summary>
        public List<int> GetDefaultParam()
        {

            return ParamList.Select(it => it._defaultParamValue).ToList();
        }

        public List<IndicatorLineInfo> LineInfoList { get; set; } = new List<IndicatorLineInfo>();

        /// <summary>
        /// An empty LineInfoList yields an empty list rather than throwing.
        /// </summary>
        public List<bool> GetDefaultShow()
        {

            return LineInfoList.Select(it => it._defaultIsShow).ToList();
        }

        public List<string> GetDefaultColor()
        {

            return LineInfoList.Select(it => it._defaultColorIndex).ToList();
        }

    }

    /// <summary>
    /// Describes one numeric parameter: its allowed range from Min to Max, the user's value and the
    /// default, plus its own visibility flags.
    /// </summary>
    public class IndicatorParamsInfo
    {

        /// <summary>
        /// 参数名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 参数名称是否为中文
        /// </summary>
        public bool NameIsChinese { get; set; }
        /// <summary>
        /// 可用最大天数
        /// </summary>
        public int Max { get; set; }
        /// <summary>
        /// 可用最小天数
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// 用户设置的参数值
        /// </summary>
        public int ParamValue { get; set; }
        /// <summary>
        /// 指标的默认参数值
        /// </summary>
        public int _defaultParamValue { get; set; }
        /// <summary>
        /// 是否显示曲线值
        /// </summary>
        public bool IsShow { get; set; }
        /// <summary>
        /// 指标的默认曲线值
        /// </summary>
        public bool _defaultIsShow { get; set; }
        /// <summary>
        /// 是否为特殊类型参数
        /// </summary>
        public SpecaialTypes SpecaialType { get; set; }
    }



}
