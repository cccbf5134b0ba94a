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
        SelectionChanged
    }
}
