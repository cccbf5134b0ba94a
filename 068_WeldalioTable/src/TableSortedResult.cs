/*
 * Carries a sorted security list plus a total count; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Weldalio.Table;

public class TableSortedResult
{
    /// <summary>
    /// 不波动的总数
    /// </summary>
    public int TotalCount { get; set; }
    public List<Weldalio.Core.Security> Securities { get; set; } = new List<Weldalio.Core.Security>();
}
