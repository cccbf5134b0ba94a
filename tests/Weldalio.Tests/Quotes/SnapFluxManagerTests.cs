using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.SnapFlux;
using Weldalio.SnapFlux.Filters;
using Weldalio.SnapFlux.Services.Subscription;
using Weldalio.SnapFlux.Transcoding;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class SnapFluxManagerTests
    {
        /// <summary>The quote session's part: what is subscribed for a security.</summary>
        private sealed class Subscriptions : ISubscriptionManager
        {
            public readonly List<SubscriptionContext> Contexts = new List<SubscriptionContext>();
            public IEnumerable<SubscriptionContext> GetSubscriptions(Security security) => Contexts;
            public bool IsSubscribed(Security security, DataType dataType) => Contexts.Any(c => c.DataType == dataType);
            public IEnumerable<Security> GetSubscribedSecurities() => Enumerable.Empty<Security>();
        }

        /// <summary>An accessor the tick transcoder needs to be present and never calls.</summary>
        public class Accessor : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args) => throw new System.NotSupportedException(method.Name);
        }

        private static Dictionary<QuoteField, object> Snapshot(params object[] fieldsAndValues)
        {
            var values = new Dictionary<QuoteField, object>();
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
                values[(QuoteField)fieldsAndValues[i]] = fieldsAndValues[i + 1];
            return values;
        }

        [Fact]
        public void ImportedSnapshotIsTranscodedIntoTheSubscribedTicks()
        {
            var subscriptions = new Subscriptions();
            subscriptions.Contexts.Add(new SubscriptionContext(DataType.TickData) { Fields = new List<Field> { QuoteFields.volclass } });
            var manager = new SnapFluxManager(new PushService(), null, subscriptions, DispatchProxy.Create<IDataAccessor, Accessor>());
            var done = new List<TranscodeContext>();
            manager.TranscodeCompleted += (context, input) => done.Add(context);
            var security = Security.FromString("USHA600000");

            Assert.True(manager.Import(security, Snapshot(QuoteFields.latest, 10.5, QuoteFields.latest_transaction_volume, 300.0, QuoteFields.volclass, 1), 1700000000));
            var tick = Assert.IsType<Dictionary<QuoteField, object>>(Assert.Single(done).TransResult);
            Assert.Equal(10.5, tick[QuoteFields.latest]);
            Assert.Equal(300.0, tick[QuoteFields.latest_transaction_volume]);
            Assert.Equal(1, tick[QuoteFields.volclass]);
            Assert.Equal(System.DateTimeOffset.FromUnixTimeSeconds(1700000000), tick[QuoteFields.date_time]);

            // a snapshot without a price is dropped before any transcoding; a pre-market trade is
            // dropped by the tick transcoder
            Assert.False(manager.Import(security, Snapshot(QuoteFields.latest_transaction_volume, 300.0), 1700000001));
            Assert.True(manager.Import(security, Snapshot(QuoteFields.latest, 10.6, QuoteFields.Stock_Trade_Type, 6), 1700000002));
            Assert.Single(done);

            // without a data accessor the tick transcoder gives no result
            var bare = new SnapFluxManager(new PushService(), null, subscriptions);
            bare.TranscodeCompleted += (context, input) => done.Add(context);
            Assert.True(bare.Import(security, Snapshot(QuoteFields.latest, 10.5), 1700000003));
            Assert.Single(done);
        }

        [Fact]
        public void TimeSeriesPointsCarryOnlyTheRequestedExtraFields()
        {
            var subscriptions = new Subscriptions();
            subscriptions.Contexts.Add(new SubscriptionContext(DataType.TimeSeries) { Fields = new List<Field> { QuoteFields.volclass } });
            var manager = new SnapFluxManager(new PushService(), null, subscriptions, DispatchProxy.Create<IDataAccessor, Accessor>());
            var done = new List<TranscodeContext>();
            manager.TranscodeCompleted += (context, input) => done.Add(context);

            Assert.True(manager.Import(Security.FromString("USHA600000"), Snapshot(QuoteFields.latest, 10.5, QuoteFields.volclass, 1, QuoteFields.open, 10.0), 1700000000));
            var point = Assert.IsType<Dictionary<QuoteField, object>>(Assert.Single(done).TransResult);
            Assert.Equal(1, point[QuoteFields.volclass]);
            Assert.False(point.ContainsKey(QuoteFields.open));
        }

        [Fact]
        public void FiltersDropOnlyTheSnapshotsTheirRuleNames()
        {
            var security = Security.FromString("USHA600000");
            var price = new LatestPriceFilter();
            Assert.True(price.ShouldFilter(security, Snapshot(QuoteFields.open, 1.0)));
            Assert.True(price.ShouldFilter(security, Snapshot(QuoteFields.latest, null)));
            Assert.False(price.ShouldFilter(security, Snapshot(QuoteFields.latest, double.NaN)));
            Assert.False(price.ShouldFilter(security, Snapshot(QuoteFields.latest, double.MinValue)));

            var volume = new VolumeClassFilter();
            Assert.True(volume.ShouldFilter(security, Snapshot(QuoteFields.volclass, 8)));
            Assert.True(volume.ShouldFilter(security, Snapshot(QuoteFields.volclass, 9.0)));
            Assert.False(volume.ShouldFilter(security, Snapshot(QuoteFields.volclass, "7")));
            Assert.False(volume.ShouldFilter(security, Snapshot(QuoteFields.latest, 1.0)));

            var trade = new TradeTypeFilter();
            Assert.True(trade.ShouldFilter(security, Snapshot(QuoteFields.Stock_Trade_Type, 6)));
            Assert.True(trade.ShouldFilter(security, Snapshot(QuoteFields.Stock_Trade_Type, "102")));
            Assert.False(trade.ShouldFilter(security, Snapshot(QuoteFields.Stock_Trade_Type, 1)));
            Assert.False(trade.ShouldFilter(security, Snapshot(QuoteFields.latest, 1.0)));
        }
    }
}
