/*
 * Inputs of a news flash query, all plain settable properties; InfoListCount starts at 0, and the
 * other members start at null.
 */
using System;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Globalization;
using System.Net.Http;
using System.Collections.Generic;

namespace Api.Quotes.OrdersLevel
{
    class NewsFlashQuery : IQueryNewsFlashParameters
    {
        public string BusinessType { get; set; }
        public IReadOnlyCollection<string> Tabs { get; set; }
        public CultureInfo Culture { get; set; }

        public string StartNewsId { get; set; }

        public int InfoListCount { get; set; }
        public DateTimeOffset? TradeTime { get; set; }
    }
}
