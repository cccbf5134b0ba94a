using System.Collections.Generic;
using Product.B2B;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The order client's table replies: a page of positions is read with its count and return code,
    /// and a calculated column is asked for through its inputs and computed from them.
    /// </summary>
    public class B2BIntradeReplyTests
    {
        private static PositionInfoItem Read(string json)
        {
            var response = new IntradeResponse();
            response.FromJsonPack(json);
            return new PositionInfoItem(response);
        }

        [Fact]
        public void APositionReplyIsReadAndAFailedOneIsBad()
        {
            var item = Read("{\"reply\":{\"requestid\":\"7\",\"retcode\":\"0\",\"count\":\"2\",\"table\":{\"items\":[{\"xd_2102\":\"600000\"}]}}}");
            Assert.False(item.IsBad);
            Assert.Equal(2, item.Total);
            Assert.Equal("600000", item.Data.Table.TableItems[0]["xd_2102"]);
            Assert.Equal(7, item.Response.InstanceID);

            Assert.True(Read("{\"reply\":{\"requestid\":\"8\",\"retcode\":\"-1\",\"count\":\"2\"}}").IsBad);
        }

        [Fact]
        public void APageReplyTakesTheServersTotal()
        {
            var item = Read("{\"reply\":{\"requestid\":\"9\",\"retcode\":\"0\",\"total\":\"25\",\"count\":\"2\"}}");
            Assert.Equal(25, item.Total);
            item.LoadPositionInfoData(new List<IntradeField> { IntradeFields.SecurityName }).Wait();
            Assert.Equal(25, item.Total);
        }

        [Fact]
        public void ACalculatedColumnIsRequestedThroughItsInputsAndComputed()
        {
            var fields = new List<IntradeField> { IntradeFields.SecurityName, IntradeFields.CalcProfitLoss };
            Assert.Equal("|xd_2103|xd_2117|xd_2124|xd_2147|xd_2102|", IntradeUtility.JoinIntradeDataIds(fields, true));

            var row = new Dictionary<Field, object>
            {
                [IntradeFields.BalanceCount] = "200",
                [IntradeFields.MarketPrice] = "10",
                [IntradeFields.ProfitLoss] = "30",
                [QuoteFields.latest] = 10.5,
            };
            IntradeUtility.Calculate(fields, new Security("sh", "600000"), row);
            Assert.Equal(130.0, row[IntradeFields.CalcProfitLoss]);
        }
    }
}
