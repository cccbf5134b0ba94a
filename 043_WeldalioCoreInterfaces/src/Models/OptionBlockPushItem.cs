/*
 * Holds one pushed option item: trade identity and time fields, the security and its linked
 * security, a trade class that defaults to Position, and a free-form value map that GetValue reads
 * with a type check.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Models
{
    /// <summary>
    /// 期权一个分段的推送详细子项信息
    /// </summary>
    public class OptionBlockPushItem
    {
        /// <summary>
        /// 期权标识
        /// </summary>
        public long OrderId { get; set; }

        /// <summary>
        /// 希腊值
        /// </summary>
        public string IndexId { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTimeOffset TradeTime { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public int TradeDate { get; set; }

        public Security Security { get; set; }

        /// <summary>
        /// 相关标的
        /// </summary>
        public Security LinkedSecurity { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        public TradeClass TradeClass { get; set; } = TradeClass.Position;

        /// <summary>
        /// Get-only and created up front, so the map can be filled but never replaced or left null.
        /// </summary>
        public Dictionary<string, object> Values { get; }= new Dictionary<string, object>();

        /// <summary>
        /// 以指定类型获取值
        /// </summary>
        public T GetValue<T>(string key)
        {
            if (Values.TryGetValue(key,out var val) && val is T st)
            {
                return st;
            }
            // A double caller gets NaN for a missing or mistyped entry; a boxed int 5 gives NaN
            // because it is not a boxed double. Other types get their default, such as 0 or null.
            if(typeof(T)==typeof(double))
            {
                return (T)(object)double.NaN;
            }
            
            return default(T);
        }


       
    }

    

    
}
