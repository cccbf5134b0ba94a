/*
 * Turns trend push responses into timestamped items and offers a lookup of the item for one
 * security. The constructor reads the security and its time-zone settings from the extra
 * dictionary. It converts each row's date_time either directly or through a caller's
 * ConvertTimeArg, and rebuilds each row's dictionary with QuoteField keys. find_data_by_security
 * then scans those items by their full_code text.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Protocols;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
	public class TrendPushDataItemV2
	{
        public DateTime date_time { get; private set; }
		public Dictionary<QuoteField, FieldValue> field_values { get; set; }

		public TrendPushDataItemV2(DateTime date_time, Dictionary<QuoteField, FieldValue> field_values)
		{
			this.date_time = date_time;
			this.field_values = field_values;
		}
	}

	public class TrendPushDataV2
	{
		public Security FullCode;
		public List<TrendPushDataItemV2> data { get; private set; }

        /// <summary>
        /// A push that a list row makes from its own realtime push, for the mini trend it hands it to.
        /// </summary>
        public TrendPushDataV2(List<TrendPushDataItemV2> data, Security fullCode)
        {
            this.data = data;
            FullCode = fullCode;
        }

        public TrendPushDataV2(DataResponseV2 rsp_v2, ConvertTimeArg convertTimeArg=null)
		{
			var ItemsQuery = rsp_v2.GetDataSetToDictionaryList();

			var extra = rsp_v2.GetExtraDic();

			// With no rows the constructor returns at once, leaving data and FullCode unset.
			if (ItemsQuery.Count == 0)
			{
				return;
			}

            int prevQueryTIme = -28800;
            bool day_light = false;

            // extra may be absent; the defaults above are then kept.
            if (extra != null && extra.ContainsKey(QuoteFields.full_code) == true)
			{
				FullCode = new Security(extra[QuoteFields.full_code].ValueAsString());
				prevQueryTIme = PublicDictionary.instance.get_time_zone(FullCode);
				day_light = PublicDictionary.instance.get_time_daylights(FullCode);
			}

			data = new List<TrendPushDataItemV2>();
            foreach (var field2Value in ItemsQuery)
			{
				// Rows with no date_time field are skipped entirely.
				if (field2Value.ContainsKey(QuoteFields.date_time) == true)
				{
					DateTime queryTime;
					if (convertTimeArg == null)
					{
						queryTime = WeldalioHelper.ToDateTime((int)field2Value[QuoteFields.date_time].value, prevQueryTIme, day_light);
					}
					else
					{
                        // The caller's ConvertTimeArg is changed in place for each row. Its time
                        // zone and daylight flag keep the caller's values unless the response
                        // names a security.
                        convertTimeArg.TimeStamp = (int)field2Value[QuoteFields.date_time].value ;
						if (extra != null && extra.ContainsKey(QuoteFields.full_code) == true)
						{
							convertTimeArg.TimeZone = prevQueryTIme;
							convertTimeArg.IsDayLight = day_light;
						}
						queryTime = WeldalioHelper.PushTimeStampToDateTime( convertTimeArg);
					}

					var dic = new Dictionary<QuoteField, FieldValue>();
					// Each key is first set to bad_value. It is then overwritten with the value
					// stored under the QuoteField that GetQuoteField returns for the key's id.
					foreach (Field field in field2Value.Keys)
					{
						dic[field as QuoteField] = FieldValue.bad_value;
					}
					foreach (var field2Data in field2Value)
					{
						dic[DataModelConstants.GetQuoteField(field2Data.Key.FieldID)] = new FieldValue(field2Data.Value.value);
					}
					data.Add(new TrendPushDataItemV2(queryTime, dic));
				}
			}
		}

		/// <summary>
		/// Matches the full_code text against the security's market and code joined with no
		/// separator, and returns the first item found; no match, or any exception, gives null.
		/// </summary>
		public Dictionary<QuoteField, FieldValue>? find_data_by_security(Security security)
		{
			try
			{
				foreach (var dataItem in data)
				{
					foreach (var keyValuePair in dataItem.field_values)
					{
						if (keyValuePair.Key.FieldID == QuoteFields.full_code.FieldID)
						{
							if (keyValuePair.Value.ValueAsString().Equals(security.Market.ToString() + security.Code.ToString()) == true)
							{
								return dataItem.field_values;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return null;

		}
	}
}
