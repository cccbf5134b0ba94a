/*
 * Holds a trade-calendar query entirely as strings: a date, plus counts of days after and before
 * it, with domain and market code defaulted.
 */
using System;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;
internal class QueryTradeDateParameters : IQueryTradeDateParameters
{
    /// <summary>
    /// 交易日
    /// </summary>
    public string TradeDate { get; set; }
    /// <summary>域名，cn为中国</summary>
    public string Domain { get; set; } = "cn";

    /// <summary>交易所代码</summary>
    public string MarketCode { get; set; } = "212001";

    /// <summary>递增天数</summary>
    public string Next { get; set; } = "10";

    /// <summary>递减天数</summary>
    public string Prev { get; set; } = "10";

    public QueryTradeDateParameters(DateTime tradeDate, long next = 10, long prev = 10)
    {
        // Eight-digit year-month-day text with no separators; the time of day is dropped.
        TradeDate = tradeDate.ToString("yyyyMMdd");
        // Counts are stored as decimal text, so next = 10 becomes "10", matching the string
        // defaults.
        Next = next.ToString();
        Prev = prev.ToString();
    }
}
