using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Classifications of a security by the boards it belongs to (SecurityToBlock): the ST board
    /// the delisting-consolidation board (退市整理), the margin-trading and Stock Connect boards.
    /// </summary>
    public static class SeurityExtension
    {
        public static bool IsStBlock(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.st_block, security);

        public static bool IsSzt(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.sz_t, security);

        /// <summary>A margin-trading (融资融券) security.</summary>
        public static bool IsRzrq(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.rzrq, security);

        /// <summary>A security that the Stock Connect (陆股通) trades.</summary>
        public static bool IsLgt(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.lgt, security);

        /// <summary>A Shanghai depositary receipt (the Shanghai CDR market).</summary>
        public static bool IsShanghaiCDR(this Security security) => !Security.IsNullOrBad(security) && security.Market.Equals(Markets.ShanghaiCDR);

        // The market classes below: the index and A-share sets are the ones the
        // overlay manager's main-chart rules name.

        /// <summary>An index: the index markets of Hong Kong, Shanghai, Shenzhen, the US, the program's own and its industry tree, the US sectors, the China-concept and China indices, the New Third Board index.</summary>
        public static bool IsMaketIndex(this Security security) => !Security.IsNullOrBad(security) && security.Market.IsOneOf(
            Markets.HongkongIndex, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.UsaIndex,
            Markets.JalsavanTreeIndustry, Markets.USKI, Markets.UZKI, Markets.UZZI, Markets.NewThreeBoardIndex);

        /// <summary>A Shanghai or Shenzhen A share (the STM board counted with them).</summary>
        public static bool IsHSJStockA(this Security security) =>
            !Security.IsNullOrBad(security) && (security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneOf(Markets.USTM));

        /// <summary>A Shanghai or Shenzhen share, A or B.</summary>
        public static bool IsHSJStock(this Security security) => security.IsHSJStockA() || (!Security.IsNullOrBad(security) && security.Market.IsOneOfStockB());

        /// <summary>A Shanghai or Shenzhen fund or bond.</summary>
        public static bool IsHSJFundBonds(this Security security) =>
            !Security.IsNullOrBad(security) && (security.Market.IsOneOfFund() || security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond));

        /// <summary>Tick-by-tick details exist for the securities of the Shanghai and Shenzhen exchanges.</summary>
        public static bool IsSupportTradeDetails(this Security security) => !Security.IsNullOrBad(security) && security.Market.IsOneOfSHSZ();

        /// <summary>The day chart's date marks are shown for the Shanghai and Shenzhen securities.</summary>
        public static bool IsSupportCandleState(this Security security) => !Security.IsNullOrBad(security) && security.Market.IsOneOfSHSZ();

        /// <summary>The candle report and its export are offered for any valid security.</summary>
        public static bool CanShowKLineReportExport(this Security security) => !Security.IsNullOrBad(security);
    }
}
