using System.Collections.Generic;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.SdkQuotes
{
    /// <summary>
    /// The old SDK's field push (the modules' GenericSubscriptionArgs handlers read it) made from
    /// the quote API's push of changed fields: one map per pushed security, read as field values.
    /// </summary>
    public class GenericSubscribePushDataTests
    {
        [Fact]
        public void EachPushedSecurityIsFoundByItsCodeAndAFieldWithNoValueReadsAsBad()
        {
            var a = new Security("USHA600000");
            var b = new Security("USZA000001");
            var api = new Weldalio.Api.Quotes.GenericSubscribePushData(new List<Dictionary<Field, object>>
            {
                new Dictionary<Field, object> { [QuoteFields.full_code] = a, [QuoteFields.latest] = 10.5, [QuoteFields.open] = null },
                new Dictionary<Field, object> { [QuoteFields.full_code] = b, [QuoteFields.latest] = 7.25 },
            });

            var push = new Weldalio.Sdk.Quotes.GenericSubscribePushData(api);

            Assert.Equal(2, push.data.Count);
            Assert.Equal(7.25, push.find_data_by_security(b)[QuoteFields.latest].ValueAs<double>());
            Assert.Equal(10.5, push.find_data_by_security(a)[QuoteFields.latest].ValueAs<double>());
            Assert.True(push.find_data_by_security(a)[QuoteFields.open].IsBad);
            Assert.Null(push.find_data_by_security(new Security("USHA600004")));
        }
    }
}
