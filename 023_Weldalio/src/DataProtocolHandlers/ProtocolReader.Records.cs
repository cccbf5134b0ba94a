using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace DataProtocolHandlers
{
    /// <summary>
    /// The record reading of ProtocolReader (ReadRecords, CreateTable,
    /// ReadStockOrders, which its rows, data set and order list call): the HD file in the buffer is
    /// the one 121's HxFile/HdFile read for V2 replies, so the values are read as HxFile reads
    /// them (the V1 reader's own field types and text reading first), a push (Ascending) with the
    /// push marks, a reply with the reply marks.
    /// </summary>
    internal partial class ProtocolReader
    {
        private unsafe List<Dictionary<QuoteField, object>> ReadRecords(int begin, int count)
        {
            var rows = new List<Dictionary<QuoteField, object>>();
            if (Buffer == null || Buffer.Length == 0)
            {
                return rows;
            }
            var conversion = Mode == Direction.Ascending ? HxLongConversion.AsPush : HxLongConversion.AsResponse;
            var descrs = FieldDescriptors;
            fixed (byte* data = Buffer)
            {
                if (!HeadFits(data))
                {
                    return rows;
                }
                var flag = (HdV1FileFlag*)(data + DataOffset);
                int end = Math.Min(Buffer.Length, DataOffset + DataLength);
                for (int r = Math.Max(0, begin); r < Math.Min(flag->RecordCount, begin + count); r++)
                {
                    int at = DataOffset + flag->HeadSize + r * flag->RecordLength;
                    if (at + flag->RecordLength > end)
                    {
                        break;
                    }
                    var row = new Dictionary<QuoteField, object>();
                    for (int i = 0; i < descrs.Count; i++)
                    {
                        int type = GetFieldType(flag, i);
                        int width = descrs[i].m_nWidth;
                        object value = HxFile.IsText(type) ? ReadString(data + at, width) : HxFile.ReadValue(Buffer, at, type, width, conversion);
                        if ((type & HdV1Const.SF_TYPE_MASK) == HdV1Const.DTE_TIMELONG)
                        {
                            value = new HxTimeLong { dValue = (double)value };
                        }
                        row[DataModelConstants.GetQuoteField(descrs[i].m_lFieldID, TradeClass.Stock)] = value;
                        at += width;
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>The records as a table, one column a field (its name), text or a number.</summary>
        private DataTable CreateTable(int begin, int count)
        {
            var table = new DataTable();
            var rows = ReadRecords(begin, count);
            foreach (var field in rows.SelectMany(r => r.Keys).Distinct())
            {
                table.Columns.Add(field.ToString(), rows.Select(r => r.TryGetValue(field, out var v) ? v : null).OfType<string>().Any() ? typeof(string) : typeof(double));
            }
            foreach (var record in rows)
            {
                DataRow row = table.NewRow();
                foreach (var pair in record)
                {
                    row[pair.Key.ToString()] = pair.Value is HxTimeLong time ? time.dValue : pair.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// The order records of a run: each an HxStockOrderRank2 and its orders' volumes (ints, as
        /// many as it names and the record holds), under the run's security, as 121's HdFile reads them.
        /// </summary>
        private unsafe List<StockOrderData> ReadStockOrders(int begin, int count, HdV1BucketIndex bucket)
        {
            var items = new List<StockOrderData>();
            int rankSize = Marshal.SizeOf<HxStockOrderRank2>();
            if (Buffer == null || Buffer.Length == 0)
            {
                return items;
            }
            fixed (byte* data = Buffer)
            {
                if (!HeadFits(data))
                {
                    return items;
                }
                var flag = (HdV1FileFlag*)(data + DataOffset);
                int end = Math.Min(Buffer.Length, DataOffset + DataLength);
                for (int r = Math.Max(0, begin); flag->RecordLength >= rankSize && r < Math.Min(flag->RecordCount, begin + count); r++)
                {
                    int at = DataOffset + flag->HeadSize + r * flag->RecordLength;
                    if (at + flag->RecordLength > end)
                    {
                        break;
                    }
                    var item = new StockOrderData { info = *(HxStockOrderRank2*)(data + at), code = bucket.Code, Market = bucket.Market };
                    int orders = Math.Min(Math.Max(0, item.info.m_nOrderLength), (flag->RecordLength - rankSize) / 4);
                    for (int i = 0; i < orders; i++)
                    {
                        item.volumes.Add(BitConverter.ToInt32(Buffer, at + rankSize + i * 4));
                    }
                    items.Add(item);
                }
            }
            return items;
        }
    }
}
