/*
 * Wraps one server response packet and derives several views from its raw bytes, most of them
 * cached in fields so each is built once per instance. FromBinaryPack must run first: it wraps the
 * pack in an OffsetPackLayout whose header gives the result code, request ID, pack kind and
 * sub-kind, and whose offsets locate each record. Record views build a QuotationAnalysis per
 * offset, reading in ascending direction for push responses and descending otherwise, and turn
 * them into DataTables, field dictionaries or per-security change maps. GetDecodedBytes transforms
 * the body once and shares the cached array with AsString, AsBytes and ParseInfoContents. PushKey
 * combines these views to find the security a packet belongs to and builds the shared push key
 * from the request ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using App.Parsing;
using App.Text;
using DataProtocolHandlers;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using PackLayouts;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 尝试在<c>IResponse.Response</c>二进制里提前读出所有关键信息，避免反复读取和结构化数据
    /// </summary>
    public class DataResponseV2 : DataResponse
    {
        public Security requestSecurity
        {
            get => _requestSecurity;
            set => _requestSecurity = value;
        }

        /// <summary>
        /// Hidden from debugger windows; the public requestSecurity property exposes the same
        /// value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Security _requestSecurity;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private OffsetPackLayout _binaryPack = null;
        /// <summary>
        /// Returned by InstanceID only until a pack is set; the starting -1 keeps IsPushResponse
        /// false for a response that has no pack yet.
        /// </summary>
        private int _instanceId = -1;

        /// <summary>
        /// AsString compares this object's ToString() with "Quote" when choosing the encoding of a
        /// transformed payload; null or any other value leads to GBK.
        /// </summary>
        public object requestInfo;

        private OffsetPackLayout BinaryPack
        {
            get => _binaryPack;
            set => _binaryPack = value;
        }

        /// <summary>
        /// 从服务端返回包头中获取InstanceID
        /// </summary>
        public override int InstanceID
        {
            get
            {
                // Once a pack is present the header's instance ID wins, so a value given to the
                // setter only matters before FromBinaryPack.
                if (BinaryPack == null)
                {
                    return this._instanceId;
                }

                return BinaryPack.GetInstanceId();
            }

            set => this._instanceId = value;
        }

        /// <summary>
        /// Cache for GetFirstQuoteFields; it stays null when decoding fails or finds no records, so
        /// those cases are decoded again on the next call.
        /// </summary>
        private Dictionary<QuoteField, FieldValue> m_FieldLib;

        private bool _infoFetched = false;

        /// <summary>
        /// Set through the write-only IsCandleData; AsOriginalDataSet reads it to take Bk5Table
        /// instead of MainTable from each record, and because that DataSet is cached, changing the
        /// flag after the first call has no effect.
        /// </summary>
        private bool _isCandleData = false;

        private List<Dictionary<Field, FieldValue>> _fieldValueList;

        /// <summary>
        /// Starts as an empty list, not null; GetListDictionary rebuilds whenever the list is null
        /// or empty, so a response with no mergeable records is parsed again on every call.
        /// </summary>
        private List<Dictionary<Field, object>> _dicData = new List<Dictionary<Field, object>>();

        /// <summary>
        /// The index resolver and the append step are passed together to
        /// QuotationAnalysis.MergeInto by AsListDictionary; by default they are the static
        /// JudgeIndex and JudgeListDicFieldGroup below.
        /// </summary>
        private Func<bool, Hashtable, Hashtable, int, Dictionary<Field, object>, int, int> _resolveRecordIndex = JudgeIndex;

        private Action<List<Dictionary<Field, object>>, int, Dictionary<Field, object>> _appendRecord = JudgeListDicFieldGroup;

        private DataTable _dtMerge = null;

        /// <summary>
        /// Only AsPushChanged and AsSecurityDic lock on this object; the other lazily filled caches
        /// are assigned without a lock.
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// Built once by AsPushChanged and returned by reference on later calls; _ArouseChanged
        /// writes into it.
        /// </summary>
        private Dictionary<Security, List<QuoteField>> _pairChanges;

        /// <summary>
        ///     返回XML格式的数据
        /// </summary>
        /// <returns></returns>
        public override string ToXml()
        {
            if (IsBad)
            {
                return String.Empty;
            }

            // Pack kind picks the serializer: Spot records become DataSet XML, Futures bodies
            // become text wrapped in a String element, and Options bodies go through
            // ParseInfoContents.
            switch (BinaryPack.GetPackKind())
            {
                case ChannelKind.Spot:
                    return DataSetToXml();
                case ChannelKind.Futures:
                    return WrapStringContent();
                case ChannelKind.Options:
                    return ParseInfoContents();
                default:
                    if (BinaryPack.GetHeader().ResultCode == 0)
                    {
                        return String.Empty;
                    }
                    else
                    {
                        return String.Format("No Info Service's RequestID:{0}", BinaryPack.GetPackKind());
                    }
            }
        }

        /// <summary>
        ///     统一标准格式的结果集XML，适用于返回所有实时行情数据和查询数据
        /// </summary>
        /// <returns></returns>
        internal string DataSetToXml()
        {
            // Any kind other than Spot yields an empty string, also when this is called directly
            // instead of through ToXml.
            if (!(BinaryPack.GetPackKind() == ChannelKind.Spot))
            {
                return String.Empty;
            }
           
            // The DataSet comes from the cache in AsOriginalDataSet, so repeated calls only redo
            // the XML writing.
            DataSet ds = AsOriginalDataSet();
            string xml = string.Empty;
            using (var sw = new System.IO.StringWriter())
            {
                // IgnoreSchema writes the rows without an inline XSD; the DataSet name FlData
                // becomes the root element and each Data_n table name becomes a row element.
                ds.WriteXml(sw, XmlWriteMode.IgnoreSchema);
                xml = sw.ToString();
            }

            return xml;
        }

        /// <summary>
        /// 读取负载末尾的提示性字符
        /// </summary>
        internal unsafe string ReadTrailingText()
        {
            try
            {
                // The body begins with an Int32 giving the size of the block that follows;
                // trailing text exists only when that size is above 4 and smaller than the data
                // length minus the 4-byte prefix.
                int DelaySize = 0;
                fixed (byte* ptrFullBytes = BinaryPack.FullPack.FullBytes)
                {
                    DelaySize = BitConverter.ToInt32(BinaryPack.FullPack.FullBytes, BinaryPack.GetBodyStart());
                }

                if (DelaySize > 4)
                {
                    // Example: data length 100 with size 96 means the block fills the body and
                    // there is no text; size 80 leaves 100 - 80 - 4 = 16 ASCII bytes starting at
                    // body start + 84.
                    if (DelaySize == BinaryPack.GetDataLength() - 4)
                    {
                        //  没有提示性字符
                    }
                    else
                    {
                        string strDelayInfo = ASCIIEncoding.ASCII.GetString(
                            BinaryPack.FullPack.FullBytes, BinaryPack.GetBodyStart() + 4 + DelaySize,
                            BinaryPack.GetDataLength() - DelaySize - 4);

                        return strDelayInfo;
                    }
                }
            }
            catch (Exception)
            {

            }

            // Any exception, such as an offset past the end of the buffer, ends here with an empty
            // string, the same result as having no text.
            return String.Empty;
        }

        /// <summary>
        ///     第一笔报价分析数据。
        /// </summary>
        /// <returns></returns>
        internal Dictionary<QuoteField, FieldValue> GetFirstQuoteFields()
        {
            if (IsBad)
            {
                return null;
            }

            if (this.m_FieldLib != null)
            {
                return this.m_FieldLib;
            }

            // 单笔行情反序列化
            List<QuotationAnalysis> list = new List<QuotationAnalysis>();
            try
            {
                if (list.Count == 0)
                {
                    bool bvalue = this.IsPushResponse;
                    // Push responses (InstanceID 0) are read in ascending direction and request
                    // replies in descending; every method here that builds a QuotationAnalysis
                    // makes the same choice.
                    Direction eversion = Direction.Descending;
                    if (bvalue)
                    {
                        eversion = Direction.Ascending;
                    }

                    // Unlike the DataSet and push-change views, no record is skipped for the Other
                    // category here, so the record at the first offset is the one returned.
                    foreach (int indexStart in BinaryPack.GetOffsets())
                    {
                        QuotationAnalysis analysis =
                            new QuotationAnalysis(BinaryPack.FullPack.FullBytes, indexStart, eversion);
                        list.Add(analysis);
                    }
                }

                if (list.Count == 0)
                {
                    return null;
                }
            }
            catch (Exception)
            {
                // Any decoding exception gives null, which both security lookups in PushKey
                // accept.
                return null;
            }

            // Only the first record's Content() is kept and returned.
            this.m_FieldLib = list.First().Content();
           
            return this.m_FieldLib;
        }

        /// <summary>
        /// 解析信息类协议
        /// </summary>
        /// <returns></returns>
        internal string ParseInfoContents()
        {
            // The payload always goes through GetDecodedBytes, which throws
            // NotImplementedException when the sub-kind is neither ModeFull nor ModeFast.
            var fullbytes = GetDecodedBytes();
            // The buffer must hold a 4-byte prefix plus one ETagHead; a shorter or null buffer
            // gives an empty string.
            if (fullbytes == null || fullbytes.Length < 4 + Marshal.SizeOf<ETagHead>())
            {
                return String.Empty;
            }
            ETagHead head = WeldalioHelper.BytesToStruct<ETagHead>(fullbytes, 4);
            var num = head.packcount;
            var list = new List<InfoContent>();
            // Entries start right after the ETagHead and lie back to back; packcount says how many
            // to read.
            var startindex = 4 + Marshal.SizeOf(head);
            for (var i = 0; i < num; i++)
            {
                // Reading stops early when fewer bytes remain than one PacketHeader needs; the
                // check covers only the header, and GetString throws ArgumentOutOfRangeException
                // if a following length runs past the buffer.
                if (startindex < 0 || startindex > fullbytes.Length - Marshal.SizeOf<PacketHeader>())
                {
                    break;
                }
                var body = new InfoContent();
                PacketHeader type = WeldalioHelper.BytesToStruct<PacketHeader>(fullbytes, startindex);
                // Each entry is a PacketHeader followed by four GBK strings whose byte lengths are
                // the header's Tag, Count, Index and Extra, in that order, with startindex
                // advanced inside each call. Example: a header at s of size H with Tag 6 and Count
                // 20 puts Name at s+H (6 bytes) and Url at s+H+6 (20 bytes).
                body.Name = WeldalioHelper.GbkEncoding.GetString(fullbytes, startindex += Marshal.SizeOf(type), type.Tag);
                body.Url = WeldalioHelper.GbkEncoding.GetString(fullbytes, startindex += type.Tag, type.Count);
                body.Extra = WeldalioHelper.GbkEncoding.GetString(fullbytes, startindex += type.Count, type.Index);
                body.Appendix = WeldalioHelper.GbkEncoding.GetString(fullbytes, startindex += type.Index, type.Extra);
                list.Add(body);
                // After Appendix, startindex moves past its Extra bytes to the next entry's
                // header.
                startindex += type.Extra;
            }

            return String.Empty;
        }

        internal string WrapStringContent()
        {
            // ToXml uses this for Futures packs; AsString supplies the text.
            return "<String>" + this.AsString() + "</String>";
        }

        /// <summary>
        /// 防止多次压缩和多次拷贝
        /// </summary>
        public byte[] AsBytes()
        {
            // Returns the cached array itself, so a caller that changes its bytes changes what
            // AsString and ParseInfoContents read afterwards.
            return GetDecodedBytes();
        }

        /// <summary>
        /// 是否字符串
        /// </summary>
        public bool IsString
        {
            // These three flags follow the ToXml branches: Futures is text, Spot is record data
            // and Options is binary info content.
            get { return BinaryPack.GetPackKind() == ChannelKind.Futures; }
        }

        /// <summary>
        /// 是否文件
        /// </summary>
        public bool IsHxFile
        {
            get { return BinaryPack.GetPackKind() == ChannelKind.Spot; }
        }

        /// <summary>
        /// 是否二进制
        /// </summary>
        public bool IsBinary
        {
            get { return BinaryPack.GetPackKind() == ChannelKind.Options; }
        }

        /// <summary>
        /// 是否压缩处理
        /// </summary>
        public bool IsCompress
        {
            // Any non-zero sub-kind counts as compressed; GetDecodedBytes accepts only ModeFull
            // and ModeFast.
            get { return BinaryPack.GetSubKind() != 0; }
        }

        public int Size
        {
            // Measured on the original pack's bytes, not on the decoded payload.
            get { return this.BinaryPack._OriginalPack.FullBytes.Length; }
        }

        /// <summary>
        /// 字符串型
        /// </summary>
        public override unsafe string AsString()
        {
            if (IsBad)
            {
                return "没有数据";
            }
            else if (BinaryPack.GetSubKind() == TransferMode.ModeNone)
            {
                // Plain text starts after the 4-byte length prefix; data length 10 gives 6 GBK
                // bytes read from body start + 4.
                if (BinaryPack.GetDataLength() == 0)
                {
                    return String.Empty;
                }
                else
                    return WeldalioHelper.GbkEncoding.GetString(BinaryPack.FullPack.FullBytes, BinaryPack.GetBodyStart() + 4,
                                BinaryPack.GetDataLength() - 4);
            }
            else
            {
                byte[] decodedBytes = GetDecodedBytes();
                {
                    // A transformed payload carries its own Int32 byte count at offset 0, and the
                    // text follows at offset 4; a count of 0 or less gives an empty string.
                    int StringCount = BitConverter.ToInt32(decodedBytes, 0);
                    if (StringCount > 0)
                    {
                        string rtnValue = string.Empty;
                        // UTF-8 is used only when requestInfo reads "Quote" and the request's ID
                        // is 1007; every other case decodes GBK.
                        if (this.requestInfo != null && this.requestInfo.ToString() == "Quote")
                        {
                            if ((this.Request as DataRequestV2).RequestType.RequestID == 1007) 
                            {
                                // GetDecodedBytes is called again here, but it returns the array
                                // cached above, so the body is not transformed a second time.
                                rtnValue = Encoding.UTF8.GetString(GetDecodedBytes(), 4, StringCount);
                            }
                            else
                            {
                                rtnValue = WeldalioHelper.GbkEncoding.GetString(GetDecodedBytes(), 4, StringCount);
                            }
                        }
                        else
                        {
                            rtnValue = WeldalioHelper.GbkEncoding.GetString(GetDecodedBytes(), 4, StringCount);
                        }
                        return rtnValue;
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// 根据QuoteField返回一个DataColumn
        /// </summary>
        /// <param name="table"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static DataColumn QuoteFieldToDataColumn(DataTable table, QuoteField field)
        {
            // Matching uses Contains, so a column whose name merely includes the field's text also
            // matches; the first such column in column order is returned, and null if none
            // matches.
            foreach (DataColumn column in table.Columns)
            {
                if (column.ColumnName.Contains(field.ToString()))
                {
                    return column;
                }
            }

            return null;
        }

        bool CanGetInfo()
        {
            return !_infoFetched;
        }

        /// <summary>
        /// 是否为K线数据
        /// </summary>
        public bool IsCandleData
        {
            set
            {
                _isCandleData = value;
            }
        }

        public List<Dictionary<Field, FieldValue>> GetDataSetToDictionaryList()
        {
            // Built once from AsMergedSingleDataTable and cached, so it holds the same rows as
            // that merged table.
            if (_fieldValueList == null)
            {
                _fieldValueList = WeldalioHelper.DataSetToDictionaryList(this.AsMergedSingleDataTable());
            }

            return _fieldValueList;
        }

        public List<Dictionary<Field, object>> GetListDictionary()
        {
            try
            {
                // Exceptions are logged and swallowed; the caller then gets whatever _dicData
                // held, normally an empty list that is rebuilt on the next call.
                if (_dicData == null || !_dicData.Any())
                {
                    _dicData = AsListDictionary();
                }
            }
            catch (Exception e)
            {
                Logger.Error("提取字典列表时出现异常:" + e.Message + ",堆栈:" + e.StackTrace, true);
            }
            return _dicData;
        }

        /// <summary>
        /// Finds the key whose text equals fieldKey and looks its value up in htName. A first-seen
        /// value is stored with lastIndex and gives (false, -1), a repeat gives (true, the index
        /// stored on first sight), and a missing key gives (false, 0).
        /// </summary>
        private static (bool Finded, int Index) JudgeFieldIndex(Dictionary<Field, object> dicFd, Hashtable htName, string fieldKey, int lastIndex)
        {
            const bool DEFAULT_RETURN = false;
            Field fieldDate = dicFd.Keys.FirstOrDefault(field => field.ToString() == fieldKey);

            if (fieldDate is null || !dicFd.TryGetValue(fieldDate, out object value))
            {
                return (DEFAULT_RETURN, 0);
            }

            // Hashtable returns null for an absent key, and the cast turns that into an int? with
            // no value.
            int? oldIndex = (int?)htName[value];
            if (!oldIndex.HasValue)
            {
                htName.Add(value, lastIndex);
                return (DEFAULT_RETURN, -1);
            }
            return (true, oldIndex.Value);
        }

        /// <summary>
        /// Chooses which existing record a new one merges into; without hashing it returns -1,
        /// meaning append. Both lookups run before either result is tested, so a record's time and
        /// date are both registered even when the time already matched.
        /// </summary>
        private static int JudgeIndex(bool selectinHash,
                                     Hashtable htTime,
                                     Hashtable htDate,
                                     int lastIndex,
                                     Dictionary<Field, object> dicFd,
                                     int listCount)
        {
            if (!selectinHash)
            {
                return -1;
            }

            // listCount is what gets stored for a new value. Example: listCount 3 and an unseen
            // time T stores T -> 3, and a later record with T resolves to 3; a time match wins
            // over a date match, and with neither, lastIndex is returned unchanged.
            var (EqualTime, SamrTimeIndex) = JudgeFieldIndex(dicFd, htTime, StringTable.Text79(), listCount);
            var (EqualDate, SamrDateIndex) = JudgeFieldIndex(dicFd, htDate, StringTable.CachedString937(), listCount);
            if (EqualTime)
            {
                return SamrTimeIndex;
            }
            if (EqualDate)
            {
                return SamrDateIndex;
            }

            return lastIndex;
        }

        /// <summary>
        /// A target index below 0 or at or past the end appends dicFd as a new record; otherwise
        /// its entries go into the existing record with TryAdd, so keys already there keep their
        /// old values. Example: {Time: T, Price: 10} plus {Time: T, Volume: 5} gives {Time: T,
        /// Price: 10, Volume: 5}.
        /// </summary>
        private static void JudgeListDicFieldGroup(List<Dictionary<Field, object>> listDicFd, int findex, Dictionary<Field, object> dicFd)
        {
            // findex无效或超出list长度时，添加至末尾
            if (findex < 0)
            {
                listDicFd.Add(dicFd);
            }
            else
            {
                if (findex >= listDicFd.Count)
                {
                    listDicFd.Add(dicFd);
                }
                else
                {

                    // Aggregate serves only as a loop over dicFd's pairs; the same list instance
                    // is passed through each step.
                    dicFd.Aggregate(listDicFd, (list, kp) =>
                    {
                        list[findex].TryAdd(kp.Key, kp.Value);
                        return list;
                    });
                }
            }
        }

        /// <summary>
        /// Builds one QuotationAnalysis per offset with no category filter and sums each record's
        /// DataHead.isassdata1 into repeatCount, which AsListDictionary uses as a capacity hint. A
        /// missing pack or offset list gives an empty list and 0.
        /// </summary>
        private (List<QuotationAnalysis> QuotationAnalysis, int RepeatCount) Readchange()
        {
            bool bvalue = this.IsPushResponse;
            Direction eversion = Direction.Descending;
            if (bvalue)
            {
                eversion = Direction.Ascending;
            }
            int repeatCount = 0;

            // 单笔行情反序列化
            List<QuotationAnalysis> list = new List<QuotationAnalysis>();
            if (this.BinaryPack == null)
            {
                return (list, repeatCount);
            }
            List<int> repeatInfo = this.BinaryPack.GetOffsets();
            if (repeatInfo == null)
            {
                return (list, repeatCount);
            }
            repeatInfo.Aggregate(list, (List<QuotationAnalysis> qlist, int indexStart) =>
            {
                QuotationAnalysis quotationAnalysis = new QuotationAnalysis(this.BinaryPack.FullPack.FullBytes, indexStart, eversion);
                // repeatCount is captured by the lambda, so the total is complete once Aggregate
                // returns.
                repeatCount += quotationAnalysis.DataHead.isassdata1;
                qlist.Add(quotationAnalysis);
                return qlist;
            });
            return (list, repeatCount);
        }

        public List<Dictionary<Field, object>> AsListDictionary()
        {
            // Without a pack the result is a new empty list, which GetListDictionary stores and
            // tries to rebuild on the next call.
            if (this.BinaryPack == null)
            {
                return new List<Dictionary<Field, object>>();
            }

            var (Quotation, Count) = this.Readchange();
            // Count only sizes the list and the two hashtables; it does not limit how many records
            // are merged.
            var retValue = new List<Dictionary<Field, object>>(Count);

            var htTime = new Hashtable(Count);
            var htDate = new Hashtable(Count);
            // Hash-based grouping is on only when the pack has more than one offset; a null offset
            // list also turns it off, because the lifted comparison with null is false, and
            // JudgeIndex then returns -1 for every record.
            var selectinhash = this.BinaryPack.GetOffsets()?.Count > 1;
            return Quotation.Aggregate(retValue,
                (list, qu) =>
                {
                    // 数据整合
                    if (qu.GetCategory() != Category2.Other && !qu.IsBaseHead())
                    {
                        qu.MergeInto(selectinhash, list, htTime, htDate, _resolveRecordIndex, _appendRecord);
                    }

                    return list;
                });
        }

        /// <summary>
        ///     将DataSet对象转换为DataTable。
        ///     如果DataSet对象中有多个DataTable，这些DataTable可以共享相同的字段结构时，合并这些DataTable为一个
        ///     如果不能共享相同的字段结构，就选择第一个来Merge
        /// </summary>
        /// <returns><c>DataTable</c></returns>
        public override DataTable AsMergedSingleDataTable()
        {
            // Cached in _dtMerge; the first table is copied, so rows merged in do not land in the
            // cached DataSet's first table.
            if (_dtMerge != null)
            {
                return _dtMerge;
            }

            DataSet ds = this.AsOriginalDataSet();
            if (ds == null)
            {
                // No pack means AsOriginalDataSet returns null; an empty table is returned and
                // nothing is cached.
                return new DataTable();
            }

            foreach (DataTable dt in ds.Tables)
            {
                if (_dtMerge == null)
                {
                    _dtMerge = dt.Copy();
                }
                else
                {
                    // When both tables have the column named by StringTable.Text79(), it becomes
                    // each table's primary key and Merge updates rows with equal key values
                    // instead of adding them. Setting the key throws if a table holds duplicate
                    // values in that column, and the exception is not caught here.
                    if (_dtMerge.Columns.IndexOf(StringTable.Text79()) >= 0 && dt.Columns.IndexOf(StringTable.Text79()) >= 0)
                    {
                        _dtMerge.PrimaryKey = new[] { _dtMerge.Columns[StringTable.Text79()] };
                        dt.PrimaryKey = new[] { dt.Columns[StringTable.Text79()] };
                        _dtMerge.Merge(dt);
                    }
                    else if (_dtMerge.Columns.IndexOf(StringTable.CachedString937()) >= 0 && dt.Columns.IndexOf(StringTable.CachedString937()) >= 0)
                    {
                        _dtMerge.PrimaryKey = new[] { _dtMerge.Columns[StringTable.CachedString937()] };
                        dt.PrimaryKey = new[] { dt.Columns[StringTable.CachedString937()] };
                        _dtMerge.Merge(dt);
                    }
                    else
                    {
                        _dtMerge.Merge(dt);
                        int i = 0;
                        // With no shared key column, row i of dt is copied column by column onto
                        // row i of the merged table; merged rows past dt's row count keep their
                        // values.
                        foreach (DataRow dr_m in _dtMerge.Rows)
                        {
                            if (i < dt.Rows.Count)
                            {
                                DataRow dr_o = dt.Rows[i];
                                foreach (DataColumn dc_o in dt.Columns)
                                {
                                    dr_m[dc_o.ColumnName] = dr_o[dc_o.ColumnName];
                                }
                            }
                            i++;
                        }
                    }


                }
            }

            // A DataSet with no tables leaves _dtMerge null; an empty table is returned, and the
            // build is repeated on the next call.
            if (_dtMerge == null)
            {
                return new DataTable();
            }

            return _dtMerge;
        }



        /// <summary>
        /// 推送的变更包。
        /// </summary>
        public override Dictionary<Security, List<QuoteField>> AsPushChanged()
        {
            // The lock makes concurrent first calls build the dictionary only once; later callers
            // get the same instance.
            lock (_syncRoot)
            {
                if (_pairChanges != null)
                {
                    return _pairChanges;
                }

                // Assigned before parsing, so if parsing throws, later calls return this empty or
                // partly filled dictionary instead of trying again.
                _pairChanges = new Dictionary<Security, List<QuoteField>>();

                // 单笔行情反序列化
                List<QuotationAnalysis> list = new List<QuotationAnalysis>();
                if (list.Count == 0)
                {
                    if (this.BinaryPack == null)
                    {
                        return _pairChanges;
                    }
                    bool bvalue = this.IsPushResponse;
                    Direction eversion = Direction.Descending;
                    if (bvalue)
                    {
                        eversion = Direction.Ascending;
                    }

                    int fullcount = 0;
                    // Other-category records are skipped and do not count toward the limit;
                    // collection stops once the number kept reaches the header's RepeatInfoNum100.
                    // Example: a limit of 3 with five usable records keeps the first three, and a
                    // limit of 0 or less still keeps one, because the check runs after each add.
                    foreach (int indexStart in BinaryPack.GetOffsets())
                    {
                        QuotationAnalysis quotationAnalysis = new QuotationAnalysis(BinaryPack.FullPack.FullBytes, indexStart, eversion);
                        if (quotationAnalysis.GetCategory() == Category2.Other)
                        {
                            continue;
                        }
                        list.Add(quotationAnalysis);
                        fullcount += 1;
                        if (fullcount >= this.BinaryPack.GetHeader().RepeatInfoNum100)
                        {
                            break;
                        }
                    }
                }
                // Each kept record adds its changes to _pairChanges through BuildPushChanged.
                list.ForEach(_ArouseChanged);
                return _pairChanges;
            }
        }


        /// <summary>
        /// 将<c>QuotationAnalysis</c>按证券进行分类
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> AsSecurityDic()
        {
            // Not cached: each call parses every offset again and returns a new dictionary, and
            // the lock only serializes it with AsPushChanged. All non-Other records are used, with
            // no RepeatInfoNum100 limit.
            lock (_syncRoot)
            {
                Dictionary<Security, Dictionary<Field, object>> quoteDic = new Dictionary<Security, Dictionary<Field, object>>();
                List<QuotationAnalysis> list = new List<QuotationAnalysis>();
                if (list.Count == 0)
                {
                    if (this.BinaryPack == null)
                    {
                        return quoteDic;
                    }
                    bool bvalue = this.IsPushResponse;
                    Direction eversion = Direction.Descending;
                    if (bvalue)
                    {
                        eversion = Direction.Ascending;
                    }
                    foreach (int indexStart in BinaryPack.GetOffsets())
                    {

                        QuotationAnalysis quotationAnalysis = new QuotationAnalysis(BinaryPack.FullPack.FullBytes, indexStart, eversion);
                        if (quotationAnalysis.GetCategory() == Category2.Other)
                        {
                            continue;
                        }
                        list.Add(quotationAnalysis);
                    }
                }


                // The local function closes over quoteDic so that List.ForEach can fill it one
                // record at a time.
                void _ArouseSecurityDic(QuotationAnalysis qu)
                {
                    qu.BuildSecurityDic(quoteDic);
                }

                list.ForEach(_ArouseSecurityDic);

                return quoteDic;
            }
        }

        /// <summary>
        /// Reads each offset as a LevelStockData instead of a QuotationAnalysis, with no read
        /// direction, and concatenates the StockOrderData rows each one yields.
        /// </summary>
        public override List<StockOrderData> AsStockOrderDataList()
        {
            List<StockOrderData> stocklist = new List<StockOrderData>();
            foreach (int indexStart in this.BinaryPack.GetOffsets())
            {
                LevelStockData candlestockdata = new LevelStockData(this.BinaryPack.FullPack.FullBytes, indexStart);
                if (candlestockdata.PackStructValid())
                {
                    continue;
                }
                stocklist.AddRange(candlestockdata.candlestockdata());
            }
            return stocklist;
        }

        /// <summary>
        /// Cache for GetDecodedBytes, shared by AsString, AsBytes and ParseInfoContents.
        /// </summary>
        private byte[] CacheBinary = null;
        private DataPushKey _pushKey;
        /// <summary>
        /// Filled by PushKey from ReadTrailingText, only for request ID 10001; empty otherwise.
        /// </summary>
        public string DelayInfo = "";
        private DataSet _dsOriginal = null;

        /// <summary>
        ///     只转化一次并缓存结果，可以避免大量的序列化和反序列化字符串的效率问题
        ///     DataTable名字=DataSet的索引（从0开始）
        /// </summary>
        /// <returns></returns>
        public DataSet AsOriginalDataSet()
        {
            // Returns null while no pack is set, because the cache is still null at that point;
            // AsMergedSingleDataTable checks for that case.
            if (this._dsOriginal != null)
            {
                return _dsOriginal;
            }

            // 单笔行情反序列化
            List<QuotationAnalysis> list = new List<QuotationAnalysis>();
            if (list.Count == 0)
            {
                if (this.BinaryPack == null)
                {
                    return _dsOriginal;
                }

                bool bvalue = this.IsPushResponse;
                Direction eversion = Direction.Descending;
                if (bvalue)
                {
                    eversion = Direction.Ascending;
                }
                foreach (int indexStart in BinaryPack.GetOffsets())
                {
                    QuotationAnalysis quotationAnalysis = new QuotationAnalysis(BinaryPack.FullPack.FullBytes, indexStart, eversion);
                    if (quotationAnalysis.GetCategory() == Category2.Other)
                    {
                        continue;
                    }
                    list.Add(quotationAnalysis);
                }
            }

            DataSet ds = new DataSet()
            {
                DataSetName = "FlData",
            };
            IEnumerable<DataTable> ldt = null;
            if (_isCandleData)
            {
                // Base-head records and records whose chosen table is null are left out, so there
                // can be fewer tables than offsets.
                ldt = list.Where(arg => !arg.IsBaseHead() && arg.Bk5Table() != null).Select(arg => arg.Bk5Table());
            }
            else
            {
                ldt = list.Where(arg => !arg.IsBaseHead() && arg.MainTable() != null).Select(arg => arg.MainTable());
            }

            int count = 0;

            foreach (var dt in ldt)
            {
                // count is post-incremented, so the first kept table is named Data_0.
                dt.TableName = String.Format("Data_{0}", count++);
            }
            
            ds.Tables.AddRange(ldt.ToArray());
            _dsOriginal = ds;
            return _dsOriginal;
        }

        public override IBinaryPack ExportBinaryPack()
        {
            // Hands back the original pack, not the offset layout or the decoded payload.
            return this.BinaryPack._OriginalPack;
        }

        public override void FromBinaryPack(IBinaryPack binary_pack)
        {
            // Must be called before the views are used; no cache in this instance is cleared, so
            // results built from an earlier pack stay in place.
            this.BinaryPack = new OffsetPackLayout(binary_pack as BinaryPack);
        }

        internal byte[] GetDecodedBytes()
        {
            // The body is transformed once and cached. The Int32 at body start is skipped, so the
            // range starts 4 bytes later and is 4 bytes shorter: body start 20 and data length 100
            // give bytes 24 to 119.
            if (CacheBinary == null)
            {
                unsafe
                {
                    fixed (byte* ptrFullBytes = BinaryPack.FullPack.FullBytes)
                    {
                        if (BinaryPack.GetSubKind() == TransferMode.ModeFull)
                        {
                            int cCPoint = BitConverter.ToInt32(BinaryPack.FullPack.FullBytes, BinaryPack.GetBodyStart());
                            byte[] SourceByte = CompressionUtil.CompressRange(BinaryPack.FullPack.FullBytes,
                                BinaryPack.GetBodyStart() + 4, BinaryPack.GetDataLength() - 4);
                            CacheBinary = SourceByte;
                        }
                        else if (BinaryPack.GetSubKind() == TransferMode.ModeFast)
                        {
                            int cCPoint = BitConverter.ToInt32(BinaryPack.FullPack.FullBytes, BinaryPack.GetBodyStart());
                            byte[] SourceByte = CompressionUtil.CompressRangeTyped(BinaryPack.FullPack.FullBytes,
                                BinaryPack.GetBodyStart() + 4, BinaryPack.GetDataLength() - 4);
                            CacheBinary = SourceByte;
                        }
                        else
                        {
                            // Any other sub-kind, including an uncompressed body, throws; nothing
                            // is cached, so the next call throws again.
                            throw new NotImplementedException("非下列算法处理包类型：DataPack.MS_DecompressCppUInt64ToBytes，DataPack.ThridParty_DecompressBytesWithFastLz");
                        }
                    }
                }
            }

            return CacheBinary;
        }

        public override bool IsPushResponse
        {
            // Instance ID 0 marks a push; before a pack is set this reads _instanceId, which
            // starts at -1.
            get { return InstanceID == 0; }
        }

        Security PushSecurity(DataTable alldt_m)
        {
            // The security text comes from the first row's column named by StringTable.Text79(); a
            // missing column or a parse exception leaves BadSecurity, while an empty table makes
            // Rows[0] throw outside the try.
            int indextime = alldt_m.Columns.IndexOf(StringTable.Text79());

            DataRow dr_fullcode = alldt_m.Rows[0];
            Security sfullcode = Security.BadSecurity;
            try
            {
                if (indextime >= 0)
                {
                    sfullcode = Security.FromString(dr_fullcode[indextime] as String);
                }
            }
            catch (Exception)
            {
            }

            return sfullcode;
        }

        /// <summary>
        /// 重新使用后台数据
        /// </summary>
        public override void Reset()
        {
            // 不需要重设，多个DataResponseV2保存同一个数据
        }

        /// <summary>
        /// 使用数据
        /// </summary>
        public override DataPushKey PushKey
        {
            get
            {
                // Built once and cached, so later reads return the same key object.
                if (_pushKey != null)
                {
                    return _pushKey;
                }
                else
                {

                    _pushKey = new DataPushKey();
                    // For Futures packs the key is fixed text chosen by request ID, and Remarks
                    // copies it; any other ID leaves SharedKey as the new DataPushKey set it.
                    if (BinaryPack.GetPackKind() == ChannelKind.Futures)
                    {
                        if (BinaryPack.GetHeader().RequestID == 10124)
                        {
                            _pushKey.SharedKey = "Quote";
                        }
                        if (BinaryPack.GetHeader().RequestID == 10123)
                        {
                            _pushKey.SharedKey = "Quote";
                        }
                        if (BinaryPack.GetHeader().RequestID == 10100)
                        {
                            _pushKey.SharedKey = "Category";
                        }
                        _pushKey.Remarks = _pushKey.SharedKey;
                    }
                    else
                    {
                        // Other pack kinds first look for the packet's security in a view picked
                        // by request ID, then fall back to the first quote record.
                        Security security = Security.BadSecurity;
                        if (BinaryPack.GetHeader().RequestID == 10204
                            || BinaryPack.GetHeader().RequestID == 10205)
                        {
                            var data = AsStockOrderDataList();
                            try
                            {
                                // The first stock order row gives market and code; an empty list
                                // or a failed conversion is swallowed and leaves BadSecurity.
                                string marketCode = data.First().code;
                                Market market = Market.ParseFromOldID(Convert.ToInt16(data.First().Market));
                                security = Security.FromString(market, marketCode);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else if (BinaryPack.GetHeader().RequestID == 10101
                            || BinaryPack.GetHeader().RequestID == 10122)
                        {
                            var data = this.GetFirstQuoteFields();
                            try
                            {
                                if (data != null)
                                {
                                    security = Security.FromString(data[QuoteFields.full_code].ValueAsString());
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else if (BinaryPack.GetHeader().RequestID == 10001)
                        {
                            // 变动包
                            Dictionary<Security, List<QuoteField>> changeDic = this.AsPushChanged();
                            // The first security in the change map is used; building the map also
                            // fills the cache that AsPushChanged returns.
                            if (changeDic.Count > 0)
                            {
                                security = changeDic.First().Key;
                            }

                            // Only this branch fills DelayInfo.
                            DelayInfo = this.ReadTrailingText();
                        }
                        else
                        {
                            var structdt = this.AsOriginalDataSet().Tables[0];
                            security = PushSecurity(structdt);
                        }

                        // Second try: reads full_code from the first quote record. That call
                        // returns null on decode failure, in which case the lookup is skipped.
                        if (Security.IsNullOrBad(security))
                        {
                            // bad_value stays in place when GetFirstQuoteFields returns null,
                            // because the ?. call then never runs TryGetValue.
                            FieldValue bvalue = FieldValue.bad_value;
                            this.GetFirstQuoteFields()?.TryGetValue(QuoteFields.full_code, out bvalue);
                            string fullCode = string.Empty;
                            if(bvalue.TryValueAsString(out fullCode))
                            {
                                security = Security.FromString(fullCode);
                            }
                        }
                        var requestType = new RequestTypeV2(BinaryPack.GetHeader().RequestID);
                        // The key is the request ID, the request type's shared parameter name and
                        // the security's market, joined by dots: ID 10101 with parameter name P
                        // and market M gives "10101.P.M".
                        string sharedKey = String.Format("{0}.{1}.{2}", BinaryPack.GetHeader().RequestID,
                           requestType.Info.SharedParamName, security.Market);
                        _pushKey.SharedKey = sharedKey;
                        _pushKey.Remarks = requestType.Info.Remarks;
                    }

                    return _pushKey;
                }
            }
        }

        public override bool IsBad
        {
            get
            {
                if (this.BinaryPack == null || this.BinaryPack.GetHeader().ResultCode == 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Method group used by AsPushChanged's List.ForEach; it needs _pairChanges assigned, which
        /// AsPushChanged does before the call.
        /// </summary>
        private void _ArouseChanged(QuotationAnalysis qu) => qu.BuildPushChanged(_pairChanges);
    }
}
