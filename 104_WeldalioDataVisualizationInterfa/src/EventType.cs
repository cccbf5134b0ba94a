using System;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Chart notifications carry only the event kind and its args; the host variant also passes the
    /// sender.
    /// </summary>
    public delegate void ChartNotifyEventHandler(EventType type, EventArgs e);
    public delegate void ChartNotifyHostEventHandler(EventType type, object sender, EventArgs e);

    /// <summary>
    /// Values come from declaration order and have no explicit numbers, so new events are appended
    /// at the end to keep existing values stable.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// 主图大小变化
        /// </summary>
        MasterChartSizeChanged,
        /// <summary>
        /// 请求数据源
        /// </summary>
        StartDataFeed,
        /// <summary>
        /// 副图大小变化
        /// </summary>
        DeputyChartSizeChanged,
        /// <summary>
        /// 取消数据源请求
        /// </summary>
	    StopDataFeed,
        /// <summary>
        /// 股票代码变化
        /// </summary>
	    SecurityChanged,
        /// <summary>
        /// 加载完成
        /// </summary>
	    Loaded,
        /// <summary>
        /// 主图IsVisible属性变化
        /// </summary>
	    MasterChartIsVisibleChanged,
        /// <summary>
        /// 副图IsVisible属性变化
        /// </summary>
	    DeputyChartIsVisibleChanged,
        /// <summary>
        /// 取消所有订阅（分时图当中已注册的数据服务
        /// </summary>
        CancleAllRegister,
        /// <summary>
        /// Undocumented; its name suggests it stops event subscriptions, as CancleAllRegister stops
        /// the registered data services.
        /// </summary>
        CancleEventSubscribe,

        /// <summary>
        /// 重新计算指标（在设置指标参数时使用
        /// </summary>
        ReplotIndicator,

        /// <summary>
        /// 显示/隐藏Chart（IChart）
        /// </summary>
        ShowChart,
        /// <summary>
        /// Paired with ShowChart, which shows or hides a chart, while this removes it.
        /// </summary>
        RemoveChart,

        /// <summary>
        /// 设置十字线是否显示
        /// </summary>
        SetShowCrossLine,

        /// <summary>
        /// 重置指标子视图位置：Kline-use //mouseWheel
        /// </summary>
        ResetIndicatorRectPostion,

        /// <summary>
        /// 工具栏事件：Kline-use
        /// </summary>
        ToolsetNotify,
        /// <summary>
        /// 指标编辑器：Kline-use
        /// </summary>
        IndicatorEditNotify,

        /// <summary>
        /// 鼠标在主图滚动：Kline-use
        /// </summary>
        MouseWheel,
        /// <summary>
        /// Right-click on the master chart, handled apart from MasterChartMouseDown.
        /// </summary>
        MasterChartMouseRightButtonDown,
        /// <summary>
        /// 主图鼠标按下Trend-Down
        /// </summary>
        MasterChartMouseDown,
        /// <summary>
        /// 主图十字线以上，鼠标弹起Trend-Up
        /// </summary>
        MasterChartMouseUp,
        /// <summary>
        /// 主图鼠标移动Trend-Move
        /// </summary>
        MasterChartMouseMove,
        /// <summary>
        /// 副图鼠标按下Trend-Down
        /// </summary>
        DeputyChartMouseDown,
        /// <summary>
        /// 副图鼠标弹起Trend-Up
        /// </summary>
        DeputyChartMouseUp,
        /// <summary>
        /// 副图鼠标双击
        /// </summary>
        DeputyChartMouseDoubleClick,
        /// <summary>
        /// 主图鼠标双击
        /// </summary>
        MasterChartMouseDoubleClick,
        /// <summary>
        /// 主图鼠标移出
        /// </summary>
        MasterChartMouseLeave,
        /// <summary>
        /// Esc键删除指标
        /// </summary>
        Esc,
        /// <summary>
        /// Back键删除指标
        /// </summary>
        Back,
        /// <summary>
        /// 键按下
        ///当点击键盘上的（两个图表绑定快捷键）时触发。
        ///点击键盘上的方向键“Right”时触发，图表上的十字线将向右移动1个周期；如果已经是最后一个周期，则提示“已经到最后一个点”
        ///点击键盘上的方向键“Left”时触发，图表上的十字线将向左移动1个周期；如果已经是第一个周期，则提示“已经到第一个点”
        ///点击键盘上的方向键“Up”时触发，图表上的十字线将向上移动5个像素点（浪标）。（只有K线图）
        ///点击键盘上的方向键“Down”时触发，图表上的十字线将向下移动5个像素点（滴标）。（只有K线图）
        /// </summary>
        KeyDown,

        /// <summary>
        /// 最新提示历史节点
        /// </summary>
	    TradeNoticeHistoryPoint,

        /// <summary>
        /// 交易提示
        /// </summary>
        TradeNotice,
        /// <summary>
        /// 鼠标移动引起的交易日期变化
        /// </summary>
        CrossTimeChanged,
        /// <summary>
        /// Y轴坐标缩放引起的变化：Trend-Use
        /// </summary>
        YRangeChanged,
        /// <summary>
        /// 推送数据
        /// </summary>
        TrendPushed,
        /// <summary>
        /// 推送数据
        /// </summary>
        CandlePushed,
        /// <summary>
        /// 推送数据
        /// </summary>
        TickPushed,

        /// <summary>
        /// 拖拽K线：kline-use
        /// </summary>
        DragKLine,

        /// <summary>
        /// 隐藏十字线：trend-use
        /// </summary>
        HideCrossLine,

        /// <summary>
        /// 显示十字线：trend-use
        /// </summary>
	    ShowCrossLine,

        /// <summary>
        /// 打开指标管理界面：trend-use
        /// </summary>
	    OpenIndicatorManage,
        /// <summary>
        /// 打开指标设置界面：trend-use
        /// </summary>
        OpenIndicatorSetting,
        /// <summary>
        /// 打开指标详情界面：trend-use
        /// </summary>
	    OpenIndicatorDetail,
        /// <summary>
        /// X轴变化，Trend
        /// </summary>
        OnXAxisChanged,

        /// <summary>
        /// 品种叠加：开启
        /// </summary>
        VarityOverlappingOpen,
        /// <summary>
        /// 品种叠加：新增品种
        /// </summary>
        VarityOverlappingAdded,
        /// <summary>
        /// 品种叠加：删除品种
        /// </summary>
	    VarityOverlappingDeleted,
        /// <summary>
        /// 品种叠加：重置
        /// </summary>
        VarityOverlappingReset,
        /// <summary>
        /// 间隔缩小
        /// </summary>
	    IntervalZoomOut,
        /// <summary>
        /// 品种叠加：加载品种
        /// </summary>
	    VarityOverlappingLoad,
        /// <summary>
        /// 品种叠加标题样式修改
        /// </summary>
	    OverlapTitleType,
        /// <summary>
        /// 集合竞价设置
        /// </summary>
	    AuctionSet,
        /// <summary>
        /// 集合竞价刷新
        /// </summary>
	    AuctionRefresh,
        /// <summary>
        /// 涨跌停坐标设置
        /// </summary>
	    LimitUpDownCoordinateSet,
        /// <summary>
        /// 历史分时状态设置
        /// </summary>
	    HistoryTrendStateSet,
        /// <summary>
        /// 涨停板分析提示
        /// </summary>
        LimitUpAnalysisNoticeSet,
        /// <summary>
        /// 坐标轴设置
        /// </summary>
	    ChangeAxisY,
        /// <summary>
        /// 均线显示开关
        /// </summary>
	    KAverigeShowOrHide,
        /// <summary>
        /// K线均线线样式设置
        /// </summary>
	    KAverageLineSetting,
        /// <summary>
        /// 是否允许浮窗拖动
        /// </summary>
	    AllowFloatWinDrag,
        /// <summary>
        /// 删除线
        /// </summary>
	    DeleteLine,
        /// <summary>
        /// 除复权
        /// </summary>
	    ChuFuQuan,
        /// <summary>
        /// 区间统计
        /// </summary>
	    IntervalStatistics,
        /// <summary>
        /// 分时图主图重绘
        /// </summary>
	    TrendReplotMain,
        /// <summary>
        /// K线周期切换
        /// </summary>
	    CandlePeriodChange,
        /// <summary>
        /// K线图主图重绘
        /// </summary>
	    CandleReplotMain,
        /// <summary>
        /// 分时图全部重绘
        /// </summary>
	    TrendReplotAllChart,
        /// <summary>
        /// K线图全部重绘
        /// </summary>
	    CandleReplotAllChart,
        /// <summary>
        /// 清除区间统计
        /// </summary>
	    ClearIntervalStatistics,
        /// <summary>
        /// 关闭分时历史窗口
        /// </summary>
	    CloseHistoryTrendWindow,
        /// <summary>
        /// 打开历史分时
        /// </summary>
	    OpenHistoryTrend,
        /// <summary>
        /// 设置浮窗cursor
        /// </summary>
	    SetCursor,
        /// <summary>
        /// 显示阴影
        /// </summary>
	    TimeAreaShadow,
        /// <summary>
        /// K线周期切换
        /// </summary>
	    KLineType,
        /// <summary>
        /// 涨连板样式设置
        /// </summary>
	    RiseAndFallModeConfig,
        /// <summary>
        /// 修改自编指标参数
        /// </summary>
        ModifyIndicatorSetting,
        /// <summary>
        /// 打开自编指标界面
        /// </summary>
        OpenMyLanguageModifyWindow,
        /// <summary>
        /// 设置画图指标绘图函数
        /// </summary>
        SetIndicateDrawlineChartFunction,
        /// <summary>
        /// 画线界面回撤事件
        /// </summary>
        DrawlineUndo,
        /// <summary>
        /// 画线复制
        /// </summary>
        DrawlineCopy,
        /// <summary>
        /// 画线隐藏
        /// </summary>
        DrawlineHide,
        /// <summary>
        /// 画线删除
        /// </summary>
        DrawlineDelete,
        /// <summary>
        /// 画线锁定
        /// </summary>
        DrawlineLock,
        /// <summary>
        /// 画线属性显示显示
        /// </summary>
        DrawlineShowProperty,
        /// <summary>
        /// 画线继续
        /// </summary>
        DrawlineContinue,
        /// <summary>
        /// k线周期变化
        /// </summary>
        KLineChange,
        /// <summary>
        /// 浮窗系列菜单事件
        /// </summary>
        CourierSeriesAction,
        /// <summary>
        /// 数据服务重置:清除已缓存数据
        /// </summary>
        DataHandlerReSet,
        /// <summary>
        /// Raised by the measure-distance line tool.
        /// </summary>
        MeasureDistance,
        /// <summary>
        /// 交叉品种隐藏
        /// </summary>
        VarityOverlappingHided,
        /// <summary>
        /// 交叉品种显示
        /// </summary>
        VarityOverlappingShowed,
        /// <summary>
        /// 选择回溯相似区间的叠加点击事件
        /// </summary>
        HistoryTrendOverlapAction,
        /// <summary>
        /// K线涨跌停价格
        /// </summary>
        CandlePriceLimits,
        /// <summary>
        /// 指标标题
        /// </summary>
        IndicatorTitle,
        /// <summary>
        /// The playback time changed during trend playback.
        /// </summary>
        TrendPlaybackTimeChanged,
        /// <summary>
        /// 叠加指标标题样式
        /// </summary>
        OverIndicatorTitleType,
        /// <summary>
        /// 叠加指标添加
        /// </summary>
        OverIndicatorAdded,
        /// <summary>
        /// 分时价格笼子
        /// </summary>
        TrendPriceCage,
        /// <summary>
        /// 叠加指标删除
        /// </summary>
        OverIndicatorDeleted,
        /// <summary>
        /// 叠加指标隐藏
        /// </summary>
        OverIndicatorHided,
        /// <summary>
        /// 叠加指标显示
        /// </summary>
        OverIndicatorShowed,
        /// <summary>
        /// 叠加指标类型变更
        /// </summary>
        OverIndicatorTypeChange,
        /// <summary>Trend-Use
        /// 推送数据
        /// </summary>
        TrendDataPush,
        /// <summary>
        /// The last three members have no summary; new members still go after DateLink.
        /// </summary>
        TestMouseHotArea,
        ChartGrid,
        DateLink,
        /// <summary>
        /// An indicator title asks its host to delete its pack (IndicatorInfo.PackKey names it).
        /// </summary>
        PackDeleteRequest,
        // Named by 063's chart components.
        OPEN_MALINECOLORSETTING,
        AVERAGELINE_SHOW_OR_HIDE,
        YAxisValueTypeChanged,
        RequestForDraw,
        ChartStructChanged,
        HorizontalScrollChanged,
        RequestForChangeSecurity,
        RightMenuItemPrefabUpdated,
        ActionSet,
        CHUFUQUAN_CHANGE,
        DragFloatWinMenu,
        ReversedConfirm,
        ChangeSecurity,
        UpdateLineType,
        HistoryTrendPrepairOK,
        RefreshSecurity,
        RefreshTrendPoint,
        ReInitTrendPoint,
        Clean,
        PushHistroyTrendState,
        LoadHistroyTrend,
        HistoryData,
        MENU_HIDE,
        Menu_Show,
        HeaderEvent,
        TrendQuote,
        HistoryTrendOverlapEvent,
        RefreshHistoryTrendCandleEvent,
        RemoveComponentByTrend,
        OverlappingEvent,
        RequestForIndicatorSetting,
        RequestForIndicatorEdit,
        RequestForPackUpdateVisibility,
        RequestForPackUpdateTitleTextColor,
        CleanupDrawing,
        SetLimitUpDownCoordinate,
        GlobalEvent_LocateProduceTimeChanged,
        ReqQuotes,
        DataSourceChanged,
        ComponentContainerSizeChanged,
        ComponentContainerVisibleChanged,
        DrawFunctionComponents,
        TrendKLineOverlaping,
        CancelTrendKLineOverlaping,
        SecurityChange,
        MasterChartDataInit,
        MasterChartDataUpdatePart,
        MasterChartDataUpdateComplete,
        FinishPlotHistory,
        ReferLineVisualChange,
        KGundChartChange,
        MasterChartPlotFinish,
        IndicatorChecked,
        ProductChanged,
        MasterChartMouseHover,
        Painter_AddNewPainter_CoordChange,
        Painter_AddNewPainter_Change_Complete,
        CustomizedEvent,
        IsVisibleChanged,
        LoadInstrumentInfo,
        SetAppearanceProperties,
        EndPaintDrawingVisual,
        PlotAreaSizeChanged,
        MouseMove,
        Scroll,
        ChartChanged,
        KLineColorSettingChanged,
        KLinePriceNumericalTagChanged,
        KLinePriceValueOnYAxisChanged,
        KLinePriceNewHighLowLineChanged,
        MouseDown,
        MouseLeave,
        DraggingChanged,
        RangeChanged,
        ThemeChanged,
        KLineRangeChanged,
        TrendCrossTimeChanged,
        ChartRealMouseMove,
        PeriodChanged,
        DataChanged,
        TrendMarkHidden,
        CrossHide,
        TrendCrossMarkChanged,
        CloseTradeDetailsPanel,
        DataFeedRefreshEnd,
        VisibleBarCountChanged,
        RealTimeQuoteChanged,
        AssistantValueChanged,
        ChartVisibleChanged,
        ChartRefreshEnd,
        ChartRefreshBegin,
        PreviewMouseLeftButtonDown,
        ChartMouseMove,
        PreviewMouseLeftButtonUp,
        QuotesFeedFinished,
        NotifyYCaptionsWidthChanged,
        QuotesFeed,
        InstrumentIdChanged,
        CrossDateChanged,
        CrossDateClean,
        UnderlyingDataChanged,
        YGridPositioningFinish,
        DataRequestAbolished,
        UnsupportedReplayPeriodChanged,
        BaseVisualChanged,
        DPSetChanged,
        UnsupportedReplaySecurityChanged,
        RightStatusChanged,
        TrandMouseXValue,
        ExchangeQuotesRecalculated,
        ChartFuctionSwitchStateChanged,
        AssetAllocationState,
        UpdateCustomizeData,
        ImportantCustomizeKlineMessage,
        TradingDateChanged,
        ChartStyleTheme,
        ChartEditRegionClosed,
        ParameterUpdate,
        // 002's chart groups (BaseChartGroup, the CandleChartGroup partials, TickChartGroup, SuperTradeChartGroups,
        // MainChartGroup) raise these: appended.
        AddOverlapMessage,
        AllowFloatWinDragSetNotify,
        AllowFloatWinIinDragSetNotify,
        BackKey,
        CROSS_DATA_CHANGED,
        CancelMainPack,
        CandleIndicatorBarReplotEvent,
        CandlePushTypeNotify,
        CandleReplotMainNotify,
        CandleReplotNotify,
        ChangeAxisYType,
        ChartCursor,
        ChartGridEventNotify,
        ChuquanEvent,
        ClearIntervalStatisticNotify,
        CloseTrendWindowNotify,
        ConvertKline,
        CrossStockChanged,
        DATA_PUSH,
        DeleteExpression,
        DeleteKey,
        DragKLineType,
        HelpBuyAndSellClickEvent,
        HistoryClicked,
        HistoryTrendOverlapNotify,
        IndicatorNameStatus,
        IndicatorParamChanged,
        IndicatorReplot,
        IndicatorTitleEvent,
        InitVisualType,
        IntervalMask,
        IntervalStatisticNotify,
        KAverageLineSettingTypeNotify,
        KAverageShowOrHideTypeNotify,
        KLineShowTypeChange,
        KeyDownEventNotify,
        KeyDownProxy,
        KxydChangeEvent,
        LineFour,
        LineThree,
        MaSetValueChanged,
        MainChartClearData,
        MainChartClearToolTip,
        MainChartRangeChanged,
        MainIndicatorVisualChange,
        MainPack,
        MeasureDistanceEvent,
        MouseDoubleClick,
        MouseEnter,
        MouseMoveToGMQTAvg,
        MouseRightButtonDown,
        MouseUp,
        NormalOverlapDeleted,
        NormalOverlapHided,
        NormalOverlapShowed,
        OnBasInit,
        OnCurrentPeriodArgsChangeProxy,
        OnHistoryTrendCrossLineDataChanged,
        OnKxydChanged,
        OpenHistoryTrendNotify,
        OpenIndicator,
        OpenIndicatorDetailPadEvent,
        OpenIndicatorDetailWin,
        OpenIndicatorManageWin,
        OpenIndicatorSettingDialog,
        OpenIndicatorSettingWin,
        OverIndicatorAdd,
        OverIndicatorTitleNotify,
        OverlapConfigChanged,
        OverlapHorizontalSync,
        OverlapManyMessage,
        OverlapMessage,
        OverlapReset,
        OverlapTitle,
        OverlapTitleMessage,
        OverlapVerticalSync,
        PlotBottomMask,
        PriceLimitsChange,
        RefreshCandlelineSDColorWhenAllChartRefreshed,
        ReplotCandleIncoming,
        ReticleLineLink,
        ShortcutNotify,
        ShowCourierWindow,
        ShowCrossLineChanged,
        SizeChanged,
        StartDataflow,
        TICK_DATA_FEED_START,
        TICK_DATA_FEED_STOP,
        TickPushTypeNotify,
        TimeAreaShadowed,
        TimePeriodMask,
        TrendAuctionChanged,
        TrendChartDoubleClick,
        TrendChartMouseMove,
        TrendData,
        TrendDataPushNotify,
        TrendPushTypeNotify,
        TrendReplotMainNotify,
        TrendReplotNotify,
        UnRegisterFunction,
        UpdateCandleMaTags,
        UpdateCandleMaTtitle,
        UpdateMaLineAfterDoubleClick,
        Visibility,
        Visibility2,
        XAxisSessionDataChanged,
        // 063's LimitUpDownAndNoticeManagement waits for these.
        AddChartFunction,
        RemoveChartFunction,
        PlotAreaChanged,
        // 063's KLineTypeMenuItem tells its chart group the chosen candle drawing (KLineTypeChangedArgs).
        KLineTypeChanged,
        // 063's TrendBigTrade (the big-trade bubbles on the trend chart) waits for these.
        ContainerChanged,
        VisibleChanged,
        DarkThemeChanged,
        None,
        ThemeAnimationFinished,
        // 063's CandlePriceLimits (the limit-day marks on the candles) waits for these: the realtime limit-state reply
        // and all candles fetched.
        RealtimeStateProberResponse,
        GetAllCandleFinish,
        // The draw-line chart function (063 DrawLineTool/DrawLineChartFunction) waits for these: the cross-period
        // line setting changed, an indicator pane's data updated, and what it asks its host (the cross line at the
        // drawing, a picture of the chart, the plan's period and security).
        CrossPeriodLineSettingChanged,
        IndicatorDataUpdated,
        SetPositionCross,
        ChartScreenShot,
        SetOwnerPeriod,
        SetOwnerSecurity,
        // 063's replay water mark hears the replay mode turned on or off (BoolArgs) so.
        ReplayingFlagChanged,
        // 063's delegate detail waits for these: the orders closed, the chart's lines added or removed, a replot of
        // every chart.
        CloseOrders,
        ChartlinesAdded,
        ChartlinesRemoved,
        ReplotAll,
        // 063's position line and trade condition line (the order lines on the charts) wait for these: the positions,
        // the condition orders, the sign-in result, the trend and candle order lines and the account's equity changed.
        POSITION_UPDATED,
        ConditionTradesChanged,
        LoginDoneResult,
        TrendOrderLineChanged,
        CandleOrderLineChanged,
        EquityChanged,
        // 063's multi-day trade points (ManyDaysBTSpoints) clear their marks on this.
        NormalPointUp,

        // 063's business-line controller pushes its lines' data again when every chart's data is cleared or loaded.
        ClearData_GlobalAll,
        LoadData_GlobalAll,

        // 063's ChipsContainer hands these on to its chip distribution beside the candle data's own events.
        Btn88ColorChanged,
        Btn90ColorChanged,
        HistoryMinRefreshed,
        // 063's measuring tool (MeasurementChartFuntion) waits for these: a sub-chart's pack changed on the master or a deputy
        // chart, the deputy's or every chart's data loaded again, a sync, a click on the draw-line bar's measure button, and what
        // it asks its host (the price line on the candles).
        SubChartChanged,
        DeputySubChartChanged,
        DeputyReloadCompleted,
        MasterReloadCompleted,
        Sync,
        DrawlineChartMouseUp,
        ChangePriceLineInKLine,
        // 063's order-price line (OrderLineChartFunction) waits for these: the master chart reset, slid and zoomed, and the
        // chart control unloaded.
        ResetMasterChart,
        MasterChartSliding,
        MasterChartZommed,
        ControlUnLoaded,
        // 063's candle time belt (CandleTimeBelt) waits for these: the chart switching, the candle data pushed, the candle cache
        // grown by older data (BoolArgs: pushed), the shown candles moved, a candle request running (BoolArgs).
        CHART_CHANGING,
        RECEIVED_PUSH_DATA,
        UPDATE_CACHE,
        POSITION_CHANGED,
        REQUESTING_CANDLE,
        // Its name for the master chart's finished plot.
        CompleteDraw = MasterChartPlotFinish,
        // Their other spelling of a held event; an alias, so it stays last.
        DataHandlerReset = DataHandlerReSet,
        // 063's components read the security change (SecurityChangedArgs) under these names.
        SecuritySet = SecurityChanged,
        ContractChanged = SecurityChanged,
        // The candle, trend and tick chart groups raise their own security, load, visibility, price-range and master-chart
        // size changes under these names; the groups' event table (BaseChartGroup.InitializeEventDic) holds them under
        // the names their functions ask for, so they are those events.
        CHART_GROUP_SECURITY_CHANGED = SecurityChanged,
        CHART_GROUP_LOADED = Loaded,
        VISIBLE_CHANGED = IsVisibleChanged,
        YAXIS_RANGE_CHANGE = YRangeChanged,
        CHART_GROUP_SIZE_CHANGED = MasterChartSizeChanged,
        // TrendBigTrade reads AuctionMenuItem's auction setting (AuctionSetArgs, raised as AuctionSet) under this name.
        AuctionSettingChanged = AuctionSet,
        // 063's TrendPlaybackComponent tells the chart the playback time (TrendPlaybackTimeEventArgs) under this name.
        TrendLiveDataPlaybackUpdateTime = TrendPlaybackTimeChanged,
        // 108's SuperTraderPage tells its chart the auction mode (AuctionSetArgs) under this name; the super-trade chart group reads it as TrendAuctionChanged.
        SetAuctionMode = TrendAuctionChanged,
        // CandlePriceLimits' names for a held event: a new right (复权) option, and its limit marks (PriceLimitsEventArgs)
        // as the candle chart group reads them.
        UpdateRightOpt = RightStatusChanged,
        KLinePriceLimtRefresh = PriceLimitsChange,
        // 063's trade price cage menu item hears the chart's right-button menu and raises its setting change
        // (PriceCageArgs) under these names.
        RightButtonMenu = MasterChartMouseRightButtonDown,
        PriceCageSettingChanged = TrendPriceCage,
        // 063's delegate menu item hears the chart's right-button menu, and tells the limit-up/down coordinates
        // (LimitUpDownArgs, as LimitUpAxisMenuItem does), under these names.
        ContextMenuOpening = MasterChartMouseRightButtonDown,
        LimitUpDown = SetLimitUpDownCoordinate,
        // 063's CandleBottomLine (the date markers under the candles) names held events so: the chart replotted with new
        // candles, its size changed (SizeChangedEventArgs), its shown range moved, the theme changed.
        CandlestickUpdatedSent = ReplotCandleIncoming,
        Portreform = SizeChanged,
        CandleLeftRefresh = MainChartRangeChanged,
        SystemThemeChanged = ThemeChanged,
        // 063's delegate detail names held events so: the price (Y) range changed, the page showed the chart group
        // (IsVisibleChangedArgs), the trend chart started its data flow (the function then asks its data).
        PriceScaleChanged = YRangeChanged,
        WindowVisibleChanged = Visibility,
        ChartFunctionActivated = StartDataflow,
        // 063's position line and trade condition line name held events so: the visuals set up, the security changed,
        // the data loaded again, the price range changed, the container changed, the left button pressed and released
        // (the preview events, so a line sees them before the chart), the mouse moved and released, the hot-area test,
        // the cursor; the cross line's mouse events are the chart's own; a redraw is a replot of every chart.
        INIT_VISUAL = InitVisualType,
        SECURITY_CHANGED = SecurityChanged,
        ChartReload = DataHandlerReSet,
        ChartParamChanged = YRangeChanged,
        CONTAINER_CHANGED = ContainerChanged,
        LEFT_BUTTON_DOWN = PreviewMouseLeftButtonDown,
        LEFT_BUTTON_UP = PreviewMouseLeftButtonUp,
        MOUSE_MOVE = MouseMove,
        MOUSE_UP = MouseUp,
        TEST_MOUSE_HOT_AREA = TestMouseHotArea,
        EventTestHotArea = TestMouseHotArea,
        SET_CURSOR = SetCursor,
        CrossLineMouseMove = MouseMove,
        CrossLineMouseLeftButtonDown = MouseDown,
        CrossLineMouseLeftButtonUp = MouseUp,
        CrossLineMouseLeave = MouseLeave,
        CrossLineMouseDoubleClick = MouseDoubleClick,
        CrossLineMouseEnter = MouseEnter,
        Render = ReplotAll,
        // 063's SingleIndicatorsDialog tells the chart so that the indicator's parameters were reset (an alias: the
        // parameters of the current period changed, which the candle group recalculates).
        IndicatorDialog_Reset = OnCurrentPeriodArgsChangeProxy,

        // 063's trade points (BTSpoints) name held events so: the trade points told (TradeNotice), the security changed
        // (SecurityChangedArgs: its marks of the last security go), the candles replotted or a push merged into them, the bar
        // width reset, the right (复权) option, the candle zoom (ConvertKline), the X axis's dates, the plot's size, a quote or
        // tick push, the component container shown (the layer puts itself on the mask again).
        GetTradePoint = TradeNotice,
        // The candle group's BTS reply (ICandleBTSDateReplyed.BTSCandleDateReply, when the trade client's points arrive) is
        // the trade points told.
        OnNeedBts = TradeNotice,
        ReceiveTradePoint = SecurityChanged,
        ReceiveDayKlineUpdated = CandleReplotNotify,
        ReceiveMinKlineMerged = CandlePushTypeNotify,
        ResetXAxisMinBarWidth = VisibleBarCountChanged,
        RightChanged = RightStatusChanged,
        ConvertChanged = ConvertKline,
        ChartCalendarDisplayChanged = OnXAxisChanged,
        ChartEdgeInsetsChanged = MasterChartSizeChanged,
        ReceiveQuotesUpdated = RealTimeQuoteChanged,
        ReceiveTickDataFromServer = TickPushed,
        UpdateDisplayLayout = ComponentContainerVisibleChanged,
        // 063's multi-day trade points (ManyDaysBTSpoints) name held events so: the multi-day points told
        // (TradeNoticeHistoryPoint), the cross line shown, a chart (day) removed, the trend replotted, the container's border
        // dragged (its size), the mask shown, and the Up/Down key (its handler reads KeyEventArgs, as BTSpoints' KeyDown).
        KLineBuySellPoints = TradeNoticeHistoryPoint,
        KLineCrossHairLineShow = ShowCrossLine,
        ChartDeleted = RemoveChart,
        Repaint = TrendReplotNotify,
        ContainerBorderDraged = MasterChartSizeChanged,
        ContainerMaskVisibilityChanged = ComponentContainerVisibleChanged,
        VisibilityChanged = KeyDown,

        // 063's business-line controller names held events so: the chart loaded, the function asks its data, the data
        // loaded again, the main chart's data cleared, the chart's key sent to each function (KeyResultArgs), cleaned.
        LoadedEvent = Loaded,
        GetChartGlobalData = StartDataflow,
        RequestReLoadData = DataHandlerReSet,
        ClearData = MainChartClearData,
        GlobalKeyDownEvent = ShortcutNotify,
        ClearChartGlobalData = Clean,

        // 063's overlay menu and picker (OverLapMenuItem, VarityOverlappingControl) tell the chart group that the
        // overlay settings (041's OverlapManager) changed, after they stored the change: a security added (one, or the
        // shown security's list by code), removed, cleared, its line hidden or shown. The candle group draws its
        // overlays again from the settings on these.
        VarityOverlapping = AddOverlapMessage,
        OverlappingRequestDataUpdate = AddOverlapMessage,
        OverlappingRequestDataByCode = OverlapManyMessage,
        CancelVarityOverlapping = OverlapConfigChanged,
        ClearVarityOverlapping = OverlapConfigChanged,
        OverlappingRequestDataDelete = OverlapConfigChanged,
        OverlappingRemoveAll = OverlapConfigChanged,
        OverlappingLineHide = OverlapConfigChanged,
        OverlappingLineShow = OverlapConfigChanged,
        // 063's F10 and courier boxes (trend chart) name held events so: the chart started its data flow (its mask
        // takes their controls), the group's size change ended, the shown range moved, the trend data came, the
        // chart's size changed (SizeChangedEventArgs), the courier window's events (ShowCourierWindow's args).
        MakeRadyToLink = StartDataflow,
        SizeChangedEnd = CHART_GROUP_SIZE_CHANGED,
        IntervalChanged = MainChartRangeChanged,
        DataCollectionUpdated = TrendData,
        LayoutChanged = SizeChanged,
        CourierEvent = ShowCourierWindow,
        // 063's ChipsContainer (candle chart) names held events so: the candle period changed, the history came, a
        // candle was pushed, the user's candle colours changed.
        KLinePeriodChanged = PeriodChanged,
        HistoryRefreshed = DataFeedRefreshEnd,
        NewTickRefreshed = CandlePushTypeNotify,
        UserColorChanged = KLineColorSettingChanged,
        // The candle group raises the change of its x axis's dates (CandleDataHandler.OnXAxisSessionDataChanged) under
        // this name; the groups' event table holds it as OnXAxisChanged, which its functions ask for.
        CandleChartGroupXAxisSessionDataChanged = OnXAxisChanged,
        // 063's chart context menu (ChartContextMenu.cs) names held events so: the custom indicator's modify/close
        // entry carries ModifyIndicatorSettingArgs, the locate-time entry LocateCandleTimeArgs (what the shadow reads).
        DiyIndicatorManager = ModifyIndicatorSetting,
        LocateCandleTime = GlobalEvent_LocateProduceTimeChanged,
        LocateCandle = GlobalEvent_LocateProduceTimeChanged,
        // 063's measuring tool names held events so: a sub-chart (pack) shown or removed, the data loaded again (as ChartReload),
        // a deputy chart's mouse pressed and released, the chart's key sent to each function (KeyResultArgs), the cursor it
        // asks of its host (CursorArgs, which the group sets on ChartCursor).
        OpenSubChart = ShowChart,
        CloseSubChart = RemoveChart,
        ReloadCompleted = DataHandlerReSet,
        ChartMouseDown = DeputyChartMouseDown,
        ChartMouseUp = DeputyChartMouseUp,
        KeyPress = ShortcutNotify,
        ChangeMouseCursor = ChartCursor,
        // 063's candle time belt names held events so: the located time span (LocateCandleTimeArgs), the theme changed, the
        // chart's data cleared, the mouse released and left the chart.
        LOCATE_CANDLE_TIME = GlobalEvent_LocateProduceTimeChanged,
        THEME_CHANGED = ThemeChanged,
        CLEAR_DATA = MainChartClearData,
        MOUSE_RELEASE = MouseUp,
        MOUSE_LEAVE = MouseLeave,
    }
}
