using System.Threading;
using Weldalio.Context;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Core
{
    /// <summary>
    /// The program-wide timer that widgets and services register with (GlobalTimers.Instance.Registry(this, seconds)).
    /// </summary>
    public class GlobalTimersTests
    {
        private sealed class Callback : ITimerCallBackSettable
        {
            public readonly ManualResetEventSlim Fired = new ManualResetEventSlim();
            public void TimerElapedCallBack() => Fired.Set();
        }

        [Fact]
        public void A_registered_callback_fires_each_interval_and_a_paused_one_does_not()
        {
            var timers = new GlobalTimers();
            var running = new Callback();
            var paused = new Callback();
            timers.Registry(running, 1);
            timers.Registry(paused, 1);
            timers.PauseTimer(paused);

            Assert.True(running.Fired.Wait(30000));
            Assert.False(paused.Fired.Wait(1500));

            timers.ContinueTimer(paused);
            Assert.True(paused.Fired.Wait(30000));
            timers.UnRegistry(running);
            timers.UnRegistry(paused);
        }

        [Fact]
        public void An_action_registered_through_the_context_interface_fires_until_its_handle_is_unregistered()
        {
            IGlobalTimer timer = new GlobalTimers();
            var fired = new ManualResetEventSlim();
            var handle = timer.Registry(() => fired.Set(), 1);

            Assert.True(fired.Wait(30000));
            timer.UnRegistry(handle);
            Thread.Sleep(200);
            fired.Reset();
            Assert.False(fired.Wait(2500));
        }

        [Fact]
        public void Callbacks_registered_from_many_threads_at_once_all_fire()
        {
            var timers = new GlobalTimers();
            const int count = 20000;
            var fired = new CountdownEvent(count);
            var callbacks = new Counted[count];
            System.Threading.Tasks.Parallel.For(0, count, i =>
            {
                callbacks[i] = new Counted(fired, i);
                timers.Registry(callbacks[i], 1);
            });

            Assert.True(fired.Wait(30000));
            System.Threading.Tasks.Parallel.ForEach(callbacks, c => timers.UnRegistry(c));
        }

        private sealed class Counted : ITimerCallBackSettable
        {
            private readonly CountdownEvent fired;
            private readonly int id;
            private int once;
            public Counted(CountdownEvent fired, int id) { this.fired = fired; this.id = id; }
            public override int GetHashCode() => id;   // the timer keys its entries by hash code
            public void TimerElapedCallBack() { if (Interlocked.Exchange(ref once, 1) == 0) fired.Signal(); }
        }
    }
}
