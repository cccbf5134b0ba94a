using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Timer = System.Timers.Timer;
using WelmeVan.ViewModel;
using Xunit;

namespace Weldalio.Tests.Watchdog
{
    /// <summary>
    /// The watchdog's UI hang rule, checked on processes the test starts. Under Mono
    /// Process.Responding is false for every process, so a live watched process counts as hung.
    /// </summary>
    public class UiHangHandlerTests
    {
        static readonly Type HandlerType = typeof(TraceID).Assembly.GetType("WelmeVan.Handler.UiHangHandler");
        static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        static object Watch(Process process)
        {
            HandlerType.GetField("SendMessageTimerInterval", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
            var handler = Activator.CreateInstance(HandlerType, true);
            HandlerType.GetMethod("StartWork").Invoke(handler, new object[] { process, 0 });
            return handler;
        }

        // The handler's timer ticks on the thread pool: wait (at most 10 s) for the state to settle.
        static bool Eventually(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        static T Field<T>(object handler, string name) => (T)HandlerType.GetField(name, Private).GetValue(handler);

        [Fact]
        public void A_hung_process_is_reported_once_and_an_exited_one_ends_the_watch()
        {
            using (var hung = Process.Start(new ProcessStartInfo("sleep", "10") { UseShellExecute = false }))
            {
                var handler = Watch(hung);
                Assert.True(Eventually(() => Field<bool>(handler, "HasSend")));
                Assert.True(Field<Timer>(handler, "SendMessageTimer").Enabled);
                hung.Kill();
            }

            using (var exited = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false }))
            {
                exited.WaitForExit();
                var handler = Watch(exited);
                Assert.True(Eventually(() => !Field<Timer>(handler, "SendMessageTimer").Enabled));
                Assert.False(Field<bool>(handler, "HasSend"));
            }
        }
    }
}
