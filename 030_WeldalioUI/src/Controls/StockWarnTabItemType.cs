namespace Weldalio.UI.Controls
{
    public enum StockWarnTabItemType
    {
        /// <summary>
        /// These are the tab item kinds used by the stock warning tabs.
        /// </summary>
        Local,
        Normal,
        Menu,
        SubMenuItem
    }
}
