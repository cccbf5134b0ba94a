/*
 * Wraps one DataResponseV2 as a list of field-to-value rows and records its statistics, passing a
 * timestamp taken before parsing.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class Level2OrderData : ReplyData
    {
        public List<Dictionary<Field, FieldValue>> data { get; private set; }

        public Level2OrderData(DataResponseV2 rsp_v2)
        {
            DateTime now = DateTime.Now;
            LoadResponseV2(rsp_v2);
            AddStatisticInfo(new List<DataResponseV2>() { rsp_v2 }, now);
        }

        void LoadResponseV2(DataResponseV2 data_response_v2)
        {
            data = data_response_v2.GetListDictionary();
        }
    }
}
