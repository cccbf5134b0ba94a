/*
 * Maps a version string to the WatchListVersion enum. "v2" and "v3" match ignoring case, while
 * null, blank or any other text gives Invalid.
 */
using System;

namespace Product.B2B
{
    public class WatchListConfig
    {
        public enum  WatchListVersion
        {
            /// <summary>
            /// Invalid is 0, the enum's default value.
            /// </summary>
            Invalid,
            /// <summary>
            /// 自选股V2版本
            /// </summary>
            V2 = 2,
            /// <summary>
            /// 自选股V3版本(未定义)
            /// </summary>
            V3 = 3
        }

        public static WatchListVersion Parse(string v)
        {
            if(v.IsNullOrWhiteSpace())
            {
                return WatchListVersion.Invalid;
            }
            if(v.Equals("v2", StringComparison.CurrentCultureIgnoreCase))
            {
                return WatchListVersion.V2;
            }
            if (v.Equals("v3", StringComparison.CurrentCultureIgnoreCase))
            {
                return WatchListVersion.V3;
            }
            return WatchListVersion.Invalid;
        }
    }
}
