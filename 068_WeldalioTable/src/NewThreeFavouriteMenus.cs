/*
 * Quote context menu set that passes FavouriteMenus to the shared base and names the XML resource
 * holding its configuration.
 */
namespace Weldalio.Table
{
    class NewThreeFavouriteMenus : CommonQuoteMenus
    {
        public NewThreeFavouriteMenus() : base(typeof(FavouriteMenus))
        {
        }

        public override string GetConfigPath()
        {
            return "Weldalio.Table.Modules.Quotation.Internal.UI.Configurations.ContextMenu.NewThreeFavouriteMenuConfig.xml";
        }
    }
}
