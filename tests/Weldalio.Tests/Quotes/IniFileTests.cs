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
    }
}
