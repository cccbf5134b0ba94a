using System.Threading.Tasks;
using Product.B2B;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The trade board's new issues: the day's count and the subscription window are asked of the account's order
    /// window as the new-issue query, the count with its count command, the window with the subscription unit's.
    /// </summary>
    public class B2BTradeBoardNewIssueTests
    {
        [Fact]
        public async Task TheCountAndTheSubscriptionGoToTheAccountsOrderWindow()
        {
            IntradeAccountManager.Instanse.AddAccount("acct-7001", 5151);
            var sent = new System.Collections.Generic.List<Newtonsoft.Json.Linq.JObject>();
            IntradeCenter center = null;
            center = new IntradeCenter((hwnd, json) =>
            {
                var request = Newtonsoft.Json.Linq.JObject.Parse(json);
                sent.Add(request);
                center.Receive("{\"reply\":{\"requestid\":\"" + request["local"]["requestid"] + "\",\"retcode\":\"0\",\"count\":\"2\"}}");
                return hwnd == 5151;
            });

            var count = new NewEpisodesItem(await center.RequestNewEpisodesInfoAsync("acct-7001"));
            await center.RequestNewEpisodesWindowAsync("acct-7001");

            Assert.Equal("2", count.Data.Count);
            Assert.Equal(new[] { "getitemcount", IntradeConst.UNIT_JYSG_STATUS }, sent.ConvertAll(r => (string)r["extra"]["cmd"]));
            Assert.All(sent, r => Assert.Equal(("2304", IntradeConst.CX_XGINFO), ((string)r["standard"]["reqtype"], (string)r["extra"]["type"])));
        }
    }
}
