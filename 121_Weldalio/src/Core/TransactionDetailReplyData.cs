/*
 * Parses tick-by-tick transaction responses into timestamped items keyed by quote field, in three
 * forms. The first is a constructor, and the second an async factory that runs the table merge and
 * the row loop on the thread pool. The third is a FastDealData constructor that builds a
 * per-minute map of diff counts instead. Each form takes the security from the extra dictionary's
 * full_code and sets ErrorCode to 1 when that dictionary is absent. Field ids come from column
 * names of the form Field_<id>, and each row's trade_time is converted with
 * UnixTimeStampToDateTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
	public class TransactionDetailReplyData : ReplyData
	{
		public List<TransactionDetailReplyItem> data { get; private set; }
		public int ErrorCode;
		public Dictionary<DateTime, int> DicTimeToDiff { get; private set; }

		public Security code { get; set; } = new Security(Market.BadMarket, Code.BadCode);

		/// <summary>
		/// Protected so that the async factory can create an empty instance and then fill it in.
		/// </summary>
		protected TransactionDetailReplyData()
		{

		}


		public static async Task<TransactionDetailReplyData> TransactionDetailReplyDataAsync(DataResponseV2 rsp_v2)
		{
			var replyData = new TransactionDetailReplyData();
			var responseParsingStartTime = DateTime.Now;

			// The table merge runs on a pool thread, so a caller that awaits is not blocked while
			// parsing.
			var data_table = await Task.Run(() => rsp_v2.AsMergedSingleDataTable());
			var extra = rsp_v2.GetExtraDic();
			if (extra != null)
			{
				if (extra.ContainsKey(QuoteFields.full_code) == true)
				{
					var fullcode = extra[QuoteFields.full_code].ValueAsString();
					replyData.code = new Security(fullcode);
				}
			}
			else
			{
				replyData.ErrorCode = 1;
			}

			if (data_table != null)
			{
				var codeFields = new List<QuoteField>();
				for (int i = 0; i < data_table.Columns.Count; i++)
				{
					// Substring(6) drops the six-character Field_ prefix, so Field_10 becomes id
					// 10. The column order found here is reused for every row.
					var quoteField = DataModelConstants.GetQuoteField(Convert.ToUInt32(data_table.Columns[i].ColumnName.Substring(6)));
					codeFields.Add(quoteField);
				}

				replyData.data = await Task.Run(() =>
				{
					// The row count sets the initial list capacity, or 10 when there is no table.
					var items = new List<TransactionDetailReplyItem>(data_table?.Rows.Count ?? 10);
					foreach (DataRow dataRow in data_table?.Rows)
					{
						var dic = new Dictionary<QuoteField, FieldValue>();
						for (var i = 0; i < codeFields.Count; i++)
						{
							dic.Add(codeFields[i], new FieldValue(dataRow[i]));
						}
						items.Add(new TransactionDetailReplyItem(WeldalioHelper.UnixTimeStampToDateTime(dic[QuoteFields.trade_time].ValueAsInt32()), dic));
					}
					return items;
				});
			}

			replyData.AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, responseParsingStartTime);
			return replyData;
		}
		public TransactionDetailReplyData(DataResponseV2 rsp_v2)
		{
			DateTime responseParsingStartTime = DateTime.Now;

			var dataTable = rsp_v2.AsMergedSingleDataTable();
			var itemList = new List<TransactionDetailReplyItem>(dataTable?.Rows.Count ?? 10);

			var extra = rsp_v2.GetExtraDic();
			if (extra != null)
			{
				if (extra.ContainsKey(QuoteFields.full_code) == true)
				{
					var fullcode = extra[QuoteFields.full_code].ValueAsString();
					code = new Security(fullcode);
				}
			}
			else
			{
				ErrorCode = 1;
			}

			if (dataTable != null)
			{
				var codeFields = new List<QuoteField>();
				for (int i = 0; i < dataTable.Columns.Count; i++)
				{
					var quoteField = DataModelConstants.GetQuoteField(Convert.ToUInt32(dataTable.Columns[i].ColumnName.Substring(6)));
					codeFields.Add(quoteField);
				}
				foreach (DataRow row in dataTable?.Rows)
				{
					var dic = new Dictionary<QuoteField, FieldValue>();
					for (var i = 0; i < codeFields.Count; i++)
					{
						dic.Add(codeFields[i], new FieldValue(row[i]));
					}
					itemList.Add(new TransactionDetailReplyItem(WeldalioHelper.UnixTimeStampToDateTime(dic[QuoteFields.trade_time].ValueAsInt32()), dic));
				}

			}

			data = itemList;
			AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, responseParsingStartTime);
		}

		public TransactionDetailReplyData(List<TransactionDetailReplyItem> data)
		{
			this.data = data;
		}

        /// <summary>
        /// Fills DicTimeToDiff rather than data. For each minute it stores the number of distinct
        /// price types seen so far minus the number of distinct diff counts seen so far.
        /// </summary>
        public TransactionDetailReplyData(DataResponseV2 rsp_v2, bool FastDealData)
		{
			var responseParsingStartTime = DateTime.Now;

			var dataTable = rsp_v2.AsMergedSingleDataTable();

			var extra = rsp_v2.GetExtraDic();
			if (extra != null)
			{
				if (extra.ContainsKey(QuoteFields.full_code) == true)
				{
					var fullcode = extra[QuoteFields.full_code].ValueAsString();
					code = new Security(fullcode);
				}
			}
			else
			{
				ErrorCode = 1;
			}

			if (dataTable != null)
			{
                DicTimeToDiff = new Dictionary<DateTime, int>();
				Dictionary<int, int> mapOfPriceTypeCount = new Dictionary<int, int>();
				Dictionary<int, int> mapOfDiffCount = new Dictionary<int, int>();
				DateTime prevDateTime = new DateTime(1, 1, 1);
				foreach (DataRow row in dataTable?.Rows)
				{
					var dic = new Dictionary<QuoteField, FieldValue>();
					int price_type = 0;
					int diff_count = 0;
					for (var i = 0; i < dataTable.Columns.Count; i++)
					{
						// Unlike the other constructors, this one strips the prefix with Replace.
						// It matches the QZXCJL and QZXCCBHL columns by their id text to pick out
						// the price type and diff count.
						var stid = dataTable.Columns[i].ColumnName.Replace("Field_", "");
						var quoteField = DataModelConstants.GetQuoteField(Convert.ToUInt32(stid));
						dic.Add(quoteField, new FieldValue(row[i]));
						if (stid == QuoteFields.QZXCJL.FieldID.ToString())
						{
							price_type = Convert.ToInt32(row[i]);
						}
						else if (stid == QuoteFields.QZXCCBHL.FieldID.ToString())
						{
							diff_count = Convert.ToInt32(row[i]);
						}
					}


					int count;
					// The two maps only record which values have appeared. Both grow across all
					// rows, so their sizes are running distinct counts; after price types {0,1}
					// and diff counts {0}, diff is 1.
					if (!mapOfPriceTypeCount.TryGetValue(price_type, out count))
					{
						mapOfPriceTypeCount[price_type] = 1;
					}

					if (!mapOfDiffCount.TryGetValue(diff_count, out count))
					{
						mapOfDiffCount[diff_count] = 1;
					}

					// Here trade_time is read as a 64-bit value. Times outside hour 15 are shifted
					// one minute later, so 10:30:15 becomes 10:31:15.
					var date_time = WeldalioHelper.UnixTimeStampToDateTime(dic[QuoteFields.trade_time].ValueAsInt64());
					if (date_time.Hour != 15)			// 收盘时间显示正常
					{
						date_time = date_time.AddMinutes(1);
					}
					// The year-1 value marks the first row, which then compares equal to itself
					// and is always recorded.
					if (prevDateTime.Year == 1)
					{
						prevDateTime = date_time;
					}
					// Only rows in the same minute as the last row that started a new minute are
					// recorded; the row that starts a new minute is not. For example, rows at
					// 10:31:05, 10:31:40 and 10:32:10 write 10:31:00 twice, the later value
					// winning. The 10:32:10 row only moves prevDateTime.
					if (prevDateTime.Hour == date_time.Hour && prevDateTime.Minute == date_time.Minute)
					{
						var diff = mapOfPriceTypeCount.Count - mapOfDiffCount.Count;

						DateTime datetimeNoSec = new DateTime(date_time.Year, date_time.Month, date_time.Day, date_time.Hour, date_time.Minute, 0);

						// Entries for 13:00 are left out of the map.
						if (!(datetimeNoSec.Hour == 13 && datetimeNoSec.Minute == 0)) {
							DicTimeToDiff[datetimeNoSec] = diff;
						}
					}
					else
					{
						prevDateTime = date_time;
					}
				}
			}
			AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, responseParsingStartTime);
		}
	}

	public class TransactionDetailReplyItem
	{
        public DateTime date_time { get; set; }
        public Dictionary<QuoteField, FieldValue> field_values { get; set; }

		public TransactionDetailReplyItem()
		{

		}

		public TransactionDetailReplyItem(DateTime date_time, Dictionary<QuoteField, FieldValue> field_values, bool is_push = false)
		{
			this.date_time = date_time;
			this.field_values = field_values;
		}
	}
}
