/*
 * Gates a repeatable run for each observed account and selection version: one run at a time, none
 * after a success, and at most MaxFailedAttempts failures. Every public method first calls
 * ObserveAccountLocked under _syncRoot. A new account or version resets the failure count and the
 * success flag, giving that pair a fresh budget. Callers use ShouldEnable for display, TryBeginRun
 * to claim the run and EndRun to release it with its result. RecordLateSuccess marks success only
 * while no run is in progress.
 */
using System;

namespace Weldalio.DataVisualization.Component
{
    internal sealed class FixTradeMarkMenuSessionState
    {
        public const int MaxFailedAttempts = 3;

        /// <summary>
        /// Every read and write of the fields below happens inside this lock, including the
        /// property getters.
        /// </summary>
        private readonly object _syncRoot = new();
        private string _observedAccount = string.Empty;
        private long _observedSelectionVersion;
        private int _failedAttempts;
        /// <summary>
        /// Observing a new account does not clear this flag, so a run begun for one account still
        /// blocks runs for the next until EndRun.
        /// </summary>
        private bool _runInProgress;
        private bool _succeededForObservedAccount;

        public bool ShouldEnable(string account, long selectionVersion = 0)
        {
            lock (_syncRoot)
            {
                ObserveAccountLocked(account, selectionVersion);
                return !_runInProgress &&
                       !_succeededForObservedAccount &&
                       _failedAttempts < MaxFailedAttempts;
            }
        }

        public bool TryBeginRun(string account, long selectionVersion = 0)
        {
            lock (_syncRoot)
            {
                ObserveAccountLocked(account, selectionVersion);
                // Check and claim happen under one lock, so of two concurrent callers only one
                // gets true.
                if (_runInProgress ||
                    _succeededForObservedAccount ||
                    _failedAttempts >= MaxFailedAttempts)
                {
                    return false;
                }

                _runInProgress = true;
                return true;
            }
        }

        public void EndRun(string account, long selectionVersion, bool success)
        {
            lock (_syncRoot)
            {
                ObserveAccountLocked(account, selectionVersion);
                _runInProgress = false;

                if (success)
                {
                    _failedAttempts = 0;
                    _succeededForObservedAccount = true;
                    return;
                }

                // Capped so the count stays in 0..3; a fourth failure leaves it at 3.
                if (_failedAttempts < MaxFailedAttempts)
                    _failedAttempts++;
            }
        }

        public void RecordLateSuccess(string account, long selectionVersion)
        {
            lock (_syncRoot)
            {
                ObserveAccountLocked(account, selectionVersion);
                // An active run's own EndRun decides the outcome, so a late success is ignored
                // meanwhile.
                if (_runInProgress)
                {
                    return;
                }

                _failedAttempts = 0;
                _succeededForObservedAccount = true;
            }
        }

        public int NextAttemptNumber
        {
            get
            {
                lock (_syncRoot)
                {
                    // Example: 0 failures gives 1, 2 gives 3, and 3 stays 3.
                    return Math.Min(_failedAttempts + 1, MaxFailedAttempts);
                }
            }
        }

        public bool IsRunInProgress
        {
            get
            {
                lock (_syncRoot)
                {
                    return _runInProgress;
                }
            }
        }

        public int FailedAttempts
        {
            get
            {
                lock (_syncRoot)
                {
                    return _failedAttempts;
                }
            }
        }

        private void ObserveAccountLocked(string account, long selectionVersion)
        {
            // Null is treated as empty, so null and an empty account are the same observation.
            account ??= string.Empty;
            if (string.Equals(_observedAccount, account, StringComparison.Ordinal) &&
                _observedSelectionVersion == selectionVersion)
            {
                return;
            }

            _observedAccount = account;
            _observedSelectionVersion = selectionVersion;
            _failedAttempts = 0;
            _succeededForObservedAccount = false;
        }
    }
}
