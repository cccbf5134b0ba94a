/*
 * Holds a volume profile query: the security, trade class and integer trade date, plus the sort
 * field, direction, count and begin offset as plain values.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Params;

internal class QueryVolumeProfileParameters : IQueryVolumeProfileParameters
{
    public Security Security { get; set; }
    public string TradeClass { get; set; }
    public int TradeDate { get; set; }
    public string SortField { get; set; }
    public string SortDirect { get; set; }
    public int SortCount { get; set; }
    public int SortBegin { get; set; }
}
