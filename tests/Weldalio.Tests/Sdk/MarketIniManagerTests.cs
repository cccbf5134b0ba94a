using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Weldalio.Sdk.StockDataCorrelation;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    public class MarketIniManagerTests : IDisposable
    {
        private readonly string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\internal", "market", "29184.ini");

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public async Task AMarketsIniIsKeptAndItsCodesListedBySubMarket()
        {
            MarketIniManager.WriteTempMarketAndInit("[Market]\nMarket0=29184\n[Market_29184]\nFullName=测试市场\nStockType=29185;\n"
                + "[Market_29184_29185]\nTypeName=主板\nCodeList=600000,600002-600004\n", true);
            MarketIniManager.WriteTempMarketAndInit("[Market_1]\nFullName=no id\n", false);
            Assert.True(File.Exists(file));

            await MarketIniManager.StartInitMarketIni(false);
            var missing = new List<string>();
            var result = MarketIniManager.GetSecuritiesByMarket(new List<string> { "29185", "29999" }, ref missing);

            Assert.Equal(new[] { "29999" }, missing);
            Assert.Equal(new[] { "600000", "600002", "600003", "600004" }, result.Single().Value.Select(s => s.Code.ToString()));
            Assert.DoesNotContain("Market_1", MarketIniManager.MarketIniDictionary.Keys);
        }

        [Fact]
        public void ACodeRangeInTheSemicolonFormOrWithAPrefixOnItsFirstEndListsEveryCode()
        {
            Assert.Equal(new[] { "658000", "658001", "658002" }, StockCommonClass.ContiditionSpecialCode("658000;-658002;i;"));
            Assert.Equal(new[] { "i658000", "i658001", "i658002" }, StockCommonClass.ContiditionSpecialCode("i658000-658002"));
        }

        [Fact]
        public async Task ABlockEntryNamingACodeWithoutAStarKeepsThatCode()
        {
            MarketIniManager.WriteTempMarketAndInit("[Market]\nMarket0=29184\n[Market_29184]\nStockType=29185;\n"
                + "[Market_29184_29185]\nCodeList=600000,600002-600004\n", true);
            await MarketIniManager.StartInitMarketIni(false);
            var block = new XmlDocument();
            block.LoadXml("<SecurityCode SecuritieCodes=\"A(29185):600003\"/>");

            var result = await BlockRequestSecurityClass.GetListSecurities(block.DocumentElement);

            Assert.Equal(new[] { "600003" }, result.Select(s => s.Code.ToString()));
        }
    }
}
