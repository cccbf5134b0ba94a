/*
 * Collects the records of a multi-packet history reply and decides when the reply is complete. The
 * first accepted packet fixes the declared record count and last request date, and later packets
 * must repeat both. Any violation marks the accumulator invalid for good. Each new packet bumps a
 * version number, and the completion calls take the version the caller last saw, so they succeed
 * only if no packet arrived since. Every call returns a fresh result carrying the counts, a copy
 * of the records and the current version.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk.BsHistory
{
    internal sealed class BsHistoryBatchResult<T>
    {
        public BsHistoryBatchState State { get; set; }
        public int DeclaredCount { get; set; }
        public int AccumulatedCount { get; set; }
        public int MissingCount { get; set; }
        public bool IsToleratedIncomplete { get; set; }
        public bool ForcedPartial { get; set; }
        public string LastRequestDate { get; set; } = string.Empty;
        public string FailureReason { get; set; } = string.Empty;
        public IReadOnlyList<T> Records { get; set; } = Array.Empty<T>();
        public long Version { get; set; }
    }

    internal sealed class BsHistoryReplyAccumulator<T>
    {
        private readonly List<T> _records = new List<T>();
        private readonly HashSet<string> _packetFingerprints = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Null until the first accepted packet; both completion methods return Waiting while it is
        /// unset.
        /// </summary>
        private int? _declaredCount;
        private string _lastRequestDate = string.Empty;
        /// <summary>
        /// Non-empty once any check failed; from then on every call returns Invalid with this
        /// reason.
        /// </summary>
        private string _failureReason = string.Empty;
        private long _version;

        public BsHistoryBatchResult<T> AddBatch(int declaredCount, string lastRequestDate, string packetFingerprint, IReadOnlyList<T> records)
        {
            if (!string.IsNullOrEmpty(_failureReason))
            {
                return CreateResult(BsHistoryBatchState.Invalid, _failureReason);
            }
            if (declaredCount <= 0)
            {
                return Invalidate("declared record count must be positive");
            }
            if (string.IsNullOrEmpty(packetFingerprint))
            {
                return Invalidate("packet fingerprint is missing");
            }
            if (!_declaredCount.HasValue)
            {
                _declaredCount = declaredCount;
                _lastRequestDate = lastRequestDate ?? string.Empty;
            }
            else if (_declaredCount.Value != declaredCount)
            {
                return Invalidate("declared record count changed");
            }
            else if (!string.Equals(_lastRequestDate, lastRequestDate ?? string.Empty, StringComparison.Ordinal))
            {
                return Invalidate("last request date changed");
            }

            // Comparison is ordinal and happens before records are appended, so a repeated packet
            // changes neither the records nor the version.
            if (!_packetFingerprints.Add(packetFingerprint))
            {
                // A repeated identical packet is tolerated and ignored.
                return CreateResult(BsHistoryBatchState.Duplicate);
            }
            if (records != null)
                _records.AddRange(records);
            // Records are appended before this check, so an overflowing packet stays in the list
            // while the accumulator turns invalid; this also keeps the missing count from going
            // negative later.
            if (_records.Count > _declaredCount.Value)
            {
                return Invalidate("delivered record count exceeded declared count");
            }
            // Only packets that pass every check bump the version; rejected and duplicate packets
            // leave it unchanged.
            _version++;
            return CreateResult(BsHistoryBatchState.Waiting);
        }

        /// <summary>
        /// A limit of zero or less disables it, and with both disabled only an exact count
        /// completes. With both set, both must hold: declared 100, 97 received, limits 5 and 0.02
        /// gives 3 ≤ 5 but 0.03 &gt; 0.02, so the result stays Waiting.
        /// </summary>
        public BsHistoryBatchResult<T> CompleteIfCurrent(
            long version,
            int maxMissingCount = 0,
            double maxMissingRatio = 0)
        {
            if (!string.IsNullOrEmpty(_failureReason))
            {
                return CreateResult(BsHistoryBatchState.Invalid, _failureReason);
            }
            if (version != _version || !_declaredCount.HasValue)
            {
                return CreateResult(BsHistoryBatchState.Waiting);
            }
            int missingCount = _declaredCount.Value - _records.Count;
            if (missingCount == 0)
            {
                return CreateResult(BsHistoryBatchState.Complete);
            }
            bool configuredMissingCount = maxMissingCount > 0;
            bool configuredMissingRatio = maxMissingRatio > 0;
            bool toleratedPartial = missingCount > 0
                && (configuredMissingCount || configuredMissingRatio)
                && (!configuredMissingCount || missingCount <= maxMissingCount)
                && (!configuredMissingRatio || (double)missingCount / _declaredCount.Value <= maxMissingRatio);
            return CreateResult(
                toleratedPartial ? BsHistoryBatchState.Complete : BsHistoryBatchState.Waiting,
                string.Empty,
                toleratedPartial);
        }

        public long CurrentVersion => _version;

        /// <summary>
        /// Completes however many records are missing, flagging the result both tolerated and
        /// forced partial; it still needs an unchanged version and at least one accepted packet.
        /// </summary>
        public BsHistoryBatchResult<T> CompletePartialIfCurrent(long version)
        {
            if (!string.IsNullOrEmpty(_failureReason))
            {
                return CreateResult(BsHistoryBatchState.Invalid, _failureReason);
            }
            if (version != _version || !_declaredCount.HasValue)
            {
                return CreateResult(BsHistoryBatchState.Waiting);
            }
            var result = CreateResult(BsHistoryBatchState.Complete, string.Empty, true);
            result.ForcedPartial = true;
            return result;
        }

        private BsHistoryBatchResult<T> Invalidate(string reason)
        {
            _failureReason = reason;
            return CreateResult(BsHistoryBatchState.Invalid, reason);
        }

        private BsHistoryBatchResult<T> CreateResult(
            BsHistoryBatchState state,
            string failureReason = "",
            bool isToleratedIncomplete = false)
        {
            // Records are copied with ToArray so later packets do not alter a returned result;
            // before any packet DeclaredCount is 0, and MissingCount is clamped at 0.
            return new BsHistoryBatchResult<T>
            {
                State = state,
                DeclaredCount = _declaredCount ?? 0,
                AccumulatedCount = _records.Count,
                MissingCount = Math.Max(0, (_declaredCount ?? 0) - _records.Count),
                IsToleratedIncomplete = isToleratedIncomplete,
                LastRequestDate = _lastRequestDate,
                Records = _records.ToArray(),
                Version = _version,
                FailureReason = failureReason
            };
        }
    }
}
