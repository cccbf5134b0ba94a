using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Cache;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class MemCacheTests
    {
        [Fact]
        public void FieldsWrittenUnderOneKeyFromManyThreadsAreAllKept()
        {
            var cache = new MemCache();
            const int threads = 8, perThread = 2000;
            var start = new ManualResetEventSlim(false);
            var writers = Enumerable.Range(0, threads).Select(t => Task.Factory.StartNew(() =>
            {
                start.Wait();
                for (var i = 0; i < perThread; i++)
                {
                    cache.SetHashFieldCache("quotes", t * perThread + i, i);
                }
            }, TaskCreationOptions.LongRunning)).ToArray();
            start.Set();

            Assert.True(Task.WaitAll(writers, 30000));
            Assert.Equal(threads * perThread, cache.GetHashToListCache<int, int>("quotes").Count);
        }
    }
}
