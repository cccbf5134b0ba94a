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
        SubMenuItem,
        // The older stock warn create widget's names: its local page, a cloud category page, the
        // combo header that opens the other categories (a menu) and their hidden pages.
        localTab = Local,
        cloudTab = Normal,
        multTabTab = Menu,
        multComboTabItemTab = SubMenuItem,
    }
}
