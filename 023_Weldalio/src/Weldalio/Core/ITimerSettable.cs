using System;

namespace Weldalio.Core
{
    internal interface ITimerSettable
    {
        /// <summary>
        /// 把obj注册到activeTimer中，在定时事件callback时响应
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="Interval"></param>
        Int32 Registry(ITimerCallBackSettable obj, Double Interval);
        /// <summary>
        /// 注销定时事件
        /// </summary>
        /// <param name="obj"></param>
        Int32 UnRegistry(ITimerCallBackSettable obj);

        /// <summary>
        /// Moves an active registration to the paused set. It has no effect if the registration is
        /// not active.
        /// </summary>
        void PauseTimer(ITimerCallBackSettable obj);

        /// <summary>
        /// Moves a paused registration back to active. It has no effect if the registration is not
        /// paused.
        /// </summary>
        void ContinueTimer(ITimerCallBackSettable obj);
    }
}
