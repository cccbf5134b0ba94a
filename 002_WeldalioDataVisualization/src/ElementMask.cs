/*
 * Overlays a chart with a transparent canvas whose top strip is a title bar built from nested
 * grids and dock panels. The constructor lays out a three-column grid (auto, star, auto) with a
 * fixed title-bar row and an auto row, and stretches a filled background rectangle across all
 * three columns. It then places the left title and other panels in column 0, an indicator and
 * overlap grid in column 1, and a right panel in column 2. AddTopControl picks a panel from the
 * Dock value, RemoveTopControl searches the panels for the control, and a size handler keeps the
 * title grid as wide as the canvas.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.DataVisualization
{
    public class ElementMask : Canvas, IElementMask
    {
        /// <summary>
        /// Root of the title bar, and the only direct child the constructor adds to this canvas.
        /// </summary>
        private readonly Grid _topTitleGrid = new Grid();

        private readonly Grid _indicatorAndOverlapGrid = new Grid();
        private readonly Rectangle _rectangle = new Rectangle() { Height = 20, VerticalAlignment = VerticalAlignment.Top };
        /// <summary>
        /// Title-bar panels set LastChildFill to false so the last control keeps its own width
        /// instead of stretching over the rest of the row.
        /// </summary>
        private readonly DockPanel _topRightPanel = new DockPanel() { Height = ChartHelpers.TitleBarHeight, LastChildFill = false, VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Right };
        private readonly DockPanel _topLeftPanel = new DockPanel() { Height = ChartHelpers.TitleBarHeight, LastChildFill = false, VerticalAlignment = VerticalAlignment.Top };
        private readonly DockPanel _topleftTitle = new DockPanel() { Height = ChartHelpers.TitleBarHeight, LastChildFill = false, VerticalAlignment = VerticalAlignment.Top };
        private readonly DockPanel _topleftOther = new DockPanel() { Height = ChartHelpers.TitleBarHeight, LastChildFill = false, VerticalAlignment = VerticalAlignment.Top };
        private readonly DockPanel _topCenterIndicatorPanel = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, LastChildFill = false };
        private readonly DockPanel _topCenterOverlapPanel = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Left, LastChildFill = false, VerticalAlignment = VerticalAlignment.Top };

        public ElementMask()
        {
            Background = Brushes.Transparent;

            _topTitleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _topTitleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _topTitleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Row 0 holds the title bar at a fixed height, and row 1 sizes to its content, which
            // gives room to the indicator panel that spans both rows.
            _topTitleGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ChartHelpers.TitleBarHeight, GridUnitType.Pixel) });
            _topTitleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _indicatorAndOverlapGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _indicatorAndOverlapGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _indicatorAndOverlapGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ChartHelpers.TitleBarHeight, GridUnitType.Pixel) });
            _indicatorAndOverlapGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Children.Add(_topTitleGrid);
            Canvas.SetTop(_topTitleGrid, 0);
            // Z-index 10 draws the title bar above canvas children that keep the default z-index
            // of 0.
            SetZIndex(_topTitleGrid, 10);

            // The fill is a resource reference, so it follows later changes to the BrushKeys.F2
            // resource.
            _rectangle.SetResourceReference(Shape.FillProperty, BrushKeys.F2);
            _topTitleGrid.Children.Add(_rectangle);
            Grid.SetRow(_rectangle, 0);
            Grid.SetColumn(_rectangle, 0);
            Grid.SetColumnSpan(_rectangle, 3);

            _topLeftPanel.AddChild(_topleftTitle, Dock.Left);
            _topLeftPanel.AddChild(_topleftOther, Dock.Left);
            _topTitleGrid.Children.Add(_topLeftPanel);
            Grid.SetColumn(_topLeftPanel, 0);
            Grid.SetRow(_topLeftPanel, 0);

            _topTitleGrid.Children.Add(_indicatorAndOverlapGrid);
            Grid.SetColumn(_indicatorAndOverlapGrid, 1);
            Grid.SetRow(_indicatorAndOverlapGrid, 0);
            // Spanning both rows lets controls in the center grid grow below the fixed title-bar
            // height into the auto row.
            Grid.SetRowSpan(_indicatorAndOverlapGrid, 2);

            _indicatorAndOverlapGrid.Children.Add(_topCenterIndicatorPanel);
            Grid.SetColumn(_topCenterIndicatorPanel, 0);
            Grid.SetRow(_topCenterIndicatorPanel, 0);
            Grid.SetRowSpan(_topCenterIndicatorPanel, 2);


            _indicatorAndOverlapGrid.Children.Add(_topCenterOverlapPanel);
            Grid.SetColumn(_topCenterOverlapPanel, 1);
            Grid.SetRow(_topCenterOverlapPanel, 0);

            _topTitleGrid.Children.Add(_topRightPanel);
            Grid.SetRow(_topRightPanel, 0);
            Grid.SetColumn(_topRightPanel, 2);

            SizeChanged += ElementMask_SizeChanged;
        }

        /// <summary>
        /// A canvas does not stretch its children, so the title grid's width is set by hand;
        /// without this, the star column would only be as wide as its content.
        /// </summary>
        private void ElementMask_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _topTitleGrid.Width = ActualWidth;

        }


        public Canvas AsCanvas()
        {
            return this;
        }

        public void SetEmptyWidth(double width)
        {
            // The left margin pushes the left panels right by width pixels and leaves that much
            // empty space at the start of the bar.
            _topLeftPanel.Margin = new Thickness(width, 0, 0, 0);
        }

        public void HideTopTitleBar(bool isShow = false)
        {
            // The default of false collapses the bar so it takes no space; passing true shows it.
            _topTitleGrid.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Right goes to the right panel, Top to the indicator panel, and Left to the title or the
        /// other panel depending on IsTitle. Any other value, such as Bottom, goes to the overlap
        /// panel. A control that is already in the chosen panel is not added twice.
        /// </summary>
        public void AddTopControl(UIElement control, Dock dock, bool IsTitle = false)
        {
            if (dock == Dock.Right)
            {
                if (!_topRightPanel.Children.Contains(control))
                {
                    _topRightPanel.AddChild(control, Dock.Right);
                }
            }
            else if (dock == Dock.Top)
            {
                if (!_topCenterIndicatorPanel.Children.Contains(control))
                {
                    _topCenterIndicatorPanel.AddChild(control, Dock.Left);
                }
            }
            else if (dock == Dock.Left)
            {
                if (IsTitle)
                {
                    if (!_topleftTitle.Children.Contains(control))
                    {
                        _topleftTitle.AddChild(control, Dock.Left);
                    }
                }
                else
                {
                    if (!_topleftOther.Children.Contains(control))
                    {
                        _topleftOther.AddChild(control, Dock.Left);
                    }
                }
            }
            else
            {
                if (!_topCenterOverlapPanel.Children.Contains(control))
                {
                    _topCenterOverlapPanel.AddChild(control, Dock.Left);
                }
            }
        }

        public void RemoveTopControl(UIElement control)
        {
            // Panels are checked in a fixed order, and only the first one that holds the control
            // loses it; a control that is in none of them is ignored.
            if (_topLeftPanel.Children.Contains(control))
            {
                _topLeftPanel.Children.Remove(control);
                return;
            }

            if (_topleftTitle.Children.Contains(control))
            {
                _topleftTitle.Children.Remove(control);
                return;
            }

            if (_topleftOther.Children.Contains(control))
            {
                _topleftOther.Children.Remove(control);
                return;
            }

            if (_topRightPanel.Children.Contains(control))
            {
                _topRightPanel.Children.Remove(control);
                return;
            }

            if (_topCenterIndicatorPanel.Children.Contains(control))
            {
                _topCenterIndicatorPanel.Children.Remove(control);
                return;
            }

            if (_topCenterOverlapPanel.Children.Contains(control))
            {
                _topCenterOverlapPanel.Children.Remove(control);
                return;
            }
        }

    }
}
