/*
 * Names the client's function switches and configuration entries in one enum. Most members are
 * Enable_ or Disable_ toggles, while later ones are named for other settings, such as a regex, an
 * amount or a blacklist. No member has an explicit value, so each takes its position:
 * Enable_Stock_Warn_WeChat_Bind is 0, Enable_Cloud_Warn is 1, and so on.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Because all values are implicit, inserting or removing a member changes the number of every
    /// member after it; add new members at the end wherever a numeric value is stored or compared.
    /// </summary>
    public enum Functions
    {
        /// <summary>
        /// Value 0 is also the default of any unset Functions variable or field, so an
        /// uninitialised value reads as this switch.
        /// </summary>
        Enable_Stock_Warn_WeChat_Bind,
        Enable_Cloud_Warn,
        Enable_Local_Strategy_Block_Auto_ReFresh,
        Enable_Elf_Show_Hot_Stock,
        Turn_On_Limit_Analysis_As_Default,
        Enable_QuotationPage_YanBao,
        Enable_SelfBlock_Show_Import_Button,
        Enable_WatchlistPage_Show_SyncBtn,
        Enable_Auto_WatchList_Import,
        Enable_KycImageLabel_LocalCache,
        Enable_Python,
        Enable_Custom_Head_Setting,
        Enable_Stock_Share,
        Enable_MiniApp_Feed_Back,
        Enable_MiniApp_IWenCai,
        Enable_USA_Stock_Tag,
        Disable_Guest_Create_New_Block,
        Enable_Super_Bid_Ask_Menu,
        Enable_Discovery_Create_B2B_Web_Brower,
        Disable_Guest_Use_Jalsavan_Candle_Target,
        Disable_Guest_Use_Level2_Super_Data,
        Enable_Use_Jiu_Zhuan_Menu,
        Enable_Create_B2C_Trader_Instance_Commands,
        Disable_Send_Weldalio_Bratenor_Action,
        Enable_Self_Stock_Recommend,
        Enable_Self_Stock_Recommend_Tips_Content,
        Enable_Green_Tunnel,
        Enable_Limitup_Gene_Feedback_Visible,
        Enable_Big_Trade_Anlysis_Shared,
        Disable_Use_Jiu_Zhuan_Select_Securities,
        Enable_Discovery_YiQing_Item,
        Enable_Network_Show_V3_Info,
        Enable_FlashNews,
        Enable_Delay_Label,
        Enable_Delay_Label_MouseDown,
        Enable_GDR_WidthHs,
        Enable_Rise_Percentage_Show,
        Enable_Hongkong_Disclaimer_Show,
        LoadLevel2OneByTen,
        Disable_Notify_Center_Link_Block_Show,
        Enable_Inner_VeldaFen,
        Enable_FreeTry_Level2_Super_Data,
        Enable_User_Exchange_Group,
        Enable_System_Python,
        Enable_Show_OptionCode,
        Disable_Guest_Show_HongKong_TradingHistory,
        Enable_Show_Special_NewThreeBoard_Financial,
        Enable_Filter_Stock_Block,
        Enable_Local_Strategy_Block,
        EnableFeedBackVisible,
        Enable_Notification_Recommend_Tab,
        Disable_Rank_Login_Tips,
        Enable_Candle_BTS_Show,
        Disable_Show_Chips_Function,
        Enable_Drawline_Share_Function,
        EnableLgtFunction,
        EnableLiveShowFunction,
        EnableMyPostionFunction,
        EnableTradeFunction,
        Disable_File_Cloud_Deal_Pool,
        Enable_Start_Sync_Self_Stock_Timer,
        Enable_Start_Sync_Ini_File_Timer,
        Disable_USA_Operation_Switch_Open,
        Enable_Self_Block_Change_Percentage,
        EnableNewUpdate,
        EnableDownShift,
        Custom_QS_Flag,
        Replace_Resource_Key,
        HongkongL2_ToolTip,
        Hide_Grid_Header_ID,
        Change_To_Iwencai_Grid_Header_ID,
        /// <summary>
        /// From here to Bratenor_Data_Mark the names drop the Enable_/Disable_ form; several name a
        /// value, such as a regex, an amount, a list or an order, rather than an on/off switch.
        /// </summary>
        BlockNameIllegalRegex,
        MaxWatchListAmount,
        IndexBlackList,
        PriceOrder,
        Three_Min,
        Main_Flag,
        Enable_Chart_Grid_Stock_Diagnostic,
        Tick,
        Bratenor_Data_Mark,

        /// <summary>
        /// 站内信中心模块开关。
        /// • 为 True 时：程序启动后会生成 Notification_Center.ini 文件，
        ///   系统定时（默认 10 分钟）调用 API 统计未读消息数，
        ///   并在用户点击铃铛时弹出站内消息中心窗体（目前仅在主页挂载）。
        /// • 为 False 时：铃铛图标不显示，既不会打开窗体，也不会调用 API。
        /// • ⚠️ 注意：该功能暂不支持热更新，修改后需重启客户端生效。
        /// • 数值来源于 bit_value 配置表。
        /// </summary>
        Notification_Center,

        /// <summary>
        /// The helper bar switch that BlockStrategyBarContainer reads.
        /// </summary>
        EASTMONEYHELPERBAR,

        /// <summary>
        /// The wencai result view's auto-refresh and local-sync switches (the Sdk's names).
        /// </summary>
        SELFSYNC_ONWITHLOGOUT,
        /// <summary>
        /// As the last member it holds the highest value; a member appended after it takes the next
        /// number without shifting any existing one.
        /// </summary>
        IWENCAI_STRATEGY_LOCALSYNC
    }
}
