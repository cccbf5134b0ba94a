/*
 * Declares async asset queries: keyword search for asset ids, then realtime or historical field
 * values for one id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cosmos.FriendlyAccessor
{
    public interface IFriendlyData
    {
        Task<IList<string>> FuzzySearchAssetIdsAsync(string keywords);
        Task<IDictionary<FieldId, object>> QueryAssetRealtimeDataAsync(string assetId, IList<FieldId> fieldIds);
        /// <summary>
        /// Keyed by timestamp, each entry a field-to-value map.
        /// </summary>
        Task<IDictionary<DateTimeOffset, IDictionary<FieldId, object>>> QueryAssetHistoricalDataAsync(string assetId, IList<FieldId> fieldIds, Period period);
    }
}
