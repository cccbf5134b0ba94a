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
            Thread.Sleep(1600);
            return handler;
        }

        [Fact]
        public void A_hung_process_is_reported_once_and_an_exited_one_ends_the_watch()
        {
            using (var hung = Process.Start(new ProcessStartInfo("sleep", "10") { UseShellExecute = false }))
            {
                var handler = Watch(hung);
                Assert.True((bool)HandlerType.GetField("HasSend", Private).GetValue(handler));
                Assert.True(((Timer)HandlerType.GetField("SendMessageTimer", Private).GetValue(handler)).Enabled);
                hung.Kill();
            }

            using (var exited = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false }))
            {
                exited.WaitForExit();
                var handler = Watch(exited);
                Assert.False((bool)HandlerType.GetField("HasSend", Private).GetValue(handler));
                Assert.False(((Timer)HandlerType.GetField("SendMessageTimer", Private).GetValue(handler)).Enabled);
            }
        }
    }
}
