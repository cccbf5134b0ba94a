using System;
using System.Collections.Generic;
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Trading
{
    [Collection("DataPool")]
    public class BSMarkTests
    {
        private static TransactionInfo Trade(string symbol, DateTime time, double price, int volume, OrderSide side, Offset offset) =>
            new TransactionInfo { Symbol = symbol, ExecutionTime = time, Price = price, Volume = volume, OrderSide = side, Offset = offset };

        [Fact]
        public void Trades_of_one_contract_at_one_time_make_one_candle_mark()
        {
            var future = new Security(Markets.ShangHaiFutures, "ag2412");
            DataPool.MergeDataTable(future, new Dictionary<QuoteField, object> { [QuoteFields.security_name] = "白银2412" });
            var time = new DateTime(2024, 10, 18, 9, 30, 0);

            var marks = BSMarkHelper.ConvertTransactionsToCandleMarks(new List<TransactionInfo>
            {
                Trade("SHFE.ag2412", time, 100, 2, OrderSide.Buy, Offset.Open),
                Trade("SHFE.ag2412", time, 103, 1, OrderSide.Sell, Offset.Open),
                Trade("SHFE.ag2412", time.AddMinutes(1), 104, 1, OrderSide.Sell, Offset.Close),
                Trade("DCE.ag2412", time, 99, 1, OrderSide.Buy, Offset.Open),
            });

            Assert.Equal(2, marks.Count);
            Assert.Equal((future, BSMarkType.BothOpen, 101.0, 3, 2), (marks[0].Security, marks[0].BSMarkType, marks[0].Price, marks[0].Volume, marks[0].Transactions.Count));
            Assert.Equal((BSMarkType.CloseLong, 104.0), (marks[1].BSMarkType, marks[1].Price));
        }
    }
}
