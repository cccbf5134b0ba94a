/*
 * Exposes a fixed catalogue of data fields as static properties, split into an Intraday group and
 * a Daily group. Each public property returns a private static readonly field, so each field
 * object is obtained once during class initialization and every later read hands back that same
 * reference. Intraday fields are requested from DataApiFieldPool.Instance.GetOrCreateField with a
 * key, optional parameters, a display name, FieldDataType.UserDefined and TradeClass.Intraday.
 * Daily fields come from DataModelConstants.GetDataApiField with a numeric id and a key. Callers
 * need no setup call, because the runtime runs all field initializers before any of these fields
 * is first read.
 */
using System.Collections.Generic;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    /// <summary>
    /// All 48 fields are static readonly initializers of this one class, so they are created
    /// together. If either factory throws during that step, the error surfaces as a
    /// TypeInitializationException on access to any property, and the class stays unusable for the
    /// life of the application domain.
    /// </summary>
    public static class DataApiFields
    {
        #region Intraday代码生成

        #region DataApiField.Intraday

        /// <summary>
        /// Each getter only returns its backing field and does no lookup per read. Two reads of the
        /// same property, such as PriceChangeRatio, therefore always yield the same object
        /// reference.
        /// </summary>
        public static DataApiField PriceChangeRatio => Intraday_price_change_ratio_pct;
        public static DataApiField TurnoverRatio => Intraday_turnover_ratio_pct;
        /// <summary>
        /// TurnoverRatio and TurnoverRatioReal are separate fields: the first is built from the key
        /// turnover_ratio_pct, the second from hq-fncdict-2561. Switching a caller between them
        /// changes the key sent to the pool, not just the label.
        /// </summary>
        public static DataApiField TurnoverRatioReal => Intraday_TurnoverRatio;
        public static DataApiField ContinueLimitUpDays => Intraday_up_down_stock_continue_limit_up_days;
        public static DataApiField Turnover => Intraday_turnover;
        public static DataApiField Volume => Intraday_volume;
        public static DataApiField BoardsUpForDays => Intraday_up_down_stock_boards_up_for_days;
        public static DataApiField FreeFlowMarketValue => Intraday_free_flow_market_value;
        public static DataApiField FlowMarketValue => Intraday_flow_market_value;
        public static DataApiField TotalMarketValue => Intraday_total_market_value;
        /// <summary>
        /// The 5D, 10D and 20D properties map to three fields that share one key and differ only in
        /// their parameter dictionary. The initializers below show how the window size is passed.
        /// </summary>
        public static DataApiField PriceChangeRatio5D => Intraday_price_change_ratio_pct_sum_ws5;
        public static DataApiField PriceChangeRatio10D => Intraday_price_change_ratio_pct_sum_ws10;
        public static DataApiField PriceChangeRatio20D => Intraday_price_change_ratio_pct_sum_ws20;
        public static DataApiField LimitUpNum => Intraday_up_down_limit_up_num;
        public static DataApiField FlatCount => Intraday_flat_cnt;
        public static DataApiField RiseCount => Intraday_rise_cnt;
        public static DataApiField FallCount => Intraday_fall_cnt;
        public static DataApiField MainNetInflow => Intraday_main_net_inflow;
        public static DataApiField AuctionPct => Intraday_auction_pct;
        public static DataApiField PriceAmplitudeRatio => Intraday_price_amplitude_ratio_pct;
        public static DataApiField HighPrice => Intraday_high_price;
        public static DataApiField LowPrice => Intraday_low_price;
        public static DataApiField OpenPrice => Intraday_open_price;
        public static DataApiField ClosePrice => Intraday_close_price;
        public static DataApiField VolumeRatio => Intraday_volume_ratio;
        public static DataApiField DividendRatio => Intraday_dividend_ratio_pct;

        /// <summary>
        /// Every Intraday initializer passes FieldDataType.UserDefined and TradeClass.Intraday as
        /// its last two arguments, with the key first and a Chinese display name third. The second
        /// argument is null for all of them except the three windowed price-change fields.
        /// </summary>
        private static readonly DataApiField Intraday_price_change_ratio_pct = DataApiFieldPool.Instance.GetOrCreateField("price_change_ratio_pct", null, "涨幅", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_turnover_ratio_pct = DataApiFieldPool.Instance.GetOrCreateField("turnover_ratio_pct", null, "换手率", FieldDataType.UserDefined, TradeClass.Intraday);
        /// <summary>
        /// Unlike its neighbours, this field's name doesn't echo its key. Only the string
        /// hq-fncdict-2561 passed as the first argument reaches the pool, so renaming the private
        /// field changes nothing outside this class.
        /// </summary>
        private static readonly DataApiField Intraday_TurnoverRatio = DataApiFieldPool.Instance.GetOrCreateField("hq-fncdict-2561", null, "换手率(实)", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_up_down_stock_continue_limit_up_days = DataApiFieldPool.Instance.GetOrCreateField("up_down_stock_continue_limit_up_days", null, "涨停连板数", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_turnover = DataApiFieldPool.Instance.GetOrCreateField("turnover", null, "成交金额", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_volume = DataApiFieldPool.Instance.GetOrCreateField("volume", null, "成交量", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_up_down_stock_boards_up_for_days = DataApiFieldPool.Instance.GetOrCreateField("up_down_stock_boards_up_for_days", null, "涨停几天几板", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_free_flow_market_value = DataApiFieldPool.Instance.GetOrCreateField("free_flow_market_value", null, "自由流通市值", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_flow_market_value = DataApiFieldPool.Instance.GetOrCreateField("flow_market_value", null, "流通市值", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_total_market_value = DataApiFieldPool.Instance.GetOrCreateField("total_market_value", null, "总市值", FieldDataType.UserDefined, TradeClass.Intraday);
        /// <summary>
        /// This initializer and the next two pass the same key, inr-price_change_ratio_pct-sum,
        /// with a win_size parameter of "5", "10" or "20", given as a string rather than an int.
        /// Each builds its own new dictionary. Without that parameter, the three calls would differ
        /// only by display name.
        /// </summary>
        private static readonly DataApiField Intraday_price_change_ratio_pct_sum_ws5 = DataApiFieldPool.Instance.GetOrCreateField("inr-price_change_ratio_pct-sum", new Dictionary<string, string> { { "win_size", "5" } }, "5日涨幅", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_price_change_ratio_pct_sum_ws10 = DataApiFieldPool.Instance.GetOrCreateField("inr-price_change_ratio_pct-sum", new Dictionary<string, string> { { "win_size", "10" } }, "10日涨幅", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_price_change_ratio_pct_sum_ws20 = DataApiFieldPool.Instance.GetOrCreateField("inr-price_change_ratio_pct-sum", new Dictionary<string, string> { { "win_size", "20" } }, "20日涨幅", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_up_down_limit_up_num = DataApiFieldPool.Instance.GetOrCreateField("up_down_limit_up_num", null, "涨停家数", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_flat_cnt = DataApiFieldPool.Instance.GetOrCreateField("flat_cnt", null, "平盘家数", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_rise_cnt = DataApiFieldPool.Instance.GetOrCreateField("rise_cnt", null, "上涨家数", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_fall_cnt = DataApiFieldPool.Instance.GetOrCreateField("fall_cnt", null, "下跌家数", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_main_net_inflow = DataApiFieldPool.Instance.GetOrCreateField("main_net_inflow", null, "主力资金净流入", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_auction_pct = DataApiFieldPool.Instance.GetOrCreateField("auction_pct", null, "集合竞价涨幅", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_price_amplitude_ratio_pct = DataApiFieldPool.Instance.GetOrCreateField("price_amplitude_ratio_pct", null, "振幅", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_high_price = DataApiFieldPool.Instance.GetOrCreateField("high_price", null, "最高价", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_low_price = DataApiFieldPool.Instance.GetOrCreateField("low_price", null, "最低价", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_open_price = DataApiFieldPool.Instance.GetOrCreateField("open_price", null, "开盘价", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_close_price = DataApiFieldPool.Instance.GetOrCreateField("close_price", null, "收盘价", FieldDataType.UserDefined, TradeClass.Intraday);
        private static readonly DataApiField Intraday_volume_ratio = DataApiFieldPool.Instance.GetOrCreateField("volume_ratio", null, "量比", FieldDataType.UserDefined, TradeClass.Intraday);
        /// <summary>
        /// DividendRatio requests dividend_ratio_pct in the Intraday class, and the Daily group
        /// below fetches the same key separately as GXL. The two properties are distinct objects
        /// obtained from different factories, so they are not interchangeable.
        /// </summary>
        private static readonly DataApiField Intraday_dividend_ratio_pct = DataApiFieldPool.Instance.GetOrCreateField("dividend_ratio_pct", null, "股息率", FieldDataType.UserDefined, TradeClass.Intraday);

        #endregion

        #endregion

        #region Daily代码生成

        #region DataApiField.Daily

        /// <summary>
        /// Several Daily properties have short uppercase names such as ZYLTG, GXL and JHS. Use them
        /// as they stand: each resolves through its backing field to one GetDataApiField result
        /// built once at class initialization.
        /// </summary>
        public static DataApiField ZYLTG => Daily_F10_free_circulating_share_capital;
        public static DataApiField ZYLTZ => Daily_free_flow_market_value;
        public static DataApiField GXL => Daily_dividend_ratio_pct;
        public static DataApiField JHS => Daily_hq_fncdict_330242;
        public static DataApiField AuctionYdRatio => Daily_auction_yd_ratio;
        /// <summary>
        /// FFMV and ZYLTZ both come from the key free_flow_market_value but are separate fields
        /// with different numeric ids. They are not aliases of each other, and code that expects
        /// one of them must read that property specifically.
        /// </summary>
        public static DataApiField FFMV => Daily_FFMV_free_flow_market_value;
        public static DataApiField CLUD => Daily_up_down_stock_continue_limit_up_days;
        public static DataApiField ResalePrice => Daily_F10_resale_price;
        public static DataApiField PreTaxRate => Daily_bond_pre_tax_rate;
        public static DataApiField BondIssueAmountTotal => Daily_F10_bond_issue_amount_total;
        public static DataApiField BondUnusedScale => Daily_bond_unused_scale;
        public static DataApiField BondConversionPrice => Daily_bond_conversion_price;
        public static DataApiField BondPureDebtValue => Daily_F10_bond_pure_debt_value;
        public static DataApiField BondOptionValue => Daily_F10_bond_option_value;
        public static DataApiField PushBackTriggerPrice => Daily_F10_push_back_trigger_price;
        public static DataApiField ResaleValue => Daily_F10_resale_value;
        public static DataApiField ForcedRedemptionPrice => Daily_F10_forced_redemption_price;
        public static DataApiField RedemptionTriggerPrice => Daily_F10_redemption_trigger_price;
        public static DataApiField BondConversionValue => Daily_bond_conversion_value;
        public static DataApiField BondConversionPremium => Daily_bond_conversion_premium;
        public static DataApiField BondLatestRating => Daily_bond_latest_rating;
        public static DataApiField BondConverStartDate => Daily_bond_conver_start_date;

        /// <summary>
        /// Daily fields are obtained by passing DataModelConstants.GetDataApiField an integer id
        /// followed by the key. Every id in this group is distinct, and that is what separates
        /// entries whose keys repeat. Some keys carry F10- or hq- prefixes, and the prefix is part
        /// of the string passed in.
        /// </summary>
        private static readonly DataApiField Daily_F10_free_circulating_share_capital = DataModelConstants.GetDataApiField(939589632, "F10-free_circulating_share_capital");
        private static readonly DataApiField Daily_free_flow_market_value = DataModelConstants.GetDataApiField(939655168, "free_flow_market_value");
        private static readonly DataApiField Daily_dividend_ratio_pct = DataModelConstants.GetDataApiField(939720704, "dividend_ratio_pct");
        private static readonly DataApiField Daily_hq_fncdict_330242 = DataModelConstants.GetDataApiField(939786240, "hq-fncdict-330242");
        private static readonly DataApiField Daily_auction_yd_ratio = DataModelConstants.GetDataApiField(939851776, "auction_yd_ratio");
        /// <summary>
        /// The ids are not in ascending order at this point, since this id is larger than the next
        /// one. Nothing in the class depends on that order, because each field is fetched by its
        /// own id independently.
        /// </summary>
        private static readonly DataApiField Daily_FFMV_free_flow_market_value = DataModelConstants.GetDataApiField(940638208, "free_flow_market_value");
        /// <summary>
        /// CLUD shares the key up_down_stock_continue_limit_up_days with the Intraday
        /// ContinueLimitUpDays field. It comes from the Daily factory with its own id, so the two
        /// are independent objects.
        /// </summary>
        private static readonly DataApiField Daily_up_down_stock_continue_limit_up_days = DataModelConstants.GetDataApiField(940572672, "up_down_stock_continue_limit_up_days");
        private static readonly DataApiField Daily_F10_resale_price = DataModelConstants.GetDataApiField(940703744, "F10-resale_price");
        private static readonly DataApiField Daily_bond_pre_tax_rate = DataModelConstants.GetDataApiField(940769280, "bond_pre_tax_rate");
        private static readonly DataApiField Daily_F10_bond_issue_amount_total = DataModelConstants.GetDataApiField(940834816, "F10-bond_issue_amount_total");
        private static readonly DataApiField Daily_bond_unused_scale = DataModelConstants.GetDataApiField(940900352, "bond_unused_scale");
        private static readonly DataApiField Daily_bond_conversion_price = DataModelConstants.GetDataApiField(940965888, "bond_conversion_price");
        private static readonly DataApiField Daily_F10_bond_pure_debt_value = DataModelConstants.GetDataApiField(941031424, "F10-bond_pure_debt_value");
        private static readonly DataApiField Daily_F10_bond_option_value = DataModelConstants.GetDataApiField(941096960, "F10-bond_option_value");
        private static readonly DataApiField Daily_F10_push_back_trigger_price = DataModelConstants.GetDataApiField(941162496, "F10-push_back_trigger_price");
        private static readonly DataApiField Daily_F10_resale_value = DataModelConstants.GetDataApiField(941228032, "F10-resale_value");
        private static readonly DataApiField Daily_F10_forced_redemption_price = DataModelConstants.GetDataApiField(941293568, "F10-forced_redemption_price");
        private static readonly DataApiField Daily_F10_redemption_trigger_price = DataModelConstants.GetDataApiField(941359104, "F10-redemption_trigger_price");
        private static readonly DataApiField Daily_bond_conversion_value = DataModelConstants.GetDataApiField(941424640, "bond_conversion_value");
        private static readonly DataApiField Daily_bond_conversion_premium = DataModelConstants.GetDataApiField(941490176, "bond_conversion_premium");
        private static readonly DataApiField Daily_bond_latest_rating = DataModelConstants.GetDataApiField(941555712, "bond_latest_rating");
        /// <summary>
        /// Adding a Daily field takes a new private initializer with a fresh id and key, plus a
        /// public property that returns it. Pick an id not already used in this group, because the
        /// ids are what keep entries with the same key apart.
        /// </summary>
        private static readonly DataApiField Daily_bond_conver_start_date = DataModelConstants.GetDataApiField(941621248, "bond_conver_start_date");


        #endregion

        #endregion
    }
}
