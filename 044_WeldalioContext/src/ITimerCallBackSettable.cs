/*
 * One parameterless method for a timer owner to call back.
 */
namespace Weldalio.Context
{
    /// <summary>
    /// 定时到时的回调函数
    /// </summary>
    public interface ITimerCallBackSettable
    {
        void TimerElapedCallBack();
    }
}
