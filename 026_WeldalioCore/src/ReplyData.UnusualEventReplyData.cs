/*
 * Turns each row of the merged table into an item whose time comes from column Field_1. Each item
 * also holds a map from every column's Field, resolved from the number in the column name, to that
 * cell wrapped in a FieldValue. data_ex is only set by the list constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Weldalio.Core
{
    public class UnusualEventReplyDataItem
    {   
        public UnusualEventReplyDataItem(DateTime date_time, Dictionary<Field, FieldValue> field_values)
        {
            this.date_time = date_time;
            this.field_values = field_values;
        }
        public DateTime date_time { get; private set; }
        public Dictionary<Field, FieldValue> field_values { get; private set; } 
    }

    public class UnusualEventReplyData : ReplyData
    {
        public UnusualEventReplyData(Protocols.DataResponseV2 data_response)
        {
            var dt = data_response.AsMergedSingleDataTable();
            var data_list = new List<UnusualEventReplyDataItem>();
            foreach(DataRow row in dt.Rows)
            {
                // The cast unboxes, so Field_1 must hold a boxed int exactly or
                // InvalidCastException is thrown; nothing here catches it.
                int time_stamp = (int)row["Field_1"];
                var field_values = new Dictionary<Field, FieldValue>();
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    // "Field_12" becomes 12 before the lookup; two columns resolving to the same
                    // Field make Add throw.
                    var qf = Data.Constants.GetQuoteField(Convert.ToUInt32(dt.Columns[c].ColumnName.Replace("Field_", "")));
                    field_values.Add(qf, new FieldValue(row[c]));
                }
                var data_item = new UnusualEventReplyDataItem(Protocols.WeldalioHelper.UnixTimeStampToDateTime(time_stamp), field_values);
                data_list.Add(data_item);
            }
            data = data_list;
        }

        public UnusualEventReplyData(List<UnusualEventReplyDataItem> data, Dictionary<Field, FieldValue> data_ex)
        {
            this.data = data;
            this.data_ex = data_ex;
        }
        public List<UnusualEventReplyDataItem> data { get; private set; }
        public Dictionary<Field, FieldValue> data_ex { get; private set; } 
    }
}
