namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 期货交易操作快捷类型
    /// </summary>
    public enum QuamevikShortCutType
    {
        /// <summary>
        /// 无操作
        /// </summary>
        None = 0,

        /// <summary>
        /// 嵌入
        /// </summary>
        Embed = 1,

        /// <summary>
        /// 版式
        /// </summary>
        Layout = 2,

        /// <summary>
        /// 刷新标题
        /// </summary>
        RefreshTitle = 3,

        /// <summary>
        /// 设置
        /// </summary>
        Setting = 4,

        /// <summary>
        /// 切换报价面板
        /// </summary>
        SwitchQuotesBoard = 5,

        /// <summary>
        /// 锁定搜索框
        /// </summary>
        LockSecuritySearch = 6,

        /// <summary>
        /// 刷新持仓盈亏
        /// </summary>
        RefreshInputVolumn = 7,

        /// <summary>
        /// 闭市平仓
        /// </summary>
        CloseTrade = 8,

        /// <summary>
        /// 银期转账
        /// </summary>
        Transfer = 9,

        /// <summary>
        /// 交易界面工具条的显隐
        /// </summary>
        TradeToolBar = 10,

        /// <summary>
        /// 结算单查询及密码修改
        /// </summary>
        SettlementQueryAndPasswordModify = 11,

        /// <summary>
        /// 交易界面-风险监控中心
        /// </summary>
        CFMMC = 12,

        /// <summary>
        /// 交易界面的显隐
        /// </summary>
        ShowOrHiddenTrade = 13,

        /// <summary>
        /// 合约K线-主图指标的切换
        /// </summary>
        SwitchMainIndicator = 14,

        /// <summary>
        /// 合约K线-主图指标的翻转
        /// </summary>
        ReverseSwitchMainIndicator = 15,

        /// <summary>
        /// 合约K线-主图指标的隐藏
        /// </summary>
        HideMainIndicator = 16,

        /// <summary>
        /// 合约K线-副图指标的切换
        /// </summary>
        SwitchDeputyIndicator = 17,

        /// <summary>
        /// 合约K线-副图指标的翻转
        /// </summary>
        ReverseSwitchDeputyIndicator = 18,

        /// <summary>
        /// 合约K线-副图指标的隐藏
        /// </summary>
        HideDeputyIndicator = 19,

        /// <summary>
        /// 合约K线-上攻下杀
        /// </summary>
        OverLap = 20,

        /// <summary>
        /// 合约K线-画一条线，当价格到达设定的点位的时候，弹出一个提示窗口
        /// </summary>
        DrawWarnLine = 21,

        /// <summary>
        /// 合约K线-条件预警
        /// </summary>
        DrawConditionLine = 22,

        /// <summary>
        /// 合约K线-条件单
        /// </summary>
        ConditionOrder = 23,

        /// <summary>
        /// 合约K线-筹码分布
        /// </summary>
        ChangeMaShow = 24,

        /// <summary>
        /// 合约K线-删除画线
        /// </summary>
        Delete = 25,

        /// <summary>
        /// 合约K线-Insert画线
        /// </summary>
        Insert = 26,

        /// <summary>
        /// 合约K线-ESC
        /// </summary>
        Esc = 27,

        /// <summary>
        /// 合约K线-back
        /// </summary>
        Back = 28,

        /// <summary>
        /// 合约K线-右键菜单
        /// </summary>
        Right = 29,

        /// <summary>
        /// 合约K线-开仓引导线开关
        /// </summary>
        KxydShortKey = 30,

        // 002's chart groups, its main chart page and its multi-period page send these keys.
        ADD_SELF_GROUP = 31,
        ALT_P = 32,
        ALT_Year = 33,
        AddSelfStock = 34,
        BAR_CHART = 35,
        BRAR = 36,
        BSJ = 37,
        DELETE_STOCK = 38,
        End = 39,
        Enter = 40,
        HIDE_DEPUTY_INDEX = 41,
        HIDE_MAIN_INDEX = 42,
        Home = 43,
        KDJ = 44,
        RemoveSelfStock = 45,
        S = 46,
        SWITCH_DEPUTY_INDEX = 47,
        SWITCH_DEPUTY_INDEX_REVERSE = 48,
        SWITCH_MAIN_INDEX = 49,
        SWITCH_MAIN_INDEX_REVERSE = 50,
        SwitchShowCorssCurse = 51,
        TIMEMODE_BACKKEY = 52,
        TIMEMODE_ESCKEY = 53,
        Tab = 54,
        VOL = 55,
        X = 56
    }
}
