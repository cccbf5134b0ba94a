using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Provider.NewsFlash
{
    /// <summary>
    /// One news flash of the market-change reply. StockList is the reply's comma-separated
    /// "market.code:name" entries; the provider parses them into Securities.
    /// </summary>
    internal class NewsFlashItem : INewsFlashInfo
    {
        public string Id { get; set; }
        public string Titile { get; set; }
        public int NewsWeight { get; set; }
        public string Content { get; set; }
        public string Url { get; set; }
        public DateTimeOffset Time { get; set; }
        public string StockList { get; set; }
        public List<Security> Securities { get; set; }

        public IReadOnlyList<SecurityInfo> SecurityInfoList =>
            Securities?.Select(security => new SecurityInfo { Security = security }).ToList();
    }

    /// <summary>The market-change reply: its news flashes.</summary>
    internal class NewsFlashInfo
    {
        public List<NewsFlashItem> Result { get; set; }
    }

    internal class NewsFlashResponse : IQueryNewsFlashResponse
    {
        public BussinessResponseCode ErrorCode { get; set; }
        public string ErrorMsg { get; set; } = string.Empty;
        public IReadOnlyList<INewsFlashInfo> Infos { get; set; }
    }
}
