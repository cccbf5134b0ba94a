using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.Tests.Services;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The lists the option and futures pages are built from: the option varieties (OptionKindClass)
    /// and the futures industries with their varieties (MainContractClass), each read from its
    /// configured address.
    /// </summary>
    [Collection("SignedInUser")]
    public class FuturesKindListsTests
    {
        [Fact]
        public async Task OptionKindsAreKeptAfterAReplyAndAskedAgainAfterARefusal()
        {
            using var server = new LocalHttpServer();
            int asked = 0;
            server.Reply = r => ++asked == 1
                ? (200, "{\"code\":-1,\"msg\":\"busy\"}")
                : (200, "{\"code\":0,\"msg\":\"\",\"data\":[{\"display_name\":\"50ETF\",\"is_futures\":\"0\",\"market_code\":\"20\",\"link_code\":\"510050\",\"link_name\":\"50ETF\"},"
                      + "{\"display_name\":\"豆粕\",\"is_futures\":\"1\",\"market_code\":\"67\",\"futures_code\":\"m\"}]}");
            HttpManager.HttpReplaceConfig = new List<ReplaceConfig> { new ReplaceConfig { MatchKeyString = UrlType.OptionKindInfoUrl, NewUrlString = server.Url + "option" } };
            try
            {
                var kinds = OptionKindClass.Getinstance();
                await kinds.ReInitOptionKind();
                Assert.Empty(kinds.OptionKinds);

                // the refused ask is not kept: the next call asks again
                var list = await kinds.GetOptionKindList();
                Assert.Equal(new[] { "50ETF", "豆粕" }, list.Select(k => k.display_name));
                Assert.Equal("510050", list[0].link_code);
                Assert.Equal("m", list[1].futures_code);
                Assert.Same(list, kinds.OptionKinds);
                await kinds.GetOptionKindList();
                Assert.Equal(2, asked);
            }
            finally
            {
                HttpManager.HttpReplaceConfig = null;
            }
        }

        [Fact]
        public async Task FuturesIndustriesKeepTheReplysOrder()
        {
            using var server = new LocalHttpServer();
            server.Reply = r => (200, "{\"code\":0,\"data\":{\"黑色\":[\"rb\",\"hc\",\"i\"],\"农产品\":[\"m\",\"c\"],\"能化\":[\"sc\"]}}");
            HttpManager.HttpReplaceConfig = new List<ReplaceConfig> { new ReplaceConfig { MatchKeyString = UrlType.IndustryUrl, NewUrlString = server.Url + "industry" } };
            try
            {
                var contracts = MainContractClass.Getinstance();
                var varieties = await contracts.GetMainIndustryToVarietyAsync();
                Assert.Equal(new[] { "黑色", "农产品", "能化" }, contracts.GetMainIndustryInfo());
                Assert.Equal(new[] { "m", "c" }, varieties["农产品"]);

                // kept: a broken reply later changes nothing and is not asked for
                server.Reply = r => (200, "not json");
                Assert.Same(varieties, await contracts.GetMainIndustryToVarietyAsync());
                Assert.Single(server.Requests);
            }
            finally
            {
                HttpManager.HttpReplaceConfig = null;
            }
        }
    }
}
