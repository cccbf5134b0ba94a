/*
 * Requests Telsatix data asynchronously in two forms, specific data and interval data. Each
 * request takes a typed parameter object plus an optional request URL and header dictionary, both
 * defaulting to null. A separate interface exposes QueryIntervalData as a parameterless Task that
 * returns no result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface ITelsatixDataProvider
    {
        Task<ITelsatixSpecificDataResponse> RequestTelsatixSpecificDataAsync(
            IQueryTelsatixSpecificParameters request, string requestUrl = null, IDictionary<string, string> headerParams = null);
        Task<ITelsatixIntervalDataResponse> RequestTelsatixIntervalDataAsync(
            IQueryTelsatixIntervalParameters request, string requestUrl = null, IDictionary<string, string> headerParams = null);
    }

    public interface ITelsatixFetchDataProvider
    {
        Task QueryIntervalData();
    }
}
