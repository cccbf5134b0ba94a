using Newtonsoft.Json.Linq;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Serialization;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class TrendSubscribeMessageTests
    {
        [Fact]
        public void TrendEntryGoesUnderObjWithOneMinuteBarsAndActualPrices()
        {
            // as TrendRules.GetSecurityInfo fills it and QuoteSubscribeSerializerModelV4 carries it
            var message = new QuoteSubscribeSerializerModelV4();
            message.Items.Add(new NormalSubscribeSubModelV4
            {
                GroupName = "snapshot",
                Method = "add",
                ObjectKey = "17:600000:trend:intraday",
                Obj = new TrendSecurityScribeMode { Market = "17", Code = "600000", DataClass = "snapshot", TradeClass = "intraday" },
            });

            JObject json = JObject.Parse(message.ToSerializer());

            var entry = json["data"][0];
            Assert.Equal("17:600000:trend:intraday", (string)entry["obj_key"]);
            var obj = entry["obj"];
            Assert.Equal("600000", (string)obj["code"]);
            Assert.Equal("intraday", (string)obj["trade_class"]);
            Assert.Equal("min_1", (string)obj["time_period"]);
            Assert.Equal("actual", (string)obj["adjust_type"]);
            Assert.Null(obj["push_level"]);   // the high rate (0) is the default and is left out
        }
    }
}
