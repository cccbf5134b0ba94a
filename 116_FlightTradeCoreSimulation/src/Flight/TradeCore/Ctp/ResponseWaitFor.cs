using Flight.Base;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Flight.TradeCore.Ctp
{
    /// <summary>
    /// Pairs asynchronous counter responses with the request that waits for them, by request key.
    /// A response may arrive before the wait starts; it is kept until taken. Multi-row responses
    /// are collected with StepAdd and completed as one list by ComplateStepAdd.
    /// </summary>
    public class ResponseWaitFor
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, ResultInfo> _results = new Dictionary<string, ResultInfo>();
        private readonly Dictionary<string, IList> _steps = new Dictionary<string, IList>();

        /// <summary>
        /// Completes the request with one result; a later result for the same key replaces it.
        /// </summary>
        public void AddWhole<T>(string key, int errorNo, string errorMsg, T data)
        {
            lock (_lock)
            {
                _steps.Remove(key);
                _results[key] = new ResultInfo(errorNo, errorMsg) { Data = data };
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Adds one row of a multi-row response.
        /// </summary>
        public void StepAdd<T>(string key, T item)
        {
            lock (_lock)
            {
                if (!_steps.TryGetValue(key, out var list))
                {
                    list = new List<T>();
                    _steps.Add(key, list);
                }
                list.Add(item);
            }
        }

        /// <summary>
        /// Completes a multi-row response with the rows added so far (an empty list when none).
        /// </summary>
        public void ComplateStepAdd<T>(string key, int errorNo, string errorMsg)
        {
            lock (_lock)
            {
                _steps.TryGetValue(key, out var rows);
                _steps.Remove(key);
                _results[key] = new ResultInfo(errorNo, errorMsg) { Data = rows as List<T> ?? new List<T>() };
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Waits up to timeout milliseconds for the request's result and takes it. A timeout gives
        /// error -2; data of another type than T gives default(T).
        /// </summary>
        public ResultInfo<T> WaitFor<T>(string key, int timeout)
        {
            var watch = Stopwatch.StartNew();
            lock (_lock)
            {
                ResultInfo result;
                while (!_results.TryGetValue(key, out result))
                {
                    int left = timeout - (int)watch.ElapsedMilliseconds;
                    if (left <= 0)
                    {
                        _steps.Remove(key);
                        return new ResultInfo<T>(-2, "请求超时");
                    }
                    Monitor.Wait(_lock, left);
                }
                _results.Remove(key);
                return new ResultInfo<T>(result.ErrorNo, result.ErrorMsg) { Data = result.Data is T value ? value : default(T) };
            }
        }
    }
}
