using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>A security's news list is handed to the news box page by page, and the quick commands are found.</summary>
    public class NewsRequestTests
    {
        private class FeedNewsRequest : NewsRequest
        {
            public override Task<InfoReplyData> RequestSecurityInfoNews(InfoType info_field, Security security)
            {
                var rss = new StringBuilder("<rss><channel>");
                for (int i = 0; i < 25; i++)
                    rss.Append($"<item><pubDate>2026-03-0{1 + i % 9} 09:30:00</pubDate><title>t{i}</title><clientlink>u{i}</clientlink><description>s{i}</description></item>");
                rss.Append("</channel></rss>");
                return Task.FromResult(new InfoReplyData(rss.ToString()));
            }
        }

        [Fact]
        public async Task NewsIsPagedUntilTheListEndsAndATimerRefreshKeepsWhatIsHeld()
        {
            var request = new FeedNewsRequest();
            var first = await request.RequestNews(InfoType.announcement, null, NewsRequestType.More, "");
            Assert.Equal(20, first.listData.Count);
            Assert.Equal("20", first.offset);
            Assert.Equal(("t0", "u0", "s0", "公告", "2026-03-01 09:30"),
                (first.listData[0].Title, first.listData[0].Url, first.listData[0].AbstractInfo, first.listData[0].Type, first.listData[0].Time));

            var next = await request.RequestNews(InfoType.announcement, null, NewsRequestType.More, first.offset);
            Assert.Equal(new[] { "t20", "t21", "t22", "t23", "t24" }, next.listData.Select(i => i.Title));
            Assert.Equal("25", next.offset);
            var end = await request.RequestNews(InfoType.announcement, null, NewsRequestType.More, next.offset);
            Assert.Empty(end.listData);
            Assert.Equal("", end.offset);

            var refreshed = await request.RequestNews(InfoType.stock_info, null, NewsRequestType.Earliest, "25");
            Assert.Equal(25, refreshed.listData.Count);
            Assert.Equal("资讯", refreshed.listData[0].Type);

            var reports = await request.RequestReport(null, NewsRequestType.ReportData, "");
            Assert.Equal(("研报", "20"), (reports.listData[0].Type, reports.offset));
        }

        [Fact]
        public void QuickCommandsAreFoundByInitialsAndByTheirKeys()
        {
            var provider = new local_function_command_provider();
            // typed initials: the first letter of each character's reading
            string Initials(string name) => string.Concat(name.Select(c => NPinyin.Pinyin.GetPinyin(c, false)[0]));
            var stockPicks = provider.get_Iwencai_command(Initials("选股")).Select(c => c._name).ToList();
            Assert.Contains("智能选股", stockPicks);
            Assert.Contains("问财选股", stockPicks);
            var f10 = provider.get_Iwencai_command("f10").Single(c => c._name == "个股资料");
            Assert.Equal(("stock_infomation", IwencaiCommandType.command), (f10._params["CommandId"], f10._datatype));
            Assert.Equal("自选股", provider.get_Iwencai_command(Initials("自选股"))[0]._name);

            // the order is the same whichever side a command is on: an exact name first, then
            // shorter initials
            var order = new IwencaiCommandComparer("XG");
            IwencaiCommand C(string name) => new IwencaiCommand { _name = name };
            Assert.Equal(0, order.Compare(C("XG"), C("XG")));
            Assert.Equal(1, order.Compare(C("XGS"), C("XG")));
            Assert.Equal(1, order.Compare(C("XGSA"), C("XGS")));
        }
    }
}
