/*
 * Carries a security sort request and its result. SecuritySortArg takes the sort field in its
 * constructor and leaves Begin, Count, Order and the exclusion lists at their defaults, with both
 * lists null. SecuritySortResullt keeps the request it answers and a TotalCount, and its
 * per-security field values start as an empty list.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Context
{

    public class SecuritySortArg : ISecuritySortArg
    {
        public SecuritySortArg(Field field)
        {
            Field = field;
        }

        public int Begin { get; set; }

        public int Count { get; set; }

        public SortOrder Order { get; set; }

        public Field Field { get; set; }

        public IEnumerable<Security> ExcludeCodes { get; set; }

        public IEnumerable<Block> ExcludeBlock { get; set; }
    }

    public class SecuritySortResullt : ISecuritySortResullt
    {
        public SecuritySortResullt(ISecuritySortArg sortArg)
        {
            this.SortArg = sortArg;
        }
        public ISecuritySortArg SortArg { get; set; }
        public int TotalCount { get; set; }
        public IReadOnlyList<KeyValuePair<Security, Dictionary<Field, FieldValue>>> SecuritiesFieldValues { get; set; } = new List<KeyValuePair<Security, Dictionary<Field, FieldValue>>>();
    }
}
