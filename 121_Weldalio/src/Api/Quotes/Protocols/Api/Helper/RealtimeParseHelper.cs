/*
 * Sorts requested quote fields into supported and unsupported groups for each V4 request kind,
 * parses realtime pushes, and builds snapshot subscription entries. ExceptExtendFields takes
 * derived fields out of a field list and hands back their ExtendField serializers. FilterCalcIds
 * replaces calculator fields with the base fields they are computed from. ParseRealtimeData
 * computes any requested calculator field the parsed push lacks before merging it into the reply.
 * The static tables are only read by the code here.
 */
using System.Linq;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.Json;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Core.Interfaces;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper;

internal static class RealtimeParseHelper
{
    /// <summary>
    /// These are the bounds of the ranges in RealFundFlowRanges. Static initializers run in text
    /// order, so these fields must stay declared above that array, or it would be built from zeros.
    /// </summary>
    public static readonly int ACTIVE_BUY_XL = 201;

    public static readonly int PASSIVE_SELL_X = 230;

    public static readonly int ACTIVE_BUY_S = 237;

    public static readonly int ACTIVE_SELL_S = 238;

    public static readonly int ACTIVE_BUY_M = 259;

    public static readonly int PASSIVE_SELL_M = 262;

    /// <summary>
    /// Holds the inclusive bounds checked by IsBelongsToRealFundFlow. The three ranges are
    /// separate, so ids between PASSIVE_SELL_X and ACTIVE_BUY_S, such as 231 to 236, match none.
    /// </summary>
    public static readonly (int start, int end)[] RealFundFlowRanges = new[]
    {
            (ACTIVE_BUY_XL, PASSIVE_SELL_X),
            (ACTIVE_BUY_S,  ACTIVE_SELL_S),
            (ACTIVE_BUY_M,  PASSIVE_SELL_M)
        };
    /// <summary>
    /// Ids of the level-one ask and bid price and count fields, held as raw FieldID values rather
    /// than QuoteField objects.
    /// </summary>
    internal static List<uint> OrderBookIds { get; } = new List<uint>
    {
        QuoteFields.ask_price_1.FieldID,
        QuoteFields.bid_count_1.FieldID,
        QuoteFields.ask_count_1.FieldID,
        QuoteFields.bid_price_1.FieldID
    };
    internal static ConcurrentDictionary<string, ExtendField> KeysToExtends { get; } = new();

    /// <summary>
    /// Maps each derived field to the ExtendField serializer that requests it. All share
    /// PerriodicChangePercentage and differ only by period, and the keys match the ExtendFields
    /// list in DataFieldsSurported.
    /// </summary>
    internal static Dictionary<QuoteField, ExtendField> ExtendFieldsDic { get; } = new Dictionary<QuoteField, ExtendField>()
    {
        { QuoteFields.Change5DayPercentage, new ExtendField(QuoteFields.PerriodicChangePercentage, Periods.Day5) },
        { QuoteFields.Change10DayPercentage, new ExtendField(QuoteFields.PerriodicChangePercentage, Periods.Day10) },
        { QuoteFields.Change20DayPercentage, new ExtendField(QuoteFields.PerriodicChangePercentage, Periods.Day20) },
        { QuoteFields.Change60DayPercentage, new ExtendField(QuoteFields.PerriodicChangePercentage, Periods.Day60) },
        { QuoteFields.Change120DayPercentage, new ExtendField(QuoteFields.PerriodicChangePercentage, Periods.Day120) },
         { QuoteFields.Change250DayPercentage, new ExtendField(QuoteFields.PerriodicChangePercentage, Periods.Day250) },
        { QuoteFields.NCZJ, new ExtendField(QuoteFields.PerriodicChangePercentage, Periods.year) },
        { QuoteFields.BLOCK_ACCER,new ExtendField(QuoteFields.PerriodicChangePercentage, Periods.five_min) }
    };

