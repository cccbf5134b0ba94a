using System.Threading;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>Bursts of refresh requests run once.</summary>
    public class RefreshWithoutLaggingTests
    {
        [Fact]
        public void ABurstRunsOnceAfterTheWait()
        {
            int runs = 0;
            var done = new ManualResetEventSlim();
            System.Action refresh = () => { Interlocked.Increment(ref runs); done.Set(); };
            for (int i = 0; i < 5; i++)
                RefreshWithoutLagging.ExecuteCurrent(refresh, 1000, false);

            Assert.Equal(0, runs);
            Assert.True(done.Wait(5000));
            Thread.Sleep(200);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void OnlyTheLatestRequestOfAnOwnerRuns()
        {
            var owner = new object();
            string ran = null;
            var done = new ManualResetEventSlim();
            RefreshWithoutLagging.ExecuteLatest<object>(o => { ran = "first"; done.Set(); }, owner, 150);
            RefreshWithoutLagging.ExecuteLatest<object>(o => { ran = "second"; done.Set(); }, owner, 150);

            Assert.True(done.Wait(5000));
            Thread.Sleep(300);
            Assert.Equal("second", ran);
        }
    }
}
