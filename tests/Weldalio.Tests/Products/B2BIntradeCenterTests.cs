using System.Collections.Generic;
using System.Threading.Tasks;
using Product.B2B;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The in-quote trading's request centre: a request goes as JSON to its account's order window and gets the
    /// reply with its request id; a push reaches the jobs subscribed under its type until they stop; a request
    /// without an order window or whose send fails is answered as such.
    /// </summary>
    public class B2BIntradeCenterTests
    {
        private const string Account = "acct-880011";

        [Fact]
        public async Task ARequestGoesToItsAccountsWindowAndGetsItsReply()
        {
            IntradeAccountManager.Instanse.AddAccount(Account, 4343);
            int sent_to = 0;
            string sent = null;
            IntradeCenter center = null;
            center = new IntradeCenter((hwnd, json) =>
            {
                sent_to = hwnd;
                sent = json;
                var id = Newtonsoft.Json.Linq.JObject.Parse(json)["local"]["requestid"];
                center.Receive("{\"reply\":{\"requestid\":\"999\",\"type\":\"ccupdate\"}}");
                center.Receive("{\"reply\":{\"requestid\":\"" + id + "\",\"retcode\":\"0\",\"count\":\"3\"}}");
                return true;
            });

            var response = await center.RequestPositionInfoAsync(Account, 0, 20, new List<IntradeField> { IntradeFields.SecurityName }, isrefreshdata: true);

            Assert.Equal(4343, sent_to);
            var request = Newtonsoft.Json.Linq.JObject.Parse(sent);
            Assert.Equal("1537", (string)request["standard"]["reqtype"]);
            Assert.Equal("1", (string)request["standard"]["refresh"]);
            Assert.Equal("getiteminfo", (string)request["extra"]["cmd"]);
            Assert.Equal("query_gupiao", (string)request["extra"]["type"]);
            Assert.Equal("|xd_2103|xd_2102|", (string)request["local"]["dataids"]);
            Assert.Equal("20", (string)request["local"]["end"]);
            var item = new PositionInfoItem(response);
            Assert.False(item.IsBad);
            Assert.Equal(3, item.Total);
        }

        [Fact]
        public void APushReachesItsTypesJobsUntilTheyStop()
        {
            var center = new IntradeCenter((hwnd, json) => false);
            var jobs = center.SubscribeData(new[] { "cjts", "wtsuccess" });
            var got = new List<string>();
            jobs.ForEach(job => job.Pushed += (j, rsp) => got.Add(j.SharedKey));

            center.Receive("{\"reply\":{\"type\":\"cjts\"}}");
            center.Receive("{\"reply\":{\"type\":\"dxcl\"}}");
            jobs.Stop();
            center.Receive("{\"reply\":{\"type\":\"wtsuccess\"}}");

            Assert.Equal(new[] { "cjts" }, got);
        }

        [Fact]
        public async Task ARequestWithoutAWindowOrWhoseSendFailsIsAnsweredSo()
        {
            IntradeAccountManager.Instanse.AddAccount(Account + "-send", 4344);
            var center = new IntradeCenter((hwnd, json) => false);

            Assert.True((await center.RequestDealCountAsync("acct-nobody")).IsBadHwnd);
            var failed = await center.RequestEntrustCountAsync(Account + "-send", EntrustType.ONLY_CAN_REPEAL);
            Assert.True(failed.IsSendFail);
            Assert.True(new PositionInfoItem(failed).IsBad);
        }
    }
}
