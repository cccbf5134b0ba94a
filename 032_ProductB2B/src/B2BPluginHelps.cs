/*
 * Gathers the ten B2B plugin directors in one static list and hands the whole list to
 * PluginInfoFactory in a single call from RegistPluguins.
 */
namespace Product.B2B
{
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;
    using System.Collections.Generic;

    public static class B2BPluginHelps
    {
        public static void RegistPluguins()
        {
            PluginInfoFactory.RegistPluguin(B2BpluginDirectors);
        }

        /// <summary>
        /// The static initializer builds this list, so it already holds all ten directors the first
        /// time RegistPluguins runs.
        /// </summary>
        private static List<PluginDirectorBase> B2BpluginDirectors { get; set; } = new List<PluginDirectorBase>
        {
            new MiniChartGroupB2BMTDirector(),
            new FavoriteBlockB2BMTDirector(),
            new TransactionDetailsB2BMTDirector(),
            new ClearanceStockReviewMTDirector(),
            new VeldaFenBoardMTDirector(),
            new VeldaFenProfitMTDirector(),
            new IntradePositionGridMTDirector(),
            new IntradeFavoriteGridMTDirector(),
            new IntradeDealGridMTDirector(),
            new IntradeCanRepealGridMTDirector()
        };
    }
}
