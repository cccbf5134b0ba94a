using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.LayoutManager.Controls;
using Weldalio.LayoutManager.Layout;
using Weldalio.LayoutManager.Model;
using Weldalio.UI.Controls;

namespace Weldalio.LayoutManager
{
    /// <summary>
    /// Shows a layout tree: panels and pane groups as grids split by grid splitters, panes as
    /// tabs of their anchorables. Where the page may be edited (DisplayMode Docking or Auto),
    /// splitters resize, a tab's header floats (button or drag) and closes its content, and
    /// floating windows dropped on a pane dock there. Each change of the layout raises
    /// LayoutEditted.
    /// </summary>
    public class DockingManager : ContentControl, ILayoutRootHost
    {
        private readonly List<LayoutAnchorableControl> _views = new List<LayoutAnchorableControl>();
        private LayoutRoot _layout;
        private int _layoutFlag;
        private DisplayModel _displayMode = DisplayModel.Docking;
        private double _gridSplitterWidth;
        private double _gridSplitterHeight;
        private bool _renderQueued;
        private bool _storingSizes;

        public DockingManager()
        {
            Focusable = false;
            ((DockingPoolCenter)LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>()).Register(this);
            Layout = new LayoutRoot();
        }

        /// <summary>
        /// The name of the page the manager shows (its layout file is named after it).
        /// </summary>
        public string DockingName { get; set; }

        public LayoutRoot Layout
        {
            get => _layout;
            set
            {
                if (_layout != null)
                    _layout.Updated -= Layout_Updated;
                _layout = value ?? new LayoutRoot();
                _layout.LayoutFlag = _layoutFlag;
                _layout.DisplayMode = _displayMode;
                _layout.Updated += Layout_Updated;
                QueueRender();
            }
        }

        /// <summary>
        /// DockingLayoutMarks that the contents of this page carry.
        /// </summary>
        public int LayoutFlag
        {
            get => _layoutFlag;
            set
            {
                _layoutFlag = value;
                _layout.LayoutFlag = value;
            }
        }

        public DisplayModel DisplayMode
        {
            get => _displayMode;
            set
            {
                _displayMode = value;
                _layout.DisplayMode = value;
                QueueRender();
            }
        }

        public double GridSplitterWidth
        {
            get => _gridSplitterWidth;
            set
            {
                _gridSplitterWidth = value;
                QueueRender();
            }
        }

        public double GridSplitterHeight
        {
            get => _gridSplitterHeight;
            set
            {
                _gridSplitterHeight = value;
                QueueRender();
            }
        }

        /// <summary>
        /// Options the pages set. Tabs not in front are not shown (their widgets leave the visual
        /// tree), pane groups may run across their panel, and a floating window without a stored
        /// size takes its widget's size, whatever these say.
        /// </summary>
        public bool IsVirtualizingAnchorable { get; set; }

        public bool IsVirtualizingDocument { get; set; }

        public bool AllowMixedOrientation { get; set; }

        public bool AutoWindowSizeWhenOpened { get; set; }

        public bool AutoHide { get; set; }

        public event EventHandler LayoutEditted;

        public IEnumerable<T> GetLayoutContentFromRootPanel<T>() where T : LayoutContent
        {
            return _layout.Descendents<T>().ToList();
        }

        internal bool IsEditable => _displayMode == DisplayModel.Docking || _displayMode == DisplayModel.Auto;

