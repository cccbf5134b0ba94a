/*
 * Holds fixed string keys: a run of nineteen left-side keys numbered from "1001" to "1019" as
 * static fields, and three more keys exposed as get-only properties that return the same literal
 * on every read.
 */
using System;

namespace Weldalio.NanoApps.LegacyPages
{
    public static class ControlKeys
    {
        #region 热门模块

        /// <summary>
        /// These are static readonly rather than const, so they are read at run time and cannot
        /// serve as switch case labels or attribute arguments.
        /// </summary>
        public static readonly String Left_HSQJ = "1001";
        public static readonly String Left_ZJGZ = "1002";
        public static readonly String Left_IWG = "1003";
        public static readonly String Left_GGSD = "1004";
        public static readonly String Left_HGSJ = "1005";
        public static readonly String Left_CJRL = "1006";
        public static readonly String Left_SJZX = "1007";
        public static readonly String Left_DZJY = "1008";
        public static readonly String Left_LHB = "1009";
        public static readonly String Left_YBZX = "1010";
        public static readonly String Left_RDDP = "1011";
        public static readonly String Left_SJQD = "1012";
        public static readonly String Left_GGZJL = "1013";
        public static readonly String Left_WZMM = "1014";
        public static readonly String Left_RZRQ = "1015";
        public static readonly String Left_GZS = "1016";
        public static readonly String Left_YJYG = "1017";
        public static readonly String Left_JJG = "1018";
        public static readonly String Left_CPJG = "1019";

        #endregion

        public static string HSBK => "94";

        public static string GGPM => "60";

        /// <summary>
        /// Kept as a string, so the leading zero survives any comparison.
        /// </summary>
        public static string SelfStock => "06";
    }
}
