using System.Collections.Generic;
using Flight.Base;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Xunit;

namespace Weldalio.Tests.Trading
{
    [Collection("DataPool")]
    public class QuerySupportTests
    {
        [Fact]
        public void A_quoted_contract_converts_to_its_trading_symbol_and_back()
        {
            var future = new Security(Markets.DaLianFutures, "m2409");
            DataPool.MergeDataTable(future, new Dictionary<QuoteField, object> { [QuoteFields.security_name] = "豆粕2409" });

            var contract = QuerySupport.ConvertSecurityToContractInfo(future, ProductClass.NormalFuture);
            Assert.Equal(Exchange_F.DCE, contract.Exchange);
            Assert.Equal("m2409", contract.Symbol);
            Assert.Equal("豆粕2409", contract.ContractName);
            Assert.Equal(ProductClass.Futures, contract.ProductClass);

            Assert.Equal(future, QuerySupport.ConvertSymbolToSecurity("m2409"));
            Assert.Equal(future, QuerySupport.ConvertSymbolToSecurity("DCE.m2409"));
            Assert.False(Security.IsGood(QuerySupport.ConvertSymbolToSecurity("SHFE.m2409")));
            Assert.False(Security.IsGood(QuerySupport.ConvertSymbolToSecurity("zz9999")));
            Assert.Null(QuerySupport.ConvertSecurityToContractInfo(Security.BadSecurity, ProductClass.Option));

            var option = new Security(Markets.DLOption, "90004321");
            DataPool.MergeDataTable(option, new Dictionary<QuoteField, object> { [QuoteFields.security_name] = "m2409-C-3100" });
            Assert.Equal("m2409-C-3100", QuerySupport.GetExchangeCode(option));
            Assert.Equal("m", QuerySupport.GetTypeByOptionSymbol(QuerySupport.GetExchangeCode(option)));
            Assert.Equal(option, QuerySupport.ConvertSymbolToSecurity("m2409-C-3100"));
        }

        [Fact]
        public void The_quotes_contract_list_takes_futures_by_code_and_options_by_name()
        {
            var contracts = QuerySupport.ContractInfosFromNames(new Dictionary<Security, string>
            {
                [new Security(Markets.ShangHaiFutures, "rb2501")] = "螺纹2501",
                [new Security(Markets.DLOption, "90004321")] = "m2409-C-3100",
                [new Security(Markets.DLOption, "90004322")] = null,
                [new Security(Markets.ShanghaiStockA, "600000")] = "浦发银行",
            });

            Assert.Equal(3, contracts.Count);
            Assert.Equal(("rb2501", "螺纹2501", Exchange_F.SHFE, ProductClass.Home),
                (contracts[0].Symbol, contracts[0].ContractName, contracts[0].Exchange, contracts[0].ProductClass));
            Assert.Equal(("m2409-C-3100", Exchange_F.DCE, ProductClass.Option),
                (contracts[1].Symbol, contracts[1].Exchange, contracts[1].ProductClass));
            Assert.Equal(("90004322", "90004322"), (contracts[2].Symbol, contracts[2].ContractName));
        }

        [Fact]
        public void A_trading_symbol_gives_its_quotes_codes_and_the_name_the_search_box_shows()
        {
            var future = new Security(Markets.ShangHaiFutures, "ag2412");
            DataPool.MergeDataTable(future, new Dictionary<QuoteField, object> { [QuoteFields.security_name] = "白银2412" });

            Assert.True(QuerySupport.GetJALSAVANMarketCode(new Code_F("SHFE.ag2412"), out var market, out var code));
            Assert.Equal(future, new Security(market, code));
            Assert.Equal("白银2412", new Code_F("SHFE.ag2412").GetChineseName());
            Assert.Equal(("SHFE.ag2412", "ag2412"), (new Code_F(" SHFE.ag2412 ").ToString(), new Code_F("SHFE.ag2412").DisplayCode));

            Assert.False(QuerySupport.GetJALSAVANMarketCode(new Code_F("DCE.ag2412"), out market, out code));
            Assert.Equal((string.Empty, string.Empty), (market, code));
            Assert.Equal("zz2501", new Code_F("SHFE.zz2501").GetChineseName());
            Assert.True(Code_F.BadValue.IsBad);
        }
    }
}
