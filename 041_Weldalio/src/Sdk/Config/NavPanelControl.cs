/*
 * Builds the control's layout in the constructor. A footer is docked at the bottom and _root fills
 * the rest, holding the header, a scroll viewer over _groupsPanel, a separate thin ScrollBar kept
 * in step with the viewer, and the hidden confirmation overlay on top. Wiring that needs the
 * control to be loaded happens in Loaded: the adorner layer and the preview mouse handlers.
 */
using Weldalio.Context;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.Sdk.WeldalioContextHelper;
using Microsoft.Scripting.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using UIElement = System.Windows.UIElement;

namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 目录菜单面板 - 支持组/页的两级拖放排序
    /// 可复用，施加 Groups 绑定即可
    /// </summary>
    public partial class NavPanelControl : UserControl
    {
        /// <summary>
        /// _clawEntryPrefix is read first so user ids are known before any row is built. _root is
        /// created after BuildTailer, BuildHeader and BuildDeleteOverlay, which do not use it.
        /// </summary>
        public NavPanelControl()
        {
            var clawEntry = WeldalioContext.GetInterface<IClawEntry>();
            _clawEntryPrefix = clawEntry.ClawEntryPrefix;
            var dockPanel = new DockPanel() { LastChildFill = true, Margin = new Thickness(12, 12, 0, 12) };
            // The footer is docked first. _root is the last child and fills the remaining space
            // through LastChildFill.
            dockPanel.AddChild(BuildTailer(), Dock.Bottom);

            var header = BuildHeader();

            _groupsPanel = new StackPanel();
            // The viewer's own scrollbar is hidden, and the ScrollBar below takes its place.
            _scrollViewer = new ScrollViewerNonSpace
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Content = _groupsPanel
            };
            ScrollBar scrollBar = new ScrollBar
            {
                Orientation = Orientation.Vertical,
                MaxWidth = 6,
                Width = 6
            };
            scrollBar.SetBackgroundKey(BrushKeys.Transparent);

            // Adjusts the template after loading: the first child is narrowed to 8 px, the arrow
            // RepeatButtons are hidden, and the thumb gets the rounded template.
            scrollBar.Loaded += (s, e) =>
            {
                // 查找并设置滚动条的大小
                if (VisualTreeHelper.GetChildrenCount(scrollBar) > 0)
                {
                    var scrollBarChild = VisualTreeHelper.GetChild(scrollBar, 0) as FrameworkElement;
                    if (scrollBarChild != null)
                    {
                        scrollBarChild.Width = 8;
                        scrollBarChild.MaxWidth = 8;
                    }

                    if (scrollBarChild is Grid scrollBarGrid)
                    {
                        scrollBarGrid.SetBackgroundKey(BrushKeys.Transparent);
                    }
                }

                foreach (var repeatButton in FindVisualChildren<RepeatButton>(scrollBar))
                {
                    repeatButton.Visibility = Visibility.Collapsed;
                }

                // 设置thumb
                var track = scrollBar.Template.FindName("PART_Track", scrollBar) as Track;
                if (track?.Thumb != null)
                {
                    track.Thumb.Template = new ControlTemplate(typeof(Thumb))
                    {
                        VisualTree = CreateThumbVisualTree()
                    };
                }
            };

            // Scrolling pushes range, page size and position to the bar. The bar's ValueChanged
            // scrolls back only when its value really changes, so the two settle.
            _scrollViewer.ScrollChanged += (s, e) =>
            {
                scrollBar.Maximum = _scrollViewer.ScrollableHeight;
                scrollBar.ViewportSize = _scrollViewer.ViewportHeight;
                scrollBar.Value = _scrollViewer.VerticalOffset;
            };

            scrollBar.ValueChanged += (s, e) =>
            {
                _scrollViewer.ScrollToVerticalOffset(scrollBar.Value);
            };

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Grid.SetRow(header, 0);
            Grid.SetRow(_scrollViewer, 1);

            grid.Children.Add(header);
            grid.Children.Add(_scrollViewer);

            var groupBorder = new Border
            {
                BorderThickness = new Thickness(1),
                Child = grid
            };
            groupBorder.SetBorderBrushKey(BrushKeys.L2);

            var listGrid = new Grid();
            listGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            listGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Grid.SetColumn(groupBorder, 0);
            Grid.SetColumn(scrollBar, 1);

            listGrid.Children.Add(groupBorder);
            listGrid.Children.Add(scrollBar);

            // 删除拦截遮罩
            _deleteOverlay = BuildDeleteOverlay();
            // The overlay is added after the list, so it lies above it when visible.
            _deleteOverlay.Visibility = Visibility.Collapsed;

            _root = new Grid() { Margin = new Thickness(0, 0, 0, 12) };
            _root.SetBackgroundKey(BrushKeys.F1);
            _root.Children.Add(listGrid);
            _root.Children.Add(_deleteOverlay);
            dockPanel.AddChild(_root, Dock.Bottom);
            this.Content = dockPanel;

            Loaded += (s, e) =>
            {
                // The adorner layer exists only once the control is in a visual tree. Without one,
                // the insertion line is not drawn.
                _adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (_adornerLayer != null)
                {
                    _adorner = new DropLineAdorner(this);
                    _adornerLayer.Add(_adorner);
                    _adorner.Visibility = Visibility.Collapsed;
                }
                // Preview events on _root see every move and release before the rows' own handlers
                // do.
                _root.PreviewMouseMove += OnGlobalMouseMove;
                _root.PreviewMouseLeftButtonUp += OnGlobalMouseUp;
                _root.MouseLeave += (s2, e2) => CancelDrag();
                // The wheel scrolls by Delta / 3, so a delta of 120 moves 40 px, and marking it
                // handled keeps the viewer from scrolling again.
                _root.PreviewMouseWheel += (s2, e2) =>
                {
                    _scrollViewer.ScrollToVerticalOffset(
                        _scrollViewer.VerticalOffset - e2.Delta / 3.0);
                    e2.Handled = true;
                };
            };
        }
    }
}
