using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// 108's trade records (data_struct, per_trade_data_struct): the '|'-separated record lists
    /// the big-trade analysis reads and writes, one "price,volume,class,time" record each.
    /// </summary>
    public class TradeRecordTests
    {
        [Fact]
        public void A_record_list_gives_one_record_each_and_skips_empty_segments()
        {
            var written = new data_struct(10.456, 300, 2, 93001).ToHuaCodeString();
            var records = data_struct.FromHuaCodeStringList("|" + written + "||9.1,100,-1,93002|");

            Assert.Equal(2, records.Count);
            Assert.Equal(10.46, records[0].price);
            Assert.Equal(300, records[0].vol);
            Assert.Equal(2, records[0].volclass);
            Assert.Equal(93001, records[0].time);
            Assert.Equal(-1, records[1].volclass);
        }

        [Fact]
        public void A_short_or_unreadable_record_gives_null_and_an_empty_list_none()
        {
            Assert.Null(data_struct.FromHuaCodeString("10.5,300,2"));
            Assert.Null(data_struct.FromHuaCodeString("10.5,x,2,93001"));
            Assert.Equal(new data_struct[] { null }, data_struct.FromHuaCodeStringList("10.5,300"));
            Assert.Null(data_struct.FromHuaCodeStringList(""));
            Assert.Null(per_trade_data_struct.FromHuaCodeString("1000,10.5,100,1.0,93001", null));
        }

        [Fact]
        public void A_record_reads_back_its_numbers_under_a_comma_decimal_culture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var record = data_struct.FromHuaCodeString(new data_struct(10.5, 300.5, 2, 93001).ToHuaCodeString());

                Assert.Equal(10.5, record.price);
                Assert.Equal(300.5, record.vol);
                Assert.Equal(93001, record.time);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void A_trade_takes_the_order_number_of_its_side()
        {
            Assert.Equal(7, new per_trade_data_struct(1000, 10, 100, 2, 93001, 7, 9).OrderNumber);
            Assert.Equal(9, new per_trade_data_struct(1000, 10, 100, -1, 93001, 7, 9).OrderNumber);
            Assert.Equal(0, new per_trade_data_struct(1000, 10, 100, 0, 93001, 7, 9).OrderNumber);
        }
    }
}
