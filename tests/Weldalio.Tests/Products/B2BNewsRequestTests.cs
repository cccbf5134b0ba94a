using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Product.B2B;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The B2B product's news requests give each item the broker's page link of its kind; items
    /// with no id cannot be linked and are dropped.
    /// </summary>
    public class B2BNewsRequestTests
    {
        private class ListNewsRequestB2B : NewsRequestB2B
        {
            public override Task<InfoReplyData> RequestSecurityInfoNews(InfoType info_field, Security security) =>
                Task.FromResult(new InfoReplyData(new List<InfoReplyDataItem>
                {
                    new InfoReplyDataItem { id = "7", title = "a", url = "old" },
                    new InfoReplyDataItem { id = "", title = "b" },
                    new InfoReplyDataItem { id = "9", title = "c" },
                }));
        }

        [Fact]
        public async Task ItemsGetTheLinkOfTheirKindAndItemsWithoutAnIdAreDropped()
        {
            var request = new ListNewsRequestB2B();
            var notices = await request.RequestNews(InfoType.announcement, null, NewsRequestType.More, "");
            Assert.Equal(new[] { ("a", "https://news.broker.example/broker/v2/notice/7/"), ("c", "https://news.broker.example/broker/v2/notice/9/") },
                notices.listData.Select(i => (i.Title, i.Url)));
            var news = await request.RequestNews(InfoType.stock_info, null, NewsRequestType.More, "");
            Assert.Equal("https://news.broker.example/broker/v2/detail/q7/", news.listData[0].Url);

            var reports = await request.RequestReport(null, NewsRequestType.ReportData, "");
            Assert.Equal(new[] { "https://news.broker.example/broker/v2/report/7/", "https://news.broker.example/broker/v2/report/9/" },
                reports.listData.Select(i => i.Url));
        }
    }
}
