using System.Collections.Generic;
using Weldalio.Context.Misc;

namespace Product.B2B
{
    /// <summary>
    /// The favourites page: a tab for each list the edition selects by default (the watch list,
    /// the block-same list, the recently viewed, ...), opening on the first.
    /// </summary>
    public class FavouritePage : TabbedPage
    {
        /// <summary>
        /// The ids of the lists shown, in order.
        /// </summary>
        protected virtual List<string> DefaultSelectedTabItems { get; } = new List<string>() { "Favorite", "BlockSameColItem", "Recent" };

        public FavouritePage()
        {
            MakeTabs(PageNames.FavouritesPage, DefaultSelectedTabItems, null);
        }
    }
}
