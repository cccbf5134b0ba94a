/*
 * Hosts a zoomable, pannable tree-map of market data with a breadcrumb bar, three selector combos
 * and a hover tip drawn in an adorner. The view model arriving through DataContextChanged supplies
 * the event aggregator, the palette and the root node. Through that aggregator the control
 * receives selection, refresh and show/hide-tip events and publishes combo choices and tip-data
 * requests. Zoom and pan share one ScaleTransform and TranslateTransform, and
 * ConstrainToBoundaries keeps them in range. The tip's FieldGrid is built on first visibility and
 * later gets its rows from the view model's Cells property.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Plugins.Controls;
using static Weldalio.UI.Theme;
using ComboBox = System.Windows.Controls.ComboBox;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace Weldalio.Plugins
{
    /// <summary>
    ///  市值云图控件
    /// </summary>
    public partial class MarketCloudMap : UserControl 
    {
        /// <summary>
        /// Set from the view model on each DataContext change; every subscribe, unsubscribe and
        /// publish goes through whatever instance is held here at the time.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Default 220 by 40 logical pixels; the value is read when the floating panel and adorner
        /// are built, so changing it afterwards does not resize an existing tip.
        /// </summary>
        public static readonly DependencyProperty TipsSizeProperty =
            DependencyProperty.Register("TipsSize", typeof(Size), typeof(NestedTreeMap), new PropertyMetadata(new Size(220, 40)));

        public Size TipsSize
        {
            get => (Size)GetValue(TipsSizeProperty);
            set => SetValue(TipsSizeProperty, value);
        }

        /// <summary>
        /// Selects every item whose Tag compares equal to the field by ==; items with no QuoteField
        /// tag are skipped, and if nothing matches the current selection is left alone.
        /// </summary>
        public void SelectAreaItem(QuoteField quoteField)
        {
            foreach (var item in AreaCombo.Items)
            {
                if (item is ComboBoxItem oComboBoxItem)
                {
                    var tag = oComboBoxItem.Tag as QuoteField;
                    if (tag != null && tag == quoteField)
                    {
                        oComboBoxItem.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as SelectAreaItem, but on the colour combo.
        /// </summary>
        public void SelectColorItem(QuoteField quoteField)
        {
            foreach (var item in ColorCombo.Items)
            {
                if (item is ComboBoxItem oComboBoxItem)
                {
                    var tag = oComboBoxItem.Tag as QuoteField;
                    if (tag != null && tag == quoteField)
                    {
                        oComboBoxItem.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Position of the previous mouse event during a drag; pan offsets are measured from it and
        /// it moves forward on each event.
        /// </summary>
        private Point startDragPoint;
        private bool isDragging;

        /// <summary>
        /// The adorner layer that currently holds _infoOverlay; it is compared by reference on each
        /// show so the adorner can be rebuilt when the nearest layer changes.
        /// </summary>
        private AdornerLayer _overlayLayer;
        private FloatInfoAdorner _infoOverlay;
        /// <summary>
        /// Created once and kept for the life of the control; each new adorner wraps this same
        /// instance.
        /// </summary>
        private FieldGrid _floatingPanel;
        // 相对鼠标的额外几何边距（逻辑像素）
        private const double PopMargin = 8;

        public MarketCloudMap()
        {
            InitializeComponent();
            IsVisibleChanged += OnIsVisibleChanged;
            SizeChanged += OnSizeChanged;
            TypeText.Text = Languages.GetCurrentLanguageText("分类", true);
            AreaText.Text = Languages.GetCurrentLanguageText("面积", true);
            ColorText.Text = Languages.GetCurrentLanguageText("颜色", true);
            cbShowAppIcon.Content = Languages.GetCurrentLanguageText("显示公司图标", true);

            // Setting IsSelected before the item is added makes it the combo's initial selection;
            // in each combo only the first item gets it.
            var dalnoriaItem = new ComboBoxItem
            {
                Content = Languages.GetCurrentLanguageText("同花顺行业", true),
                IsSelected = true
            };
            TypeCombo.Items.Add(dalnoriaItem);

            // The Tag carries the QuoteField that Area_SelectionChanged publishes as DataId and
            // that SelectAreaItem matches against.
            var totalValueItem = new ComboBoxItem
            {
                Content = Languages.GetCurrentLanguageText("总市值", true),
                IsSelected = true,
                Tag = QuoteFields.market_capitalization
            };  
            var transactionAmountItem = new ComboBoxItem
            {
                Content = Languages.GetCurrentLanguageText("成交额", true),
                Tag = QuoteFields.transaction_amount
            };
            AreaCombo.Items.Add(totalValueItem);
            AreaCombo.Items.Add(transactionAmountItem);

            var changeRateItem = new ComboBoxItem
            {
                Content = Languages.GetCurrentLanguageText("涨跌幅", true),
                IsSelected = true,
                Tag = QuoteFields.rise_percentage
            };
            var mainForceNetAmountItem = new ComboBoxItem
            {
                Content = Languages.GetCurrentLanguageText("主力净额", true),
                Tag = QuoteFields.DDE_MONEY
            };
            ColorCombo.Items.Add(changeRateItem);
            ColorCombo.Items.Add(mainForceNetAmountItem);

            DataContextChanged += MarketCloudMap_DataContextChanged;
        }

        /// <summary>
        /// Unsubscribe must run before EventAggregator is replaced, or the handlers would stay on
        /// the old aggregator. The breadcrumb is reset to the root node, and the palette becomes
        /// the tree map's brush source.
        /// </summary>
        private void MarketCloudMap_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is MarketCloudMapViewModel oldViewModel)
            {
                oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            var marketCloudMapViewModel = e.NewValue as MarketCloudMapViewModel;
            if (marketCloudMapViewModel != null)
            {
                UnSubscribeEvent();
                EventAggregator = marketCloudMapViewModel.MultiLevelTreeMapViewModel.EventAggregator;
                SubscribeEvent();

                InitBackGridButton(marketCloudMapViewModel.MultiLevelTreeMapViewModel.DataModel.TreeData);
                marketCloudMapViewModel.PropertyChanged -= ViewModel_PropertyChanged;     // 防止重复绑定
                marketCloudMapViewModel.PropertyChanged += ViewModel_PropertyChanged;
                NestedTreeMapControl.BrushKeyGetter = marketCloudMapViewModel.ColorPaletteViewModel;
            }
        }

        /// <summary>
        /// PropertyChanged may be raised off the UI thread; Invoke re-enters this method
        /// synchronously on the dispatcher, and the early return stops the body from running twice.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                // 在 UI 线程上调用该方法
                Dispatcher.Invoke(new Action(() => ViewModel_PropertyChanged(sender, e)));
                return;
            }

            if (e.PropertyName == nameof(MarketCloudMapViewModel.Cells))
            {
                var model = sender as MarketCloudMapViewModel;
                if (model != null)
                {
                    // The floating panel exists only after the control first became visible with
                    // an adorner layer.
                    _floatingPanel.ItemsSource = model.Cells;
                }
            }
        }

        /// <summary>
        /// On show, the adorner is rebuilt when there is none or the nearest layer has changed; the
        /// tip starts hidden. On hide, the adorner is removed and nulled so the next show builds a
        /// fresh one.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // 拿到最近的 AdornerLayer
                var layer = AdornerLayer.GetAdornerLayer(this);
                // Without an adorner layer in the visual tree there is nowhere to host the tip, so
                // no overlay is made.
                if (layer == null)
                {
                    return;
                }

                if (!ReferenceEquals(_overlayLayer, layer) || _infoOverlay == null)
                {
                    _overlayLayer = layer;

                    if (_infoOverlay != null)
                    {
                        _overlayLayer.Remove(_infoOverlay);
                        _infoOverlay = null;
                    }

                    if (_floatingPanel == null)
                    {
                        _floatingPanel = new FieldGrid()
                        {
                            Visibility = Visibility.Collapsed,
                            Width = TipsSize.Width,
                            Height = TipsSize.Height
                        };
                        _floatingPanel.Columns = 3;
                        _floatingPanel.Rows = 1;
                        _floatingPanel.ItemOrientation = Orientation.Horizontal;
                    }
                    else
                    {
                        (LogicalTreeHelper.GetParent(_floatingPanel) as Panel)?.Children.Remove(_floatingPanel);
                    }

                    _infoOverlay = new FloatInfoAdorner(this, _floatingPanel, TipsSize);
                    _overlayLayer.Add(_infoOverlay);
                }

                HideAcrossWrap();
            }
            else
            {
                if (_overlayLayer != null && _infoOverlay != null)
                {
                    _overlayLayer.Remove(_infoOverlay);
                    _infoOverlay = null;
                }
            }
        }

        /// <summary>
        /// Any resize hides the tip, because its position was computed against the old bounds.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            HideAcrossWrap();
        }

        /// <summary>
        /// Fills and shows the tip for the hovered node, placing it at the mouse inside this
        /// control's bounds with an 8-pixel margin. It then publishes a request for the node's tip
        /// data; the panel's rows come separately, through the Cells property of the view model.
        /// </summary>
        private void ShowAcrossWrap(TreeNode<IconNodeViewModel> node)
        {
            if (node == null || _infoOverlay == null)
            {
                return;
            }

            // Defaults to no icon when the DataContext is not a MarketCloudMapViewModel.
            var showIcon = false;
            var nodeModel = node.Value.NodeModel;
            var dataContext = this.DataContext as MarketCloudMapViewModel;
            if (dataContext != null)
            {
                showIcon = dataContext.MultiLevelTreeMapViewModel.StyleModel.IsShowIcon;
            }
            var location = Mouse.GetPosition(this);
            var box = new Rect(0, 0, ActualWidth, ActualHeight);
            _infoOverlay.ShowIcon(nodeModel.IconNodeInfo.NodeIcon, showIcon, nodeModel.NodeName);
            _infoOverlay.UpdatePosition(location, box, PopMargin);
            _floatingPanel.Security = nodeModel.NodeSecurity;
            _floatingPanel.SetResourceReference(TextBlock.FontSizeProperty, "FontSize.Smaller");
            _floatingPanel.Visibility = Visibility.Visible;
            _infoOverlay.Visibility = Visibility.Visible;
            EventAggregator?.Publisher(new RequestTipsDataEvent() { NodeData = node });
            this.InvalidateVisual();
        }

        /// <summary>
        /// A no-op before any adorner exists or when the tip is already hidden; the panel and the
        /// adorner are collapsed together.
        /// </summary>
        private void HideAcrossWrap()
        {
            if (_infoOverlay == null)
            {
                return;
            }

            if (_infoOverlay.Visibility == Visibility.Visible)
            {
                _floatingPanel.Visibility = Visibility.Collapsed;
                _infoOverlay.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Resets the breadcrumb to a single entry for the given node, shown with the localized
        /// whole-map label.
        /// </summary>
        private void InitBackGridButton(TreeNode<IconNodeViewModel> node)
        {
            var buttonList = new List<KeyValuePair<string, TreeNode<IconNodeViewModel>>>()
            {
                new(Languages.GetCurrentLanguageText("A股全图", true), node),
            };
            AddBackGridButton(buttonList);
        }
        /// <summary>
        /// 从子节点往上添加
        /// </summary>
        private void CreateButtonList(TreeNode<IconNodeViewModel> selectNodeData)
        {
            var buttonList = new List<KeyValuePair<string, TreeNode<IconNodeViewModel>>>();
            var node = selectNodeData;
            while (node != null && !node.IsRoot())
            {
                buttonList.Add(new(node.Value.NodeModel.NodeName, node));
                node = node.GetParent();
            }

            buttonList.Add(new(Languages.GetCurrentLanguageText("A股全图", true), node));
            buttonList.Reverse();
            AddBackGridButton(buttonList);
        }
        /// <summary>
        /// Each label keeps its node in Tag for BackButton_Click. Handlers are detached from the
        /// old labels before Clear so no listeners are left on discarded labels.
        /// </summary>
        private void AddBackGridButton(List<KeyValuePair<string, TreeNode<IconNodeViewModel>>> buttonList)
        {
            foreach (var item in BackPanel.Children)
            {
                if (item is Label label)
                {
                    label.MouseLeftButtonDown -= BackButton_Click;
                    label.MouseEnter -= Label_MouseEnter;
                    label.MouseLeave -= Label_MouseLeave;
                }
            }
            BackPanel.Children.Clear();
            foreach (var item in buttonList)
            {
                var button = new Label()
                {
                    Content = item.Key + " >",
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(4, 0, 0, 0),
                    FontSize = 12,
                    Tag = item.Value
                };
                button.MouseLeftButtonDown += BackButton_Click;
                button.MouseEnter += Label_MouseEnter;
                button.MouseLeave += Label_MouseLeave;
                BackPanel.Children.Add(button);
            }
        }

        /// <summary>
        /// Hover colours are set as resource references, so the highlight follows a theme switch.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            var obj = sender as Label;
            if (obj != null)
            {
                obj.SetResourceReference(Control.ForegroundProperty, "Brush.C2");
            }
        }
        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            var obj = sender as Label;
            if (obj != null)
            {
                obj.SetResourceReference(Control.ForegroundProperty, "Brush.L3");
            }
        }

        private void SubscribeEvent()
        {
            EventAggregator?.Subscribe<BasicEvent>(HandlerMapEvent);
            EventAggregator?.Subscribe<RefreshEvent>(HandlerRefreshEvent);
            EventAggregator?.Subscribe<ShowTipsDataEvent>(HandlerShowTipsEvent);
            EventAggregator?.Subscribe<HideTipsEvent>(HandlerHideTipsEvent);
        }
        /// <summary>
        /// Public so the owner can detach from the aggregator; it also runs before each aggregator
        /// swap.
        /// </summary>
        public void UnSubscribeEvent()
        {
            EventAggregator?.Unsubscribe<BasicEvent>(HandlerMapEvent);
            EventAggregator?.Unsubscribe<RefreshEvent>(HandlerRefreshEvent);
            EventAggregator?.Unsubscribe<ShowTipsDataEvent>(HandlerShowTipsEvent);
            EventAggregator?.Unsubscribe<HideTipsEvent>(HandlerHideTipsEvent);
        }

        /// <summary>
        /// Clearing IsInit before HandleCalcLayout forces the tree map to recompute its layout for
        /// the node it already shows, on the UI thread.
        /// </summary>
        private void HandlerRefreshEvent(RefreshEvent agrEvent)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                NestedTreeMapControl.IsInit = false;
                NestedTreeMapControl.HandleCalcLayout(NestedTreeMapControl.TreeMapNodeData);
                NestedTreeMapControl.InvalidateVisual();
            }));
        }

        private void HandlerHideTipsEvent(HideTipsEvent agrEvent)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                HideAcrossWrap();
            }));
        }

        private void HandlerShowTipsEvent(ShowTipsDataEvent agrEvent)
        {
            ShowAcrossWrap(agrEvent.NodeData);
        }


        /// <summary>
        /// Navigates to the node named by a map event: title, breadcrumb, zoom reset, and only then
        /// new data, so the new map is laid out unzoomed.
        /// </summary>
        private void HandlerMapEvent(BasicEvent argEvent)
        {
            var selectNodeData = argEvent.SelectNodeData;
            var nodeModel = selectNodeData.Value.NodeModel;
            NestedTreeMapControl.Title = nodeModel.NodeName;
            CreateButtonList(selectNodeData);
            ResetScale();
            NestedTreeMapControl.TreeMapNodeData = selectNodeData;
        }
        /// <summary>
        /// Restores the identity zoom and pan. UpdateLayout forces the measure and arrange pass to
        /// run now, not later.
        /// </summary>
        private void ResetScale()
        {
            if (ScaleTransform != null)
            {
                ScaleTransform.ScaleX = 1;
                ScaleTransform.ScaleY = 1;
            }

            if (TranslateTransform != null)
            {
                TranslateTransform.X = 0;
                TranslateTransform.Y = 0;
            }
            InvalidateMeasure();
            UpdateLayout();
        }
        /// <summary>
        /// Jumps to the clicked crumb's node and rebuilds the breadcrumb from it, dropping the
        /// deeper crumbs. A node with no parent gets an empty title; any other gets its name plus "
        /// &gt;".
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Label;
            if (button != null)
            {
                var node = button.Tag as TreeNode<IconNodeViewModel>;
                if (node != null)
                {
                    var parent = node.GetParent();
                    NestedTreeMapControl.Title = parent == null ? string.Empty : FormatTitle(node.Value.NodeModel.NodeName);
                    NestedTreeMapControl.TitleBackGroundKey = "Brush.Transparent";
                    NestedTreeMapControl.TreeMapNodeData = node;
                    CreateButtonList(node);
                    ResetScale();
                }
            }
        }

        /// <summary>
        /// Assigns to the local parameter only; the caller's string is left unchanged.
        /// </summary>
        private string FormatTitle(string title)
        {
            return title += " >";
        }
        /// <summary>
        /// Capturing the mouse keeps move and up events coming when the pointer leaves the grid
        /// during a drag.
        /// </summary>
        private void ZoomGrid_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                startDragPoint = e.GetPosition(this);
                isDragging = true;
                ZoomGrid.CaptureMouse();
            }
        }

        private void ZoomGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!isDragging)
            {
                return;
            }

            isDragging = false;
            ZoomGrid.ReleaseMouseCapture();
        }

        /// <summary>
        /// Zooms by 0.1 per notch, towards the mouse position, with the scale clamped to [1, 10].
        /// </summary>
        private void ZoomGrid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // 获取当前的鼠标位置
            var mouseWheelPos = e.GetPosition(ZoomGrid);

            // 当前缩放比例
            var currentScaleX = ScaleTransform.ScaleX;
            var currentScaleY = ScaleTransform.ScaleY;

            // 滚轮缩放步长（根据需求调整）
            var zoomStep = e.Delta > 0 ? 0.1 : -0.1; // 向上或向下滚动

            // 限制缩放范围
            var newScaleX = Math.Max(1, Math.Min(10, currentScaleX + zoomStep));
            // Example: at scale 1, scrolling down gives max(1, 0.9) = 1, so zoom never drops below
            // the original size.
            var newScaleY = Math.Max(1, Math.Min(10, currentScaleY + zoomStep));

            // 计算缩放中心点的偏移
            var dx = mouseWheelPos.X;
            var dy = mouseWheelPos.Y;

            // 调整平移值以保持中心点位置
            var deltaX = dx * newScaleX;
            var deltaY = dy * newScaleY;

            // Shifts the pan by the change in the mouse point's scaled offset. Example: mouse at x
            // = 100 going from 1.0 to 1.1 gives 110 − 100 = 10, so X drops by 10.
            TranslateTransform.X -= deltaX - dx * currentScaleX;
            TranslateTransform.Y -= deltaY - dy * currentScaleY;

            // 应用缩放变换
            ScaleTransform.ScaleX = newScaleX;
            ScaleTransform.ScaleY = newScaleY;

            // 限制平移范围，确保不出界
            ConstrainToBoundaries();
            var contentSize = new Size(ZoomGrid.ActualWidth, ZoomGrid.ActualHeight);
            NestedTreeMapControl.UpdateFloatingBoxPosition(contentSize, newScaleX, newScaleY, TranslateTransform.X, TranslateTransform.Y);
        }

        /// <summary>
        /// Panning is possible only when zoomed in; at scale 1 the clamp would pin the translation
        /// to 0 anyway.
        /// </summary>
        private void ZoomGrid_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging || ScaleTransform.ScaleX <= 1)
            {
                return;
            }

            var currentDragPoint = e.GetPosition(this);
            var offsetX = currentDragPoint.X - startDragPoint.X;
            var offsetY = currentDragPoint.Y - startDragPoint.Y;

            TranslateTransform.X += offsetX;
            TranslateTransform.Y += offsetY;

            // Resetting the start point makes each offset a step since the last move, not since
            // the drag began.
            startDragPoint = currentDragPoint;

            ConstrainToBoundaries();
        }

        /// <summary>
        /// 限制平移范围，防止图形出界
        /// </summary>
        private void ConstrainToBoundaries()
        {
            var scaledWidth = ZoomGrid.ActualWidth * ScaleTransform.ScaleX;
            var scaledHeight = ZoomGrid.ActualHeight * ScaleTransform.ScaleY;

            var maxX = ZoomGrid.ActualWidth;
            var maxY = ZoomGrid.ActualHeight;

            // 限制X方向范围
            if (TranslateTransform.X > 0)
            {
                TranslateTransform.X = 0;
            }
            else if (TranslateTransform.X < maxX - scaledWidth)
            {
                TranslateTransform.X = maxX - scaledWidth;
            }

            // 限制Y方向范围
            if (TranslateTransform.Y > 0)
            {
                TranslateTransform.Y = 0;
            }
            else if (TranslateTransform.Y < maxY - scaledHeight)
            {
                TranslateTransform.Y = maxY - scaledHeight;
            }
        }

        /// <summary>
        /// Publishes the chosen item's displayed text; market choices carry no DataId, unlike the
        /// area and colour combos.
        /// </summary>
        private void MarketRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                var selectedItem = comboBox.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    ResetScale();
                    var text = selectedItem.Content.ToString();
                    EventAggregator?.Publisher(new SelectedEvent() { Type = ComboxType.Market, SelectedName = text });
                }
            }
        }
        /// <summary>
        /// The QuoteField in the item's Tag is sent as DataId; an item without one sends null.
        /// </summary>
        private void Area_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                var selectedItem = comboBox.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    ResetScale();
                    var text = selectedItem.Content.ToString();
                    EventAggregator?.Publisher(new SelectedEvent() { Type = ComboxType.Area, SelectedName = text, DataId = selectedItem.Tag as QuoteField });
                }
            }
        }
        private void Color_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                var selectedItem = comboBox.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    ResetScale();
                    var text = selectedItem.Content.ToString();
                    EventAggregator?.Publisher(new SelectedEvent() { Type = ComboxType.Color, SelectedName = text , DataId = selectedItem.Tag as QuoteField});
                }
            }
        }

        /// <summary>
        /// The palette is refreshed first because it is the tree map's brush source, assigned on
        /// DataContext change; the map then re-applies theme colours from it.
        /// </summary>
        public void OnThemeChanged()
        {
            var dataContext = this.DataContext as MarketCloudMapViewModel;
            if (dataContext != null)
            {
                dataContext.ColorPaletteViewModel.Refresh();
            }
            NestedTreeMapControl.HandleThemeColorChanged();
        }
    }
}
