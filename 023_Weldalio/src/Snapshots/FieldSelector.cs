/*
 * Prepares the quote fields of a snapshot request and fills computed values back into the reply.
 * The splitting helpers each sort a field sequence into the two lists of a QuoteFieldLists by a
 * single test: finance membership, masked id range, or membership in the KeyTen list.
 * ExtractSerializableFields moves periodic-change fields out into serializers.
 * ExpandCalculatedBaseFields swaps calculator fields for their base ids, and
 * ApplyCalculatedQuoteData later computes calculator fields that are missing from a reply and
 * merges every security's values into the record. The static tables are built at type
 * initialization and shared by all callers.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Serialization;
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Api.Quotes.OrdersLevel;

namespace Snapshots
{
    static class FieldSelector
    {
        /// <summary>
        /// Holds raw FieldID numbers rather than QuoteField objects, so any lookup against it must
        /// compare ids; the order is ask price, bid count, ask count, bid price.
        /// </summary>
        internal static List<uint> DepthFieldIds { get; } = new List<uint>() { QuoteFields.ask_price_1.FieldID, QuoteFields.bid_count_1.FieldID, QuoteFields.ask_count_1.FieldID, QuoteFields.bid_price_1.FieldID };

        /// <summary>
        /// These bounds are inclusive and are declared above SessionRangeFieldIds because static
        /// initializers run in textual order; moved below it, the tuples would capture zeros.
        /// </summary>
        public static readonly int FirstRangeStart = 201;
        public static readonly int FirstRangeEnd = 230;
        public static readonly int SecondRangeStart = 237;
        public static readonly int SecondRangeEnd  = 238;
        public static readonly int ThirdRangeStart = 259;
        public static readonly int ThirdRangeEnd  = 262;

        /// <summary>
        /// Inclusive (start, end) pairs, tested by IsInSpecialRange against the masked field id.
        /// </summary>
        public static readonly (int, int)[] SessionRangeFieldIds = new[] { (FirstRangeStart,FirstRangeEnd),(SecondRangeStart, SecondRangeEnd), (ThirdRangeStart, ThirdRangeEnd) };

        internal static ConcurrentDictionary<string, FieldPeriod> PeriodCache { get; } = new ConcurrentDictionary<string, FieldPeriod>();

        /// <summary>
        /// Each of the eight display fields maps to a FieldPeriod that pairs the same
        /// PerriodicChangePercentage field with a different period, so all eight are served by one
        /// underlying field; the keys are exactly the fields of the KeyEleven list below.
        /// </summary>
        internal static Dictionary<QuoteField, FieldPeriod> PeriodicChanges { get; } = new Dictionary<QuoteField, FieldPeriod>() {
            { QuoteFields.Change5DayPercentage, new FieldPeriod(QuoteFields.PerriodicChangePercentage, Periods.Day5) },
            { QuoteFields.Change10DayPercentage, new FieldPeriod(QuoteFields.PerriodicChangePercentage, Periods.Day10) },
            { QuoteFields.Change20DayPercentage, new FieldPeriod(QuoteFields.PerriodicChangePercentage, Periods.Day20) },
            { QuoteFields.Change60DayPercentage, new FieldPeriod(QuoteFields.PerriodicChangePercentage, Periods.Day60) },
            { QuoteFields.Change120DayPercentage, new FieldPeriod(QuoteFields.PerriodicChangePercentage, Periods.Day120) },
            { QuoteFields.Change250DayPercentage, new FieldPeriod(QuoteFields.PerriodicChangePercentage, Periods.Day250) },
            { QuoteFields.NCZJ, new FieldPeriod(QuoteFields.PerriodicChangePercentage, Periods.year) },
            { QuoteFields.BLOCK_ACCER, new FieldPeriod(QuoteFields.PerriodicChangePercentage, Periods.five_min) },
        };

        /// <summary>
        /// The lists are mutable and shared by every caller, so adding to one changes it for all
        /// later lookups; SplitByPostMarketList reads the KeyTen entry.
        /// </summary>
        internal static Dictionary<string, List<QuoteField>> TradeClassFieldMap { get; } = new Dictionary<string, List<QuoteField>>() {
             { TradeClassDefinition.PreMarket, new List<QuoteField>(){
                 QuoteFields.date_time,    QuoteFields.open,    QuoteFields.high,    QuoteFields.low,    QuoteFields.latest, QuoteFields.transaction_volume, QuoteFields.security_name,    QuoteFields.rise_percentage ,  QuoteFields.Change, QuoteFields.FiveDayTradingVolume
             } },
             { TradeClassDefinition.Intraday, new List<QuoteField>(){
                 QuoteFields.date_time,  QuoteFields.prev_close,  QuoteFields.open,    QuoteFields.high,    QuoteFields.low ,    QuoteFields.latest, 
                 QuoteFields.volclass,   QuoteFields.transaction_volume , QuoteFields.out_volume , QuoteFields.in_volume , QuoteFields.transaction_count , QuoteFields.transaction_amount ,
                 QuoteFields.latest_transaction_volume , QuoteFields.deal_average ,  QuoteFields.rise_percentage,   QuoteFields.Change     ,QuoteFields.commission_ratio     ,  QuoteFields.turnover_rate  ,
                 QuoteFields.price_earnings_ttm  ,       QuoteFields.price_to_earning_ratio_new       ,QuoteFields.static_price_earnings  ,  QuoteFields.market_capitalization  ,
                 QuoteFields.volume_ratio   ,  QuoteFields.PBRatio  ,QuoteFields.LTSZ  ,QuoteFields.FiveDayTradingVolume
             } },
             { TradeClassDefinition.PostMarket, new List<QuoteField>(){
                 QuoteFields.date_time,    QuoteFields.open,    QuoteFields.high,    QuoteFields.low,    QuoteFields.latest, QuoteFields.transaction_volume, QuoteFields.security_name,    QuoteFields.rise_percentage,  QuoteFields.Change , QuoteFields.FiveDayTradingVolume
             } },
             { ResponseLookupKeys.KeyTen,new List<QuoteField>(){
                 QuoteFields.FiftyTwoWeeksHighest, QuoteFields.FiftyTwoWeeksLowest,QuoteFields.amplitude
             } },
             { ResponseLookupKeys.KeyEleven,new List<QuoteField>(){
                 QuoteFields.Change5DayPercentage, QuoteFields.Change10DayPercentage, QuoteFields.Change20DayPercentage, QuoteFields.Change60DayPercentage, QuoteFields.Change120DayPercentage
                 ,QuoteFields.Change250DayPercentage,QuoteFields.NCZJ,QuoteFields.BLOCK_ACCER
             } }
         };

        /// <summary>
        /// Returns the input fields in their original order, minus those found in PeriodicChanges;
        /// for each of those, its FieldPeriod is appended to the caller's getters list instead.
        /// </summary>
        internal static IReadOnlyCollection<QuoteField> ExtractSerializableFields(IReadOnlyCollection<QuoteField> fields, IList<ISerializer> getters)
        {
            var newFields = new List<QuoteField>();
            foreach (var field in fields)
            {
                if (PeriodicChanges.TryGetValue(field, out var relation))
                {
                    // The caller's list must be writable; a field that appears twice adds the same
                    // relation twice.
                    getters.Add(relation);
                }
                else
                {
                    newFields.Add(field);
                }
            }
            return newFields;
        }

        /// <summary>
        /// Non-finance fields go to QuoteFields and finance fields go to OtherQuoteFields, so the
        /// first list is the one that is not HQ-finance.
        /// </summary>
        public static QuoteFieldLists SplitByHqFinance(IEnumerable<QuoteField> x)
        {
            var y = new QuoteFieldLists();
            foreach (var z in x)
            {
                if (!z.IsBelongsToHQFinance())
                {
                    y.QuoteFields.Add(z);
                }
                else
                {
                    y.OtherQuoteFields.Add(z);
                }
            }
            return y;
        }

        public static QuoteFieldLists SplitByIdRange(IEnumerable<QuoteField> y)
        {
            var z = new QuoteFieldLists();
            foreach (var x in y)
            {
                // In-range fields land in QuoteFields; all others go to OtherQuoteFields.
                if (IsInSpecialRange(x))
                {
                    z.QuoteFields.Add(x);
                }
                else
                {
                    z.OtherQuoteFields.Add(x);
                }
            }
            return z;
        }

        public static bool IsInSpecialRange(Field field)
        {
            // The three masks together keep only the low 12 bits of the id, so 0x10C9 becomes 0xC9
            // = 201 and falls in the first range, while 0x00E7 = 231 matches no range.
            var fieldId = field.FieldID & 0xFFFF8FFFu & 0xFFFFu & ~0x8000L;
            return SessionRangeFieldIds.Any(range => fieldId >= range.Item1 && fieldId <= range.Item2);
        }

        public static QuoteFieldLists SplitByPostMarketList(IEnumerable<QuoteField> fields)
        {
            var result = new QuoteFieldLists();
            // Uses the 52-week high, 52-week low and amplitude list; the indexer throws if the key
            // is absent. Contains is a linear search that relies on QuoteField equality.
            var ks = TradeClassFieldMap[ResponseLookupKeys.KeyTen];
            foreach (var field in fields)
            {
                if (ks.Contains(field))
                {
                    result.QuoteFields.Add(field);
                }
                else
                {
                    result.OtherQuoteFields.Add(field);
                }
            }
            return result;
        }

        internal static IReadOnlyCollection<QuoteField> ExpandCalculatedBaseFields(IReadOnlyCollection<QuoteField> fields)
        {
            // The query is lazy and is run again by Any, Except and the foreach below.
            var result = fields.Where(x => CalculatorCenter.IsCalclatorId(x));

            if (result.Any())
            {
                // Example: for fields {A, C}, where C is a calculator field with base ids {A, B},
                // the set starts as {A} and ends as {A, B}; the hash set removes the duplicate A,
                // and the order of the result is not fixed.
                var set = fields.Except(result).ToHashSet();

                foreach (var item in result)
                {
                    set.UnionWith(CalculatorCenter.GetCalcBaseIds(item));
                }
                return set;
            }
            // With no calculator fields, the same collection instance is returned untouched.
            return fields;
        }

        /// <summary>
        /// Fills calculator fields absent from the reply, the kind ExpandCalculatedBaseFields swaps
        /// for base ids in a request, by computing them per security before merging.
        /// </summary>
        public static void ApplyCalculatedQuoteData(JsonElement reader, IRealtimeReplyData dataRecord)
        {
            // Without a QuoteData property, only an error is logged and dataRecord is left
            // unmerged.
            if (!reader.TryGetProperty(GmsJsonDefine.QuoteData, out var quotedata))
            {
                Logger.Error(StringTable.Text163(), true);
                return;
            }
            var dict = JsonElementExtensions.ToSecurityQuoteMap(quotedata);

            foreach (var security in dict)
            {
                // RequestModel must implement IFieldsHolder, otherwise the cast throws
                // InvalidCastException.
                foreach (var quoteField in ((IFieldsHolder)dataRecord.RequestModel).Fields)
                {
                    // A value sent in the reply takes priority; only missing calculator fields are
                    // computed.
                    if (!security.Value.ContainsKey(quoteField) && CalculatorCenter.IsCalclatorId(quoteField))
                    {
                        var result = CalculatorCenter.Calc(quoteField, security.Key);
                        security.Value[quoteField] = result;

                    }
                }

            }

            // The whole map is merged even when nothing was computed.
            dataRecord.Merge(dict);

        }

        /// <summary>
        /// Group uses the parent market, while Obj and ObjKey use the security's own market, so
        /// ObjKey is built from the same market, code, KeyOne and trade class values that Obj
        /// carries.
        /// </summary>
        public static GmsSubscribeRequest CreateSnapshotSubscription(Security security, string snapshotType, string tradeClass, bool needOrderBook = false)
        {
            return new GmsSubscribeRequest()
            {
                Group = security.Market.ParentMarket.OldIdOrNewMarket,
                Method = snapshotType,
                ObjKey = CombineString(security, tradeClass),
                Obj = new SnapshotSecurityScribeObj()
                {
                    Market = security.Market.OldIdOrNewMarket,
                    Code = security.Code.ToString(),
                    DataClass = ResponseLookupKeys.KeyOne,
                    TradeClass = tradeClass,
                    NeedOrderBook = needOrderBook
                }
            };
        }

        static string CombineString(Security s, string tradeClass)
        {
            return string.Format(StringTable.Text164(), s.Market.OldIdOrNewMarket, s.Code, ResponseLookupKeys.KeyOne, tradeClass);
        }
    }
}
