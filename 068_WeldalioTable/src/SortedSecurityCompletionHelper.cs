/*
 * Small helpers for filling in a sorted result that came back shorter than its source.
 * ShouldComplete decides when to do this, CompleteWithMissingSecurities appends the missing items,
 * and CreateFullSortArgs copies a sort request with begin and count set to 0.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Table
{
    internal static class SortedSecurityCompletionHelper
    {
        public static bool ShouldComplete(int sourceCount, int sortedTotalCount)
        {
            // For example, 50 source items with 48 sorted gives true. Zero sorted, or 50 of 50,
            // gives false.
            return sourceCount > 0 && sortedTotalCount > 0 && sortedTotalCount < sourceCount;
        }

        public static List<Security> CompleteWithMissingSecurities(IEnumerable<Security> sortedSecurities,
            IEnumerable<Security> sourceSecurities)
        {
            // Null inputs are treated as empty lists. An empty source returns the sorted items
            // unchanged.
            List<Security> completedSecurities = sortedSecurities?.ToList() ?? new List<Security>();
            List<Security> sourceList = sourceSecurities?.ToList() ?? new List<Security>();
            if (sourceList.Count == 0)
            {
                return completedSecurities;
            }

            var completedSecuritySet = new HashSet<Security>(completedSecurities);
            // HashSet.Add returns false for items already present, so only absent items pass, in
            // source order. A duplicate inside the source is appended only once.
            IEnumerable<Security> missingSecurities = sourceList.Where(security => completedSecuritySet.Add(security));
            completedSecurities.AddRange(missingSecurities);
            return completedSecurities;
        }

        public static SortArgs CreateFullSortArgs(ISecuritySortArg sortArgs)
        {
            return new SortArgs(0, 0, sortArgs.Order, sortArgs.Field)
            {
                ExcludeBlock = sortArgs.ExcludeBlock,
                ExcludeCodes = sortArgs.ExcludeCodes
            };
        }
    }
}
