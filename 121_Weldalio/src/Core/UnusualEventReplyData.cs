/*
 * Decodes an unusual-event response table into one item per row. Each item takes its time from
 * "Field_1" and maps every column to a quote field by its "Field_" number. data_ex is set only by
 * the second constructor.
 */
using System.Collections.Generic;
using Weldalio.Core.Protocols;
using System;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    public class UnusualEventReplyData : ReplyData
    {
        public List<UnusualEventReplyDataItem> data { get; private set; }
        public Dictionary<Field, FieldValue> data_ex { get; private set; }

        public UnusualEventReplyData(DataResponseV2 data_response)
        {
            DateTime handle_start_time = DateTime.Now;

            var d = data_response.AsMergedSingleDataTable();
            var items = new List<UnusualEventReplyDataItem>();

            foreach (System.Data.DataRow r in d.Rows)
            {
                // The "Field_1" cell must hold a boxed int, or this cast throws
                // InvalidCastException.
                DateTime date_time = WeldalioHelper.UnixTimeStampToDateTime((int)r["Field_1"]);
                Dictionary<Field, FieldValue> dic = new Dictionary<Field, FieldValue>();

                for (int i = 0; i < d.Columns.Count; i++)
                {
                    // Unlike the trend loader, every column must be named "Field_<number>"; any
                    // other name makes Convert.ToUInt32 throw.
                    var qf = DataModelConstants.GetQuoteField(Convert.ToUInt32(d.Columns[i].ColumnName.Replace("Field_", "")), TradeClass.QUOTE);
                    dic.Add(qf, new FieldValue(r[i]));
                }

                var item = new UnusualEventReplyDataItem(date_time, dic);
                items.Add(item);
            }

            data = items;
            AddStatisticInfo(new List<DataResponseV2> { data_response }, handle_start_time);
        }

        public UnusualEventReplyData(List<UnusualEventReplyDataItem> data, Dictionary<Field, FieldValue> data_ex)
        {
            this.data = data;
            this.data_ex = data_ex;
        }
    }

    public class UnusualEventReplyDataItem
    {
        public DateTime date_time { get; private set; }
        public Dictionary<Field, FieldValue> field_values { get; private set; }
        public UnusualEventReplyDataItem(DateTime date_time, Dictionary<Field, FieldValue> field_values)
        {
            this.date_time = date_time;
            this.field_values = field_values;
        }
    }
}
