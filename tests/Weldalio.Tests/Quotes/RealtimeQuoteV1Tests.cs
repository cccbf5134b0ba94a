using System;
using System.Collections.Generic;
using System.Reflection;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>
    /// The V1 realtime dispatcher's parser (App.Parsing.RealtimeQuoteV1Dispatcher's
    /// RealtimeDelegatingParser, internal, so taken by name): the quotes the dispatcher found in the
    /// data pool reach the reply as they are.
    /// </summary>
    public class RealtimeQuoteV1Tests
    {
        private static readonly Assembly Library = typeof(Security).Assembly;
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        [Fact]
        public void Cached_quotes_are_merged_into_the_reply()
        {
            var parser = (IRealtimeParser)Activator.CreateInstance(Library.GetType("App.Parsing.RealtimeDelegatingParser", true), true);
            var cachedType = Library.GetType("App.Parsing.RealtimeQuoteResponse", true);
            var cached = (Weldalio.Core.Interfaces.Response.IResponse)Activator.CreateInstance(cachedType, true);
            var security = new Security("USHA600000");
            cachedType.GetMethod("SetQuotes", Any).Invoke(cached, new object[]
            {
                new Dictionary<Security, IDictionary<QuoteField, object>> { [security] = new Dictionary<QuoteField, object> { [QuoteFields.latest] = 10.5 } },
            });
            var reply = (IRealtimeReplyData)Activator.CreateInstance(Library.GetType("Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday.RealtimeMarketReplyData", true), true);

            parser.Parse(cached, reply);

            Assert.Equal(10.5, reply.Data[security][QuoteFields.latest]);
        }
    }
}
