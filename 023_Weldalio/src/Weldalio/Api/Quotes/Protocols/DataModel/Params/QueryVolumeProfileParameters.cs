using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

/// <summary>
/// Every property starts at its default, so strings are null and numbers are zero; nothing is
/// checked here.
/// </summary>
internal class QueryVolumeProfileParameters : IQueryVolumeProfileParameters
{
    /// <summary>
    /// 证券
    /// </summary>
    public Security Security { get; set; }

    /// <summary>
    /// 周期
    /// </summary>
    public string TradePeriod { get; set; }

    /// <summary>
    /// 交易日期
    /// </summary>
    public string TradeDate { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public int Count { get; set; }

    public int Combine { get; set; }
}
