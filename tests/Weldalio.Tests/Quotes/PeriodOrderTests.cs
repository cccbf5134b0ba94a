using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    public class PeriodOrderTests
    {
        [Fact]
        public void ShortPeriodIdsSortAmongTheLongIdsTheyStandFor()
        {
            var periods = new List<Period>
            {
                new Period(12, "week"),      // 24577
                new Period(20000, "custom"), // custom: its own id
                new Period(5, "5 min"),      // 16385
                new Period(15, "1 min"),     // 12289
                new Period(7, "unknown"),    // no long id: its own value
            };

            periods.Sort(new Period_list_comparer(true));

            Assert.Equal(new[] { 7, 15, 5, 20000, 12 }, periods.Select(p => p.Id()).ToArray());
        }
    }
}
