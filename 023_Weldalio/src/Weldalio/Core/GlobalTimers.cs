/*
 * Runs periodic callbacks from one System.Timers.Timer that ticks every 1000 ms. Entries are keyed
 * by the callback object's GetHashCode and kept in either an active or a paused dictionary, with
 * all access under one lock. On each tick, an active entry fires on the thread pool when the whole
 * seconds since registration are positive and divisible by its interval. Pausing and resuming move
 * an entry between the dictionaries without touching RegistryTime, so a resumed entry keeps its
 * original schedule.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using Weldalio.Context;

namespace Weldalio.Core
{
    /// <summary>
    /// One registration: the callback, the key it is stored under, the registration time its
    /// schedule counts from, and its interval in seconds.
    /// </summary>
    internal class OperationStruct
    {
        public DateTime RegistryTime { get; set; }
        public Action CallableObject { get; set; }
        public Int32 InstanceID { get; set; }
        public Double timeSpan { get; set; }
    }

    /// <summary>
    /// 【单例】的整个程序的计时器
    /// </summary>
    public class GlobalTimers : ITimerSettable, IGlobalTimer
    {

        private static GlobalTimers _Instance;

        /// <summary>
        /// 实例
        /// </summary>
        public static GlobalTimers Instance 
        { 
            get 
            {
                if (_Instance == null) 
                {
                    _Instance = new GlobalTimers();
                }
                return _Instance;
            } 
        }

        /// <summary>
        /// 计时状态
        /// </summary>
        private Timer timer = new Timer(1000);

        private DateTime CurrentTime
        {
            get
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        ///  活跃队列
        /// </summary>
        private Dictionary<Int32, OperationStruct> keyValuePairs = new Dictionary<Int32, OperationStruct>();
        /// <summary>
        /// 归档队列
        /// </summary>
        private Dictionary<Int32, OperationStruct> keyValuePairsCache = new Dictionary<Int32, OperationStruct>();
        private object _lock = new object();

        /// <summary>
        /// 构造方法
        /// </summary>
        public GlobalTimers()
        {
            timer.Start();
            // 定时扫描，
            timer.Elapsed += (object sender, ElapsedEventArgs e) =>
            {
                lock (_lock)
                {
                    foreach (KeyValuePair<Int32, OperationStruct> item in keyValuePairs)
                    {
                        // 跳过归档队列中的
                        if (keyValuePairsCache.ContainsKey(item.Key))
                        {
                            continue;
                        }
                        // Example: with interval 5, a tick 10.4 s after registration gives diff
                        // 10, and 10 % 5 == 0 fires the callback. An interval of 0 makes the
                        // remainder NaN, so that entry never fires. A fractional interval fires
                        // only on whole seconds it divides evenly.
                        var diff = (Int32)(CurrentTime - item.Value.RegistryTime).TotalSeconds;
                        if (diff > 0 && diff % item.Value.timeSpan == 0)
                        {
                            // Callbacks are queued rather than run under the lock, so a slow
                            // callback does not delay the scan or block the other timer calls. A
                            // callback can still be running when its next run starts.
                            Task.Run(item.Value.CallableObject);
                        }
                    }
                }
            };

        }

        /// <summary>
        /// 注销定时事件
        /// </summary>
        /// <param name="obj"></param>
        public Int32 UnRegistry(ITimerCallBackSettable obj)
        {
            // Removes the entry from whichever dictionary holds it. The key is returned even when
            // nothing was registered.
            Int32 key = obj.GetHashCode();
            lock (_lock)
            {
                if (keyValuePairs.ContainsKey(key))
                {
                    keyValuePairs.Remove(key);
                }
                if (keyValuePairsCache.ContainsKey(key))
                {
                    keyValuePairsCache.Remove(key);
                }
            }
            return key;
        }

        /// <summary>
        /// 把obj注册到activeTimer中，在定时事件callback时响应
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="Interval"></param>
        public Int32 Registry(ITimerCallBackSettable obj, Double Interval)
        {
            Int32 key = obj.GetHashCode();
            lock (_lock)
            {
                // A key that is already active or paused is left unchanged, keeping its first
                // callback, interval and RegistryTime. Objects with equal hash codes therefore
                // share one slot.
                if (!(keyValuePairs.ContainsKey(key) || keyValuePairsCache.ContainsKey(key)))
                {
                    OperationStruct valuePair = new OperationStruct() { RegistryTime = CurrentTime, CallableObject = obj.TimerElapedCallBack, InstanceID = key, timeSpan = Interval };
                    keyValuePairs.Add(valuePair.InstanceID, valuePair);
                }
            }
            return key;

        }

        /// <summary>
        /// Registers a bare action; the handle returned is what UnRegistry, PauseTimer and ContinueTimer take.
        /// </summary>
        public ITimerCallBackSettable Registry(Action action, Double interval)
        {
            // ActionCallBack does not override GetHashCode, so every call creates a new key, even
            // for the same action. Keep the handle in order to unregister.
            var handle = new ActionCallBack(action);
            Registry(handle, interval);
            return handle;
        }

        private class ActionCallBack : ITimerCallBackSettable
        {
            private readonly Action action;

            public ActionCallBack(Action action) { this.action = action; }

            public void TimerElapedCallBack() { action(); }
        }

        /// <summary>
        /// 暂停正在订阅和推送 => 放到备用队列中
        /// </summary>
        /// <param name="obj"></param>
        public void PauseTimer(ITimerCallBackSettable obj)
        {
            Int32 key = obj.GetHashCode();
            lock (_lock)
            {
                // Does nothing unless the entry is active.
                if (keyValuePairs.ContainsKey(key))
                {
                    var temp = keyValuePairs[key];
                    keyValuePairs.Remove(key);
                    keyValuePairsCache.Add(key, temp);
                }
            }
        }

        /// <summary>
        /// 继续推送 从备用队列中移除
        /// </summary>
        /// <param name="obj"></param>
        public void ContinueTimer(ITimerCallBackSettable obj)
        {
            Int32 key = obj.GetHashCode();
            lock (_lock)
            {
                // Does nothing unless the entry is paused. Add cannot collide, because Registry
                // refuses keys already in either dictionary and pausing removes the key from the
                // active one.
                if (keyValuePairsCache.ContainsKey(key))
                {
                    var temp = keyValuePairsCache[key];
                    keyValuePairsCache.Remove(key);
                    keyValuePairs.Add(key, temp);
                }
            }

        }

    }


}
