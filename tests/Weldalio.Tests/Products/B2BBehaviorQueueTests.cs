using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Product.B2B;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The behaviour sender's upload round: its customer takes the queued behaviours in batches of the
    /// configured size, passes over the events the server does not want, and removes a batch only once it
    /// was sent; a batch that fails to send stays queued and ends the round.
    /// </summary>
    public class B2BBehaviorQueueTests
    {
        private static async Task<(bool, List<List<string>>, IEnumerable<string>)> Round(bool[] sent, bool newerFirst)
        {
            var producer = new TProducer<string>();
            foreach (var name in new[] { "a", "skip", "b", "c", "d" })
                await producer.AddProductAsync(name);
            var batches = new List<List<string>>();
            var args = new CustomeArgs<string>
            {
                IsNewerFirstUse = newerFirst,
                FilterPredicate = name => name != "skip",
                PerTimeCustomSize = 3,
                CustomeFunc = batch => { batches.Add(batch.ToList()); return Task.FromResult(sent[batches.Count - 1]); },
            };
            var done = await new TConsumer<string>().DoCustomeAndRemove(producer, args);
            return (done, batches, producer.GetProducts());
        }

        [Fact]
        public async Task SentBatchesAreRemovedUntilOnlyUnwantedEventsStay()
        {
            var (done, batches, left) = await Round(new[] { true, true }, newerFirst: true);
            Assert.True(done);
            Assert.Equal(new[] { "d", "c", "b" }, batches[0]);
            Assert.Equal(new[] { "a" }, batches[1]);
            Assert.Equal(new[] { "skip" }, left);
        }

        [Fact]
        public async Task AFailedSendKeepsItsBatchAndEndsTheRound()
        {
            var (done, batches, left) = await Round(new[] { true, false }, newerFirst: false);
            Assert.False(done);
            Assert.Equal(2, batches.Count);
            Assert.Equal(new[] { "skip", "d" }, left);
        }
    }
}
