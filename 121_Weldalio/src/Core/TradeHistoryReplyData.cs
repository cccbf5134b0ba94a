/*
 * Turns a trade-history response into a list of timestamped items. Each item holds every field of
 * one data-table row, keyed by its quote field, and the security code is taken from the extra
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Weldalio.Core.Protocols;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
	public class TradeHistroyDataItem
	{
        public DateTime date_time;
        public Dictionary<Field, FieldValue> values;
    }

	public class TradeHistoryReplyData : ReplyData
	{
		public List<TradeHistroyDataItem> data { get; private set; }
		public Security Code { get; set; } = Security.BadSecurity;

		public TradeHistoryReplyData(List<TradeHistroyDataItem> data)
		{
			this.data = data;
		}

        public TradeHistoryReplyData(DataResponseV2 rsp_v2)
		{
			DateTime responseParsingStartTime = DateTime.Now;
			var itemList = new List<TradeHistroyDataItem>();
			// A bad response returns an empty list without recording statistics.
			if (rsp_v2.IsBad == true)
			{
				data = itemList;
				return;
			}
			var dataTable = rsp_v2.AsMergedSingleDataTable();

			if (dataTable != null)
			{
				// These are the default time-zone value and daylight flag, kept when the response
				// has no extra dictionary; Code then stays BadSecurity.
				int time_zone = -28800;
				bool day_light = false;
				if (rsp_v2.GetExtraDic() != null)
				{
					var fullcode = rsp_v2.GetExtraDic()[QuoteFields.full_code].ValueAsString();
					Code = new Security(fullcode);
					time_zone = PublicDictionary.instance.get_time_zone(Code);
					day_light = PublicDictionary.instance.get_time_daylights(Code);
				}
				foreach (DataRow row in dataTable?.Rows)
				{
					var item = new TradeHistroyDataItem();
					var dic = new Dictionary<Field, FieldValue>();
					for (var i = 0; i < dataTable.Columns.Count; i++)
					{
						// Column names carry a Field_ prefix before the numeric field id, so
						// Field_10 gives id 10. Columns whose name contains "copy" are skipped.
						var stid = dataTable.Columns[i].ColumnName.Replace("Field_", "");
						if (stid.IndexOf("copy") < 0)
						{
							var quoteField = DataModelConstants.GetQuoteField(Convert.ToUInt32(stid));
							dic.Add(quoteField, new FieldValue(row[i]));
						}

					}
					// Every row must contain a date_time field, whose integer value is converted
					// with the security's time zone and daylight flag.
					item.date_time = WeldalioHelper.ToDateTime(dic[QuoteFields.date_time].ValueAsInt32(), time_zone, day_light);
					item.values = dic;
					itemList.Add(item);
				}
			}
			data = itemList;
			AddStatisticInfo(new List<DataResponseV2> { rsp_v2 }, responseParsingStartTime);
		}
	}
}
