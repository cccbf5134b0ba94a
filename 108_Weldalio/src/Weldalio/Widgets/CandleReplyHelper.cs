/*
 * Fills a CandleReplyDataV2 from a native share table in two passes over its columns. The first
 * pass finds the date_time column and builds one field dictionary per row, keyed by the row's time
 * through reply.TimeToDictionary. The second pass writes every other column as doubles into those
 * row dictionaries, matched by row index. Any exception in either pass is caught and logged, and
 * the reply keeps whatever was filled before the failure.
 */
namespace Weldalio.Widgets
{
    using System;
    using Weldalio.Core;

    public static class CandleReplyHelper
    {
        /// <summary>
        /// Rows are matched purely by position: reply.data[rowIndex] in the second pass is the row
        /// added for the same index in the first pass only when reply.data was empty on entry.
        /// </summary>
        public static void LoadFromTableIntptr(this CandleReplyDataV2 reply, IntPtr tableHandle)
        {
            try
            {
                var rowCount = config_set.UtilClass.ShareTableRecordCount(tableHandle);
                var columnCount = config_set.UtilClass.ShareTableColumnCount(tableHandle);

                //处理datetime
                for (uint columIndex = 0; columIndex < columnCount; columIndex++)
                {
                    IntPtr column = config_set.UtilClass.ShareTableColumn(tableHandle, columIndex);
                    QuoteField field = new QuoteField((uint)config_set.UtilClass.ShareColumnName(column), string.Empty, FieldDataType.int32);
                    // Only the first column equal to QuoteFields.date_time is used; the break
                    // leaves the loop after it, and if no such column exists no rows are created.
                    if (field.Equals(QuoteFields.date_time))
                    {
                        for (uint rowIndex = 0; rowIndex < rowCount; rowIndex++)
                        {
                            Int32 timeValue = config_set.UtilClass.ShareColumnToInt32(column, rowIndex);                         
                            FieldValue value;
                            // Minute periods key rows by the raw int, while other periods key by
                            // its string form. For example, 930 becomes the FieldValue "930".
                            if (reply.period.IsMinute)
                            {
                                value = new FieldValue(timeValue);
                            }
                            else
                            {
                                value = new FieldValue((timeValue).ToString());
                            }
                            System.Collections.Generic.Dictionary<Field, FieldValue> dic;
                            // A repeated time reuses the existing dictionary, so the same
                            // dictionary object is appended to reply.data once per duplicate row.
                            if (!reply.TimeToDictionary.TryGetValue(value, out dic))
                            {
                                dic = new System.Collections.Generic.Dictionary<Field,FieldValue>();
                                reply.TimeToDictionary[value] = dic;
                            }
                            reply.data.Add(dic);
                            dic[QuoteFields.date_time]= value;
                        }
                        break;
                    }
                }

                //处理除datetime以外列
                for (uint columIndex = 0; columIndex < columnCount; columIndex++)
                {
                    IntPtr column = config_set.UtilClass.ShareTableColumn(tableHandle, columIndex);
                    QuoteField field = new QuoteField((uint)config_set.UtilClass.ShareColumnName(column), string.Empty, FieldDataType.int32);
                    if (!field.Equals(QuoteFields.date_time))
                    {
                        // This uses the column's own record count, not the table's row count; a
                        // column longer than the rows built in the first pass makes the indexer
                        // throw, which lands in the catch below.
                        UInt32 columnRecordCount = config_set.UtilClass.ShareColumnRecordCount(column);
                        for (UInt32 rowIndex = 0; rowIndex < columnRecordCount; rowIndex++)
                        {
                            var columnValue = config_set.UtilClass.ShareColumnToDouble(column, rowIndex);                         
                            FieldValue value = new FieldValue(columnValue);
                            reply.data[(int)rowIndex][field] = value;
                        }
                    }
                }
            }
            catch(System.Exception)
            {
                 Weldalio.Core.Protocols.Logger.Error("CandleReplyHelper数据解析异常", true);
            }
            
        }
    }
}
