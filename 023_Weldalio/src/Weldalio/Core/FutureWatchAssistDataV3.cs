/*
 * Merges the non-bad V3 responses into one map, keyed first by an outer string key, then by
 * security, then by field. Responses are applied in sequence, so a later response with the same
 * outer key replaces the earlier one's whole security map.
 */
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Core
{
    public class FutureWatchAssistDataV3 : ReplyData
    {
        public Dictionary<string, Dictionary<Security, Dictionary<Field, object>>> data { get; } = new Dictionary<string, Dictionary<Security, Dictionary<Field, object>>>();

        public FutureWatchAssistDataV3(IEnumerable<DataResponseV3> dataResponseV3)
        {
            foreach (var response in dataResponseV3)
            {
                if (!response.IsBad)
                {
                    LoadResponseV3(response);
                }
            }
        }

        private void LoadResponseV3(DataResponseV3 dataResponseV3)
        {
            foreach (var kv in dataResponseV3.AsNestSecurityDic(QuoteFields.TimeStamp))
            {
                data[kv.Key] = kv.Value;
                //修复ETF现货 碰撞后 GetBasics 响应中的 拷贝问题
                foreach (var pair in kv.Value)
                {
                    // Where a record carries full_code, it is reset to the Security key the record
                    // is stored under. Each record then names its own security, even if another
                    // security's record was copied into it.
                    if (pair.Value.ContainsKey(QuoteFields.full_code))
                    {
                        pair.Value[QuoteFields.full_code] = pair.Key;
                    }
                }
            }
        }
    }
}
