using System.Collections.Concurrent;
using Weldalio.Core.DataModel.XmlModel.MarketStruc;

namespace Weldalio.Core.Data
{
    /// <summary>
    /// The data model's registries: markets and their info, and the fields known by id, each with
    /// the info (name, value type) that Info reads. A field or market missing here gets a
    /// placeholder info from its own Info getter.
    /// </summary>
    public static class DataModelConstants
    {
        /// <summary>
        /// Display name of a field that was defined without one.
        /// </summary>
        public const string UserDefine = "自定义";

        public static ConcurrentDictionary<string, Market> MarketCache { get; } = new ConcurrentDictionary<string, Market>();

        public static ConcurrentDictionary<Market, MarketInfo> MarketDictionary { get; } = new ConcurrentDictionary<Market, MarketInfo>();

        /// <summary>
        /// Puts each market of the market settings file at the path into MarketDictionary, in place of
        /// any info that the market had.
        /// </summary>
        public static void LoadMarketDictionary(string path)
        {
            foreach (var market in WeldalioMarketInfoStruc.Load(path).MarketInfos)
            {
                MarketDictionary[Market.Parse(market.Id)] = market.ToMarketInfo();
            }
        }

        public static ConcurrentDictionary<QuoteField, WeldalioFieldInfo> QuoteFieldDictionary { get; } = new ConcurrentDictionary<QuoteField, WeldalioFieldInfo>();

        public static ConcurrentDictionary<TradeField, WeldalioFieldInfo> TradeFieldDictionary { get; } = new ConcurrentDictionary<TradeField, WeldalioFieldInfo>();

        public static ConcurrentDictionary<IndicatorField, WeldalioFieldInfo> IndicatorFieldDictionary { get; } = new ConcurrentDictionary<IndicatorField, WeldalioFieldInfo>();

        public static ConcurrentDictionary<DataApiField, WeldalioFieldInfo> DataApiFieldDictionary { get; } = new ConcurrentDictionary<DataApiField, WeldalioFieldInfo>();

        /// <summary>
        /// The first field handed out for each id.
        /// </summary>
        public static ConcurrentDictionary<uint, QuoteField> KnownQuoteFields { get; } = new ConcurrentDictionary<uint, QuoteField>();

        private static readonly ConcurrentDictionary<(uint, TradeClass), QuoteField> QuoteFieldCache = new ConcurrentDictionary<(uint, TradeClass), QuoteField>();

        /// <summary>
        /// One shared field object per id and trade class.
        /// </summary>
        public static QuoteField GetQuoteField(uint id, TradeClass tradeClass)
        {
            QuoteField field = QuoteFieldCache.GetOrAdd((id, tradeClass), key => new QuoteField(key.Item1, string.Empty, FieldDataType.UserDefined, key.Item2));
            KnownQuoteFields.TryAdd(id, field);
            return field;
        }

        /// <summary>
        /// The field of an id whatever its trade class: the first one handed out for the id, else the
        /// stock class's.
        /// </summary>
        public static QuoteField GetQuoteField(uint id) =>
            KnownQuoteFields.TryGetValue(id, out var field) ? field : GetQuoteField(id, TradeClass.Stock);

        /// <summary>
        /// The data-api field for an index id, registered under the given field id the first time.
        /// </summary>
        public static DataApiField GetDataApiField(uint fieldId, string indexId)
        {
            return DataApiFieldPool.Instance.GetOrAddField(indexId, fieldId);
        }

        /// <summary>
        /// The registered data-api field with this index id, or null.
        /// </summary>
        public static DataApiField GetDataApiFieldByIndexId(string indexId)
        {
            return DataApiFieldPool.Instance.GetField(indexId);
        }
    }
}
