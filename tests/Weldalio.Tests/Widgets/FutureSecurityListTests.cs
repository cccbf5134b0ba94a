using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Widgets.FutureSecurityList;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// FuturePro's start list (FutureSecurityListViewModel): a new order reuses the rows by place
    /// while each security's shown values follow it, and a shorter list drops the rows past its end.
    /// </summary>
    public class FutureSecurityListTests
    {
        static readonly Security A = new Security("USHA600000");
        static readonly Security B = new Security("USZA000001");
        static readonly Security C = new Security("USHA600036");

        [Fact]
        public void ReorderKeepsEachSecuritysValuesAndDropsTheTail()
        {
            var list = new FutureSecurityListViewModel();
            list.GetSecurityData(new[] { A, B, C });
            foreach (var row in list.SecurityCollection)
            {
                row.Latest = row.Security.ToString();
                row.IsVMLoaded = true;
            }
            var firstRow = list.SecurityCollection[0];

            list.UpdateCollectionAndOrderInPlace(new List<Security> { C, A });

            Assert.Equal(new[] { C, A }, list.SecurityCollection.Select(row => row.Security));
            Assert.Same(firstRow, list.SecurityCollection[0]);
            Assert.Equal(C.ToString(), list.SecurityCollection[0].Latest);
            Assert.Equal(A.ToString(), list.Security2VMDic[A].Latest);
            Assert.False(list.Security2VMDic.ContainsKey(B));
            Assert.True(list.IsListLoaded());
        }
    }
}
