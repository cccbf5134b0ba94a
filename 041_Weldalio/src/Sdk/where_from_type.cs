namespace Weldalio.Sdk
{
    /// <summary>
    /// Records where a navigation came from so the target can act differently for each source.
    /// </summary>
    public enum where_from_type
    {
        /// <summary>
        /// none means the source was not specified.
        /// </summary>
        none = 0,
        /// <summary>108's self-stock recommendation widget's name for an unspecified source.</summary>
        UnKnown = none,
        is_from_keyboard = 1,
        is_from_blockSameCol = 2,
        is_from_list = 3,
        is_from_transaction_history = 4,
        is_from_releted_page = 5,
        is_from_title_bar_click = 6,
        is_from_status_bar_click = 7,
        is_form_F3_F4 = 8,
        is_quotation_no_handled = 9,
        is_list_Clear = 10,
        is_from_multiStock = 11,
        is_fraom_page = 12,
        is_from_belongs = 13,
        is_from_futures_outer_trade = 14,
        is_from_forward_looking = 15,
        is_from_limitup_gene = 16,
        is_from_hotpage_search = 17,
        is_from_history_trend = 18,
        is_from_web = 19,
        IsFromStockSelfCode = 20,
        is_from_intelligence = 21,
        IsFromBothSelfCode = 22,
        IsFromFuturesWatchList = 23,
        IsFromMultiStock = 24,
        IsFromKeyBoardF10 = 25,
        CandleBlockConceptIndex = 26,
        // The sources the newer callers name (WhereFromType).
        hx_cef = 27,
        switch_block_cef = 28,
        SecurityPaintGrid = 29,
        ReplaceForMutiples = 30,
        ReplaceForMutiplesQuo = 31,
        OptionBuyPage = 32,
        OnMouseClick = 33,
        OPTION_QUOTE_META = 34,
        MyFavourite = 35,
        MyFavouriteNew = 36,
        MyFavouriteCurrent = 37,
        ModuleManager = 38,
        KeyboardElf = 39,
        GridPage = 40,
        FromSNF = 41,
        FromMyStock = 42,
        FromMyPositions = 43,
        FromMyConcern = 44,
        FromMOREDATA = 45,
        FromLocal = 46,
        CyeRankingView = 47,
        // A block opened from the keyboard elf's list (076 FuturesPage).
        keyboardelf_OpenBlock = 48,
        // The quote tables' sources: the info page after a double-click, the quick index, the grid collection
        // (108 TableBussinessFunction, GoToQuotationPageStrategy, TableStaticFunction).
        quotation_info = 49,
        quotation_from_quick_index = 50,
        GRID_COLLECTION = 51,
        // Opened from the keyboard elf (041 DrawLineShareHelper, 108 chart_group_Widget, 059, 111).
        keyboard_elf = 52,
        // Opened from the forward-looking news calendar (108 InfoRecord).
        fin_news = 53,
        // The order-detail tools' jump to a security's quote page (108 weituotools).
        auto_chect_turnover_rate_for_security = 73,
        // The chart group's cross line found no candle under the mouse.
        kline_area_cross_not_find = 54,
        // Opened from another page's list (036's news calendar).
        other_page = 55,
        // A security picked in a table header's search box (108 SecuritySearch).
        gs = 56,
        // A page opened through the context's page command, and a jump from the title bar's stock detail
        // (059 PageCommand, TitleBarWidget).
        other = 57,
        product_adapter = 58,
        // A block picked in the security's belongs list (108 SecurityBelongsWidget).
        SAB = 59,
        // The security grid's sources of a jump (108 SecurityGridWidget).
        enter = 60,
        from_menu_chart = 61,
        price_volume_distribution = 62,
        security_block = 63,
        whole_market = 64,
        // The quotation page's sources: its next/previous security, the AI data models, the industry quadrant list, a
        // page switch, the keyboard elf's navigation, a navigation button, the block module, the chart's top-left tag
        // (076 QuotationPage).
        QuotationNextPage = 65,
        AIDataModelManager = 66,
        IndustryQuadrantListToQuotation = 67,
        ChangeCurrentPage = 68,
        KeyboardElfNavigation = 69,
        NavigationButtonClick = 70,
        BlockModule = 71,
        Chart_TL = 72,
        // A limit-up day picked in 103's limit-up gene list, opening its candle.
        link_to = 74,
        // A security opened from 101's limit-up grid.
        limit_up_gird = 75,
        // 094's keyboard elf: a shortcut code (03, 04 and the like) and a security searched for (the next
        // free numbers); its default source is none, and its own source is keyboard_elf.
        快捷操作 = 76,
        搜索 = 77,
        // A security opened from 032's quote bar.
        table_view = 78,
        // 070's test tools casting a security they searched for to the quotation page.
        Smart = 79,
        TransactionDetails_Page = 80,
        // 048's security list: its own cast of a row picked by key, and the sources it tests (the recent-visit bar, the
        // K-line, the self-selected list).
        respond_keyboard = 81,
        recent_visit_bar = 82,
        kkline = 83,
        self_select = 84,
        // 002's mini chart group's double click that opens the quotation page.
        f_k_m_o_t_c_cx = 85,
        // The bottom index bar's cast of its index to the quotation page (108 NewQuoteBar): a source that shows no
        // security list.
        NonSecurityWidget = 86,
        // 059's trade client handler: the order window asking the quote side to show a code.
        gaojiquan = 87,
        // 076's favourites page: a strategy block opened from another market page.
        other_dapan = 88,
        // 108's limit-up ladder (EvenPlateLadderGridWidget): its cast of the picked security to the quotation page, and
        // its go-to-information.
        where_from_type_even_plate_ladder_grid = 89,
        where_from_type_stock_information = 90,
        // 076's full-screen presentation: a security its keyboard elf casts to the chart page.
        chart = 91,
        默认 = none,
        键盘精灵 = keyboard_elf,
        // The old names of held sources (058's trade-history lists).
        list = is_from_list,
        big_transaction_history = is_from_transaction_history,
    }
}
