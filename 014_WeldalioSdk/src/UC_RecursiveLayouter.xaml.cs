/*
 * Lays out panels as a binary tree. Each RecursiveLayouter is a Border around a Grid that either
 * holds one piece of content or is split into two child RecursiveLayouter cells with a one-pixel
 * splitter between them. SetContent fills a leaf. DivideToChilds turns a node into three rows or
 * three columns (cell, splitter, cell) and returns the two new cells, which callers can split
 * again or fill. ChildCell_0 and ChildCell_1 read the cells back by their child index, so they
 * depend on the order in which DivideToChilds adds children.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;


namespace Weldalio.Sdk
{
    public class RecursiveLayouter : Border
    {
        /// <summary>
        /// There is one splitter per node, reused by every split of that node. It is disabled, so
        /// it draws the divider line but the user cannot drag it to resize.
        /// </summary>
        public  GridSplitter Splitter { get; } = new GridSplitter
        { IsEnabled = false, FocusVisualStyle = null };
        /// <summary>
        /// One star each gives equal shares: in a node 401 pixels wide, the Auto splitter column
        /// takes 1 pixel and each cell gets 200.
        /// </summary>
        static GridLength DefaultLength { get; } = new GridLength(1, GridUnitType.Star);

        public RecursiveLayouter()
        {
            ActualGrid = MakeRootGrid();
            this.SetBackgroundKey(Weldalio.UI.BrushKeys.F1);
            this.Child = ActualGrid;
            BorderThickness = new Thickness(0);

        }
        /// <summary>
        /// 获取第一个格子（家谱中的左子节点）
        /// </summary>
        public RecursiveLayouter ChildCell_0
        {
            get
            {
                // Returns null when the node holds content that is not a RecursiveLayouter, and
                // the indexer throws if the grid has no children.
                return ((ActualGrid.Children[0] as RecursiveLayouter));
            }
        }
        /// <summary>
        /// 获取第二个格子（家谱中的右子节点）
        /// </summary>
        public RecursiveLayouter ChildCell_1
        {
            get
            {
                // Uses index 2 because index 1 is the Splitter. On a node that was never split,
                // the collection has fewer than three children and the indexer throws.
                return ((ActualGrid.Children[2] as RecursiveLayouter));
            }
        }
        /// <summary>
        /// 获得真正的控件Grid(各个面板的内衬)
        /// </summary>
        public Grid ActualGrid { get; }

        /// <summary>
        /// 先清除当前面板子项 再装载内容
        /// </summary>
        /// <param name="content">要放入的内容</param>
        public void SetContent(UIElement content)
        {
            // Clearing also detaches the cells from an earlier split, so ChildCell_0 and
            // ChildCell_1 no longer return them.
            ActualGrid.Children.Clear();
            ActualGrid.Children.Add(content);
        }
        /// <summary>
        /// 分割成两个 平分宽度
        /// </summary>
        /// <param name="dock_position"></param>
        /// <returns></returns>
        public List<RecursiveLayouter> DivideToChildsAverage(Dock dock_position)
        {
            return DivideToChilds(dock_position, DefaultLength, DefaultLength);
        }
        /// <summary>
        /// The same division, each of the two cells kept at least <paramref name="minWidth"/> wide and
        /// <paramref name="minHeight"/> high (076's favourites page; the form of 059's claw layouter).
        /// </summary>
        public List<RecursiveLayouter> DivideToChilds(Dock dock_position, GridLength part1_length, GridLength part2_length, double minWidth, double minHeight)
        {
            var cells = DivideToChilds(dock_position, part1_length, part2_length);
            foreach (var cell in cells)
            {
                cell.MinWidth = minWidth;
                cell.MinHeight = minHeight;
            }
            return cells;
        }

        /// <summary>
        /// 把面板按指定的GridLength分割成两个
        /// </summary>
        /// <param name="dock_position"></param>
        /// <returns></returns>
        public List<RecursiveLayouter> DivideToChilds(Dock dock_position, GridLength part1_length, GridLength part2_length)
        {
            // Old cells, content and definitions are removed here, so splitting a second time
            // replaces the first split.
            ActualGrid.Children.Clear();
            ActualGrid.RowDefinitions.Clear();
            ActualGrid.ColumnDefinitions.Clear();
            List<RecursiveLayouter> cells = new List<RecursiveLayouter>();
            var part1 = new RecursiveLayouter(); // part1
            var part2 = new RecursiveLayouter(); // part2
              
            // Top and Bottom give the same result, with part1 above part2; Left and Right likewise
            // both put part1 on the left. Each named Dock value takes one of the two branches.
            if (dock_position == Dock.Top || dock_position == Dock.Bottom)
            {
                    ActualGrid.RowDefinitions.Add(new RowDefinition { Height = part1_length});
                    ActualGrid.Children.Add(part1);
                    Grid.SetRow(part1, 0);

                    Splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                    Splitter.VerticalAlignment = VerticalAlignment.Center;

                    // The middle row is Auto, so it is exactly as tall as the splitter's 1-pixel
                    // Height set below. The two star rows share whatever space remains.
                    ActualGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    ActualGrid.Children.Add(Splitter);
                    Grid.SetRow(Splitter, 1);
                    Splitter.Height = 1d;
                    Panel.SetZIndex(Splitter, 100);

                    ActualGrid.RowDefinitions.Add(new RowDefinition { Height = part2_length });
                    ActualGrid.Children.Add(part2);
                    Grid.SetRow(part2, 2);

                    cells.Add(part1);
                    cells.Add(part2);
            }
            else if (dock_position == Dock.Left || dock_position == Dock.Right)
            {
                   ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = part1_length });
                   ActualGrid.Children.Add(part1);
                   Grid.SetColumn(part1, 0);

                   Splitter.HorizontalAlignment = HorizontalAlignment.Center;
                   Splitter.VerticalAlignment = VerticalAlignment.Stretch;

                    ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto});
                   ActualGrid.Children.Add(Splitter);
                   Grid.SetColumn(Splitter, 1);
                   Splitter.Width = 1d;
                   Panel.SetZIndex(Splitter, 100);

                    ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = part2_length });
                   ActualGrid.Children.Add(part2);
                   Grid.SetColumn(part2, 2);

                    cells.Add(part1);
                    cells.Add(part2);
               }


            BorderThickness = new Thickness(0);
            return cells;
        }

        private Grid MakeRootGrid()
        {
            return new Grid();
        }
    }
}
