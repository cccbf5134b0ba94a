/*
 * A process-wide hub for callbacks assigned elsewhere (showing windows, restarting a calculation,
 * getting user info, exiting) and for a shared IsProcessing flag. Each callback is a public field
 * that stays null until assigned, so callers must check it before invoking.
 */
using System;
using System.Threading.Tasks;
using Weldalio.Bratenor;
using System.Collections.Concurrent;

namespace Weldalio.Sdk
{
    public class AccountAnalyzeManager
    {
        private static AccountAnalyzeManager _instance;
        public Action ShowAuthWindow;
        public Action<string, string> ReStartCalculate;
        public Func<Task<string>> GetUserInfo;
        public Action<string, bool> ShowTradeDetailWindow;
        public Action ExitAccountAnalyze;
        public event Action<bool> IsProcessingChanged;

        private bool _isProcessing = false;
        public bool IsProcessing
        {
            get
            { return _isProcessing; }
            // Raises IsProcessingChanged on the setting thread on every assignment, even when the
            // value is unchanged.
            set
            {
                _isProcessing = value;
                if (IsProcessingChanged != null)
                {
                    IsProcessingChanged(value);
                }
            }
        }

        /// <summary>
        /// Double-checked locking on _objLock, so only one instance is created.
        /// </summary>
        public static AccountAnalyzeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AccountAnalyzeManager();
                        }
                    }
                }
                return _instance;
            }
        }

        static object _objLock = new object();
    }
}
