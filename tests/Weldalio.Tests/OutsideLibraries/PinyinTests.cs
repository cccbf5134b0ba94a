using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.International.Converters.PinYinConverter;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.OutsideLibraries
{
    /// <summary>
    /// Pinyin keys of stock and group names, by which the warning lists are searched: what the
    /// helpers make of the readings that the character table gives.
    /// </summary>
    public class PinyinTests
    {
        private static string[] Readings(char c) =>
            new ChineseChar(c).Pinyins.Select(p => Regex.Replace(p, @"\d", "").ToUpper()).Distinct().ToArray();

        [Fact]
        public void NameGivesItsInitialsAndItsFullSpelling()
        {
            var first = "浦发".Select(c => NPinyin.Pinyin.GetPinyin(c, false)).ToArray();
            Assert.Equal(string.Concat(first.Select(r => r[0])).ToUpper(), PingYinHelper.GetFirstSpell("浦发"));
            Assert.Equal(string.Concat(first).ToUpper(), PingYinHelper.ConvertToAllSpell("浦发"));
        }

        [Fact]
        public void EveryReadingOfAPolyphonicCharacterGivesAKey()
        {
            string[] zhong = Readings('中'), hang = Readings('行');
            Assert.True(hang.Length > 1);
            Assert.Equal(from a in zhong from b in hang select a + b + "A", PingYinHelpers.GetTotalPingYin("中行A", ConvertMethod.Whole));
            Assert.Equal(from a in zhong from b in hang select a.Substring(0, 1) + b.Substring(0, 1), PingYinHelpers.GetTotalPingYin("中行", ConvertMethod.First));
        }

        [Fact]
        public void InitialsSkipSpacesAndFoldFullWidthLetters()
        {
            Assert.Equal(string.Concat(Readings('平')[0][0], Readings('安')[0][0], 'A', Readings('股')[0][0]), PingYinHelpers.GetFirstSpell("平安 Ａ股"));
        }
    }
}
