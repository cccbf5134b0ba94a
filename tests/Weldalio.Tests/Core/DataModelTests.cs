using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Xunit;

namespace Weldalio.Tests.Core
{
    public class DataModelTests
    {
        [Fact]
        public void SecurityTextIsParsedIntoMarketAndCode()
        {
            Security pufa = Security.FromString("USHA600000");
            Assert.Equal(Markets.ShanghaiStockA, pufa.Market);
            Assert.Equal("600000", pufa.Code.ToString());
            Assert.Same(pufa, Security.FromString("USHA600000"));
            Assert.Same(pufa, Security.FromString(Markets.ShanghaiStockA, "600000"));

            Security soy = Security.FromString("dce:m2405");
            Assert.Equal("DCE", soy.Market.ToString());
            Assert.Equal("m2405", soy.Code.ToString());

            foreach (string bad in new[] { null, "USHA", ":600000", "600000" })
            {
                Assert.Same(Security.BadSecurity, Security.FromString(bad));
            }
            // bad securities equal nothing, not even themselves by value
            Assert.False(Security.BadSecurity.Equals(new Security(Market.BadMarket, Code.BadCode)));
        }

        [Fact]
        public void LegacyMarketIdsResolveThroughTheMarketTable()
        {
            Market parent = Market.Parse("UTPA"), child = Market.Parse("UTPB");
            DataModelConstants.MarketDictionary[parent] = new MarketInfo { OldID = 0x7100 };
            DataModelConstants.MarketDictionary[child] = new MarketInfo { OldID = 0x7123 };

            Assert.Equal(child, Market.Parse("28963"));
            Assert.Equal(child, Market.ParseFromOldID((short)0x7123));
            Assert.Equal(parent, child.ParentMarket);
            Assert.Equal((uint)0x7100, child.ParentOldId);
            // an id above a byte, given as text, resolves to the market and to its parent
            Assert.Equal(child, Market.ParseFromOldID("28963"));
            Assert.Equal(parent, Market.ParseFromParentOldID("28963"));
            // an id no market has keeps its digits; the short form reports a bad market
            Assert.Equal("29000", Market.Parse("29000").ToString());
            Assert.True(Market.ParseFromOldID("29001").IsBad);
            // a market missing from the table gets placeholder info
            Assert.Equal(100u, Market.Parse("UTPC").Info.ShareCountPerUnit);
        }

        [Fact]
        public void MarketKindsFollowTheBusinessMarketSets()
        {
            Assert.True(Markets.ShanghaiStockA.IsOneOfShanghaiShenzhenStockA());
            Assert.True(Markets.ShanghaiRisk.IsOneOfShanghaiShenzhenStockA());
            Assert.False(Markets.HongkongStock.IsOneOfShanghaiShenzhenStockA());
            Assert.True(Markets.HongkongStock.IsOneOfHongkong());
            Assert.True(Markets.ShangHaiFutures.IsFutureStock());
            Assert.True(Markets.ShangHaiFutures.IsCalRisePercentByPreSettle());
            Assert.False(Markets.ShanghaiStockA.IsCalRisePercentByPreSettle());
            Assert.True(Markets.ShanghaiStockA.IsNotOneOf(Markets.HongkongStock));
        }

        [Fact]
        public void QuoteFieldsAreOnePerIdAndTradeClass()
        {
            Assert.Same(QuoteFields.latest, DataModelConstants.GetQuoteField(10, TradeClass.Stock));
            QuoteField intraday = DataModelConstants.GetQuoteField(10, TradeClass.Intraday);
            Assert.False(QuoteFields.latest.Equals(intraday));
            Assert.True(QuoteFields.latest != intraday);
            Assert.Equal(QuoteFields.latest.GetHashCode(), intraday.GetHashCode());
            Assert.True(QuoteFields.latest == new QuoteField(10, "", FieldDataType.UserDefined, TradeClass.Stock));
            Assert.True(QuoteFields.latest.IsValid());
            Assert.False(QuoteFields.separator.IsValid());
        }

        [Fact]
        public void DataApiFieldsAreSharedByIndexAndAttributes()
        {
            DataApiField rise = DataApiFieldPool.Instance.GetOrCreateField("price_change_ratio_pct", null, "涨幅", FieldDataType.UserDefined, TradeClass.Intraday);
            Assert.Same(DataApiFields.PriceChangeRatio, rise);
            Assert.Equal("涨幅", rise.DisplayName);
            Assert.NotEqual(DataApiFields.PriceChangeRatio5D, DataApiFields.PriceChangeRatio10D);
            Assert.NotEqual(DataApiFields.PriceChangeRatio5D.FieldID, DataApiFields.PriceChangeRatio10D.FieldID);
            Assert.Same(rise, DataModelConstants.GetDataApiFieldByIndexId("price_change_ratio_pct"));
            Assert.Null(DataModelConstants.GetDataApiFieldByIndexId("no_such_index"));

            IndicatorField name = IndicatorFields.Name;
            Assert.Same(name, DataApiFieldPool.Instance.GetIndicatorFieldById(name.FieldID));
            Assert.Null(DataApiFieldPool.Instance.GetIndicatorFieldById(1));
        }

        [Fact]
        public void PeriodsClassifyTheirIds()
        {
            Assert.True(Periods.fifteen_min.IsMinute);
            Assert.Equal(0x300F, Periods.fifteen_min.GetRealId());
            Assert.Equal(15, Periods.fifteen_min.GetCount());
            Assert.True(Periods.week.IsOverDay);
            Assert.True(Periods.Day5.IsOverDay && Periods.Day5.IsCustom);
            Assert.Equal("D5", Periods.Day5.Key);
            Assert.True(Periods.ten_sec.IsSecond && !Periods.ten_sec.IsMinute);
            Assert.Equal(Periods.day, new Period(5, "other name"));
            Assert.True(Period._bad_value.IsBad);

            string shown = Periods.month.name;
            try
            {
                Periods.SetPeridsName(new Dictionary<int, string> { { Periods.month.Id(), "Month" } });
                Assert.Equal("Month", Periods.month.ToString());
            }
            finally
            {
                Periods.month.name = shown;
            }
        }

