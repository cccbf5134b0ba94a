using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>
    /// The V1 sort and realtime requests of 023's DataCenterExtension.SecurityOrder/.DataRequests/.DataWithCache on the paths that send
    /// nothing (a V1 request's id and keys are hidden StringTable entries): the local sort
    /// and the merge of the markets' sorted rows.
    /// </summary>
    public class OrderV1Tests
    {
        private sealed class SortParameters : ISortQuoteParmeters
        {
            public string TradeClass { get; set; }
            public Block BlockID { get; set; }
            public IList<Weldalio.Serialization.ISerializer> Appends { get; set; }
            public Security LinkCode { get; set; }
            public ISortRange Exclude => null;
            public IReadOnlyCollection<Security> Securities { get; set; }
            public QuoteField SortField { get; set; }
            public SortOrder SortDirect { get; set; }
            public int SortBegin { get; set; }
            public int SortCount { get; set; }
        }

        private static ISortQuoteParmeters Sort(QuoteField field, SortOrder direction, int begin, int count) =>
            new SortParameters { SortField = field, SortDirect = direction, SortBegin = begin, SortCount = count };

        private static readonly Security[] Four =
        {
            new Security("USZA000001"), new Security("USHA600000"), new Security("USZA000002"), new Security("USHA600001")
        };

        private static object Call(string name, params object[] arguments) =>
            typeof(DataCenterExtension).GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, arguments);

        [Fact]
        public void ASortWithoutASortFieldKeepsTheGivenOrderAndCutsTheAskedWindowOutOfAll()
        {
            var reply = (DataOrderResponseV1)Call("RequestLocalOrderSecuritiesV1", null, Four, Sort(null, SortOrder.Descending, 1, 2), null);
            var rest = (DataOrderResponseV1)Call("RequestLocalOrderSecuritiesV1", null, Four, Sort(null, SortOrder.Descending, 3, 0), null);

            Assert.Equal(new[] { Four[1], Four[2] }, reply.Securities);
            Assert.Equal(4, reply.Total);
            Assert.Equal(new[] { Four[3] }, rest.Securities);
        }

        [Fact]
        public void TheMarketsSortedRowsMergeInTheSortFieldsOrderWithRowsWithoutAValueLast()
        {
            Dictionary<QuoteField, object> Row(string code, object value)
            {
                var row = new Dictionary<QuoteField, object> { { QuoteFields.full_code, code } };
                if (value != null)
                {
                    row[QuoteFields.zxjlr] = value;
                }
                return row;
            }
            var rows = new List<Dictionary<QuoteField, object>>
            {
                Row("USHA600000", 2.5), Row("USHA600001", null), Row("USZA000001", 10), Row("USZA000002", -1f), Row("USZA000003", 2.5)
            };

            var down = (IEnumerable<Dictionary<QuoteField, object>>)Call("SortMergedResults", rows, Sort(QuoteFields.zxjlr, SortOrder.Descending, 0, 0));
            var up = (IEnumerable<Dictionary<QuoteField, object>>)Call("SortMergedResults", rows, Sort(QuoteFields.zxjlr, SortOrder.Ascending, 0, 0));

            Assert.Equal(new[] { "USZA000001", "USHA600000", "USZA000003", "USZA000002", "USHA600001" }, down.Select(row => (string)row[QuoteFields.full_code]));
            Assert.Equal(new[] { "USZA000002", "USHA600000", "USZA000003", "USZA000001", "USHA600001" }, up.Select(row => (string)row[QuoteFields.full_code]));
        }
    }
}
