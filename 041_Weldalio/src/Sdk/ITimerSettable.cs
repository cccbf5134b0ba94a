/*
 * Internal contract for registering ITimerCallBackSettable objects with a double interval, pausing
 * and resuming them, and unregistering them. Registry and UnRegistry each return an int.
 */
using Weldalio.Context;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Sdk
{
    internal interface ITimerSettable
    {
        int Registry(ITimerCallBackSettable obj, double Interval);
        int UnRegistry(ITimerCallBackSettable obj);
        void PauseTimer(ITimerCallBackSettable obj);
        void ContinueTimer(ITimerCallBackSettable obj);
    }
}
