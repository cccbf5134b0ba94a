using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.controls.Rank;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The new bid/ask board's limit-up queue marks the user's own orders: the open orders of today at the limit
    /// price on the buy side, their unfilled amounts, while a trade account is logged in.
    /// </summary>
    // Reads securities by their markets' old ids while other tests add markets: run alone.
    [Collection("MarketDictionaryReaders")]
    public class BidAskBoardQueueTests
    {
        [Fact]
        public void LimitUpQueueTakesTheUsersOpenBuyOrdersAtTheLimitPrice()
        {
            var manager = TradePointManager.instance;
            manager.Clear();
            var security = Security.FromString("USHA600000");
            var doc = new System.Xml.XmlDocument();
            string Item(string htbh, string direct, int status, string price, int volume, int filled) =>
                "<item><code>600000</code><market>" + security.Market.Info.OldID + "</market><htbh>" + htbh + "</htbh><order_direct>" + direct +
                "</order_direct><order_status>" + status + "</order_status><price>" + price + "</price><wtsl>" + volume + "</wtsl><cjsl>" + filled + "</cjsl></item>";
            doc.LoadXml("<icon_logo><add><data>" + Item("1", "B", 1, "10.5", 200, 0) + Item("2", "B", 2, "10.5", 300, 100) + Item("3", "B", 4, "10.5", 900, 0)
                + Item("4", "S", 1, "10.5", 300, 0) + Item("5", "B", 1, "10.4", 500, 0) + "</data></add></icon_logo>");
            var login = new XiaDanHelper.hwndLoginClass { ExeName = XiaDanHelper.xidanName, is_login = true };
            try
            {
                manager.ParseXml(doc.DocumentElement, 7);
                Assert.Empty(RankController.GetEntrustItems(security, 10.5, EntrustType.Delegate));

                XiaDanHelper.list_hWndLogin.Add(login);
                var items = RankController.GetEntrustItems(security, 10.5, EntrustType.Delegate);
                Assert.Equal(new long[] { 200, 200 }, items.Select(item => item.WTAmount));
                Assert.All(items, item => Assert.Equal(DelegateSearchIndexConst.MatchAny, item.WTTime));
                Assert.Equal(300, Assert.Single(RankController.GetEntrustItems(security, 10.5, EntrustType.Sell)).WTAmount);
            }
            finally
            {
                XiaDanHelper.list_hWndLogin.Remove(login);
                manager.Clear();
            }
        }
    }
}
