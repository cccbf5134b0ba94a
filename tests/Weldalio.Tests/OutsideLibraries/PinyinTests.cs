using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.OutsideLibraries
{
    /// <summary>
    /// Pinyin keys of stock and group names, by which the warning lists are searched (on the
    /// NPinyin and ChnCharInfo stand-ins).
    /// </summary>
    public class PinyinTests
    {
        [Fact]
        public void NameGivesItsInitialsAndItsFullSpelling()
        {
            Assert.Equal("PFYH", PingYinHelper.GetFirstSpell("浦发银行"));
            Assert.Equal("PINGAN", PingYinHelper.ConvertToAllSpell("平安"));
        }

        [Fact]
        public void EveryReadingOfAPolyphonicCharacterGivesAKey()
        {
            Assert.Equal(new List<string> { "ZH", "ZX" }, PingYinHelpers.GetTotalPingYin("中行", ConvertMethod.First));
            Assert.Equal(new List<string> { "ZHONGHANGA", "ZHONGXINGA" }, PingYinHelpers.GetTotalPingYin("中行A", ConvertMethod.Whole));
        }

        [Fact]
        public void InitialsSkipSpacesAndFoldFullWidthLetters()
        {
            Assert.Equal("PAAG", PingYinHelpers.GetFirstSpell("平安 Ａ股"));
        }
    }
}
