using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.StockNameQuery;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    [Collection("DataPool")]
    public class StockNameCacheTests
    {
        [Fact]
        public async Task AnOptionOrdersUnderItsListedNameAndItsCodeMapsBack()
        {
            var option = new Security(Markets.DLOption, "90001234");
            DataPool.MergeDataTable(option, new Dictionary<QuoteField, object> { [QuoteFields.security_name] = "m2405-C-3000" });

            Assert.Equal("m2405-C-3000", await FutureHelper.GetQuamevikOrderCode(option));
            Assert.Equal("m2405-C-3000", StockNameCache.instance.GetStockNameByType(option, StockNameType.TrasactionCode));
            Assert.Equal("90001234", StockNameCache.instance.QuickGetSecurityRealCode("m2405-C-3000", Markets.DLOption));
            Assert.Equal("m2405-C-9999", StockNameCache.instance.QuickGetSecurityRealCode("m2405-C-9999", Markets.DLOption));

            var unnamed = new Security(Markets.DLOption, "90009999");
            Assert.Equal("90009999", StockNameCache.instance.GetOptionCodeByKey(unnamed));
            Assert.Null(StockNameCache.instance.GetStockNameByType(unnamed, StockNameType.SecurityName));

            var stock = Security.FromString("USHA600519");
            DataPool.MergeDataTable(stock, new Dictionary<QuoteField, object> { [QuoteFields.security_name] = "贵州茅台" });
            Assert.Equal("贵州茅台", StockNameCache.instance.GetStockNameByType(stock, StockNameType.SecurityName));
            Assert.Equal("600519", await FutureHelper.GetQuamevikOrderCode(stock));
        }
    }
}
