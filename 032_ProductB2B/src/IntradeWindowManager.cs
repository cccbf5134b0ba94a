/*
 * Runs actions once their conditions become true, checking them on the WPF dispatcher.
 * BindingDelege stores a condition–action pair and starts a shared 500 ms timer. Each tick posts
 * every binding to the dispatcher at ApplicationIdle priority. There the condition is evaluated;
 * if it returns true, the action runs and the binding is removed, and removing the last binding
 * stops the timer. The dictionary and the timer are guarded by TimerLocker.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Product.B2B
{
    class IntradeWindowManager
    {
        #region 单例

        // 单例实例
        private static volatile IntradeWindowManager instanse = null;
        // 定义一个静态对象，用于同步锁定使用
        private static object _sync = new object();

        /// <summary>
        /// Double-checked locking on _sync, with a volatile field, creates one instance on the
        /// first access from any thread.
        /// </summary>
        public static IntradeWindowManager Instanse
        {
            get
            {
                if (instanse == null)
                {
                    lock (_sync)
                    {
                        if (instanse == null)
                        {
                            //对当前实例进行初始化
                            instanse = new IntradeWindowManager();
                        }
                    }
                }
                return instanse;
            }
        }
        #endregion

        private readonly object TimerLocker = new object();

        /// <summary>
        /// Keyed by the condition delegate, so binding an equal delegate again replaces its action
        /// rather than adding a second entry.
        /// </summary>
        private Dictionary<Func<bool>, Action> ActionDic { get; } = new Dictionary<Func<bool>, Action>();

        private System.Timers.Timer ActiveTimer { get; set; }

        /// <summary>
        /// Func bool -> Action true = Action ,false append
        /// </summary>
        /// <param name="func"></param>
        /// <param name="action"></param>
        public void BindingDelege(Func<bool> func,Action action)
        {
            lock (TimerLocker)
            {
                ActionDic[func] = action;
                StratTimer();
            }
        }

        private void RemoveBindingDelege(Func<bool> func)
        {
            lock (TimerLocker)
            {
                if (ActionDic.ContainsKey(func)) 
                {
                    ActionDic.Remove(func);
                }
                if (ActionDic.Count == 0)
                {
                    StopTimer();
                }
            }
        }

        /// <summary>
        /// Creates the timer on first use and restarts it if stopped; BindingDelege calls this
        /// while already holding TimerLocker, which works because the lock is re-entrant.
        /// </summary>
        private void StratTimer()
        {
            lock (TimerLocker)
            {
                if (this.ActiveTimer == null)
                {
                    ActiveTimer = new System.Timers.Timer();
                    ActiveTimer.Interval = 500d;
                    ActiveTimer.AutoReset = true;
                    ActiveTimer.Elapsed += ActiveTimer_Elapsed;
                }

                if (!ActiveTimer.Enabled)
                {
                    ActiveTimer.Start();
                }
            }
        }

        private void ActiveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // With no application running, the timer is closed and nothing is posted.
                if (Application.Current == null)
                {
                    ActiveTimer?.Close();
                    return;
                }
                lock (TimerLocker)
                {
                    foreach (var item in ActionDic)
                    {
                        // Posted callbacks run on the UI thread, so conditions and actions may
                        // touch WPF objects; several ticks can queue posts for the same binding.
                        Application.Current.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                            new Action(() => {
                                lock (TimerLocker)
                                {
                                    Action current;
                                    // A queued post is dropped if its binding was removed, or
                                    // rebound to a different action, after it was queued; this
                                    // keeps a second queued post from running an action again.
                                    if (!ActionDic.TryGetValue(item.Key, out current) || current != item.Value)
                                    {
                                        return;
                                    }
                                }
                                // The condition and action run outside the lock, so they may call
                                // BindingDelege; a binding whose condition stays false is retried
                                // on later ticks.
                                if (item.Key.Invoke())
                                {
                                    item.Value.Invoke();
                                    RemoveBindingDelege(item.Key);
                                }
                            }));
                    }
                }

               
            }
            catch
            {
                // Any failure closes the timer; pending bindings fire again once a new binding restarts it.
                lock (TimerLocker)
                {
                    ActiveTimer?.Close();
                    ActiveTimer = null;
                }
            }
        }

        /// <summary>
        /// Stops but keeps the timer, so StratTimer restarts the same instance.
        /// </summary>
        private void StopTimer()
        {
            lock (TimerLocker)
            {
                if (this.ActiveTimer != null && this.ActiveTimer.Enabled)
                {
                    this.ActiveTimer.Stop();
                }
            }
        }


    }
}
