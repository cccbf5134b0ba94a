/*
 * Pairs an operation type with the set of drawn-line IDs it affected, one record per undo or redo
 * step; duplicate IDs collapse in the set.
 */
using Weldalio.DrawLineTool.Util;
using System.Collections.Generic;

namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// 撤销和重做的数据类
    /// </summary>
    public class OperationUnit
    {
        public OperationType OperationType { get; set; }
        public HashSet<long> DrawLineIDs { get; set; } = new HashSet<long>();
    }
}