    /// <summary>
    /// Lists the fields each trade class or data class can serve, keyed by the definition strings.
    /// Only the LastExtSnapshot entry is read in this class, by GetRequestRealtimeExtFieldsV4Rules.
    /// </summary>
    internal static Dictionary<string, List<QuoteField>> DataFieldsSurported { get; } = new Dictionary<string, List<QuoteField>>()
    {
        { TradeClassDefinition.PreMarket, new List<QuoteField>(){
                QuoteFields.date_time,
                QuoteFields.open,
                QuoteFields.high,
                QuoteFields.low,
                QuoteFields.latest,
                QuoteFields.transaction_volume,
                QuoteFields.security_name,
                QuoteFields.rise_percentage,
                QuoteFields.Change,
                QuoteFields.FiveDayTradingVolume
        } },

         { TradeClassDefinition.Intraday,new List<QuoteField>(){
                QuoteFields.date_time,
                QuoteFields.prev_close,
                QuoteFields.open,
                QuoteFields.high,
                QuoteFields.low,
                QuoteFields.latest,
                QuoteFields.volclass,
                QuoteFields.transaction_volume,
                QuoteFields.out_volume,
                QuoteFields.in_volume,
                QuoteFields.transaction_count,
                QuoteFields.transaction_amount,
                QuoteFields.latest_transaction_volume,
                QuoteFields.deal_average,
                QuoteFields.rise_percentage,
                QuoteFields.Change,
                QuoteFields.commission_ratio,
                QuoteFields.turnover_rate,
                QuoteFields.price_earnings_ttm,
                QuoteFields.price_to_earning_ratio_new,
                QuoteFields.static_price_earnings,
                QuoteFields.market_capitalization,
                QuoteFields.volume_ratio,
                QuoteFields.PBRatio,
                QuoteFields.LTSZ,
                QuoteFields.FiveDayTradingVolume

         } },
        { TradeClassDefinition.PostMarket,new List<QuoteField>(){
                QuoteFields.date_time,
                QuoteFields.open,
                QuoteFields.high,
                QuoteFields.low,
                QuoteFields.latest,
                QuoteFields.transaction_volume,
                QuoteFields.security_name,
                QuoteFields.rise_percentage,
                QuoteFields.Change,
                QuoteFields.FiveDayTradingVolume
        } },
         { DataClassDefinition.LastExtSnapshot,new List<QuoteField>(){
                QuoteFields.FiftyTwoWeeksHighest,
                QuoteFields.FiftyTwoWeeksLowest,
                QuoteFields.amplitude
        } },
        { DataClassDefinition.ExtendFields, new List<QuoteField>()
            {
                QuoteFields.Change5DayPercentage,
                QuoteFields.Change10DayPercentage,
                QuoteFields.Change20DayPercentage,
                QuoteFields.Change60DayPercentage,
                QuoteFields.Change120DayPercentage,
                QuoteFields.Change250DayPercentage,
                QuoteFields.NCZJ,
                QuoteFields.BLOCK_ACCER

            } }
    };

    /// <summary>
    /// A field found in ExtendFieldsDic is left out of the result and its ExtendField is appended
    /// to the caller's extendFields list; every other field is returned in order. For example,
    /// Change5DayPercentage and open yield [open] plus the Day5 ExtendField. A field listed twice
    /// adds the same dictionary instance twice.
    /// </summary>
    internal static IReadOnlyCollection<QuoteField> ExceptExtendFields(IReadOnlyCollection<QuoteField> sourcefields, IList<ISerializer> extendFields)
    {
        List<QuoteField> result = new List<QuoteField>();
        foreach (QuoteField field in sourcefields)
        {
            if (ExtendFieldsDic.TryGetValue(field, out ExtendField extendField))
            {
                extendFields.Add(extendField);
                continue;
            }
            result.Add(field);
        }
        return result;
    }

    #region 请求字段分类

    /// <summary>
    /// Fields for which IsBelongsToHQFinance is false go to SupportedFields and the rest to
    /// UnSupportedFields, keeping input order within each list.
    /// </summary>
    public static QuoteFieldsParam GetRequestFieldsV4Rules(IEnumerable<QuoteField> fields)
    {
        QuoteFieldsParam quoteFieldsParam = new QuoteFieldsParam();
        foreach (QuoteField field in fields)
        {
            if (!field.IsBelongsToHQFinance())
            {
                quoteFieldsParam.SupportedFields.Add(field);
                continue;
            }
            quoteFieldsParam.UnSupportedFields.Add(field);
        }
        return quoteFieldsParam;
    }

    public static QuoteFieldsParam GetRequestFieldsRealFundFlow(IEnumerable<QuoteField> fields)
    {
        QuoteFieldsParam quoteFieldsParam = new QuoteFieldsParam();
        foreach (QuoteField field in fields)
        {
            if (IsBelongsToRealFundFlow(field))
            {
                quoteFieldsParam.SupportedFields.Add(field);
            }
            else
            {
                quoteFieldsParam.UnSupportedFields.Add(field);
            }
        }
        return quoteFieldsParam;
    }

    public static bool IsBelongsToRealFundFlow(Field field)
    {
        // The masks reduce to FieldID & 0x0FFF: 0xFFFF8FFF & 0xFFFF is 0x8FFF, and clearing 32768
        // drops bit 15. For example, FieldID 0x80E1 becomes 0xE1, which is 225 and falls in the
        // 201 to 230 range.
        long checkBit = 0xFFFF8FFF & field.FieldID & 0xFFFF & ~32768L;
        return RealFundFlowRanges.Any(((int start, int end) range) => checkBit >= range.start && checkBit <= range.end);
    }

