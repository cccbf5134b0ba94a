/*
 * Keeps a first-in, first-out queue of up to 20 security grids. When a new grid arrives at that
 * limit, the oldest grid is cleared later on the UI dispatcher if it is hidden by then. Grids are
 * never queued if their block makes IsSelfBlockOrStrategyBlock true or is my_favourite or
 * industry_type. RemoveQue takes a grid out so it is no longer a candidate for clearing.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets.SecurityGrid
{
    class SecurityGridReleaseResourceManager
    {
        private Queue<SecurityGridWidget> GridQueue = new Queue<SecurityGridWidget>();

        public static SecurityGridReleaseResourceManager Current = new SecurityGridReleaseResourceManager();

        public SecurityGridReleaseResourceManager()
        {
        }
        public void AddQue(SecurityGridWidget grid)
        {
            if (grid.Block.IsSelfBlockOrStrategyBlock() || grid.Block.Equals(Weldalio.DataModel.Business.Blocks.my_favourite) || grid.Block.Equals(Weldalio.DataModel.Business.Blocks.industry_type))
            {
                return;
            }

            // At 20 entries the oldest grid leaves before the new one is added, so the count stays
            // at 20.
            if (GridQueue.Count >= 20)
            {
                SecurityGridWidget que_grid = GridQueue.Dequeue();
                // Clearing waits for ApplicationIdle and checks visibility only then, so a grid
                // shown again in the meantime keeps its content.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    if (!que_grid.IsVisible)
                    {
                        que_grid.Clear();
                    }
                }));
            }
            GridQueue.Enqueue(grid);
        }

        public void RemoveQue(SecurityGridWidget grid)
        {
            // AddQue has no duplicate check, so a grid can be queued more than once; the loop
            // drops every copy.
            if (GridQueue.Contains(grid))
            {
                // Every grid but the match is requeued in its order.
                for (int i = 0, n = GridQueue.Count; i < n; i++)
                {
                    SecurityGridWidget que_grid = GridQueue.Dequeue();
                    if (grid != que_grid)
                    {
                        GridQueue.Enqueue(que_grid);
                    }
                }
            }
        }
    }
}
