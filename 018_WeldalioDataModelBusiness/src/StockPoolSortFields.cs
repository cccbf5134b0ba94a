using Weldalio.Core;
using Weldalio.Core.Data;

namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// The stock pools' own columns (local fields: the pool page hands their values with the pool,
    /// and the table sorts them itself). Ids: local ids from 900234 on.
    /// </summary>
    public static class StockPoolSortFields
    {
        public static QuoteField ListCode_Type { get; } = DataModelConstants.GetQuoteField(900234, TradeClass.Stock);

        public static QuoteField ListCode_Price { get; } = DataModelConstants.GetQuoteField(900235, TradeClass.Stock);

        public static QuoteField ListCode_Volume { get; } = DataModelConstants.GetQuoteField(900236, TradeClass.Stock);

        public static QuoteField ListCode_SealTime { get; } = DataModelConstants.GetQuoteField(900237, TradeClass.Stock);

        public static QuoteField ListCode_SealTimeAtMinute { get; } = DataModelConstants.GetQuoteField(900238, TradeClass.Stock);

        public static QuoteField ListCode_TotalRiseCount { get; } = DataModelConstants.GetQuoteField(900239, TradeClass.Stock);

        public static QuoteField ListCode_TotalRiseDay { get; } = DataModelConstants.GetQuoteField(900240, TradeClass.Stock);

        public static QuoteField ListCode_HighestPrice { get; } = DataModelConstants.GetQuoteField(900241, TradeClass.Stock);

        public static QuoteField ListCode_AverageReturnOfHistoryLimitUp { get; } = DataModelConstants.GetQuoteField(900242, TradeClass.Stock);

        public static QuoteField ListCode_MaxStayUpDay { get; } = DataModelConstants.GetQuoteField(900243, TradeClass.Stock);

        public static QuoteField ListCode_OpenCount { get; } = DataModelConstants.GetQuoteField(900244, TradeClass.Stock);

        public static QuoteField ListCode_MaxUpAndDownCount { get; } = DataModelConstants.GetQuoteField(900245, TradeClass.Stock);

        public static QuoteField ListCode_OpenDay { get; } = DataModelConstants.GetQuoteField(900246, TradeClass.Stock);

        public static QuoteField ListCode_PrevLatestKBoardHistoryNum { get; } = DataModelConstants.GetQuoteField(900247, TradeClass.Stock);
    }
}
