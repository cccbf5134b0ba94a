/*
 * Builds the business-client global market page: six market blocks go into the page grid, and each
 * one is shown in a security grid widget made for that block. The futures block also gets its own
 * board type.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.NanoApps;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B
{
    class GlobalMarketPage : Weldalio.NanoApps.LegacyPages.GlobalMarketPage
    {
        #region methods
        protected override void AddSecurityNavitoGrids(Grid grid)
        {
            // The six blocks are placed in pairs: the pairs use 0, 2 and 4 as the first index, and
            // within each pair one block takes 0 as the second index and the other takes 2.
            AddSecurityNavitoGrid(Blocks.GolbalUsa, grid, 0, 0);
            AddSecurityNavitoGrid(Blocks.GolbalAsia, grid, 0, 2);

            AddSecurityNavitoGrid(Blocks.GolbalEurope, grid, 2, 0);
            AddSecurityNavitoGrid(Blocks.GolbalBigChina, grid, 2, 2);

            AddSecurityNavitoGrid(Blocks.GolbalExrate, grid, 4, 0);
            AddSecurityNavitoGrid(Blocks.jinrong_futures, grid, 4, 2);
        }

        protected override Widget create_golobal_by_block_id(Block id)
        {
            Widget grid = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);

            grid.CastGroup = WidgetGroups.InLayout;

            (grid as IBlockSettable).block = id;
            (grid as IFunctionSettable).weldalio_func = weldalio_function.weldalio_arbitrage_settle_price;
            (grid as IFunctionSettable).weldalio_func = weldalio_function.weldalio_all;
            // Only the futures block gets a board type. The other five keep whatever the widget
            // starts with.
            if (id.Equals(Blocks.jinrong_futures))
            {
                (grid as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.GIT_JINRONG_FUTURES_GLOBAL, string.Empty));
            }
            return grid;
        }
        #endregion
    }    
}
