using System.Linq;
using Microsoft.International.Converters.PinYinConverter;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The user's period lists read from the personal settings, their order, and the block search by initials.</summary>
    public class PeriodListTests
    {
        [Fact]
        public void StoredListsAreParsedAndUpgraded()
        {
            personal_center.instance.SetValue("periods/all_period", "15|a,16|b,x|skipped,17");
            var all = Helpers.GetAllPeiods(isWithDay: true, isWithSecond: false);
            // The three-minute, tick and second periods are added to an older list and saved; the
            // seconds are then left out as asked, the day period last.
            Assert.Equal(new[] { -2, 15, 16, 20, 5 }, all.Select(p => p.Id()).ToArray());
            Assert.Contains("21|", personal_center.instance.GetValue("periods/all_period"));
            Assert.True(Helpers.is_contans_period("a"));

            personal_center.instance.SetValue("periods/show_period", "15|a,16|b");
            Assert.Equal(new[] { 15, 16, 5 }, Helpers.GetShowPeriods(true).Select(p => p.Id()).ToArray());
            personal_center.instance.SetValue("periods/show_period", "5|日线");
            Assert.Empty(Helpers.GetShowPeriods(true));
        }

        [Fact]
        public void PeriodsAreSortedFromTheShortestBar()
        {
            var list = new[] { Periods.day, Periods.sixty_min, Periods.five_sec, Periods.one_min, Periods.week, Periods.three_min };
            Assert.Equal(new[] { Periods.five_sec, Periods.one_min, Periods.three_min, Periods.sixty_min, Periods.day, Periods.week },
                Helpers.sort_list_period(list.ToList()));
        }

        [Fact]
        public void BlockNamesMatchTheirTypedInitials()
        {
            // the initials of each character's first reading in the character table
            string initials = string.Concat("银行".Select(c => new ChineseChar(c).Pinyins[0][0]));
            Assert.True(Helpers.SearchBlockNameByPinyin(initials.ToLower(), "银行"));
            Assert.True(Helpers.SearchBlockNameByPinyin(initials, "5G银行"));
            Assert.False(Helpers.SearchBlockNameByPinyin(new string(initials.Reverse().ToArray()), "银行"));
            Assert.False(Helpers.SearchBlockNameByPinyin(string.Empty, "银行"));
        }
    }
}
