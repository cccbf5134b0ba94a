using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Table;
using Xunit;

namespace Weldalio.Tests.Controls
{
    public class TableSortTests
    {
        private static List<Security> Securities(params string[] codes) =>
            codes.Select(code => Security.FromString("USHA" + code)).ToList();

        [Fact]
        public void APageIsCutFromTheSortedList()
        {
            var list = Securities("600000", "600001", "600002", "600003", "600004");

            Assert.Equal(Securities("600001", "600002"), SecuritySortRange.ListSecuritiesGetRange(list, 1, 2));
            // a page running past the end stops there
            Assert.Equal(Securities("600003", "600004"), SecuritySortRange.ListSecuritiesGetRange(list, 3, 10));
            Assert.Empty(SecuritySortRange.ListSecuritiesGetRange(list, 5, 2));
            Assert.Empty(SecuritySortRange.ListSecuritiesGetRange(list, 0, 0));
            Assert.Empty(SecuritySortRange.ListSecuritiesGetRange(null, 0, 2));
        }
    }
}
