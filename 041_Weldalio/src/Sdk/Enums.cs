namespace Weldalio.Sdk
{
    public enum AddStockDirectionType
    {
        Top,
        Bottom,
        // The tables' names: new favourites at the top (Up) or after the older ones (Oldest).
        Up = Top,
        Oldest = Bottom,
        // The favourites grid's name for adding new favourites at the head of the list.
        Left = Top,
    }

    public enum AppAccessType
    {
        NoPermission,
        UsedOutTimes,
        IsAccessable,
        IsExpired,
        Default,
    }

    internal enum AutoUpgradeType
    {
        Normal,
        AutoDownload,
    }

    public enum BlockListChangedAction
    {
        Add,
        Remove,
        Modify,
        Sort,
        Update,
        // The block column's names: a block's stocks changed, its name changed, the block deleted.
        BA_BlockStockModified = Modify,
        BA_BlockNameModified = Update,
        BA_BlockDeleted = Remove,
    }

    public enum BlockMenuType
    {
        Region,
        Industry,
        Idea,
        Index,
    }

    /// <summary>
    /// Several names share a value: L2HKP1 equals SelfStockAtRight (2) and L2HKP2 equals
    /// BottomIndexesBar (3). So a switch cannot have both names as cases, and ToString may print
    /// either name.
    /// </summary>
    public enum BriefBoardType
    {
        Normal = 0,
        Financial = 1,
        SelfStockAtRight = 2,
        BottomIndexesBar = 3,
        NormalAtRight = 4,
        L2HKP1 = 2,
        L2HKP2 = 3,
        UnlistedStock = 5,
        NewBoradType = 6,
        KZZRightBoard = 7,
        // 076's level-2 Hong Kong page's boards.
        KeyboardToHongkongJJL2 = 8,
        // 090's brief: the offline mode whose labels take the normal grid (brief_board_mode_type.offline8).
        offline8 = 9,
        // 079's bid/ask board: its two inner boards (brief_board_mode_type.bid_ask_board/bidask_board).
        bid_ask_board = 10,
        bidask_board = 11,
        // Battlefield's bid/ask board names its inner boards' kind so (079's name for the same boards).
        BidAskBoard = bid_ask_board,
        // 089's new bid/ask board's name for the same inner boards.
        BidBoard = bid_ask_board,
        // 108's new bid/ask board widget's name for the same inner boards.
        BidAskWidget = bid_ask_board,
    }

    public enum BsHistoryRepairSource
    {
        Manual,
        Weekly,
    }

    public enum BsHistoryRepairStage
    {
        WaitingReply,
        WaitingTimeout,
        WaitingTimeoutPartial,
        // 063's repair menu's names for the same stages.
        Waiting = WaitingReply,
        Timeout = WaitingTimeout,
        TimeoutPartial = WaitingTimeoutPartial,
    }

    /// <summary>
    /// 108's new bid/ask board widget's page and show record ids: the ids 089's board sends for the same records
    /// (its quote-detail click and its stock switch show).
    /// </summary>
    public enum UiPage
    {
        QuoteDetail = 24883,
    }

    public enum UiShow
    {
        QuoteStockSwitch = 25175,
    }

    public enum BratenorBurying
    {
        action,
        status,
        show,
        // No burying type (sent as an empty type), then the names other callers give the action.
        None = 3,
        Click = action,
        DoingNow = action,
        // The header menus' name for the plain action of a click.
        Default = action,
        // The chart group's names for the action of a click, and for no type.
        Yes = action,
        Chart = action,
        Active = action,
        Actively = action,
        Automatic = action,
        Common = action,
        CID_COM_BURYING_CLICK = action,
        UnKnown = None,
        Unknown = None,
        none = None,
        button = action,
        // The stock warn's name for the click on a system icon (the action of a click).
        ClickSystemDefinedIcon = action,
        // 063's K-line type menu's name for the choice of a drawing (the action of a click).
        Wan = action,
        // The chart grid's names for the plain action of a menu choice.
        SYSMENU = action,
        Normal = action,
        // The user centre's name for the click on one of its elements (the action of a click).
        ElementClick = action,
        // FuturePro's express news sends it when the widget is shown (a show record).
        FuturePro_ExpressNews = show,
        // The ranking integration's name for the plain action of its tab and shortcut (076 RankingIntegration).
        PARAM_HANDS_OUT = action,
        // The security grid's names: the plain action of a click, and no type.
        CLG79 = action,
        yes = action,
        Empty = None,
        // The block column's names: an action inside a page, and no type.
        InPage = action,
        未知 = None,
        // The discovery's name for the plain action of a click.
        Widget = action,
        // 108's futures detail filter's name for opening its window (a show record).
        Visit = show,
        // 108's futures trade history's record of its tool leaving the view.
        UnExpose = 4,
        // The candle chart group's names: NONE is None; Args, an indicator pane opened by its arguments.
        NONE = None,
        Args = 5,
        // The A/H panel's name for the action of a click or hover on its button.
        Button = action,
        // The index page's record of a click on its right-hand tabs (076 ChinaIndexSubPage).
        BiaochengMaiDain = action,
        // The level-2 bottom tabs' record of a click on their buttons (076 Level2RightBottomWidget).
        ClickButton = action,
        // 049's strategy recommendation's record of a click with no burying kind.
        IID_None = None,
        // 049's i-wencai picker's name for the action of a click.
        BratenorBuryingAutomatic = action,
        // 032's quote bar's record of a click on its bar (the action of a click).
        Burying = action,
        // 046's block manager's record of a click on its new, add and import buttons (the action of a click).
        CarryOut = action,
        // 079's bid/ask board's records of a click on its menu, its lists and its amount switch (the action of a click).
        Feature = action,
        java = action,
        // 063's indicator manager's record of an indicator added to a list, sent with no device and no input: no burying kind.
        Off = None,
        // 063's indicator lists' record of a click on a tab or an install button (the action of a click).
        Manual = action,
        // 063's market big-trade push menu item's record of its click (the action of a click).
        CLicked = action,
        // Battlefield's bid/ask board's records of a click on its detail button and its right-click menu items (the action of a click).
        Buried = action,
        ElementID = action,
        // 070's super-funds windows' records of a click on their distribution, reset, time-filter and share buttons (the action of a click).
        CashFlowButton = action,
        onlyEventTrack = action,
        Statistics = action,
        Control = action,
        F1 = action,
        // 108's transaction details' record of its detail or revert tab shown (a show record).
        page = show,
        // 108's header tags' hover over a tag (an action record).
        NeedBurying = action,
        // Voyager's status bar's clicks (an action record).
        Event = action,
        // The message center's groups' name for the action of a click on their labels.
        ToHere = action,
        // 108's limit-up ladder's menu clicks and key commands (an action record).
        Total = action,
        // 108's entrust-detail widget's click that opens an order's trace window over the page (an action record).
        NavigationNoChange = action,
        // 108's self-stock recommendation widget's records (an action record).
        Interface = action,
        // The KYC investment-image editor's record of an explicit edit (an action record).
        Explicit = action,
        // 076's multi-stock bar's record of its period, return and layout clicks (an action record).
        ConventionalIntensive = action,
        // 076's right-bottom widget's name for no type.
        无 = None,
        // 108's new bid/ask board widget's records: its level hover and its quote-detail click (an action
        // record, as 089's board sends them), its amount switch (none, as 089's board sends it).
        Hover = action,
        HomeSiteLess = action,
        CK1 = None,
    }

    public enum BratenorInputDevice
    {
        mouse,
        keyborad,
        touch_pad,
        none,
        // The same devices under the names other callers use.
        Mouse = mouse,
        Keyboard = keyborad,
        keyboard = keyborad,
        None = none,
        // The chart handlers' name for a mouse click (038's enum names the same device MouseBtnL).
        MouseClick = mouse,
        button = mouse,
        Button = mouse,
        // A device the caller does not know (the trade-detail cache's 'Unknown').
        Unknown = none,
        Others = none,
        // The chart group's names: a mouse click, no device, keyboard or mouse.
        Click = mouse,
        IT_Click = mouse,
        left_click = mouse,
        LeftMouseBtn = mouse,
        BTN = mouse,
        CID_COM_INPUT = mouse,
        Nonsense = none,
        UnKnown = none,
        KeyboardMouse = 4,
        // The message center's groups' name for a click on one of their labels: the mouse.
        Controller = mouse,
        mouse_or_keyboard = KeyboardMouse,
        // The chart grid's names for its right-click (system) menu and its tab clicks: the mouse.
        SYSMENU = mouse,
        Input = mouse,
        // The indicator manager's name for a device it does not name (as Others).
        Other = none,
        OtherInput = none,
        NoneDevice = none,
        // The user centre's name for its buttons: the mouse.
        ClickButton = mouse,
        // The title bar's device for actions the program starts itself.
        CONSOLE = 5,
        // The candle chart group's names: NONE is none; System, the program itself (an indicator pane it opens).
        NONE = none,
        System = 6,
        // The ranking integration's names for the mouse and the keyboard (076 RankingIntegration).
        COMPUTER_MOUSE = mouse,
        COMPUTER_KEYBOARD = keyborad,
        // Voyager's main widget's name for the keyboard (its page shortcuts).
        KeyboardKey = keyborad,
        // The star-sky canvas's name for a device it does not name (as Others).
        other = none,
        // The block column's name for no device.
        未知 = none,
        // The discovery's names for a click on its buttons (the mouse).
        Default = mouse,
        Point = mouse,
        // 058's trade-history list's name for a device it does not name.
        unknown = none,
        // The strategy board's names (049 StrategyRecommendPanle): a mouse click.
        IID_Mouse = mouse,
        // 049's i-wencai picker's name for a left-button click (the mouse).
        BratenorInputDeviceLeftMouse = mouse,
        // 094's keyboard elf's names for the mouse and the keyboard.
        鼠标 = mouse,
        键盘 = keyborad,
        // 079's bid/ask board's name for the mouse.
        Pointer = mouse,
        // Battlefield's bid/ask board's names for a left and a right mouse click (the mouse).
        LeftClick = mouse,
        MouseR = mouse,
        // 070's super-funds windows' names for the mouse of their share and distribution buttons.
        MousePad = mouse,
        LeftButton = mouse,
        // 108's header tags' hover over a tag (the mouse).
        MouseHover = mouse,
        // 108's new header tags' hover over a tag (the mouse).
        MOUSE = mouse,
        // Voyager's status bar's clicks (the mouse).
        MouseLeftButtonClick = mouse,
        // 063's delegate menu item's device for its level-2 box (the box and its buy button).
        Saccharine = 7,
        // 108's self-stock recommendation widget's clicks and key presses in its rows (the mouse or keyboard).
        MouseBoard = KeyboardMouse,
        // 108's self-stock recommendation widget's records of its web-served state (opened, shut by the operations switch, a pick added).
        Browser = 8,
        // The KYC investment-image editor's name for the touch pad.
        Touch = touch_pad,
        // 076's right-bottom widget's name for no device.
        无 = none,
        // 108's new bid/ask board widget's devices: the keyboard of its level hover, none for its detail click and
        // its amount switch (as 089's board sends them).
        KeyBoard = keyborad,
        UnKown = none,
        K1 = none,
        // 063's history trend's name for the keyboard (the date command that opens it).
        Keybord = keyborad,
    }

    public enum BratenorUserInput
    {
        click,
        d_click,
        c_roll,
        roll,
        roll_right,
        extra,
        hover,
        none,
        up_roll,
        down_roll,
        // The same inputs under the names other callers use.
        None = none,
        DoubleClick = d_click,
        double_click = d_click,
        // The header menus' name for a (left) click.
        LeftClick = click,
        Single = click,
        single = click,
        mouse_left = click,
        // 108's limit-up ladder's stock-warn menu item, a click that opens the warn window.
        ClickClose = click,
        mouse = click,
        button = click,
        Click = click,
        ByClick = click,
        // 063's trade points' popup reports its showing under this name.
        SingleClick = click,
        // 063's my-creation list's name for a click.
        UserClick = click,
        // The chart group's names: a click, no input, a right click.
        Mouse = click,
        Left = click,
        UT_Common = click,
        ToolButtonClick = click,
        ReadMoreDetail = click,
        CID_COM_INPUT_SET = click,
        setting = click,
        Nonsense = none,
        Invalid = none,
        // The title bar's name for no input.
        NONE = none,
        unknown = none,
        Unknown = none,
        未知 = none,
        Right = 10,
        // The chart grid's name for a choice in its right-click (system) menu: a click.
        SYSMENU = click,
        // The indicator manager's name for a click on its own buttons.
        GUI = click,
        // The user centre's names: a left button press is a click; no input.
        LButtonDown = click,
        NoneInput = none,
        // The KYC investment-image editor's name for no input.
        Noninput = none,
        // The ranking integration's names for a tab turned by a click and a shortcut key pressed (076 RankingIntegration: a click).
        SYSTEM_TURN = click,
        // The star-sky canvas's name for an input it does not name (as unknown).
        other = none,
        // The favourites grid's name for an input it does not name (as unknown).
        _UNKNOWN_ = none,
        // 108's futures detail filter's name for the same input.
        Other = other,
        SHORTCUT_BUTTON = click,
        // Voyager's main widget's name for the same shortcut key pressed.
        ShortcutKeys = SHORTCUT_BUTTON,
        // The quotation sub-pages' names (076 BeiJingASubPage, ChinaIndexSubPage): the mouse over a panel, no
        // input, a key pressed.
        SHOW_QUOTEABOUT = hover,
        DO_NOTHING = none,
        KeyDown = SHORTCUT_BUTTON,
        // The security grid's names: a key let go, a button clicked (a click for the button).
        Button_Click = click,
        KeyUp = 11,
        // The candle chart group's name for an action the program takes itself.
        System = 12,
        // The quotation page's names: a hot key pressed, the mouse wheel turned.
        hotkey = SHORTCUT_BUTTON,
        wheel = roll,
        // The discovery's names for a click on its buttons (a click).
        Default = click,
        LeftMouseDown = click,
        // The A/H panel's name for the mouse over its link.
        MouseHover = hover,
        // 058's trade-history list's name for a double click.
        double_press = d_click,
        // 084's rank list: the Return key that opens a security, the wheel that moves the selection (a key pressed, a roll).
        keyboard_return = SHORTCUT_BUTTON,
        mouse_scroll_wheel = roll,
        IID_User = click,
        // 049's i-wencai picker's name for a click.
        BratenorUserInputClick = click,
        // 094's keyboard elf: a result picked with the mouse, a result opened with Return (a click, a key pressed).
        all_rank = click,
        keyboardelf = SHORTCUT_BUTTON,
        // 079's bid/ask board's name for a left click (a click).
        left_click = click,
        // 076's level-2 A-share page's names: the mouse over its word cloud, no roll or right input.
        Hover = hover,
        Hidden = none,
        // Battlefield's bid/ask board's name for a click on its detail button (a click).
        ClickButton = click,
        // 108's finance page's name for a click on its buttons (a click).
        NormalUserInput = click,

        // 070's super-funds window's names for a click on its buttons.
        operate = click,
        MouseLeft = click,
        // 108's header tags' hover over a tag (a hover).
        HoverTab = hover,
        // 108's new header tags' hover over a tag or the header (a hover, as the older header's).
        MouseOperation = hover,
        // Voyager's status bar's clicks (a click).
        MouseLeftButtonDown = click,
        // 108's self-stock recommendation widget's double click on a pick (a double click).
        LeftDbClick = d_click,
        // 108's self-stock recommendation widget's records of a state change the user's operation led to.
        ManualOpEvent = 13,
        // 108's GDR width widget's click on the linked security and the mouse over it (a click, a hover).
        LButtonClck = click,
        MouseEnter = hover,
        // 076's multi-stock bar's period, return and layout clicks (a click).
        Exit = click,
        // 076's right-bottom widget's name for no input.
        无 = none,
        // 108's new bid/ask board widget's inputs: a click on its level, none for its amount switch.
        BtnClick = click,
        C1 = none,
        // 089's new bid/ask board: the mouse over a full-speed row, the drop-down of a level's menu (a hover, a click).
        MouseMoveOn = hover,
        Dropdown = click,
        // 089's new bid/ask board's drag of an order sign (a mouse action, the click).
        Normal = click,
        // 063's history trend: the date command typed (a key pressed), and its super-trade panel shown by the
        // program itself.
        Command = SHORTCUT_BUTTON,
        Active_Exposure = 14,
    }

    public enum ChartGroupBarTypes
    {
        None,
        Default,
        DefaultWithTimeArea,
        NormalMini,
        NormalMiniWithMenu,
        MultiPeriodMini,
        MultiStockMini,
        GlobalIndex,
        CustomMini,
        TrendPalyback,
        NewHistoryTrend,
        MyLanguageIndex,
        TrendColor,
        MoneyMakingEffect,
        // Named by 063's time-area shadow (a spread chart's bar).
        Spread,
        // The bars the legacy pages (076) ask for.
        ChinaIndex,
        Small,
        Mini,
        MinuteK,
        NewThreeBoard,
        NumberAlwaysVisibleOnly,
        Realtime,
        RureFallholidChartRadios,
        TopBar,
        Usa,
        UsaIndustry,
        main_chart,
        // The chart groups' other bars.
        risk,
        wave,
        // The popup chart of 108's futures-chain boxes (PlotRectangle).
        ClosingPriceOnly,
        // The popup chart of 108's global-link list (LinkGlobalModule).
        ChartGroupBar01,
        // The chart of the quote table's chart tip (108 TipService).
        NumberGrid5,
        // The chart of each cell of 108's multi-stock comparison (ChartCoupleView).
        DEAL,
        // The history-trend popup beside 089's limit-up gene list (LimitupGeneMTPlugin.ShowPop).
        BarLeft,
        // The sector's trend pop-up of 108's new header tags, a chart with its title.
        WithTitle,
        // The modes of 002's mini chart group (MiniChartGroupView) that no bar above names.
        TrendInCandle,
        SoloMultiPeriod,
        CandleInTrend,
        MultiStockGroup,
        SoloTrend,
        // The pop-up chart of the bottom index bar's index (108 NewQuoteBar).
        InstANDQuotation,
        // The pop-up charts of 108's CDR and GDR width widgets (the linked security's trend).
        SingleIndex,
        Arbitrage,
        // The chart groups' name for a group on the multi-period page: its bar (an alias, last so the numbering above runs on).
        MutilPeriod = MultiPeriodMini,
        // 002's chart-bar factory's names of the bars above (aliases).
        Normal = Default,
        miniView = NormalMini,
        miniViewWithMenu = NormalMiniWithMenu,
        MultiPeriodMiniView = MultiPeriodMini,
        MultStockMiniView = MultiStockMini,
        GlobalIndexChart = GlobalIndex,
        // The charts of 002's multi-period page (MutilPeirodStock): the multi-period mini bar, each chart with its period box.
        HorizontalWithLeftPriceAxis = MultiPeriodMini,
        // 002's mini chart group's names of two bars above (aliases).
        MiniMultiPeriod = MultiPeriodMini,
        TrendPlayback = TrendPalyback,
    }

    public enum ChartPostions
    {
        None,
        Number01,
        Number02,
        Number03,
        Number04,
        Number05,
        Number06,
        // The places the legacy pages name.
        Down,
        TopRight,
    }

    public enum ChartSize
    {
        Small,
        Big,
        Large = Big,
    }

    internal enum ClounState
    {
        Initial,
        Running,
        Stopped,
    }

    public enum CommandMessageType
    {
        ShowPriceOederBox,
        RequestPositionAndResting,
        StopPositionAndResting,
        ClosePriceOrder,
        WarnShowFutureWin,
        ReqForQuote,
        QryForQuote,
        RequestConditionOrder,
        ConditionLineSet,
        ShowConditionWindow,
        OperateConditionOrder,
        ConditionSetButtonStatus,
        SmallWindowRequestPosition,
        // Named by 063's place-order menu.
        trading_command,
        // Named by the chart group's futures position lines and order menu.
        Card,
        CancelSub,
        UserSelectChange,
        // Named by 016's system settings (the trade lock switched).
        TradeLock,
        // Named by 108's futures best bid/ask panel (open the order helper at a clicked price).
        Create,
        // The chart group's draw-line order opens the price order box.
        PriceOrder = ShowPriceOederBox,
        // 108's futures bid/ask board: a clicked price handed to the futures helper (its point and price).
        PointParam = Create + 1,
        // Battlefield's bid/ask board hands the futures helper the same clicked-price message.
        UserMessage = PointParam,
        // Named by 063's trend buy/sell mark menu item (the futures helper's trend marks page).
        TrendPointsMarking = PointParam + 1,
        // Named by 063's candle buy/sell mark menu item (the futures helper's candle marks page).
        CandlePointsMarking = TrendPointsMarking + 1,
        // 063's condition lines name held messages so: ask for the condition orders, an order added/changed/deleted,
        // the toolbar's button state, the modify dialog (aliases).
        RequestFuturesConditionOrder = RequestConditionOrder,
        Future = OperateConditionOrder,
        ConditionButtonStatusChanged = ConditionSetButtonStatus,
        ConditionsMotifyDialog = ShowConditionWindow,
        // 016's chart settings panel: the candle marks page, as 063's candle buy/sell mark menu item asks it.
        FutureCommandMessageType_AnalyseApp = CandlePointsMarking,
    }

    public enum ConvertMethod
    {
        First,
        Whole,
    }

    public enum DataOperateTypes
    {
        Default,
        Add,
        Update,
        Delete,
        // 063's business and condition lines name them so (aliases; the number goes to the futures helper).
        Modify = Update,
        DataOperateType_Modify = Update,
        DataOperateType_Remove = Delete,
    }

    public enum EventTypes
    {
        MovePositionLine,
        MoveRestingLine,
        MoveStopLine,
        LoadConditionLine,
        ClearAllConditionLine,
        ConditionLineSet,
        ConditionEraser,
        ConditionStatusCancel,
        // The chart group's subscriptions to the futures helper (positions, resting orders, stop lines).
        Position,
        Resting,
        UpSD,
        // 063's condition-line manager names the same events so (aliases).
        AddDrawingConditionLine = ConditionLineSet,
        EraserConditionLine = ConditionEraser,
        CancelConditionLineStauts = ConditionStatusCancel,
        ClearAllConditionLines = ClearAllConditionLine,
    }

    /// <summary>
    /// Explicit uint values starting at 1; these are passed to native code, so they must not be
    /// renumbered.
    /// </summary>
    internal enum FO_Func : uint
    {
        FO_MOVE = 1,
        FO_COPY = 2,
        FO_DELETE = 3,
        FO_RENAME = 4,
    }

    public enum Function
    {
        Ad,
        Quit,
    }

    public enum FutureCommandType
    {
        RegitEvent,
        CancelEvent,
        SendMessage,
        // Named by 063's place-order menu.
        shell,
        // Named by the chart group (subscribe to an event, ask for its state, refresh the cost and resting
        // lines, order from the chart).
        Add,
        Get,
        RefreshCostRest,
        OrderOrSelectToCDJF,
        // Named by 016's system settings (the trade lock changes what the fund panels allow).
        FundChanged,
        // Named by 108's futures best bid/ask panel (the financial futures order helper).
        金融期货下单助手,
        // The chart group's draw-line order (画线下单).
        ConditionOrder,
        // 108's futures bid/ask board asks the futures helper to show its price tip.
        ShowTip,
        // Battlefield's bid/ask board: the same price tip at the clicked level.
        Location = ShowTip,
        // 063's buy/sell mark menu items ask the futures helper to show a page.
        Display,
        // 063's condition lines name held commands so: register for an event, get its state, send a message, a
        // condition order's operation (aliases).
        Register = RegitEvent,
        Load = Get,
        Request = SendMessage,
        OperateConditionOrder = ConditionOrder,
        // 016's chart settings panel: the candle buy/sell marks switched on show the helper's page, as 063's menu item.
        FutureCommandType_NormalGotoPage = Display,
    }

    /// <summary>
    /// Members use implicit values, so inserting or reordering any of them shifts every later
    /// number; any stored or serialized numeric value would then map to a different member.
    /// </summary>
    public enum GridBoardTypes
    {
        default_type,
        index_type,
        sh_through_type,
        hot_block_industry_type,
        hot_block_stock_type,
        compare_sh_stock_type,
        hk_stock_type,
        hk_stock_through_type,
        important_stock_type,
        china_hongkong_compare_type,
        future_block_sameCol_type,
        block_sameCol_type,
        block_sameCol_ChinaMarkettype,
        selected_securities_type,
        small_helper_selfstock_type,
        foreign_exchange_type,
        new_three_board_type,
        IssuingTransaction,
        hq_can_add_issuing,
        negative_stock_pool_type,
        multitray_stock_pool_type,
        strategy_stock_pool_type,
        AchievementExpectedIncreasel_stock_pool_type,
        ai_similarty_type,
        ai_similarty_belong_block_type,
        shanghai_gold_type,
        link_futures_stock_type,
        main_contract,
        futures_stock_type,
        foreign_block,
        foreign_futures_type,
        bonds_type,
        convertible_bonds_type,
        golbal_type,
        CDR_type,
        multiple_futures_goods_type,
        multiple_futures_foreign_goods_type,
        multiple_futures_finance_type,
        multiple_futures_exchange_type,
        selected_focus_block,
        selfstock_type,
        recent_type,
        american_type,
        usa_home_type,
        usa_home_etf_type,
        index_futures,
        uk_type,
        sh_sz_close_fund,
        hk_sz_etf,
        sh_sz_otc_fund,
        sh_sz_reits,
        show_index,
        related_block_type,
        MarketView_SelfStock,
        MarketView_AsiaPacific,
        MarketView_ExChange,
        MarketView_Index,
        Industry_block_type,
        limitUp_block_type,
        q_Industry_block_type,
        related_stock_type,
        index_short_list_type,
        block_short_list_type,
        compare_list_type,
        hk_index_short_list_type,
        jgc_type,
        hq_can_add,
        cw_can_add,
        special_can_add,
        hide_index,
        hq_can_add_index,
        cw_can_add_index,
        special_can_add_index,
        hq_can_add_block,
        cw_can_add_block,
        special_can_add_block,
        hq_can_add_futures,
        cw_can_add_futures,
        special_can_add_futures,
        hq_can_add_usa,
        cw_can_add_usa,
        special_can_add_usa,
        hq_can_add_uk,
        cw_can_add_uk,
        special_can_add_uk,
        hq_can_add_hk,
        cw_can_add_hk,
        special_can_add_hk,
        hq_can_add_fund,
        hq_can_add_reits,
        cw_can_add_fund,
        special_can_add_fund,
        convertible_hq_can_add_bonds,
        hq_can_add_bonds,
        cw_can_add_bonds,
        special_can_add_bonds,
        hq_can_add_foreign_exchange,
        cw_can_add_foreign_exchange,
        hq_can_add_foreign_block,
        cw_can_add_foreign_block,
        special_can_add_foreign_exchange,
        hq_can_add_futures_stock_type,
        cw_can_add_futures_stock_type,
        special_can_add_futures_stock_type,
        hq_can_add_link_futures_stock_type,
        cw_can_add_link_futures_stock_type,
        special_can_add_link_futures_stock_type,
        hq_can_add_cdr,
        cw_can_add_cdr,
        special_can_add_cdr,
        hq_can_add_shanghai_gold_type,
        cw_can_add_shanghai_gold_type,
        hq_can_add_foreign_trans_type,
        secondary_stock_type,
        unlisted_stock_type,
        szxl_index_type,
        full_screen_type,
        full_screen_type1,
        full_screen_type2,
        bonds_huigou_type,
        bonds_xiaogongmu_type,
        common_short_list_type,
        calloption_hq_type,
        putoption_hq_type,
        exercise_price_type,
        future_for_option_type,
        capital_flow_type,
        hsag_type,
        kcb_type,
        hsbg_type,
        MarketView_ZTGG,
        MarketView_ZBGG,
        all_type,
        limitdown_stock_pool,
        rocker_stock_pool,
        limitup_stock_pool,
        boom_stock_pool,
        MultipleContract,
        ke_zhuan_zhai_type,
        hsgt_type,
        hsgt_top10_type,
        main_increase,
        hk_index_type,
        HkHomePage_24H,
        HkHomePage_ZMGS,
        HkHomePage_AH,
        HkHomePage_ZB,
        HkHomePage_CYB,
        HkHomePage_SSXG,
        HkHomePage_GGDX,
        full_screen_type_hot_block,
        full_screen_type_rise_order,
        full_screen_type_limit_up,
        full_screen_type_history_highest,
        full_screen_type_lgt,
        full_screen_type_rzrq,
        full_screen_type_sbzc,
        full_screen_type_qfiizc,
        full_screen_type_boom,
        full_screen_type_future,
        full_screen_type_exchange,
        futures_index_contract_type,
        london_gold_type,
        futures_small_window_type,
        b2b_hsbg_type,
        b2b_hsgt_type,
        ETF_heavystock,
        ETFHoldSharesStock,
        hq_can_add_etf,
        cw_can_add_etf,
        special_can_add_etf,
        local_strategy_type,
        hk_block,
        hq_hk_block,
        hk_block_stock,
        hq_hk_block_stock,
        hk_wolun,
        hq_hk_wolun,
        usa_etf,
        hq_usa_etf,
        hk_etf,
        hq_hk_etf,
        limit_up_pool,
        sprint_limit_up,
        connect_broad_pool,
        open_limit_up_pool,
        limit_down_pool,
        PopuplarRanking,
        block_rise,
        auction_monitor,
        block_rotation_history,
        // The lists the B2B shell's pages (076 FuturesPage, HkPage, china_hk_connect) show.
        general_zheng_shang_future,
        general_jinrong_future,
        foreign_future,
        foreign_futures_v2,
        china_futures,
        general_abroad_foreign_future,
        foreign_future_abroad,
        hongkong_etf,
        hongkong_index,
        hongkong_all,
        HK_Futures_Contract,
        TBShufangtongRank,
        HKRank,
        hkfund,
        HGT_SGT_Trans_Rank,
        HGT_Trans_Vol_Top10,
        // The lists the pages, plug-ins and B2B grids of 076, 089, 032, 034 name (Undefined is no list).
        A1stcolumn_hold, A2ndcolumn_hold, AISimilaryStockGrid, A_INTERIOR_DATA_COLUMN, Attention,
        BOARD_TYPE_AGUP, ConvertibleQuote, Custom, CustomizedGrid, FavouriteCommodity, FavouriteForeign,
        GIT_JINRONG_FUTURES_GLOBAL, HKTranStockRank, HongKongWarrantSpread, HotPageBoard,
        HotQuotesManager_Table_HK_JALSAVAN_Secondary, HotQuotesManager_Table_HK_JALSAVAN_Stock,
        Intrade_Position, KEHUXXIADAN, MyFavourite, NewThreeBoardUSTD, Quote, ReviewLimitUp, SectorsBlock,
        SecurityBoard, ShLightCard, StockAssist, USStockETF, Undefined, UsaETF, UsaStocks, YHDDRank, block,
        intradeCanRepealGrid1, intradeDealGrid1, intradeFavorite, intrade_deal, intrade_favorite,
        intrade_position, issuing_transaction, newThreeBoardB, three_new_board,
        // The header-switch menu's boards (108 HeaderSwitchMenus).
        industry_debt_model, concept_debt_model, industry_list_model,
        // The annual-report earnings pool's board (108 AchievementExpectedIncreaselPoolWidget).
        AnnualReportEarnings,
        // The security grid's boards (108 SecurityGridWidget; None is no list).
        A_COLUMN, BoardType_customstock, BoardType_sharstock, C2, CustomBlock, CustomMyFavourite, CustomStrategy,
        Financial_opvalue, Financial_opvalue_no_du, Future, Futures, Futures_LNG, GLOBAL_QUOTE_LIST, New, ScreenBoard,
        SecurityHqbGrid, Stock, WencaiFormula, abnormalstock, store_block,
        // The limit-up pools' boards (the limit-up list, consecutive boards, limit-down, sprint, opened boards).
        涨停列表, 连板池, 跌停板, 涨停冲刺, 开板池,
        // The older board_type names that had no board here, so that each maps by its name (GridIdentity).
        selfstock_type2, selfstock_type3, selfstock_type4, selfstock_type5, OptionWatch, market_b, market_c,
        // The header schemes' boards of those names (041 GridHeaderSchemeManager).
        watchlist_type, futures_stock_type_tl, commodityindex_futures, contract_index_futures, option_rank_type, diy_arbitrage_type,
        // The option boards' grids (016 OptionControl).
        call_option, TOTAL_OPTION_CALL, TOTAL_OPTION_PUT, option_chain_titled, OptionQuote,
        // The grid header setting's boards (016 GridHeaderSetting and its window).
        _STOCK_, _FUTURES_, _FOREIGN_EXCHANGE, Arbitrage, MyFutures, DYNAMIC_MY_SELF_SELECT_STOCK, MKTINDEX_DOMESTIC_FUTURE,
        SPREAD_VARIETY_LIST, STANDARD_STOCK, STANDARD_INDEX, STANDARD_FOREXLAST,
        // 108's paint grid's boards.
        board_type_percentageoften, board_type_plate_rise_descent_rate, board_type_industry, board_type_grade, board_type_choose_stock_input_high, board_type_black_lev, board_type_ceiling_down,
        board_type_ceiling_up, board_type_ceiling_down2, board_type_rise_down2, board_type_compactness, board_type_diy_arbitrage, board_type_SR_IO_contract,
        // The simulated-trading board (the paint grid's jump to the quotation page).
        PointareaQQ,
        // The DIY block grid's futures board.
        futures,
        // The B2B held-stock panel's board (034 HoldStockWidget).
        pelselectivestock,
        // The local strategy picks' grid (108 LocalStrategyGridWidget).
        CustomLocalStrategyPicksGrid,
        // The auction monitor plug-in's table (089 AuctionMonitorMTPlugin).
        最简竞价,
        None = Undefined,
        // The header schemes' name for the favourites' board (the same board).
        self_stock = selfstock_type,
        // The column-sort function's name for the option watch board (the same board).
        board_type_option_assist = OptionWatch,
        // The header-setting function's name for the custom arbitrage list (the same board).
        board_type_arbitrage = board_type_diy_arbitrage,
        // The bid/ask click's name for the option call grid's board (the same board).
        boardtype_option = call_option,
        // The favourites grid's board (FavoriteStockWidget): its header scheme is the header group it names, as the favourites' board.
        StockCenter = selfstock_type,
    }

    public enum HandlingThread
    {
        NotUI,
        UI,
    }
}
