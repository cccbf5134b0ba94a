namespace Weldalio.Interface
{
    /// <summary>
    /// The kind of a paint-grid function.
    /// </summary>
    public enum PaintGridComponentType
    {
        Function,
        SecurityNameExtraIcon,
        ColumnHeaderSetting,
        ColumnSort,
        ColumnSortRestore,
        GoToQuatationPage,
        IconAdd,
        DataGridMenuItem,
        LOCATE_SECURITY_FUNCTION,
        SubMenu,
        FunctionMenu,
        MIN_TREND_FUNCTION,
        JumpMenu,
        MultiStockPage,
        RemoveFromMyFavourite,
        CurrentMenu,
        RemoveFromMyBlocks,
        ReplaceSecurityMenu,
        RequestSecuritiesFunction,
        SetBottomMenu,
        SetTopMenu,
        SmallWindowScrollMenu,
        SecurityGrid,
        DataGridFilterFunction,
        MenuItem,
        ListenerAndFunctionAndFieldSupport,
        SortFunction,
        GoToQuotationPage,
        IconSetting,
        ListenerAndFunction,
        /// <summary>
        /// The option grids' bid/ask column click, which hands the clicked contract to the trade manager.
        /// </summary>
        BidAskColumnClick,
        /// <summary>
        /// 108's paint grid's row-hover component; registering it turns on the grid's column sorting.
        /// </summary>
        PaintGridComponentType_HoverRow,
        /// <summary>
        /// The names the grid pages (SecurityGridHelper, the option boards) give the components above.
        /// </summary>
        SchemeButton = ColumnHeaderSetting,
        // The grid's "restore default" (SecurityGridModel.IsSupportColumnRestore): the sort-restore link.
        ResetSchemeButton = ColumnSortRestore,
        CodeSearchBox = LOCATE_SECURITY_FUNCTION,
        SecurityFilterSet = DataGridFilterFunction,
        GoToQuotationButton = GoToQuotationPage,
        Serial = GoToQuotationPage,
        SecurityIcon = IconAdd,
        MiniTrend = MIN_TREND_FUNCTION,
        // The option grids' names: the go-to-quotation component's settings, the bid/ask click's.
        QuotationPage = GoToQuotationPage,
        LinkType = GoToQuotationPage,
        BidAskType = BidAskColumnClick,
    }
}