        internal void QueueRender()
        {
            if (_renderQueued)
                return;
            _renderQueued = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Render));
        }

        private void Layout_Updated(object sender, EventArgs e)
        {
            if (!_storingSizes)
                QueueRender();
            LayoutEditted?.Invoke(this, EventArgs.Empty);
        }

        private void Render()
        {
            _layout.CollectGarbage();
            _renderQueued = false;
            foreach (var view in _views)
                view.Release();
            _views.Clear();
            var style = (StyleCenter)LayoutCenterFactory.Instance.GetSingletonCenter<IStyleCenter>();
            style.StyleArea(this);
            Content = _layout.RootPanel == null ? null : Build(_layout.RootPanel, style);
        }

        private UIElement Build(ILayoutElement element, StyleCenter style)
        {
            if (element is LayoutAnchorablePane pane)
                return BuildPane(pane, style);
            var group = (LayoutOrientableGroup)element;
            var grid = new Grid();
            var children = group.Children.OfType<LayoutPositionableGroup>().ToList();
            var cells = new List<DefinitionBase>();
            for (var i = 0; i < children.Count; i++)
            {
                if (i > 0)
                {
                    var splitter = new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Background = Brushes.Transparent,
                        Focusable = false,
                        IsEnabled = IsEditable,
                    };
                    style.StyleSplitter(splitter);
                    splitter.DragCompleted += (sender, e) => StoreSizes(group, children, cells);
                    AddCell(grid, group.IsVertical, new GridLength(group.IsVertical ? GridSplitterHeight : GridSplitterWidth), splitter);
                }
                var length = group.IsVertical ? children[i].DockHeight : children[i].DockWidth;
                cells.Add(AddCell(grid, group.IsVertical, length, Build(children[i], style)));
            }
            return grid;
        }

        private static DefinitionBase AddCell(Grid grid, bool vertical, GridLength length, UIElement element)
        {
            DefinitionBase cell;
            if (vertical)
            {
                var row = new RowDefinition { Height = length };
                grid.RowDefinitions.Add(row);
                Grid.SetRow(element, grid.RowDefinitions.Count - 1);
                cell = row;
            }
            else
            {
                var column = new ColumnDefinition { Width = length };
                grid.ColumnDefinitions.Add(column);
                Grid.SetColumn(element, grid.ColumnDefinitions.Count - 1);
                cell = column;
            }
            grid.Children.Add(element);
            return cell;
        }

        /// <summary>
        /// After a splitter moved, each child keeps the size it shows now (in stars for star
        /// sizes, in pixels for pixel sizes), so that the saved layout keeps it.
        /// </summary>
        private void StoreSizes(LayoutOrientableGroup group, List<LayoutPositionableGroup> children, List<DefinitionBase> cells)
        {
            _storingSizes = true;
            try
            {
                for (var i = 0; i < children.Count; i++)
                {
                    var old = group.IsVertical ? children[i].DockHeightLength : children[i].DockWidthLength;
                    if (old.Unit == DockLength.Auto)
                        continue;
                    var shown = group.IsVertical ? ((RowDefinition)cells[i]).ActualHeight : ((ColumnDefinition)cells[i]).ActualWidth;
                    var length = new DockLength(shown, old.Unit);
                    if (group.IsVertical)
                        children[i].SetDockHeight(length);
                    else
                        children[i].SetDockWidth(length);
                }
            }
            finally
            {
                _storingSizes = false;
            }
        }

        private UIElement BuildPane(LayoutAnchorablePane pane, StyleCenter style)
        {
            var tabs = new TabControl { Padding = new Thickness(0), BorderThickness = new Thickness(0), Background = Brushes.Transparent };
            var selected = pane.SelectedContent;
            foreach (var anchorable in pane.Children)
            {
                var view = new LayoutAnchorableControl(anchorable);
                _views.Add(view);
                var item = new TabItem { Header = BuildHeader(anchorable, anchorable == selected, style), Content = view, Tag = anchorable };
                tabs.Items.Add(item);
                if (anchorable == selected)
                    tabs.SelectedItem = item;
            }
            tabs.SelectionChanged += (sender, e) =>
            {
                if (e.OriginalSource != tabs || !(tabs.SelectedItem is TabItem front))
                    return;
                pane.Select((LayoutAnchorable)front.Tag);
                foreach (TabItem item in tabs.Items)
                    style.StyleHeader((Border)item.Header, (TextBlock)((Panel)((Border)item.Header).Child).Children[0], item == front);
            };
            var border = new Border { Child = tabs, Tag = pane, BorderThickness = new Thickness(1) };
            style.StylePane(border);
            return border;
        }

        private Border BuildHeader(LayoutContent content, bool selected, StyleCenter style)
        {
            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(LayoutContent.Title)) { Source = content });
            var marks = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            content.HeaderHost = marks;
            var bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(title);
            bar.Children.Add(marks);
            if (IsEditable && content.CanFloat)
                bar.Children.Add(HeaderButton("⧉", content.Float));
            if (IsEditable && content.CanClose)
                bar.Children.Add(HeaderButton("✕", content.Close));
            var header = new Border { Child = bar, Padding = new Thickness(2, 1, 2, 1) };
            if (IsEditable && content.CanFloat)
                DragOut(header, content);
            style.StyleHeader(header, title, selected);
            return header;
        }

        private static Button HeaderButton(string symbol, Action act)
        {
            var button = new TransparentButton { Content = symbol, Padding = new Thickness(4, 0, 4, 0), Focusable = false };
            button.Click += (sender, e) => act();
            return button;
        }

        /// <summary>
        /// Dragging the header past the system's drag distance floats the content under the mouse.
        /// </summary>
        private static void DragOut(FrameworkElement header, LayoutContent content)
        {
            Point? start = null;
            header.MouseLeftButtonDown += (sender, e) => start = e.GetPosition(header);
            header.MouseLeftButtonUp += (sender, e) => start = null;
            header.MouseMove += (sender, e) =>
            {
                if (start == null || e.LeftButton != MouseButtonState.Pressed)
                    return;
                var moved = e.GetPosition(header) - start.Value;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                start = null;
                LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>().FloatLayoutContentWidthStarDrag(content, true);
            };
        }
    }
}
