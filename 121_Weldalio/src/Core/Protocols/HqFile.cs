using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Weldalio.Core.Data;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// One field of an <see cref="HqFile"/>: its id, its type (the HdV1Const.DTE_* bits, as in an
    /// HD file) and its width in a record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HqFieldInfo
    {
        public uint DataID;
        public ushort Type;
        public ushort Width;
    }

    /// <summary>
    /// One security of an <see cref="HqFile"/>: NativeCode holds its market id byte, then its
    /// ASCII code, zero-ended; its records are RecordCount from RecordBegin.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct HqIndex
    {
        public fixed byte NativeCode[16];
        public int RecordBegin;
        public int RecordCount;

        public byte MarketID => NativeCode[0];

        public string Code
        {
            get
            {
                fixed (byte* code = NativeCode)
                {
                    int length = 0;
                    while (length < 15 && code[1 + length] != 0)
                    {
                        length++;
                    }
                    return Encoding.ASCII.GetString(code + 1, length);
                }
            }
        }

        public Security Security => new Security(Market.ParseFromOldID(MarketID), Code);
    }

    /// <summary>
    /// The record file of a V3 reply (DataFormatV3.HqFile / CStruct), read from one data segment
    /// (after its 4-byte length when withLength is set, else from offset). Little-endian: int
    /// field count, int security count, int record length; then the <see cref="HqFieldInfo"/>s
    /// (8 bytes each) and the <see cref="HqIndex"/>es (24 bytes each); then the records, each
    /// holding the fields in order. Values read as in <see cref="HxFile"/>.
    /// </summary>
    public class HqFile
    {
        private const int HeadSize = 12;

        private readonly List<Dictionary<QuoteField, object>> records = new List<Dictionary<QuoteField, object>>();
        private DataSet dataSet;

        public List<HqFieldInfo> FieldInfos { get; } = new List<HqFieldInfo>();
        public List<HqIndex> Indexes { get; } = new List<HqIndex>();
        public bool IsBad { get; } = true;

        public HqFile(byte[] bytes, int offset) : this(bytes, offset, HxLongConversion.AsResponse, true)
        {
        }

        public unsafe HqFile(byte[] bytes, int offset, HxLongConversion conversion, bool withLength)
        {
            int start = withLength ? offset + 4 : offset;
            if (bytes == null || offset < 0 || start > bytes.Length - HeadSize)
            {
                return;
            }
            int end = withLength ? Math.Min(bytes.Length, start + Math.Max(0, BitConverter.ToInt32(bytes, offset))) : bytes.Length;
            int fieldCount = BitConverter.ToInt32(bytes, start);
            int indexCount = BitConverter.ToInt32(bytes, start + 4);
            int recordLength = BitConverter.ToInt32(bytes, start + 8);
            long recordsAt = (long)start + HeadSize + (long)fieldCount * sizeof(HqFieldInfo) + (long)indexCount * sizeof(HqIndex);
            if (fieldCount <= 0 || indexCount < 0 || recordLength <= 0 || recordsAt > end)
            {
                return;
            }
            fixed (byte* data = bytes)
            {
                for (int i = 0; i < fieldCount; i++)
                {
                    FieldInfos.Add(*(HqFieldInfo*)(data + start + HeadSize + i * sizeof(HqFieldInfo)));
                }
                for (int i = 0; i < indexCount; i++)
                {
                    Indexes.Add(*(HqIndex*)(data + start + HeadSize + fieldCount * sizeof(HqFieldInfo) + i * sizeof(HqIndex)));
                }
            }
            if (FieldInfos.Sum(f => (int)f.Width) > recordLength)
            {
                return;
            }
            for (long at = recordsAt; at + recordLength <= end; at += recordLength)
            {
                var record = new Dictionary<QuoteField, object>();
                int fieldAt = (int)at;
                foreach (HqFieldInfo field in FieldInfos)
                {
                    record[DataModelConstants.GetQuoteField(field.DataID, TradeClass.Stock)] = HxFile.ReadValue(bytes, fieldAt, field.Type, field.Width, conversion);
                    fieldAt += field.Width;
                }
                records.Add(record);
            }
            IsBad = false;
        }

        /// <summary>The records of each security (all records when the file names none).</summary>
        private IEnumerable<(HqIndex? index, IEnumerable<Dictionary<QuoteField, object>> records)> Runs =>
            Indexes.Count == 0
                ? new[] { ((HqIndex?)null, (IEnumerable<Dictionary<QuoteField, object>>)records) }
                : Indexes.Select(index => ((HqIndex?)index, records.Skip(Math.Max(0, index.RecordBegin)).Take(Math.Max(0, index.RecordCount))));

        /// <summary>
        /// One table a security, one "Field_&lt;id&gt;" column a field; the security's full code
        /// fills Field_5 when its records do not carry it.
        /// </summary>
        public DataSet data_set
        {
            get
            {
                if (dataSet == null)
                {
                    dataSet = new DataSet { DataSetName = "HqFile" };
                    foreach (var run in Runs)
                    {
                        var table = new DataTable($"DataTable_{dataSet.Tables.Count}");
                        foreach (HqFieldInfo info in FieldInfos.GroupBy(f => f.DataID).Select(g => g.First()))
                        {
                            table.Columns.Add($"Field_{info.DataID}", HxFile.IsText(info.Type) ? typeof(string) : typeof(double));
                        }
                        bool addCode = run.index.HasValue && !table.Columns.Contains("Field_5");
                        if (addCode)
                        {
                            table.Columns.Add("Field_5", typeof(string));
                        }
                        foreach (var record in run.records)
                        {
                            DataRow row = table.NewRow();
                            foreach (var pair in record)
                            {
                                row[$"Field_{pair.Key.FieldID}"] = pair.Value;
                            }
                            if (addCode)
                            {
                                row["Field_5"] = run.index.Value.Security.ToString();
                            }
                            table.Rows.Add(row);
                        }
                        dataSet.Tables.Add(table);
                    }
                }
                return dataSet;
            }
        }

        public void RecordToList(List<Dictionary<Field, object>> data)
        {
            data.AddRange(records.Select(record => record.ToDictionary(kv => (Field)kv.Key, kv => kv.Value)));
        }

        /// <summary>The records by security (the index's, else the record's full_code); later records overwrite earlier values.</summary>
        public void RecordToDic(Dictionary<Security, Dictionary<Field, object>> data)
        {
            foreach (var run in Runs)
            {
                foreach (var record in run.records)
                {
                    Security security = run.index?.Security
                        ?? (record.TryGetValue(QuoteFields.full_code, out object code) ? Security.FromString(code.ToString()) : Security.BadSecurity);
                    if (Security.IsNullOrBad(security))
                    {
                        continue;
                    }
                    if (!data.TryGetValue(security, out Dictionary<Field, object> values))
                    {
                        data[security] = values = new Dictionary<Field, object>();
                    }
                    foreach (var pair in record)
                    {
                        values[pair.Key] = pair.Value;
                    }
                }
            }
        }

        /// <summary>
        /// The records of each security's code as field id -> value text, only those whose
        /// transaction_amount reaches limit when a limit is given.
        /// </summary>
        public void RecordToSecurityAndDic(Dictionary<string, List<Dictionary<uint, string>>> data, int limit)
        {
            foreach (var run in Runs)
            {
                string code = run.index?.Code ?? string.Empty;
                if (!data.TryGetValue(code, out List<Dictionary<uint, string>> list))
                {
                    data[code] = list = new List<Dictionary<uint, string>>();
                }
                foreach (var record in run.records)
                {
                    if (limit > 0 && !(record.TryGetValue(QuoteFields.transaction_amount, out object amount) && amount is double d && d >= limit))
                    {
                        continue;
                    }
                    list.Add(record.ToDictionary(kv => kv.Key.FieldID, kv => Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture)));
                }
            }
        }
    }
}
