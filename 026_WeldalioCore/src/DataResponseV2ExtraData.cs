using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public static class DataResponseV2ExtraData
    {
        /// <summary>
        /// The reply's data that belongs to no security (e.g. the extended field Extr that pushes
        /// carry their time in): the fields of every row without a full_code.
        /// </summary>
        public static Dictionary<QuoteField, FieldValue> GetExtraData(this DataResponseV2 response)
        {
            var extra = new Dictionary<QuoteField, FieldValue>();
            foreach (var row in response.GetListDictionary())
            {
                if (row.Keys.Any(key => key is QuoteField field && field.FieldID == QuoteFields.full_code.FieldID))
                    continue;
                foreach (var pair in row)
                {
                    if (pair.Key is QuoteField field)
                        extra[field] = pair.Value;
                }
            }
            return extra;
        }
    }
}
