using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Product.B2B;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The cleared stocks' review: the query goes to the order client as its command with the query id and the two
    /// days (waiting for the order window here), and the order client's XML reply under that id becomes the rows;
    /// a reply that is no XML is dropped.
    /// </summary>
    [Collection("trader_instance")]
    public class B2BClearanceStockReviewTests
    {
        [Fact]
        public async Task AQueryGoesToTheOrderClientAndItsReplyBecomesTheRows()
        {
            var (session, commands) = (trader_instance.instance, trade_commands.instance);
            try
            {
                trader_instance.instance = new TradeInstanceB2B();
                trade_commands.instance = new TradeCommandsB2B();

                var query = ClearanceStockReview.QueryAsync(new DateTime(2026, 11, 2), new DateTime(2026, 12, 15));

                var sent = trader_instance.instance.m_list_xiadan_queue.ToArray().Single();
                Assert.Equal(TradeCommandsB2B.ClearanceStockReviewCommand, sent.str_cmd);
                var request = XElement.Parse(sent.str_XMLData);
                Assert.Equal(("20261102", "20261215"), (request.Element("begin_date").Value, request.Element("end_date").Value));
                var id = request.Element("local").Element("query_id").Value;

                XDRequestManager.Instance.Receive("no xml");
                XDRequestManager.Instance.Receive("<reply><local><query_id>" + id + "</query_id></local><data>"
                    + "<item><code>600000</code><name>浦发银行</name></item><item><code>000001</code><profit>12.5</profit></item></data></reply>");
                DataTable rows = await query;

                Assert.Equal(new[] { "code", "name", "profit" }, rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(2, rows.Rows.Count);
                Assert.Equal(("000001", "12.5"), ((string)rows.Rows[1]["code"], (string)rows.Rows[1]["profit"]));
            }
            finally
            {
                (trader_instance.instance, trade_commands.instance) = (session, commands);
            }
        }
    }
}
