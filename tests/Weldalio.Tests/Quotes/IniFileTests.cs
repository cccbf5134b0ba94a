using System.IO;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class IniFileTests
    {
        [Fact]
        public void StockNamesAreReadBySectionAndKey()
        {
            var names = StockNameData.ParseFromIniString("[names_v1_USHA]\r\n600519= 贵州茅台 \r\nurl=a=b\r\n600519=repeat\r\n[names_v1_USZA]\r\n000001=平安银行\r\n");

            Assert.Equal(2, names.ini_dictionary.Count);
            Assert.Equal("贵州茅台", names.ini_dictionary["names_v1_USHA"]["600519"]);   // value trimmed, first kept
            Assert.Equal("a=b", names.ini_dictionary["names_v1_USHA"]["url"]);
            Assert.Equal("平安银行", names.ini_dictionary["names_v1_USZA"]["000001"]);
        }

        [Fact]
        public void FilesAreReadAsGbkAndMissingFilesGiveNoSections()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, WeldalioHelper.GbkEncoding.GetBytes("[Candle]\nSHSZ=MA,MACD\n"));
                Assert.Equal("MA,MACD", WeldalioHelper.ParseIniFile(path, WeldalioHelper.ParseIniFlag.AllowNoQuote)["Candle"]["SHSZ"]);
            }
            finally
            {
                File.Delete(path);
            }
            Assert.Empty(StockNameData.ParseFromIniFile(path).ini_dictionary);
        }

        [Fact]
        public void EscapedValuesAreUnescapedOnlyWhenAskedAndUtf8FilesReadAsUtf8()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes("[页面]\nTip=a\\nb\\\\c\\x\n"));
                Assert.Equal("a\nb\\c\\x", WeldalioHelper.ParseIniFile(path, WeldalioHelper.ParseIniFlag.EscapeIniString | WeldalioHelper.ParseIniFlag.UTF8)["页面"]["Tip"]);
                Assert.Equal("a\\nb\\\\c\\x", WeldalioHelper.ParseIniFile(path, WeldalioHelper.ParseIniFlag.UTF8)["页面"]["Tip"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MarketDailyInfoReadsTheMarketAndEachListedSubMarket()
        {
            Weldalio.Core.Market market = Weldalio.Core.Market.Parse("UTDA"), board = Weldalio.Core.Market.Parse("UTDB");
            Weldalio.Core.Data.DataModelConstants.MarketDictionary[market] = new Weldalio.Core.MarketInfo { OldID = 0x7200 };
            Weldalio.Core.Data.DataModelConstants.MarketDictionary[board] = new Weldalio.Core.MarketInfo { OldID = 0x7201 };

            var info = Weldalio.Core.MarketDailyInfo.LoadFromIniString("[Market]\nMarket0=29184\n[Market_29184]\nTimeMaa=77\nFullName=测试市场\nShortName=测\nStockType=29185;\n[Market_29184_29185]\nTypeName=主板\nVolumeUnit=100\nPriceDecimal=2\n");

            Assert.Equal(market, info.Market);
            Assert.Equal("77", info.CheckSum);
            var sub = Assert.Single(info.SubMarketDailyInfos);
            Assert.Equal(board, sub.Market);
            Assert.Equal(100, sub.VolumnUnit);
            Assert.Equal(2, sub.PriceDecimal);
            // a sub-market without its section stops the reading; what was read stays
            info = Weldalio.Core.MarketDailyInfo.LoadFromIniString("[Market]\nMarket0=29184\n[Market_29184]\nFullName=测试市场\nTimeMaa=1\nShortName=测\nStockType=29185\n");
            Assert.Equal("测试市场", info.FullName);
            Assert.Empty(info.SubMarketDailyInfos);
        }
    }
}
