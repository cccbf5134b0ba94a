/*
 * Wraps one received quote packet and turns it into the forms callers ask for. The packet is
 * stored through SetPacket, either by a constructor or by FromBinaryPack. GetResponses then splits
 * it once into a list of ProtocolReader messages. Every As* view, BuildXml, BuildFieldDictionary,
 * BuildHeadKey and PushKey read from that list, and several of them also cache their own result in
 * instance fields. Push packets are recognised from the first header's subtype and the instance
 * id, and their group id and time come from the text of the first message. Static helpers merge
 * DataTables, unpack 7-bit compressed integers, keep a process-wide cache of field descriptions
 * and build a framed reply buffer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using App.Parsing;
using App.Text;
using DataProtocolHandlers;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using PackLayouts;
using PackReceivedEventArgs = Weldalio.Core.Protocols.Base.PackReceivedEventArgs;

namespace Weldalio.Core.Protocols;

/// <summary>
///     行情数据应答
/// </summary>
public partial class DataResponseV1 : DataResponse
{
    /// <summary>
    ///     整数压缩掩码,带符号位
    /// </summary>
    public const byte SIGN_MASK_I                  = 0x40;

    /// <summary>
    ///     整数压缩掩码,无符号位
    /// </summary>
    public const byte SIGN_MASK_U                  = 0x00;

    /// <summary>
    ///     市场名称字段序号
    /// </summary>
    public const byte MC_Index                     = 0x00;

    /// <summary>
    ///     证券代码字段序号
    /// </summary>
    public const byte MC_Stock                     = 0x07;

    /// <summary>
    ///     服务器证券行情初始化
    /// </summary>
    public const int HQ_INIT_SERVER                = 0x01;

    /// <summary>
    ///     本地证券行情初始化
    /// </summary>
    public const int HQ_INIT_DISK                  = 0x02;

    /// <summary>
    ///     从根目录读取F10财经信息
    /// </summary>
    public const int HQ_INIT_FINANCE               = 0x04;

    /// <summary>
    ///     根据函数中对话框的内容读取F10财经信息
    /// </summary>
    public const int HQ_INIT_SELECTFIN             = 0x08;

    /// <summary>
    ///     不读取本地文件信息
    /// </summary>
    public const int HQ_INIT_NOFILE                = 0x10;

    /// <summary>
    ///     每组证券初始化过程将拆分多个UTID传送
    /// </summary>
    public const int HQ_INIT_PART                  = 0x20;

    public const int HQ_INIT_LOCAL                 = 0x40;

    public const int HQ_INIT_MANUAL                = 0x80;

    /// <summary>
    ///     立即应答该请求
    /// </summary>
    public const int UT_NOW                        = 0x00;

    /// <summary>
    ///     无参构造
    /// </summary>
    public DataResponseV1() {}

    /// <summary>
    /// Parses text of the form "group,time", where both parts are hex, into a group id and a time.
    /// Returns false for null or empty text, for fewer than two comma parts, or when either part is
    /// not hex. Any parts after the second are ignored.
    /// </summary>
    private bool GetGroupIDTime(string bitstr, out short nGroupID, out long nTime)
    {
        // The outputs are zeroed first, so every false return leaves group 0 and time 0.
        nGroupID = 0;
        nTime    = 0;

        if (string.IsNullOrEmpty(bitstr))
        {
            return false;
        }

        var lstrarray = bitstr.Split(',');

        int bitdata;

        if (lstrarray.Length < 2 ||
            !int.TryParse(lstrarray[0], System.Globalization.NumberStyles.HexNumber, null, out bitdata) ||
            !long.TryParse(lstrarray[1], System.Globalization.NumberStyles.HexNumber, null, out nTime))
        {
            return false;
        }

        // Only the low 16 bits of the first number are kept.
        nGroupID = (short)(bitdata & 0xFFFF);

        // A low nibble of 15 is rewritten to MC_Stock and the upper bits stay, so "1F,3E8" gives
        // group 0x17 and time 0x3E8 = 1000.
        if ((nGroupID & 15) == 15)
        {
            nGroupID &= unchecked((short)0xFFF0);
            nGroupID |= (short)MC_Stock;
        }

        return true;
    }

    /// <summary>
    ///     是否最后一个数据包
    /// </summary>
    public bool IsLastPacket => HdV1Const.IS_LAST_PACKET((uint)GetPacket().GetInstanceId());

    /// <summary>
    /// -1 means "not computed yet". The getter fills it from the packet on first read. The setter
    /// can override it, and setting -1 makes the next read recompute it.
    /// </summary>
    private int _InstanceID = -1;

    /// <summary>
    ///     数据分段号
    /// </summary>
    public override int InstanceID
    {
        get
        {
            // Without a packet the stored value comes back as is, which is -1 unless a caller set
            // one.
            if (GetPacket() == null || _InstanceID != -1)
            {
                return _InstanceID;
            }

            _InstanceID = UltiDataConsts.UTID_REALID(GetPacket().GetInstanceId());
            return _InstanceID;
        }
        set => _InstanceID = value;
    }

    private UltiDataPackLayout _OriginalPack;

    /// <summary>
    ///     获取解析后的数据包
    /// </summary>
    internal UltiDataPackLayout GetPacket() => _OriginalPack;

    /// <summary>
    /// Replaces only the packet. Results already cached from an earlier packet in _Resp,
    /// _HBaseData, _Table, _DynamicMulti and _InstanceID are left as they are.
    /// </summary>
    internal void SetPacket(UltiDataPackLayout value) => _OriginalPack = value;

    public object requestInfo;

    /// <summary>
    /// Cache for BuildFieldDictionary; null means it has not been built yet.
    /// </summary>
    private Dictionary<string, FieldValue> _HBaseData = null;

    #region 按字段信息返回的数据函数

    private List<ProtocolReader> _Resp = new List<ProtocolReader>();

    #region L2数据解析

    /// <summary>
    ///     是否是二级数据
    /// </summary>
    public bool IsL2PushData
    {
        get
        {
            if (GetPacket() == null)
            {
                return false;
            }

            var nPD_BASE = UltiDataConsts.PD_BASE(GetPacket().FirstHead().nPeriod);

            // True when PD_BASE of the first header's period equals 7168, or when the subtype is
            // HQ_INIT_PART. Without a packet the answer is false.
            return nPD_BASE == 7168 ||
                   GetPacket().FirstHead().nSubType == HQ_INIT_PART;
        }
    }

    /// <summary>
    ///     A类推送数据
    /// </summary>
    public override bool IsPushResponse
    {
        get
        {
            if (GetPacket() == null)
            {
                // With no packet this reports true, the opposite of IsL2PushData.
                return true;
            }

            var bPush = GetPacket().FirstHead().nSubType == 3 ||
                        GetPacket().FirstHead().nSubType == HQ_INIT_PART;
            // Both conditions must hold: the subtype is 3 or HQ_INIT_PART, and the low 12 bits of
            // the raw instance id are all set. With subtype 3, an id of 0x1FFF qualifies and
            // 0x1FFE does not.
            return ((GetPacket().GetInstanceId() & 0xFFF) == 0xFFF) & bPush;
        }
    }

    /// <summary>
    ///     获取分组号和时间
    /// </summary>
    internal PackCounters BuildHeadKey()
    {
        if (!IsPushResponse)
        {
            return default(PackCounters);
        }

        // A push packet with no parsed messages has no firstK and takes the part-initialised path
        // below with empty source text, so its key comes back as zeros.
        var firstK = GetResponses().FirstOrDefault();
        // A subtype 3 message carries the whole "group,time" text. Any other push message carries
        // it after the first ';', so "x;1F,3E8" yields group 0x17 and time 1000.
        if (firstK?.Header.nSubType == 3)
        {
            // The success flag is ignored, so text that cannot be parsed gives a key of zeros.
            GetGroupIDTime(firstK.SourceName, out var nGroupID, out var nTime);
            return new PackCounters { ShortValue = nGroupID, LongValue = nTime };
        }

        var strdata = firstK?.SourceName ?? string.Empty;
        var index   = strdata.IndexOf(';');
        // Text without ';' becomes an empty string and therefore a zero key.
        strdata = index != -1 ? strdata.Substring(index + 1) : string.Empty;

        GetGroupIDTime(strdata, out var nGroupIDPart, out var nTimePart);
        return new PackCounters { ShortValue = nGroupIDPart, LongValue = nTimePart };
    }

    /// <summary>
    /// For push responses the result holds only the group id and time from BuildHeadKey. Otherwise
    /// it holds every name=value pair found in the source text of known-format messages.
    /// </summary>
    internal Dictionary<string, FieldValue> BuildFieldDictionary()
    {
        if (_HBaseData == null)
        {
            _HBaseData = new Dictionary<string, FieldValue>();

            // The dictionary is cached before this check, so a bad response keeps returning the
            // same empty dictionary.
            if (IsBad)
            {
                return _HBaseData;
            }

            if (IsPushResponse)
            {
                _HBaseData[StringTable.GroupIdFieldKey()] = new FieldValue(BuildHeadKey().ShortValue);
                // BuildHeadKey runs once per entry; both calls parse the same first message and
                // give the same pair.
                _HBaseData[StringTable.TimeFieldKey()]    = new FieldValue(BuildHeadKey().LongValue);
            }
            else
            {
                foreach (var kk in GetResponses())
                {
                    if (kk.IsUnknownFormat)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(kk.SourceName))
                    {
                        continue;
                    }

                    var strdata = kk.SourceName;
                    // The text is cut at any of four separators, empty pieces are dropped, and
                    // each piece is trimmed before the name=value test.
                    var items   = strdata.Split(new[] { StringTable.Text345(), StringTable.GetString602(), StringTable.Text51(), StringTable.GetString434() }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Trim());
                    foreach (var ss in items)
                    {
                        if (string.IsNullOrEmpty(ss) || !ss.Contains('='))
                        {
                            continue;
                        }

                        var breakdata = ss.Split('=');
                        if (breakdata.Length < 2)
                        {
                            continue;
                        }

                        // Only the text between the first and second '=' becomes the value, so
                        // "a=b=c" stores "b" under "a". A name that repeats in this or a later
                        // message overwrites the earlier value.
                        _HBaseData[breakdata[0]] = new FieldValue(breakdata[1]);
                    }
                }
            }
        }

        return _HBaseData;
    }

    /// <summary>
    ///     合并多个响应
    /// </summary>
    /// <param name="multiResponseV1"></param>
    /// <returns></returns>
    public static DataResponseV1 MergeMultiResponses(List<DataResponseV1> multiResponseV1)
    {
        // The bodies of all input packets, without their headers, are joined in list order and
        // parsed as one new packet. Each input must have a packet, because GetPacket() is
        // dereferenced without a check.
        DataResponseV1 ret = new DataResponseV1();

        // A null or empty list gives a response with no packet, which IsBad reports as bad.
        if (multiResponseV1 == null || multiResponseV1.Count <= 0)
        {
            return ret;
        }
        using (MemoryStream flux = new MemoryStream())
        {
            for (int i = 0; i < multiResponseV1.Count; i++)
            {
                var pBinaryPack = multiResponseV1[i].GetPacket().FullPack;
                flux.Write(pBinaryPack.FullBytes!,  pBinaryPack.BodyStartIndex,pBinaryPack.BodyLength );
            }

            BinaryPack meragebinarypackage = new BinaryPack();
            meragebinarypackage.FillBody(flux.ToArray());

            ret.FromBinaryPack(meragebinarypackage);
            return ret;
        }
    }

    /// <summary>
    ///     返回解析后的响应
    /// </summary>
    internal List<ProtocolReader> GetResponses()
    {
        // An empty list is taken as "not parsed yet". A packet that yields no messages therefore
        // leaves it empty and is parsed again on the next call.
        if (_Resp.Count == 0)
        {
            // Push messages are read in Ascending mode and all others in Descending; the mode is
            // fixed when each reader is created.
            var qt = IsPushResponse ? Direction.Ascending : Direction.Descending;

            if (GetPacket() is not null)
            {
                foreach (var fq in GetPacket().ParseMessages())
                {
                    var kk = new ProtocolReader(fq.Payload, 0, fq.PayloadLength)
                    {
                        Mode       = qt,
                        SourceName = fq.Text,
                        Header     = fq.Head,
                    };

                    _Resp.Add(kk);
                }
            }
        }

        return _Resp;
    }

    /// <summary>
    ///     将数据转换成DataTable格式,则
    /// </summary>
    /// <returns></returns>
    public override DataTable AsMergedSingleDataTable()
    {
        // The merged table is built once and then reused.
        if (_Table is not null)
        {
            return _Table;
        }

        // Each message's DataSet is copied, so merging cannot change the reader's own tables.
        // Select is lazy, so the copies are made one at a time inside the loop.
        var datasets = GetResponses().Select(m=>m.BuildDataSet.Copy());

        foreach (var ds in datasets)
        {
            var tables = ds.Tables.OfType<DataTable>();
            if (tables is null || !tables.Any())
            {
                continue;
            }

            if (_Table is null)
            {
                _Table = MergeTables(tables);
            }
            else
            {
                // Each round puts this message's tables first and the result merged so far last,
                // so MergeTables treats the earlier result as its latest input when it resolves
                // duplicate keys.
                _Table = MergeTables(tables.Append(_Table));
            }
        }

        // If no message had any table, _Table stays null and a new, uncached empty table is
        // returned.
        return _Table ?? new DataTable();
    }

    public static DataTable MergeTables(IEnumerable<DataTable> tables, string[] primaryKeys = null, bool keepLast = true)
    {
        // Folds the tables into a copy of the first one with DataTable.Merge, adding any missing
        // columns, then removes duplicate keys. Keys come from primaryKeys when given, otherwise
        // from the first table that declares a primary key. With neither, rows are kept as merged.
        // An empty sequence gives a new empty table.
        DataTable   merged = null;
        string[] pks    = primaryKeys;

        foreach (var table in tables)
        {
            if (merged == null)
            {
                merged = table.Copy();
                if (primaryKeys is null || primaryKeys.Length == 0)
                {
                    if(table.PrimaryKey?.Length > 0)
                        pks = table.PrimaryKey.Select(p=>p.ColumnName).ToArray();
                }
            }
            else
            {
                // 先处理结构，再合并
                merged.Merge(table, true, MissingSchemaAction.Add);
                if (pks is null || pks.Length == 0)
                {
                    if (table.PrimaryKey?.Length > 0)
                        pks = table.PrimaryKey.Select(p=>p.ColumnName).ToArray();
                }
            }
        }
        if (merged is null)
        {
            return new DataTable();
        }

        if (pks is { Length: > 0 })
            Deduplicate(merged, pks, keepLast);

        return merged;
    }
    /// <summary>
    /// 对合并后的表进行去重，保持列结构不变
    /// </summary>
    private static void Deduplicate(DataTable table, string[] primaryKeys, bool keepLast)
    {
        // Every key name must be a column of the table. Rows are grouped by the text of their key
        // values, joined with a separator, and keepLast decides whether the first or the last row
        // of each group survives.
        if (table.Rows.Count == 0) return;

        // 1. 转换列名为 DataColumn（使用 table 自身的列，避免后续 Clone 不一致）
        var pkColumns = primaryKeys.Select(p=> table.Columns[p]).ToArray();

        // 2. 构建字典来跟踪需要保留的行
        // 键为复合主键字符串，值为首次出现的行
        var seen = new Dictionary<string, DataRow>();

        // 3. 使用 ToList() 避免在循环中修改集合导致的迭代异常
        //    但仍然创建一个新表来存放结果，确保列结构一致。
        var rowsToKeep = table.Rows.Cast<DataRow>().ToList();

        foreach (var row in rowsToKeep)
        {
            // 构建复合键字符串
            var key = string.Join(StringTable.GetString477(), pkColumns.Select(col => row[col]?.ToString() ?? StringTable.Text64()));

            // Example with key column Code and rows (A,1), (B,2), (A,3): with keepLast the table
            // ends with (A,3) and (B,2), otherwise with (A,1) and (B,2).
            if (!seen.ContainsKey(key))
                seen[key] = row;
            else if (keepLast)
                seen[key] = row;
        }

        // 4. 构建一个新的 DataTable 作为去重结果，克隆原始表结构
        DataTable deduplicated = table.Clone();
        foreach (var kvp in seen.Values)
        {
            deduplicated.ImportRow(kvp);
        }

        // 5. 清空原始表中的所有行，并逐行导入去重后的数据
        //    这样可以确保原始表的结构和对象引用不变
        table.Clear();
        foreach (DataRow row in deduplicated.Rows)
        {
            table.ImportRow(row);
        }
    }
    /// <summary>
    ///     返回数据结果,多行数据
    /// </summary>
    /// <returns></returns>
    public override Dictionary<Security, List<QuoteField>> AsPushChanged()
    {
        lock (_lockObj)
        {
            // The dictionary is built once and the same instance is returned afterwards. Messages
            // of unknown format are skipped, and each other message adds its securities and
            // changed fields through FillSecurityMap.
            if (_DynamicMulti != null)
            {
                return _DynamicMulti;
            }

            _DynamicMulti = new Dictionary<Security, List<QuoteField>>();

            // 辅助函数，检查K是否满足当前条件
            void CheckAddFunc(ProtocolReader kItem)
            {
                if (kItem.IsUnknownFormat)
                {
                    return;
                }

                // 添加到结果集中
                kItem.FillSecurityMap(_DynamicMulti);
            }

            // 对分解后的每小段数据都检查一次
            GetResponses().ForEach(CheckAddFunc);


            return _DynamicMulti;
        }
    }

    public void AsMergeDataPool()
    {
        lock (_lockObj)
        {
            // Release is called on each known-format reader, but the readers stay in _Resp, so
            // later calls on this response reuse the same objects.
            GetResponses().ForEach(kItem =>
                          {
                              if (kItem.IsUnknownFormat)
                              {
                                  return;
                              }
                              kItem.Release();
                          }
                         );
        }
    }

    /// <summary>
    ///     将原始数据转换成二维字典
    /// </summary>
    /// <returns></returns>
    public List<Dictionary<QuoteField, object>> AsListDictionary()
    {
        // Not cached: each call builds a new list from the rows of every message, in parse order.
        List<Dictionary<QuoteField, object>> response = new List<Dictionary<QuoteField, object>>();

        foreach (var k in GetResponses())
        {
            response.AddRange(k.GetRows());
        }

        return response;
    }

    /// <summary>
    ///     返回接口一的总笔委托队列
    /// </summary>
    /// <returns></returns>
    public override List<StockOrderData> AsStockOrderDataList()
    {
        // Orders from every message are appended in parse order, and each call builds a new list.
        var orderList = new List<StockOrderData>();

        foreach (var k in GetResponses())
        {
            orderList.AddRange(k.GetStockOrders());
        }

        return orderList;
    }

    internal string BuildXml()
    {
        string xmlstr = string.Empty;
        // Each message adds its source text followed by its DataSet written as XML without schema.
        // The whole is then wrapped between XmlHead and XmlTail.
        foreach (var k in GetResponses())
        {
            var sWriter = new StringWriter();
            k.BuildDataSet.WriteXml(sWriter, XmlWriteMode.IgnoreSchema);
            xmlstr = xmlstr + k.SourceName + sWriter;
        }
        string xml = StringTable.XmlHead() + xmlstr + StringTable.XmlTail();
        return xml;
    }

    /// <summary>
    ///     返回Xml字符串
    /// </summary>
    /// <returns></returns>
    public override string ToXml()
    {
        // A bad response gives an empty string rather than the bare head and tail.
        if (IsBad)
        {
            return string.Empty;
        }

        return BuildXml();
    }

    /// <summary>
    ///     上下文标志
    /// </summary>
    public override DataPushKey PushKey
    {
        get
        {
            var pushKey = new DataPushKey();
            // Only the first row of the first message is consulted. When it has full_code, the key
            // is built from that security; otherwise the fixed default key is used.
            var firstK  = GetResponses().FirstOrDefault();
            var dic     = firstK?.GetRows().FirstOrDefault();

            if (dic is not null && dic.TryGetValue(QuoteFields.full_code, out var code))
            {
                var sec = Security.FromString(code.ToString());
                // 存储页面描述
                pushKey.SharedKey = GetSubscribeId(sec);
            }
            else
            {
                // A missing code is logged unless the packet is HQ_INIT_PART. This branch reads
                // GetPacket() directly, so it expects a packet to be set.
                if(GetPacket().FirstHead().nSubType != HQ_INIT_PART)
                {
                    Logger.Error(StringTable.MissingCodeMessage(), true);
                }
                pushKey.SharedKey = StringTable.DefaultPushKey();
            }

            return pushKey;
        }
    }

    private string GetSubscribeId(Security sec)
    {
        // Without a packet the period is 0, and the default branch applies.
        var cDetailPeriod =  GetPacket()?.FirstHead().nPeriod ?? 0;
        var group = string.Empty;
        // Periods 7169, 7175 and 7177 each select their own L2 name, while 7170/7171 and 7173/7174
        // share the L2Group name. That name goes into GroupPushKeyFormat with the market. Any
        // other period gives a market-only key from GetString600.
        switch (cDetailPeriod)
        {
            case 7169:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2TickDetail;
                break;

            case 7175:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2TickOrder;
                break;

            case 7173:
            case 7174:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2Group;
                break;

            case 7170:
            case 7171:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2Group;
                break;

            case 7177:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2NLevelOrder;
                break;

            default:
                return string.Format(StringTable.GetString600(), sec.Market);

        }
        return string.Format(StringTable.GroupPushKeyFormat(),group,sec.Market);
    }
    public override string AsString()
    {
        // Unlike AsListString this does not check IsBad; each message's decoded text becomes one
        // line.
        var strBulder = new StringBuilder();
        foreach (var kInfo in GetResponses())
        {
            strBulder.AppendLine(kInfo.DecodedText);
        }

        return strBulder.ToString();
    }

    /// <summary>
    ///     将接口一数据返回字符片段
    /// </summary>
    /// <returns></returns>
    public List<string> AsListString()
    {
        var strbuilder = new List<string>();
        // A bad response yields an empty list.
        if (IsBad)
        {
            return strbuilder;
        }
        foreach (var kInfo in GetResponses())
        {
            strbuilder.Add(kInfo.DecodedText);
        }

        return strbuilder;
    }

    #endregion

    #region 静态解析函数

    #region 整数解压函数

    internal string GetEmptyText()
    {
        return string.Empty;
    }
    #endregion

    #endregion

    #region 整数解析函数

    private static unsafe int IntCompress(byte* pByteData, int iByteLength, byte* pInt, int iIntLength, ref int nWriteCount)
    {
        // Packs 7-bit groups into consecutive bits of the output, least significant group first.
        // Each input byte supplies its low 7 bits, and an input byte with bit 7 set is the last
        // one. nWriteCount drops trailing zero bytes but is at least 1. The return value counts
        // the input bytes read, the last one included. Example: input 0x05, 0x83 writes 0x85, 0x01
        // (5 + 3·128 = 389 = 0x185), sets nWriteCount to 2 and returns 2.
        byte* pEndData = pByteData + iByteLength;
        byte* pInputData = pInt + iIntLength - 1;

        byte* pInCurr = pInt;
        byte* pOutCurr = pByteData;
        int iInputBit = 0;
        int iOutputtBit = 0;

        while (pInCurr <= pInputData && pOutCurr < pEndData)
        {
            int iInCurrValue = *pInCurr & 0xFF;
            int iOutCurrValue = *pOutCurr & 0xFF;
            int iOutputRemainder = 8 - iOutputtBit;
            // Each step moves as many bits as remain in both the current input group (7 -
            // iInputBit) and the current output byte.
            int iMinLength = Math.Min(7 - iInputBit, iOutputRemainder);
            byte iWriteMaskVL = (byte)(255 >> (8 - iOutputtBit));
            byte iCleanMaskVL = (byte)(255 << (iOutputtBit + iMinLength));
            *pOutCurr = (byte)((((iInCurrValue >> iInputBit) << iOutputtBit) & ~iCleanMaskVL) | (iOutCurrValue & iWriteMaskVL));
            iOutputtBit += iMinLength;
            iInputBit += iMinLength;
            if (iInputBit >= 7)
            {
                // The end flag is checked only after the byte's 7 bits are copied, so its data is
                // included and pInCurr stays on it.
                if ((iInCurrValue & 0x80) != 0)
                {
                    break;
                }
                iInputBit = 0;
                pInCurr++;
            }


            if (iOutputtBit >= 8)
            {
                iOutputtBit = 0;
                pOutCurr++;
            }

        }

        // Walks back over zero bytes but never past the first byte, so an all-zero result still
        // counts one byte.
        while (pOutCurr > pByteData)
        {
            if (*pOutCurr != 0)
            {
                break;
            }
            pOutCurr--;
        }

        nWriteCount = (int)(pOutCurr - pByteData + 1);
        return (int)(pInCurr - pInt + 1);
    }

    private static unsafe int IntConvert(byte* pData, int iDataLength, byte* pCachePoll, int iCachePollLength)
    {
        // Copies bytes into the cache until one has bit 7 set. That byte is stored with bit 7
        // cleared, and the count including it is returned. If none of the first iCachePollLength
        // bytes ends the number, the result is -1.
        for (int nOffRead = 0; nOffRead < iCachePollLength; ++nOffRead)
        {
            byte nVL = *pData++;
            pCachePoll[nOffRead] = nVL;
            if (nVL < 0x80)
            {
                continue;
            }

            pCachePoll[nOffRead] = (byte)(pCachePoll[nOffRead] & 0x7F);
            //一个整数
            return nOffRead + 1;
        }

        return -1;
    }

    private static unsafe int IntRestore(byte* pData, int iDataLength, ref uint nValue, int bBit)
    {
        // Reads one number of up to five 7-bit groups, most significant group first. Bytes 0x01,
        // 0x85 give 1·128 + 5 = 133.
        byte[] data = new byte[5];
        int nRet;
        fixed (byte* pCachePoll = data)
        {
            nRet = IntConvert(pData, iDataLength, pCachePoll, 5);
        }

        // With no end byte within five bytes, -1 is returned and nValue is left unchanged.
        if (nRet < 0)
        {
            return nRet;
        }

        // When bBit is set in the first group, the sum starts at -1, so the value is
        // sign-extended. The single byte 0xFF gives 0xFFFFFFFF with SIGN_MASK_I but 127 with
        // SIGN_MASK_U, whose zero mask never matches.
        var nSum = 0 - ((data[0] & bBit) == 0 ? 0 : 1);
        for (var nOffRead = 0; nOffRead < nRet; ++nOffRead)
        {
            nSum = (nSum << 7) | data[nOffRead];
        }

        nValue = (uint)nSum;
        return nRet;
    }

    /// <summary>
    ///     读取一个带带符号位的压缩整数
    /// </summary>
    /// <param name="pData"></param>
    /// <param name="iDataLength"></param>
    /// <param name="nValue"></param>
    /// <returns></returns>
    private static unsafe int IntRestore(byte* pData, int iDataLength, ref uint nValue)
    {
        return IntRestore(pData, iDataLength, ref nValue, SIGN_MASK_I);
    }

    /// <summary>
    ///     读取一个压缩整数
    /// </summary>
    /// <param name="pData"></param>
    /// <param name="iDataLength"></param>
    /// <param name="nValue"></param>
    /// <returns></returns>
    private static unsafe int IntRestoreUn(byte* pData, int iDataLength, ref uint nValue)
    {
        return IntRestore(pData, iDataLength, ref nValue, SIGN_MASK_U);
    }

    #endregion

    #region 行情报文ID和字段信息缓存处理函数

    /// <summary>
    ///     行情数据的头(HSDepthData):{
    /// </summary>
    public static byte QUOTE_HEAD = (byte)'{';

    /// <summary>
    ///     行情数据的尾(HSDepthData):}
    /// </summary>

    public static byte QUOTE_TAIL = (byte)'}';

    /// <summary>
    ///     服务器推送行情:P
    /// </summary>

    public static byte PACKET_PUSH_QUOTE = (byte)'P';

    /// <summary>
    ///     服务器推送分时数据:M
    /// </summary>

    public static byte PACKET_MARKET_FIELD = (byte)'M';

    /// <summary>
    /// Shared by all instances: field descriptions keyed by KeyBuilder.Build(retId, stockNum),
    /// written by AddPushData and read by IsPushData.
    /// </summary>
    private static readonly Dictionary<string, HxTransFieldDescr> _MerageTrans = new Dictionary<string, HxTransFieldDescr>();

    /// <summary>
    ///     检查解出的包是否有行情数据包
    /// </summary>
    /// <param name="iRetId"></param>
    /// <param name="nStockNum"></param>
    /// <param name="nCodeCount"></param>
    /// <param name="arrTransCode"></param>
    /// <returns></returns>
    private static bool IsPushData(uint iRetId, ushort nStockNum, out int nCodeCount, out HdV1FieldDescr[] arrTransCode)
    {
        var sKey = KeyBuilder.Build(iRetId, nStockNum);
        arrTransCode = null;
        nCodeCount = 0;
        if (!_MerageTrans.TryGetValue(sKey, out HxTransFieldDescr txFieldDescr))
        {
            return false;
        }

        nCodeCount = txFieldDescr.cCount;
        arrTransCode = txFieldDescr.FieldDescrArr;
        return true;
    }

    /// <summary>
    ///     缓存行情数据的行情字段
    /// </summary>
    /// <param name="iRetId"></param>
    /// <param name="fdReqPushKey"></param>
    /// <param name="cCount"></param>
    /// <param name="nStockNum"></param>
    private static void AddPushData(uint iRetId, ref HdV1FieldDescr[] fdReqPushKey, uint cCount, ushort nStockNum)
    {
        string sKey = KeyBuilder.Build(iRetId, nStockNum);
        // A non-zero count stores or replaces the entry for the key, and a count of 0 removes it.
        if (cCount != 0)
        {
            _MerageTrans[sKey] = new HxTransFieldDescr(iRetId, (byte)cCount)
                                 {
                                     FieldDescrArr = fdReqPushKey
                                 }
                ;
        }
        else
        {
            _MerageTrans.Remove(sKey);
        }
    }

    /// <summary>
    /// </summary>
    /// <param name="nRetID"></param>
    /// <param name="nStockNum"></param>
    /// <param name="nTime"></param>
    /// <param name="nText"></param>
    /// <param name="nTextLength"></param>
    /// <returns></returns>
    private static unsafe string Format(byte nRetID, int nStockNum, long nTime, byte* nText, uint nTextLength)
    {
        var strRet = string.Empty;
        // Text is appended as ASCII only for a non-null pointer with a non-zero length; otherwise
        // only the id and time part is returned.
        if ((IntPtr)nText == IntPtr.Zero || nTextLength == 0)
        {
            // The id puts nRetID in the low byte and the low byte of nStockNum in the high byte:
            // nRetID 0x12 with nStockNum 0x0345 gives 0x4512.
            var nRetIDNum = (ushort)((nRetID & 0xFF) | ((nStockNum & 0xFF) << 8));
            strRet = string.Format(StringTable.RetIdTimeFormat(), nRetIDNum, nTime);
        }
        else
        {
            var nRetIDNum = (ushort)((nRetID & 0xFF) | ((nStockNum & 0xFF) << 8));
            strRet = string.Format(StringTable.RetIdTimeFormat(), nRetIDNum, nTime);
            strRet += Encoding.ASCII.GetString(nText, (int)nTextLength);
        }

        return strRet;
    }

    private static unsafe byte[] ToGarvitiaByteArray(ref UltiDataHead TUltiDataHead, string strMsg, int iMsgLen, byte[] pData, int iDataLen)
    {
        // Lays out UltiDataHead, UltiReplyData, the ASCII message with the GetString642 suffix,
        // and then the data, and puts the whole behind GarvitiaHead. A negative iMsgLen takes the
        // length from the encoded message plus its suffix, or 0 for a null or empty message.
        var iTUltiDataHeadLen = sizeof(UltiDataHead) + sizeof(UltiReplyData);
        if (iMsgLen < 0)
        {
            if (!string.IsNullOrEmpty(strMsg))
            {
                iMsgLen = Encoding.ASCII.GetByteCount(strMsg + StringTable.GetString642());
            }
            else
            {
                iMsgLen = 0;
            }
        }



        var totalLength = iTUltiDataHeadLen + iMsgLen + iDataLen;

        var totalByte = new byte[totalLength];

        fixed (byte* pPtrSendBuff = totalByte)
        {
            var hvHueadBuf = TUltiDataHead.ConvertToByteArray();

            hvHueadBuf.CopyTo(totalByte, 0);

            var pUltiReplyData = (UltiReplyData*)(pPtrSendBuff + sizeof(UltiDataHead));

            var strMessageBuf = Encoding.ASCII.GetBytes(strMsg + StringTable.GetString642());

            pUltiReplyData->lTextLength = iMsgLen;

            // The whole encoded message is copied whenever the text length is positive, so a given
            // iMsgLen needs to be at least its encoded size.
            if (pUltiReplyData->lTextLength > 0)
            {
                strMessageBuf.CopyTo(totalByte, iTUltiDataHeadLen);
            }

            // lDataLength counts everything after the two header structs, that is the message plus
            // the data.
            pUltiReplyData->lDataLength = totalLength - iTUltiDataHeadLen;

            if (iDataLen > 0)
            {
                // The data is copied last and aligned to the end of the buffer.
                pData.CopyTo(totalByte, totalLength - iDataLen);
            }
        }


        var headBuf = GarvitiaBinaryPack.GarvitiaHead;
        // Resizing makes a new array, so the shared GarvitiaHead is not changed; the total length
        // is written as ASCII text at BodyLengthStart.
        Array.Resize(ref headBuf, GarvitiaBinaryPack.GarvitiaHead.Length + totalByte.Length);

        // The number written is the length of the whole result, GarvitiaHead included.
        var totalByteLength = Encoding.ASCII.GetBytes((GarvitiaBinaryPack.GarvitiaHead.Length + totalByte.Length).ToString(StringTable.GetString687()));

        totalByteLength.CopyTo(headBuf, GarvitiaBinaryPack.BodyLengthStart);
        totalByte.CopyTo(headBuf, GarvitiaBinaryPack.GarvitiaHead.Length);
        return headBuf;
    }

    #endregion

    internal DataResponseV1(PackReceivedEventArgs e)
    {
        // ReceivedPack is cast with as, so a pack that is not a BinaryPack reaches
        // UltiDataPackLayout as null.
        SetPacket(new UltiDataPackLayout(e.ReceivedPack as BinaryPack));
    }

    /// <summary>
    /// Guards AsPushChanged and AsMergeDataPool, so those two never run at the same time on one
    /// response.
    /// </summary>
    private object       _lockObj = new object();
    private   DataSet     _DataSet = null;
    private   DataTable   _Table  = null;
    private Dictionary<Security, List<QuoteField>> _DynamicMulti = null;

    #endregion

    #region IDataResponse接口实现


    /// <summary>
    ///     实际返回数据解析
    /// </summary>
    /// <param name="binary_pack"></param>
    public override void FromBinaryPack(IBinaryPack binary_pack)
    {
        SetPacket(new UltiDataPackLayout(binary_pack as BinaryPack));
    }

    public override void Reset() { }
    public override IBinaryPack ExportBinaryPack()
    {
        // Returns the BinaryPack held inside the layout, not the layout itself.
        return GetPacket()._OriginalPack;
    }

    /// <summary>
    ///     是否为无效数据包
    /// </summary>
    public override bool IsBad
    {
        get
        {
            // A missing packet or an empty body marks the response as bad; ToXml, AsListString and
            // BuildFieldDictionary then return empty results.
            if (GetPacket() == null || GetPacket().GetBodyLength() == 0)
            {
                return true;
            }

            return false;
        }
    }

    #endregion
}
