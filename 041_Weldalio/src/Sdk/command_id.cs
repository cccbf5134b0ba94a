namespace Weldalio.Sdk
{
    /// <summary>
    /// Command ids for menu and page navigation.
    /// </summary>
    public enum command_id
    {
        /// <summary>
        /// Entries starting with web_ open web pages; list_id, board_id and page_ entries select
        /// quote lists and pages.
        /// </summary>
        web_top_news = 0,
        web_company_news = 1,
        web_24_hours = 2,
        web_jiepan_list = 3,
        web_new_stock_helper = 4,
        web_global_news = 5,
        panmian_analyze = 6,
        stock_infomation = 7,
        stock_analyze = 8,
        lgt_function = 9,
        stock_diary = 10,
        trade_function = 11,
        web_helper = 12,
        stock_forum = 13,
        about_box = 14,
        show_about_box = 15,
        show_notifycenter = 16,
        system_setting = 17,
        web_feedback = 18,
        stock_watch_assist = 19,
        small_market_list_id = 20,
        gem_board_id = 21,
        risk_warning_board_id = 22,
        hsindex_list_id = 23,
        page_id = 24,
        usha_list_id = 25,
        usza_list_id = 26,
        hsa_list_id = 27,
        hs_index_future = 28,
        hs_jalsavan_fund = 29,
        store_page = 30,
        important_index_page_sh = 31,
        important_index_page_hk = 32,
        all_hk_stock_page = 33,
        hk_stocks_through_page = 34,
        hk_info = 35,
        famous_usa_stock = 36,
        all_usa_stock = 37,
        compare_sh_hk = 38,
        sh_stocks_through_page = 39,
        index_futures = 40,
        // The title bar's answers to the application command (059 TitleBarWidget.HandleCommandRespond).
        CheckUpdate = 41,
        ShowAbout = 42,
        TelnoRex = 43,
        LogQuery = 44,
        TopiclyNews = 45,
        ServerQuery = 46,
        // The context's commands send these (059 SupportCommand, SystemSettingCommand, FunctionCommand): the
        // title bar's about box, its settings window (what LogQuery opens) and its notification centre.
        cmd_about = ShowAbout,
        cmd_settings = LogQuery,
        cmd_msg_review = ServerQuery,
    }
}
