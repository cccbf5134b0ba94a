/*
 * Builds a sorted list of securities, plus a total, from one or more quote responses, and picks a
 * parse path by the sort field in SortArgs. Iwencai fields are handed to WencaiRealtimeReplyData.
 * The industry field is read as comma-separated text lines. Any other field goes through
 * LoadResponseV2, which reads codes from the merged data table and the total from the extra
 * dictionary. A bad response yields an empty list with total 0, and total is -1 where the path has
 * no count to report.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using Weldalio.Core.Protocols;
using Weldalio.Core.Data;



namespace Weldalio.Core
{
	public class SortArgs
	{
		public int begin;
		public int count;
		public SortOrder order;
		public Field sort_by;
		public ExcludeOption excludeOption;
		public List<string> excludeCodes;
		public ExcludeBlockIds excludeBlockIds;

		public List<Security> ExcludeSecurities { get; set; }

		/// <summary>
		/// Negative begin or count, or no sort field, makes the arguments bad; a count of zero
		/// still passes.
		/// </summary>
		public bool IsBad
		{
			get
			{
				if (count < 0 || begin < 0 || sort_by == null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public SortArgs(int begin, int count, SortOrder order, Field sort_by, ExcludeOption excludeOption = ExcludeOption.None, List<string> excludeCodes = null, ExcludeBlockIds excludeBlockIds = ExcludeBlockIds.None)
		{
			this.begin = begin;
			this.count = count;
			this.order = order;
			this.sort_by = sort_by;
			this.excludeOption = excludeOption;
			this.excludeCodes = excludeCodes;
			this.excludeBlockIds = excludeBlockIds;
		}
	}


	public class SortedCollectionReplyData : ReplyData
	{
		public List<Security> securities { get; set; }
		public int total { get; set; }

		

		public SortedCollectionReplyData(DataResponseV2 rsp_v2)
		{
			DateTime responseParsingStartTime = DateTime.Now;

			if (rsp_v2.IsBad == true)
			{
				securities = new List<Security>();
				total = 0;
				return;
			}

			LoadResponseV2(rsp_v2);

			AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, responseParsingStartTime);
		}

		/// <summary>
		/// Only the first response is parsed on the industry and default paths, but statistics are
		/// recorded for all of them.
		/// </summary>
		public SortedCollectionReplyData(IEnumerable<DataResponseV2> rsp_v2s, SortArgs sort_args, List<Security> requestSecurities = null)
		{
			DateTime responseParsingStartTime = DateTime.Now;
			if (sort_args.sort_by is IwencaiField)
			{
				var iwencaiRealtimeData = new WencaiRealtimeReplyData(rsp_v2s, requestSecurities);
				var wencaiData = iwencaiRealtimeData.sort(sort_args);
				securities = wencaiData.securities;
				total = wencaiData.total;
			}
			else if (sort_args.sort_by.Equals(QuoteFields.industry))
			{
				var v2 = rsp_v2s.First();
				if (v2.IsBad == true)
				{
					securities = new List<Security>();
					total = 0;
					return;
				}
				// Each text line holding a comma becomes one security made from the text before
				// the first comma, so a line "A,B,C" yields Security("A"); lines with no comma are
				// dropped.
				var results = v2.AsString()
                .Split('\n')
				.Where(it => it.Contains(',') == true)
                .Select(it => new Security(it.Substring(0, it.IndexOf(','))))
                .ToList();
                securities = results;
				// No count comes with this text form, so -1 is stored in place of a total.
				total = -1;

			}
            else
			{ 
				var rsp_v2 = rsp_v2s.First();
				if (rsp_v2.IsBad == true)
				{
					securities = new List<Security>();
					total = 0;
					return;
				}

				LoadResponseV2(rsp_v2);

                // Requested securities that are not null or bad are appended after the loaded
                // ones, and total grows by how many were appended. A response total of 50 plus 3
                // good request securities gives 53.
                if (requestSecurities != null)
				{
					var more = requestSecurities.Where(it => Security.IsNullOrBad(it) == false);
					securities.AddRange(more);
					total += more.Count();
                }
            }

            AddStatisticInfo(rsp_v2s, responseParsingStartTime);
        }

		public SortedCollectionReplyData(DataResponseV2 rsp_v2s, SortArgs sort_args)
		{
			DateTime responseParsingStartTime = DateTime.Now;
			if (sort_args.sort_by is IwencaiField)
			{
				var iwencaiRealtimeData = new WencaiRealtimeReplyData(rsp_v2s);
				// Unlike the multi-response path, no sort is applied here; bad securities are
				// filtered out and total is -1.
				var wencaiData = iwencaiRealtimeData.securities.Where(it => Security.IsNullOrBad(it) == false).ToList();
				securities = wencaiData;
				total = -1;
            }
            else if (sort_args.sort_by.Equals(QuoteFields.industry))
            {
                if (rsp_v2s.IsBad == true)
                {
                    securities = new List<Security>();
                    total = 0;
                    return;
                }
                var results = rsp_v2s.AsString()
                .Split('\n')
				.Where(it => it.Contains(',') == true)
                .Select(it => new Security(it.Substring(0, it.IndexOf(','))))
                .ToList();
                securities = results;
                total = -1;
            }
            else
            {
                if (rsp_v2s.IsBad == true)
                {
                    securities = new List<Security>();
                    total = 0;
                    return;
                }
                LoadResponseV2(rsp_v2s);
            }

            AddStatisticInfo(new List<DataResponseV2> { rsp_v2s }, responseParsingStartTime);
        }

		public SortedCollectionReplyData(List<Security> securities, int total)
		{
			this.securities = securities;
			this.total = total;
		}

		/// <summary>
		/// Reads one security per row from column Field_5. total is overwritten only when the extra
		/// dictionary carries total_count; otherwise it keeps its current value, which is 0 for a
		/// new instance.
		/// </summary>
		private void LoadResponseV2(DataResponseV2 rsp_v2)
		{
			var results = rsp_v2.AsMergedSingleDataTable();
			if (results == null || results.Rows.Count == 0)
			{
				securities = new List<Security>();
				total = 0;
				return;
			}
			securities = results.Rows.Cast<DataRow>()
				.Select(row => new Security(row["Field_5"] as string)).ToList();
			var extraDic = rsp_v2.GetExtraDic();

			if (extraDic != null && extraDic.ContainsKey(QuoteFields.total_count) == true)
			{
				total = extraDic[QuoteFields.total_count].ValueAsInt32();
			}
		}
	}

}
