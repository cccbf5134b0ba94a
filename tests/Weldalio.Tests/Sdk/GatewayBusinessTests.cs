using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The web gateway's businesses answering a message read as the gateway reads it.</summary>
    public class GatewayBusinessTests
    {
        private static GatewayMessage Read(string json) => JsonParser.Instanse.DeserializeToStr<GatewayMessage>(json);

        private static JsonElement Reply(string json) => JsonDocument.Parse(json).RootElement;

        [Fact]
        public async Task BadRequestsAreAnsweredWithTheirCmdAndContext()
        {
            var noType = Read("{\"cmd\":\"option_stock\",\"context_id\":7,\"content\":{\"codelist\":[{\"market\":\"USHA\",\"code\":\"600000\"}]}}");
            var reply = Reply(await new GatewaySelfStock().DealQueryMessage(1, noType));
            Assert.Equal("option_stock", reply.GetProperty("cmd").GetString());
            Assert.Equal(7, reply.GetProperty("context_id").GetInt32());
            Assert.Equal(1, reply.GetProperty("status_code").GetInt32());

            var blank = Read("{\"cmd\":\"stock_query\",\"context_id\":8,\"content\":{\"query\":\"  \"}}");
            reply = Reply(await new GatewayStockQuery().DealQueryMessage(1, blank));
            Assert.Equal(8, reply.GetProperty("context_id").GetInt32());
            Assert.Equal("query is null or query is empty", reply.GetProperty("status_msg").GetString());
        }

        [Fact]
        public async Task TheConfigurationBusinessListsThePeriodsWithTheDay()
        {
            var query = Read("{\"cmd\":\"configuration\",\"context_id\":5,\"content\":{\"config_type\":\"QueryPeriod\"}}");
            var reply = Reply(await new WeldalioConfiguration().DealQueryMessage(1, query));
            Assert.Equal(5, reply.GetProperty("context_id").GetInt32());
            var periods = reply.GetProperty("content").GetProperty("data").EnumerateArray();
            Assert.Contains(periods, p => p.GetProperty("id").GetInt32() == Weldalio.Core.Periods.day.Id());

            var noType = Read("{\"cmd\":\"configuration\",\"context_id\":6,\"content\":{}}");
            Assert.Equal(1, Reply(await new WeldalioConfiguration().DealQueryMessage(1, noType)).GetProperty("status_code").GetInt32());
        }

        [Fact]
        public void BodiesAreReadAsTheBusinessModels()
        {
            var msg = Read("{\"cmd\":\"operation_page\",\"context_id\":3,\"content\":{\"operation_page_type\":\"GoToPage\",\"data\":{\"page_name\":\"QuotationPage\",\"stock\":{\"market\":\"USZA\",\"code\":\"000001\"}}}}");
            var page = msg.DeserializeTo<PageModel>(GatewayMessage.Options);
            Assert.Equal(OperationPageType.GoToPage, page.PageType);
            var cell = page.DeserializeTo<PageCell>(GatewayMessage.Options);
            Assert.Equal("QuotationPage", cell.PageName);
            Assert.Equal("000001", cell.Stock.Code);

            var self = Read("{\"cmd\":\"option_stock\",\"context_id\":4,\"content\":{\"opt_type\":1}}").DeserializeTo<GatewaySelfStockModel>(GatewayMessage.Options);
            Assert.Equal(StockOptType.del, self.OptType);
            Assert.Empty(self.CodeList);
        }
    }
}
