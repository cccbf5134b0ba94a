using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;
using Weldalio.Serialization.Helper;
using Weldalio.Serialization.Property;
using Xunit;

namespace Weldalio.Tests.Core
{
    [Collection("RealMarkets")]
    public class SerializationTests
    {
        [Protocol("V4")]
        [ProtocolJsonGMSReq("kline")]
        public class CandleRequest : ISerializer
        {
            [ProtocolCodeListV4("code_list")]
            public List<Security> Securities { get; set; }

            [ProtocolFieldsV4("fields", "req")]
            public List<QuoteField> Fields { get; set; }

            [ProtocolPeriodV4("period", "req")]
            public Period Period { get; set; }

            [ProtocoAdjustTtypeV4("adjust_type", "req")]
            public RightStatus Adjust { get; set; }

            [ProtocolNormalV4("trade_class", "req")]
            public string TradeClass { get; set; }

            [ProtocolSubSerilizers("subs")]
            public List<ISerializer> Subscriptions { get; set; } = new List<ISerializer>();
        }

        [ProtocolJsonGMSSub]
        public class Subscription : ISerializer
        {
            [ProtocolNormalV4("group")]
            public string Group { get; set; }
        }

        [Fact]
        public void V4RequestIsWrittenUnderItsApiWithCodesGroupedByMarket()
        {
            Market legacy = Market.Parse("UTSL");
            DataModelConstants.MarketDictionary[legacy] = new MarketInfo { OldID = 0x7133 };
            var request = new CandleRequest
            {
                Securities = new List<Security> { Security.FromString("USHA600000"), Security.FromString(legacy, "000001"), Security.FromString("USHA600519") },
                Fields = new List<QuoteField> { QuoteFields.latest, QuoteFields.prev_close },
                Period = Periods.fifteen_min,
                Adjust = RightStatus.Forward,
                Subscriptions = { new Subscription { Group = "quote" } },
            };

            JObject json = JObject.Parse(request.ToSerializer());

            Assert.Equal("kline", (string)json["api"]);
            var codes = (JArray)json["req"]["code_list"];
            Assert.Equal(2, codes.Count);
            Assert.Equal("USHA", (string)codes[0]["market"]);
            Assert.Equal(new[] { "600000", "600519" }, codes[0]["codes"].ToObject<string[]>());
            // a market with a legacy id is sent by that id
            Assert.Equal("28979", (string)codes[1]["market"]);
            Assert.Equal(new[] { QuoteFields.latest.FieldID.ToString(), QuoteFields.prev_close.FieldID.ToString() }, json["req"]["fields"].ToObject<string[]>());
            Assert.Equal("min_15", (string)json["req"]["period"]);
            Assert.Equal("forward", (string)json["req"]["adjust_type"]);
            // a null string property is left out
            Assert.Null(json["req"]["trade_class"]);
            Assert.Equal("quote", (string)json["subs"][0]["group"]);
        }

        [Protocol("Telsatix")]
        [ProtocolJsonTelsatixReq]
        public class RankRequest : ISerializer
        {
            [ProtocolTelsatixSecuritiesAttribute("securities")]
            public List<Security> Securities { get; set; }

            [ProtocolStringArray("columns")]
            public List<string> Columns { get; set; }

            [ProtocolCalcFields("calc_fields")]
            public List<Weldalio.Core.Interfaces.Model.CalcFieldsClass> CalcFields { get; set; }

            [ProtocolSortDirect("order", null)]
            public int Order { get; set; }

            [ProtocolNormalNumberV4("limit", 0)]
            public int Limit { get; set; }
        }

        [Protocol("V4")]
        [ProtocolJsonGmsSubscribe("push")]
        public class PushSubscription : ISerializer
        {
            [ProtocolNormalNumberV4("interval", 0)]
            public int Interval { get; set; }
        }

