using System.Linq;
using System.Text.Json;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.DataApi;
using Weldalio.Sdk.TradeProtocol.Protocols;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The multi-day trend asks the trade client for a day's buy/sell points with the account the
    /// charts show (set from the client's account message, dropped at its logout); the auction panes read the interval-data reply's values per code.
    /// </summary>
    // Reads securities by their markets' old ids while other tests add markets: run alone.
    [Collection("MarketDictionaryReaders")]
    public class TradeClientRequestTests
    {
        [Fact]
        public void TrendPointsRequestCarriesCommandSecurityDayAndAccount()
        {
            var security = Security.FromString("USHA600000");
            TradePointManager.instance.CANDLEQSID = "88";
            TradePointManager.instance.CANDLEZJZH = "123456";

            var request = ProtocolData.Instance.CreateNotifyTrendProtocol(security, "20240105", "get_mulday_bst").DocumentElement;

            Assert.Equal("request", request.Name);
            Assert.Equal("get_mulday_bst", request.SelectSingleNode("cmd").InnerText);
            Assert.Equal(security.Market.ParentOldId.ToString(), request.SelectSingleNode("param/market").InnerText);
            Assert.Equal("600000", request.SelectSingleNode("param/stockcode").InnerText);
            Assert.Equal("20240105", request.SelectSingleNode("param/date").InnerText);
            Assert.Equal("123456", request.SelectSingleNode("param/zjzh").InnerText);
            Assert.Equal("88", request.SelectSingleNode("param/qsid").InnerText);
        }

        [Fact]
        public void ClientsAccountMessageSetsTheChartsAccountUntilLogout()
        {
            var manager = TradePointManager.instance;
            manager.ParseCnadleBSAccountInfo("sync_state=13&qsid=88&zjzh=123456&button_clicked=51");

            Assert.Equal("88", manager.CANDLEQSID);
            Assert.Equal("123456", manager.CANDLEZJZH);
            Assert.Equal("88123456", manager.CandleZjzh);

            manager.Clear(true);
            Assert.Equal("88123456", manager.CandleZjzh);

            manager.Clear();
            Assert.Null(manager.CANDLEQSID);
            Assert.Equal(string.Empty, manager.CandleZjzh);
        }

        [Fact]
        public void KlinePointsRequestGoesOncePerAccountUntilRolledBack()
        {
            var manager = TradePointManager.instance;
            manager.Clear();
            string fingerprint = null;
            Assert.Null(manager.TryBuildKlineBstRequestXml(ref fingerprint));

            manager.ParseCnadleBSAccountInfo("qsid=88&zjzh=123456");
            var xml = manager.TryBuildKlineBstRequestXml(ref fingerprint);
            var request = new System.Xml.XmlDocument();
            request.LoadXml(xml);
            Assert.Equal("1", request.DocumentElement.GetAttribute("encode"));
            Assert.Equal("get_kline_bst", request.SelectSingleNode("/request/cmd").InnerText);
            Assert.Equal(System.DateTime.Now.ToString("yyyyMMdd"), request.SelectSingleNode("/request/param/enddate").InnerText);
            Assert.Equal("123456", request.SelectSingleNode("/request/param/zjzh").InnerText);
            Assert.Equal("88", request.SelectSingleNode("/request/param/qsid").InnerText);

            string again = null;
            Assert.Null(manager.TryBuildKlineBstRequestXml(ref again));
            manager.RollbackKlineBstRequestDedup(fingerprint);
            Assert.Equal(xml, manager.TryBuildKlineBstRequestXml(ref again));

            long version = manager.CandleAccountSelectionVersion;
            manager.ObserveCandleAccountSelection("88|123456||");
            manager.ObserveCandleAccountSelection("88|123456||");
            Assert.Equal(version + 1, manager.CandleAccountSelectionVersion);
            manager.Clear();
        }

        [Fact]
        public void KlineReplyOfTheChartsAccountGivesTheCandlesPoints()
        {
            var manager = TradePointManager.instance;
            manager.Clear();
            manager.ParseCnadleBSAccountInfo("qsid=88&zjzh=123456");
            var security = Security.FromString("USHA600000");
            string Reply(string zjzh) =>
                "<reply encode=\"1\"><cmd>get_kline_bst</cmd><request><param><qsid>88</qsid><zjzh>" + zjzh + "</zjzh></param></request>" +
                "<kline_bst_data_reply_cache>" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
                    "{\"err_code\":0,\"total\":1,\"data\":[{\"time\":\"2024-01-05T10:30:00\",\"m_lOperate\":1,\"m_lAmount\":100," +
                    "\"m_dPrice\":10.5,\"m_market\":" + security.Market.ParentOldId + ",\"m_cCode\":\"600000\",\"m_lDate\":20240105}]}")) +
                "</kline_bst_data_reply_cache></reply>";

            var other = new System.Xml.XmlDocument();
            other.LoadXml(Reply("999"));
            manager.ParseJson(other.SelectSingleNode("/reply/cmd"), 0).Wait();
            Assert.Null(manager.GetHistoryPoints(security, new System.DateTime(2024, 1, 5)));

            var reply = new System.Xml.XmlDocument();
            reply.LoadXml(Reply("123456"));
            manager.ParseJson(reply.SelectSingleNode("/reply/cmd"), 0).Wait();
            var point = Assert.Single(manager.GetHistoryPoints(security, new System.DateTime(2024, 1, 5)));
            Assert.Equal(10.5, point.m_dPrice);
            Assert.True(manager.IsSupportBTSPoint(security));
            Assert.False(manager.IsSupportBTSPoint(Security.FromString("UHKM00700")));
            manager.Clear();
        }

        [Fact]
        public void TradeWindowsOrdersGiveTheBoardsSignsUntilItsNextList()
        {
            var manager = TradePointManager.instance;
            manager.Clear();
            var security = Security.FromString("USHA600000");
            int notified = 0;
            System.Action onNotify = () => notified++;
            manager.OnBidAskNofity += onNotify;
            System.Xml.XmlNode Orders(string items)
            {
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml("<icon_logo><add><data>" + items + "</data></add></icon_logo>");
                return doc.DocumentElement;
            }
            string Item(string htbh, string direct, int status, string price, int volume) =>
                "<item><code>600000</code><market>" + security.Market.Info.OldID + "</market><htbh>" + htbh + "</htbh><order_direct>" + direct +
                "</order_direct><order_status>" + status + "</order_status><price>" + price + "</price><wtsl>" + volume + "</wtsl><cjsl>0</cjsl></item>";
            try
            {
                manager.ParseXml(Orders(Item("1", "B", 1, "10.5", 200) + Item("2", "B", 2, "10.5", 100) + Item("3", "B", 4, "10.5", 900) + Item("4", "S", 1, "11", 300)), 7);

                Assert.Equal(4, manager.GetSecurityTodayDatas(security).Count);
                var buys = manager.GetHandicapData(security, 10.5, "B");
                Assert.Equal(300, buys.wtsl);
                Assert.Equal(new[] { "1", "2" }, buys.TradeDatas.Select(order => order.htbh));
                Assert.Null(manager.GetHandicapData(security, 10.5, "S"));

                manager.ParseXml(Orders(Item("4", "S", 1, "11", 300)), 7);
                Assert.Null(manager.GetHandicapData(security, 10.5, "B"));
                Assert.Equal(300, manager.GetHandicapData(security, 11, "S").wtsl);
                Assert.Equal(2, notified);
            }
            finally
            {
                manager.OnBidAskNofity -= onNotify;
                manager.Clear();
            }
        }

        [Fact]
        public void RepairWithoutAccountOrTradeWindowFailsAndLeavesTheNextRepairFree()
        {
            var manager = TradePointManager.instance;
            manager.Clear();
            var noAccount = manager.UpdateOneYearBsHistoryAsync().Result;
            Assert.False(noAccount.Success);
            Assert.False(noAccount.RequestSent);

            manager.ParseCnadleBSAccountInfo("qsid=88&zjzh=123456");
            try
            {
                var noWindow = manager.UpdateOneYearBsHistoryAsync().Result;
                Assert.False(noWindow.Success);
                Assert.False(noWindow.RequestSent);
                var again = manager.UpdateOneYearBsHistoryAsync().Result;
                Assert.False(again.Busy);
            }
            finally
            {
                manager.Clear();
            }
        }

        [Fact]
        public void WeeklyRefreshRunsOnlyWhenThePolicyAllowsAndWaitsAfterAFailedAttempt()
        {
            var manager = TradePointManager.instance;
            manager.Clear();
            var monday = new System.DateTime(2030, 1, 7, 10, 0, 0);
            Assert.False(manager.TryWeeklyBsHistoryRefreshAsync(monday, true, true).Result);

            manager.ParseCnadleBSAccountInfo("qsid=88&zjzh=123456");
            try
            {
                Assert.False(manager.TryWeeklyBsHistoryRefreshAsync(monday, false, true).Result);
                Assert.True(manager.TryWeeklyBsHistoryRefreshAsync(monday, true, true).Result);
                Assert.False(manager.TryWeeklyBsHistoryRefreshAsync(monday.AddMinutes(10), true, true).Result);
                Assert.True(manager.TryWeeklyBsHistoryRefreshAsync(monday.AddMinutes(31), true, true).Result);
            }
            finally
            {
                manager.Clear();
            }
        }

        [Fact]
        public void IntervalReplyGivesEachCodesValues()
        {
            const string reply = "{\"status_code\":0,\"status_msg\":\"\",\"data\":{\"time_range\":[\"20240105-20240105\"]," +
                "\"indexes\":[{\"index_id\":\"auction_volume\",\"value_type\":\"double\"}]," +
                "\"data\":[{\"code\":\"17:600000\",\"data\":[{\"idx\":0,\"values\":[12.5,null]}]}]}}";

            var model = JsonSerializer.Deserialize<ResponseIntervalModel>(reply);

            Assert.Equal((int)EnumServiceApiStatusCode.EnumSuccess, model.StatusCode);
            var values = model.Data.Data.Single(it => it.Code == "17:600000").Values.Single().Values;
            Assert.Equal(12.5, values[0]);
            Assert.Null(values[1]);
        }
    }
}