        [Fact]
        public void FieldIdsFallIntoTheirSourceRanges()
        {
            Assert.True(QuoteFields.latest.IsBelongsToHQ());
            Assert.False(new QuoteField(0).IsBelongsToHQ());
            Assert.True(new QuoteField(0x912D).IsBelongsToHQFinance());
            Assert.False(new QuoteField(300).IsBelongsToHQFinance());
            Assert.True(QuoteFields.TradeState.IsBelongsToLocal());
            Assert.True(new QuoteField(0x040AC4 + 0x0B).IsBelongsToTelsaTix());
            Assert.False(new QuoteField(0x040AC4 + 0x0C).IsBelongsToTelsaTix());
            Assert.True(new QuoteField(0x02010000).IsBelongsToWenCai());
        }

        [Fact]
        public void TimesAreMovedBetweenZonesBySecondsOffsets()
        {
            var beijing = new ConvertTimeArg { Time = new DateTime(2024, 3, 1, 21, 30, 0), TimeZone = -28800, TimeZoneConvert = 18000, IsDayLightConvert = true };
            Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), TimeConvertHelper.TimeToOtherDateTime(beijing));

            var stamped = new ConvertTimeArg { TimeStamp = 86400, TimeZone = -28800, TimeZoneConvert = -28800 };
            Assert.Equal(new DateTime(1970, 1, 2, 8, 0, 0), TimeConvertHelper.TimeToOtherDateTime(stamped));
            Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), TimeConvertHelper.StringToDatetime("202403010930"));
            Assert.Throws<FormatException>(() => TimeConvertHelper.StringToDatetime("2024-03-01 09:30"));
        }

        [Fact]
        public void FieldValuesConvertTheirTextAndSortWithBadValuesLast()
        {
            Assert.Equal(3.5, new FieldValue("3.5").ValueAsDouble());
            Assert.True(double.IsNaN(new FieldValue("abc").ValueAsDouble()));
            Assert.Equal(3, new FieldValue(3.9).ValueAsInt32());
            Assert.Equal(0, new FieldValue("x").ValueAsInt32());
            Assert.False(new FieldValue((object)null).TryValueAsDouble(out _));
            Assert.False(new FieldValue("--").TryValueAsString(out _));
            Assert.Equal("--", new FieldValue(double.NaN).ToString());
            // every bad value is the same value, and it hashes alike
            Assert.Equal(new FieldValue(double.NaN), FieldValue.bad_value);
            Assert.Equal(0, new FieldValue(double.NaN).GetHashCode());
            Assert.NotEqual(new FieldValue(1), new FieldValue(1L));

            var column = new List<FieldValue> { new FieldValue(5.0), FieldValue.bad_value, new FieldValue(2.0), FieldValue.min_value, new FieldValue(double.NaN) };
            column.Sort();
            Assert.Equal(new[] { double.MinValue, 2.0, 5.0 }, new[] { column[0].ValueAsDouble(), column[1].ValueAsDouble(), column[2].ValueAsDouble() });
            Assert.True(column[3].IsBad && column[4].IsBad);
        }

        [Fact]
        public void FieldValuesOfOtherRuntimeTypesConvertOrGiveTheBadResult()
        {
            Assert.Equal(5, new FieldValue(5L).ValueAsInt32());
            Assert.True(new FieldValue(5u).TryValueAsInt32(out int five) && five == 5);
            Assert.True(double.IsNaN(new FieldValue(new DateTime(2024, 3, 1)).ValueAsDouble()));
        }

        [Fact]
        public void SelfSelectedGroupsReorderTheirSecuritiesAndTrackChanges()
        {
            stock_security a = new stock_security("USHA", "600000"), b = new stock_security("USHA", "600519"), c = new stock_security("USZA", "000001"), d = new stock_security("USZA", "000002");
            var group = new BlockStockItem("mine", 7);
            foreach (var s in new[] { a, b, c }) group.AddSecurity_by_xml(s);
            Assert.False(group.IsChanged);
            Assert.False(group.AddSecurity(new stock_security("USHA", "600000")));

            Assert.True(group.MoveSecurityAfter(c, a));
            Assert.Equal(new[] { b, c, a }, group.securities);
            Assert.True(group.MoveSecurityBefore(b, a));
            Assert.Equal(new[] { a, b, c }, group.securities);
            Assert.False(group.MoveSecurityAfter(d, a));
            Assert.True(group.ChangeSecurityToTop(new List<stock_security> { c }));
            Assert.Equal(new[] { c, a, b }, group.securities);
            group.ChangeSecurityToDown(new List<stock_security> { c });
            Assert.Equal(new[] { a, b, c }, group.securities);
            Assert.True(group.IsChanged);
            group.ResetState();
            Assert.True(group.DelSecurity(b) && group.IsChanged);

            var groups = new BlockStockList();
            groups.Add(new BlockStockItem("x", 3), false);
            groups.Add(group, false);
            groups.Add(new BlockStockItem("y", 9), false);
            Assert.False(groups.bChanged);
            groups.Sort(new List<int> { 9, 3, 7 });
            Assert.Equal(new[] { 9, 3, 7 }, groups.GetList().ConvertAll(g => g.id));
            groups.Sort();
            Assert.Equal(new[] { 3, 7, 9 }, groups.GetList().ConvertAll(g => g.id));
            Assert.True(groups.bChanged);
        }
    }
}
