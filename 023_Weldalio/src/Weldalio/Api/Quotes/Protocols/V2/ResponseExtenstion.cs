/*
 * Extension methods that read quote data from an IResponse when it is a DataResponseV2, and return
 * null or false for any other response.
 */
using System.Linq;
using Weldalio.Api.Quotes.Protocols.V2;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.V2
{
    internal static class ResponseExtenstion
    {
        /// <summary>
        /// 公用获取行情
        /// </summary>
        public static List<Dictionary<Field, object>> ToListDictionary(this IResponse response)
        {
            // The cast yields null for any response that is not a DataResponseV2, including null,
            // and the method then returns null.
            var data = response as DataResponseV2;

            if (data != null)
            {
                // The rows hold FieldValues; callers read the plain values.
                return data.AsListDictionary().Select(row => row.ToDictionary(kv => kv.Key, kv => kv.Value.value)).ToList();
            }

            return null;
        }

        public static bool IsTimeOuut(this IResponse response)
        {
            var data = response as DataResponseV2;

            if (data != null)
            {
                return data.IsTimeOutResponse;
            }
            
            // A response that is not a DataResponseV2 is never reported as timed out.
            return false;
        }

        public static Dictionary<QuoteField, FieldValue> GetExtraDic(this IResponse response)
        {
            var data = response as DataResponseV2;

            if (data != null)
            {
                return data.GetExtraDic();
            }

            return null;
        }
    }
}
