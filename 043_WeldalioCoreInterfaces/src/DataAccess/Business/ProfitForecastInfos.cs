/*
 * Profit forecast query adds an index, sent as "index", to the code and market; its reply adds a
 * data list to the finance reply.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IProfitForecastParameters : IFinanceDataParameters
    {
        [JsonPropertyName("index")]
        string Index { get; set; }
    }

    public interface IProfitForecastResponse : IFinanceDataResponse, IBusinessResponse
    {
        List<ProfitForecastData> Data { get; set; }
    }

}
