using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Sdk.BsHistory;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class BsAsyncLogWriterTests
    {
        [Fact]
        public async Task WritesInQueueOrderAndAFlushWaitsForEarlierEntries()
        {
            var written = new List<string>();
            var writer = new BsAsyncLogWriter(async (trace, index) =>
            {
                await Task.Delay(10);
                lock (written) written.Add(trace + "|" + index);
            });

            Assert.True(writer.TryWrite("a", "1"));
            Assert.True(writer.TryWrite(null, "2"));
            await writer.FlushAsync();
            Assert.Equal(new[] { "a|1", "|2" }, written);

            Assert.True(await writer.CompleteAsync(TimeSpan.FromSeconds(10)));
            Assert.False(writer.TryWrite("late", "3"));
            await writer.FlushAsync();
            Assert.Equal(2, written.Count);
        }

        [Fact]
        public async Task AFailedWriteFaultsTheNextFlushOnlyAndLaterWritesGoOn()
        {
            var failures = new List<Exception>();
            var written = new List<string>();
            var writer = new BsAsyncLogWriter((trace, index) =>
            {
                if (trace == "bad") throw new InvalidOperationException("disk");
                lock (written) written.Add(trace);
                return Task.CompletedTask;
            }, ex => failures.Add(ex));

            writer.TryWrite("bad", "");
            writer.TryWrite("good", "");
            var ex1 = await Assert.ThrowsAsync<InvalidOperationException>(() => writer.FlushAsync());
            Assert.Equal("disk", ex1.Message);
            Assert.Single(failures);
            Assert.Equal(new[] { "good" }, written);

            await writer.FlushAsync();
            Assert.True(await writer.CompleteAsync(TimeSpan.FromSeconds(10)));
        }
    }
}
