/*
 * Provides a replaceable static factory: FavouriteManager.Current holds an IFavouriteInstance,
 * which defaults to FavouriteInstanceB2C, whose members construct the bar, page, module, widget
 * and grid objects.
 */
using Weldalio.Core;

namespace Weldalio.NanoApps.LegacyPages
{
    public class FavouriteManager
    {
        /// <summary>
        /// The setter lets another IFavouriteInstance replace the default, and any caller that
        /// reads Current after that assignment gets the replacement.
        /// </summary>
        public static IFavouriteInstance Current { get;set; } = new FavouriteInstanceB2C();
    }

    public class FavouriteInstanceB2C : IFavouriteInstance
    {
        /// <summary>
        /// Each getter builds a new object, so reading the property twice yields two distinct
        /// instances.
        /// </summary>
        public BlockSameBar CreateBlockSameBar { get => new BlockSameBar(); }
        public BlockSameColPage CreateBlockSameColPage(int col,int row,BlockSameBar _bar) { return new BlockSameColPage(col,row,_bar); }
        public BlockSameModule CreateBlockSameModule { get => new BlockSameModule(); }
        public FavoriteBlockModule CreateFavoriteBlockModule { get => new FavoriteBlockModule();}
        public FavoriteBlockStockGridCtrl CreateFavoriteBlockStockGridCtrl { get => new FavoriteBlockStockGridCtrl(); }
        public LimitUpAnalyseItemBlockModule CreatelimitUpAnalyseGridCtrl { get => new LimitUpAnalyseItemBlockModule(); }
        public FavoriteModule CreateFavoriteModule { get => new FavoriteModule();}

        public SingleBlockColWidget CreateSingleBlockColWidget(BlockSameBar _bar, Block block, int i)
        {
            return new SingleBlockColWidget(_bar,block,i);
        }
    }
}
