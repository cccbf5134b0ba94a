/*
 * Collects realtime field values per security from one or more responses into a nested dictionary,
 * then fills in computed fields through CalculatorCenter. LoadResponseV2 either adopts the first
 * parsed dictionary or merges later ones into it. Calculate runs last, so the calculators see
 * every loaded value.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Protocols;

namespace  Weldalio.Core
{
	public class SortedRealtimeReplyData : ReplyData
	{
        public Dictionary<Security, Dictionary<Field, object>> data { get; set; }
		//使用CalculatorCenter

        public SortedRealtimeReplyData(DataResponseV2 data_response_v2, Security security, ICollection<QuoteField> fields)
		{
			DateTime responseParsingStartTime = DateTime.Now;

            // Seeding the requested security with every requested field set to null gives the
            // caller an entry for each field, even when the response is bad or leaves some fields
            // out.
            var fieldDic = new Dictionary<Field, object>() { { QuoteFields.full_code, security } };
			data = new Dictionary<Security, Dictionary<Field, object>>();
			data[security] = fieldDic;
			foreach (var quoteField in fields)
			{
				if (quoteField.Equals(QuoteFields.full_code) == true)
				{
					continue;
				}
				fieldDic[quoteField] = null;
			}
			if (data_response_v2.IsBad == false)
			{
				LoadResponseV2(data_response_v2);
			}
			if (data != null)
			{
				Calculate(fields);
			}
			AddStatisticInfo(new List<DataResponseV2> { data_response_v2 }, responseParsingStartTime);
		}

        public SortedRealtimeReplyData(IEnumerable<DataResponseV2> data_response_v2, ICollection<QuoteField> fields)
	    {
            DateTime responseParsingStartTime = DateTime.Now;

		    foreach (var dataItem in data_response_v2)
		    {
			    if (dataItem.IsBad == false)
			    {
				    LoadResponseV2(dataItem);
			    }
		    }

            // data stays null when every response is bad, and then no calculation is attempted.
            if (data != null)
		    {
			    Calculate(fields);
		    }
		    AddStatisticInfo(data_response_v2, responseParsingStartTime);
	    }

	    public void Calculate(ICollection<QuoteField> fields)
	    {
		    foreach (var keyValuePair in data)
		    {
			    foreach (var field in fields)
			    {
				    if (CalculatorCenter.IsCalclatorId(field) == true)
				    {
					    // The calculator receives the whole data map, so its result can draw on
					    // other securities or fields that are already loaded.
					    var result = CalculatorCenter.Calc(field, keyValuePair.Key, data);
					    keyValuePair.Value[field] = result;
				    }
			    }
		    }
	    }

	    private void LoadResponseV2(DataResponseV2 data_response_v2)
		{
			var security2Field2Value = data_response_v2.AsSecurityDic();

            // The first good response's dictionary is used as is. Later responses are merged field
            // by field, so for the same security and field the later value wins.
            if (data == null)
			{
				data = security2Field2Value;
				return;
            }
			foreach (var item in security2Field2Value)
			{
				Dictionary<Field, object> field2Value = null;
				if (data.TryGetValue(item.Key, out field2Value) == false)
				{
					field2Value = new Dictionary<Field, object>();
					data[item.Key] = field2Value;
				}

				foreach (var filed in item.Value)
				{
                    field2Value[filed.Key] = filed.Value;
				}
			}
		}
	}
}
