/*
 * Describes a grid's visible row window (a begin index plus a read-only count) against its total
 * rows. Changes are signalled through VisibleRowChangedDelegate.
 */
using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 表格查询数据数量
    /// </summary>
    public interface IGridQueryCountSettable
    {
        int VisibleRowBegin { get; set; }

        int VisibleRowCount { get; }

        int TotalRowCount { get; set; }

        event Action VisibleRowChangedDelegate;
    }
}
