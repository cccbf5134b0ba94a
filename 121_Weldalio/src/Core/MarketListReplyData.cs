/*
 * Builds a list of securities for a market from a DataResponseV2, taking each code from column
 * Field_5 of the merged table, and reads the server's total from the extra fields. One constructor
 * keeps the rows as returned; another filters by exchange name in Field_61 and pages the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class MarketListReplyData : ReplyData
    {
        public List<Security> securities { get; private set; }

        public int total_count { get; private set; }

        public Market market { get; set; }

        public MarketListReplyData(DataResponseV2 data_response)
        {
            DateTime now = DateTime.Now;
            // A bad response leaves securities null, total_count 0 and no statistics recorded.
            if (!data_response.IsBad)
            {
                DataTable dt = data_response.AsMergedSingleDataTable();
                // The as cast gives null for a non-string cell, and that null is passed to
                // Security.
                this.securities = dt.Rows.Cast<DataRow>().Select(row => new Security(row["Field_5"] as string)).ToList();
                var extra_dic = data_response.GetExtraDic();
                // Without a total in the extra fields, total_count stays 0.
                if (extra_dic.ContainsKey(QuoteFields.total_count))
                {
                    total_count = extra_dic[QuoteFields.total_count].ValueAsInt32();
                }
                AddStatisticInfo(new List<DataResponseV2>() { data_response }, now);
            }
        }

        public MarketListReplyData(DataResponseV2 dataResponse, string exchangeName, int sortBegin = 0, int sortCount = 1024)
        {
            DateTime now = DateTime.Now;
            if (!dataResponse.IsBad)
            {
                DataTable dtable = dataResponse.AsMergedSingleDataTable();
                // Matches Field_61 ignoring case; the query is lazy and is enumerated again by
                // Count and by the final ToList.
                IEnumerable<Security> querySecurities = dtable.Rows.Cast<DataRow>().Where(row => row["Field_61"].ToString().Equals(exchangeName, StringComparison.OrdinalIgnoreCase)).Select(row => new Security(row["Field_5"].ToString()));
                total_count = querySecurities.Count();

                var extra_dic = dataResponse.GetExtraDic();
                if (extra_dic.ContainsKey(QuoteFields.total_count))
                {
                    // Example: sortCount 1024 and a server total of 300 cap the page at 300, while
                    // total_count still holds the filtered count.
                    sortCount = Math.Min(sortCount, extra_dic[QuoteFields.total_count].ValueAsInt32());
                }
                securities = querySecurities.Skip(sortBegin).Take(sortCount).ToList();
                AddStatisticInfo(new List<DataResponseV2>() { dataResponse }, now);
            }
        }

        /// <summary>
        /// Builds from ready data and records no statistics.
        /// </summary>
        public MarketListReplyData(List<Security> secutities, int total_count)
        {
            this.securities = secutities;
            this.total_count = total_count;
        }
    }
}
