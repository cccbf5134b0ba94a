/*
 * Holds an auction reply as one merged DataTable, optionally with the full code taken from the
 * response's extra dictionary. Callers can later replace the table or merge more rows into it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class AuctionReplyData : ReplyData
    {
        public AuctionReplyData(DataResponseV2 data_response)
        {
            DateTime s = DateTime.Now;

            Table      = data_response.AsMergedSingleDataTable();
            var dic_ex = data_response.GetExtraDic();
            // data_ex is created only when the full code is present; otherwise it stays null in
            // this constructor, unlike the parameterless one, which makes it empty.
            if (dic_ex.ContainsKey(QuoteFields.full_code))
            {
                data_ex = new Dictionary<Field, FieldValue>();
                data_ex[QuoteFields.full_code] = dic_ex[QuoteFields.full_code];
            }

            AddStatisticInfo(new List<DataResponseV2>() { data_response }, s);
        }

        public AuctionReplyData()
        {
            Table   = null;
            data_ex = new Dictionary<Field, FieldValue>();
        }


        public DataTable? Table { get; internal set; }

        public Dictionary<Field, FieldValue>? data_ex { get; set; }

        public void ReplaceDataTable(DataTable table) => Table = table;

        public void MergeDataTable(DataResponseV2 newResponse)
        {
            var newTable = newResponse.AsMergedSingleDataTable();
            Table.Merge(newTable);
        }

        public void MergeDataTable(DataTable newTable) => Table.Merge(newTable);
    }
}
