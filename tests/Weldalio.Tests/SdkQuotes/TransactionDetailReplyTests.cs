using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using transaction_detail_ReplyData = Weldalio.Sdk.Quotes.transaction_detail_ReplyData;
using Xunit;

namespace Weldalio.Tests.SdkQuotes
{
    /// <summary>
    /// The old SDK's transaction-detail reply (070's super-funds window): the core's trades become rows keyed
    /// by their trade time, whose time, price, volume and direction the window finds under its own names.
    /// </summary>
    public class TransactionDetailReplyTests
    {
        [Fact]
        public void TradesAreKeyedByTheirTimeAndReadUnderTheWindowsFieldNames()
        {
            var values = new Dictionary<QuoteField, FieldValue>
            {
                { QuoteFields.trade_time, new FieldValue(1700000000) },
                { QuoteFields.latest, new FieldValue(12.5) },
                { QuoteFields.transaction_volume, new FieldValue(300.0) },
                { QuoteFields.volclass, new FieldValue(1) },
            };
            var security = new Security(Markets.ShanghaiStockA, new Code("600000"));
            var core = new TransactionDetailReplyData(new List<TransactionDetailReplyItem> { new TransactionDetailReplyItem(DateTime.Now, values) }) { code = security };

            var reply = new transaction_detail_ReplyData(core);

            Assert.Equal(security, reply.code);
            var row = Assert.Single(reply.data);
            Assert.Equal(1700000000, row.Item1);
            Assert.Equal(1700000000.0, row.Item2[QuoteField.date_time].ValueAs<double>());
            Assert.Equal(12.5, row.Item2[QuoteField.latest].ValueAs<double>());
            Assert.Equal(300.0, row.Item2[QuoteField.transaction_volume].ValueAs<double>());
            Assert.Equal(1.0, row.Item2[QuoteField.volclass].ValueAs<double>());
        }
    }
}
