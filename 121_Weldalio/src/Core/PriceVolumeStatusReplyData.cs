/*
 * Holds price-volume status rows as field-to-value dictionaries, either parsed from a
 * DataResponseV2 with statistics recorded against a timestamp taken first, or supplied ready-made
 * with no statistics.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class PriceVolumeStatusReplyData : ReplyData
    {
        public List<Dictionary<Field, FieldValue>> data { get; private set; }

        /// <param name="data_response"></param>
        public PriceVolumeStatusReplyData(DataResponseV2 data_response)
        {
            DateTime now = DateTime.Now;

            List<Dictionary<Field, FieldValue>> ApiData = data_response.GetDataSetToDictionaryList();
            this.data = ApiData;

            AddStatisticInfo(new List<DataResponseV2>() { data_response }, now);
        }

        public PriceVolumeStatusReplyData(List<Dictionary<Field, FieldValue>> data)
        {
            this.data = data;
        }
    }
}
