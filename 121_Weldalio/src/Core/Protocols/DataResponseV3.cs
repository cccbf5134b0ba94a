/*
 * DataResponseV3 wraps one received V3 binary pack, read through a BinaryPackLayoutV3 in
 * PackLayout, which supplies the raw bytes, data offsets, compression method, data format and
 * response-info dictionary. Readers of the body either decompress it as a whole (cached in
 * _DecompressedBytes), decode it as text, or parse each data segment into an HqFile and turn those
 * into data sets, dictionaries or lists. AsDataSets and ListFieldId share one HqFile cache, while
 * the dictionary and list builders parse into a fresh list on every call. PushKey and
 * IsPushResponse read the response info to pick a subscription key and the long conversion used
 * when parsing. PackLayout must be set, by the event-args constructor or FromBinaryPack, before
 * most members are read, and FromBinaryPack does not clear the two caches.
 */
using Weldalio.Api.Quotes.Protocols.Base;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Gms.Wrapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Weldalio.Core.Protocols
{
    public partial class DataResponseV3 : DataResponse
    {
        /// <summary>
        /// Filled once by DecompressedBytes for zlib or snappy packs; it stays null for any other
        /// compression, so that getter then returns null on every call.
        /// </summary>
        private byte[] _DecompressedBytes;
        public object requestInfo;
        /// <summary>
        /// Returned by InstanceID only while PackLayout is null; -1 until the setter writes a
        /// value.
        /// </summary>
        private int _InstanceID = -1;
        /// <summary>
        /// 总大小
        /// </summary>
        public int Size => PackLayout._OriginalPack.FullBytes.Length;

        /// <summary>
        /// HqFile cache filled on first use by AsDataSets or ListFieldId; the other parsers use
        /// their own local lists instead.
        /// </summary>
        private List<HqFile> hq_files = new List<HqFile>();
        /// <summary>
        /// Builds the subscription key in three ways: from the registered ParamKey of the request
        /// type, a fixed key for UDNS, or from the market of the first security in the parsed data.
        /// </summary>
        public override DataPushKey PushKey
        {
            get
            {
                RequestTypeV3Info value;
                // With no layout there is nothing to derive from, so an empty key is returned.
                if (this.PackLayout == null)
                {
                    return new DataPushKey();
                }
                // The ParamKey branch is taken only when the method is registered and its entry
                // names a non-empty ParamKey.
                if (Constants.RequestTypeV3Dictionary.TryGetValue(new RequestTypeV3(this.PackLayout.Method), out value) && !string.IsNullOrEmpty(value.ParamKey))
                {
                    if (PackLayout != null && PackLayout.ResponseInfo != null)
                    {
                        string m福彩分级 = "UUUU";
                        var dic = PackLayout.ResponseInfo;
                        // A failed TryGetValue sets the out value to null, so the placeholder must
                        // be assigned again here for Market.Parse to get it.
                        if (!dic.TryGetValue(value.ParamKey, out m福彩分级)) 
                        {
                            m福彩分级 = "UUUU";
                        }
                        // The indexer throws KeyNotFoundException if the response info has no
                        // "method" entry.
                        var method = dic["method"];
                        // A non-empty association replaces the method name in the key.
                        if (!string.IsNullOrEmpty(value.Associatioin))
                        {
                            method = value.Associatioin;
                        }
                        // Gives method, an underscore, then the parsed market, e.g. method "X"
                        // gives "X_" plus whatever Market.Parse yields; a "money" entry is then
                        // appended with no separator, so "100" gives "X_<market>100".
                        string sharedkey = method + "_" + Weldalio.Core.Market.Parse(m福彩分级);

                        string money;
                        if (dic.TryGetValue("money", out money))
                        {
                            sharedkey += money;
                        }

                        return new DataPushKey()
                        {
                            SharedKey = sharedkey
                        };
                    }
                    else
                    {
                        return new DataPushKey();
                    }
                }
                else
                {
                    // UDNS replies use the method constant itself as the key.
                    if (PackLayout != null && PackLayout.Method == BusinessDefine.UDNS)
                    {
                        return new DataPushKey()
                        {
                            SharedKey = BusinessDefine.UDNS
                        };
                    }
                    // Parses the body through AsDataSets, which fills the shared HqFile cache;
                    // First and Rows[0] throw when there are no data sets or no rows, and IndexOf
                    // returns -1 if Field_5 is absent.
                    DataTable table = this.AsDataSets().First().Tables[0];
                    int strIndex = table.Columns.IndexOf("Field_5");
                    Security sec = new Security(table.Rows[0][strIndex] as string);
                    // Key is "method_market", e.g. "M_" followed by the Security's Market.
                    string str = string.Format("{0}_{1}", this.PackLayout.ResponseInfo["method"], sec.Market);
                    return new DataPushKey()
                    {
                        SharedKey = str,
                    };
                }
            }
        }

        /// <summary>
        /// 解压后包体
        /// </summary>
        internal unsafe byte[] DecompressedBytes
        {

            get
            {
                // Decompression runs only while the cache is null.
                if (this._DecompressedBytes == null)
                {
                    // Pins the byte array so the raw int pointer reads stay valid during the
                    // block.
                    fixed (byte* p = this.PackLayout.FullPack.FullBytes)
                    {
                        if (this.PackLayout.CompressionMethod == CompressMethodV3.Zlib)
                        {
                            // The zlib data starts with two ints; both are read in native byte
                            // order before the payload at DataStart + 8.
                            CheckSpan(this.PackLayout.FullPack.FullBytes, this.PackLayout.DataStart, 8);
                            int uncomSize = *(int*)(p + this.PackLayout.DataStart);
                            int comSize = *(int*)(p + this.PackLayout.DataStart + 4); // 似乎存在DataLength已压缩数据长度+8字节描述(描述分两个int)
                            // The payload length passed is the first header int minus 4, e.g. a
                            // header of 104 checks and decompresses 100 bytes starting at
                            // DataStart + 8.
                            CheckSpan(this.PackLayout.FullPack.FullBytes, this.PackLayout.DataStart + 8, uncomSize - 4);
                            byte[] decompressBytes = PackUnzipper.DecompressZipBytes(
                                                        this.PackLayout.FullPack.FullBytes,
                                                        this.PackLayout.DataStart + 8,
                                                        uncomSize - 4); // 跳过两个4字节

                            this._DecompressedBytes = decompressBytes;
                        }
                        else if (this.PackLayout.CompressionMethod == CompressMethodV3.Snappy)
                        {
                            // 补丁:2018-12-05:究竟为什么snappy的这种被压缩的数据段会被加上4字节无用的头部，明明长度字段有描述！
                            CheckSpan(this.PackLayout.FullPack.FullBytes, this.PackLayout.DataStart, 4);
                            // Snappy data has a single 4-byte header; the payload length comes
                            // from DataLength instead, e.g. DataLength 100 gives 96 bytes from
                            // DataStart + 4.
                            int uncomSize = *(int*)(p + this.PackLayout.DataStart);
                            CheckSpan(this.PackLayout.FullPack.FullBytes, this.PackLayout.DataStart + 4, this.PackLayout.DataLength - 4);
                            byte[] decompressBytes = PackUnzipper.DecompressSnappyBytes(
                                                        this.PackLayout.FullPack.FullBytes,
                                                        this.PackLayout.DataStart + 4,
                                                        this.PackLayout.DataLength - 4);// 跳过一个4字节 uncom描述

                            this._DecompressedBytes = decompressBytes;
                        }
                    }
                }

                // Null here makes AsString fall back to the raw data range.
                return this._DecompressedBytes;
            }
        }
        /// <summary>
        /// The setter only writes the backing field, so once PackLayout is set any value assigned
        /// is ignored by the getter.
        /// </summary>
        public override int InstanceID
        {
            get
            {
                if (this.PackLayout == null)
                {
                    return this._InstanceID;
                }
                else
                {
                    return this.PackLayout.InstanceID;
                }
            }

            set
            {
                this._InstanceID = value;

            }
        }

        /// <summary>
        /// Set by the event-args constructor or FromBinaryPack; most members dereference it without
        /// a null check.
        /// </summary>
        internal BinaryPackLayoutV3 PackLayout { get; set; }

        /// <summary>
        /// 是否是推送包
        /// </summary>
        public override bool IsPushResponse
        {
            get
            {
                // A missing layout or response info is treated as a push.
                if (this.PackLayout == null || this.PackLayout.ResponseInfo == null)
                {
                    return true;
                }
                string method;
                this.PackLayout.ResponseInfo.TryGetValue("method", out method);

                // The method from the response info is looked up among registered request types,
                // and the entry's IsSubscription flag is the result.
                Weldalio.Core.Data.Constants.RequestTypeV3Dictionary.TryGetValue(new RequestTypeV3(method), out RequestTypeV3Info info);

                return info.IsSubscription;
            }
        }
        /// <summary>
        /// 返回内容是是否为空,true空包  false 非空
        /// </summary>
        public override bool IsBad
        {
            get
            {
                if (this.PackLayout == null)
                {
                    return true;
                }
                // An empty response-info section marks the pack bad even if data segments follow
                // it.
                if (this.PackLayout.ResponseInfoLength == 0)
                {
                    return true;
                }
                return false;
            }
        }
        public DataResponseV3()
        {
        }
        /// <summary>
        /// Chooses the output by data format: CStruct gives data-set XML, String and Json give the
        /// decoded text, and any other format gives an empty string.
        /// </summary>
        public override string ToXml()
        {
            if (this.PackLayout.Format == DataFormatV3.CStruct)
            {
                return this.ToXmlAsHqFile();
            }
            else if (this.PackLayout.Format == DataFormatV3.String)
            {
                return this.AsString();
            }
            else if (this.PackLayout.Format == DataFormatV3.Json)
            {
                return this.AsString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取压缩包的解压内容
        /// </summary>
        /// <param name="offset">数据源的偏移量</param>
        /// <returns>解压后结果</returns>
        internal unsafe byte[] GetDecompressBytes(int offset)
        {
            // Same header handling as DecompressedBytes but at a caller-given offset and with no
            // caching; the snappy length still comes from the pack-wide DataLength, whatever the
            // offset.
            fixed (byte* p = this.PackLayout.FullPack.FullBytes)
            {
                if (this.PackLayout.CompressionMethod == CompressMethodV3.Zlib)
                {

                    CheckSpan(this.PackLayout.FullPack.FullBytes, offset, 8);
                    int uncomSize = *(int*)(p + offset);
                    int comSize = *(int*)(p + offset + 4); // 似乎存在DataLength已压缩数据长度+8字节描述(描述分两个int)
                    CheckSpan(this.PackLayout.FullPack.FullBytes, offset + 8, uncomSize - 4);
                    return PackUnzipper.DecompressZipBytes(
                                                this.PackLayout.FullPack.FullBytes,
                                                offset + 8,
                                                uncomSize - 4); // 跳过两个4字节
                }
                else if (this.PackLayout.CompressionMethod == CompressMethodV3.Snappy)
                {
                    // 补丁:2018-12-05:究竟为什么snappy的这种被压缩的数据段会被加上4字节无用的头部，明明长度字段有描述！
                    CheckSpan(this.PackLayout.FullPack.FullBytes, offset, 4);
                    int uncomSize = *(int*)(p + offset);
                    CheckSpan(this.PackLayout.FullPack.FullBytes, offset + 4, this.PackLayout.DataLength - 4);
                    return PackUnzipper.DecompressSnappyBytes(
                                                this.PackLayout.FullPack.FullBytes,
                                                offset + 4,
                                                this.PackLayout.DataLength - 4);// 跳过一个4字节 uncom描述
                }
                else
                {
                    // Other compression methods yield null.
                    return null;
                }
            }
        }
        /// <summary>
        /// Throws when the span [start, start + length) falls outside the array; comparing against
        /// bytes.Length - length avoids overflowing start + length. E.g. length 10: start 5 with
        /// length 5 passes, start 6 throws.
        /// </summary>
        private static void CheckSpan(byte[] bytes, int start, int length)
        {
            if (bytes == null || start < 0 || length < 0 || start > bytes.Length - length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
        }
        public override string AsString()
        {
            // Bad packs return a fixed message string rather than throwing.
            if (this.IsBad)
            {
                return "空包，AsString失败";
            }
            // Text is decoded as GBK, from the decompressed body when there is one, otherwise
            // straight from the pack's data range.
            if (this.DecompressedBytes != null)
            {
                return WeldalioHelper.GbkEncoding.GetString(this.DecompressedBytes);
            }
            return WeldalioHelper.GbkEncoding.GetString(this.PackLayout.FullPack.FullBytes, this.PackLayout.DataStart, this.PackLayout.DataLength);
        }
        /// <summary>
        /// Each data segment holds a 4-byte unsigned length then that many bytes, e.g. offset 100
        /// with length 12 decodes bytes 104 to 115; a length above int.MaxValue turns negative in
        /// the cast and GetString throws.
        /// </summary>
        public List<string> AsStringList(Encoding enCoding)
        {
            List<string> result = new List<string>();
            foreach (int offset in this.PackLayout.DataSegOffsets)
            {
                uint length = BitConverter.ToUInt32(this.PackLayout.FullPack.FullBytes, offset);

                string data = enCoding.GetString(this.PackLayout.FullPack.FullBytes, offset + 4, (int)length);

                result.Add(data);
            }
            return result;
        }

        /// <summary>
        /// 行情数据表
        /// </summary>
        /// <returns></returns>
        internal string ToXmlAsHqFile()
        {
            // Only CStruct data is parsed into tables; other formats give an empty string.
            if (this.PackLayout.Format != DataFormatV3.CStruct)
            {
                return string.Empty;
            }
            string result = string.Empty;
            // Each data set is written without schema and the pieces are concatenated inside a
            // single ResponseV3 element that starts with a newline.
            foreach (DataSet ds in this.AsDataSets())
            {
                System.IO.StringWriter sw = new System.IO.StringWriter();
                ds.WriteXml(sw, XmlWriteMode.IgnoreSchema);
                result += sw.ToString();
            }
            return "\n<ResponseV3>" + result + "</ResponseV3>";
        }
        /// <summary>
        /// 行情数据表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DataSet> AsDataSets()
        {
            // The HqFile list is filled only while it is empty, and ListFieldId shares it.
            // Both pick the long conversion from the push flag, so either may fill it first.
            if (this.hq_files.Count == 0)
            {
                bool isPush = this.IsPushResponse;// 这里缓存不会出问题，通知回调的LONG句柄总是为推送上下文

                // Replies use the response conversion and pushes the push conversion for long
                // values.
                HxLongConversion conv = HxLongConversion.AsResponse;
                if (isPush)
                {
                    conv = HxLongConversion.AsPush;
                }
                foreach (int offset in this.PackLayout.DataSegOffsets)
                {
                    // Segments are parsed straight from the raw pack bytes, with no decompression.
                    HqFile hqf = new HqFile(this.PackLayout.FullPack.FullBytes, offset, conv, true);
                    this.hq_files.Add(hqf);
                }
            }
            // The projection is deferred and reads the cached list, so data sets are not rebuilt
            // on repeat calls.
            return this.hq_files.Select((hqf) => { return hqf.data_set; });
        }

        /// <summary>
        /// Flattens the DataID of every field of every cached HqFile, in segment order, keeping
        /// duplicates.
        /// </summary>
        public List<uint> ListFieldId
        {
            get
            {
                if (this.hq_files.Count == 0)
                {
                    foreach (int offset in this.PackLayout.DataSegOffsets)
                    {
                        // Parsed with the same conversion as AsDataSets, since the list is shared.
                        HqFile hqf = new HqFile(this.PackLayout.FullPack.FullBytes, offset, this.IsPushResponse ? HxLongConversion.AsPush : HxLongConversion.AsResponse, true);
                        this.hq_files.Add(hqf);
                    }
                }
                var ret = new List<uint>();

                foreach (var l in this.hq_files.Select((hqf) => { return hqf.FieldInfos; }))
                {
                    foreach (var it in l)
                    {
                        ret.Add(it.DataID);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// 对返回来的包进行解析为数据字典
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<Field, object>> AsSecurityListComPression()
        {
            // Parses into a local list on every call rather than the shared cache, and is the only
            // parser here that decompresses segment by segment.
            List<Dictionary<Field, object>> data = new List<Dictionary<Field, object>>();

            List<HqFile> hq_files = new List<HqFile>();

            if (hq_files.Count == 0)
            {
                if (this.PackLayout == null)
                {
                    // No layout gives an empty list rather than an exception.
                    return data;
                }
                bool isPush = this.IsPushResponse;// 这里缓存不会出问题，通知回调的LONG句柄总是为推送上下文
                HxLongConversion conv = HxLongConversion.AsResponse;
                if (isPush)
                {
                    conv = HxLongConversion.AsPush;
                }
                foreach (int offset in this.PackLayout.DataSegOffsets)
                {
                    if (this.PackLayout.CompressionMethod == CompressMethodV3.Null)
                    {
                        // Uncompressed segments are parsed in place at their offset in the pack.
                        hq_files.Add(new HqFile(this.PackLayout.FullPack.FullBytes, offset, conv, true));
                    }
                    else
                    {
                        // Compressed segments are first expanded by GetDecompressBytes, and the
                        // HqFile then reads the new array from position 0.
                        hq_files.Add(new HqFile(this.GetDecompressBytes(offset), 0, conv, false));
                    }
                }
            }

            // Every segment appends its records into the one result list, in segment order.
            hq_files.ForEach((it) =>
            {
                it.RecordToList(data);
            });

            return data;
        }

        /// <summary>
        /// 对返回来的包进行解析为数据字典
        /// </summary>
        /// <returns></returns>
        public Dictionary<Security, Dictionary<Field, object>> AsSecurityDic()
        {
            // Builds a fresh local HqFile list each call, from raw segment bytes, and all segments
            // write into one dictionary keyed by security.
            var data = new Dictionary<Security, Dictionary<Field, object>>();

            List<HqFile> hq_files = new List<HqFile>();

            if (hq_files.Count == 0)
            {
                if (this.PackLayout == null)
                {
                    // No layout gives an empty dictionary.
                    return data;
                }
                bool isPush = this.IsPushResponse;// 这里缓存不会出问题，通知回调的LONG句柄总是为推送上下文
                HxLongConversion conv = HxLongConversion.AsResponse;
                if (isPush)
                {
                    conv = HxLongConversion.AsPush;
                }
                foreach (int offset in this.PackLayout.DataSegOffsets)
                {
                    HqFile hqf = new HqFile(this.PackLayout.FullPack.FullBytes, offset, conv, true);
                    hq_files.Add(hqf);
                }
            }

            hq_files.ForEach((it) =>
            {
                it.RecordToDic(data);
            });

            return data;
        }

        /// <summary>
        /// The received pack is cast with as, so a pack of another type reaches the layout
        /// constructor as null.
        /// </summary>
        internal DataResponseV3(PackReceivedEventArgs prea)
        {
            this.PackLayout = new BinaryPackLayoutV3(prea.ReceivedPack as BinaryPack);
        }

        /// <summary>
        /// The records merged into the DataPool (as a push for a push reply), with the fields each
        /// security's records carried.
        /// </summary>
        public override Dictionary<Security, List<QuoteField>> AsPushChanged()
        {
            // For each security, its field values are merged into DataPool using the push flag,
            // and its QuoteField keys are recorded; keys of any other Field type are dropped by
            // OfType.
            var changed = new Dictionary<Security, List<QuoteField>>();
            foreach (var pair in this.AsSecurityDic())
            {
                DataPool.MergeDataTable(pair.Key, pair.Value, this.IsPushResponse);
                changed[pair.Key] = pair.Value.Keys.OfType<QuoteField>().ToList();
            }
            return changed;
        }

        public Dictionary<string, string> GetResponseInfo()
        {
            return PackLayout.ResponseInfo;
        }

        public override IBinaryPack ExportBinaryPack()
        {
            // Hands back the pack the layout was built from.
            return this.PackLayout._OriginalPack;
        }

        public override void FromBinaryPack(IBinaryPack binary_pack)
        {
            // Only the layout is replaced; previously filled decompression and HqFile caches are
            // kept.
            this.PackLayout = new BinaryPackLayoutV3(binary_pack as BinaryPack);
        }

        /// <summary>
        /// Always returns a new empty table.
        /// </summary>
        public override DataTable AsMergedSingleDataTable()
        {
            // 一个dataResponse中可能有多个code,但是一般不合并，这个函数暂时不用
            return new DataTable();
        }
        /// <summary>
        /// Does nothing, so both caches survive a reset.
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// 分笔转板块
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<Dictionary<uint, string>>> AsSecurityDicForBigTrade(int limit = 0)
        {
            // The caller's limit is scaled by 10000 before use, e.g. 5 becomes 50000.
            limit *= 10000;
            var data = new Dictionary<string, List<Dictionary<uint, string>>>();

            List<HqFile> hq_files = new List<HqFile>();

            if (hq_files.Count == 0)
            {
                if (this.PackLayout == null)
                {
                    return data;
                }
                bool isPush = this.IsPushResponse;// 这里缓存不会出问题，通知回调的LONG句柄总是为推送上下文
                HxLongConversion conv = HxLongConversion.AsResponse;
                if (isPush)
                {
                    conv = HxLongConversion.AsPush;
                }
                foreach (int offset in this.PackLayout.DataSegOffsets)
                {
                    HqFile hqf = new HqFile(this.PackLayout.FullPack.FullBytes, offset, conv, true);
                    hq_files.Add(hqf);
                }
            }

            // All segments write into the same dictionary, each filtered with the scaled limit.
            hq_files.ForEach((it) =>
            {
                it.RecordToSecurityAndDic(data, limit);
            });

            return data;
        }
    }
}
