using Weldalio.Core.Data;

namespace Weldalio.Core
{
	/// <summary>
	/// The fields that 009's calculators and 057's trade-type filter name, with ids of the
	/// client-defined range (8000001-8000008, 8000101-8000102), in the order below. The inputs
	/// (ExerciseMethod, TypesOfSecurities, Stock_Trade_Type) are server fields whose ids are not
	/// known, so no server fills them and what reads them finds nothing.
	/// </summary>
	public static partial class QuoteFields
	{
		/// <summary>可赎回 (calculated from option_callput_flag)</summary>
		public static QuoteField CanRedemption { get; } = DataModelConstants.GetQuoteField(8000103, TradeClass.Stock);
		/// <summary>可申购 (calculated from ExerciseMethod)</summary>
		public static QuoteField CanSubscription { get; } = DataModelConstants.GetQuoteField(8000104, TradeClass.Stock);
		/// <summary>IOPV 状态 (calculated from TypesOfSecurities)</summary>
		public static QuoteField IOPVStatus { get; } = DataModelConstants.GetQuoteField(8000105, TradeClass.Stock);
		/// <summary>DPCHZJ + DPDHZJ (calculated)</summary>
		public static QuoteField ADD_DPCHZJ_DPDHZJ { get; } = DataModelConstants.GetQuoteField(8000106, TradeClass.Stock);
		/// <summary>行权方式, a "Y"/"N" flag</summary>
		public static QuoteField ExerciseMethod { get; } = DataModelConstants.GetQuoteField(8000107, TradeClass.Stock);
		/// <summary>证券类别, a "Y"/"N" flag</summary>
		public static QuoteField TypesOfSecurities { get; } = DataModelConstants.GetQuoteField(8000108, TradeClass.Stock);
		/// <summary>成交类型 of a trade (US pre/post-market trades are 6 and 102)</summary>
		public static QuoteField Stock_Trade_Type { get; } = DataModelConstants.GetQuoteField(8000109, TradeClass.Stock);
	}
}