        [Fact]
        public void TelsatixRequestsAndGmsSubscriptionsWriteEachPropertyKind()
        {
            var request = new RankRequest
            {
                Securities = new List<Security> { Security.FromString("USHA600000"), Security.FromString("USZA000001"), Security.FromString("USHA600519") },
                Columns = new List<string> { "a", "b" },
                CalcFields = new List<Weldalio.Core.Interfaces.Model.CalcFieldsClass>
                {
                    new Weldalio.Core.Interfaces.Model.CalcFieldsClass { DataField = "ma", InputParams = { ["n"] = 5 } },
                    new Weldalio.Core.Interfaces.Model.CalcFieldsClass { DataField = "vol" },
                },
                Order = 1,
            };

            JObject json = JObject.Parse(request.ToSerializer());

            Assert.Equal(new[] { "USHA", "USZA" }, json["securities"].Select(m => (string)m["market"]).ToArray());
            Assert.Equal(new[] { "600000", "600519" }, json["securities"][0]["codes"].ToObject<string[]>());
            Assert.Equal(new[] { "a", "b" }, json["columns"].ToObject<string[]>());
            Assert.Equal(5, (int)json["calc_fields"][0]["input_params"]["n"]);
            Assert.Null(json["calc_fields"][1]["input_params"]);
            Assert.Equal("descend", (string)json["order"]);
            // a number equal to its default is left out
            Assert.Null(json["limit"]);
            request.Order = 2;
            Assert.Throws<IndexOutOfRangeException>(() => request.ToSerializer());

            string previous = WeldalioSerialization.Language;
            WeldalioSerialization.Language = "zh_cn";
            try
            {
                JObject push = JObject.Parse(new PushSubscription { Interval = 3 }.ToSerializer());
                Assert.Equal("push", (string)push["sub_type"]);
                Assert.Equal("json", (string)push["accept_formats"][0]);
                Assert.Equal("zh_cn", (string)push["lang"]);
                Assert.Equal(3, (int)push["interval"]);
            }
            finally
            {
                WeldalioSerialization.Language = previous;
            }
        }

        [Protocol("V4")]
        [ProtocolJsonGMSReq("sort")]
        public class AppendsRequest : ISerializer
        {
            [NormalSubscribeSubModelItems("appends", "req")]
            public IList<ISerializer> Appends { get; set; }
        }

        [Fact]
        public void SubModelItemsHeldInAnyListAreWrittenInOrder()
        {
            var request = new AppendsRequest { Appends = new ISerializer[] { new Subscription { Group = "a" }, new Subscription { Group = "b" } } };

            JObject json = JObject.Parse(request.ToSerializer());

            Assert.Equal(new[] { "a", "b" }, json["req"]["appends"].Select(m => (string)m["group"]).ToArray());
        }

        [Fact]
        public void PeriodsAreNamedByTheirUnitAndCount()
        {
            Assert.Equal("trend", Periods.trend.GetGlobalName());
            Assert.Equal("sec_30", Periods.thirty_sec.GetGlobalName());
            Assert.Equal("quarter_1", Periods.season.GetGlobalName());
            Assert.Equal("day_5", Periods.Day5.GetGlobalName());
            Assert.Equal("year_2", new Period(0x7002, "2Y").GetGlobalName());
            Assert.Equal("min_3", new Period(0x3003, "3m").GetGlobalName());
            Assert.Equal(string.Empty, Periods.tick.GetGlobalName());
        }

        [Fact]
        public void ObjectsWithoutProtocolAttributesAreRefused()
        {
            Assert.Equal(string.Empty, WeldalioSerialization.ToSerializer(null));
            Assert.Throws<InvalidOperationException>(() => new Subscription().ToSerializer());
            Assert.Equal(string.Empty, WeldalioSerialization.GetSerializerString("V2", new Subscription()));
            Assert.Throws<InvalidOperationException>(() => WeldalioSerialization.GetJObject(new Unrooted()));
        }

        private class Unrooted : ISerializer
        {
        }
    }
}
