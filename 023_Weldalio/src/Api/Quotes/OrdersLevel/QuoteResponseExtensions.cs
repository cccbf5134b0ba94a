using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;

namespace Api.Quotes.OrdersLevel
{
    /// <summary>
    /// Turns V1 and V2 response types into common shapes. Any other IResponse gives null or false,
    /// so callers must handle null.
    /// </summary>
    internal static class QuoteResponseExtensions
    {
        public static List<Dictionary<Field, object>> AsFieldDictionaries(this IResponse pResponse)
        {
            if (pResponse is DataResponseV2 responseV2)
            {
                return responseV2.AsListDictionary();
            }
            else if (pResponse is DataResponseV1 responseV1)
            {
                var lists = responseV1.AsListDictionary();
                // V1 rows use a different key type; each key is cast to Field so both versions
                // return the same list type.
                var tList = lists.Select(m => m.ToDictionary(g => (Field) g.Key, g => g.Value)).ToList();
                return tList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only V2 responses can report a timeout; every other response type counts as not timed
        /// out.
        /// </summary>
        public static bool IsTimeOut(this IResponse pResponse)
        {
            if (pResponse is DataResponseV2 responseV2)
            {
                return responseV2.IsTimeOutResponse;
            }
            else
            {
                return false;
            }
        }

        public static Dictionary<QuoteField, FieldValue> GetFieldValueMap(this IResponse pResponse)
        {
            if (pResponse is DataResponseV2 responseV2)
            {
                return responseV2.GetFirstQuoteFields();
            }
            else
            {
                return null;
            }
        }
    }
}
