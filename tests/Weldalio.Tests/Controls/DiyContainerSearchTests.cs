using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.StockNameQuery;
using Xunit;

namespace Weldalio.Tests.Controls
{
    // The DIY container's search box first lists what the client holds (StockNameCache.AsyncQueryByKey),
    // then the server's matches that the local rows do not already hold.
    [Collection("DataPool")]
    public class DiyContainerSearchTests
    {
        [Fact]
        public async System.Threading.Tasks.Task LocalSearchFindsHeldSecuritiesByCodeStartOrName()
        {
            DataPool.MergeDataTable(new Dictionary<QuoteField, object> { [QuoteFields.full_code] = "USHA688981", [QuoteFields.security_name] = "中芯国际" }, false);
            DataPool.MergeDataTable(new Dictionary<QuoteField, object> { [QuoteFields.full_code] = "USZA300981", [QuoteFields.security_name] = "中际旭创" }, false);

            var byCode = await StockNameCache.instance.AsyncQueryByKey("68898");
            var row = byCode.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["CODE"] == "688981");
            Assert.Equal(Security.FromString("USHA688981").Market.ToString(), row["MARKET"]);
            Assert.Equal("中芯国际", row["NAME"]);

            var byName = (await StockNameCache.instance.AsyncQueryByKey("中际")).Rows.Cast<System.Data.DataRow>().Select(r => (string)r["CODE"]).ToList();
            Assert.Contains("300981", byName);
            Assert.DoesNotContain("688981", byName);
            Assert.Equal(0, (await StockNameCache.instance.AsyncQueryByKey("")).Rows.Count);
        }
    }
}
