/*
 * Result of sorting securities: the ISecuritySortArg used, a total count, and the sorted list.
 * Each entry in the list pairs a security with a dictionary from Field to FieldValue.
 */
using System.Collections.Generic;
using Field = Weldalio.Core.Field;
using FieldValue = Weldalio.Core.FieldValue;
using SortOrder = Weldalio.Core.SortOrder;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    public interface ISecuritySortResullt
    {
        /// <summary>
        /// 排序规则
        /// </summary>
        ISecuritySortArg SortArg { get; }
        /// <summary>
        /// 总数
        /// </summary>
        int TotalCount { get; }

        /// <summary>
        /// 排序后的值
        /// </summary>
        IReadOnlyList<KeyValuePair<Security, Dictionary<Field, FieldValue>>> SecuritiesFieldValues { get; }
    }
}
