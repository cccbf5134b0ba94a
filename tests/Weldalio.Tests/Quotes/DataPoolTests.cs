using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    [Collection("DataPool")]
    public class DataPoolTests
    {
        [Fact]
        public void SnapshotMergedIntoThePoolIsReadBackByField()
        {
            var security = DataPool.MergeDataTable(new Dictionary<QuoteField, object>
            {
                [QuoteFields.full_code] = "USHA600519",
                [QuoteFields.latest] = 1510.5,
                [QuoteFields.prev_close] = 1500.0,
            }, false);
            Assert.Equal(Security.FromString("USHA600519"), security);

            var values = new Dictionary<QuoteField, object> { [QuoteFields.high] = "kept" };
            var read = DataPool.GetFieldObjects(security, new List<QuoteField> { QuoteFields.latest, QuoteFields.prev_close, QuoteFields.low }, values);

            Assert.Same(values, read);
            Assert.Equal(1510.5, read[QuoteFields.latest]);
            Assert.Equal(1500.0, read[QuoteFields.prev_close]);
            Assert.Equal("kept", read[QuoteFields.high]);
            Assert.False(read.ContainsKey(QuoteFields.low));          // never merged: left out
            var pool = DataPool.GetDataPool(TradeClass.ExchangeTrade);
            Assert.Equal(DBNull.Value, pool.GetValue(security, QuoteFields.low));
            Assert.Null(pool.GetValue(Security.FromString("USHA600520"), QuoteFields.latest));
            Assert.True(double.IsNaN(pool.GetDoubleValue(security, QuoteFields.low)));
        }

        [Fact]
        public void PushedNoUpdateValuesKeepTheCachedOnes()
        {
            var security = Security.FromString("USZA000001");
            DataPool.MergeDataTable(security, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 11.2, [QuoteFields.open] = 11.0 }, false);

            // a zero price and the MinValue sentinel mean "no change" in a push, not in a reply
            DataPool.MergeDataTable(security, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 0.0, [QuoteFields.open] = double.MinValue }, true);
            var fields = new List<QuoteField> { QuoteFields.latest, QuoteFields.open };
            var read = DataPool.GetFieldObjects<QuoteField>(security, fields);
            Assert.Equal(11.2, read[QuoteFields.latest]);
            Assert.Equal(11.0, read[QuoteFields.open]);

            DataPool.MergeDataTable(security, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 0.0 }, false);
            Assert.Equal(0.0, DataPool.GetFieldObjects<QuoteField>(security, fields)[QuoteFields.latest]);
        }

        [Fact]
        public void SnapshotWithoutAGoodCodeIsNotCached()
        {
            Assert.Same(Security.BadSecurity, DataPool.MergeDataTable(new Dictionary<QuoteField, object> { [QuoteFields.latest] = 1.0 }, false));
            Assert.Same(Security.BadSecurity, DataPool.MergeDataTable(new Dictionary<QuoteField, object> { [QuoteFields.full_code] = "USHA" }, false));
            Assert.Same(Security.BadSecurity, DataPool.MergeDataTable(null, false));
        }
    }
}
