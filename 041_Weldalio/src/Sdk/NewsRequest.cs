using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The news and information requests on the data centre's information service (used by
    /// <see cref="NewsCenter"/>, the B2B product's <c>NewsRequestB2B</c>, which gives the
    /// items their page links, the news box, the report widget and the futures news widget).
    /// A security's list of one kind comes whole from the server; it is handed out in pages of
    /// <see cref="PageSize"/> items, and a page's offset is the number of items the caller then
    /// holds.
    /// </summary>
    public class NewsRequest : INewsRequestInterface
    {
        /// <summary>Items a page holds (no caller gives a page size).</summary>
        public const int PageSize = 20;

        /// <summary>The information list of one kind for a security; an empty reply when the request fails.</summary>
        public virtual async Task<InfoReplyData> RequestSecurityInfoNews(InfoType info_field, Security security)
        {
            DataResponseV2 response = await NewProtocol.DataCenter.RequestSecurityInfoListV2(security, info_field);
            return new InfoReplyData(response);
        }

        /// <summary>The news of a kind that is read from its own feed (the data centre's other routes, RSS).</summary>
        public virtual async Task<InfoReplyData> RequestOtherInfoRoutesNews(InfoType info_field)
        {
            if (!DataCenterExtension.OtherInfoRoutes.TryGetValue(info_field, out string url))
                return new InfoReplyData((string)null);
            string rss = await Globals.HttpGetStringAsync(url);
            return new InfoReplyData(rss);
        }

        /// <summary>The share-transfer system's news, read from its own feed (the futures news box's 股转 kind).</summary>
        public virtual Task<InfoReplyData> RequestGuZhuanNews()
        {
            return RequestOtherInfoRoutesNews(InfoType.guzhuan_news);
        }

        /// <summary>
        /// The commodity-index news, read from its kind's own feed: an empty reply while the routes
        /// name none for it.
        /// </summary>
        public virtual Task<InfoReplyData> RequestCommodityIndexNews()
        {
            return RequestOtherInfoRoutesNews(InfoType.commodityindex);
        }

        /// <summary>The tape-reading commentary published after the latest one the caller holds.</summary>
        public virtual async Task<InfoReplyData> RequestJalsavanTapeReadingNews(Security security, DateTime jiepan_lasetest_date_time)
        {
            DataResponseV2 response = await NewProtocol.DataCenter.RequestSecurityInfoListV2(security, InfoType.jalsavan_tape_reading, jiepan_lasetest_date_time);
            return new InfoReplyData(response);
        }

        public virtual async Task<NewsReplyData> RequestNews(InfoType info_field, Security security, NewsRequestType newsRequestType, string reqOffset = "")
        {
            InfoReplyData info = await RequestSecurityInfoNews(info_field, security);
            List<NewInfoReplyDataItem> items = ToItems<NewInfoReplyDataItem>(info, info_field);
            var reply = new NewsReplyData();
            reply.listData = TakePage(items, newsRequestType, reqOffset, out string offset);
            reply.offset = offset;
            return reply;
        }

        public virtual async Task<NewsResearchReportReplyData> RequestReport(Security security, NewsRequestType newsRequestType, string reqOffset)
        {
            InfoReplyData info = await RequestSecurityInfoNews(InfoType.stock_research_report, security);
            List<ResearchReportDataItem> items = ToItems<ResearchReportDataItem>(info, InfoType.stock_research_report);
            var reply = new NewsResearchReportReplyData();
            reply.listData = TakePage(items, newsRequestType, reqOffset, out string offset);
            reply.offset = offset;
            return reply;
        }

        /// <summary>
        /// The kind's name that the products key their page links on: notices 公告,
        /// research reports 研报, every other kind 资讯.
        /// </summary>
        protected static string GetItemType(InfoType info_field)
        {
            switch (info_field)
            {
                case InfoType.announcement:
                    return "公告";
                case InfoType.stock_research_report:
                case InfoType.industry_research_report:
                    return "研报";
                default:
                    return "资讯";
            }
        }

        /// <summary>The list's records as the lists' items, each with the kind's name.</summary>
        private static List<T> ToItems<T>(InfoReplyData info, InfoType info_field) where T : NewInfoReplyDataItem, new()
        {
            string type = GetItemType(info_field);
            return info.data.Select(d => new T
            {
                ItemId = d.id,
                Title = d.title,
                Time = d.time.ToString("yyyy-MM-dd HH:mm"),
                Url = d.url,
                AbstractInfo = d.summary,
                Type = type,
            }).ToList();
        }

        /// <summary>
        /// A page turn (or a report page with an offset) gives the page after the items held; a
        /// timer refresh (Earliest) gives again as many items as are held, newest first; any other
        /// request the first page. The offset is the count held after this page, empty when the
        /// page is empty.
        /// </summary>
        private static List<T> TakePage<T>(List<T> items, NewsRequestType newsRequestType, string reqOffset, out string offset)
        {
            int.TryParse(reqOffset, out int held);
            held = Math.Max(0, held);
            List<T> page;
            switch (newsRequestType)
            {
                case NewsRequestType.PageTurn:
                case NewsRequestType.ReportData when !string.IsNullOrEmpty(reqOffset):
                    page = items.Skip(held).Take(PageSize).ToList();
                    offset = page.Count == 0 ? string.Empty : (held + page.Count).ToString();
                    break;
                case NewsRequestType.Earliest when held > 0:
                    page = items.Take(held).ToList();
                    offset = page.Count == 0 ? string.Empty : page.Count.ToString();
                    break;
                default:
                    page = items.Take(PageSize).ToList();
                    offset = page.Count == 0 ? string.Empty : page.Count.ToString();
                    break;
            }
            return page;
        }
    }
}
