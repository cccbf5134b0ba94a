/*
 * Collects one speed test's outcome for an endpoint: the send and receive timestamps plus the
 * key-value map of the server's reply. Success, elapsed time and performance are all derived from
 * that map on each read. Failure cases map to maximum values, so they compare as larger than any
 * real measurement.
 */
using Weldalio.Core.Protocols;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Weldalio.Core.Protocols
{
    public class SpeedResult
    {
        public IPEndPoint EndPoint
        {
            get; 
        }
        public DateTime BeforeSendDateTime { get; set; }
        public DateTime AfterSendDateTime { get; set; }
        public TimeSpan IntervalSpan
        {
            get
            {
                try
                {
                    if (IsSuccess
                        && BeforeSendDateTime != default
                        && AfterSendDateTime != default)
                        return AfterSendDateTime - BeforeSendDateTime;
                } catch(Exception ex)
                {
                    Logger.Error("IntervalSpan ERROR "+ ex.ToString());
                }
               
                // A failure or a missing timestamp reports TimeSpan.MaxValue, so TotalMilliseconds
                // becomes a very large number rather than zero.
                return TimeSpan.MaxValue;
            }
        }
        public ulong TotalMilliseconds
        {
            get
            {
                return (ulong)IntervalSpan.TotalMilliseconds;
            }
        }

        public bool IsSuccess
        {
            get
            {
                // Success means the reply's VerifyCode parses as the integer 3. A missing,
                // non-numeric or different code counts as failure.
                if (ResultMap.TryGetValue("VerifyCode",out string verify_str) && int.TryParse(verify_str, out int verify_code))
                {
                    if (verify_code == 3)
                        return true;
                }
                return false;
            }
        }

        public string Performance
        {
            get
            {  
                if(IsSuccess && ResultMap.TryGetValue("Performance", out string str_performance))
                {
                    return str_performance;
                }
                return null;
            }
        }
        
        public int PerformanceValue
        {
            get
            {
                // Performance is null when the test failed or the reply lacked that field, and
                // TryParse of null fails, so both cases give int.MaxValue.
                if (int.TryParse(Performance, out var performanceValue))
                {
                    return performanceValue;
                }

                return int.MaxValue;
            }
        }

        public IDictionary<string, string> ResultMap { get; } = new Dictionary<string, string>();

        public SpeedResult(IPEndPoint endPoint)
        {
            this.EndPoint = endPoint;
        }

        public void Clear()
        {
            ResultMap.Clear();
        }

        public void SetResult(Dictionary<string, string> dic)
        {
            // Clearing first means a null or empty map leaves ResultMap empty and IsSuccess false,
            // rather than keeping the previous reply.
            Clear();
            if (dic is null || !dic.Any())
            {
                return;
            }

            foreach (var val in dic)
            {
                ResultMap[val.Key] = val.Value;
            }
        }
    }
}
