/*
 * Shared timer: an object registers with an interval and can later pause, continue or unregister.
 * A bare Action can also register, and gets back its callback object.
 */
using System;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Context
{
    public interface IGlobalTimer : IWeldalioInterface
    {
        int Registry(ITimerCallBackSettable obj, double Interval);

        int UnRegistry(ITimerCallBackSettable obj);

        void PauseTimer(ITimerCallBackSettable obj);

        void ContinueTimer(ITimerCallBackSettable obj);

        ITimerCallBackSettable Registry(Action action, double interval);
    }
}
