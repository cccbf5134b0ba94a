/*
 * Builds a fixed catalogue of indicator fields. Each one is a static read-only property whose
 * value comes from a single call to DataApiFieldPool.Instance.GetOrCreateIndicatorField. The call
 * takes a field code, an optional JSON parameter string and a display label, then the same
 * trailing FieldDataType.String, TradeClass.Generic and 0 on every line. Session, time window or
 * indicator settings travel in the JSON, while plain snapshot figures pass null. Many codes appear
 * several times and differ only in their JSON, so the pair of code and JSON, not the code alone,
 * tells two fields apart.
 */
using Weldalio.Core;
using System;

namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// Every member is a get-only auto-property with an initializer, so each pool call runs once,
    /// during static initialization of this class, in the order written. If any call throws, the
    /// runtime surfaces it as a TypeInitializationException, and every later access to any member
    /// of this class fails the same way. A bad argument on one line therefore makes all fields
    /// unusable.
    /// </summary>
    public static class IndicatorFields
    {
        /// <summary>
        /// Snapshot fields like this one pass null for the JSON, so no session or period is
        /// attached; IntradayLast on the next line shows the parameterized form with a trade_class.
        /// </summary>
        public static IndicatorField Name { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("55", null, "Name", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// The JSON is hand-written text with escaped quotes, and the compiler does not check it,
        /// so a missing brace or quote only shows up wherever the string is later read. Code "10"
        /// reappears with pre_market and post_market payloads in PreMarketLast and PostMarketLast.
        /// </summary>
        public static IndicatorField IntradayLast { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("10", "{\"trade_class\":\"intraday\"}", "Last", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Code "199112" follows the same three-session pattern: intraday here, pre_market in
        /// PreMarketChgPercent, post_market in PostMarketChgPercent. Editing the code on one of
        /// these lines leaves the other two unchanged.
        /// </summary>
        public static IndicatorField IntradayChangePercent { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("199112", "{\"trade_class\":\"intraday\"}", "Change %", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Codes starting with ext_metric_ (here, Highlight and MagicSignal) all pass null JSON and
        /// take no session or period.
        /// </summary>
        public static IndicatorField Industry { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ext_metric_sector_3_name", null, "Industry", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField Highlight { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ext_metric_highlight", null, "Highlight", FieldDataType.String, TradeClass.Generic, 0);

        /// <summary>
        /// The eight Perf % fields share one code and differ only in time_period (week_1, month_1,
        /// month_3, month_6, year_1, year_5, year_10), plus the missing period_type on TYD. For
        /// example, PerfPercent3M sends
        /// {"trade_class":"intraday","time_period":"month_3","period_type":"rolling2"} with the
        /// label "Perf % (3M)". To add a window, copy a line and change time_period and label
        /// together.
        /// </summary>
        public static IndicatorField PerfPercent1W { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-open_price_change_ratio_pct-sum", "{\"trade_class\":\"intraday\",\"time_period\":\"week_1\",\"period_type\":\"rolling2\"}", "Perf % (1W)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PerfPercent1M { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-open_price_change_ratio_pct-sum", "{\"trade_class\":\"intraday\",\"time_period\":\"month_1\",\"period_type\":\"rolling2\"}", "Perf % (1M)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PerfPercent3M { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-open_price_change_ratio_pct-sum", "{\"trade_class\":\"intraday\",\"time_period\":\"month_3\",\"period_type\":\"rolling2\"}", "Perf % (3M)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PerfPercent6M { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-open_price_change_ratio_pct-sum", "{\"trade_class\":\"intraday\",\"time_period\":\"month_6\",\"period_type\":\"rolling2\"}", "Perf % (6M)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// This payload has time_period year_1 and no period_type. That omission is the only
        /// difference from PerfPercent1Y on the next line, so adding rolling2 here would make the
        /// two requests identical.
        /// </summary>
        public static IndicatorField PerfPercentTYD { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-open_price_change_ratio_pct-sum", "{\"trade_class\":\"intraday\",\"time_period\":\"year_1\"}", "Perf % (TYD)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Same code and year_1 as PerfPercentTYD, but with period_type rolling2 like the other
        /// rolling windows.
        /// </summary>
        public static IndicatorField PerfPercent1Y { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-open_price_change_ratio_pct-sum", "{\"trade_class\":\"intraday\",\"time_period\":\"year_1\",\"period_type\":\"rolling2\"}", "Perf % (1Y)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PerfPercent5Y { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-open_price_change_ratio_pct-sum", "{\"trade_class\":\"intraday\",\"time_period\":\"year_5\",\"period_type\":\"rolling2\"}", "Perf % (5Y)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PerfPercent10Y { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-open_price_change_ratio_pct-sum", "{\"trade_class\":\"intraday\",\"time_period\":\"year_10\",\"period_type\":\"rolling2\"}", "Perf % (10Y)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// The two volatility fields use their own code but the same intraday, time_period and
        /// rolling2 layout as the Perf % fields, covering only week_1 and month_1.
        /// </summary>
        public static IndicatorField Volatility1W { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-volatility-avg", "{\"trade_class\":\"intraday\",\"time_period\":\"week_1\",\"period_type\":\"rolling2\"}", "Volatility (1W)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField Volatility1M { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-volatility-avg", "{\"trade_class\":\"intraday\",\"time_period\":\"month_1\",\"period_type\":\"rolling2\"}", "Volatility (1M)", FieldDataType.String, TradeClass.Generic, 0);

        /// <summary>
        /// Pre-market block: every payload here is exactly {"trade_class":"pre_market"}, with no
        /// time_period. Except for this gap field, each code in the block also appears with
        /// post_market below, and all but "264648" also appear with intraday.
        /// </summary>
        public static IndicatorField PreMarketGapPercent { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("price_gap_ratio_pct", "{\"trade_class\":\"pre_market\"}", "Pre-Market Gap %", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PreMarketLast { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("10", "{\"trade_class\":\"pre_market\"}", "Pre-Market Last", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PreMarketChgPercent { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("199112", "{\"trade_class\":\"pre_market\"}", "Pre-Market Chg %", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Code "264648" is built here only for pre_market and post_market; no intraday field uses
        /// it.
        /// </summary>
        public static IndicatorField PreMarketChg { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("264648", "{\"trade_class\":\"pre_market\"}", "Pre-Market Chg", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PreMarketVol { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("13", "{\"trade_class\":\"pre_market\"}", "Pre-Market Vol", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PreMarketTurnover { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("19", "{\"trade_class\":\"pre_market\"}", "Pre-Market Turnover", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Code "1968584" appears three times (here, IntradayTurnoverChg and
        /// PostMarketTurnoverChg). The label prefix is the only readable hint of which session a
        /// column uses, so keep the label and trade_class in step when copying a line.
        /// </summary>
        public static IndicatorField PreMarketTurnoverChg { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("1968584", "{\"trade_class\":\"pre_market\"}", "Pre-Market Turnover %", FieldDataType.String, TradeClass.Generic, 0);

        /// <summary>
        /// Intraday labels carry no session prefix ("Turnover %", "Volume", "Turnover"), unlike
        /// their pre- and post-market counterparts.
        /// </summary>
        public static IndicatorField IntradayTurnoverChg { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("1968584", "{\"trade_class\":\"intraday\"}", "Turnover %", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PostMarketTurnoverChg { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("1968584", "{\"trade_class\":\"post_market\"}", "Post-Market Turnover %", FieldDataType.String, TradeClass.Generic, 0);

        /// <summary>
        /// Codes "13" and "19" repeat the three-session pattern: intraday here, pre_market in
        /// PreMarketVol and PreMarketTurnover, post_market in PostMarketVol and PostMarketTurnover.
        /// </summary>
        public static IndicatorField IntradayVolume { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("13", "{\"trade_class\":\"intraday\"}", "Volume", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField IntradayTurnover { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("19", "{\"trade_class\":\"intraday\"}", "Turnover", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// The post-market fields mirror the pre-market block with trade_class post_market, except
        /// that there is no gap field.
        /// </summary>
        public static IndicatorField PostMarketLast { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("10", "{\"trade_class\":\"post_market\"}", "Post-Market Last", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PostMarketChgPercent { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("199112", "{\"trade_class\":\"post_market\"}", "Post-Market Chg %", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PostMarketChg { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("264648", "{\"trade_class\":\"post_market\"}", "Post-Market Chg", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PostMarketVol { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("13", "{\"trade_class\":\"post_market\"}", "Post-Market Vol", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PostMarketTurnover { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("19", "{\"trade_class\":\"post_market\"}", "Post-Market Turnover", FieldDataType.String, TradeClass.Generic, 0);



        /// <summary>
        /// From here through CAPEXTTM, every field except MarketCapPerfPercent1Y passes null JSON.
        /// So the TTM, MRQ, FQ or YoY in a label has no matching parameter, and only the code
        /// string differs between fields.
        /// </summary>
        public static IndicatorField MarketCap { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("total_market_value", null, "Market Cap", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// The only fundamentals field with parameters. It reuses the intraday, year_1, rolling2
        /// payload of PerfPercent1Y with a different code.
        /// </summary>
        public static IndicatorField MarketCapPerfPercent1Y { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("inr-total_market_value_perf-cust", "{\"trade_class\":\"intraday\",\"time_period\":\"year_1\",\"period_type\":\"rolling2\"}", "Market Cap Perf % (1Y)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PETTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("pe_ttm", null, "P/E (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PEGTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("peg_ttm", null, "PEG (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PSTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ps_ttm", null, "P/S (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PBMRQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("pb_mrq", null, "P/B (MRQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PCFTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("pcf_ttm", null, "P/CF (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PriceCash { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("price_cash_ratio", null, "Price / Cash", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EV { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ev", null, "EV", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EVRevenueTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ev_revenue_ratio_ttm", null, "EV / Revenue (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EVEBITTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ev_ebit_ratio_ttm", null, "EV / EBIT (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EVEBITDATTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ev_ebitda_ratio_ttm", null, "EV / EBITDA (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// No value in this class is computed from another. For example, NetMarginTTM is requested
        /// by its own code rather than derived from NetIncomeTTM and RevenueTTM, so adding a ratio
        /// means adding its own line and code.
        /// </summary>
        public static IndicatorField GrossMarginTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("sale_gross_margin_ttm", null, "Gross Margin (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField OperatingMarginTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("operating_profit_divide_income_total_ttm", null, "Operating Margin (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField PretaxMarginTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("profit_before_tax_margin_ttm", null, "Pretax Margin(TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EBITMarginTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ebit_margin_ttm", null, "EBIT Margin (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EBITDAMarginTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ebitda_margin_ttm", null, "EBITDA Margin (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField NetMarginTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("sale_net_interest_ratio_ttm", null, "Net Margin (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField FCFMarginTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("free_cash_flow_margin_ttm", null, "FCF Margin (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Code strings and labels often use different wording, such as
        /// "total_assets_net_ratio_ttm" for ROA (TTM) and "index_weighted_avg_roe_ttm" for ROE
        /// (TTM). When tracing where a value comes from, search by code, not by label.
        /// </summary>
        public static IndicatorField ROATTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("total_assets_net_ratio_ttm", null, "ROA (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField ROETTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("index_weighted_avg_roe_ttm", null, "ROE (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField ROICTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("capital_invested_return_ratio_ttm", null, "ROIC (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField RAndDRatioTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("research_and_development_expenses_ratio_ttm", null, "R&D Ratio (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField SGAndARatioTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("market_sell_administrative_expenses_ratio_ttm", null, "SG&A Ratio (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField RevenueTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("operating_income_total_ttm", null, "Revenue (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Each YoY variant's code is its base code plus "_yoy". For example,
        /// "operating_income_total_ttm" becomes "operating_income_total_ttm_yoy", and the same
        /// holds for gross_profit_ttm, ebitda_ttm and balanced_diluted_eps_ttm.
        /// </summary>
        public static IndicatorField RevenueGrowthTTMYoY { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("operating_income_total_ttm_yoy", null, "Revenue Growth (TTM YoY)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField GrossProfitTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("gross_profit_ttm", null, "Gross Profit (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField GrossProfitTTMYoY { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("gross_profit_ttm_yoy", null, "Gross Profit (TTM YoY)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField OperatingIncomeTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("operating_income_ttm", null, "Operating  Income   (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField NetIncomeTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("parent_holder_net_profit_ttm", null, "Net Income (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EBITDATTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ebitda_ttm", null, "EBITDA (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EBITDATTMYoY { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ebitda_ttm_yoy", null, "EBITDA (TTM YoY)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EBITTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ebit_ttm", null, "EBIT (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EPSDilTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("balanced_diluted_eps_ttm", null, "EPS Dil (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField EPSDilGrowthTTMYoY { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("balanced_diluted_eps_ttm_yoy", null, "EPS Dil Growth(TTM YoY)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// The FQ balance-sheet fields have codes without a ttm suffix; the period appears only in
        /// the label.
        /// </summary>
        public static IndicatorField CurrentRatioFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("current_ratio", null, "Current Ratio (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField QuickRatioFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("quick_ratio", null, "Quick Ratio (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField DebtEquityFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("debt_equity_ratio", null, "Debt / Equity (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField CashDebtFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("cash_debt_ratio", null, "Cash / Debt (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField TotalAssetsFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("assets_total", null, "Total Assets (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField CurrentAssetsFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("total_current_assets", null, "Current Assets (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField CashOnHandFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("cash_equivalents_short_term_investments", null, "Cash   on Hand (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField TotalLiabilitiesFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("total_debt", null, "Total Liabilities (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField TotalDebtFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("debt", null, "Total Debt (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField NetDebtFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("net_debt", null, "Net Debt (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField TotalEquityFQ { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("holder_equity_total", null, "Total Equity (FQ)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// The cash-flow group's codes all end in _ttm, matching the (TTM) in each label.
        /// </summary>
        public static IndicatorField OperatingCFTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("act_cash_flow_net_ttm", null, "Operating  CF (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField InvestingCFTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("invest_cash_flow_net_ttm", null, "Investing CF (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField FinancingCFTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("financing_cash_flow_net_ttm", null, "Financing CF (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField FCFTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("free_cash_flow_ttm", null, "FCF (TTM)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField CAPEXTTM { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("capital_expenditure_ttm", null, "CAPEX (TTM)", FieldDataType.String, TradeClass.Generic, 0);

        /// <summary>
        /// Like Industry and Highlight, these single-value fields pass null JSON. They also pass
        /// FieldDataType.String, as every line here does, so numeric and text fields are declared
        /// the same way.
        /// </summary>
        public static IndicatorField MagicSignal { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("ext_metric_magic_signal", null, "Magic Signal", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField AnalystRatings { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("analyst_rating_newest", null, "Analyst Ratings", FieldDataType.String, TradeClass.Generic, 0);

        /// <summary>
        /// Technical indicators add a tech_param array of {param, value} pairs to the JSON, always
        /// with intraday and day_1. Here Length is 14, matching "(14)" in the label.
        /// indicator_component selects an output by name, and the numeric code string is passed
        /// unchanged.
        /// </summary>
        public static IndicatorField RSI14 { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("4294967268", "{\"trade_class\":\"intraday\",\"time_period\":\"day_1\",\"tech_param\":[{\"param\":\"Length\",\"value\":14},{\"param\":\"indicator_component\",\"value\":\"RSI\"}]}", "RSI (14)", FieldDataType.String, TradeClass.Generic, 0);
        public static IndicatorField Mom10 { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("4294967272", "{\"trade_class\":\"intraday\",\"time_period\":\"day_1\",\"tech_param\":[{\"param\":\"Length\",\"value\":10},{\"param\":\"indicator_component\",\"value\":\"MOM\"}]}", "Mom (10)", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// AO has no Length entry, only indicator_component, which is why its label has no number.
        /// </summary>
        public static IndicatorField AO { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("4294967288", "{\"trade_class\":\"intraday\",\"time_period\":\"day_1\",\"tech_param\":[{\"param\":\"indicator_component\",\"value\":\"AO\"}]}", "AO", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Same layout as RSI14 with Length 20, matching "(20)" in the label; change the two
        /// together.
        /// </summary>
        public static IndicatorField CCI20 { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("4294967275", "{\"trade_class\":\"intraday\",\"time_period\":\"day_1\",\"tech_param\":[{\"param\":\"Length\",\"value\":20},{\"param\":\"indicator_component\",\"value\":\"CCI\"}]}", "CCI (20)", FieldDataType.String, TradeClass.Generic, 0);

        /// <summary>
        /// %K and %D share one code and all three numeric parameters (14, 3, 3), differing only in
        /// indicator_component "%K" versus "%D". The parameter names include spaces and percent
        /// signs exactly as written in the string.
        /// </summary>
        public static IndicatorField Stoch1433PercentK { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("4294967290", "{\"trade_class\":\"intraday\",\"time_period\":\"day_1\",\"tech_param\":[{\"param\":\"%K Length\",\"value\":14},{\"param\":\"%K Smoothing\",\"value\":3},{\"param\":\"%D Smoothing\",\"value\":3},{\"param\":\"indicator_component\",\"value\":\"%K\"}]}", "Stoch (14, 3, 3) %K", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Keep these numbers in step with Stoch1433PercentK; otherwise the two columns describe
        /// different settings under the same "(14, 3, 3)" label.
        /// </summary>
        public static IndicatorField Stoch1433PercentD { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("4294967290", "{\"trade_class\":\"intraday\",\"time_period\":\"day_1\",\"tech_param\":[{\"param\":\"%K Length\",\"value\":14},{\"param\":\"%K Smoothing\",\"value\":3},{\"param\":\"%D Smoothing\",\"value\":3},{\"param\":\"indicator_component\",\"value\":\"%D\"}]}", "Stoch (14, 3, 3) %D", FieldDataType.String, TradeClass.Generic, 0);

        /// <summary>
        /// MACD Level and Signal share code "68317" and the parameters Short-term 12, Long-term 26
        /// and M 9; Level requests component DIFF and Signal requests DEA. The labels show only 12
        /// and 26, so M 9 is visible only in the JSON.
        /// </summary>
        public static IndicatorField MACD1226Level { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("68317", "{\"trade_class\":\"intraday\",\"time_period\":\"day_1\",\"tech_param\":[{\"param\":\"Short-term\",\"value\":12},{\"param\":\"Long-term\",\"value\":26},{\"param\":\"M\",\"value\":9},{\"param\":\"indicator_component\",\"value\":\"DIFF\"}]}", "MACD (12, 26) Level", FieldDataType.String, TradeClass.Generic, 0);
        /// <summary>
        /// Identical to MACD1226Level except that indicator_component is DEA instead of DIFF.
        /// </summary>
        public static IndicatorField MACD1226Signal { get; } = DataApiFieldPool.Instance.GetOrCreateIndicatorField("68317", "{\"trade_class\":\"intraday\",\"time_period\":\"day_1\",\"tech_param\":[{\"param\":\"Short-term\",\"value\":12},{\"param\":\"Long-term\",\"value\":26},{\"param\":\"M\",\"value\":9},{\"param\":\"indicator_component\",\"value\":\"DEA\"}]}", "MACD (12, 26) Signal", FieldDataType.String, TradeClass.Generic, 0);
    }
}
