/*
 * Holds one sort request: the first visible row, the row count, the order and the field, plus
 * optional securities and blocks to exclude. The constructor leaves both exclusion lists null.
 * Callers set them through object initializers, as the strategies do when they copy exclusions.
 */
using Weldalio.Context;
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Table
{
    public class SortArgs : ISecuritySortArg
    {
        public SortArgs(int visibleBegin, int visibleRowCount, SortOrder sortOrderType, Field sortField)
        {
            Begin = visibleBegin;
            Count = visibleRowCount;
            Order = sortOrderType;
            Field = sortField;
        }

        public int Begin { get; set; }

        public int Count { get; set; }

        public SortOrder Order { get; set; }

        public Field Field { get; set; }

        public IEnumerable<Security> ExcludeCodes { get; set; }

        public IEnumerable<Block> ExcludeBlock { get; set; }
    }
}
