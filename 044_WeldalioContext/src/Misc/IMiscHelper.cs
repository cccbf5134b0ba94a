/*
 * Serves as one access point for the program's helper and manager services, each a property typed
 * by its own interface. Callers reach security naming, time-zone data, notifications, trade
 * protocols and more through one reference. The interface holds no logic and sets no call order.
 * Every member is get-only except BelongBlock, which also has a setter, so it is the only service
 * a holder can swap through this interface.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 杂项辅助类
    /// </summary>
    public interface IMiscHelper : IWeldalioInterface
    {
        /// <summary>
        /// 个人中心
        /// </summary>
        IPersonalCenter PersonalCenter { get; }

        /// <summary>
        /// 特殊配置
        /// </summary>
        ISpecialConfig SpecialConfig { get; }

        /// <summary>
        /// 管理hevo功能的入口点
        /// </summary>
        IWeldalioFunctionManager WeldalioFunctionManager { get; }

        /// <summary>
        /// 自选板块管理
        /// </summary>
        ISelfBlockManager SelfBlockManager { get; }

        /// <summary>
        /// 自选股管理
        /// </summary>
        ISelfStockManager SelfStockManager { get; }

        /// <summary>
        /// 消息框
        /// </summary>
        IMessageDialog MessageDialog { get; }

        /// <summary>
        /// 问财网络
        /// </summary>
        IWencaiHttpQuery WencaiHttpQuery { get; }

        /// <summary>
        /// 实时数据请求
        /// </summary>
        IRealTimeDataRequester RealTimeDataRequester { get; }

        ILgtManager LgtManager { get; }

        /// <summary>
        /// 证券辅助
        /// </summary>
        ISecurityHelper SecurityHelper { get; }

        /// <summary>
        /// 提示helper
        /// </summary>
        ITipHelper TipHelper { get; }

        /// <summary>
        /// 添加我的自选的辅助类
        /// </summary>
        ISelfStockHelper SelfStockHelper { get; }

        IExplorerHelper ExplorerHelper { get; }

        /// <summary>
        /// IsMainMarket tests one market name; MainMarkets lists them all.
        /// </summary>
        IMainMarketDomain MainMarketDomain { get; }

        IBlockStockHelper BlockStockHelper { get; }

        /// <summary>
        /// GetStockLink returns a list of string key/value pairs for a section name.
        /// </summary>
        IStockLink StockLink { get; }

        /// <summary>
        /// Hardware and OS strings, the WinVersion value, language and time-zone text, and the DPI
        /// scale.
        /// </summary>
        ISystemInfoHelper SystemInfoHelper { get; }

        /// <summary>
        /// Parent-window result, screenshots, image saving, scheme window closing and nearest
        /// logical parent lookup.
        /// </summary>
        IWindowHelper WindowHelper { get; }

        ILanguageManager LanguageManager { get; }

        IThemeManager ThemeManager { get; }

        /// <summary>
        /// Option, exchange and real codes, plus names chosen by StockNameType for a security.
        /// </summary>
        IStockNameCache StockNameCache { get; }

        IAdRequester AdRequester { get; }

        /// <summary>
        /// 运营位
        /// </summary>
        IOperationWeb OperationWeb { get; }

        IUnitHelper UnitHelper { get; }

        ILegalJudge LegalJudge { get; }

        IGlobalTip GlobalTip { get; }

        IEventAggregator EventAggregator { get; }

        IFieldConvertors FieldConvertors { get; }

        ISecurityToBlock SecurityToBlock { get; }

        /// <summary>
        /// Gives the paired security or its name, or null when there is none.
        /// </summary>
        IRelatedSecurityManager RelatedSecurityManager { get; }

        /// <summary>
        /// 小消息设置
        /// </summary>
        INotificationSetManger NotificationSetManger { get; }

        /// <summary>
        /// 小消息管理
        /// </summary>
        INotificationManager NotificationManager { get; }
        /// <summary>
        /// Sends replies, reads group setting types, and awaits a step before a message opens.
        /// </summary>
        INotificationClient NotificationClient { get; }

        /// <summary>
        /// Registers types and answers name, icon, default view count and validity per type key.
        /// </summary>
        INotificationTypeManager NotificationTypeManager { get; }
        IInitTransXml InitTransXml { get; }
        #region 模块化

        /// <summary>
        /// Market name lookup and yes/no classification checks for a Security.
        /// </summary>
        ISecurityExtension SecurityExtension { get; }
        IAiTopBottom AiTopBottom { get; }
        /// <summary>
        /// Purchase window with an isClickMask flag, a function window and a detail dialog.
        /// </summary>
        IMagicWave MagicWave { get; }
        /// <summary>
        /// Same purchase and function windows as MagicWave, with an isXuFei flag and no detail
        /// dialog.
        /// </summary>
        IMainCapital MainCapital { get; }
        /// <summary>
        /// App
        /// </summary>
        IWebAppManager WebAppManager { get; }
        IWebAppsData WebAppsData { get; }
        IInputHelper InputHelper { get; }
        IHelpers Helpers { get; }
        IStockNameRequestManager StockNameRequestManager { get; }
        /// <summary>
        /// Per-security time zone, daylight flag, sessions and trade dates.
        /// </summary>
        ITimeZoneMarketInfoService TimeZoneMarketInfoService { get; }
        /// <summary>
        /// 化码管理
        /// </summary>
        IHuaCodeManager HuaCodeManager { get; }

        /// <summary>
        /// 时间助手
        /// </summary>
        ITimeHelper TimeHelper { get; }

        IIpcHelper IpcHelper { get; }

        /// <summary>
        /// 交易系统客户端管理
        /// </summary>
        ITradeClientController TradeClientController { get; }

        /// <summary>
        /// 分时图历史数据缓存
        /// </summary>
        ITrendDetailsDataCache TrendDetailsDataCache { get; }

        /// <summary>
        /// 交易数据缓存管理
        /// </summary>
        ITradeDataManager TradeDataManager { get; }
        /// <summary>
        /// Hands out the page-change, trading-terminal and trend-request senders.
        /// </summary>
        ITradeProtocolFactory TradeProtocolFactory { get; }

        IRegisterHotKey RegisterHotKey { get; }

        IBossKey BossKey { get; }

        IFormulas Formulas { get; }

        ISystemConfig SystemConfig { get; }

        IGridWidgetFactory GridWidgetFactory { get; }

        IBlockStockFunc BlockStockFunc { get; }

        /// <summary>
        /// 板块归属
        /// </summary>
        IBelongBlock BelongBlock { get; set; }

        /// <summary>
        /// 股票预警
        /// </summary>
        IStockWarnManager StockWarnManager { get; }
        #endregion


    }
}
