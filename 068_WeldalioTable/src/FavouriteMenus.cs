namespace Weldalio.Table
{
    /// <summary>
    /// The favourites block's context menu: the common quote menu read from the favourites'
    /// configuration (the one BlockSameMenus names for my_favourite).
    /// </summary>
    public class FavouriteMenus : CommonQuoteMenus
    {
        public FavouriteMenus() : base(typeof(FavouriteMenus))
        {
        }

        public override string GetConfigPath()
        {
            return "Weldalio.Table.Modules.Quotation.Internal.UI.Configurations.ContextMenu.FavouriteMenuConfig.xml";
        }
    }
}
