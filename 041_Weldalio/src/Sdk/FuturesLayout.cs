/*
 * Builds a nested, resizable split layout on a WPF Grid. Each layout either holds one piece of
 * content set through SetContent or is divided by DivideToChilds into two child layouts with its
 * GridSplitter between them, and each child can be divided again. DivideToChilds adds the children
 * in a fixed order (first child, splitter, second child), and ChildCell_0 and ChildCell_1 read
 * them back by that position. Dragging stays off until it is enabled through the constructor or
 * IsDragEnabled.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    public class FuturesLayout : Grid
    {
        /// <summary>
        /// Forwards to the splitter, so dragging can be switched on or off before or after
        /// dividing.
        /// </summary>
        public bool IsDragEnabled
        {
            get
            {
                return Splitter.IsEnabled;
            }
            set
            {
                Splitter.IsEnabled = value;
            }
        }
        
        private GridLength DefaultGridLength = new GridLength(1, GridUnitType.Star);

        /// <summary>
        /// One splitter per layout; as a WPF element it can have only one parent, so a layout can
        /// place it only once.
        /// </summary>
        public GridSplitter Splitter { get; } = new GridSplitter()
        {
            IsEnabled = false, FocusVisualStyle = null
        };

        public FuturesLayout()
        {
            this.SetBackgroundKey(BrushKeys.F1);
        }

        public FuturesLayout(bool isEnableSplitter) : this()
        {
            this.Splitter.IsEnabled = isEnableSplitter;
        }

        /// <summary>
        /// Replaces all children, including any splitter and child layouts, but leaves row and
        /// column definitions as they are.
        /// </summary>
        public void SetContent(UIElement uIElement)
        {
            this.Children.Clear();
            this.Children.Add(uIElement);
        }

        /// <summary>
        /// Relies on the child order DivideToChilds sets. Returns null when the first child is not
        /// a FuturesLayout, as after SetContent.
        /// </summary>
        public FuturesLayout ChildCell_0
        {
            get
            {
                return this.Children[0] as FuturesLayout;
            }
        }

        public FuturesLayout ChildCell_1
        {
            get
            {
                // Index 2 skips the splitter at index 1; a layout with fewer than three children
                // makes the indexer throw.
                return this.Children[2] as FuturesLayout;
            }
        }

        /// <summary>
        /// Expects an empty layout, because rows or columns and children are appended, and existing
        /// ones would shift the indices ChildCell_0 and ChildCell_1 depend on. Top and Bottom split
        /// into rows, Left and Right into columns. Dock only picks the direction, so child1 always
        /// gets length1 and the first cell.
        /// </summary>
        public List<FuturesLayout> DivideToChilds(Dock dockPosition, GridLength length1, GridLength length2)
        {
            var ret = new List<FuturesLayout>();
            var child1 = new FuturesLayout();
            var child2 = new FuturesLayout();
            if (dockPosition == Dock.Bottom || dockPosition == Dock.Top)
            {
                this.RowDefinitions.Add(new RowDefinition() { Height = length1 });
                this.Children.Add(child1);
                Grid.SetRow(child1, 0);


                //Splitter在Grid的第index=1的RowDefinition里，且占据一行
                this.Splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.Splitter.VerticalAlignment = VerticalAlignment.Center;
                // The middle row is Auto-sized, so it is exactly as tall as the splitter's height
                // of 1; the high Z-index draws the splitter over the neighbouring cells.
                this.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                this.Children.Add(Splitter);
                Grid.SetRow(Splitter, 1);
                Splitter.Height = 1;
                Panel.SetZIndex(Splitter, 100);


                this.RowDefinitions.Add(new RowDefinition() { Height = length2 });
                this.Children.Add(child2);
                Grid.SetRow(child2, 2);

                ret.Add(child1);
                ret.Add(child2);
            }
            else if (dockPosition == Dock.Left || dockPosition == Dock.Right)
            {
                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = length1 });
                this.Children.Add(child1);
                Grid.SetColumn(child1, 0);

                this.Splitter.HorizontalAlignment = HorizontalAlignment.Center;
                this.Splitter.VerticalAlignment = VerticalAlignment.Stretch;
                // Same pattern for columns: an Auto column as wide as the splitter's width of 1.
                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                this.Children.Add(Splitter);
                Grid.SetColumn(Splitter, 1);
                Splitter.Width = 1;
                Panel.SetZIndex(Splitter, 100);

                this.ColumnDefinitions.Add(new ColumnDefinition() { Width = length2 });
                this.Children.Add(child2);
                Grid.SetColumn(child2, 2);

                ret.Add(child1);
                ret.Add(child2);
            }
            return ret;
        }
    }
}
