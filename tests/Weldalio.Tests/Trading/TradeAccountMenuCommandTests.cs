using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Trading
{
    /// <summary>
    /// The trading-account menu's entries (an account's order management, simulated trading) reach the
    /// order client through trade_commands; with no order window they wait for its login.
    /// </summary>
    [Collection("trader_instance")]
    public class TradeAccountMenuCommandTests
    {
        [Fact]
        public void An_accounts_order_menu_and_simulated_trading_wait_for_a_missing_order_window()
        {
            var queue = trader_instance.get_instance().m_list_xiadan_queue;
            while (queue.TryDequeue(out _)) { }
            trader_instance.get_instance().handle_xiadan = 0;

            trade_commands.instance.WeiTuoMenu("weituo_menu", "<account id=\"1\"/>");
            trade_commands.instance.monichaogu();

            var queued = queue.ToArray();
            while (queue.TryDequeue(out _)) { }
            Assert.Equal(2, queued.Length);
            Assert.Equal(("weituo_menu", "", "<account id=\"1\"/>"), (queued[0].str_cmd, queued[0].str_StockCode, queued[0].str_XMLData));
            Assert.Equal("monichaogu", queued[1].str_cmd);
        }

        [Fact]
        public void An_accounts_item_reads_back_values_with_quotes_and_ampersands()
        {
            var info = new global::AccountInfo("10086", "0", "1", "", "", "p\"w&d", "356", "A&B", "0", "1", "k1", "u", "");

            var item = System.Xml.Linq.XElement.Parse(info.GetAccountStringXml());

            Assert.Equal("p\"w&d", item.Attribute("pwd").Value);
            Assert.Equal("A&B", item.Attribute("qsname").Value);
        }

        [Fact]
        public void Saved_accounts_stay_when_the_order_client_sends_an_unreadable_menu()
        {
            var path = Path.Combine(Path.GetTempPath(), "accountMenu_" + Guid.NewGuid().ToString("N") + ".xml");
            const string saved = "<root><item account=\"1\"/></root>";
            File.WriteAllText(path, saved);
            try
            {
                var manager = (TradeAccountManger)FormatterServices.GetUninitializedObject(typeof(TradeAccountManger));
                typeof(TradeAccountManger).GetField("accountMenupath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, path);

                manager.SaveTradeAccount("<root><item");

                Assert.Equal(saved, File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
