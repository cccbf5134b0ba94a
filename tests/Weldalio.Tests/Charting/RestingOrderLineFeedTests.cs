using System.Collections.Generic;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The chart's resting-order line (QuamevikPositionLine) hears the order program's resting orders
    /// through the registered order service: each report reaches it whole (less any short or empty
    /// record), a CLEAR report as no orders, and after it unsubscribes nothing more.
    /// </summary>
    [Collection("OrderProgramReports")]
    public class RestingOrderLineFeedTests
    {
        [Fact]
        public void RestingOrdersReachTheLineThroughTheServiceUntilItUnsubscribes()
        {
            IFutureOrderHelperService service = new FutureOrderHelperService();
            var reports = new List<List<FutureRestingOrder>>();
            System.Action<List<FutureRestingOrder>> line = reports.Add;
            service.RestingNotify += line;
            try
            {
                FutureOrderHelper.RecivePositionAndResting(";IF2401|2|K|B|3500.2,IF2401|1|P|S|3520", true);
                Assert.Single(reports);
                Assert.Equal(2, reports[0].Count);
                Assert.Equal("K", reports[0][0].Direction);
                Assert.Equal("B", reports[0][0].PosSide);
                Assert.Equal(3500.2, reports[0][0].Price);
                Assert.Equal("1", reports[0][1].Volumn);

                FutureOrderHelper.RecivePositionAndResting(";CLEAR", true);
                Assert.Empty(reports[1]);
            }
            finally
            {
                service.RestingNotify -= line;
            }
            FutureOrderHelper.RecivePositionAndResting(";IF2401|1|K|S|3490", true);
            Assert.Equal(2, reports.Count);
        }

        [Fact]
        public void AReportWithAShortOrEmptyRecordStillBringsItsWholeRecords()
        {
            IFutureOrderHelperService service = new FutureOrderHelperService();
            var reports = new List<List<FutureRestingOrder>>();
            System.Action<List<FutureRestingOrder>> line = reports.Add;
            service.RestingNotify += line;
            try
            {
                FutureOrderHelper.RecivePositionAndResting(";IF2401|1|P|S|3520,IF2401|2|K,", true);
                Assert.Equal(3520, Assert.Single(Assert.Single(reports)).Price);
            }
            finally
            {
                service.RestingNotify -= line;
            }
        }
    }
}
