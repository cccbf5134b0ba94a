/*
 * Merges authoritative history records into a stored set by whole dates and reports what changed.
 * For any date present in the authoritative records, and for any explicit purge date, all stored
 * records are dropped, and the authoritative records are appended after the retained ones. A diff
 * then pairs dropped and inserted records as unchanged, updated or added, and lists leftover
 * dropped records as deletions. Two helpers pick request end dates: one steps a same-day end date
 * back a day, and the other yields the send day as a purge date when no returned record falls on
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Weldalio.Sdk.BsHistory
{
    public sealed class BsHistorySnapshotResult<T>
    {
        public List<T> Records { get; set; } = new List<T>();
        public int RemovedCount { get; set; }
        public int InsertedCount { get; set; }
        public int ExplicitPurgedCount { get; set; }
        public int AddedCount { get; set; }
        public int UpdatedCount { get; set; }
        public int UnchangedCount { get; set; }
        public List<BsHistoryRecordChange<T>> Changes { get; set; } = new List<BsHistoryRecordChange<T>>();
    }

    public sealed class BsHistoryRecordChange<T>
    {
        public string Action { get; set; } = string.Empty;
        public string Key { get; set; } = string.Empty;
        public T OldRecord { get; set; }
        public T NewRecord { get; set; }
    }

    public static class BsHistorySnapshotEngine
    {
        /// <summary>
        /// Compared by calendar day only; when stepped back the time of day is dropped, otherwise
        /// the value comes back unchanged, time included.
        /// </summary>
        public static DateTime ResolveSettledHistoryRequestEndDate(DateTime requestedEndDate, DateTime sentAt)
        {
            // A daily BS request may only have settled up to yesterday.
            return requestedEndDate.Date == sentAt.Date
                ? requestedEndDate.Date.AddDays(-1)
                : requestedEndDate;
        }

        public static long? ResolveSpecialPurgeDate(
            string requestEndDate,
            DateTime sentAt,
            IEnumerable<long> returnedDates)
        {
            // The end date string must parse as an integer and match the send day written as
            // yyyyMMdd character for character, so padding or another format gives null.
            if (!long.TryParse(
                    requestEndDate,
                    NumberStyles.Integer,
                    CultureInfo.InvariantCulture,
                    out long purgeDate)
                || !string.Equals(
                    requestEndDate,
                    sentAt.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                    StringComparison.Ordinal))
            {
                return null;
            }

            // A send day that appears among the returned dates yields null, so only a send day
            // with no returned records is reported.
            return (returnedDates ?? Enumerable.Empty<long>()).Contains(purgeDate)
                ? null
                : purgeDate;
        }

        /// <summary>
        /// Usable as the equivalent argument of ReplaceDates when only the very same instance
        /// should count as unchanged.
        /// </summary>
        public static bool AreEquivalentByReference<T>(T left, T right)
        {
            return ReferenceEquals(left, right);
        }

        public static BsHistorySnapshotResult<T> ReplaceReturnedDates<T>(
            IEnumerable<T> original,
            IEnumerable<T> authoritative,
            Func<T, long> dateSelector,
            Func<T, string> keySelector,
            Func<T, T, bool> equivalent)
        {
            return ReplaceDates(
                original,
                authoritative,
                Enumerable.Empty<long>(),
                dateSelector,
                keySelector,
                equivalent);
        }

        /// <summary>
        /// Example: stored A and B on one date, and authoritative A (equivalent), B2 keyed like B,
        /// and C, gives RemovedCount 2, InsertedCount 3, UnchangedCount 1, UpdatedCount 1 and
        /// AddedCount 1. UnchangedCount + UpdatedCount + AddedCount always equals InsertedCount.
        /// </summary>
        public static BsHistorySnapshotResult<T> ReplaceDates<T>(
            IEnumerable<T> original,
            IEnumerable<T> authoritative,
            IEnumerable<long> explicitPurgeDates,
            Func<T, long> dateSelector,
            Func<T, string> keySelector,
            Func<T, T, bool> equivalent)
        {
            var originalList = (original ?? Enumerable.Empty<T>()).ToList();
            var authoritativeList = (authoritative ?? Enumerable.Empty<T>()).ToList();
            // Purge dates that also appear in the authoritative data are filtered out, so
            // ExplicitPurgedCount counts only records removed with no replacement on their date.
            var returnedDates = new HashSet<long>(authoritativeList.Select(dateSelector));
            var explicitOnlyDates = new HashSet<long>(
                (explicitPurgeDates ?? Enumerable.Empty<long>())
                .Where(date => !returnedDates.Contains(date)));
            var replacedDates = new HashSet<long>(returnedDates);
            replacedDates.UnionWith(explicitOnlyDates);

            var removedOld = originalList.Where(item => replacedDates.Contains(dateSelector(item))).ToList();
            var retained = originalList.Where(item => !replacedDates.Contains(dateSelector(item))).ToList();
            // Retained stored records keep their order and come before all authoritative ones;
            // RemovedCount includes removed records later matched as unchanged.
            var result = new BsHistorySnapshotResult<T>
            {
                RemovedCount = removedOld.Count,
                ExplicitPurgedCount = removedOld.Count(item => explicitOnlyDates.Contains(dateSelector(item))),
                InsertedCount = authoritativeList.Count,
                Records = retained.Concat(authoritativeList).ToList()
            };

            var oldRemaining = new List<T>(removedOld);
            var newRemaining = new List<T>(authoritativeList);
            // Each stored record matches at most one new record; walking backwards lets RemoveAt
            // run without shifting indexes not yet visited.
            for (int oldIndex = oldRemaining.Count - 1; oldIndex >= 0; oldIndex--)
            {
                int newIndex = newRemaining.FindIndex(item => equivalent(oldRemaining[oldIndex], item));
                if (newIndex < 0) continue;
                result.UnchangedCount++;
                oldRemaining.RemoveAt(oldIndex);
                newRemaining.RemoveAt(newIndex);
            }

            // Blank or null keys are left out, so such records cannot pair as updates and end up
            // as deletions or additions.
            var keys = oldRemaining.Select(keySelector).Concat(newRemaining.Select(keySelector))
                .Where(key => !string.IsNullOrWhiteSpace(key))
                .Distinct(StringComparer.Ordinal);
            foreach (var key in keys.ToList())
            {
                var oldGroup = oldRemaining.Where(item => string.Equals(keySelector(item), key, StringComparison.Ordinal)).ToList();
                var newGroup = newRemaining.Where(item => string.Equals(keySelector(item), key, StringComparison.Ordinal)).ToList();
                // Within one key, records pair in list order, and the surplus on either side falls
                // through to deletion or addition.
                int pairCount = Math.Min(oldGroup.Count, newGroup.Count);
                for (int n = 0; n < pairCount; n++)
                {
                    result.UpdatedCount++;
                    result.Changes.Add(new BsHistoryRecordChange<T>
                    {
                        Action = "更新",
                        Key = key,
                        OldRecord = oldGroup[n],
                        NewRecord = newGroup[n]
                    });
                    oldRemaining.Remove(oldGroup[n]);
                    newRemaining.Remove(newGroup[n]);
                }
            }

            // Deletions have no counter of their own; their number equals RemovedCount minus
            // UnchangedCount minus UpdatedCount.
            foreach (var item in oldRemaining)
            {
                result.Changes.Add(new BsHistoryRecordChange<T>
                {
                    Action = "删除",
                    Key = keySelector(item) ?? string.Empty,
                    OldRecord = item
                });
            }
            foreach (var item in newRemaining)
            {
                result.AddedCount++;
                result.Changes.Add(new BsHistoryRecordChange<T>
                {
                    Action = "新增",
                    Key = keySelector(item) ?? string.Empty,
                    NewRecord = item
                });
            }
            return result;
        }
    }
}
