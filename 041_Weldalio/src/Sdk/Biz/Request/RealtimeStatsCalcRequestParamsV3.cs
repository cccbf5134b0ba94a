/*
 * Maps quote fields to the extra key/value pairs a realtime statistics request needs for them,
 * built once when the class is first used. The four fields set here all get a separate dictionary
 * holding dataclass = updownlimit.
 */
namespace Weldalio.Sdk.Biz.Request
{
    using Weldalio.Core;
    using System.Collections.Generic;
    /// <summary>
    /// 实时统计计算V3请求服务.
    /// </summary>
    public static class RealtimeStatsCalcRequestParamsV3
    {
        #region 请求参数.

        /// <summary>
        /// 请求参数字典。Key为字段，Value是一个字典：Key为请求参数Key，Value为请求参数Value.
        /// </summary>
        public static Dictionary<Field, Dictionary<string, string>> DicFieldRequestParameters { get; }
        #endregion

        #region f3字段处理.

        /// <summary>
        /// Runs once, before any member of the class is first read, so callers never see the
        /// dictionary unfilled.
        /// </summary>
        static RealtimeStatsCalcRequestParamsV3()
        {
            // The property has no setter, so only this constructor can assign it, though the
            // dictionary itself stays mutable.
            DicFieldRequestParameters = new Dictionary<Field, Dictionary<string, string>>();

            // Indexer assignment replaces rather than throws, so listing the same field twice
            // would keep only the later entry.
            DicFieldRequestParameters[QuoteFields.SCZTTIME] = new Dictionary<string, string>() 
            {
                {"dataclass", "updownlimit" } 
            };
            DicFieldRequestParameters[QuoteFields.ZZZTTIME] = new Dictionary<string, string>()
            {
                {"dataclass", "updownlimit" }
            };
            DicFieldRequestParameters[QuoteFields.RiseLimitState] = new Dictionary<string, string>()
            {
                {"dataclass", "updownlimit" }
            };
            DicFieldRequestParameters[QuoteFields.RiseLimitType] = new Dictionary<string, string>()
            {
                {"dataclass", "updownlimit" }
            };
        }
        #endregion
    }
}
