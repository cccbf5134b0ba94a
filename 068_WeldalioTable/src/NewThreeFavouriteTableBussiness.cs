/*
 * Builds a table model that starts on the favourites block with no sort field and no sort order.
 * The third grid identity value comes from HeadSchemeService's favourite type, and the menus come
 * from NewThreeFavouriteMenus. Header switch menus are created only when the header menu is
 * enabled. Unlike the other favourites models, it adds no order panel or property-change handling.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Widgets.WeldalioTable.InternalModule;

namespace Weldalio.Table
{
    public class NewThreeFavouriteTableBussiness : TableBusinessBase
    {
        public NewThreeFavouriteTableBussiness(
            string boardTypeName,
            int boardTypeID,
            bool enableHeaderMenu = true,
            bool enableHeaderSwitch = false)
        {
            this.Block = Blocks.my_favourite;
            this.SortOrder = SortOrder.no;
            this.SortField = QuoteFields.zero;
            this.SetGridIdentity(boardTypeName, boardTypeID, TableInternalInstance.Instance.HeadSchemeService.GetFavoriteType());

            NewThreeFavouriteMenus favouriteMenu = new NewThreeFavouriteMenus();
            this.SetMenuBussiness(favouriteMenu);

            this.HeaderSupportsSetting = enableHeaderMenu;
            if (enableHeaderMenu)
            {
                this.HeaderSwitchMenus = new HeaderSwitchMenus(enableHeaderSwitch);
            }
        }
    }
}
