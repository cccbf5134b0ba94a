/*
 * Post-processes news and research-report replies from the base request. After the base call
 * returns, it drops the items it cannot link, writes a detail URL into each kept item and replaces
 * the reply's list with the kept items. A null reply or an empty list is passed back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;

namespace Product.B2B
{
    public class NewsRequestB2B : NewsRequest
    {

        /// <summary>
        /// Keys are matched against each news item's Type and the item id fills {0}; an item whose
        /// type is not a key, or that has no id, is left out of the reply.
        /// </summary>
        public Dictionary<string, string> Urls = new Dictionary<string, string>
        {
            {"资讯", "https://news.broker.example/broker/v2/detail/q{0}/"},
            {"公告", "https://news.broker.example/broker/v2/notice/{0}/"},
            {"研报", "https://news.broker.example/broker/v2/report/{0}/"},
        };

        public override async Task<NewsReplyData> RequestNews(InfoType info_field, Security security, NewsRequestType newsRequestType, string reqOffset)
        {
            var result = await base.RequestNews(info_field, security, newsRequestType, reqOffset);
            if (result == null || !result.listData.Any()) return result;
            var saveDatas = new List<NewInfoReplyDataItem>();
            foreach (var rd in result.listData)
            {
                if (!Urls.TryGetValue(rd.Type, out var format)) continue;
                if (string.IsNullOrEmpty(rd.ItemId)) continue;
                // The URL is written onto the item object itself, so the base reply's items are
                // changed as well as filtered.
                rd.Url = string.Format(format, rd.ItemId);
                saveDatas.Add(rd);
            }

            result.listData = saveDatas;
            return result;
        }

        public override async Task<NewsResearchReportReplyData> RequestReport(Security security, NewsRequestType newsRequestType, string reqOffset)
        {
            var result = await base.RequestReport(security, newsRequestType, reqOffset);
            if (result == null || !result.listData.Any()) return result;
            var saveDatas = new List<ResearchReportDataItem>();
            foreach (var rd in result.listData)
            {               
                // Reports need only a non-empty id, and every kept report gets the same report URL
                // pattern whatever its type.
                if (string.IsNullOrEmpty(rd.ItemId)) continue;
                rd.Url = $"https://news.broker.example/broker/v2/report/{rd.ItemId}/";
                saveDatas.Add(rd);
            }

            result.listData = saveDatas;
            return result;
        }
    }
}
