using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Plugins.ViewModel;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Plugins.Controls
{
    /// <summary>
    /// The nested tree map that the cloud map and the index heat map show: the children of
    /// <see cref="TreeMapNodeData"/> laid out by their weight (squarified), a node with children
    /// under a header strip with its own children inside, leaves coloured by
    /// <see cref="BrushKeyGetter"/> from their value. Hovering a tile asks for its tip, a click on
    /// a leaf raises <see cref="ClickEvent"/> (a double click <see cref="DoubleClickEvent"/>), a
    /// click on a header drills into that node (<see cref="BasicEvent"/>); all through the
    /// aggregator of its <see cref="NestedTreeMapViewModel"/>.
    /// </summary>
    public class NestedTreeMap : FrameworkElement
    {
        private const double HeaderHeight = 16;
        private const double TitleHeight = 20;
        private const double MinGroupSize = 32;

        private readonly List<TreeMapTile> _tiles = new List<TreeMapTile>();
        private TreeMapTile _hoverTile;
        private IEventAggregator _eventAggregator;
        private Point _floatingOffset;
        private double _floatingScale = 1;
        private string _title;

        public static readonly DependencyProperty TreeMapNodeDataProperty =
            DependencyProperty.Register(nameof(TreeMapNodeData), typeof(TreeNode<IconNodeViewModel>), typeof(NestedTreeMap),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTreeMapNodeDataChanged));

        public static readonly DependencyProperty IsShowIconProperty =
            DependencyProperty.Register(nameof(IsShowIcon), typeof(bool), typeof(NestedTreeMap),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public NestedTreeMap()
        {
            DataContextChanged += OnDataContextChanged;
            ClipToBounds = true;
        }

        public TreeNode<IconNodeViewModel> TreeMapNodeData
        {
            get => (TreeNode<IconNodeViewModel>)GetValue(TreeMapNodeDataProperty);
            set => SetValue(TreeMapNodeDataProperty, value);
        }

        /// <summary>Whether tiles may show their company icon (the map's style decides as well).</summary>
        public bool IsShowIcon
        {
            get => (bool)GetValue(IsShowIconProperty);
            set => SetValue(IsShowIconProperty, value);
        }

        public IBrushKeyGetter BrushKeyGetter { get; set; }

        /// <summary>False until the tiles of the current node are laid out for the current size.</summary>
        public bool IsInit { get; set; }

        /// <summary>The name of the node drilled into, drawn in a strip over the map (none when empty).</summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                if (ViewModel != null)
                {
                    ViewModel.DataModel.Title = value;
                }
                IsInit = false;
                InvalidateVisual();
            }
        }

        public string TitleBackGroundKey { get; set; } = BrushKeys.F2;

        private NestedTreeMapViewModel ViewModel => DataContext as NestedTreeMapViewModel;

        private static void OnTreeMapNodeDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (NestedTreeMap)d;
            map.IsInit = false;
            map._hoverTile = null;
            map.HandleCalcLayout(e.NewValue as TreeNode<IconNodeViewModel>);
            map.InvalidateVisual();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _eventAggregator?.Unsubscribe<RefreshDataEvent>(OnRefreshData);
            _eventAggregator = ViewModel?.EventAggregator;
            _eventAggregator?.Subscribe<RefreshDataEvent>(OnRefreshData);
            if (ViewModel != null)
            {
                ViewModel.StyleModel.PropertyChanged += (s, args) => Dispatcher.BeginInvoke(new Action(InvalidateVisual));
            }
        }

        private void OnRefreshData(RefreshDataEvent e)
        {
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        /// <summary>Lays out the children of <paramref name="node"/> over the control, once a size.</summary>
        public void HandleCalcLayout(TreeNode<IconNodeViewModel> node)
        {
            if (IsInit)
            {
                return;
            }

            _tiles.Clear();
            var width = ActualWidth;
            var height = ActualHeight;
            if (node == null || width <= 0 || height <= 0)
            {
                return;
            }

            var top = string.IsNullOrEmpty(Title) ? 0 : TitleHeight;
            LayoutChildren(node, new Rect(0, top, width, Math.Max(0, height - top)), 0);
            IsInit = true;
        }

        private void LayoutChildren(TreeNode<IconNodeViewModel> node, Rect area, int depth)
        {
            var children = node.Children.Where(c => c.Value?.NodeModel != null).ToList();
            var placed = TreeMapLayout.Squarify(children, c => c.Value.NodeModel.NodeWeight, area);
            foreach (var (child, rect) in placed)
            {
                var hasRoom = rect.Width >= MinGroupSize && rect.Height >= MinGroupSize;
                if (child.Children.Count > 0 && hasRoom)
                {
                    _tiles.Add(new TreeMapTile(child, new Rect(rect.X, rect.Y, rect.Width, HeaderHeight), depth, true));
                    LayoutChildren(child, new Rect(rect.X, rect.Y + HeaderHeight, rect.Width, rect.Height - HeaderHeight), depth + 1);
                }
                else
                {
                    _tiles.Add(new TreeMapTile(child, rect, depth, false));
                    var textHeight = Math.Max(0, rect.Height / 2);
                    child.Value.NodeModel.IconNodeInfo.FormattedValueText.GetFormattedText(child.Value.NodeModel.DisplayValue, Math.Max(0, rect.Width - 2), textHeight, true);
                }
            }
        }

        public void HandleThemeColorChanged()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Keeps the title strip at the top left of what is seen when the map is zoomed and moved
        /// (the map is scaled by <paramref name="scaleX"/> and moved by the translation).
        /// </summary>
        public void UpdateFloatingBoxPosition(Size contentSize, double scaleX, double scaleY, double translateX, double translateY)
        {
            _floatingScale = scaleX > 0 ? 1 / scaleX : 1;
            _floatingOffset = new Point(scaleX > 0 ? -translateX / scaleX : 0, scaleY > 0 ? -translateY / scaleY : 0);
            InvalidateVisual();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            IsInit = false;
            HandleCalcLayout(TreeMapNodeData);
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            if (!IsInit)
            {
                HandleCalcLayout(TreeMapNodeData);
            }

            var gapPen = new Pen(Theme.Brushes[BrushKeys.F1], 1);
            var textBrush = Theme.Brushes[BrushKeys.T1];
            var showIcon = IsShowIcon && (ViewModel?.StyleModel.IsShowIcon ?? true);
            var dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            foreach (var tile in _tiles)
            {
                var model = tile.Node.Value.NodeModel;
                if (tile.IsHeader)
                {
                    dc.DrawRectangle(Theme.Brushes[BrushKeys.F2], gapPen, tile.Rect);
                    DrawText(dc, model.NodeName, tile.Rect, 11, textBrush, dpi, false);
                    continue;
                }

                var brushKey = model.IsShowNode && BrushKeyGetter != null && model.NodeValue is double value ? BrushKeyGetter.GetBrushKey(value) : BrushKeys.Gray5;
                dc.DrawRectangle(Theme.Brushes[brushKey], gapPen, tile.Rect);
                var nameRect = new Rect(tile.Rect.X, tile.Rect.Y, tile.Rect.Width, tile.Rect.Height / 2);
                var icon = model.IconNodeInfo.NodeIcon;
                if (showIcon && icon != null && nameRect.Height >= 16 && tile.Rect.Width >= 48)
                {
                    var size = Math.Min(nameRect.Height, 24);
                    dc.DrawImage(icon, new Rect(tile.Rect.X + (tile.Rect.Width - size) / 2, nameRect.Bottom - size, size, size));
                }
                else
                {
                    DrawText(dc, model.NodeName, nameRect, 12, Brushes.White, dpi, true);
                }

                var valueText = model.IconNodeInfo.FormattedValueText.Formatted;
                if (valueText != null)
                {
                    valueText.SetForegroundBrush(Brushes.White);
                    dc.DrawText(valueText, new Point(tile.Rect.X + (tile.Rect.Width - valueText.Width) / 2, nameRect.Bottom));
                }
            }

            if (!string.IsNullOrEmpty(Title))
            {
                var titleRect = new Rect(_floatingOffset.X, _floatingOffset.Y, ActualWidth * _floatingScale, TitleHeight * _floatingScale);
                dc.DrawRectangle(Theme.Brushes[TitleBackGroundKey ?? BrushKeys.F2], null, titleRect);
                DrawText(dc, Title, titleRect, 12 * _floatingScale, textBrush, dpi, false);
            }
        }

        private static void DrawText(DrawingContext dc, string text, Rect rect, double fontSize, Brush brush, double dpi, bool centred)
        {
            if (string.IsNullOrEmpty(text) || rect.Width <= 4 || rect.Height <= 4)
            {
                return;
            }

            var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), fontSize, brush, dpi)
            {
                MaxTextWidth = rect.Width - 4,
                MaxTextHeight = rect.Height,
                Trimming = TextTrimming.CharacterEllipsis,
                MaxLineCount = 1
            };
            if (formatted.Height > rect.Height)
            {
                return;
            }
            var x = centred ? rect.X + (rect.Width - formatted.WidthIncludingTrailingWhitespace) / 2 : rect.X + 2;
            var y = centred ? rect.Bottom - formatted.Height : rect.Y + (rect.Height - formatted.Height) / 2;
            dc.DrawText(formatted, new Point(Math.Max(rect.X, x), y));
        }

        private TreeMapTile HitTile(Point point)
        {
            for (var i = _tiles.Count - 1; i >= 0; i--)
            {
                if (_tiles[i].Rect.Contains(point))
                {
                    return _tiles[i];
                }
            }
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var tile = HitTile(e.GetPosition(this));
            if (ReferenceEquals(tile, _hoverTile))
            {
                return;
            }

            _hoverTile = tile;
            if (tile == null)
            {
                _eventAggregator?.Publisher(new HideTipsEvent());
                return;
            }
            _eventAggregator?.Publisher(new ShowTipsDataEvent { NodeData = tile.Node, MousePosition = e.GetPosition(this) });
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _hoverTile = null;
            _eventAggregator?.Publisher(new HideTipsEvent());
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var tile = HitTile(e.GetPosition(this));
            if (tile == null)
            {
                return;
            }

            if (tile.IsHeader)
            {
                _eventAggregator?.Publisher(new BasicEvent { SelectNodeData = tile.Node });
            }
            else if (e.ClickCount == 2)
            {
                _eventAggregator?.Publisher(new DoubleClickEvent { NodeData = tile.Node });
            }
            else
            {
                _eventAggregator?.Publisher(new ClickEvent { NodeData = tile.Node });
            }
        }

        private sealed class TreeMapTile
        {
            public TreeMapTile(TreeNode<IconNodeViewModel> node, Rect rect, int depth, bool isHeader)
            {
                Node = node;
                Rect = rect;
                Depth = depth;
                IsHeader = isHeader;
            }

            public TreeNode<IconNodeViewModel> Node { get; }
            public Rect Rect { get; }
            public int Depth { get; }
            public bool IsHeader { get; }
        }
    }
}
