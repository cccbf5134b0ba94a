using System;
using System.Collections.Generic;
using Xunit;
using ZenveFen.NET.SDK;

namespace Weldalio.Tests.Sdks
{
    /// <summary>
    /// The JSON that the trade page and the host exchange through the ZenveFen SDK's models.
    /// </summary>
    public class ZenveFenJsonModelTests
    {
        [Fact]
        public void SelfStocksSerializeUnderThePageFieldNames()
        {
            var stocks = new List<SelfStockExMode> { new SelfStockExMode { Code = "600000", Market = 17, ShowCode = "600000" } };

            Assert.Equal("[{\"code\":\"600000\",\"market\":17,\"showcode\":\"600000\"}]", stocks.SerializerArrayToJson());
        }

        [Fact]
        public void TransferDataFromThePageNamesAKnownKey()
        {
            TransferData data = BlazerJsonModeBase<TransferData>.DeserializeArrayFromJson("[{\"key\":\"QS_REPWD\",\"value\":\"1\"}]")[0];

            Assert.Equal("1", data.Value);
            Assert.True(Enum.TryParse(data.Key, true, out TransferDataType key));
            Assert.Equal(TransferDataType.qs_repwd, key);
        }
    }
}
