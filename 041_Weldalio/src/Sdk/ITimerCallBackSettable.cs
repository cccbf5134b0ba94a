/*
 * Gives a timer a method to call each time its interval elapses.
 */
namespace Weldalio.Sdk
{
    public interface ITimerCallBackSettable
    {
        void TimerElapedCallBack();
    }
}
