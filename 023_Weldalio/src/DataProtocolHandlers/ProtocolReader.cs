/*
 * Reads one received data block held in a byte buffer, using the HdV1FileFlag header found at
 * DataOffset. Each pointer-based accessor pins Buffer with fixed and checks that the header fits
 * before it parses anything; if it does not, the accessor returns an empty list or a default
 * struct instead of throwing. Layout decides whether records are read as one range or as one range
 * per bucket index, and GetRows, GetStockOrders and BuildDataSet all follow that choice. GetRows
 * and BuildDataSet cache their results. FillSecurityMap and Release push the cached rows into
 * DataPool, and Release also drops the row cache.
 */
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataProtocolHandlers
{
    internal partial class ProtocolReader
    {
        public const short MaxBufferSize = 14000;

        /// <summary>
        /// The array is stored by reference, not copied. With the default length of 0, DecodedText
        /// returns empty, and FileFlag returns default for any positive head size, because both are
        /// bounded by DataLength.
        /// </summary>
        public ProtocolReader(byte[] buffer, int offset, int length = 0)
        {
            Buffer = buffer;
            DataLength = length;
            DataOffset = offset;
        }

        /// <summary>
        /// Layout reads bit 0x40000000 of this header's lOptions. When that bit is set, records are
        /// read as one flat range even if bucket indexes exist.
        /// </summary>
        public UltiDataHead Header
        {
            get => header;
            set => header = value;
        }

        private UltiDataHead header;

        public string SourceName
        {
            get => sourceName;
            set => sourceName = value;
        }

        private string sourceName;

        #region 获取string
        /// <summary>
        /// Decodes the bytes from DataOffset as GBK, taking DataLength bytes but never past the
        /// buffer end. For example, a 100-byte buffer with offset 90 and DataLength 20 decodes only
        /// 10 bytes.
        /// </summary>
        public unsafe string DecodedText
        {
            get
            {
                if (DataOffset < 0 || Buffer.Length <= DataOffset)
                {
                    return string.Empty;
                }
                int length = Math.Min(DataLength, Buffer.Length - DataOffset);
                if (length <= 0)
                {
                    return string.Empty;
                }
                fixed (byte* bytes = Buffer)
                {
                    return WeldalioHelper.GbkEncoding.GetString(bytes + DataOffset, length);
                }
            }
        }
        #endregion

        public Direction Mode
        {
            get => mode;
            set => mode = value;
        }

        /// <summary>
        /// Passed to DataPool.MergeDataTable as a flag that is true only for Ascending.
        /// </summary>
        private Direction mode = Direction.Ascending;

        private List<HdV1BucketIndex> bucketIndexList = new List<HdV1BucketIndex>();

        internal int DataOffset
        {
            get => dataOffset;
            set { dataOffset = value; }
        }

        private int dataOffset;

        /// <summary>
        /// Set only by the constructor; the property setter is private.
        /// </summary>
        private int dataLength;

        internal int DataLength
        {
            get => dataLength;
            private set => dataLength = value;
        }

        /// <summary>
        /// Requires room for the fixed flag struct at DataOffset. It then requires the declared
        /// HeadSize to be at least the size that FieldCount and the options imply, and to fit in
        /// the rest of the buffer. For example, with a 1000-byte buffer, offset 0, StructHeadSize
        /// 400 and HeadSize 1200, it fails. The check uses Buffer.Length, not DataLength.
        /// </summary>
        private unsafe bool HeadFits(byte* data)
        {
            if (data == null || DataOffset < 0 || Buffer.Length - DataOffset < sizeof(HdV1FileFlag))
            {
                return false;
            }
            HdV1FileFlag* flag = (HdV1FileFlag*)(data + DataOffset);
            int headSize = flag->HeadSize;
            return headSize >= flag->StructHeadSize && headSize <= Buffer.Length - DataOffset;
        }

        /// <summary>
        /// Returns a copy of the header. Unlike HeadFits, it also rejects a HeadSize larger than
        /// DataLength. Each access re-reads the buffer.
        /// </summary>
        public unsafe HdV1FileFlag FileFlag
        {
            get
            {
                if (DataOffset < 0 || Buffer.Length - DataOffset < sizeof(HdV1FileFlag))
                {
                    return default(HdV1FileFlag);
                }
                fixed (byte* data = Buffer)
                {
                    HdV1FileFlag* ptr = (HdV1FileFlag*)(data + DataOffset);
                    if (ptr == null || ptr->HeadSize > DataLength)
                    {
                        return default(HdV1FileFlag);
                    }
                    return *ptr;
                }
            }
        }

        /// <summary>
        /// Builds a new list on every access; an unusable header gives an empty list, not null.
        /// </summary>
        public unsafe List<HdV1FieldDescr> FieldDescriptors
        {
            get
            {
                if (Buffer.Length == 0)
                {
                    return new List<HdV1FieldDescr>();
                }
                fixed (byte* data = Buffer)
                {
                    if (!HeadFits(data) || !HdV1FileFlag.GetFileDescrs(data + DataOffset, out var pArray))
                    {
                        return new List<HdV1FieldDescr>();
                    }
                    return pArray;
                }
            }
        }

        /// <summary>
        /// Copies the index head out of the pinned buffer, so the result stays valid after the
        /// fixed block ends.
        /// </summary>
        public unsafe HdV1IndexHead IndexHead
        {
            get
            {
                if (Buffer.Length == 0)
                {
                    return default(HdV1IndexHead);
                }
                fixed (byte* data = Buffer)
                {
                    if (data == null || !HeadFits(data) || !HdV1FileFlag.GetFileIndexHead(data + DataOffset, out var pHead))
                    {
                        return default(HdV1IndexHead);
                    }
                    return *pHead;
                }
            }
        }

        public unsafe List<HdV1BucketIndex> BucketIndexes
        {
            get
            {
                if (Buffer.Length == 0)
                {
                    return new List<HdV1BucketIndex>();
                }
                fixed (byte* data = Buffer)
                {
                    if (!HeadFits(data) || !HdV1FileFlag.GetFileIndexHead(data + DataOffset, out var pHead))
                    {
                        return new List<HdV1BucketIndex>();
                    }
                    // The bucket array is parsed starting at the index head and using the head's
                    // own IndexHeadSize.
                    if (!HdV1IndexHead.GetBucketIndex((byte*)pHead, pHead->IndexHeadSize, out var Array))
                    {
                        return new List<HdV1BucketIndex>();
                    }
                    return Array;
                }
            }
        }

        /// <summary>
        /// Reaches the buckets through the BK file head rather than directly through the index
        /// head. On any early failure, buckets stays null and bkHead stays default; bkHead can
        /// already be filled when a later step fails.
        /// </summary>
        public unsafe bool TryGetBuckets(out HxBkFileFlag bkHead, out List<HdV1BucketIndex> buckets)
        {
            buckets = null;
            bkHead = default(HxBkFileFlag);
            if (Buffer.Length == 0)
            {
                return false;
            }
            fixed (byte* ptr2 = Buffer)
            {
                if (!HeadFits(ptr2))
                {
                    return false;
                }
                byte* ptr = ptr2 + DataOffset;
                HdV1FileFlag* ptr3 = (HdV1FileFlag*)ptr;
                if (ptr3 == null || ptr3->HeadSize > DataLength)
                {
                    return false;
                }
                if (!HdV1FileFlag.GetFileBKFileHead(ptr, out var pBKHead))
                {
                    return false;
                }
                bkHead = *pBKHead;
                HdV1IndexHead* pHead;
                // The index head is looked for at HeadSize minus StructHeadSize bytes past the
                // start of the block.
                if (!pBKHead->GetIndexHead(ptr + ptr3->HeadSize - ptr3->StructHeadSize, out pHead))
                {
                    return false;
                }
                // The index head must fit in the space that HeadSize has beyond StructHeadSize.
                // For example, HeadSize 600 and StructHeadSize 400 leave 200 bytes, so an
                // IndexHeadSize of 250 is logged and rejected.
                if (pHead->IndexHeadSize > ptr3->HeadSize - ptr3->StructHeadSize)
                {
                    Logger.Error(StringTable.GetString643(), true);
                    return false;
                }
                return HdV1IndexHead.GetBucketIndex((byte*)pHead, pHead->IndexHeadSize, out buckets);
            }
        }

        /// <summary>
        /// Any flag text not found in the format table maps to Mode.Idle, which IsUnknownFormat
        /// tests for.
        /// </summary>
        private Mode HeadFileType => FileFlag.LookupFormat;
        internal bool IsUnknownFormat
        {
            get
            {
                return HeadFileType == DataProtocolHandlers.Mode.Idle;
            }
        }

        private int[] fieldTypes = Array.Empty<int>();

        private int[] FieldTypes
        {
            get => fieldTypes;
            set => fieldTypes = value;
        }

        /// <summary>
        /// Fills FieldTypes once from the header's descriptors, through GetDataType, and then
        /// serves every later call from that array. An index out of range yields 0. If FieldCount
        /// is 0 the array stays empty, so the fill is attempted again on the next call.
        /// </summary>
        private unsafe int GetFieldType(HdV1FileFlag* fileFlag, int index)
        {
            if (FieldTypes.Length == 0)
            {
                int fieldCount = fileFlag->FieldCount;
                FieldTypes = new int[fieldCount];
                fixed (int* pdwType = FieldTypes)
                {
                    fileFlag->GetDataType(pdwType, fileFlag, fieldCount, FieldDescriptors);
                }
            }
            return (index >= 0 && index < FieldTypes.Length) ? FieldTypes[index] : 0;
        }

        /// <summary>
        /// For Ascending, the two push sentinels become NaN and double.MinValue. For Descending,
        /// either bad-response sentinel becomes NaN. Any other value is returned still boxed as an
        /// int.
        /// </summary>
        private static object ConvertValue(int value, Direction direction)
        {
            if (direction == Direction.Ascending)
            {
                if ((uint)value == DoubleExtension.HxLongPushBad)
                {
                    return double.NaN;
                }
                if ((uint)value == DoubleExtension.HxLongPushNoUpdate)
                {
                    return double.MinValue;
                }
            }
            else if (direction == Direction.Descending && ((uint)value == DoubleExtension.HxLongBadResponse1 || (uint)value == DoubleExtension.HxLongBadResponse2))
            {
                return double.NaN;
            }

            return value;
        }

        /// <summary>
        /// The cast to uint drops the fraction before comparing with the sentinels, so 5.7 is
        /// compared as 5. Values that match nothing are returned as the original double.
        /// </summary>
        private static object ConvertValue(double value, Direction direction)
        {
            if (direction == Direction.Ascending)
            {
                if ((uint)value == DoubleExtension.HxLongPushBad)
                {
                    return double.NaN;
                }
                if ((uint)value == DoubleExtension.HxLongPushNoUpdate)
                {
                    return double.MinValue;
                }
            }
            else if (direction == Direction.Descending && ((uint)value == DoubleExtension.HxLongBadResponse1 || (uint)value == DoubleExtension.HxLongBadResponse2))
            {
                return double.NaN;
            }

            return value;
        }

        /// <summary>
        /// Skips leading 0xFF bytes and stops at the first zero byte or at length. For bytes FF FF
        /// 41 42 00 43 with length 6, i becomes 2 and end becomes 4, so the two bytes at positions
        /// 2 and 3 are decoded. A field made only of 0xFF bytes gives an empty string.
        /// </summary>
        private unsafe string ReadString(byte* source, int length)
        {
            if (length <= 0)
            {
                return string.Empty;
            }
            int i;
            for (i = 0; i < length && source[i] == byte.MaxValue; i++)
            {
            }
            if (i >= length)
            {
                return string.Empty;
            }
            int end = i;
            while (end < length && source[end] != 0)
            {
                end++;
            }
            int byteCount = Math.Min(end, length) - i;
            return WeldalioHelper.GbkEncoding.GetString(source + i, byteCount);
        }

        /// <summary>
        /// Layout returns only Flat or Indexed, and the switches below handle only those two
        /// values.
        /// </summary>
        private enum RecordLayout
        {
            Flat,
            Indexed,
            Reserved
        }

        /// <summary>
        /// Flat is used when there are no index entries, when there is no bucket list, or when bit
        /// 0x40000000 of Header.lOptions is set. Each access re-parses IndexHead and BucketIndexes
        /// from the buffer.
        /// </summary>
        private RecordLayout Layout
        {
            get
            {
                if (IndexHead.IndexCount <= 0 || BucketIndexes == null || (Header.lOptions & 0x40000000) != 0)
                {
                    return RecordLayout.Flat;
                }
                return RecordLayout.Indexed;
            }
        }

        /// <summary>
        /// Built on first access and then reused until dataSet is set back to null. Flat produces
        /// one table covering every record; Indexed produces one table per bucket.
        /// </summary>
        internal DataSet BuildDataSet
        {
            get
            {
                if (dataSet == null)
                {
                    dataSet = new DataSet
                    {
                        DataSetName = StringTable.GetString649()
                    };
                    switch (Layout)
                    {
                        case RecordLayout.Flat:
                            {
                                DataTable table2 = CreateTable(0, FileFlag.RecordCount);
                                dataSet.Tables.Add(table2);
                                break;
                            }
                        case RecordLayout.Indexed:
                            {
                                foreach (HdV1BucketIndex item in BucketIndexes)
                                {
                                    DataTable dataTable = CreateTable(item.RecordBegin, item.RecordCount);
                                    // A full_code column is added only when the table lacks one.
                                    // The value is written into the first row only, because the
                                    // loop breaks after one pass, and a table with no rows gets no
                                    // value.
                                    string columnName = QuoteFields.full_code.ToString();
                                    if (!dataTable.Columns.Contains(columnName))
                                    {
                                        DataColumn dataColumn = new DataColumn(columnName, typeof(string))
                                        {
                                            ReadOnly = false,
                                            ColumnMapping = MappingType.Attribute
                                        };
                                        dataTable.Columns.Add(dataColumn);
                                        string fullCode = string.Format(StringTable.Text71(), item.Market, item.Code);
                                        for (int i = 0; i < dataTable.Rows.Count; i++)
                                        {
                                            DataRow dataRow = dataTable.Rows[i];
                                            dataRow[columnName] = fullCode;
                                            break;
                                        }
                                    }
                                    dataSet.Tables.Add(dataTable);
                                }
                                break;
                            }
                    }
                }
                return dataSet;
            }
        }

        /// <summary>
        /// Not cached, so each call reads the records again. The flat case passes a default bucket.
        /// </summary>
        public List<StockOrderData> GetStockOrders()
        {
            List<StockOrderData> list = new List<StockOrderData>();
            switch (Layout)
            {
                case RecordLayout.Flat:
                    {
                        List<StockOrderData> collection2 = ReadStockOrders(0, FileFlag.RecordCount, default(HdV1BucketIndex));
                        list.AddRange(collection2);
                        break;
                    }
                case RecordLayout.Indexed:
                    {
                        foreach (HdV1BucketIndex item in BucketIndexes)
                        {
                            List<StockOrderData> collection = ReadStockOrders(item.RecordBegin, item.RecordCount, item);
                            list.AddRange(collection);
                        }
                        break;
                    }
            }
            return list;
        }

        /// <summary>
        /// Cache for GetRows: null means the rows have not been read yet. Release empties it and
        /// then resets it to null.
        /// </summary>
        internal List<Dictionary<QuoteField, object>> resultRows;

        /// <summary>
        /// Reads once and returns the same list on later calls. In the indexed case, only the first
        /// row of each bucket gets a full_code entry, and only if it does not already have one; an
        /// empty bucket adds nothing.
        /// </summary>
        public List<Dictionary<QuoteField, object>> GetRows()
        {
            if (resultRows == null)
            {
                resultRows = new List<Dictionary<QuoteField, object>>();
                switch (Layout)
                {
                    case RecordLayout.Flat:
                        {
                            List<Dictionary<QuoteField, object>> collection2 = ReadRecords(0, FileFlag.RecordCount);
                            resultRows.AddRange(collection2);
                            break;
                        }
                    case RecordLayout.Indexed:
                        {
                            foreach (HdV1BucketIndex item in BucketIndexes)
                            {
                                List<Dictionary<QuoteField, object>> collection = ReadRecords(item.RecordBegin, item.RecordCount);
                                string code = string.Format(StringTable.Text71(), item.Market, item.Code);
                                Dictionary<QuoteField, object> dictionary = collection.FirstOrDefault();
                                if (dictionary != null && !dictionary.TryGetValue(QuoteFields.full_code, out var _))
                                {
                                    dictionary[QuoteFields.full_code] = code;
                                }
                                resultRows.AddRange(collection);
                            }
                            break;
                        }
                }
            }
            return resultRows;
        }

        /// <summary>
        /// Holds the caller's array itself, so changes the caller makes later are seen by every
        /// accessor.
        /// </summary>
        private byte[] buffer;
        private byte[] Buffer
        {
            get => buffer;
            set => buffer = value;
        }

        internal DataSet dataSet = null;

        /// <summary>
        /// Works on the cached rows in place. HQ finance fields holding an HxTimeLong are replaced
        /// by its dValue. Each row is then merged into DataPool, which returns the Security it
        /// belongs to, and the row's keys are appended to that security's list or stored as a new
        /// entry.
        /// </summary>
        public void FillSecurityMap(Dictionary<Security, List<QuoteField>> securityMap)
        {
            var tmpList = GetRows();
            List<QuoteField> tmpKeyList;
            Security tmpHashCode;

            foreach (var tmp in tmpList)
            {
                // The keys are copied first, so the loop can overwrite values while it walks the
                // list. The same copy is what ends up in securityMap.
                tmpKeyList = tmp.Keys.ToList();
                foreach (QuoteField _field in tmpKeyList)
                {
                    if (_field.IsBelongsToHQFinance() && tmp[_field] is HxTimeLong tmpValue)
                    {
                        tmp[_field] = tmpValue.dValue;
                    }
                }
                tmpHashCode = DataPool.MergeDataTable(tmp, Mode == Direction.Ascending);

                if (securityMap.ContainsKey(tmpHashCode) && securityMap[tmpHashCode] != tmpKeyList)
                    securityMap[tmpHashCode].AddRange(tmpKeyList);
                else
                    securityMap[tmpHashCode] = tmpKeyList;
            }
        }

        /// <summary>
        /// Applies the same HxTimeLong conversion and DataPool merge as FillSecurityMap, without
        /// recording keys. Clear empties the very list that GetRows handed out, so callers holding
        /// it see no rows. The next GetRows reads the buffer again.
        /// </summary>
        public void Release()
        {
            var tmpList = GetRows();
            List<QuoteField> tmpKeyList;

            foreach (var tmp in tmpList)
            {
                tmpKeyList = tmp.Keys.ToList();
                foreach (QuoteField _field in tmpKeyList)
                {
                    if (_field.IsBelongsToHQFinance() && tmp[_field] is HxTimeLong tmpValue)
                    {
                        tmp[_field] = tmpValue.dValue;
                    }
                }
                DataPool.MergeDataTable(tmp, Mode == Direction.Ascending);
            }
            resultRows?.Clear();
            resultRows = null;
        }
    }
}
