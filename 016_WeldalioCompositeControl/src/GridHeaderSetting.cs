/*
 * Builds a WPF panel, one per board type, for choosing which quote columns a market grid shows,
 * their order, and how many leading columns stay pinned. A static catalogue of column definitions
 * is built from the master field dictionary plus the manager's rise fields. Each board then offers
 * its own subset of those fields through a per-board dictionary. LoadItemFromBoardType fills the
 * drag control with every option, the stored pinned count and the stored user columns; Save turns
 * the selected IDs back into definitions and writes them, with the pinned count, through
 * GridHeaderSchemeManager. Snapshots of the last loaded or saved selection let CheckHasUnSave
 * notice edits and either save them or reload the stored state.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Weldalio.CompositeControl.Contorls;
using DragItemModel = Weldalio.CompositeControl.Contorls.DragItemModel;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Grid with the drag-and-drop column picker in its upper row and the pinned-count box and
    /// buttons in a fixed lower row. Until LoadItemFromBoardType is called, the drag control holds
    /// no items and the board is the MyFutures default. That default is only used to set the reset
    /// button's initial state.
    /// </summary>
    public class GridHeaderSetting : Grid
    {
        /// <summary>
        /// 全量的可选字段
        /// </summary>
        private static readonly HashSet<QuoteField> _optionFieldSet = new HashSet<QuoteField>
                                                                 {
                                                                     QuoteFields.implied_volatility,
                                                                     QuoteFields.option_exercise_day,
                                                                     QuoteFields.inner_value, QuoteFields.time_value,
                                                                     QuoteFields.theory_price, QuoteFields.rho,
                                                                     QuoteFields.delta, QuoteFields.gamma,
                                                                     QuoteFields.vega, QuoteFields.theta,
                                                                     QuoteFields.history_volatility,
                                                                     QuoteFields.lever_ratio,
                                                                     QuoteFields.real_lever_ratio,
                                                                     QuoteFields.maturity_premia,
                                                                     QuoteFields.option_left_day
                                                                 };

        /// <summary>
        /// Column widths in pixels for fields that need more or less room than the 91-pixel
        /// default. Only InitRelatedQuotationDefinitions reads this table, for fields of the master
        /// dictionary. So security_name gets 120 and StockGroupMark 30, while a field absent here,
        /// such as open, falls back to 91. The width taken from here can still be replaced on save
        /// by the width of a matching column in the user's stored scheme.
        /// </summary>
        private static readonly Dictionary<QuoteField, int> _specialFieldColumnWidthDic = new Dictionary<QuoteField, int>
                                                                                          {
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      security_name, 120
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      DDE_MONEY, 108
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      market_capitalization,
                                                                                                  108
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.LTSZ, 108
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      rise_percentage,
                                                                                                  80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      futures_rise_percentage,
                                                                                                  80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      rise_percentage_byPreClose,
                                                                                                  80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      rise_percentage_byOpen,
                                                                                                  80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      rise_amount, 80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      futures_rise_amount,
                                                                                                  80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      rise_amount_byPreClose,
                                                                                                  80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      rise_amount_byOpen,
                                                                                                  80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      volume_ratio, 80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      transaction_volume,
                                                                                                  80
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      turnover_rate,
                                                                                                  108
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      position, 103
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      position_increase_daily,
                                                                                                  103
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      position_increase_daily_percent,
                                                                                                  103
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      option_exercise_day,
                                                                                                  101
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      option_left_day,
                                                                                                  108
                                                                                              },
                                                                                              {
                                                                                                  QuoteFields.
                                                                                                      StockGroupMark,
                                                                                                  30
                                                                                              }
                                                                                          };

        /// <summary>
        /// 全量期货自选数量字典
        /// </summary>
        private static readonly Dictionary<QuoteField, string> _futuresWatchListAllFieldDic =
            new Dictionary<QuoteField, string>
            {
                { QuoteFields.futures_rise_one_minutes, "1分钟涨速" },
                { QuoteFields.futures_rise_three_minutes, "3分钟涨速" },
                { QuoteFields.BLOCK_ACCER, "5分钟涨速" },
                { QuoteFields.ZHANGDIFU_5D, "5日涨幅%" },
                { QuoteFields.futures_rise_ten_minutes, "10分钟涨速" },
                { QuoteFields.ZHANGDIFU_10D, "10日涨幅%" },
                { QuoteFields.futures_rise_fifteen_minutes, "15分钟涨速" },
                { QuoteFields.ZHANGDIFU_20D, "20日涨幅%" },
                { QuoteFields.ZHANGDIFU_30D, "30日涨幅%" },
                { QuoteFields.CapitalDeposit, "沉淀资金" },
                { QuoteFields.transaction_amount, "成交额" },
                { QuoteFields.transaction_volume, "成交量" },
                { QuoteFields.position, "持仓" },
                { QuoteFields.full_code, "代码" },
                { QuoteFields.option_exercise_day, "到期日" },
                { QuoteFields.lowerlim, "跌停" },
                { QuoteFields.lever_ratio, "杠杆比率" },
                { QuoteFields.futures_price_diff, "基差" },
                { QuoteFields.settlement_price, "今结" },
                { QuoteFields.deal_average, "均价" },
                { QuoteFields.open, "开盘" },
                { QuoteFields.history_volatility, "历史波动率" },
                { QuoteFields.theory_price, "理论价格" },
                { QuoteFields.volume_ratio, "量比" },
                { QuoteFields.bid_price_1, "买价" },
                { QuoteFields.bid_count_1, "买量" },
                { QuoteFields.ask_price_1, "卖价" },
                { QuoteFields.ask_count_1, "卖量" },
                { QuoteFields.security_name, "名称" },
                { QuoteFields.inner_value, "内在价值" },
                { QuoteFields.new_in_volume, "内盘" },
                { QuoteFields.position_increase_daily, "日增仓" },
                { QuoteFields.position_increase_daily_percent, "日增仓%" },
                { QuoteFields.option_left_day, "剩余天数" },
                { QuoteFields.time_value, "时间价值" },
                { QuoteFields.out_volume, "外盘" },
                { QuoteFields.latest, "现价" },
                { QuoteFields.latest_transaction_volume, "现量" },
                { QuoteFields.futures_spot_price, "现货" },
                { QuoteFields.implied_volatility, "隐含波动率" },
                { QuoteFields.maturity_premia, "溢价率" },
                { QuoteFields.MonthRiseFall, "月涨幅" },
                { QuoteFields.rise_amount, "涨跌" },
                { QuoteFields.rise_percentage, "涨幅" },
                { QuoteFields.upperlim, "涨停" },
                { QuoteFields.real_lever_ratio, "真实杠杆率" },
                { QuoteFields.amplitude, "振幅%" },
                { QuoteFields.low, "最低" },
                { QuoteFields.high, "最高" },
                { QuoteFields.pre_settlement, "昨结" },
                { QuoteFields.prev_close, "昨收" },
                { QuoteFields.pre_posistion, "昨持仓" },
                { QuoteFields.CapitalFlow, "资金流向" },
                { QuoteFields.delta, "Delta" },
                { QuoteFields.gamma, "Gamma" },
                { QuoteFields.rho, "Rho" },
                { QuoteFields.theta, "Theta" },
                { QuoteFields.vega, "Vega" },
            };

        /// <summary>
        /// 全量期货字段字典
        /// </summary>
        private static readonly Dictionary<QuoteField, string> _futuresAllFieldDic =
            new Dictionary<QuoteField, string>
            {
                { QuoteFields.futures_rise_one_minutes, "1分钟涨速" },
                { QuoteFields.futures_rise_three_minutes, "3分钟涨速" },
                { QuoteFields.BLOCK_ACCER, "5分钟涨速" },
                { QuoteFields.ZHANGDIFU_5D, "5日涨幅%" },
                { QuoteFields.futures_rise_ten_minutes, "10分钟涨速" },
                { QuoteFields.ZHANGDIFU_10D, "10日涨幅%" },
                { QuoteFields.futures_rise_fifteen_minutes, "15分钟涨速" },
                { QuoteFields.ZHANGDIFU_20D, "20日涨幅%" },
                { QuoteFields.ZHANGDIFU_30D, "30日涨幅%" },
                { QuoteFields.CapitalDeposit, "沉淀资金" },
                { QuoteFields.transaction_amount, "成交额" },
                { QuoteFields.transaction_volume, "成交量" },
                { QuoteFields.position, "持仓" },
                { QuoteFields.full_code, "代码" },
                { QuoteFields.lowerlim, "跌停" },
                { QuoteFields.futures_price_diff, "基差" },
                { QuoteFields.settlement_price, "今结" },
                { QuoteFields.deal_average, "均价" },
                { QuoteFields.open, "开盘" },
                { QuoteFields.volume_ratio, "量比" },
                { QuoteFields.bid_price_1, "买价" },
                { QuoteFields.bid_count_1, "买量" },
                { QuoteFields.ask_price_1, "卖价" },
                { QuoteFields.ask_count_1, "卖量" },
                { QuoteFields.security_name, "名称" },
                { QuoteFields.new_in_volume, "内盘" },
                { QuoteFields.position_increase_daily, "日增仓" },
                { QuoteFields.position_increase_daily_percent, "日增仓%" },
                { QuoteFields.out_volume, "外盘" },
                { QuoteFields.latest, "现价" },
                { QuoteFields.latest_transaction_volume, "现量" },
                { QuoteFields.futures_spot_price, "现货" },
                { QuoteFields.MonthRiseFall, "月涨幅" },
                { QuoteFields.rise_amount, "涨跌" },
                { QuoteFields.rise_percentage, "涨幅" },
                { QuoteFields.upperlim, "涨停" },
                { QuoteFields.amplitude, "振幅%" },
                { QuoteFields.low, "最低" },
                { QuoteFields.high, "最高" },
                { QuoteFields.pre_settlement, "昨结" },
                { QuoteFields.prev_close, "昨收" },
                { QuoteFields.pre_posistion, "昨持仓" },
                { QuoteFields.CapitalFlow, "资金流向" },
            };

        /// <summary>
        /// 全量套利表头字段
        /// </summary>
        private static readonly Dictionary<QuoteField, string> _arbitrageAllFieldsDic =
            new Dictionary<QuoteField, string>
            {
                { QuoteFields.futures_rise_one_minutes, "1分钟涨速" },
                { QuoteFields.ask_price_1, "卖价" },
                { QuoteFields.ask_count_1, "卖量" },
                { QuoteFields.security_name, "名称" },
                { QuoteFields.new_in_volume, "内盘" },
                { QuoteFields.CapitalDeposit, "沉淀资金" },
                { QuoteFields.transaction_amount, "成交额" },
                { QuoteFields.transaction_volume, "成交量" },
                { QuoteFields.position, "持仓" },
                { QuoteFields.out_volume, "外盘" },
                { QuoteFields.ArbitrageExp, "公式" },
                { QuoteFields.open, "开盘" },
                { QuoteFields.settlement_price, "今结" },
                { QuoteFields.bid_price_1, "买价" },
                { QuoteFields.bid_count_1, "买量" },
                { QuoteFields.position_increase_daily, "日增仓" },
                { QuoteFields.latest, "现价" },
                { QuoteFields.latest_transaction_volume, "现量" },
                { QuoteFields.futures_rise_amount, "涨跌" },
                { QuoteFields.rise_percentage_byPreClose, "涨幅" },
                { QuoteFields.prev_close, "昨收" },
                { QuoteFields.pre_settlement, "昨结" },
                { QuoteFields.CapitalFlow, "资金流向" },
                { QuoteFields.amplitude, "振幅%" },
                { QuoteFields.low, "最低" },
                { QuoteFields.high, "最高" }
            };

        /// <summary>
        /// 全量股票表头字段
        /// </summary>
        private static readonly Dictionary<QuoteField, string> _stockAllFieldsDic = new Dictionary<QuoteField, string>
                                                                                    {
                                                                                        { QuoteFields.rise_per_five_minutes, "涨速" },
                                                                                        { QuoteFields.ZHANGDIFU_5D, "5日涨幅%" },
                                                                                        { QuoteFields.ZHANGDIFU_10D, "10日涨幅%" },
                                                                                        { QuoteFields.ZHANGDIFU_20D, "20日涨幅%" },
                                                                                        { QuoteFields.transaction_amount, "成交额" },
                                                                                        { QuoteFields.full_code, "代码" },
                                                                                        { QuoteFields.StockGroupMark, "股票分类标记" },
                                                                                        { QuoteFields.turnover_rate, "换手%" },
                                                                                        { QuoteFields.open, "开盘" },
                                                                                        { QuoteFields.volume_ratio, "量比" },
                                                                                        { QuoteFields.LTSZ, "流通市值" },
                                                                                        { QuoteFields.security_name, "名称" },
                                                                                        { QuoteFields.new_in_volume, "内盘" },
                                                                                        { QuoteFields.price_to_earning_ratio_new, "市盈(动)" },
                                                                                        { QuoteFields.out_volume, "外盘" },
                                                                                        { QuoteFields.latest, "现价" },
                                                                                        { QuoteFields.rise_percentage, "涨幅" },
                                                                                        { QuoteFields.rise_amount, "涨跌" },
                                                                                        { QuoteFields.amplitude, "振幅%" },
                                                                                        { QuoteFields.DDE_MONEY, "主力净额" },
                                                                                        { QuoteFields.DDE, "主力净量" },
                                                                                        { QuoteFields.market_capitalization, "总市值" },
                                                                                        { QuoteFields.high, "最高" },
                                                                                        { QuoteFields.low, "最低" },
                                                                                        { QuoteFields.prev_close, "昨收" }
                                                                                    };

        /// <summary>
        /// 全量外汇表头字段
        /// </summary>
        private static readonly Dictionary<QuoteField, string> _foreignExchangeFieldsDic
            = new Dictionary<QuoteField, string>
              {
                  { QuoteFields.futures_rise_one_minutes, "1分钟涨速" },
                  { QuoteFields.futures_rise_three_minutes, "3分钟涨速" },
                  { QuoteFields.full_code, "代码" },
                  { QuoteFields.buy_out, "卖价" },
                  { QuoteFields.buy_in, "买价" },
                  { QuoteFields.security_name, "名称" },
                  { QuoteFields.transaction_count, "跳动度" },
                  { QuoteFields.latest, "现价" },
                  { QuoteFields.open, "开盘" },
                  { QuoteFields.rise_percentage, "涨幅" },
                  { QuoteFields.rise_amount, "涨跌" },
                  { QuoteFields.amplitude, "振幅%" },
                  { QuoteFields.high, "最高" },
                  { QuoteFields.low, "最低" },
              };

        /// <summary>
        /// 全量字段字典(含绝大多数独有字段，除沪深A股的自选股表格)
        /// </summary>
        private static readonly Dictionary<QuoteField, string> _allFieldDic = new Dictionary<QuoteField, string>
                                                                              {
                                                                                  { QuoteFields.ZHANGDIFU_5D, "5日涨幅%" },
                                                                                  { QuoteFields.ZHANGDIFU_10D, "10日涨幅%" },
                                                                                  { QuoteFields.ZHANGDIFU_20D, "20日涨幅%" },
                                                                                  { QuoteFields.ZHANGDIFU_30D, "30日涨幅%" },
                                                                                  { QuoteFields.futures_rise_one_minutes, "1分钟涨速" },
                                                                                  { QuoteFields.futures_rise_three_minutes, "3分钟涨速" },
                                                                                  { QuoteFields.BLOCK_ACCER, "5分钟涨速" },
                                                                                  { QuoteFields.futures_rise_ten_minutes, "10分钟涨速" },
                                                                                  { QuoteFields.futures_rise_fifteen_minutes, "15分钟涨速" },
                                                                                  { QuoteFields.CapitalDeposit, "沉淀资金" },
                                                                                  { QuoteFields.transaction_amount, "成交额" },
                                                                                  { QuoteFields.transaction_volume, "成交量" },
                                                                                  { QuoteFields.position, "持仓" },
                                                                                  { QuoteFields.full_code, "代码" },
                                                                                  { QuoteFields.turnover_rate, "换手%" },
                                                                                  { QuoteFields.option_exercise_day, "到期日" },
                                                                                  { QuoteFields.lowerlim, "跌停" },
                                                                                  { QuoteFields.amplitude, "振幅%" },
                                                                                  { QuoteFields.lever_ratio, "杠杆比率" },
                                                                                  { QuoteFields.ArbitrageExp, "公式" },
                                                                                  { QuoteFields.out_volume, "外盘" },
                                                                                  { QuoteFields.security_name, "名称" },
                                                                                  { QuoteFields.inner_value, "内在价值" },
                                                                                  { QuoteFields.new_in_volume, "内盘" },
                                                                                  { QuoteFields.deal_average, "均价" },
                                                                                  { QuoteFields.history_volatility, "历史波动率" },
                                                                                  { QuoteFields.futures_price_diff, "基差" },
                                                                                  { QuoteFields.settlement_price, "今结" },
                                                                                  { QuoteFields.open, "开盘" },
                                                                                  { QuoteFields.theory_price, "理论价格" },
                                                                                  { QuoteFields.volume_ratio, "量比" },
                                                                                  { QuoteFields.bid_price_1, "买价" },
                                                                                  { QuoteFields.bid_count_1, "买量" },
                                                                                  { QuoteFields.ask_price_1, "卖价" },
                                                                                  { QuoteFields.ask_count_1, "卖量" },
                                                                                  { QuoteFields.buy_in, "买价" },
                                                                                  { QuoteFields.buy_out, "卖价" },
                                                                                  { QuoteFields.position_increase_daily, "日增仓" },
                                                                                  { QuoteFields.position_increase_daily_percent, "日增仓%" },
                                                                                  { QuoteFields.option_left_day, "剩余天数" },
                                                                                  { QuoteFields.time_value, "时间价值" },
                                                                                  { QuoteFields.price_to_earning_ratio_new, "市盈(动)" },
                                                                                  { QuoteFields.transaction_count, "跳动度" },
                                                                                  { QuoteFields.rise_amount, "涨跌" },
                                                                                  { QuoteFields.futures_rise_amount, "涨跌" },
                                                                                  { QuoteFields.upperlim, "涨停" },
                                                                                  { QuoteFields.real_lever_ratio, "真实杠杆率" },
                                                                                  { QuoteFields.low, "最低" },
                                                                                  { QuoteFields.high, "最高" },
                                                                                  { QuoteFields.latest, "现价" },
                                                                                  { QuoteFields.latest_transaction_volume, "现量" },
                                                                                  { QuoteFields.futures_spot_price, "现货" },
                                                                                  { QuoteFields.implied_volatility, "隐含波动率" },
                                                                                  { QuoteFields.maturity_premia, "溢价率" },
                                                                                  { QuoteFields.MonthRiseFall, "月涨幅" },
                                                                                  { QuoteFields.WeekRiseFall, "周涨幅" },
                                                                                  { QuoteFields.rise_per_five_minutes, "涨速" },
                                                                                  { QuoteFields.pre_settlement, "昨结" },
                                                                                  { QuoteFields.prev_close, "昨收" },
                                                                                  { QuoteFields.pre_posistion, "昨持仓" },
                                                                                  { QuoteFields.DDE_MONEY, "主力净额" },
                                                                                  { QuoteFields.DDE, "主力净量" },
                                                                                  { QuoteFields.market_capitalization, "总市值" },
                                                                                  { QuoteFields.LTSZ, "流通市值" },
                                                                                  { QuoteFields.CapitalFlow, "资金流向" },
                                                                                  { QuoteFields.rise_percentage, "涨幅" },
                                                                                  { QuoteFields.rise_percentage_byPreClose, "涨幅" },
                                                                                  { QuoteFields.delta, "Delta" },
                                                                                  { QuoteFields.gamma, "Gamma" },
                                                                                  { QuoteFields.rho, "Rho" },
                                                                                  { QuoteFields.theta, "Theta" },
                                                                                  { QuoteFields.vega, "Vega" },
                                                                                  { QuoteFields.StockGroupMark, "股票分类标记" }
                                                                              };

        /// <summary>
        /// 相关行情列表的默认列宽 (91)
        /// </summary>
        private static readonly int _fieldDefaultWidth = 91;

        /// <summary>
        /// 常驻数量输入框
        /// </summary>
        private NumberTextBox _pinnedTextBox;

        /// <summary>
        /// 数量变更标识
        /// </summary>
        private bool _isPinnedCountChanged;

        /// <summary>
        /// 拖动设置控件
        /// </summary>
        private CustomHeaderDragCtl _dragSettingCtl;

        /// <summary>
        /// 前一次修改的选中字段列表，用于判断内容是否有变化
        /// </summary>
        private List<int> _previousSelectedFieldIdList = new List<int>();

        /// <summary>
        /// 当前板块类型
        /// </summary>
        private board_type _currentBoardType = board_type.MyFutures;

        /// <summary>
        /// 序号定义
        /// </summary>
        private static readonly RelatedQuotationDefinition _numberDefinition =
            new RelatedQuotationDefinition("排序", (int)QuoteFields.zero.FieldID, FieldValueColor.Middle,
                                           FieldValueFormat.Integer, 50);

        /// <summary>
        /// 用于存储上次操作后的状态
        /// </summary>
        private List<DragItemModel> _previousUnselectedItems = new List<DragItemModel>();

        /// <summary>
        /// 用于存储上次操作后的状态
        /// </summary>
        private List<DragItemModel> _previousSelectedItems = new List<DragItemModel>();

        /// <summary>
        /// Tab caption passed to LoadItemFromBoardType. It only prefixes the saved tip and the
        /// unsaved-changes prompt, and it stays empty until that call.
        /// </summary>
        private string _currentTabName = string.Empty;

        /// <summary>
        /// 所有可选字段
        /// </summary>
        private static Dictionary<uint, RelatedQuotationDefinition> _relatedQuotationDefinitions;

        /// <summary>
        ///     恢复默认按钮
        /// </summary>
        private Button _restoreToDefaultBtn;

        /// <summary>
        /// 常驻列数数量
        /// </summary>
        private int _pinnedColumnCount = 3;

        /// <summary>
        /// 是否初始化完成
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// 初始化锁
        /// </summary>
        private readonly object _initLock = new object();

        /// <summary>
        /// Builds the shared definition catalogue, then the visual tree, then the reset button
        /// state. Each step depends on the one before it, so their order has to stay as it is.
        /// </summary>
        public GridHeaderSetting()
        {
            // The catalogue must exist before any save, because SaveCurrentBoardTypeConfig turns
            // selected IDs into columns only through _relatedQuotationDefinitions; an ID missing
            // there is dropped.
            InitRelatedQuotationDefinitions();

            InitContent();

            // This runs against the default MyFutures board and the initial pinned count of 3,
            // since no board has been loaded yet. It writes to _restoreToDefaultBtn, which only
            // exists after InitContent has run.
            LoadResetBtnEnableStatus();
        }

        /// <summary>
        /// 加载恢复按钮的启用状态
        /// </summary>
        private void LoadResetBtnEnableStatus()
        {
            // Restore-to-default is offered when the manager holds a user-defined scheme for this
            // board, or when the current pinned count differs from the count the manager returns
            // for the false flag. That is the same count RestoreToDefaultButton_Click applies.
            // Example: with no user scheme, a default count of 3 and the box showing 5, 5 != 3
            // makes hasConfig true and the button is enabled.
            var hasConfig = GridHeaderSchemeManager.Instance.IsContainsUserDefinedBoardScheme(_currentBoardType);
            GridHeaderSchemeManager.Instance.TryGetBoardFrozonCount(_currentBoardType, false, out int pinnedCount);
            hasConfig |= _pinnedColumnCount != pinnedCount;
            _restoreToDefaultBtn.IsEnabled = hasConfig;
        }

        /// <summary>
        /// 初始化表头列表字段项
        /// </summary>
        private void InitRelatedQuotationDefinitions()
        {
            // The flag is tested before taking _initLock and again inside it. A caller that waited
            // on the lock therefore returns once another caller has finished the build for this
            // instance, instead of rebuilding.
            if (_isInitialized) return;
            
            lock (_initLock)
            {
                if (_isInitialized) return;
                
                // System stock defaults are fetched only to supply a ready-made 融资融券 column for
                // the StockGroupMark field further down.
                var defaultHeaders = GridHeaderSchemeManager.Instance.GetSystemItemsDefs(board_type._STOCK_);
                // The shared static dictionary is replaced with a fresh one keyed by FieldID. The
                // per-board dictionaries only decide which of these entries a board may offer, and
                // saves look columns up here by ID.
                _relatedQuotationDefinitions = new Dictionary<uint, RelatedQuotationDefinition>();
                // Walks the master dictionary, which includes the fields the per-board
                // dictionaries list. Labels may repeat, for example buy_in and bid_price_1 both
                // read 买价, because entries are told apart by FieldID and not by text.
                foreach (var fieldPair in _allFieldDic)
                {
                    // A field without a text format or without a colour in FieldConvertors gets no
                    // definition, so it can never be saved even if a board offers it.
                    // StockGroupMark is exempt from both checks because its format and colour are
                    // set explicitly below.
                    if (!FieldConvertors.TextMap.TryGetValue(fieldPair.Key as Field, out var format)
                        && fieldPair.Key != QuoteFields.StockGroupMark)
                    {
                        continue;
                    }

                    if (!FieldConvertors.ColorMap.TryGetValue(fieldPair.Key as Field, out var color)
                        && fieldPair.Key != QuoteFields.StockGroupMark)
                    {
                        continue;
                    }

                    // Width lookup example: rise_percentage gives 80, while amplitude is not
                    // listed and gets _fieldDefaultWidth, 91.
                    if (!_specialFieldColumnWidthDic.TryGetValue(fieldPair.Key, out int columnWidth))
                    {
                        columnWidth = _fieldDefaultWidth;
                    }

                    // amplitude alone is forced to percent format, whatever TextMap returned for
                    // it.
                    if (fieldPair.Key == QuoteFields.amplitude)
                    {
                        format = FieldValueFormat.Percent;
                    }

                    // The dictionary value becomes the header text, and GetDisplayName is only the
                    // fallback for a null value. The header is built before the StockGroupMark
                    // branch, which may discard or relabel it.
                    var header = new RelatedQuotationDefinition(fieldPair.Value ?? GetDisplayName(fieldPair.Key),
                                                                (int)fieldPair.Key.FieldID,
                                                                color, format, columnWidth);


                    // StockGroupMark becomes the 融资融券 column. When the system stock definitions
                    // contain one with that text, it is reused whole, including its own ID and
                    // width. Otherwise the freshly built header is relabelled, given text format
                    // and the Start colour, and keeps its 30-pixel width.
                    if (fieldPair.Key == QuoteFields.StockGroupMark)
                    {
                        var systemDef = defaultHeaders.FirstOrDefault(f => f.itext == "融资融券");
                        if (systemDef != null)
                        {
                            header = systemDef;
                        }
                        else
                        {
                            header.itext = "融资融券";
                            header.m_format = FieldValueFormat.Text;
                            header.m_color = FieldValueColor.Start;
                        }
                    }
                    // The entry is stored under the field's own ID even when the system definition
                    // was substituted, so a save that receives the StockGroupMark ID from the
                    // picker still finds it.
                    _relatedQuotationDefinitions[fieldPair.Key.FieldID] = header;
                }

                // Adds definitions for the manager's alternative rise-amount fields, with
                // localized names and the default width. Each assignment overwrites any entry with
                // the same ID from the loop above, so a field present in both would lose a special
                // width such as 80 and get 91.
                foreach (var field in GridHeaderSchemeManager.RiseAmountFields)
                {
                    if (!FieldConvertors.TextMap.TryGetValue(field, out var format)
                        || !FieldConvertors.ColorMap.TryGetValue(field, out var color))
                    {
                        continue;
                    }
                    var header = new RelatedQuotationDefinition(GetDisplayName(field), (int)field.FieldID, color, format, _fieldDefaultWidth);
                    _relatedQuotationDefinitions[field.FieldID] = header;
                }

                // The rise-percentage alternatives are added the same way. A field is skipped when
                // it lacks a text format or a colour, and later entries win on duplicate IDs.
                foreach (var field in GridHeaderSchemeManager.RisePercentageFields)
                {
                    if (!FieldConvertors.TextMap.TryGetValue(field, out var format)
                        || !FieldConvertors.ColorMap.TryGetValue(field, out var color))
                    {
                        continue;
                    }
                    var header = new RelatedQuotationDefinition(GetDisplayName(field), (int)field.FieldID, color, format, _fieldDefaultWidth);
                    _relatedQuotationDefinitions[field.FieldID] = header;
                }
                
                // Set last, still inside the lock, so the flag is only raised once all three loops
                // have filled the dictionary.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// 加载指定板块常驻数量
        /// </summary>
        private void LoadPinnedCount(board_type boardType)
        {
            // The count read with the true flag goes into the field first, and only then into the
            // box. When TextChanged fires, the parsed text already equals _pinnedColumnCount, so
            // the handler clears _isPinnedCountChanged instead of flagging a user edit.
            GridHeaderSchemeManager.Instance.TryGetBoardFrozonCount(boardType, true, out _pinnedColumnCount);
            _pinnedTextBox.Text = _pinnedColumnCount.ToString();
        }

        /// <summary>
        /// 初始化表格选择列表数据
        /// </summary>
        /// <param name="displayFields"></param>
        /// <param name="selectedItems"></param>
        /// <param name="unSelectedItems"></param>
        private void InitDisplayFields(List<RelatedQuotationDefinition> displayFields, List<DragItemModel> selectedItems,
                                       List<DragItemModel> unSelectedItems)
        {
            // IDs of the incoming headers, used later to keep those fields out of the unselected
            // list. Header IDs are ints, so the field IDs are cast to int when compared against
            // this set.
            var displayFieldIds = displayFields.Select(f => f.id).ToHashSet();
            // Which fields can appear at all depends on _currentBoardType, so the board must be
            // set before this runs.
            var fieldDic = GeAllAvailableFieldsDic();
            var addedFieldIds = new HashSet<uint>();
            // Futures boards map rise fields in both loops, so the selected and unselected lists
            // agree on which variant of a rise field is shown.
            var isRiseFieldReplaceNeeded = IsRiseFieldReplaceNeeded(_currentBoardType);
            foreach (var header in displayFields)
            {
                // A linear search of the board's dictionary for the header's ID. A header the
                // board does not offer yields the default pair.
                var existingPair = fieldDic.FirstOrDefault(f => f.Key.FieldID == header.id);
                QuoteField field = null;

                // A default pair means there was no match. The only unmatched header kept here is
                // one named 股票分类标记, which maps to StockGroupMark. Others, such as the 排序 column
                // that saving puts first, keep a null field and are skipped, unless the rise
                // mapping below supplies a field.
                if (existingPair.Equals(default(KeyValuePair<QuoteField, string>)))
                {
                    if (header.name == "股票分类标记")
                    {
                        field = QuoteFields.StockGroupMark;
                    }
                }
                else
                {
                    field = existingPair.Key;
                }

                bool isRiseField = false;
                if (isRiseFieldReplaceNeeded)
                {
                    // On futures boards the manager may swap field for its rise variant through
                    // ref, and it reports whether the header ID is a rise field. That result later
                    // makes the display name follow the swapped field instead of the stored header
                    // name.
                    isRiseField = GridHeaderSchemeManager.Instance.GetRiseQuoteField((uint)header.id, ref field);
                }

                
                // Headers still without a field are dropped, so the selected list can be shorter
                // than displayFields.
                if (field == null) continue;

                // Fields in _optionFieldSet get the 期权 extra text. The ID is the field ID written
                // as a decimal string, which LoadConfig parses back to an int for its snapshot.
                var container = new DragItemModel
                {
                    DisplayName = header.name ?? GetDisplayName(field),
                    ID = field.FieldID.ToString(),
                    ExtraText = _optionFieldSet.Contains(field) ? "期权" : null
                };
                // 涨跌字段确定id切换UI显示名称
                if (isRiseField)
                {
                    container.DisplayName = GetDisplayName(field);
                }
                // Recorded under the possibly swapped ID, so the second loop can skip an offered
                // field whose rise variant already sits among the selected items.
                addedFieldIds.Add(field.FieldID);
                selectedItems.Add(container);
            }

            // Every offered field that is not among the headers becomes an unselected item, in
            // dictionary order. Example: on the stock board, headers for security_name and latest
            // leave the other 23 of its 25 fields unselected.
            foreach (KeyValuePair<QuoteField, string> keyValuePair in fieldDic)
            {
                // This first test uses the raw dictionary ID, before any rise mapping.
                if (displayFieldIds.Contains((int)keyValuePair.Key.FieldID)) continue;
                
                QuoteField field = keyValuePair.Key;
                if (isRiseFieldReplaceNeeded)
                {
                    GridHeaderSchemeManager.Instance.GetRiseQuoteField(field.FieldID, ref field);
                }

                // The second test runs after mapping. It drops an offered field whose rise variant
                // is already selected, so the same ID never shows on both sides of the picker.
                if (addedFieldIds.Contains(field.FieldID)) continue;
                
                unSelectedItems.Add(new DragItemModel
                {
                    DisplayName = keyValuePair.Value ?? GetDisplayName(field),
                    ID = field.FieldID.ToString(),
                    ExtraText = _optionFieldSet.Contains(field) ? "期权" : null
                });
            }
        }

        /// <summary>
        /// 用用户自定义表头加载配置
        /// </summary>
        /// <param name="boardType">板块类型</param>
        private void LoadConfig(board_type boardType)
        {
            // The snapshots are emptied first because InitDisplayFields only appends to the lists
            // it is given.
            _previousSelectedFieldIdList.Clear();
            _previousSelectedItems.Clear();
            _previousUnselectedItems.Clear();
            // The user's stored headers for the board. On futures boards the manager rewrites
            // percentage headers before matching, in line with the rise mapping InitDisplayFields
            // applies.
            var displayFields = GridHeaderSchemeManager.Instance.GetHeaderDefinitionListByType(boardType);
            if (IsRiseFieldReplaceNeeded(boardType))
            {
                displayFields = GridHeaderSchemeManager.Instance.ReplacePercentageHeaders(displayFields, boardType);
            }

            InitDisplayFields(displayFields, _previousSelectedItems, _previousUnselectedItems);
            // The selected IDs, in order, become the baseline that IsConfigChanged compares the
            // drag control against.
            _previousSelectedFieldIdList = _previousSelectedItems.Select(i => i.ID.ValueAsInt32New()).ToList();
            // This passes _pinnedColumnCount as it stands, so every caller loads the pinned count
            // before calling this method.
            _dragSettingCtl.UpdateSelectedFields(_previousUnselectedItems, _previousSelectedItems,
                                                 _pinnedColumnCount);
        }

        /// <summary>
        /// 加载所有字段
        /// </summary>
        private void LoadAllDragItem()
        {
            // Full option list for the board, independent of the current selection. It goes to the
            // drag control separately from the selected/unselected split that LoadConfig sends.
            var allItems = new List<DragItemModel>();
            var fieldDic = GeAllAvailableFieldsDic();
            var isRiseNeeded = IsRiseFieldReplaceNeeded(_currentBoardType);
            foreach (var itemPair in fieldDic)
            {
                var field = itemPair.Key;
                if (isRiseNeeded)
                {
                    // The same rise mapping as in InitDisplayFields, so the full list carries the
                    // IDs that the selected and unselected items use.
                    GridHeaderSchemeManager.Instance.GetRiseQuoteField(field.FieldID, ref field);
                }
                    
                allItems.Add(new DragItemModel
                {
                    DisplayName = itemPair.Value ?? GetDisplayName(field),
                    ID = field.FieldID.ToString(),
                    ExtraText = _optionFieldSet.Contains(field) ? "期权" : null
                });
            }
            _dragSettingCtl.UpdateAllAvailableFields(allItems);
        }

        private static string GetDisplayName(Field field)
        {
            // Returns the field's display name in the current language. It is used when a
            // dictionary gives no label, and for rise fields whose stored header name no longer
            // matches.
            return FieldEx.GetFieldDisplayName(field).GetCurrentLanguageText();
        }

        /// <summary>
        /// 生成界面
        /// </summary>
        private void InitContent()
        {
            // Two rows: the drag control takes all remaining height, and the bottom panel gets a
            // fixed 82 pixels, split into a 25-pixel count row and a button row.
            this.AddRow(new GridLength(1, GridUnitType.Star));
            this.AddRow(new GridLength(82, GridUnitType.Pixel));

            var bottomPanel = new Grid();
            bottomPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Pixel) });
            bottomPanel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            bottomPanel.ColumnDefinitions.Add(new ColumnDefinition());

            // Top-aligned with a 15-pixel top margin, so the buttons sit just under the count row
            // instead of being centred in the space left over.
            var buttonBar = new DockPanel
            {
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(10, 15, 10, 12)
            };
            _restoreToDefaultBtn = new Button
            {
                Content = "恢复默认",
                Width = 77,
                MinWidth = 77,
                Height = 30,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            // Restore only resets the picker and the count box. Nothing is stored until Save.
            _restoreToDefaultBtn.Click += RestoreToDefaultButton_Click;
            var cancelButton = new Button
            {
                Content = "取消",
                Height = 30,
                Width = 77,
                MinWidth = 77,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(5, 0, 0, 0)
            };
            // Cancel closes the host window without saving.
            cancelButton.Click += CancelButton_Click;
            var saveBtn = new OkButton()
            {
                Content = "保存",
                Height = 30,
                Width = 77,
                MinWidth = 77,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // Save stores the picker and pinned count for the current board, then recomputes the
            // reset button.
            saveBtn.Click += SaveButton_Click;
            // DockPanel docks in insertion order. Cancel is docked right first and so sits at the
            // far right, and save lands to its left. As the last child, save fills the leftover
            // space, but its fixed width and right alignment keep it next to cancel.
            buttonBar.AddChild(_restoreToDefaultBtn, Dock.Left);
            buttonBar.AddChild(cancelButton, Dock.Right);
            buttonBar.AddChild(saveBtn, Dock.Right);
            var stackBar = new StackPanel
            {
                Height = 25,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            var textBlock = new TextBlock()
            {
                FontSize = 13,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            textBlock.SetForegroundKey(BrushKeys.C2);
            textBlock.Text = "常驻展示列数:";

            // Starts with the initial count of 3. The board's real count replaces it in
            // LoadPinnedCount.
            this._pinnedTextBox = new NumberTextBox(10)
            {
                Height = 22,
                Width = 48,
                MinWidth = 48,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = System.Windows.Media.Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 00, 0),
                Text = _pinnedColumnCount.ToString()
            };
            // The handler is attached after the initializer has set Text, so building the box does
            // not run TextChanged or flag a change.
            this._pinnedTextBox.TextChanged += TextBox_TextChanged;
            stackBar.Children.Add(textBlock);
            stackBar.Children.Add(_pinnedTextBox);
            bottomPanel.Children.Add(stackBar);
            Grid.SetRow(stackBar, 0);
            Grid.SetColumn(stackBar, 0);
            bottomPanel.Children.Add(buttonBar);
            Grid.SetRow(buttonBar, 1);
            Grid.SetColumn(buttonBar, 0);
            // Created only when absent. Any edit reported by its ConfigurationChanged event
            // enables the restore button, which also makes the next save reuse stored column
            // widths.
            if (_dragSettingCtl == null)
            {
                _dragSettingCtl = new CustomHeaderDragCtl() { SelectMinItemsCount = 1 };
                _dragSettingCtl.ConfigurationChanged += OnDragSettingConfigurationChanged;
            }

            // The index pairs (0,0) and (0,1) put the drag control and the bottom panel into the
            // two rows defined at the start.
            this.AddChild(_dragSettingCtl, 0, 0);
            this.AddChild(bottomPanel, 0, 1);
        }

        private void OnDragSettingConfigurationChanged()
        {
            // The button is enabled without comparing against the defaults.
            // LoadResetBtnEnableStatus does the full check after loads and saves.
            _restoreToDefaultBtn.IsEnabled = true;
        }

        /// <summary>
        /// 文本框输入变化
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a TextBox sender is handled; the handler is attached to _pinnedTextBox alone.
            if (sender is not TextBox textBox) return;

            // The parsed text is compared with the current count. A difference stores the new
            // count, flags it for IsConfigChanged and tells the drag control; equal values clear
            // the flag. Example: with a count of 3, typing 5 sets the flag, stores 5 and calls
            // UpdateDisplayItem with 5.
            if (textBox.Text.ValueAsInt32New() != _pinnedColumnCount)
            {
                _isPinnedCountChanged = true;
                _pinnedColumnCount = textBox.Text.ValueAsInt32New();
                _dragSettingCtl.UpdateDisplayItem(_pinnedColumnCount, false);
            }
            else
            {
                _isPinnedCountChanged = false;
            }
        }

        /// <summary>
        /// 保存按钮单击事件
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The reset state is recomputed from what was just stored, which can disable the
            // button again when the saved state matches the defaults.
            SaveCurrentBoardTypeConfig();
            LoadResetBtnEnableStatus();
        }

        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window hosting this control. Pending edits are neither saved nor
            // reloaded, and nothing happens when the control is not inside a window.
            var window = Window.GetWindow(this);
            window?.Close();
        }

        /// <summary>
        /// Discards edits by reloading the stored count and then the stored columns for the current
        /// board. The count goes first because LoadConfig passes _pinnedColumnCount to the drag
        /// control.
        /// </summary>
        private void RestoreToPreviousState()
        {
            LoadPinnedCount(_currentBoardType);
            LoadConfig(_currentBoardType);
            // Cleared explicitly because reloading the count sets _pinnedColumnCount before the
            // box text, so no change is pending afterwards.
            _isPinnedCountChanged = false;
        }

        /// <summary>
        /// 恢复默认按钮单击事件
        /// </summary>
        private void RestoreToDefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // Loads the board's system defaults into the drag control without storing them. The
            // user's scheme and the snapshots stay as they were until Save.
            var defaultItems = GridHeaderSchemeManager.Instance.GetSystemItemsDefs(_currentBoardType);
            var selectedItems = new List<DragItemModel>();
            var unSelectedItems = new List<DragItemModel>();
            // Uses the same matching as a stored scheme, so default headers the board does not
            // offer, and the 排序 column, are dropped.
            InitDisplayFields(defaultItems, selectedItems, unSelectedItems);

            // The default count is read with the false flag, the same call
            // LoadResetBtnEnableStatus compares against.
            GridHeaderSchemeManager.Instance.TryGetBoardFrozonCount(_currentBoardType, false, out int pinnedCount);
            _dragSettingCtl.UpdateSelectedFields(unSelectedItems, selectedItems, pinnedCount);
            // Disabled so that a following save ignores stored user widths and keeps each
            // definition's own width.
            _restoreToDefaultBtn.IsEnabled = false;
            // Text is assigned before the field. TextChanged therefore sees a different value when
            // the default differs, flags the count as changed and pushes it to the drag control;
            // the next line then stores the same value.
            _pinnedTextBox.Text = pinnedCount.ToString();
            _pinnedColumnCount = pinnedCount;
        }

        /// <summary>
        /// 保存当前板块类型配置
        /// </summary>
        private void SaveCurrentBoardTypeConfig()
        {
            // Without a drag control there is no selection to save.
            if (_dragSettingCtl == null) return;

            // IDs selected in the drag control, in display order.
            var newSelectedFields = _dragSettingCtl.GetSelectedFields();
            // An empty selection is refused with a tip. Nothing is stored, and the snapshots keep
            // their previous contents.
            if (newSelectedFields.Count == 0)
            {
                // 相关行情页面需要至少选择一个字段
                MessageTipWindowShow.GlobalTipShow("请至少选择一个字段", TipIconKeys.Fail, null, 3);
                return;
            }

            // The stored user columns supply widths to carry over. When restore is disabled, the
            // state counts as the defaults and no stored width is reused.
            var baseHeaders = GridHeaderSchemeManager.Instance.GetHeaderDefinitionListByType(_currentBoardType);
            if (!_restoreToDefaultBtn.IsEnabled)
            {
                baseHeaders = null;
            }

            // Every saved list starts with the 排序 index column: the zero field, integer format, 50
            // pixels wide. On load, InitDisplayFields finds no field for it, so it never shows in
            // the picker.
            var final = new List<RelatedQuotationDefinition> { _numberDefinition };

            var isRiseFieldReplaceNeeded = IsRiseFieldReplaceNeeded(_currentBoardType);

            foreach (var fieldId in newSelectedFields)
            {
                uint newFieldId = (uint)fieldId;
                if (isRiseFieldReplaceNeeded)
                {
                    // On futures boards each picked ID is mapped to the manager's default rise
                    // field before the lookup, the opposite direction of the load-time mapping.
                    newFieldId = GridHeaderSchemeManager.Instance.GetDefaultRiseQuoteField((uint)fieldId);
                }

                // IDs missing from the shared definitions are dropped without a message, so the
                // saved list can be shorter than the selection.
                if (_relatedQuotationDefinitions.TryGetValue(newFieldId, out var header))
                {
                    RelatedQuotationDefinition baseColumn;
                    // The 融资融券 column is matched by its text and every other column by ID.
                    // Example: a stored latest column at width 100 with restore enabled yields a
                    // copy of the latest definition at width 100. Otherwise the definition's own
                    // width, 91, is saved.
                    if (header.itext == "融资融券")
                    {
                        baseColumn = baseHeaders?.FirstOrDefault(f => f.itext == "融资融券");
                    }
                    else
                    {
                        baseColumn = baseHeaders?.FirstOrDefault(f => f.id == newFieldId);
                    }
                    if (baseColumn != null)
                    {
                        // A copy carries the width, so the shared static definition keeps its own.
                        header = header.Copy();
                        header.width = baseColumn.width;
                    }
                    final.Add(header);
                }
            }

            if (final.Count > 0)
            {
                var previousConfig = GridHeaderSchemeManager.Instance.GetSystemItemsDefs(_currentBoardType);

                if (previousConfig.Count == final.Count)
                {
                    for (var i = 0; i < previousConfig.Count; i++)
                    {
                        if (previousConfig[i].itext == "融资融券") continue;
                        
                        if (!previousConfig[i].Equals(final[i]))
                        {
                            break;
                        }
                    }
                }

                // The count and the columns are written together for the current board. The column
                // order is the order the drag control returned, after the index column.
                GridHeaderSchemeManager.Instance.UpdateUserFrozonCount(_currentBoardType, _pinnedColumnCount);
                GridHeaderSchemeManager.Instance.InsertData(_currentBoardType, final);
            }

            // The success tip is shown after storing, prefixed with the tab caption from
            // LoadItemFromBoardType.
            MessageTipWindowShow.GlobalTipShow($"{_currentTabName}表头已保存", TipIconKeys.Success, null, 3);
            // The stored count now matches the box, so no pinned-count edit is pending.
            _isPinnedCountChanged = false;

            // The saved IDs become the new baseline, so IsConfigChanged reports no change until
            // the next edit.
            _previousSelectedFieldIdList = newSelectedFields; // 更新后续缓存的ID列表
        }

        /// <summary>
        /// 配置是否变化
        /// </summary>
        public bool CheckHasUnSave()
        {
            // Returns true when the caller may go on: there were no edits, the user chose save, or
            // the user chose cancel, which reloads the stored state. Any other dialog result
            // returns false and leaves the edits in place.
            if (IsConfigChanged())
            {
                var result =
                    DialogWindowShow.Show($"{_currentTabName}表头设置已修改，是否保存修改后内容？", "保存设置", "保存", "取消");
                if (result == StandardDialogResult.OK)
                {
                    SaveCurrentBoardTypeConfig();
                }
                else if (result == StandardDialogResult.Cancel)
                {
                    RestoreToPreviousState();
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 配置是否变更
        /// </summary>
        private bool IsConfigChanged()
        {
            // Without a drag control there is nothing to compare, so no change is reported.
            if (_dragSettingCtl == null) return false;

            var currentSelectedFieldIdList = _dragSettingCtl.GetSelectedFields();
            // Order counts, so a baseline of [1,2] against a current [2,1] is a change. An empty
            // baseline skips this comparison, so only a pinned-count edit can report a change
            // then.
            if (_previousSelectedFieldIdList.Count > 0 &&
                !currentSelectedFieldIdList.SequenceEqual(_previousSelectedFieldIdList))
            {
                return true;
            }

            if (_isPinnedCountChanged)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 根据板块类型获取所有可选字段
        /// </summary>
        private Dictionary<QuoteField, string> GeAllAvailableFieldsDic()
        {
            // Maps the current board to the fields it may offer: stock, futures, forex, arbitrage,
            // and the MyFutures list, which adds option fields such as the Greeks to the futures
            // set. Any other board falls back to the futures set. The dictionaries are shared
            // statics, so callers must not modify them.
            return _currentBoardType switch
            {
                board_type._STOCK_ => _stockAllFieldsDic,
                board_type._FUTURES_ => _futuresAllFieldDic,
                board_type._FOREIGN_EXCHANGE => _foreignExchangeFieldsDic,
                board_type.Arbitrage => _arbitrageAllFieldsDic,
                board_type.MyFutures => _futuresWatchListAllFieldDic,
                _ => _futuresAllFieldDic
            };
        }

        /// <summary>
        /// 板块类型是否是需要替换Field的切换字段
        /// </summary>
        /// <param name="boardType">板块类型</param>
        /// <returns>是否是需要替换Field的切换字段</returns>
        private static bool IsRiseFieldReplaceNeeded(board_type boardType)
        {
            // Only the futures and MyFutures boards route rise fields through the manager's
            // mapping on load and save. Every other board keeps the raw field IDs.
            return boardType == board_type._FUTURES_ || boardType == board_type.MyFutures;
        }

        /// <summary>
        /// 加载相关板块配置
        /// </summary>
        public void LoadItemFromBoardType(board_type boardType, string tabName)
        {
            // The board and tab name are set first because the loads below read _currentBoardType
            // through GeAllAvailableFieldsDic and IsRiseFieldReplaceNeeded.
            _currentBoardType = boardType;
            _currentTabName = tabName;
            LoadAllDragItem(); //加载所有可选的列表
            // The pinned count is loaded before LoadConfig, which hands _pinnedColumnCount to the
            // drag control together with the stored columns.
            LoadPinnedCount(boardType);
            LoadConfig(boardType);
            // The reset button is evaluated last, against the newly loaded board and count.
            LoadResetBtnEnableStatus();
        }
    }
}
