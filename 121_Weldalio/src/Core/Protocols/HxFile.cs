using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Weldalio.Core.Data;
using Weldalio.New.Internals;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// An HD record file of a V2 reply (DataFormatV2.HxFile), read from one data segment: a 4-byte
    /// segment length, then the file. Its head is 023's <see cref="HdV1FileFlag"/> (16 bytes,
    /// little-endian): 5 bytes version text ("hdN.M", HdV1Const.HDVER_*), 1 byte bits 18-25 of
    /// the head size, 3 bytes record count, 1 byte options, ushort bits 0-15 of the head size,
    /// ushort record length, ushort field count (low 14 bits; the top 2 bits are bits 16-17 of the
    /// head size). FieldCount <see cref="HdV1FieldDescr"/> follow (and FieldCount shorts more when
    /// options bit 0 is set); the head runs to the head size, then RecordCount records of the
    /// record length, each holding the fields in descriptor order.
    /// </summary>
    public class HxFile
    {
        public struct FileHead
        {
            public string VersionText;
            public int HeadSize;
            public int RecordCount;
            public int RecordLength;
            public int FieldCount;
            public byte Options;

            /// <summary>The flag and the descriptors, as HdV1FileFlag.GetHxFileHeadSize counts them.</summary>
            public int StructHeadSize => FlagSize + FieldCount * DescrSize + ((Options & 1) != 0 ? FieldCount * 2 : 0);
        }

        public const int FlagSize = 16;
        public const int DescrSize = 8;

        protected readonly byte[] bytes;
        /// <summary>The first byte of the file (past the segment length).</summary>
        protected readonly int start;
        private readonly HxLongConversion conversion;
        private List<Dictionary<QuoteField, object>> rows;
        private DataTable table;
        private DataTable candleTable;

        public FileHead Head { get; }
        public List<HdV1FieldDescr> Fields { get; } = new List<HdV1FieldDescr>();
        public HxVersion Version { get; }
        public bool IsBad { get; } = true;

        public HxFile(byte[] bytes, int offset, HxLongConversion conversion)
        {
            this.bytes = bytes;
            this.conversion = conversion;
            if (bytes == null || offset < 0 || bytes.Length - offset < 4)
            {
                return;
            }
            int length = BitConverter.ToInt32(bytes, offset);
            start = offset + 4;
            if (length < FlagSize || length > bytes.Length - start)
            {
                return;
            }
            ushort fieldWord = BitConverter.ToUInt16(bytes, start + 14);
            Head = new FileHead
            {
                VersionText = Encoding.ASCII.GetString(bytes, start, 5).TrimEnd('\0'),
                HeadSize = HdV1Const.MakeLong(BitConverter.ToUInt16(bytes, start + 10), (fieldWord >> 14) | (bytes[start + 5] << 2)),
                RecordCount = bytes[start + 6] | bytes[start + 7] << 8 | bytes[start + 8] << 16,
                Options = bytes[start + 9],
                RecordLength = BitConverter.ToUInt16(bytes, start + 12),
                FieldCount = fieldWord & 0x3FFF,
            };
            Version = ParseVersion(Head.VersionText);
            if (Head.FieldCount <= 0 || Head.RecordLength <= 0 || Head.HeadSize < Head.StructHeadSize
                || Head.HeadSize > length || (long)Head.RecordCount * Head.RecordLength > length - Head.HeadSize)
            {
                return;
            }
            for (int i = 0; i < Head.FieldCount; i++)
            {
                int at = start + FlagSize + i * DescrSize;
                Fields.Add(new HdV1FieldDescr
                {
                    m_lFieldID = BitConverter.ToUInt32(bytes, at),
                    m_nType = BitConverter.ToUInt16(bytes, at + 4),
                    m_nWidth = BitConverter.ToUInt16(bytes, at + 6),
                });
            }
            IsBad = Fields.Sum(f => (int)f.m_nWidth) > Head.RecordLength;
        }

        private static HxVersion ParseVersion(string text)
        {
            if (text.Length >= 4 && text.StartsWith("hd") && text[3] == '.' && text[2] >= '1' && text[2] <= '5')
            {
                return (HxVersion)(text[2] - '0');
            }
            return HxVersion.UnKnow;
        }

        /// <summary>
        /// One value of a record by its HdV1Const.DTE_* type: text (GBK, leading 0xFF skipped, to
        /// the first zero) for CHAR, STRING and MEMO; a double for DOUBLE; a packed HxLong for
        /// HXLONG; an integer of the field's width for the others (LONG, TIMELONG, HXLONG64). A
        /// 4-byte long or HxLong that is one of the marks of the conversion reads as the mark.
        /// </summary>
        internal static object ReadValue(byte[] bytes, int at, int type, int width, HxLongConversion conversion)
        {
            switch ((ushort)(type & HdV1Const.SF_TYPE_MASK))
            {
                case HdV1Const.DTE_CHAR:
                case HdV1Const.DTE_STRING:
                case HdV1Const.DTE_MEMO:
                    int first = at, end = at + width;
                    while (first < end && bytes[first] == 0xFF)
                    {
                        first++;
                    }
                    int last = first;
                    while (last < end && bytes[last] != 0)
                    {
                        last++;
                    }
                    return WeldalioHelper.GbkEncoding.GetString(bytes, first, last - first);
                case HdV1Const.DTE_DOUBLE:
                    return width == 8 ? BitConverter.ToDouble(bytes, at) : (double)BitConverter.ToSingle(bytes, at);
                case HdV1Const.DTE_HXLONG:
                    return new HxLong { value = BitConverter.ToUInt32(bytes, at) }.ToDouble(conversion);
                default:
                    switch (width)
                    {
                        case 1:
                            return (double)bytes[at];
                        case 2:
                            return (double)BitConverter.ToInt16(bytes, at);
                        case 4:
                            uint raw = BitConverter.ToUInt32(bytes, at);
                            return HxLong.Marked(raw, conversion, out double mark) ? mark : (double)(int)raw;
                        default:
                            return (double)BitConverter.ToInt64(bytes, at);
                    }
            }
        }

        internal static bool IsText(int type)
        {
            ushort kind = (ushort)(type & HdV1Const.SF_TYPE_MASK);
            return kind == HdV1Const.DTE_CHAR || kind == HdV1Const.DTE_STRING || kind == HdV1Const.DTE_MEMO;
        }

        /// <summary>The records, each its fields' values by quote field.</summary>
        protected List<Dictionary<QuoteField, object>> Rows
        {
            get
            {
                if (rows == null)
                {
                    rows = new List<Dictionary<QuoteField, object>>();
                    for (int r = 0; !IsBad && r < Head.RecordCount; r++)
                    {
                        int at = start + Head.HeadSize + r * Head.RecordLength;
                        var row = new Dictionary<QuoteField, object>();
                        foreach (HdV1FieldDescr descr in Fields)
                        {
                            row[DataModelConstants.GetQuoteField(descr.m_lFieldID, TradeClass.Stock)] = ReadValue(bytes, at, descr.m_nType, descr.m_nWidth, conversion);
                            at += descr.m_nWidth;
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            }
        }

        private static bool HasTime(Dictionary<QuoteField, object> row) =>
            row.TryGetValue(QuoteFields.date_time, out object time) && time is double d && !double.IsNaN(d) && d != double.MinValue;

        public Dictionary<QuoteField, FieldValue> AsExtraFields()
        {
            var first = Rows.FirstOrDefault();
            return first == null ? new Dictionary<QuoteField, FieldValue>() : first.ToDictionary(kv => kv.Key, kv => new FieldValue(kv.Value));
        }

        /// <summary>
        /// Adds the records to result: getMergeIndex says where each goes (a negative index or
        /// one past the end adds it), merge puts it there. Candle records without a time are left out.
        /// </summary>
        public void AsDicList(bool isMultiPack, List<Dictionary<Field, FieldValue>> result, Hashtable codeIndexs, Hashtable timeIndexs, bool isCandle,
            Func<bool, Hashtable, Hashtable, int, Dictionary<Field, FieldValue>, int, int> getMergeIndex,
            Action<List<Dictionary<Field, FieldValue>>, int, Dictionary<Field, FieldValue>> merge)
        {
            int rowNumber = 0;
            foreach (var row in Rows.Where(r => !isCandle || HasTime(r)))
            {
                var values = row.ToDictionary(kv => (Field)kv.Key, kv => new FieldValue(kv.Value));
                merge(result, getMergeIndex(isMultiPack, codeIndexs, timeIndexs, rowNumber++, values, result.Count), values);
            }
        }

        /// <summary>
        /// Merges each record into the DataPool (as a push when the file was read as one) and
        /// notes its fields under the security the pool gives.
        /// </summary>
        public void RecordChanged(Dictionary<Security, List<QuoteField>> changed)
        {
            foreach (var row in Rows)
            {
                Security security = DataPool.MergeDataTable(row, conversion == HxLongConversion.AsPush);
                if (!changed.TryGetValue(security, out List<QuoteField> fields))
                {
                    changed[security] = fields = new List<QuoteField>();
                }
                fields.AddRange(row.Keys.Where(field => !fields.Contains(field)));
            }
        }

        /// <summary>The records by their security (full_code); later records overwrite earlier values.</summary>
        public void RecordToDic(Dictionary<Security, Dictionary<Field, object>> data)
        {
            foreach (var row in Rows)
            {
                Security security = row.TryGetValue(QuoteFields.full_code, out object code) ? Security.FromString(code.ToString()) : null;
                if (Security.IsNullOrBad(security))
                {
                    continue;
                }
                if (!data.TryGetValue(security, out Dictionary<Field, object> values))
                {
                    data[security] = values = new Dictionary<Field, object>();
                }
                foreach (var pair in row)
                {
                    values[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>The records as a table, one "Field_&lt;id&gt;" column a field; null for a bad file.</summary>
        public DataTable AsDataTable() => IsBad ? null : table ?? (table = BuildTable(Rows));

        /// <summary>The records that carry a time (date_time), as <see cref="AsDataTable"/>.</summary>
        public DataTable AsCandleDataTable() => IsBad ? null : candleTable ?? (candleTable = BuildTable(Rows.Where(HasTime)));

        private DataTable BuildTable(IEnumerable<Dictionary<QuoteField, object>> records)
        {
            var result = new DataTable();
            foreach (HdV1FieldDescr descr in Fields)
            {
                string name = $"Field_{descr.m_lFieldID}";
                if (!result.Columns.Contains(name))
                {
                    result.Columns.Add(name, IsText(descr.m_nType) ? typeof(string) : typeof(double));
                }
            }
            foreach (var record in records)
            {
                DataRow row = result.NewRow();
                foreach (var pair in record)
                {
                    row[$"Field_{pair.Key.FieldID}"] = pair.Value;
                }
                result.Rows.Add(row);
            }
            return result;
        }
    }
}
