namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// 启动类型
    /// </summary>
    public enum StartType
    {
        /// <summary>
        /// 交易主窗体
        /// </summary>
        TradeMainWindow = 1,

        /// <summary>
        /// 中期入金 办理期货存管业务的接口
        /// </summary>
        CFMMC = 2,
        /// <summary>
        /// 接价委托
        /// </summary>
        HitPriceOrder,        
        /// <summary>
        /// 结算单查询与密码修改 
        /// </summary>
        SettleQryAndMfyPwd,

        /// <summary>
        /// After CFMMC = 2 the members count up from it. HitPriceOrder is 3, this one is 5 and
        /// ReqForQuote is 11. Inserting or reordering a member above any of them shifts all the
        /// values below it.
        /// </summary>
        TranferAccount,
        /// <summary>
        /// 示例工具栏
        /// </summary>
        TradeToolBar,

        /// <summary>
        /// 两融交易
        /// </summary>
        TwoOpenOrer,
        /// <summary>
        /// 切换账户
        /// </summary>
        ChangeAccount,
        /// <summary>
        /// 模拟交易
        /// </summary>
        SimulatedTrade,
        /// <summary>
        /// 询价界面
        /// </summary>
        QryForQuote,
        /// <summary>
        /// 报价界面
        /// </summary>
        ReqForQuote,
        // The grid's price inquiry and its history (063's InquiryMenu, InquiryRecordMenu).
        GridQueryDetail = 12,
        GridQueryDetailRecord = 13
    }

    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// None is 0, the value a MsgType field holds when nothing assigns it. Every other member
        /// sets its own number, and the numbers leave gaps (26, then 117, then 200). A new member
        /// therefore needs an explicit value. Otherwise it takes the previous member's number plus
        /// one and may collide.
        /// </summary>
        None = 0,
        /// <summary>
        /// 显示某个窗体
        /// </summary>
        ShowWindow = 10,
        /// <summary>
        /// 关闭某个窗体
        /// </summary>
        CloseWindow = 11,
        /// <summary>
        /// 显示或隐藏某个窗体
        /// </summary>
        ShowOrHideWindow = 12,
        /// <summary>
        /// 启动类型
        /// </summary>
        ChangeStartType = 13,
        /// <summary>
        /// 修改流量状态
        /// </summary>
        ChangeFlightState = 14,
        /// <summary>
        /// 链接码 传分辨率最大的
        /// </summary>
        LinkCode = 15,
        /// <summary>
        /// 行情订阅
        /// </summary>
        HqSubscribe = 16,
        /// <summary>
        /// 行情反订阅
        /// </summary>
        HqCancelSubscribe = 17,
        /// <summary>
        /// 行情推送
        /// </summary>
        PushHq = 18,
        /// <summary>
        /// 更新交易小窗口位置
        /// </summary>
        UpdateQuoteWindowPosition = 19,
        /// <summary>
        /// 激活主窗体 当行情小窗口被点击时需要激活主窗体
        /// </summary>
        ActiveMainWindow = 20,
        /// <summary>
        /// 换肤
        /// </summary>
        ChangeTheme = 21,
        /// <summary>
        /// 告诉交易客户端当前行情客户端的合约中文名称
        /// </summary>
        CounterName = 22,

        /// <summary>
        /// 告诉交易客户端星空悬浮窗口已经准备好了
        /// </summary>
        BratenorPush = 23,

        /// <summary>
        /// 24 is set explicitly like its neighbours, so moving this line does not change its value.
        /// </summary>
        ShowExitWindow = 24,
        /// <summary>
        /// 快捷键 高速客户端自动获取快捷键当前状态
        /// </summary>
        ShortCut = 25,

        /// <summary>
        /// 软件启动后将公司全称发送给交易客户端
        /// </summary>
        CompanyName = 26,

        /// <summary>
        /// 行情小窗口显示交易工具栏
        /// </summary>
        ShowTradeToolBar = 117,
        /// <summary>
        /// 线段 上次位置请求
        /// </summary>
        LinePositionRequest = 200,

        /// <summary>
        /// 线段 上次位置应答
        /// </summary>
        LinePositionRecive = 201,
        /// <summary>
        /// 设置线段页面状态
        /// </summary>
        SetPositionSettingStatus = 202,
        /// <summary>
        /// 设置线段页面状态发送
        /// </summary>
        SetPositionSettingStatusSend = 203,
        /// <summary>
        /// 是否内嵌
        /// </summary>
        EmbedShow=300,

        /// <summary>
        /// 显示持仓盈亏
        /// </summary>
        ShowPriceBox = 400,

        /// <summary>
        /// 发送快捷下单的信息
        /// </summary>
        ShowTwoOpenBox = 500,

        /// <summary>
        /// 查询询价信息
        /// </summary>
        ShowQryForQuote = 501,
        /// <summary>
        /// 发送询价请求
        /// </summary>
        SendForQuote = 502,

        /// <summary>
        /// 登录成功
        /// </summary>
        TradeConnected = 510,

        /// <summary>
        /// 登录失败
        /// </summary>
        TradeDisConnected = 511,

        /// <summary>
        /// 小窗口位置
        /// </summary>
        SmallWindowPosition = 600,

        /// <summary>
        /// 请求持仓和挂单数据
        /// </summary>
        PosRestingRequest = 601,

        /// <summary>
        /// 定位到期货合约
        /// </summary>
        LocateFutureCode = 602,

        // The grid's price inquiry (063's InquiryMenu) sends an inquiry request; its history
        // (InquiryRecordMenu) asks for the inquiry information: aliases of SendForQuote, ShowQryForQuote.
        QuamevikQuote = SendForQuote,
        QuamevikQuoteRecord = ShowQryForQuote
    }
}
