/*
 * Collects per-security field maps from V3 responses whose IsBad is false, then records parse
 * times. Unlike RealtimeReplyData, the map each response returns is stored as it is rather than
 * merged, so a later response for the same security replaces the earlier map whole.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class RealtimeReplyDataV3:ReplyData
    {
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new Dictionary<Security, Dictionary<Field, object>>();
        public List<Field> notReplyedFields = new();
        public RealtimeReplyDataV3(IEnumerable<Core.Protocols.DataResponseV3> data_response_v3)
        {
            DateTime startTime = DateTime.Now;
            foreach (var response in data_response_v3)
            {
                if (response.IsBad == false)
                    LoadResponseV3(response);
            }

            AddStatisticInfo(data_response_v3, startTime);
        }


        private void LoadResponseV3(Core.Protocols.DataResponseV3 data_response_v2)
        {
            foreach (var de in data_response_v2.AsSecurityDic())
            {
                // The response's own dictionary object is stored, so the full_code added below is
                // written into that same object.
                data[de.Key] = de.Value;
                if (de.Value.ContainsKey(QuoteFields.full_code) == false)
                {
                    de.Value[QuoteFields.full_code] = de.Key;
                }
            }
        }
    }
}
