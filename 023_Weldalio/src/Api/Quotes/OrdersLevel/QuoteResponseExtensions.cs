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
    /// Turns V2 responses into common shapes. Any other IResponse gives null or false, so callers
    /// must handle null. (V1 replies do not arrive: 121's DataCenter, the one built, has no V1
    /// sessions.)
    /// </summary>
    internal static class QuoteResponseExtensions
    {
        public static List<Dictionary<Field, object>> AsFieldDictionaries(this IResponse pResponse)
        {
            if (pResponse is DataResponseV2 responseV2)
            {
                // The rows hold FieldValues; their values are returned.
                return responseV2.AsListDictionary().Select(m => m.ToDictionary(g => g.Key, g => (object)g.Value.value)).ToList();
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
                return responseV2.GetExtraDic();
            }
            else
            {
                return null;
            }
        }
    }
}
