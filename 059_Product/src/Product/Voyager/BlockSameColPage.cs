/*
 * Lays out up to 16 block-column widgets in a col × row grid. The widgets and their block and
 * color assignments are held on the FavoriteBar, so they outlive any one page instance. The
 * constructor and SetRowAndCol both go through create_globalpage, which creates the widgets once,
 * builds this page's Grid once, and then places, shows or collapses each widget and gives it a
 * block and brush key. Blocks come from bar.PositionSameCol when it has entries; otherwise a
 * default layout is built from the block stock list, with the favourites block in the first cell.
 * Both maps are saved through ini_file after each relayout, and clicking a widget moves the single
 * highlight to it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Generic;
using System.Linq;

namespace Product.Voyager
{
    class BlockSameColPage : System.Windows.Controls.UserControl,ISetRowCol
    {
        /// <summary>
        /// Holds the shared widget cache (memeoryDataGrid) and the position and color maps that
        /// this page reads and rewrites.
        /// </summary>
        FavoriteBar bar;
        Grid grid;
        /// <summary>
        /// The one widget drawn with the InLayout group highlight; it is null until one is created
        /// here or clicked.
        /// </summary>
        SingleBlockColWidget selected_grid;


        /// <summary>
        /// SetRowAndCol must run before Content is assigned, because grid is only created inside
        /// create_globalpage.
        /// </summary>
        public BlockSameColPage(int col, int row, FavoriteBar _bar)
        {
            bar = _bar;
            SetRowAndCol(col, row);
            this.Content = grid;
        }
        #region ISetRowCol 成员

        public void  SetRowAndCol(int Col, int Row)
        {
            create_globalpage(Col, Row, bar);
        }
        #endregion
        
       
        void handle_preview_singleblock_mouse_down(object sender, MouseButtonEventArgs e)
        {
            var activeElement = sender as SingleBlockColWidget;
            if (activeElement != null)
            {
                // Clicking the already selected widget does nothing; otherwise the old highlight
                // is cleared before the new one is set, so at most one widget is highlighted.
                if (selected_grid == null || selected_grid != activeElement)
                {
                    if (selected_grid != null)
                        selected_grid.set_group_type(WidgetGroups.NoGroup);
                    activeElement.set_group_type(WidgetGroups.InLayout);
                    selected_grid = activeElement;
                }
            }
        }


        /// <summary>
        /// 版块等列
        /// </summary>
        void create_globalpage(int col, int row, FavoriteBar bar)
        {
            try
            {
                // The 16 widgets are created only when the bar has no cache yet; a later page that
                // reuses the bar's cache gets neither the first-cell highlight nor a mouse-down
                // handler from this block.
                if (bar.memeoryDataGrid == null || bar.memeoryDataGrid.Count == 0)
                {
                    bar.memeoryDataGrid=new Dictionary<int, FrameworkElement>();
                    for (int index = 0; index < 16; index++)
                    {
                        var blockCol=new SingleBlockColWidget(bar,Blocks.bad,index);;
                        if (index==0)
                        {
                            selected_grid = blockCol;
                            selected_grid.set_group_type(WidgetGroups.InLayout);
                        }
                        blockCol.PreviewMouseDown += handle_preview_singleblock_mouse_down;
                        bar.memeoryDataGrid[index] = blockCol;
                    }
                }
                // The Grid is built once per page and receives all 16 cached widgets; a later call
                // for the same size returns early, comparing against the grid's row and column
                // definition counts.
                if (grid == null)
                {
                    grid = new Grid();
                    for (int index = 0; index < 16; index++)
                    {
                        grid.Children.Add(bar.memeoryDataGrid[index]);
                    }
                    grid.SetBackgroundKey("Brush.Module");
                }
                else
                {
                    if (row == grid.RowDefinitions.Count && col == grid.ColumnDefinitions.Count)
                        return;
                }
                grid.set_grid_column_row(col, row);
                var positionBlocks = bar.PositionSameCol;
                // Number of visible cells: col 4 and row 3 give 12, so widgets 12 to 15 are
                // collapsed.
                int number = (col * row);
                if (positionBlocks != null && positionBlocks.Count > 0)
                {
                    // If saved positions exist but no colors, each of the 16 slots gets the
                    // default module brush key, and that color map is saved right away.
                    if (bar.PositionSameColColor==null||bar.PositionSameColColor.Count==0)//没有色带的块
                    {
                        if (bar.PositionSameColColor == null)
                            bar.PositionSameColColor = new Dictionary<int, string>();
                        for (int index = 0; index < 16; index++)
                        {
                            bar.PositionSameColColor[index]="Brush.Module";
                        }
                        ini_file.CreatePositionColorXml(bar.row_count, bar.col_count, bar.PositionSameColColor);
                    }

                    for (var index = 0; index < bar.memeoryDataGrid.Count; index++)
                    {
                        // Each widget is handled in its own try, so an error on one cell, such as
                        // a position map with fewer entries than cells, leaves the rest to be laid
                        // out.
                        try
                        {
                            // index + 1 > number is the same as index >= number, the first index
                            // outside the col × row cells.
                            if (index + 1 > number)
                            {
                                bar.memeoryDataGrid[index].Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else
                            {
                                // The cell comes from the key of the index-th entry in the
                                // dictionary's enumeration order, while the block below is looked
                                // up by key index; with col 4, key 6 lands at row 1, column 2.
                                var temp = positionBlocks.ElementAt(index);
                                int row_index = temp.Key / col;
                                temp = positionBlocks.ElementAt(index);
                                int col_index = temp.Key % col;
                                var widget = bar.memeoryDataGrid[index];
                                Grid.SetColumn(widget, col_index);
                                Grid.SetRow(widget, row_index);
                                (widget as IIndexSettable).index = index;
                                (widget as IBlockSettable).block = new Block() { id = positionBlocks[index].id, name = positionBlocks[index].name };

                                 // A color key that Theme cannot resolve to a brush is replaced by
                                 // Brush.Module, both on the widget and in the saved map.
                                 var Brush = Theme.ResourceBrush(bar.PositionSameColColor.ElementAt(index).Value);
                                 if (bar.PositionSameColColor == null || bar.PositionSameColColor.Count == 0 || Brush == null)//没有色带的块
                                 {
                                     bar.PositionSameColColor[index] = "Brush.Module";
                                     (widget as IColorSettable).BrusheKey = "Brush.Module";
                                 }
                                 else
                                 {
                                     (widget as IColorSettable).BrusheKey = bar.PositionSameColColor.ElementAt(index).Value;
                                 }
                                widget.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // With no saved positions a fresh layout is generated: all 16 colors take the
                    // default, the favourites block fills cell 0 at row 0, column 0, and cells 1
                    // to 15 take blocks from the stock list in order.
                    bar.PositionSameCol = new Dictionary<Int32, Block>();
                    bar.PositionSameColColor = new Dictionary<int, string>();
                    for (int xx = 0; xx < 16; xx++)
                    {
                        bar.PositionSameColColor[xx] = "Brush.Module";
                    }
                    bar.PositionSameCol[0] = Blocks.my_favourite;
                    var widget = bar.memeoryDataGrid[0];
                    (widget as IBlockSettable).block = Blocks.my_favourite;
                    (widget as IIndexSettable).index = 0;
                    Grid.SetColumn(widget, 0);
                    Grid.SetRow(widget,0); 
                    var blocklist = BlockStockManager.current.GetBlockList();
                    for (var index = 0; index < bar.memeoryDataGrid.Count-1; index++)
                    {
                        // Loop index i fills cell i + 1 with stock block i; with col 4, index 4
                        // fills cell 5 at row 1, column 1.
                        var row_index = ( index+1) / col;
                        var col_index = (index+1) % col;
                        var bk = Blocks.bad;

                        try
                        {
                            // Cells beyond the end of the stock list get Blocks.bad.
                            if (index + 1 > blocklist.Count)
                            {
                                bk = Blocks.bad;
                            }
                            else
                            {
                                var blockStock = blocklist[index];
                                bk = new Block() { id = blockStock.id, name = blockStock.name };
                            }

                            var widget1 = bar.memeoryDataGrid[index + 1];
                            Grid.SetColumn(widget1, col_index);
                            Grid.SetRow(widget1, row_index);
                            // Cells at or past col × row are positioned but collapsed, and their
                            // widget keeps its old block; the map still records bk for them until
                            // the loop below.
                            if (index + 1 >= number)
                            {
                                widget1.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else
                            {
                                widget1.Visibility = System.Windows.Visibility.Visible;
                                (widget1 as IBlockSettable).block = bk;
                                (widget1 as IIndexSettable).index = index+1;
                            }
                        }
                        catch
                        { 
                        
                        }
                        bar.PositionSameCol[index+1] = bk;
                    }

                    // Every slot from col × row up to 15 is overwritten with Blocks.bad, so only
                    // visible cells keep a real block in the saved map; when col × row is 16 or
                    // more, nothing changes.
                    for (var index = (col * row); index < 16; index++)
                    {
                        bar.PositionSameCol[index] = Blocks.bad;
                    }
                }

                // Both maps are saved with the bar's own row_count and col_count, not with the col
                // and row passed in.
                ini_file.CreatePositionXml(bar.row_count, bar.col_count, bar.PositionSameCol);
                ini_file.CreatePositionColorXml(bar.row_count, bar.col_count, bar.PositionSameColColor);
            }
            catch (Exception e)
            {
            }
        }


    }
}
