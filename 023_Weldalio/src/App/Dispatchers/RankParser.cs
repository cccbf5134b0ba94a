using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces.Response;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Interface.Reponse;
using System.Linq;
using Snapshots;

namespace App.Dispatchers
{
    internal class RankParser : IRankParser
    {
        /// <summary>
        /// Only a SecurityResponse is read; any other response, or a bad inner response, leaves
        /// data untouched. (V1 replies do not arrive: 121's DataCenter, the one built, has no V1
        /// sessions.)
        /// </summary>
        public void Parse(IResponse response, IRankReplyData data)
        {
            if (response is SecurityResponse mr)
            {
                if (mr.GetInnerResponse() is DataResponseV2 resp && !resp.IsBad)
                {
                    // Rows are appended to Data only when the caller has already created it; a
                    // null Data is skipped, not created.
                    var ary = resp.AsListDictionary();
                    if (((ITimeTableReplyData)data).Data != null)
                    {
                        foreach (var d in ary)
                        {
                            ((ITimeTableReplyData)data).Data.Add(d.ToDictionary(aa => (QuoteField)aa.Key, aa => aa.Value.value));
                        }
                    }
                    // The extra fields from the first quote overwrite same-key entries in DataEx;
                    // only V2 replies carry them.
                    Dictionary<QuoteField, FieldValue> dict = resp.GetExtraDic();
                    if (dict != null)
                    {
                        foreach (KeyValuePair<QuoteField, FieldValue> pair in dict)
                        {
                            ((ITimeTableReplyData)data).DataEx[pair.Key] = pair.Value;
                        }
                    }
                }
            }
        }
    }
}
