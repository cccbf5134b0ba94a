/*
 * Builds a quote subscription request from ParameterDictionary and the UltiDataHead kept in
 * HeaderParams, and derives the keys used to match pushed data to it. The market parameter is read
 * in the form "market(codes)". SubscribeMarket and PushKey take the market from the text before
 * '(', and PushKey also keeps the sorted codes between '(' and the last ')'. GetSubscribeGroupId
 * and UnSubscribeGroupId hand out and free per-market group ids from a table of 128 slots shared
 * by all instances.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using App.Parsing;
using App.Text;
using DataProtocolHandlers;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;

namespace Weldalio.Core.Protocols;

/// <summary>
///     数据订阅
/// </summary>
public class DataSubscriptionV1 : DataSubscription
{
    /// <summary>
    ///     通过序列化来设置表格数据字符
    /// </summary>
    public override string SubscriptionString
    {
        // The getter serializes the parameters on every read, and the setter replaces
        // ParameterDictionary with the parsed result.
        get => LegacyRequestCodec.Serialize(ParameterDictionary);
        set => ParameterDictionary = LegacyRequestCodec.Parse(value);
    }
    
    /// <summary>
    /// Slot i is true while group id i is held by some market.
    /// </summary>
    private static readonly Memory<bool> _subscribeGroupIdAvailable = new bool[128];
    private static readonly ConcurrentDictionary<Market, byte> _subGroupIDDic = new ConcurrentDictionary<Market, byte>();
    private static readonly object _subscribeGroupIdLock = new object();
    
    /// <summary>
    ///     将数据头的标头关键字作为Key,将2进制的数据头值作为Value 存储成键值对.
    /// </summary>
    public const string DataHeadKey = "UltiHead";

    /// <summary>
    ///     获取订阅组号
    /// </summary>
    public bool GetSubscribeGroupId(out byte groupId)
    {
        // Scanning starts at 1, so id 0 is never handed out. With ids 1 and 2 taken, the next new
        // market gets 3, and a market that already has an id gets the same one back.
        groupId = 1;

        lock (_subscribeGroupIdLock)
        {
            if (_subGroupIDDic.TryGetValue(SubscribeMarket, out var subGroupId))
            {
                groupId = subGroupId;
                return true;
            }

            // The check and the claim happen under one lock, so each free id goes to one caller.
            while (groupId < _subscribeGroupIdAvailable.Length && _subscribeGroupIdAvailable.Span[groupId])
            {
                groupId += 1;
            }

            // With slots 1 to 127 all taken, the result is 127 and false, and nothing is claimed.
            if (groupId >= _subscribeGroupIdAvailable.Length)
            {
                groupId = 127;
                return false;
            }


            _subscribeGroupIdAvailable.Span[groupId] = true;
            _subGroupIDDic[SubscribeMarket] = groupId;

            return true;
        }
    }

    /// <summary>
    ///     标记一个订阅组的组合标签未被使用
    /// </summary>
    public void UnSubscribeGroupId()
    {
        var market =  SubscribeMarket;
        // A slot is freed only if this market held one, so a second call does nothing.
        if (_subGroupIDDic.TryRemove(market, out var subGroupId))
        {
            _subscribeGroupIdAvailable.Span[subGroupId] = false;
        }
    }
    /// <summary>
    ///     返回订阅的市场
    /// </summary>
    public Market SubscribeMarket
    {
        get
        {
            Market mkt = Market.BadMarket;
            if (ParameterDictionary.TryGetValue(StringTable.GetString589(), out var marketStr))
            {
                var index = marketStr.IndexOf('(') + 1;
                // IndexOf gives -1 when there is no '(', so index 0 means the value has no market
                // part.
                if (index is <= 0)
                {
                    return mkt;
                }

                var oldMarket = marketStr[..(index - 1)];
                // The text before '(' is parsed with Market.Parse, whereas PushKey uses
                // Market.ParseFromOldID.
                mkt = Market.Parse(oldMarket);
            }
            return (Market)mkt.ToString();
        }
    }


    /// <summary>
    ///     上下文标志
    /// </summary>
    public override DataPushKey PushKey
    {
        get
        {
            var pushKey = new DataPushKey();
            string desc = StringTable.CachedString1231();
            string strMarket  = string.Empty;
            var oldMarket = Market.BadMarket;
            // 解析此次订阅指标对应的市场
            if (ParameterDictionary.TryGetValue(StringTable.GetString589(), out var marketStr))
            {
                // 增加适配旧模式的解析
                var index = marketStr.IndexOf('(') + 1;
                if (index > 0)
                {
                    var oldMarketStr = marketStr.Substring(0, index - 1);
                    oldMarket = Market.ParseFromOldID(oldMarketStr);
                    strMarket  = oldMarket.ToString();
                    desc       += string.Format(StringTable.CachedString1232(), oldMarket);
                }

                var endIndex = marketStr.LastIndexOf(')');
                // With no '(' the index is 0, so a ')' alone makes the code list start at the
                // beginning of the value.
                if (index <= endIndex)
                {
                    // 解析证券代码
                    var result = marketStr.Substring(index, endIndex - index).Split(new[] { StringTable.Text345() }, StringSplitOptions.None).ToList();
                    // Sorting makes the stored code list independent of the order in which the
                    // codes were written.
                    result.Sort();

                    pushKey.CounterDictionary[StringTable.GetString589()] = result;
                }
            }
            // 获取二级行情分组
            var strTxCode = GetL2Group(DataHead.OperCode);
            // An L2 group replaces the description with one naming the group and the market, and
            // adds the group to ShareKeys. Otherwise a parsed market gives a market-only
            // description. With neither, desc keeps what was built above.
            if (!string.IsNullOrEmpty(strTxCode))
            {
                desc = StringTable.CachedString1233() + strTxCode + StringTable.CachedString1234() + strMarket;
                pushKey.ShareKeys.Add(strTxCode);
            }
            else if (!string.IsNullOrEmpty(strMarket))
            {
                desc = StringTable.CachedString1235() + strMarket;
            }

            // 存储页面描述
            pushKey.SharedKey = desc;
            return pushKey;
        }
    }

    private string GetL2Group(ushort operCode)
    {
        string group=string.Empty;
        // The group comes from the low byte of DataHead.OperCode: 252, 226, 225 and 227 map to
        // group names, and any other value gives an empty string.
        var cDetailPeriod = (ushort)(DataHead.OperCode & 0xFF);
        switch (cDetailPeriod)
        {
            case 252:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2Group;
                break;

            case 226:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2TickDetail;
                break;

            case 225:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2TickOrder;
                break;

            case 227:
                group = ResponseLookupKeys.KeyFour + StringTable.Text44() + L2ClassDefinition.L2NLevelOrder;
                break;
        }

        return group;
    }

    /// <summary>
    ///     描述订阅所在的组合。
    /// </summary>
    public UltiDataHead DataHead
    {
        get
        {
            // Returns a default UltiDataHead when HeaderParams is null or has no header entry.
            if (HeaderParams is not null && HeaderParams.TryGetValue(StringTable.Text322(), out _))
            {
                return (UltiDataHead)HeaderParams[StringTable.Text322()];
            }

            return default(UltiDataHead);
        }
        set
        {
            HeaderParams ??= new Dictionary<string, object>();
            HeaderParams[StringTable.Text322()] = value;
        }
    }

    /// <summary>
    ///     数据由系统打包，不开放字符串形式
    /// </summary>
    /// <returns></returns>
    public override IBinaryPack ToBinaryPack()
    {
        // If DataHead was never set, the default header is packed.
        var pack = LegacyRequestCodec.ToBinaryPack(ParameterDictionary, DataHead);
        return pack;
    }
}
