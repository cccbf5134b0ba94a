/*
 * Builds the list of securities from a comma-separated response string; a bad response gives an
 * empty list and records no statistics.
 */
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core
{
    public class DetailIndustryReplyData:ReplyData
    {
        public List<Security> Securities
        {
            get;
            private set;
        }

        public DetailIndustryReplyData(DataResponseV2 rsp_v2)
        {
            // Taken before parsing so AddStatisticInfo can measure load time.
            DateTime start = DateTime.Now;
            if (rsp_v2.IsBad){
                Securities = new List<Security>();
                return;
            }

            LoadResponseV2(rsp_v2);
            AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, start);
        }

        private void LoadResponseV2(DataResponseV2 rsp_v2)
        {
            string str = rsp_v2.AsString();
            // Empty pieces and pieces of five characters or fewer are dropped, e.g.
            // "A,123456,,7890123" keeps only "123456" and "7890123".
            Securities = str.Split(',').Where(s => !string.IsNullOrEmpty(s) && s.Length>5).Select(it => new Security(it)).ToList();
        }
    }
}
