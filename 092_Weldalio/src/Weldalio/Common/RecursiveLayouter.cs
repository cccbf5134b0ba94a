/*
 * Builds nested split layouts. Each RecursiveLayouter is a Border around a Grid that either holds
 * one content element through SetContent, or is split by DivideToChilds into two new
 * RecursiveLayouter cells with a 1-unit divider between them. Each returned cell is itself a
 * layouter, so splitting it again builds a tree of splits. RefreshByMoney is a separate static
 * event hub: trigger calls every subscriber of OnRefresh and does nothing when there are none.
 */
using System;
using System.Collections.Generic;

using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Weldalio.Common
{
    public class RecursiveLayouter : Border
    {
        public RecursiveLayouter()
        {
            this.ActualGrid = MakeRootGrid();

            this.SetBackgroundKey(BrushKeys.F1);
            this.Child = ActualGrid;
            this.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// The child layouters sit at indexes 0 and 2, with the splitter at index 1. This holds
        /// after a DivideToChilds call with no later SetContent.
        /// </summary>
        public RecursiveLayouter ChildCell_0 { get { return ActualGrid.Children[0] as RecursiveLayouter; } }
        public RecursiveLayouter ChildCell_1 { get { return ActualGrid.Children[2] as RecursiveLayouter; } }

        public Grid ActualGrid { get; }
        /// <summary>
        /// Disabled, so it cannot be dragged and works only as a thin divider line. Every
        /// DivideToChilds call reuses this same instance, which works because the Grid's children
        /// are cleared first.
        /// </summary>
        public GridSplitter Splitter { get; } = new GridSplitter { IsEnabled = false };

        /// <summary>
        /// Removes every existing child, including child layouters and the splitter, so ChildCell_0
        /// and ChildCell_1 stop returning cells. Row and column definitions are kept, so after an
        /// earlier split the content lands in row and column 0 with the first part's size.
        /// </summary>
        public void SetContent(UIElement content)
        {
            ActualGrid.Children.Clear();
            ActualGrid.Children.Add(content);
        }

        /// <summary>
        /// Both parts get 1*, so they share the space evenly. For example, 400 units high leaves
        /// 399 after the 1-unit splitter, which gives 199.5 per part.
        /// </summary>
        public List<RecursiveLayouter> DivideToChildsAverage(Dock dock_position)
        {
            return DivideToChilds(dock_position, DefaultLength, DefaultLength);
        }

        /// <summary>
        /// Adds three rows (Top/Bottom) or three columns (Left/Right): part1, an Auto-sized
        /// splitter, and part2. Old cells, content and definitions are removed first, so a second
        /// call replaces the first split. Any other dock value returns an empty list. Top
        /// and Bottom give the same result, and so do Left and Right.
        /// </summary>
        public List<RecursiveLayouter> DivideToChilds(Dock dock_position, GridLength part1_length, GridLength part2_length)
        {
            ActualGrid.Children.Clear();
            ActualGrid.RowDefinitions.Clear();
            ActualGrid.ColumnDefinitions.Clear();

            List<RecursiveLayouter> result = new List<RecursiveLayouter>();

            RecursiveLayouter brd_main_1 = new RecursiveLayouter();
            RecursiveLayouter brd_main_2 = new RecursiveLayouter();

            if (dock_position == Dock.Top || dock_position == Dock.Bottom)
            {
                ActualGrid.RowDefinitions.Add(new RowDefinition { Height = part1_length });
                ActualGrid.Children.Add(brd_main_1);
                Grid.SetRow(brd_main_1, 0);

                Splitter.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                Splitter.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                ActualGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                ActualGrid.Children.Add(Splitter);
                Grid.SetRow(Splitter, 1);

                // Height 1 in the Auto row makes the divider one unit thick, and ZIndex 100 draws
                // it above both cells.
                Splitter.Height = 1;
                Panel.SetZIndex(Splitter ,100);

                ActualGrid.RowDefinitions.Add(new RowDefinition { Height = part2_length });
                ActualGrid.Children.Add(brd_main_2);
                Grid.SetRow(brd_main_2, 2);

                result.Add(brd_main_1);
                result.Add(brd_main_2);
            }
            else if (dock_position == Dock.Left || dock_position == Dock.Right)
            {
                ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = part1_length });
                ActualGrid.Children.Add(brd_main_1);
                Grid.SetColumn(brd_main_1, 0);

                Splitter.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                Splitter.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                ActualGrid.Children.Add(Splitter);
                Grid.SetColumn(Splitter, 1);

                Splitter.Width = 1;
                Panel.SetZIndex(Splitter, 100);

                ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = part2_length });
                ActualGrid.Children.Add(brd_main_2);
                Grid.SetColumn(brd_main_2, 2);

                result.Add(brd_main_1);
                result.Add(brd_main_2);
            }

            this.BorderThickness = ThickNessHelper.zero;

            return result;
        }

        /// <summary>
        /// Returns a grid with no definitions, so its single implicit cell holds whatever
        /// SetContent adds.
        /// </summary>
        Grid MakeRootGrid()
        {
            Grid result = new Grid();
            return result;
        }

        static GridLength DefaultLength { get; } = new GridLength(1, GridUnitType.Star);
    }

    public static class RefreshByMoney
    {

        /// <summary>
        /// Static, so subscribers stay referenced until they unsubscribe.
        /// </summary>
        public static event Action OnRefresh;

        /// <summary>
        /// Runs on the caller's thread and returns only after every handler has run.
        /// </summary>
        public static void trigger()
        {
            OnRefresh?.Invoke();
        }
    }
}
