/*
 * Holds a snapshot of field-pool counters as plain settable properties, with no logic beyond
 * formatting them as text.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    /// <summary>
    /// 动态分配器统计信息
    /// </summary>
    public class DataApiPoolStatistics
    {
        /// <summary>
        /// 总定义字段数
        /// </summary>
        public int TotalFieldsCreated { get; set; }

        /// <summary>
        /// 唯一索引的字段定义数
        /// </summary>
        public int UniqueIndexIds { get; set; }

        /// <summary>
        /// 当前已分配的最大字段ID
        /// </summary>
        public uint CurrentId { get; set; }

        /// <summary>
        /// 剩余可用ID数量
        /// </summary>
        public int RemainingIds { get; set; }

        /// <summary>
        /// 按定义统计的字段数量（格式：唯一索引ID -> 字段数量）
        /// </summary>
        public Dictionary<string, int> FieldsByIndexId { get; set; }

        public override string ToString()
        {
            // Only the four scalar counters appear in the text; FieldsByIndexId is left out, so an
            // unset (null) dictionary does not affect the output.
            return $"字段池统计: 总字段数={TotalFieldsCreated}, 唯一索引定义数={UniqueIndexIds}, " +
                   $"当前ID={CurrentId}, 剩余ID={RemainingIds}";
        }
    }
}
