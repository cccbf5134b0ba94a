/*
 * Turns a fuzzy-search response into a list of securities by reading one code string from each row
 * of the merged data table. SelfStockStamp.getCompleteCode builds one of these from DataCenter's
 * reply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class SearchLikeSecurityReplyData : ReplyData
    {
        public List<Security> securities { get; private set; }

        public SearchLikeSecurityReplyData(Core.Protocols.DataResponseV2 data_response)
        {
            DateTime startTime = DateTime.Now;
            DataTable dataTable = data_response.AsMergedSingleDataTable();
            List<Security> securities = new List<Security>();
            foreach (DataRow row in dataTable.Rows)
            {
                // The cell is read with as string, so a non-string or DBNull cell passes null to
                // the Security constructor.
                securities.Add(new Security(row["Field_5"] as string));
            }
            this.securities = securities;

            AddStatisticInfo(new List<DataResponseV2> { data_response }, startTime);
        }

        /// <summary>
        /// Wraps an existing list without parsing or timing.
        /// </summary>
        public SearchLikeSecurityReplyData(List<Security> securities)
        {
            this.securities = securities;
        }
    }
}
