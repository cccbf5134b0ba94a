namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Members have no explicit values, so each equals its position, from no_func at 0 to
    /// option_exercise_price at 40, as the trailing comments record.
    /// </summary>
    public enum weldalio_function
    {
        /// <summary>
        /// Being 0, no_func is also the default value of an unset field.
        /// </summary>
        no_func,//默认0功能
        add_chart_title_expand_func,//添加股票图标签控件伸缩功能1
        add_security_grid_head_setting_func,//添加参考色表头设置铵钮2
        add_chart_title_code_type,//添加图标签控件更改代码类型3
        hide_chart_title_code_type,//隐藏图标签控件更改代码类型4
        show_chart_title_code_type,//显示图标签控件更改代码类型5      
        releted_page_double_click_setting_func,//关联页面打开功能按键的右击设置功能6
        unactive_unsell_func,//按TAB键，暂不激活码表的SELL功能7
        datagrid_first_unsell_func,//联动时，第一张图激活内, 不增加SELL8
        datagrid_first_focus_func, //联动时第一弓单元格激活暂不获取焦点9
        datagrid_BlockSame_func,//增加屏蔽相同板块，相同行业功能10
        float_horizontal_scrollbar,//增加码表最底层水平滚动条功能11
        datagrid_second_focus_func,//联动时第二张单元格激活暂不获取焦点 12
        datagrid_clear_data,//清除所有的码表数据（包括快捷键，因为快捷键也要和观察著联动）13
        re_update_trend_and_ma,//缩小放大时，重新调整容器大小时，重绘MA和趋势线14
        foreign_auto_add_list_head,//将国外机会加入到“自已关注许表”里 15
        futures_stock_link,//股票和期货的联动16
        CastIndexStock,//左击指数干涉17
        strategy_stock_mode,//策略选股模式，冻结码表18
        MiancontractorKind,//期货合约种类化19
        MiancontractorList,//期货合约分离功能化20
        second_futures_stock_link,//观察员孪生小窗期货联动21
        add_multi_trend_contros,//增加标签右击多角图控件分时图功能22
        releted_page_unlinkage,//关闭多窗口码表穿行页面键解除联动的23
        set_in_quotion_page,// 行情窗口管理功能24
        Industry_in_quotion_page,//行情窗口泡泡图显示行业板块首页功能25
        // 添加分析设置的点击右键的从内部获取顶层窗口，以避免当启动分析设置界处于惰性下
        GetTopperParent,//26
        ShowMiniTrend,//界面内触发分时图右击显示微度分时图，享受多窗口待遇27
        futures_mutiples_page,//期货多页字段设置28
        futures_main,//增加60日震幅异动预警功能29
        block_custom_sorting,//增加板块自定义列表功能30
        market_custom_sorting,//市场指数自定义列表功能31
        uk_market,//行情功能32
        new_three_self,//33 新三版自选功能
        option_second,//34 期权孪生表分离
        new_three_new,//新三板分离 35
        new_three_add,//新增功 36
        quamevik_for_option,//手续费功能-期货 37
        call_option,//看涨期权38
        put_option,//看跌期权39
        option_exercise_price,//行权价40
        /// <summary>
        /// Members without numbered comments continue the count, with FuturesSelfStock at 41. Add
        /// new switches only at the end, because inserting one above shifts every later value.
        /// </summary>
        FuturesSelfStock,
        StockSelfStock,
        BothSelfStock,
        AddStockRecommendClock,
        DataFromGarvitiaExe,
        ShowWaterEffect,
        CellAddSecurity,
        LocalStrategyStockMode,
        /// <summary>
        /// 压缩行高，用于缩放行高的
        /// </summary>
        CompressRowHeight,
        /// <summary>
        ///用于判断是否支持排序设置，因为期权不支持排序设置
        /// </summary>
        SupportSortSettting,
        NotifyBeginEdit,
        NotifyEndEdit,
        ReSelectSecurity,
        // The functions the B2B shell's pages (076 FuturesPage, HkPage, OptionPage) give their lists.
        dr_mouse_click_by_cx,
        HK_USA_future_double_click,
        ClearStatusWithLeaveblock,
        // The functions 076's HKWoLunPage gives its warrant grid.
        grid,
        security_list,
        future_header_click_by_cx,
        FilterByHotContractIds,
        AddFunctionLongShortDisplay,
        HideLocaledbox,
        Setblinkabled,
        dr_future_main_contract,
        Quote,
        SecurityGrid,
        F0_EH2_FUNC_DEFINE_F_I_0,
        F1_EH2_FUNC_DEFINE_F_I_0,
        F10_EH2_FUNC_DEFINE_F_I_0,
        F15_EH2_FUNC_DEFINE_F_I_0,
        F16_EH2_FUNC_DEFINE_F_I_0,
        F17_EH2_FUNC_DEFINE_F_I_0,
        // The functions the modules' pools and lists give their grids (031, 049, 111).
        F10,
        open,
        HF_AchievementProfitUpList,
        FAVOURITE_CHECKBOX,
        F10_zuixin_jiaoyi,
        HF_AchievementProfitInfo,
        hot_keys,
        ADD_DEL_FROM_NEW_BLOCK,
        // Named by the chart group and HistorySuperTraderPage.
        Nothing,
        chart_no_legend,
        chart_period_1_day,
        exit_left_line,
        exit_left_line_vertical,
        price_ratio,
        trend,
        trend_for_trade,
        // The trade trend pack's function (TradeTrendAndMaPack.weldalio_func).
        株时间设置,
        // The chart grid's trend group in the quotation page and in the waterfall view (ChartGridWidget).
        quotes,
        waterfall,
        // The results pool's grid function (108 AchievementExpectedIncreaselPoolWidget).
        Level1,
        // The multi-period page's trend charts (MutilPeirodStock).
        multi_trend_chart,
        // The foreign exchange and new three board pages' grids (076 ForeignExchangePage, NewThreeBoardPage).
        index_quote,
        foreign_exchange_quote,
        rmb_main,
        InMultiplePage1,
        DoubleClick,
        USTDDoubleClick,
        DeleteCode,
        // The quotation sub-pages' grids and tabs (076 BlockSubPage, GlobalIndexSubPage, ChinaIndexSubPage, BeiJingASubPage,
        // releted_page, AiSimilarityPage, the A-share pages, NewAwkwardnessVoteGridWidget's columns).
        self_select,
        trivial,
        depth_hot,
        Security_Grid,
        Security_Grid_SpecialCell,
        BELONGS_QUOTATION,
        index_stock_list,
        basic_info,
        edit_block,
        overlap_security,
        relate_quote,
        SingleStockRelatedProducts,
        StockRelation,
        mini_stock_gale,
        命名,
        代码,
        涨跌幅,
        // The security grid's functions (108 SecurityGridWidget).
        MainPlate, MoneyFlow, OverBoundsForce, SecuritiesScreening, SelfstockPage, WELDALIO_FUNCTION_GET_SPECIAL_QUANTIZATION,
        _market_heat_index, business_type_rise_ratio, call_put_option, mainfollow, mm_stk_intro, optimal, option_exe_price,
        ranged_quote, stock_rate, toplist_beb, total_member_ranking, wind_curve, first_overview,
        // The limit-up grid's switches (108 ChangeGridWidget).
        super_pen, key_elf, flexible_operator,
        // The US home page's block lists (076 UsaHomePage).
        Name, last_deal,
        // The hot block page's grids (076 hot_block_page).
        快捷键1, 快捷键8, 快捷键11, 快捷键13_期股联动, 快捷键01_置顶选中项,
        // 032's quote bar's pop-up trend chart.
        quote_bar_trend,
        // The B2B global market page's grids (032 GlobalMarketPage).
        weldalio_arbitrage_settle_price, weldalio_all,
        // Voyager's status bar's system status board (108 NewStatusBarWidget).
        static_widget_market_selection,
        // 076's favourites page's ranking grids: the grid head's key-code function, then the ranking itself.
        KeyCode, Ranking,
        // The B2B Shanghai gold exchange page's quote list (032 ShangHaiGoldPage).
        bonds_market,
        // The B2B trade panels' grids (032 IntradeBaseGridMTPlugin: the trade function; the position and deal grids).
        h_trade, guill,
        // The B2B can-repeal grid's function (032 IntradeCanRepealGridMTPlugin: a double-click cancels).
        trade_repeal,
        // The B2B held-stock panel's grid (034 HoldStockWidget: the trade function).
        trade,
        // The local strategy picks' grid (108 LocalStrategyGridWidget).
        Firm, Article, Command,
    }
}
