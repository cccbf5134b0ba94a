/*
 * Implemented by objects that GlobalTimers calls on the thread pool when their interval elapses.
 */
namespace Weldalio.Core
{
    public interface ITimerCallBackSettable
    {
        void TimerElapedCallBack();
    }
}
