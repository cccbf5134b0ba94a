namespace Weldalio.Sdk.StockWarn.UI.Views
{
    /// <summary>The kind of a category page of the create widget.</summary>
    public enum WarnTabItemType
    {
        Normal,
        /// <summary>The page of local conditions.</summary>
        Local,
        /// <summary>A page of cloud conditions.</summary>
        Flat,
        /// <summary>The menu entry that opens the remaining categories, not a page.</summary>
        Menu,
    }
}
