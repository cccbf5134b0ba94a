using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// The favourites grid's business in the form 108's FavoriteStockWidget creates it (the header
    /// scheme identity, sort and menu config, as <see cref="StocksQuoteService"/> takes them): the
    /// favourites model (settings and restore icons, rows dragged in the default order) on the
    /// identity's board and header group, with the caller's sort. A menu config, when given, takes the
    /// place of the favourites' menus, as the stock business builds its menus from it.
    /// </summary>
    public class FavoriteStockQuoteService : FavouriteTableBussiness
    {
        public FavoriteStockQuoteService(TableGridIdentity headerSchemeIdentity, Field sortField, SortOrder sortOrder, string contextMenuConfig = "")
            : base(headerSchemeIdentity.BoardTypeName, headerSchemeIdentity.BoardType, headerSchemeIdentity.HeadGroupUniqueID)
        {
            SortField = sortField;
            SortOrder = sortOrder;
            if (!string.IsNullOrEmpty(contextMenuConfig))
            {
                SetMenuBussiness(new CommonQuoteMenus(contextMenuConfig));
            }
        }
    }
}
