/*
 * Merges several V3 responses into one map from security to field values. Bad responses are
 * skipped, and a full code is added to any row that lacks one.
 */
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Core
{
    /// <summary>
    /// 实时推送数据
    /// </summary>
    public class RealtimeReplyDataV3 : ReplyData
    {
        /// <summary>
        /// The data property below uses new, so code that reads data through a ReplyData reference
        /// gets the base member, not this dictionary.
        /// </summary>
        private readonly Dictionary<Security, Dictionary<Field, object>> _data = new();

        /// <summary>
        /// 未被应答的字段
        /// </summary>
        public List<Field> notReplyedFields = new();

        /// <summary>
        /// v3
        /// </summary>
        /// <param name="data_response_v2"></param>
        public RealtimeReplyDataV3(IEnumerable<DataResponseV3> data_response_v2)
        {
            foreach (var i in data_response_v2)
            {
                // Bad responses contribute nothing; an empty or all-bad sequence leaves data
                // empty.
                if (!i.IsBad)
                {
                    ParseBinaryPack(i);
                }
            }
        }

        private void ParseBinaryPack(DataResponseV3 qr)
        {
            var securityDic = qr.AsSecurityDic();
            foreach (var pair in securityDic)
            {
                // A security present in several responses keeps only the row from the last
                // response processed.
                data[pair.Key] = pair.Value;
                if (!pair.Value.ContainsKey(QuoteFields.full_code))
                {
                    // The row dictionary was stored before this write, so the added full code is
                    // visible through data as well.
                    pair.Value[QuoteFields.full_code] = pair.Key; //持续为其添加全码
                }
            }
        }

        /// <summary>
        ///     证券ID，数据字典
        /// </summary>
        public new Dictionary<Security, Dictionary<Field, object>> data => _data;
    }
}
