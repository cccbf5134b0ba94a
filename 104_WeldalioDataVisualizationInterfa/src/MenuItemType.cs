namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The kinds of a chart group's context-menu entries that 063's ComponentAgent.InitMenuItems makes, in the
    /// order it lists them.
    /// </summary>
    public enum MenuItemType
    {
        MenuItemType_Separator,
        MenuItemType_PlaceAnOrderQuickly,
        MenuItemType_SmartOrder,
        MenuItemType_AddToOptional,
        MenuItemType_DeleteFromOptional,
        MenuItemType_AddToBlock,
        MenuItemType_QuamevikPosition,
        MenuItemType_CodeAuction,
        MenuItemType_Overlap,
        MenuItemType_QuoteNotes,
        MenuItemType_GamingBlock,
        MenuItemType_WarningText,
        MenuItemType_SetMark,
        MenuItemType_AverageLine,
        MenuItemType_AverageLineSetting,
        MenuItemType_Weight,
        MenuItemType_KLineType,
        MenuItemType_GeneralSetting,
        MenuItemType_IndicatorAmend,
        MenuItemType_UpDownServeExchange,
        MenuItemType_TrendAxisTypeSetting,
        MenuItemType_VolAxisPositionSetting,
        MenuItemType_TrendChartBSMark,
        MenuItemType_CandleChartBSMark,
        MenuItemType_FunctionVisibleMenuItem,
        MenuItemType_LocateCloseTag,
        MenuItemType_DeleteDiyArbitrage,
        MenuItemType_EditDiyArbitrage,
        MenuItemType_TradeDiyArbitrage,
        MenuItemType_StrategyBacktesting,
    }
}
