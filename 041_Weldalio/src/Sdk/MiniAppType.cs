#region Using Directives


#endregion Using Directives

namespace Weldalio.Sdk
{
    /// <summary>
    /// Mini app events.
    /// </summary>
    public enum MiniAppType
    {
        GotoQuotationPanel,
        RetrunToTabPanel,
        TabSelectionChanged,
        TabFirstSelected,
        SelectionChanged,
        // What the security grid tells a mini app (108 SecurityGridWidget).
        ChangeStock, FutureStock, MA_Info_GetHoldingStockValid, newstock,
        // The watch assistant's security for the mini map while the main window is minimised (015).
        type_minimap
    }
}
