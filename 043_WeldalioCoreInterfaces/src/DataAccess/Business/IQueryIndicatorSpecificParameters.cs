/*
 * Indicator query body whose four parts go to JSON as symbol, indicator, sort and page, built from
 * the V4 realtime protocol's item types.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryIndicatorSpecificParameters
    {
        [JsonPropertyName("symbol")]
        List<SymbolItem> Symbol { get; set; }
        [JsonPropertyName("indicator")]
        List<IndicatorItem> Indicator { get; set; }
        [JsonPropertyName("sort")]
        List<SortItem> Sort { get; set; }
        [JsonPropertyName("page")]
        PageInfo Page { get; set; }
    }
}
