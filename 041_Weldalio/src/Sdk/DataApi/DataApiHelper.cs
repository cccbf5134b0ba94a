/*
 * Static entry points for the data service requests, each passing its arguments unchanged to the
 * shared DataApi instance and returning the awaited result. None of these methods adds handling of
 * its own, so null results and failures come from whatever implementation is currently assigned.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataAccess.Business;
namespace Weldalio.Sdk.DataApi
{
    public static class DataApiHelper
    {
        /// <summary>
        /// All four methods share this instance. Assigning another ITelsatixDataApi redirects every
        /// call, and assigning null makes each call fail with a NullReferenceException.
        /// </summary>
        public static ITelsatixDataApi DataApi { get; set; } = new TelsatixDataApiHelper();

        public static async Task<string> RequestTelsatixDataAsync(string requestUrl, string requestBody, string sourceId)
        {
            return await DataApiHelper.DataApi.RequestTelsatixDataAsync(requestUrl, requestBody, sourceId);
        }

        public static async Task<ResponseSpecificData> RequestTelsatixSpecificDataAsync(RequestSpecificDataModel request, string sourceId)
        {
            return await DataApiHelper.DataApi.RequestTelsatixSpecificDataAsync(request, sourceId);

        }

        public static async Task<ResponseIntervalData> RequestTelsatixIntervalDataAsync(RequestIntervalDataModel request, string sourceId)
        {
            return await DataApiHelper.DataApi.RequestTelsatixIntervalDataAsync(request, sourceId);
        }

        public static async Task<string> RequestTelsatixIntervalDataStringAsync(RequestIntervalDataModel request, string sourceId)
        {
            return await DataApiHelper.DataApi.RequestTelsatixIntervalDataStringAsync(request, sourceId);
        }

    }
}
