/*
 * Decides when the weekly BS refresh may run and records each attempt and its result in a mutable
 * BsWeeklyRefreshState keyed by ISO week. In a new week an attempt is allowed at once, and a disk
 * success blocks the rest of that week. Otherwise up to three attempts a day are allowed, spaced
 * by a 30-minute retry time. RecordAttempt and RecordResult maintain the fields that CanAttempt
 * reads.
 */
using System;
using System.Globalization;

namespace Weldalio.Sdk.BsHistory
{
    public sealed class BsWeeklyRefreshState
    {
        public string WeekKey { get; set; } = string.Empty;
        public DateTime? DiskSuccessAt { get; set; }
        public DateTime AttemptDate { get; set; }
        public int AttemptCount { get; set; }
        public DateTime? NextRetryAt { get; set; }
        public string LastResult { get; set; } = string.Empty;
        public string LastFailureReason { get; set; } = string.Empty;
    }

    public static class BsWeeklyRefreshPolicy
    {
        public static readonly TimeSpan CheckInterval =
            TimeSpan.FromMinutes(5);
        public static readonly TimeSpan RetryInterval =
            TimeSpan.FromMinutes(30);
        public const int MaxAttemptsPerDay = 3;

        /// <summary>
        /// The key has the form YYYY-Www with a zero-padded week such as W05. Around the new year,
        /// the ISO year can differ from the calendar year.
        /// </summary>
        public static string GetWeekKey(DateTime now)
        {
            return $"{ISOWeek.GetYear(now):D4}-W{ISOWeek.GetWeekOfYear(now):D2}";
        }

        public static bool CanAttempt(
            DateTime now,
            bool accountReady,
            bool inTradeTime,
            bool applicationIdle,
            bool repairBusy,
            BsWeeklyRefreshState state)
        {
            // Any failed external condition blocks the attempt before the state is read.
            if ((!accountReady || !inTradeTime || !applicationIdle)
                || repairBusy)
            {
                return false;
            }
            if (state == null)
            {
                state = new BsWeeklyRefreshState();
            }
            string week = GetWeekKey(now);
            // A state from another week, or a null state, allows an attempt at once, ignoring the
            // daily count and the retry time.
            if (!string.Equals(
                    state.WeekKey,
                    week,
                    StringComparison.Ordinal))
            {
                return true;
            }
            if (string.Equals(
                state.WeekKey,
                week,
                StringComparison.Ordinal)
                && state.DiskSuccessAt.HasValue)
            {
                return false;
            }
            // Attempts from an earlier day do not count; three attempts yesterday still leave
            // three for today.
            int attempts = state.AttemptDate == now.Date
                ? state.AttemptCount
                : 0;
            if (attempts >= MaxAttemptsPerDay)
            {
                return false;
            }
            // With no retry time set, or once it has passed, the attempt is allowed. For example,
            // a failure at 09:00 sets the retry time to 09:30, so a check at 09:20 returns false.
            return !state.NextRetryAt.HasValue
                || state.NextRetryAt.Value <= now;
        }

        public static void RecordAttempt(
            BsWeeklyRefreshState state,
            DateTime now)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }
            string week = GetWeekKey(now);
            if (!string.Equals(
                state.WeekKey,
                week,
                StringComparison.Ordinal))
            {
                // A new week resets every field, including the disk success, before the attempt is
                // counted.
                state.WeekKey = week;
                state.DiskSuccessAt = null;
                state.AttemptDate = DateTime.MinValue;
                state.AttemptCount = 0;
                state.NextRetryAt = null;
                state.LastResult = string.Empty;
                state.LastFailureReason = string.Empty;
            }
            if (state.AttemptDate != now.Date)
            {
                state.AttemptDate = now.Date;
                state.AttemptCount = 0;
            }
            state.AttemptCount++;
            // Setting the retry time here means a run that never calls RecordResult still becomes
            // retryable after 30 minutes.
            state.NextRetryAt = now.Add(RetryInterval);
            state.LastResult = "running";
            state.LastFailureReason = string.Empty;
        }

        public static void RecordResult(
            BsWeeklyRefreshState state,
            DateTime now,
            bool diskSucceeded,
            string failureReason)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }
            // Overwrites the week key without resetting the other fields, and leaves the attempt
            // count as RecordAttempt set it.
            state.WeekKey = GetWeekKey(now);
            state.LastResult = diskSucceeded ? "disk_success" : "failed";
            state.LastFailureReason = failureReason ?? string.Empty;
            if (diskSucceeded)
            {
                // Once DiskSuccessAt is set, CanAttempt refuses further attempts for the rest of
                // this week.
                state.DiskSuccessAt = now;
                state.NextRetryAt = null;
            }
            else
            {
                state.NextRetryAt = now.Add(RetryInterval);
            }
        }
    }
}
