using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// 买卖方向。各柜台接口的叫法不同（买/卖、多/空），同一方向的名字取同一个值。
    /// </summary>
    public enum OrderSide
    {
        Buy = 0,
        BUY = Buy,
        Long = Buy,
        Sell = 1,
        SELL = Sell,
        Short = Sell,
    }

    /// <summary>
    /// 开平标志。None/UNKNOWN 为无法识别的标志。
    /// </summary>
    public enum Offset
    {
        None = 0,
        UNKNOWN = None,
        Open = 1,
        OPEN = Open,
        Close = 2,
        CLOSE = Close,
        ForceClose = 3,
        CloseToday = 4,
        CLOSETODAY = CloseToday,
        CloseYesterday = 5,
        CLOSEYESTERDAY = CloseYesterday,
        ForceOff = 6,
        LocalForceClose = 7,
    }

    /// <summary>
    /// 委托状态。-1 不是成员，用作“未识别”的状态。
    /// </summary>
    public enum OrderStatus
    {
        UNKNOWN = 0,
        /// <summary>待报</summary>
        PendingSubmit = 1,
        /// <summary>已报（挂单中）</summary>
        Submitted = 2,
        Placed = Submitted,
        /// <summary>部分成交</summary>
        PartiallyFilled = 3,
        Partial = PartiallyFilled,
        /// <summary>全部成交</summary>
        FullyFilled = 4,
        AllTraded = FullyFilled,
        Filled = FullyFilled,
        /// <summary>待撤</summary>
        PendingCancel = 5,
        /// <summary>部成部撤</summary>
        PartialCanceled = 6,
        /// <summary>已撤</summary>
        CanceledAll = 7,
        Canceled = CanceledAll,
        /// <summary>废单</summary>
        InValid = 8,
        Rejected = InValid,
        Error = InValid,
    }

    /// <summary>
    /// 持仓方向
    /// </summary>
    public enum PosSide
    {
        Long = 0,
        Short = 1,
    }

    /// <summary>
    /// 期货交易所。0 不是成员，用作“未识别”的交易所。
    /// </summary>
    public enum Exchange_F
    {
        None = -1,
        INIT = None,
        [Description("上期所")]
        SHFE = 1,
        [Description("大商所")]
        DCE = 2,
        [Description("郑商所")]
        CZCE = 3,
        [Description("中金所")]
        CFFEX = 4,
        [Description("上期能源")]
        INE = 5,
        [Description("上金所")]
        SHGold = 6,
        FableOther = 99,
    }

    /// <summary>
    /// 币种
    /// </summary>
    public enum Currency
    {
        CNY = 0,
        RMB = CNY,
    }

    /// <summary>
    /// 银期转账方向
    /// </summary>
    public enum TransferType
    {
        None = 0,
        Unkown = None,
        /// <summary>银行转期货</summary>
        BankToFuture = 1,
        BankToBroker = BankToFuture,
        /// <summary>期货转银行</summary>
        FutureToBank = 2,
        BrokerToBank = FutureToBank,
        /// <summary>查询银行余额</summary>
        BankBalance = 3,
    }

    /// <summary>
    /// 转账委托状态
    /// </summary>
    public enum EntrustStatus
    {
        Confirmed = 0,
        Reject = 1,
    }

    /// <summary>
    /// 产品类别。Home 为首页（全部）。
    /// </summary>
    public enum ProductClass
    {
        Home = 0,
        Futures = 1,
        Future = Futures,
        FUTURES = Futures,
        NormalFuture = Futures,
        Option = 2,
        OPTION = Option,
        EQUITY_OPTION = 3,
        OTHERS = 4,
    }

    /// <summary>
    /// 盈亏计算方式
    /// </summary>
    public enum ProfitAlgorithm
    {
        AllIncome = 0,
    }

    /// <summary>
    /// 交易错误类型
    /// </summary>
    public enum TradeErrorType
    {
        /// <summary>账号失效，需要重新登录</summary>
        InvalidAccount = 1,
    }

    /// <summary>
    /// 交易柜台类型
    /// </summary>
    public enum CounterType
    {
        Real,
        CTP,
        ctp直连模式,
        ctp代理模式,
        Unitrade,
        Startdard,
        Futures,
        WindowsTrade,
        InDev,
        SYS_REAL_S,
        SYS_REAL_M,
        SYS_ETI,
        强制,
        Server,
        电信柜台模式,
        新版行情,
        Simulate,
        Sftware,
        MobileTrade,
        UFX,
        Stock,
        Security,
        SPTrade,
        Quick,
        LowLatency,
        LTS,
        FIX,
        Double,
        Demonstration,
        Moni,
        TTSimS,
        StdStock,
        Sophisticated,
        SimnowStock,
        QuoteApi,
        MiniStock,
        Hengtai,
        HS,
        GoldStock,
    }
}

namespace Flight.Base
{
    /// <summary>
    /// 行情登录的各步骤（按先后顺序），用于统计登录耗时
    /// </summary>
    public enum QuoteLoginStep
    {
        DoLogin,
        ServerConnected,
        AuthEnd,
        MainWindowShown,
    }

    /// <summary>
    /// 交易登录的各步骤（按先后顺序），用于统计登录耗时
    /// </summary>
    public enum TradeLoginStep
    {
        DoLogin,
        CounterInited,
        ContractInited,
        MainWindowShown,
    }
}

namespace Flight.Base
{
    /// <summary>
    /// 交易确认框的操作类型
    /// </summary>
    public enum TradeType
    {
        /// <summary>下单</summary>
        Order,
        /// <summary>期权持仓操作</summary>
        OptPostion,
        /// <summary>改价</summary>
        ModifyPrice,
    }
}
