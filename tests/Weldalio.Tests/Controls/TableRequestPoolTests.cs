using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// The quote table's data pool (108 RequestService), which the table's cells are made from,
    /// filled from reply data.
    /// </summary>
    public class TableRequestPoolTests
    {
        private static readonly Security Pf = Security.FromString("USHA600000");
        private static readonly Security Ms = Security.FromString("USHA600036");

        private static RealtimeReplyData Reply(Security security, params (Field, object)[] values)
        {
            var row = new Dictionary<Field, object>();
            foreach (var (field, value) in values)
            {
                row[field] = value;
            }
            return new RealtimeReplyData(new Dictionary<Security, Dictionary<Field, object>> { [security] = row });
        }

        [Fact]
        public void RepliesFillRowsAndLaterValuesReplaceEarlierOnes()
        {
            var service = new RequestService();
            service.AddDataToDataPool(Reply(Pf, (QuoteFields.latest, 10.5), (QuoteFields.rise_percentage, 1.2)));
            service.AddDataToDataPool(Reply(Ms, (QuoteFields.latest, 35.0)));
            // a later snapshot of the first security: its values replace the pool's, a null too
            service.AddDataToDataPool(Reply(Pf, (QuoteFields.latest, 10.6), (QuoteFields.rise_percentage, null)));

            var pool = service.GetDataPool();
            Assert.Equal(2, pool.Count);
            Assert.Equal(10.6, pool[Pf][QuoteFields.latest]);
            Assert.Null(pool[Pf][QuoteFields.rise_percentage]);
            Assert.Equal(35.0, pool[Ms][QuoteFields.latest]);
        }
    }
}
