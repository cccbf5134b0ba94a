namespace Weldalio.Sdk
{
    /// <summary>
    /// 所有功能枚举
    /// </summary>
    public enum Functions
    {
        /// <summary>
        /// 开启数据推送(股票预警微信绑定)
        /// </summary>
        Enable_Stock_Warn_WeChat_Bind,
        /// <summary>
        /// 是否开启云预警创建
        /// </summary>
        Enable_Cloud_Warn,
        /// <summary>
        /// 开启精灵行情盘口切换至自动刷新
        /// </summary>
        Enable_Local_Strategy_Block_Auto_ReFresh,
        /// <summary>
        /// 开启精灵热股
        /// </summary>
        Enable_Elf_Show_Hot_Stock,
        /// <summary>
        /// 开启默认涨跌停分析
        /// </summary>
        Turn_On_Limit_Analysis_As_Default,
        /// <summary>
        /// Implicitly numbered like every member of Functions, so this one is 5. Inserting a member
        /// above it shifts this value and all later ones, so any place that stores or compares
        /// these numbers would then name a different switch.
        /// </summary>
        Enable_QuotationPage_YanBao,
        /// <summary>
        /// 开启自选股页面的导入入口
        /// </summary>
        Enable_SelfBlock_Show_Import_Button,
        /// <summary>
        /// 开启自选页隐藏同花顺信息按钮
        /// </summary>
        Enable_WatchlistPage_Show_SyncBtn,
        /// <summary>
        /// 开启自选股页自动导入
        /// </summary>
        Enable_Auto_WatchList_Import,
        /// <summary>
        /// 开启启动时KYC图片本地缓存
        /// </summary>
        Enable_KycImageLabel_LocalCache,
        /// <summary>
        /// 开启python功能
        /// </summary>
        Enable_Python,
        /// <summary>
        /// 开启自定义设置头像
        /// </summary>
        Enable_Custom_Head_Setting,
        /// <summary>
        /// 开启分享个股信息
        /// </summary>
        Enable_Stock_Share,
        /// <summary>
        /// 开启小程序反馈
        /// </summary>
        Enable_MiniApp_Feed_Back,
        /// <summary>
        /// 开启小程序i问财
        /// </summary>
        Enable_MiniApp_IWenCai,
        /// <summary>
        /// 开启美股标签
        /// </summary>
        Enable_USA_Stock_Tag,
        /// <summary>
        /// 禁止访客模式命令创建分组
        /// </summary>
        Disable_Guest_Create_New_Block,
        /// <summary>
        /// 开启超级盘口菜单
        /// </summary>
        Enable_Super_Bid_Ask_Menu,
        /// <summary>
        /// 开启发现页b2b操作入口
        /// </summary>
        Enable_Discovery_Create_B2B_Web_Brower,
        /// <summary>
        /// 禁止访客查看同花顺目标
        /// </summary>
        Disable_Guest_Use_Jalsavan_Candle_Target,
        /// <summary>
        /// 禁止访客使用level2超级数据
        /// </summary>
        Disable_Guest_Use_Level2_Super_Data,
        /// <summary>
        /// 开启F10里的擒牛
        /// </summary>
        Enable_Use_Jiu_Zhuan_Menu,
        /// <summary>
        /// 创建B2C独立实例相关命令
        /// </summary>
        Enable_Create_B2C_Trader_Instance_Commands,
        /// <summary>
        /// 禁止发送D800、D810
        /// </summary>
        Disable_Send_Weldalio_Bratenor_Action,
        /// <summary>
        /// 开启动态SP客户端自选个股推荐
        /// </summary>
        Enable_Self_Stock_Recommend,
        /// <summary>
        /// 禁开启用动态SP客户端自选个股推荐提示类型
        /// </summary>
        Enable_Self_Stock_Recommend_Tips_Content,
        /// <summary>
        /// 开启绿通
        /// </summary>
        Enable_Green_Tunnel,
        /// <summary>
        /// 开启涨停基因反馈客户端可见
        /// </summary>
        Enable_Limitup_Gene_Feedback_Visible,
        /// <summary>
        /// 开启大单分析功能
        /// </summary>
        Enable_Big_Trade_Anlysis_Shared,
        /// <summary>
        /// 禁用F10擒牛按钮弹左侧选股实例，用页面模式的股票池
        /// </summary>
        Disable_Use_Jiu_Zhuan_Select_Securities,
        /// <summary>
        /// 开启资讯图标舆情分析入口显示
        /// </summary>
        Enable_Discovery_YiQing_Item,
        /// <summary>
        /// 开启网络诊断显示更多v3相关信息
        /// </summary>
        Enable_Network_Show_V3_Info,
        /// <summary>
        /// 是否开启资讯快讯
        /// </summary>
        Enable_FlashNews,
        /// <summary>
        /// 是否开启通知中心未订阅标签
        /// </summary>
        Enable_Delay_Label,

        /// <summary>
        /// 是否在MouseDown时显示未订阅窗口
        /// </summary>
        Enable_Delay_Label_MouseDown,
        /// <summary>
        /// 是否开启GDR权证宽度显示
        /// </summary>
        Enable_GDR_WidthHs,
        /// <summary>
        /// 是否开启涨速上的异动百分比
        /// </summary> 
        Enable_Rise_Percentage_Show,
        /// <summary>
        /// 港股免责声明功能 
        /// </summary>
        Enable_Hongkong_Disclaimer_Show,

        /// <summary>
        /// 加载港股一档十档控件类，1屏四列的环境下记得开启
        /// </summary>
        LoadLevel2OneByTen,
        /// <summary>
        /// 交易中心查看通知链接打开“板块”页面（和UGC协商下来的方案）
        /// </summary>
        Disable_Notify_Center_Link_Block_Show,
        /// <summary>
        /// VeldaFen2.0打开左侧内部tab页
        /// </summary>
        Enable_Inner_VeldaFen,
        /// <summary>
        /// 免费体验Level2超级数据
        /// </summary>
        Enable_FreeTry_Level2_Super_Data,
        /// <summary>
        /// 圈子管理菜单
        /// </summary>
        Enable_User_Exchange_Group,
        /// <summary>
        /// python显示系统菜单
        /// </summary>
        Enable_System_Python,
        /// <summary>
        /// 期权详情页中股票列显示期权代码
        /// </summary>
        Enable_Show_OptionCode,
        /// <summary>
        /// 禁用访客模式显示港股成交分布与成交趋势
        /// </summary>
        Disable_Guest_Show_HongKong_TradingHistory,        
        /// <summary> 
        /// 显示“新三板“特殊条件选股中的”特殊情况“中的“财务处理”  
        /// </summary>
        Enable_Show_Special_NewThreeBoard_Financial,
        /// <summary> 
        /// 启用筛选股票内容的板块过滤器
        /// </summary>
        Enable_Filter_Stock_Block,
        /// <summary> 
        /// 启用闲散资金改造的局部策略板块
        /// </summary>
        Enable_Local_Strategy_Block,
        /// <summary>
        /// 是否可见反馈
        /// </summary>
        EnableFeedBackVisible,
        /// <summary>
        /// 启用通知中心推荐tab
        /// </summary>
        Enable_Notification_Recommend_Tab,
        /// <summary>
        /// 关闭首页信用资金荣誉榜登录提示
        /// </summary>
        Disable_Rank_Login_Tips,
        /// <summary>
        /// 开启走势图上方的BTS涨停标识显示
        /// </summary>
        Enable_Candle_BTS_Show,
        /// <summary>
        /// 筹码分布功能开关
        /// </summary>
        Disable_Show_Chips_Function,

        /// <summary>
        /// 启用画线圈选分享功能
        /// </summary>
        Enable_Drawline_Share_Function,
        /// <summary>
        /// 启用沪港通功能
        /// </summary>
        EnableLgtFunction,
        /// <summary>
        /// 启用盘前竞价功能
        /// </summary>
        EnableLiveShowFunction,
        /// <summary>
        /// 启用我的持仓功能
        /// </summary>
        EnableMyPostionFunction,
        /// <summary>
        /// 启用交易功能
        /// </summary>
        EnableTradeFunction,


        /// <summary>
        /// 禁用筛选股票内容的云策略闲散资金盘口功能（会玩脱聊天图片）
        /// </summary>
        Disable_File_Cloud_Deal_Pool,
        /// <summary>
        /// 启用启用文件超过自动刷新自选股的功能
        /// </summary>
        Enable_Start_Sync_Self_Stock_Timer,
        /// <summary>
        /// 启用启用文件超过自动刷ini的功能
        /// </summary>
        Enable_Start_Sync_Ini_File_Timer,
        /// <summary>
        /// 禁用交易入口（OEM18上线需求：热榜交易button、持仓交易button、持仓页面可查看历史交易submenu、委托页面可查看历史交易submenu、切换账户时grid上方背景颜色、美股开户按钮）
        /// 方案：美股标记按钮为只有开启交易入口开关时，才可显示；如果开启热榜交易，不管港股交易、美股交易切换项开启与否，币种类型可选YY、MHKD、USD、HKD、CNY、AUD、GBP、JPY、CAD、EUR、NZD、MUSD
        /// </summary>
        Disable_USA_Operation_Switch_Open,
        /// <summary>
        /// 开启自选股组合大盘页面中百分比显示
        /// </summary>
        Enable_Self_Block_Change_Percentage,
        /// <summary>
        /// 开启新的更新
        /// </summary>
        EnableNewUpdate,
        /// <summary>
        /// 需求 16308  【OEM18-F10资料】资料大全增加隔日沽空增量的显示
        /// </summary>
        EnableDownShift,
        /// <summary>
        /// 0无变化 1升级 2回滚
        /// </summary>
        Custom_QS_Flag,
        /// <summary>
        /// 是否开启模拟
        /// </summary>
        Replace_Resource_Key,
        /// <summary>
        /// 港股第二档为空时toop提示取值配置
        /// </summary>
        HongkongL2_ToolTip,
        /// <summary>
        /// 港股表头列表id 取值
        /// </summary>
        Hide_Grid_Header_ID,
        /// <summary>
        /// 港股表头列表id 自定义
        /// </summary>
        Change_To_Iwencai_Grid_Header_ID,
        /// <summary>
        /// 板块名称非法正则
        /// </summary>
        BlockNameIllegalRegex,
        /// <summary>
        /// 自选股数量控制
        /// </summary>
        MaxWatchListAmount,
        /// <summary>
        /// 分时指数黑名单
        /// </summary>
        IndexBlackList,
        /// <summary>
        /// 中签价格排序
        /// </summary>
        PriceOrder,
        /// <summary>
        /// BTS三分钟
        /// </summary>
        Three_Min,
        /// <summary>
        /// 用于区分主版消息来源
        /// </summary>
        Main_Flag,
        /// <summary>
        /// 打开图表时在列表下面的表格中默认显示个股诊断
        /// </summary>
        Enable_Chart_Grid_Stock_Diagnostic,
        /// <summary>
        /// tick类型
        /// </summary>
        Tick,
        /// <summary>
        /// 引可现金账户cbas数据格式标记
        /// </summary>
        Bratenor_Data_Mark,
        /// <summary>
        /// 通知中心
        /// </summary>
        Notification_Center,
        QUOTE_CHIP,
        DIAGNOSTIC,
        TICK,
        NineTurn,
        InnerTrade,
        TradeFunction,
        UsaQuestionnaire,
        Functions_EnableAutoReloginWhenAgreementClosed,
        Functions_EnableForceReloginWhenPortExpired,
        Functions_EnableChangeMarket,
        Functions_EnableHasHK,
        Functions_EnableHasExchangeB,
        Functions_EnableHasSZRiseBoard,
        Functions_EnableHasOptionRiseBoard,
        Functions_EnableHKNewStockFilter,
        Functions_EnableHasShortCutSetting,
        Functions_EnableHasShowInfoinViewRange,
        Functions_EnableTradeNewShareChangePwd,
        Functions_EnableShowCandleAdvanceDetail,
        Functions_EnableShowBritezaFzrAdvanceDetail,
        Functions_EnableShowCandleTraceRing,
        Functions_DefaultIsKlineChartOpenChipAreaMap,
        Functions_EnableShowWorldMarket,
        Functions_EnableCustomPeriodNumber,
        Functions_EnableTradeMemoryPassword,
        Functions_EnableShowPermissionCenter,
        Functions_EnableExceClearData,
        Functions_EnableShowLegacyHongkongWeiwantuoEntranceInNewStockPage,
        Functions_EnableShowSmallOrderRush,
        Functions_EnableDownMinChartAPI,
        Functions_EnableShowDefaultFilter,
        Functions_EnableSwitchQuickMarket,
        Functions_EnableForcedReverseWeightCalculation,
        Functions_EnableOptionWarning,
        Functions_EnableTradePriceCanDrag,
        Functions_EnableShowOptionColumns,
        Functions_EnableShowFastOperateBarButtonPopup,
        Functions_EnableHotSearchList,
        Functions_EnableEHeart,
        Functions_EnableMarketValueSortable,
        Functions_EnableZhibuilv,
        Functions_EnableShowNews,
        Functions_EnableShowFundOverNews,
        Functions_EnableShowDpyBox,
        Functions_EnableShowAD,
        Functions_EnableShowTaoCanSelect,
        Functions_EnableShowListViewSecoundColumn,
        Functions_EnableStatesbarLabel2,
        Functions_EnableWhiteTheme,
        Functions_EnableAutoPlayVideoAD,
        Functions_EnableStockCaculatorJS,
        Functions_EnableLocalETF,
        Functions_EnableFutureTime,
        Functions_EnableUseIndexInfoTrendPopupWindows,
        Functions_EnableTradePopupNews,
        Functions_EnableL2IDAndMACStaticticWriteFile,
        Functions_EnableBuySellSeven,
        Functions_EnableStatesbarLabel6,
        Functions_EnableShowCryptoCurrency,
        Functions_EnableShowNotabEmailEntrance,
        Functions_EnableUseObfuscatedMacAddress,
        Function_EnableRetryWithoutObfuscatedMacAddress,
        Function_EnableTradeAccountSwitchAccoutType,
        Functions_ReplaceResourcereMap,
        Function_HideGridHeaderList,
        Function_UnsportV3FieldGridHeaderList,
        HasTradeProfit,
        SmsVerificationReSendEnabled,
        OnlyIwencaiGarage,
        Cancel_SupportModifyGuiRefreshInterval,
        NormeVikZixun,
        Enable_Danmaku_Button,
        Warning_DrawLine,
        FuturesSmallWindowAssistant,
        EnableMCP,
        Mark_Cloud_Storage,
        PC_StickNoteSync,
        Trade,
        AllVersionDowngradeNotice,
        PreloadXiadan,
        TradePointMenu,
        HISTORY_BLACK_LIST,
        HKModifyTradeMark,
        DrawLineShare,
        SetDrawLinesIndependentSwitch,
        SpecialData表示客户是否显示反馈,
        RECEARCHREPORT,
        ModeDu,
        HK_TIP,
        Level2OneByTen,
        LofData,
        策略系统股票池_研报,
        研报,
        StockFilter_Button,
        TradeOut,
        TradeInside,
        BidAskBoard_GetInfo,
        OpenCountryFuture,
        MT50RelationBuyAndSale,
        InnerTradeEntryVisible,
        InnerTradeSwitch,
        OpenCode,
        TradeHistorySuggestB,
        GuestUserLimitedFunction,
        YES_BRITEZA_IN_QUOTE,
        YES_BTS,
        ShiJiaWeiTuoOutside,
        keybordelf,
        ShareSelfStock,
        new_three_brand,
        share_stock_block,
        SHOW_L2_QUEUE_LOGIN_OR_ENTRUSTED_BUBBLE,
        IGNORE_TRADE_LOGIN_STATUS_ON_QUEUE_DETAIL,
        RT_OSAuthenticationWidget,
        RT_TradeButtonQueuWaiting,
        EASTMONEYHELPERBAR,
        QuoteSymbolLatestPrice,
        IsShowCurrentPriceWhenZoom,
        RelativelyRealtimeRangeQuotation,
        AfterHoursTrading,
        Option25,
        BigTransactionAnalysis,
        RecentlyBrowsed,
        tick_pack_indicator,
        TickPage,
        jbzl,
        fn_full_market_big_change,
        showcurrentandfuturesIndexesandposition,
        Can_Create_MultiPeriod,
        RegionTrend,
        CanReset,
        InsertedPositionVolume,
        tsghestockpot,
        ShowHSZAndXTSign,
        期货期权,
        request_position,
        Mean_line,
        Show_rise_type,
        RiseFallTrendColor,
        TASCode,
        客户定制,
        FutureIndicatorConfig,
        FuncRightFloatInfo,
        IsShowRiseType,
        QuamevikSinglePlace,
        duokeHotkey,
        Weldalio_Show_Main_Chart,
        user_guest,
        IndicatorShowAveHjUseGeren,
        IsQuamevikTradeUser,
        QuamevikTrading,
        WarnLine,
        EnablePriceWarn,
        enable_self_stock_import,
        enable_self_stock_import_shortcut,
        TechnicalIndicators,
        Chart,
        FutureOrderAssistant,
        Functions89,
        NewOrder_ShowDeclareOptionCodeInList,
        DelayTagShow,
        DelayTagWeb,
        IndicatorCompareRadio,
        KycChooseWidgetLocalLogic,
        BuySaleCanBeSelected,
        双数刷新,
        NewBidAskBoardVeldaFenEntry,
        QuotationInnerTradeShowHide,
        FSNXGY,
        OnOff_real_time_delay_list,
        EnableStatusBarADS,
        GuestMode,
        IsDisplayMainForce,
        frozen_screen,
        SubscribeIndicatorWithoutIcon,
        GetL2,
        GuestMessage,
        SELFSYNC_ONWITHLOGOUT,
        IWENCAI_STRATEGY_LOCALSYNC,
        GuestRestraint,
        KEY_5,
        GJK_RECOMMEND_BLOCK,
        XIADAN_PANZI,
        KForecastWidget,
        多显示证券名称,
        Index_License_Signal_Border,
        // The chart group's futures position and resting-order lines (its special-config switch).
        FuturePositionAndRestInfo_show,
        // The candle chart group's list of indicator keys that get no button (its special-config set).
        Indicators,
        // The KYC investment-image editor's demo switch (set: no greeting line).
        WEB_APP_DEMO_SWITCH
    }
}
