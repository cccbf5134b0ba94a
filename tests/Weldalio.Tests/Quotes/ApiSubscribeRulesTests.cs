using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>The quotes API's subscribe rules: how a distractor splits subscribe models and how a
    /// subscription's securities are set against those the server already has.</summary>
    public class ApiSubscribeRulesTests
    {
        private sealed class TickModel : ITickMarketSubscribeModel
        {
            public IEnumerable<Security> Securities { get; set; }
            public IEnumerable<QuoteField> Fields { get; set; }
        }

        private static readonly Security Sh = Security.FromString("USHA600000"), Sz = Security.FromString("USZA000001"), Hk = Security.FromString("UHKM00700");

        [Fact]
        public void TickV2DistractorTakesEachModelWithSecuritiesWholeAndDropsEmptyOnes()
        {
            var full = new TickModel { Securities = new[] { Sh, Sz }, Fields = new[] { QuoteFields.latest } };
            var empty = new TickModel { Securities = new Security[0], Fields = new[] { QuoteFields.latest } };

            var distractor = new IntradayTickV2SubscribeDistractor();
            var split = distractor.GetRequestParam(new List<ITickMarketSubscribeModel> { full, empty });

            var only = Assert.Single(split);
            Assert.Same(full, Assert.Single(only.RequstModels));
            Assert.Empty(only.UnRequstModels);
            Assert.True(distractor.IsEnable);
        }

        private static (IEnumerable<Security> added, IEnumerable<Security> dropped) Diff(IEnumerable<Security> wanted, IEnumerable<Security> onServer)
        {
            var rules = typeof(TickSubscribeParam).Assembly.GetType("Weldalio.Api.Quotes.Protocols.Api.Helper.SecuritiesRules");
            return ((IEnumerable<Security>, IEnumerable<Security>))rules.GetMethod("GetSubscribeSecurities").Invoke(null, new object[] { wanted, onServer });
        }

        [Fact]
        public void SubscribeDiffAddsOnlyNewSecuritiesAndHandsBackThoseTheServerHasBeyondTheRequest()
        {
            var (added, dropped) = Diff(new[] { Sh, Sz }, new[] { Sz, Hk });
            Assert.Equal(new[] { Sh }, added.ToArray());
            Assert.Equal(new[] { Hk }, dropped.ToArray());

            // With nothing on the server yet, every security is added and none is handed back.
            (added, dropped) = Diff(new[] { Sh, Sz }, null);
            Assert.Equal(new[] { Sh, Sz }, added.ToArray());
            Assert.Empty(dropped);
        }
    }
}
