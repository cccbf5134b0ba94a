/*
 * Builds a list of securities and a total count from a data response. Each row of the merged table
 * gives a Security from its Field_5 text, and total_count comes from the extra dictionary when
 * that key is present.
 */
using System.Data;
using System.Linq;

namespace Weldalio.Core
{
    public class MarketListReplyData : ReplyData
    {
        public System.Collections.Generic.List<Security> securities { get; private set; }
        public int total_count { get; private set; }

        public MarketListReplyData(Protocols.DataResponseV2 data_response) {
            // For a bad response, securities stays null and total_count stays 0.
            if(data_response.IsBad)
                return;
            
            var dt = data_response.AsMergedSingleDataTable();
            this.securities = dt.Rows.Cast<DataRow>().Select(row => new Security(row["Field_5"] as string)).ToList();
            var data_ex = data_response.GetExtraDic ();
            if (data_ex.ContainsKey(QuoteFields.total_count))
            {
                this.total_count = data_ex[QuoteFields.total_count].ValueAsInt32();
            }
        }

        public MarketListReplyData(System.Collections.Generic.List<Security> secutities, int total_count)
        {
            securities = secutities;
            this.total_count = total_count;
        }
    }
}
