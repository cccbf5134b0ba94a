using System;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The KYC widget's timer groups (KycTimers): calculators of one span and kind share a timer,
    /// the widget starts, stops and resets one kind without touching the other.
    /// </summary>
    public class KycTimersTests
    {
        [Fact]
        public void TimersAreSharedPerSpanAndKindAndHandledByKind()
        {
            var span = TimeSpan.FromMilliseconds(987654);
            var calc = KycTimers.AddOrGetTimer(new TimerKey(span, KycTimerType.Calculator));
            var list = KycTimers.AddOrGetTimer(new TimerKey(span, KycTimerType.SecurityList));

            Assert.Same(calc, KycTimers.AddOrGetTimer(new TimerKey(TimeSpan.FromMilliseconds(987654), KycTimerType.Calculator)));
            Assert.NotSame(calc, list);
            Assert.Equal(span.TotalMilliseconds, calc.Interval);
            Assert.False(calc.Enabled);

            KycTimers.StartTimer(KycTimerType.Calculator);
            KycTimers.StartTimer(KycTimerType.SecurityList);
            KycTimers.StopTimer(KycTimerType.SecurityList);
            Assert.True(calc.Enabled);
            Assert.False(list.Enabled);

            KycTimers.Reset(KycTimerType.Calculator);
            Assert.False(calc.Enabled);
            Assert.NotSame(calc, KycTimers.AddOrGetTimer(new TimerKey(span, KycTimerType.Calculator)));
            Assert.Same(list, KycTimers.AddOrGetTimer(new TimerKey(span, KycTimerType.SecurityList)));
            KycTimers.Reset(KycTimerType.Calculator);
            KycTimers.Reset(KycTimerType.SecurityList);
        }
    }
}