    /// <summary>
    /// A field is supported only if it is in the LastExtSnapshot list of FiftyTwoWeeksHighest,
    /// FiftyTwoWeeksLowest and amplitude. Contains is a linear scan of that short list.
    /// </summary>
    public static QuoteFieldsParam GetRequestRealtimeExtFieldsV4Rules(IEnumerable<QuoteField> fields)
    {
        QuoteFieldsParam quoteFieldsParam = new QuoteFieldsParam();
        foreach (QuoteField field in fields)
        {
            if (DataFieldsSurported[DataClassDefinition.LastExtSnapshot].Contains(field))
            {
                quoteFieldsParam.SupportedFields.Add(field);
                continue;
            }
            quoteFieldsParam.UnSupportedFields.Add(field);
        }
        return quoteFieldsParam;
    }
    #endregion
    #region 实时推送处理
    /// <summary>
    /// Replaces every calculator field with its base fields and merges duplicates through a
    /// HashSet, so the result keeps no input order. When no field is a calculator id, the same
    /// collection instance is returned unchanged. calcIds is a lazy query that Any, Except and the
    /// loop each evaluate again.
    /// </summary>
    internal static IReadOnlyCollection<QuoteField> FilterCalcIds(this IReadOnlyCollection<QuoteField> sourceFields)
    {
        IEnumerable<QuoteField> calcIds = sourceFields.Where(field => CalculatorCenter.IsCalclatorId(field));
        if (calcIds.Any())
        {
            HashSet<QuoteField> result = sourceFields.Except(calcIds).ToHashSet();
            foreach (QuoteField fieldItem in calcIds)
            {
                result.UnionWith(CalculatorCenter.GetCalcBaseIds(fieldItem));
            }
            return result;
        }
        return sourceFields;
    }

    public static void ParseRealtimeData(JsonElement datRootElement, IRealtimeReplyData data)
    {
        // Without the QuoteData element, the error is logged and nothing is merged into data.
        if (!datRootElement.TryGetProperty(GmsJsonDefine.QuoteData, out JsonElement dataArrayElement))
        {
            Logger.Error("ParseRealtimeData：loss the 'QuoteData' Element", true);
            return;
        }
        IDictionary<Security, IDictionary<QuoteField, object>> quoteData = dataArrayElement.ParseRealtimeData();

        foreach (KeyValuePair<Security, IDictionary<QuoteField, object>> keyValue in quoteData)
        {
            // Only requested calculator fields the server did not send are computed from the
            // security, so values sent by the server are kept. Writing into the inner dictionary
            // adds no key to the outer loop.
            foreach (QuoteField field in data.RequestModel.Fields)
            {
                if (!keyValue.Value.ContainsKey(field) && CalculatorCenter.IsCalclatorId(field))
                {
                    object calcValue = CalculatorCenter.Calc(field, keyValue.Key);
                    keyValue.Value[field] = calcValue;
                }
            }
        }
        // Merging comes after the calculated values are filled, so the reply receives both
        // together.
        data.Merge(quoteData);
    }
    #endregion
    #region 订阅核心数据
    /// <summary>
    /// Builds one Add or Cancel entry for the security's Snapshot data in the given trade class,
    /// grouped under its parent market. NeedOrderBook defaults to false.
    /// </summary>
    public static NormalSubscribeSubSerializerV4 GetSecurityInfo(Security sec, string action, string tradeclass, bool isNeedOrderBook = false)
    {
        SnapshotSecurityScribeObj obj = new SnapshotSecurityScribeObj()
        {
            Market = sec.Market.OldIdOrNewMarket,
            Code = sec.Code.ToString(),
            DataClass = DataClassDefinition.Snapshot,
            TradeClass = tradeclass,
            NeedOrderBook = isNeedOrderBook,
        };
        return new NormalSubscribeSubSerializerV4()
        {
            GroupName = sec.Market.ParentMarket.OldIdOrNewMarket,
            Method = action,
            ObjectKey = GetObjectKey(sec, tradeclass),
            Obj = obj
        };
    }

    /// <summary>
    /// The key holds market, code, the Snapshot data class and trade class, but not the action or
    /// NeedOrderBook, so an Add and a Cancel for the same security and trade class share one key.
    /// For market M, code C and trade class T it reads M:C:&lt;Snapshot&gt;:T.
    /// </summary>
    static string GetObjectKey(Security security, string tradeClass)
    {
        return $"{security.Market.OldIdOrNewMarket}:{security.Code}:{DataClassDefinition.Snapshot}:{tradeClass}";
    }
    #endregion
}
