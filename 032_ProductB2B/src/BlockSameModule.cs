/*
 * Stacks a BlockSameBar above a BlockSameColPage in a dock panel and keeps the two in step. Each
 * RadioChanged event from the bar pushes the bar's current col_count and row_count into the page
 * through ISetRowCol.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

namespace Product.B2B
{
    internal class BlockSameModule: ContentControl
    {
        private DockPanel blockSame_panel = new DockPanel { LastChildFill = true };
        private BlockSameBar bar = new BlockSameBar();
        private BlockSameColPage CommonBlockSameColPage;
        public BlockSameModule()
        {
            blockSame_panel.Children.Add(bar);
            // The page starts from the bar's counts at construction, so both agree before any
            // radio change.
            CommonBlockSameColPage = new BlockSameColPage(bar.col_count, bar.row_count,bar);
            blockSame_panel.Children.Add(CommonBlockSameColPage);
            DockPanel.SetDock(bar, Dock.Top);
            DockPanel.SetDock(CommonBlockSameColPage, Dock.Top);
            bar.RadioChanged += new BlockSameBar.BarEventHandler(OnBarEventHander);
            Content = blockSame_panel;
        }
        /// <summary>
        /// Ignores the event arguments and rereads both counts from the bar, passing columns before
        /// rows.
        /// </summary>
        public void OnBarEventHander(object sender, FavoriteEventArgs e)
        {
            ((ISetRowCol)CommonBlockSameColPage).SetRowAndCol(bar.col_count, bar.row_count);
        }
    }
}
