/*
 * Sets up a table business for a favorites board. It uses the favorites block and an A2DESC sort
 * on the zero quote field. The grid identity comes from the board name and ID with the favorite
 * header type, and the menus are the NewThree favourite menus.
 */
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.DataModel.Business;

namespace Weldalio.Table;

public class NewThreeQuoteService : TableBusinessBase
{
    public NewThreeQuoteService(string boardTypeName, int boardTypeID, bool enableHeaderMenu = true, bool enableHeaderSwitch = false)
    {
        Block = Blocks.my_favourite;
        SortOrder = SortOrder.A2DESC;
        SortField = QuoteFields.zero;
        SetGridIdentity(boardTypeName, boardTypeID, TableServiceProvider.Instance.HeadSchemeService.GetFavoriteType(), false);
        NewThreeFavouriteMenus yaoqianshu = new NewThreeFavouriteMenus();
        SetMenuBussiness(yaoqianshu);
        this.HeaderSupportsSetting = enableHeaderMenu;
        // Header switch menus are created only when the header menu is enabled; otherwise they are
        // left unset here.
        if (enableHeaderMenu) this.HeaderSwitchMenus = new HeaderSwitchMenus(enableHeaderSwitch);
    }
}
