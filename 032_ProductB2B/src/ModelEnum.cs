using Weldalio.Core;
namespace  Product.B2B
{
    /// <summary>
    /// 客户的账号类型
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// The values are characters. FundAccount and Hide are both '0', so converting the value
        /// back to a name can return either.
        /// </summary>
        ClientID = 'k',

        FundAccount = '0',

        SH_A = '2',
        SZ_A = '1',
        SH_B = '5',
        SZ_B = '4',
        FUND = '3',
        Hide = '0',
    }

    /// <summary>
    /// 窗口展示方式
    /// 1:窗口切换 2:全屏显示 3:最小化显示
    /// </summary>
    public enum TradeChangeShowMode
    {
        /// <summary>
        /// 交易界面当前窗口条件和原始窗口无变化
        /// </summary>
        Nochange = 0,
        /// <summary>
        /// 交易窗口切换
        /// </summary>
        Exchange,
        /// <summary>
        /// 交易窗口全屏
        /// </summary>
        Maximize,
        /// <summary>
        /// 交易窗口最小化
        /// </summary>
        Minimize,
        /// <summary>
        /// 交易窗口还原
        /// </summary>
        Normal
    }
    /// <summary>
    /// 交易当前界面
    /// </summary>
    public enum INTRADE_CUR_TAB
    {
        /// <summary>
        /// 证券交易页面
        /// </summary>
        Secutity = 129,
        /// <summary>
        /// Values are page ids sent by the trading side; keep them unchanged.
        /// </summary>
        Fund = 240,
        MarginTrading = 513,
        Repurchase  = 2001,
        Safe = 2044,
        /// <summary>
        /// 黄金申购
        /// </summary>
        GoldenBoy = 2045,
        /// <summary>
        /// 银行理财
        /// </summary>
        BankWealthManagement = 2047,
        /// <summary>
        /// 场外基金交易
        /// </summary>
        XYOTC = 3073,
        /// <summary>
        /// 场外交易
        /// </summary>
        OTC = 5040,
        /// <summary>
        /// Declared after OTC but has its own value, so member order does not imply numeric order.
        /// </summary>
        VeldetiaBusiness = 4743
    }    

    /// <summary>
    /// 提醒xd的futurestables上下滚动的动作码  
    /// </summary>
    public enum ImgRollType
    {
        /// <summary>
        /// Scroll action codes sent to XD; 0 means no action.
        /// </summary>
        None = 0,
        /// <summary>
        /// 水平隐藏(左)
        /// </summary>
        HorizontalHide = 1,
        /// <summary>
        /// 水平显示(右)
        /// </summary>
        HorizontalShow = 2, 
        /// <summary>
        /// 垂直隐藏（上）
        /// </summary>
        VerticalHide = 3, 
        /// <summary>
        /// 垂直显示（下）
        /// </summary>
        VerticalShow = 4
    }

    /// <summary>
    /// 交易委托类型
    /// </summary>
    public enum IntradeRequestType
    {
        /// <summary>
        /// High byte is the group and low byte the item. For example, (6&lt;&lt;8)+1 is 1537,
        /// PositionInfo.
        /// </summary>
        BAD = -1,
        NewEpisodesOnly = (9 << 8),
        AccountResource = 0x05,
        PositionInfo = (6 << 8) + 1,
        DealInfo = (6 << 8) + 2,
        EntrustInfo = (6 << 8) + 3,

        /// <summary>
        /// Quote requests (1&lt;&lt;8)+2 and +3 are 258 and 259.
        /// </summary>
        IntradeBidRequest = (1 << 8) + 2,//129主推5档买入
        IntradeAskRequest = (1 << 8) + 3,//129主推5档卖出
        /// <summary>
        /// 客户操作计数上报
        /// 输入
        /// <para>mode:委托买卖 </para>
        /// <para>market:股票市场 </para>
        /// <para>code:股票代码 </para>
        /// <para>price:股票价格 </para>
        /// </summary>
        IntradeOperationCount = (4 << 8) + 1
    }

    /// <summary>
    /// 交易模式
    /// </summary>
    public enum IntradeMode
    {
        /// <summary>
        /// 无
        /// </summary>
        MODE_NONE = 0,
        /// <summary>
        /// 开始
        /// </summary>
        MODE_START = 1,
        /// <summary>
        /// 关闭
        /// </summary>
        MODE_CLOSE = 2,
        /// <summary>
        /// 锁定
        /// </summary>
        MODE_LOCK = 3,
        /// <summary>
        /// 解锁
        /// </summary>
        MODE_UNLOCK = 4,
    }

    /// <summary>
    /// 手机验证的业务类型
    /// </summary>
    enum SmsType
    {
        /// <summary>
        /// SMS verification purpose.
        /// </summary>
        Login = 0,
        ChangMob = 1,
    }

    /// <summary>
    /// 主机通知事项类型
    /// </summary>
    enum HostNoticationType
    {
        /// <summary>
        /// 证券发生变化
        /// </summary>
        SecurityChanged = 0,
    }

    /// <summary>
    /// Source format of a watch-list file.
    /// </summary>
    public enum WatchListFileType
    {
        Default = 0,
        DalnoRia = 1,
        CalvoNo = 2
    }

    //自选股版本
    public enum WatchListVersion
    {
        /// <summary>
        /// Watch-list sync version; 0 means local only.
        /// </summary>
        OnlyLocal = 0, //仅本地
        V2ServiceNumber = 1, //自选股2.0(服务号)
        V2 = 2,  //自选股2.0(账号)
        V3 = 3  //自选股3.0
    }

    //港通新股页面的股票页表看板类型
    public enum HongkongPageBoardType
    {
        /// <summary>
        /// Quote board sizes.
        /// </summary>
        None,
        Five
    }

    //沪深港交易页面的股票页表看板类型
    public enum HsgtPageBoardType
    {
        One,
        Five
    }


    public enum PremissionType
    {
        /// <summary>
        /// Market data permission level.
        /// </summary>
        Level1,
        Level2
    }
}
