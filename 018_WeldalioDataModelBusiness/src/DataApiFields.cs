using Weldalio.Core;
using Weldalio.Core.Data;
using System.Collections.Generic;

namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// 数据字段
    /// </summary>
    public static class DataApiFields
    {
        /// <summary>
        /// 涨幅
        /// </summary>
        public static DataApiField PriceChangeRatio { get; } = DataApiFieldPool.Instance.GetOrCreateField("price_change_ratio_pct", null, "涨幅");
        /// <summary>
        /// 换手率
        /// </summary>
        public static DataApiField TurnoverRatio { get; } = DataApiFieldPool.Instance.GetOrCreateField("turnover_ratio_pct", null, "换手率");

        /// <summary>
        /// 换手率(实)
        /// </summary>
        public static DataApiField TurnoverRatioReal { get; } = DataApiFieldPool.Instance.GetOrCreateField("hq-fncdict-2561", null, "换手率(实)");

        /// <summary>
        /// 涨停连板数
        /// </summary>
        public static DataApiField ContinueLimitUpDays { get; } = DataApiFieldPool.Instance.GetOrCreateField("up_down_stock_continue_limit_up_days", null, "涨停连板数");
        /// <summary>
        /// 成交金额
        /// </summary>
        public static DataApiField Turnover { get; } = DataApiFieldPool.Instance.GetOrCreateField("turnover", null, "成交金额");
        /// <summary>
        /// 成交量
        /// </summary>
        public static DataApiField Volume { get; } = DataApiFieldPool.Instance.GetOrCreateField("volume", null, "成交量");

        /// <summary>
        /// 涨停几天几板
        /// </summary>
        public static DataApiField BoardsUpForDays { get; } = DataApiFieldPool.Instance.GetOrCreateField("up_down_stock_boards_up_for_days", null, "涨停几天几板");

        /// <summary>
        /// 自由流通市值
        /// </summary>
        public static DataApiField FreeFlowMarketValue { get; } = DataApiFieldPool.Instance.GetOrCreateField("free_flow_market_value", null, "自由流通市值");
        /// <summary>
        /// 流通市值
        /// </summary>
        public static DataApiField FlowMarketValue { get; } = DataApiFieldPool.Instance.GetOrCreateField("flow_market_value", null, "流通市值");
        /// <summary>
        /// 总市值
        /// </summary>
        public static DataApiField TotalMarketValue { get; } = DataApiFieldPool.Instance.GetOrCreateField("total_market_value", null, "总市值");

        /// <summary>
        /// 5日涨幅
        /// </summary>
        public static DataApiField PriceChangeRatio5D { get; } = DataApiFieldPool.Instance.GetOrCreateField("inr-price_change_ratio_pct-sum", new Dictionary<string, string>() { { "win_size", "5" } }, "5日涨幅");
        /// <summary>
        /// 10日涨幅
        /// </summary>
        public static DataApiField PriceChangeRatio10D { get; } = DataApiFieldPool.Instance.GetOrCreateField("inr-price_change_ratio_pct-sum", new Dictionary<string, string>() { { "win_size", "10" } }, "10日涨幅");
        /// <summary>
        /// 20日涨幅
        /// </summary>
        public static DataApiField PriceChangeRatio20D { get; } = DataApiFieldPool.Instance.GetOrCreateField("inr-price_change_ratio_pct-sum", new Dictionary<string, string>() { { "win_size", "20" } }, "20日涨幅");

        /// <summary>
        /// 涨停家数
        /// </summary>
        public static DataApiField LimitUpNum { get; } = DataApiFieldPool.Instance.GetOrCreateField("up_down_limit_up_num", null, "涨停家数");
        /// <summary>
        /// 平盘家数
        /// </summary>
        public static DataApiField FlatCount { get; } = DataApiFieldPool.Instance.GetOrCreateField("flat_cnt", null, "平盘家数");
        /// <summary>
        /// 上涨家数
        /// </summary>
        public static DataApiField RiseCount { get; } = DataApiFieldPool.Instance.GetOrCreateField("rise_cnt", null, "上涨家数");
        /// <summary>
        /// 下跌家数
        /// </summary>
        public static DataApiField FallCount { get; } = DataApiFieldPool.Instance.GetOrCreateField("fall_cnt", null, "下跌家数");
        /// <summary>
        /// 主力资金净流入
        /// </summary>
        public static DataApiField MainNetInflow { get; } = DataApiFieldPool.Instance.GetOrCreateField("main_net_inflow", null, "主力资金净流入");
        /// <summary>
        /// 集合竞价涨幅
        /// </summary>
        public static DataApiField AuctionPct { get; } = DataApiFieldPool.Instance.GetOrCreateField("auction_pct", null, "集合竞价涨幅");

        /// <summary>
        /// 振幅
        /// </summary>
        public static DataApiField PriceAmplitudeRatio { get; } = DataApiFieldPool.Instance.GetOrCreateField("price_amplitude_ratio_pct", null, "振幅");
        /// <summary>
        /// 最高价
        /// </summary>
        public static DataApiField HighPrice { get; } = DataApiFieldPool.Instance.GetOrCreateField("high_price", null, "最高价");
        /// <summary>
        /// 最低价
        /// </summary>
        public static DataApiField LowPrice { get; } = DataApiFieldPool.Instance.GetOrCreateField("low_price", null, "最低价");
        /// <summary>
        /// 开盘价
        /// </summary>
        public static DataApiField OpenPrice { get; } = DataApiFieldPool.Instance.GetOrCreateField("open_price", null, "开盘价");
        /// <summary>
        /// 收盘价
        /// </summary>
        public static DataApiField ClosePrice { get; } = DataApiFieldPool.Instance.GetOrCreateField("close_price", null, "收盘价");

        /// <summary>
        /// 量比
        /// </summary>
        public static DataApiField VolumeRatio { get; } = DataApiFieldPool.Instance.GetOrCreateField("volume_ratio", null, "量比");


        /// <summary>
        /// 股息率
        /// </summary>

        public static DataApiField DividendRatio { get; } = DataApiFieldPool.Instance.GetOrCreateField("dividend_ratio_pct", null, "股息率");

        /// <summary>
        /// F10治理结构-股东结构-自由流通股
        /// </summary>
        public static DataApiField ZYLTG { get; } = DataModelConstants.GetDataApiField(939589632u, "F10-free_circulating_share_capital");
        /// <summary>
        /// F10治理结构-股东结构-自由流通市值
        /// </summary>
        public static DataApiField ZYLTZ { get; } = DataModelConstants.GetDataApiField(939655168u, "free_flow_market_value");
        /// <summary>
        /// F10经营效益-预期分红-股息率
        /// </summary>
        public static DataApiField GXL { get; } = DataModelConstants.GetDataApiField(939720704u, "dividend_ratio_pct");
        /// <summary>
        /// F10股东研究-机构持仓-持股比例
        /// </summary>
        public static DataApiField JHS { get; } = DataModelConstants.GetDataApiField(939786240u, "hq-fncdict-330242");

        /// <summary>
        /// F10发行上市信息-限售解禁-自由流通市值
        /// </summary>
        public static DataApiField FFMV { get; } = DataModelConstants.GetDataApiField(940638208u, "free_flow_market_value");
        /// <summary>
        /// F10发行上市信息-限售解禁-连续涨停天数
        /// </summary>
        public static DataApiField CLUD { get; } = DataModelConstants.GetDataApiField(940572672u, "up_down_stock_continue_limit_up_days");

        /// <summary>
        /// F10发行上市信息-发行可转债-正股赎回价
        /// </summary>
        public static DataApiField ResalePrice { get; } = DataModelConstants.GetDataApiField(940703744u, "F10-resale_price");
        /// <summary>
        /// f10发行上市信息-发行可转债-息票利率
        /// </summary>
        public static DataApiField PreTaxRate { get; } = DataModelConstants.GetDataApiField(940769280u, "bond_pre_tax_rate");
        /// <summary>
        /// f10发行上市信息-发行可转债-本次发行金额
        /// </summary>
        public static DataApiField BondIssueAmountTotal { get; } = DataModelConstants.GetDataApiField(940834816u, "F10-bond_issue_amount_total");
        /// <summary>
        /// f10发行上市信息-发行可转债-剩余金额
        /// </summary>
        public static DataApiField BondUnusedScale { get; } = DataModelConstants.GetDataApiField(940900352u, "bond_unused_scale");
        /// <summary>
        /// f10发行上市信息-发行可转债-转股价格
        /// </summary>
        public static DataApiField BondConversionPrice { get; } = DataModelConstants.GetDataApiField(940965888u, "bond_conversion_price");
        /// <summary>
        /// f10发行上市信息-发行可转债-债底
        /// </summary>
        public static DataApiField BondPureDebtValue { get; } = DataModelConstants.GetDataApiField(941031424u, "F10-bond_pure_debt_value");
        /// <summary>
        /// f10发行上市信息-发行可转债-期权价值
        /// </summary>
        public static DataApiField BondOptionValue { get; } = DataModelConstants.GetDataApiField(941096960u, "F10-bond_option_value");
        /// <summary>
        /// f10发行上市信息-发行可转债-转股回收触发价
        /// </summary>
        public static DataApiField PushBackTriggerPrice { get; } = DataModelConstants.GetDataApiField(941162496u, "F10-push_back_trigger_price");
        /// <summary>
        /// f10发行上市信息-发行可转债-回售价格
        /// </summary>
        public static DataApiField ResaleValue { get; } = DataModelConstants.GetDataApiField(941228032u, "F10-resale_value");
        /// <summary>
        /// f10发行上市信息-发行可转债-强制赎回价格
        /// </summary>
        public static DataApiField ForcedRedemptionPrice { get; } = DataModelConstants.GetDataApiField(941293568u, "F10-forced_redemption_price");
        /// <summary>
        /// f10发行上市信息-发行可转债-赎回触发价
        /// </summary>
        public static DataApiField RedemptionTriggerPrice { get; } = DataModelConstants.GetDataApiField(941359104u, "F10-redemption_trigger_price");
        /// <summary>
        /// f10发行上市信息-发行可转债-转股价值
        /// </summary>
        public static DataApiField BondConversionValue { get; } = DataModelConstants.GetDataApiField(941424640u, "bond_conversion_value");
        /// <summary>
        /// f10发行上市信息-发行可转债-转股溢价
        /// </summary>
        public static DataApiField BondConversionPremium { get; } = DataModelConstants.GetDataApiField(941490176u, "bond_conversion_premium");
        /// <summary>
        /// f10发行上市信息-发行可转债-最新信用评级
        /// </summary>
        public static DataApiField BondLatestRating { get; } = DataModelConstants.GetDataApiField(941555712u, "bond_latest_rating");
        /// <summary>
        /// f10发行上市信息-发行可转债-可转债发行起始日
        /// </summary>
        public static DataApiField BondConverStartDate { get; } = DataModelConstants.GetDataApiField(941621248u, "bond_conver_start_date");
    }
}
