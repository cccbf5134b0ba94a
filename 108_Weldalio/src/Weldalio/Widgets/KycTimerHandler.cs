/*
 * Keeps one shared System.Timers.Timer per pair of interval and timer type, so every caller asking
 * for an equal key gets the same instance. Callers fetch a timer with AddOrGetTimer and attach
 * their own Elapsed handlers; StartTimer, StopTimer and Reset then act on every timer of one type
 * at once, Reset also dropping them from the table. IsTimesEnabled is a flag for callers to read;
 * the timer methods here do not consult it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 主要解决：
    /// 1、ZdfCaluculator后台监视器受到主页开启与关闭的开关控制。不然耗费流量
    /// 2、不同类型的定时器，涨跌幅定时器，编辑定时器，如何只操作自己组的定时器，而种类较多， 就需要用这种方法。
    /// </summary>
    /// 
    public class TimerKey
    {
        public TimerKey(TimeSpan span,KycTimerType type)
        {
            TimeSpan = span;
            Type = type;
        }
        public TimeSpan TimeSpan { get; set; }
        public KycTimerType Type { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as TimerKey;
            if (other == null)
                return false;
            // Compares by total milliseconds, so one second and 1000 milliseconds of the same type
            // are equal.
            return TimeSpan.TotalMilliseconds== other.TimeSpan.TotalMilliseconds && other.Type == Type;
        }
        /// <summary>
        /// 左移两位，免得重复
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() => (int)TimeSpan.TotalMilliseconds << 2 ^ (int)Type;
    }

    public static class KycTimers
    {
        static ConcurrentDictionary<TimerKey, System.Timers.Timer> timers = new ConcurrentDictionary<TimerKey, System.Timers.Timer>();

        /// <summary>
        /// 是否启用后台推送器
        /// </summary>
        public static bool IsTimesEnabled { get; set; }

        /// <summary>
        /// GetOrAdd creates an unstarted timer with the key's interval in milliseconds; any later
        /// request with an equal key returns that same timer.
        /// </summary>
        public static System.Timers.Timer AddOrGetTimer(TimerKey key)=> timers.GetOrAdd(key, (s) => 
        {
            return new System.Timers.Timer(s.TimeSpan.TotalMilliseconds);                
        });
        public static void StartTimer(KycTimerType kycTimerType)
        {
            foreach(var it in timers)
            {
                if(it.Key.Type == kycTimerType)
                {
                    // Stop before Start restarts the countdown, so an already running timer waits
                    // a full interval again.
                    it.Value.Stop();
                    it.Value.Start();
                }
            }
        }
        public static void StopTimer(KycTimerType kycTimerType)
        {
            foreach (var it in timers)
            {
                if (it.Key.Type == kycTimerType)
                {
                    it.Value.Stop();
                }
            }
        }
        public static void Reset(KycTimerType kycTimerType)
        {
            var list = new List<TimerKey>();
            foreach (var it in timers)
            {
                if (it.Key.Type == kycTimerType)
                {
                    it.Value.Stop();
                    list.Add(it.Key);
                }
            }
            // ToList forces the lazy Select to run; without it no key would be removed. Keys are
            // gathered first and removed in a second pass.
            list.Select(it =>
            {
               return timers.TryRemove(it,out _);
            }).ToList();
        }
    }
}
