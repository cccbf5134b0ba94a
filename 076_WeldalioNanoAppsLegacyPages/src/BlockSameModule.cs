/*
 * Stacks the block-same toolbar above the grid page, both docked to the top, and sizes the page
 * from the toolbar's saved counts. Each RadioChanged from the toolbar makes the page take the
 * toolbar's current column and row counts, passed column first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public class BlockSameModule : ContentControl
    {
        private DockPanel blockSame_panel = new DockPanel() { LastChildFill = true };
        private BlockSameBar bar = FavoriteManager.Current.CreateBlockSameBar;
        private BlockSameColPage CommonBlockSameColPage;

        public BlockSameModule()
        {
            blockSame_panel.Children.Add(bar);
            CommonBlockSameColPage = FavoriteManager.Current.CreateBlockSameColPage(bar.col_count, bar.row_count, bar);
            blockSame_panel.Children.Add(CommonBlockSameColPage);
            bar.SetValue(DockPanel.DockProperty, Dock.Top);
            CommonBlockSameColPage.SetValue(DockPanel.DockProperty, Dock.Top);
            bar.RadioChanged += OnBarEventHander;
            Content = blockSame_panel;
        }

        public void OnBarEventHander(object sender, FavoriteEventArgs e)
        {
            ((ISetRowCol)CommonBlockSameColPage).SetRowAndCol(bar.col_count, bar.row_count);
        }
    }
}
