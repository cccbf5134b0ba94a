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
    }
}
