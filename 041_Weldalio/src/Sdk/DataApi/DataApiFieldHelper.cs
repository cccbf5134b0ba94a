/*
 * Fetches values of chosen data-API indexes for one security and returns them keyed by field. The
 * request names the security in a stock_code filter and adds one index per field, then goes out
 * under the given source id. With no response, or when the security is missing from it, each
 * requested field maps to null. A null or bad security, or an empty field list, gives an empty
 * dictionary.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Sdk.DataApi
{
    public static class DataApiFieldHelper
    {
        public static async Task<Dictionary<Field, object>> RequestDataApiFields(Security security, IEnumerable<DataApiField> fields, string sourceId)
        {
            if (Security.IsNullOrBad(security) || fields.Any() is false)
            {
                return new Dictionary<Field, Object>();
            }

            var req = new RequestSpecificDataModel();
            req.CodeSelectors = new SpecificCodeSelectors
            {
                Include = new List<SpecificCodeFilter>{new SpecificCodeFilter{
                                     Type="stock_code",
                                     Values = new List<string>{$"{security.Market.OldIdOrNewMarket}:{security.Code}"},
                                 }}
            };

            req.Indexes = new List<SpecificIndexes>();

            foreach (var item in fields)
            {
                req.Indexes.Add(new SpecificIndexes { IndexId = item.IndexId });
            }

            var response = await DataApiHelper.RequestTelsatixSpecificDataAsync(req, sourceId);
            if (response != null && response.ToFieldDictionary(fields).TryGetValue(security, out var dict))
            {
                return dict;
            }
            else
            {
                var default_dict = new Dictionary<Field, object>();
                foreach (var item in fields)
                {
                    // Every requested field keeps a key, so callers can index any of them without
                    // checking first.
                    default_dict[item] = null;
                }
                return default_dict;
            }
        }
    }
}
