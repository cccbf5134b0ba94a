/*
 * Builds a sorted page of securities and a total from one or more responses. When the sort field
 * is an IwencaiField, the work goes to WencaiRealtimeReplyData; otherwise LoadResponseV2 reads
 * Field_5 from each row and the total from the extra dictionary. Bad or empty responses give an
 * empty list with a total of 0.
 */
using System.Data;
using System.Linq;

namespace Weldalio.Core
{
    public class SortedCollectionReplyData : ReplyData
    {
        public SortedCollectionReplyData(Protocols.DataResponseV2 rsp_v2)
        {
            if (rsp_v2.IsBad)
            {
                securities = new System.Collections.Generic.List<Security>();
                total = 0;
                return;
            }
            LoadResponseV2(rsp_v2);
        }

        public SortedCollectionReplyData(System.Collections.Generic.IEnumerable<Protocols.DataResponseV2> rsp_v2s, SortArgs sort_args)
        {
            if (sort_args.sort_by is IwencaiField)
            {
                var iwencai_reply = new WencaiRealtimeReplyData(rsp_v2s);
                var t = iwencai_reply.sort(sort_args);
                securities = t.securities;
                total = t.total;
            }
            else
            {
                // Only the first response is used here, and First throws on an empty sequence.
                var rsp_v2 = rsp_v2s.First();
                if (rsp_v2.IsBad)
                {
                    securities = new System.Collections.Generic.List<Security>();
                    total = 0;
                    return;
                }

                LoadResponseV2(rsp_v2);
            }
        }

        public SortedCollectionReplyData(Protocols.DataResponseV2 rsp_v2s, SortArgs sort_args)
        {
            if (sort_args.sort_by is IwencaiField)
            {
                // Securities that report IsBad are dropped, and total is set to -1 because no
                // count is read on this path.
                var t = new WencaiRealtimeReplyData(rsp_v2s).securities.Where(it => !it.IsBad).ToList();
                securities = t;
                total = -1;
            }
            else
            {
                if (rsp_v2s.IsBad)
                {
                    securities = new System.Collections.Generic.List<Security>();
                    total = 0;
                    return;
                }

                LoadResponseV2(rsp_v2s);
            }
        }

        public SortedCollectionReplyData(System.Collections.Generic.List<Security> securities, int total)
        {
            this.securities = securities;
            this.total = total;
        }

        private void LoadResponseV2(Protocols.DataResponseV2 rsp_v2)
        {
            System.Data.DataTable dt = rsp_v2.AsMergedSingleDataTable();
            // A null or rowless table counts the same as a bad response.
            if (dt == null || dt.Rows.Count == 0)
            {
                this.securities = new System.Collections.Generic.List<Security>();
                this.total = 0;
                return;
            }
            this.securities = dt.Rows.Cast<DataRow>().Select(row => new Security(row["Field_5"] as string)).ToList();

            var data_ex = rsp_v2.GetExtraDic();
            // Without a total_count entry, total keeps its default of 0.
            if (data_ex.ContainsKey(QuoteFields.total_count))
            {
                this.total = data_ex[QuoteFields.total_count].ValueAsInt32();
            }
        }

        public System.Collections.Generic.List<Security> securities { get; private set; }
        public int total { get; set; }
    }
}
