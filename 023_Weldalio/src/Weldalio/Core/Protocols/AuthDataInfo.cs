/*
 * Tracks one login request, its result and when that result arrived, and reports the time between
 * sending and receiving.
 */
using System;

namespace Weldalio.Core.Protocols
{
    public class AuthDataInfo
    {
        private DataRequest _dataRequest = null;
        internal DataRequest _DataRequest
        {
            get { return _dataRequest; }
            // Setting a new request clears the old result and receive time, so a stale result is
            // never measured against a new request.
            set 
            {
                _dataRequest = value;
                _LoginResult = null;
                _ReceiveTime = default(DateTime);
            }
        }

        internal LoginResult _LoginResult
        {
            get;
            set;
        }

        internal DateTime _ReceiveTime
        {
            get;
            set;
        }

        /// <summary>
        /// For example, sent at 10:00:00 and received at 10:00:02 gives two seconds; it gives
        /// TimeSpan.MaxValue without a successful result and a receive time, or if reading them
        /// throws.
        /// </summary>
        public TimeSpan IntervalSpan
        {
            get
            {
                try
                {
                    if (_LoginResult != null && _LoginResult.IsSuccess)
                    {
                        if (_ReceiveTime != default(DateTime))
                        {
                            return _ReceiveTime - _DataRequest.Status.AfterSendDateTime;
                        }
                    }
                }
                catch
                { }

                return TimeSpan.MaxValue;
            }
        }
    }
}
