/*
 * Builds a Level-2 quote sub page for one security: a chart area with a resizable bottom tab strip
 * on the left, a handicap column on the right, and an editor browser layer that slides in over the
 * handicap column. The constructor splits the root layouter into these cells, reads saved widths
 * and heights through personal_center, fills the cells through LoadItems, then subscribes to size
 * changes and console commands. The handicap column width is tracked by HandicapWidthGuard, which
 * the constructor, the size and visibility handlers and the editor layer all update. The flags
 * _isWebLayerVisible and _isResizing stop the size handlers from recomputing or saving widths
 * while the layer is open or moving. A security change runs through the security setter and
 * handled_keyboard_event into tab visibility, the industry tab header and the backtest browser
 * address.
 */
using Weldalio;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.LayoutManager;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using BratenorMouseInput = Weldalio.Sdk.BratenorMouseInput;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using Ellipse = System.Windows.Shapes.Ellipse;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class Level2ChinaMarketStockSubPage : QuotationSubPage, ISubPageHandlers
    {

        #region 底部 AI相似
        /// <summary>
        /// Created on the first mouse press on the AI similarity tab and kept after that; the
        /// selection and size handlers only switch its visibility and the visibility of its two
        /// lists.
        /// </summary>
        private AiSimilarityPage aiSillarity;
        private System.Windows.Controls.TabItem AI_similarity_tag;
        #endregion


        /// <summary>
        /// Strategy backtest tab, shown only for the markets listed where its Visibility is set;
        /// the bottom container's Loaded handler and the security setter both recompute that list,
        /// so a security change updates it.
        /// </summary>
        private TabItem StrategyTag;
        private CefWinformBrowser _bottomWebBrowser;
        /// <summary>
        /// Backtest address held until the bottom browser becomes visible; only the latest one is
        /// kept, and it is cleared once it has been given to the browser.
        /// </summary>
        private string _pendingBottomUrl;

        /// <summary>
        /// Root splitter of the page: the first column holds the chart and bottom tabs, and the
        /// last column holds the handicap layout and the editor layer, whose width every method
        /// here sets through ColumnDefinitions.Last().
        /// </summary>
        private readonly FuturesLayout middle_right_layouter;
        private readonly FuturesLayout RightLayouterChild0;
        private readonly FuturesLayout RightLayouterChild1;
        /// <summary>
        /// Keeps the user's handicap width apart from widths imposed by automatic layout, so that
        /// closing the editor or resizing the page can put the column back to what the user chose.
        /// </summary>
        private readonly HandicapWidthGuard _handicapGuard;
        private FuturesLayout Left_HeadLayouter_part;
        private FuturesLayout Right_HeadLayouter_part;
        private Level2ChinaMarketCustomEditPage _editPage;

        /// <summary>
        /// The multi-column edit page of the right column, made when first asked for; an edition gives its own
        /// (the B2B's adds its trade switch).
        /// </summary>
        protected virtual Level2ChinaMarketCustomEditPage _level2ChinaMarketCustomEditPage => _editPage ?? (_editPage = new Level2ChinaMarketCustomEditPage());

        #region 右侧 WebLayer
        private Grid _rightContentContainer;
        private FuturesLayout _internalRightLayout;
        private CefWinformBrowser _rightWebBrowser;
        private Border _rightWebLayer;
        private TranslateTransform _rightWebTransform;
        /// <summary>
        /// Set to true at the start of ShowRightWebLayer and to false at the start of
        /// HideRightWebLayer; the animation completion handlers check it, so a reopen during a
        /// running animation takes precedence.
        /// </summary>
        private bool _isWebLayerVisible;
        /// <summary>
        /// Editor width that the web resizer recorded while the editor was open; it stays zero
        /// until the first drag, and ShowRightWebLayer opens at the larger of this value and the
        /// configured width.
        /// </summary>
        private double _sessionEditorWidth;
        /// <summary>
        /// Editor page address; ShowRightWebLayer appends "#" and a strategy id to it, or keeps the
        /// browser's current address when that address already contains it.
        /// </summary>
        private const string _pineEditorBaseUrl = "https://strategy.example/platform/pinescriptstrategyfront/html/index.html";
        private Border _resizingOverlay;
        /// <summary>
        /// True while HideRightWebLayer animates and while the web resizer is being dragged;
        /// Right_layouter_SizeChanged and OnRightWebLayerHostSizeChanged skip their work during
        /// that time, so transient widths are neither split nor persisted.
        /// </summary>
        private bool _isResizing;
        /// <summary>
        /// Drag anchor: the page grid is the coordinate reference, so pointer deltas stay steady
        /// while the layer itself changes width under the pointer.
        /// </summary>
        private UIElement _referenceContainer;
        private Point _startPointInRef;
        private double _startWidth;
        #endregion

        private releted_page stub_relative_label;
        private Weldalio.Sdk.ModuleModel.Widget info_box;
        private TabItem info_YanBao;
        private TabItem info_industry_tag;
        private TabItem relative_quotation_tag;
        private TabItem bid_ask_rank_tag;
        private TabItem info_tag;
        private Weldalio.Sdk.ModuleModel.Widget ChartGridModule;
        private Weldalio.Sdk.ModuleModel.Widget WordCloud_Image;
        private Weldalio.Sdk.ModuleModel.Widget brief_board;
        private DispatcherOperation UpdateOperation;
        /// <summary>
        /// Root visual of the page (assigned to Child) that holds the root splitter; the web
        /// resizer also uses it as the fixed coordinate frame for drags.
        /// </summary>
        private Grid _gridContaintor = new Grid();
        /// <summary>
        /// Last keyboard result applied by handled_keyboard_event; until the first one arrives it
        /// is a default instance, and the bottom tab strip's click handler reads its security's
        /// market.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();

        public Level2ChinaMarketStockSubPage(string Key)
        {
            // page_name has to be set first, because every layout value read below and in
            // LoadItems is keyed by it.
            page_name = Key;

            middle_right_layouter = MakeRootLayouter();
            middle_right_layouter.Splitter.IsEnabled = true;
            // 初始化右侧分隔守卫（替代散落的 _userHandicapWidth 逻辑）
            _handicapGuard = new HandicapWidthGuard(middle_right_layouter);
            // The star first column takes what is left after the Auto handicap column; its 400
            // minimum keeps the chart usable, while the handicap column may shrink to nothing when
            // collapsed.
            middle_right_layouter.DivideToChilds(Dock.Right, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            middle_right_layouter.ColumnDefinitions.First().MinWidth = 400;
            middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;

            FuturesLayout middle_layouter = middle_right_layouter.ChildCell_1;
            // 将最外层 ContentControl 替换为 Grid + 挂载右侧区域 WebLayer

            _internalRightLayout = new FuturesLayout();
            // One grid holds both the handicap layout and the editor layer, so the layer can cover
            // the handicap in the same cell and slide in through its transform.
            _rightContentContainer = new Grid();
            _rightContentContainer.ClipToBounds = false;
            middle_layouter.SetContent(_rightContentContainer);
            // 关键：必须把手动 new 的 _internalRightLayout 加入可视树，否则 TreeView 空白 + 绑定报错
            _rightContentContainer.Children.Add(_internalRightLayout);

            // Must run after the grid exists, because it adds the layer to it; the layer is added
            // after _internalRightLayout, so it sits above the handicap in the grid's drawing
            // order.
            InitializeRightWebLayer();
            right_layouter = _internalRightLayout;

            string _value = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "level2_right_layout_width");
            // int.TryParse writes 0 to its out argument on failure, so a stored "abc" sets
            // watch_part_width to 0, "520" gives 520, and an empty value or "bad_value" keeps the
            // default 510.
            if (!string.IsNullOrEmpty(_value) && !string.IsNullOrWhiteSpace(_value) && !_value.Equals("bad_value"))
            {
                int.TryParse(_value, out watch_part_width);
            }
            _handicapGuard.UserHandicapWidth = watch_part_width;
            FuturesLayout left_layouter = middle_right_layouter.ChildCell_0;
            right_layouter.SizeChanged += Right_layouter_SizeChanged;
            // Left column: a star chart row over an Auto bottom row for the tab strip, with the
            // bottom row kept at least 150 high while the user drags the splitter.
            left_layouter.DivideToChilds(Dock.Bottom, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            left_layouter.Splitter.IsEnabled = true;
            left_layouter.Splitter.Visibility = Visibility.Visible;
            left_layouter.RowDefinitions.Last().MinHeight = 150;
            bottom_layouter = left_layouter.ChildCell_1;
            bottom_layouter.SizeChanged += Bottom_layouter_SizeChanged;
            // Right column: an Auto top row for the header and word cloud over a star row for the
            // edit page; the splitter is collapsed, so the user cannot move this boundary.
            right_layouter.DivideToChilds(Dock.Bottom, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            right_layouter.Splitter.Visibility = Visibility.Collapsed;
            RightLayouterChild0 = right_layouter.ChildCell_0;
            RightLayouterChild1 = right_layouter.ChildCell_1;
            // Splits the head row 70/30 in pixels, so the default 510 gives 357 and 153; a width
            // of 400 or less leaves the word cloud at Auto. Right_layouter_SizeChanged recomputes
            // the split on later resizes.
            if (watch_part_width > 400)
            {
                RightLayouterChild0.DivideToChilds(Dock.Right, new GridLength(watch_part_width * 0.7, GridUnitType.Pixel), new GridLength(watch_part_width * 0.3, GridUnitType.Pixel));
            }
            else
            {
                RightLayouterChild0.DivideToChilds(Dock.Right, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            }
            Left_HeadLayouter_part = RightLayouterChild0.ChildCell_0;
            Right_HeadLayouter_part = RightLayouterChild0.ChildCell_1;
            right_layouter.IsVisibleChanged += Right_layouter_IsVisibleChanged;
            // LoadItems fills Left_HeadLayouter_part, Right_HeadLayouter_part and
            // RightLayouterChild1, so those must be assigned before this call.
            LoadItems();
            this.Child = _gridContaintor;
            _gridContaintor.Children.Add(middle_right_layouter);
            // 208 pixels is used when the saved bottom height is missing or not a number.
            if (!int.TryParse(Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "level2_bottom_layout_height"), out int bottomHeight))
                bottomHeight = 208;
            left_layouter.RowDefinitions.Last().Height = new GridLength(bottomHeight, GridUnitType.Pixel);
            Right_HeadLayouter_part.MouseEnter += (sender, e) =>
            {
                // Reports a hover over the word-cloud cell with the category path shown; the click
                // handler sends the same action id with a left-button input.
                WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, new BratenorMouseInput() { Left_value = BratenorUserInput.Hover, Roll_value = BratenorUserInput.Hidden, Right_value = BratenorUserInput.Hidden, }, new string[] { "个股", "盘口", "概念词云" });
            };
            Right_HeadLayouter_part.MouseDown += Right_Layouter_part_click;

            // Handlers run in the order they were added: OnSizeChanged caps the bottom area and
            // runs the width guard, then OnL2SizeChanged caps the handicap column and bottom row.
            base.SizeChanged += OnSizeChanged;
            base.SizeChanged += OnL2SizeChanged;
            // Commands from elsewhere in the app: opening or closing the editor layer, period
            // changes that rebuild the backtest address, and a request to select the strategy tab.
            ConsoleCommands.OpenQuotePageRightPageCommand.command_binding.Executed += OpenQuotePageRightPageCommand_command_binding_Executed;
            ConsoleCommands.NotifyPeriodCommand.command_binding.Executed += OnPeriodChange; // 监听左侧盘口的周期广播命令
            ConsoleCommands.SwitchBottomTabCommand.command_binding.Executed += SwitchBottomTabCommand_command_binding_Executed;
        }

        private void SetupSplitterOverlayEvents()
        {
            // Without a splitter there is nothing to hook, so the overlay never appears for
            // splitter drags.
            if (middle_right_layouter?.Splitter == null) return;

            var splitter = middle_right_layouter.Splitter;

            // 鼠标按下时显示覆盖层
            splitter.PreviewMouseLeftButtonDown += (s, e) =>
            {
                // Set before the early return, so that Right_layouter_SizeChanged treats the drag
                // as a user resize and saves the width even when the editor is closed.
                _handicapGuard.IsUserResizing = true;
                if (!_isWebLayerVisible) return;

                if (_resizingOverlay != null)
                {
                    _resizingOverlay.Visibility = Visibility.Visible;
                }
                if (_rightWebBrowser != null)
                {
                    // While dragging, the overlay with its spinner replaces the browser, so the
                    // browser does not have to follow every column change; the mouse-up handler
                    // brings it back only if the editor is still open.
                    _rightWebBrowser.Visibility = Visibility.Collapsed;
                }
            };

            // 鼠标抬起时隐藏覆盖层
            splitter.PreviewMouseLeftButtonUp += (s, e) =>
            {
                _handicapGuard.IsUserResizing = false;
                if (_resizingOverlay != null)
                {
                    _resizingOverlay.Visibility = Visibility.Collapsed;
                }
                if (_rightWebBrowser != null && _isWebLayerVisible)
                {
                    _rightWebBrowser.Visibility = Visibility.Visible;
                }
            };

            // 兜底：鼠标偶发未释放、分隔线 Capture 丢失时也要隐藏覆盖层并退出调整态
            splitter.LostMouseCapture += (s, e) =>
            {
                // This handler does its overlay work only when _isResizing is set;
                // HideRightWebLayer and the web resizer set it, but the splitter's own mouse-down
                // handler does not.
                _handicapGuard.IsUserResizing = false;
                if (!_isResizing) return;
                _isResizing = false;
                if (_resizingOverlay != null)
                {
                    _resizingOverlay.Visibility = Visibility.Collapsed;
                }
                if (_rightWebBrowser != null && _isWebLayerVisible)
                {
                    _rightWebBrowser.Visibility = Visibility.Visible;
                }
            };
        }

        private void InitializeResizingOverlay()
        {
            // 创建旋转加载动画
            var spinner = new System.Windows.Controls.Canvas
            {
                Width = 80,
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            // 创建8个圆点
            for (int i = 0; i < 8; i++)
            {
                // Eight dots 45 degrees apart on a circle of radius 25 around the canvas centre
                // (40,40); for i=0 the angle is 0, so x = 40+25-4 = 61 and y = 40-4 = 36, the
                // dot's top-left corner.
                var angle = i * 45 * System.Math.PI / 180;
                var radius = 25;
                var dotSize = 8;

                // The alpha is 255 - 25*i, falling from 255 for i=0 to 80 for i=7, so the dots
                // fade around the ring and the rotation looks like a trailing spinner.
                var dot = new Ellipse
                {
                    Width = dotSize,
                    Height = dotSize,
                    Fill = new SolidColorBrush(Color.FromArgb((byte)(255 - i * 25), 255, 255, 255)),
                    RenderTransformOrigin = new Point(0.5, 0.5)
                };

                var x = 40 + radius * System.Math.Cos(angle) - dotSize / 2;
                var y = 40 + radius * System.Math.Sin(angle) - dotSize / 2;

                System.Windows.Controls.Canvas.SetLeft(dot, x);
                System.Windows.Controls.Canvas.SetTop(dot, y);
                spinner.Children.Add(dot);
            }

            // 添加旋转动画
            var rotateTransform = new System.Windows.Media.RotateTransform
            {
                CenterX = 40,
                CenterY = 40
            };
            spinner.RenderTransform = rotateTransform;

            var rotateAnimation = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = System.TimeSpan.FromSeconds(1.2),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever
            };

            // The endless 0-to-360 rotation, one turn per 1.2 seconds, starts only when the
            // spinner is loaded into the visual tree.
            spinner.Loaded += (s, e) =>
            {
                rotateTransform.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, rotateAnimation);
            };

            // 创建覆盖层
            _resizingOverlay = new Border
            {
                Child = spinner,
                Visibility = Visibility.Collapsed,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // 按主题设置背景
            if (Weldalio.UI.Theme.LastThemeName != "ThemeLight")
            {
                // Any theme other than the light one gets black at alpha 180, so the content under
                // it stays faintly visible; the light theme gets solid white.
                _resizingOverlay.Background = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));
            }
            else
            {
                _resizingOverlay.Background = Brushes.White;
            }
        }

        /// <summary>
        /// The right editor layer: the Pine Script editor's browser with the resizing overlay over it, in a border
        /// that ShowRightWebLayer and HideRightWebLayer slide over the handicap through its transform; hidden until
        /// it is opened.
        /// </summary>
        private void InitializeRightWebLayer()
        {
            // The browser starts collapsed and only becomes visible in ShowRightWebLayer, so it
            // does not render while the handicap is showing.
            _rightWebBrowser = new CefWinformBrowser { Visibility = Visibility.Collapsed };
            InitializeResizingOverlay();
            var layer = new Grid();
            layer.Children.Add(_rightWebBrowser);
            // Added after the browser, the overlay sits on top of it in the same grid cell, so
            // showing the overlay covers the browser area during a drag.
            layer.Children.Add(_resizingOverlay);
            _rightWebTransform = new TranslateTransform();
            // Right-aligned, so when its width is fixed the layer stays against the right edge;
            // the transform's X moves it off to the right for the slide animations.
            _rightWebLayer = new Border
            {
                Child = layer,
                RenderTransform = _rightWebTransform,
                HorizontalAlignment = HorizontalAlignment.Right,
                Visibility = Visibility.Collapsed,
            };
            _rightContentContainer.Children.Add(_rightWebLayer);
            // Hooks the root splitter only after _resizingOverlay exists, since the handlers
            // switch its visibility.
            SetupSplitterOverlayEvents();
        }

        /// <summary>
        /// The strategy tools switch the bottom tabs to the strategy backtest tab (after setting the strategy they
        /// opened); it is selected where this security shows it.
        /// </summary>
        private void SwitchBottomTabCommand_command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A tab that is collapsed for this market is left unselected, so the command has no
            // effect on such securities.
            if (StrategyTag != null && StrategyTag.Visibility == Visibility.Visible)
            {
                StrategyTag.IsSelected = true;
            }
        }

        /// <summary>
        /// Opens the editor layer; id selects the strategy, skipNavigation only reopens the layer
        /// without changing the address, and forceRefresh reloads even when the address is
        /// unchanged.
        /// </summary>
        public void ShowRightWebLayer(string id = null, bool skipNavigation = false, bool forceRefresh = false)
        {
            if (_rightContentContainer == null || _rightWebLayer == null)
                return;

            bool wasWebLayerVisible = _isWebLayerVisible;
            _isWebLayerVisible = true;
            if (_rightWebBrowser != null && !skipNavigation)
            {
                // An id gives base + "#" + id; with no id, an address that already contains the
                // base is kept, so a reopen returns to the last strategy. The browser is navigated
                // only when this target differs from its current address or a refresh is forced.
                string targetUrl = _pineEditorBaseUrl;
                if (!string.IsNullOrEmpty(id))
                {
                    targetUrl = _pineEditorBaseUrl + "#" + id;
                }
                else if (_rightWebBrowser.Url.Contains(_pineEditorBaseUrl))
                {
                    targetUrl = _rightWebBrowser.Url;
                }
                if (forceRefresh || targetUrl != _rightWebBrowser?.webBrowser?.Address)
                {
                    _rightWebBrowser.Url = targetUrl;
                }
            }

            // 调整中间列宽度：确保中间分隔守卫逻辑兼容
            if (middle_right_layouter != null)
            {
                // 记录当前的盘中宽度，防止覆盖为 0
                double currentColWidth = middle_right_layouter.ColumnDefinitions.Last().Width.Value;
                // The current width is saved as the user's handicap width only on the transition
                // from closed to open; while the layer is open, the column holds the editor width,
                // and saving it then would make Hide restore the editor width.
                if (!wasWebLayerVisible && !double.IsNaN(currentColWidth) && currentColWidth > 0)
                {
                    _handicapGuard.UserHandicapWidth = currentColWidth;
                }

                // The configured width falls back to 400 when missing or not positive; a session
                // width of 650 with config 400 opens at 650, while a session width of 300 opens at
                // 400.
                if (!int.TryParse(Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "level2_right_layout_width"), out int configWidth) || configWidth <= 0)
                    configWidth = 400;
                int openWidth = 0;
                if (_sessionEditorWidth <= 0.0)
                {
                    openWidth = configWidth;
                }
                else
                {
                    openWidth = (int)Math.Max(_sessionEditorWidth, configWidth);
                }

                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(openWidth, GridUnitType.Pixel);
            }

            // 以当前列宽作为滑入动画的起点
            double estimatedWidth = middle_right_layouter?.ColumnDefinitions.Last().Width.Value ?? 600;
            _rightWebLayer.Width = estimatedWidth;
            _rightWebLayer.Visibility = Visibility.Visible;
            _rightWebBrowser.Visibility = Visibility.Visible;
            _rightWebTransform.X = estimatedWidth;

            // Ease-out over 500 ms, so the layer decelerates into place.
            var animation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(500))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            // 动画结束后清除固定宽度，让 WebLayer 跟随外部列宽变化（OnSplitterDrag 等）
            animation.Completed += (s, e) =>
            {
                // When the layer is still open at the end, its width is released to follow the
                // column, and the handicap is hidden rather than collapsed, so its cell keeps its
                // layout size behind the editor.
                if (!_isWebLayerVisible) return;  // 已被中途隐藏，跳过
                _rightWebLayer.Width = double.NaN;
                // 隐藏盘口布局
                if (_internalRightLayout != null)
                {
                    _internalRightLayout.Visibility = Visibility.Hidden;
                }
            };
            _rightWebTransform.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        /// <summary>
        /// Slides the editor out; restoreHandicap false leaves the handicap hidden and the column
        /// width untouched, which SetRightLayouterVisible uses when the whole column is being
        /// collapsed.
        /// </summary>
        public void HideRightWebLayer(bool restoreHandicap = true)
        {
            if (_rightContentContainer == null || _rightWebLayer == null || !_isWebLayerVisible)
                return;

            _isWebLayerVisible = false;
            // Set so that the size handlers ignore the width changes this animation causes, and so
            // the splitter's LostMouseCapture handler can reset the overlay if capture is lost
            // meanwhile.
            this._isResizing = true;

            // 获取当前实际宽度

            double currentWidth = _rightWebLayer.ActualWidth;

            // 直接将渲染宽度设置为当前宽度（解除 NaN 约束）
            _rightWebLayer.Width = currentWidth;
            // 标记私有布局为可见
            if (restoreHandicap && _internalRightLayout != null)
            {
                // The handicap is made visible before the slide starts, so it shows from under the
                // layer as the layer moves out rather than after it is gone.
                _internalRightLayout.Visibility = Visibility.Visible;
            }
            // Ease-in over 500 ms towards X = the current width, which moves the layer exactly out
            // of its cell.
            var animation = new DoubleAnimation(currentWidth, TimeSpan.FromMilliseconds(500))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseIn }
            };
            animation.Completed += (s, e) =>
            {
                // Cleared before the reopen check, so the size handlers work again even when the
                // layer was reopened during the slide.
                _isResizing = false;

                // 关键防线：异步动画回调时，如果期间 ShowRightWebLayer 又被调用（用户秒点 F10），
                // 说明图层已被重新打开，此时不能再改动 _rightWebLayer.Visibility 和宽度等状态。
                if (_isWebLayerVisible) return;

                _rightWebLayer.Visibility = Visibility.Collapsed;
                _rightWebBrowser.Visibility = Visibility.Collapsed;
                _rightWebLayer.Width = double.NaN;

                // The guard's saved width, recorded in ShowRightWebLayer or by a splitter drag,
                // wins over the configured width; with neither, the column keeps the editor's
                // width.
                if (restoreHandicap && middle_right_layouter != null)
                {
                    // 有手动缓存宽度就按它恢复，否则沿用配置持久化宽度
                    if (_handicapGuard.UserHandicapWidth > 0)
                    {
                        _handicapGuard.ApplyUserWidth();
                    }
                    else if (int.TryParse(Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "level2_right_layout_width"), out int openWidth) && openWidth > 0)
                    {
                        middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(openWidth, GridUnitType.Pixel);
                    }
                }
            };
            _rightWebTransform.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        /// <summary>
        /// Adds a 5-pixel invisible grip along the layer's left edge (pulled 2 pixels out by the
        /// margin) that resizes the editor column by dragging.
        /// </summary>
        private void SetupRightWebResizer(Grid webLayerGrid)
        {
            var resizer = new Rectangle
            {
                Width = 5,
                Fill = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                Cursor = Cursors.SizeWE,
                Margin = new Thickness(-2, 0, 0, 0)
            };
            webLayerGrid.Children.Add(resizer);

            resizer.MouseLeftButtonDown += (s, e) =>
            {
                this._isResizing = true;
                _referenceContainer = this._gridContaintor;
                // The start point and width are recorded in page coordinates, so
                // OnRightWebMouseMove computes width from the total pointer travel rather than
                // from per-move steps.
                _startPointInRef = e.GetPosition(_referenceContainer);
                _startWidth = _rightWebLayer?.ActualWidth ?? 0;
                // 显示覆盖层并隐藏浏览器，捕获鼠标保证拖动流畅
                if (_resizingOverlay != null)
                {
                    _resizingOverlay.Visibility = Visibility.Visible;
                }
                if (_rightWebBrowser != null)
                {
                    _rightWebBrowser.Visibility = Visibility.Collapsed;
                }
                if (_rightWebLayer != null)
                {
                    // Capture keeps move events coming when the pointer leaves the thin grip; the
                    // main window's handler, registered with handledEventsToo = true, catches the
                    // release even when another element marks it handled.
                    _rightWebLayer.CaptureMouse();
                    _rightWebLayer.MouseMove += OnRightWebMouseMove;
                }
                Application.Current.MainWindow?.AddHandler(
                    UIElement.PreviewMouseLeftButtonUpEvent,
                    new MouseButtonEventHandler(OnRightWebGlobalMouseUp), true);
                e.Handled = true;
            };
        }

        private void OnRightWebMouseMove(object sender, MouseEventArgs e)
        {
            if (!this._isResizing || _referenceContainer == null)
                return;

            Point current = e.GetPosition(_referenceContainer);
            double deltaX = current.X - _startPointInRef.X;
            // Dragging left makes the editor wider: start 600 and a pointer 100 pixels to the left
            // gives deltaX = -100 and width 700; the result is clamped to 200..2000.
            double newWidth = Math.Max(200, Math.Min(2000, _startWidth - deltaX));

            // 动态修改右侧列宽度，即编辑器宽度
            if (middle_right_layouter != null)
            {
                // The layer's fixed width is released so it follows the column set on the next
                // line instead of holding its drag-start width.
                _rightWebLayer.Width = double.NaN; // 解除 WebLayer 绑定的具体宽度
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(newWidth, GridUnitType.Pixel);
            }
        }

        private void OnRightWebGlobalMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Repeated mouse-ups after the first are ignored, because the flag is cleared here and
            // the handler removed.
            if (!_isResizing) return;

            _isResizing = false;
            _rightWebLayer?.ReleaseMouseCapture();
            if (_rightWebLayer != null)
                _rightWebLayer.MouseMove -= OnRightWebMouseMove;

            // A new delegate over the same method and target compares equal, so this removes the
            // handler added on mouse-down.
            Application.Current.MainWindow?.RemoveHandler(
                UIElement.PreviewMouseLeftButtonUpEvent,
                new MouseButtonEventHandler(OnRightWebGlobalMouseUp));

            if (_resizingOverlay != null)
            {
                _resizingOverlay.Visibility = Visibility.Collapsed;
            }
            if (_rightWebBrowser != null && _isWebLayerVisible)
            {
                _rightWebBrowser.Visibility = Visibility.Visible;
            }

            if (_rightWebLayer != null && middle_right_layouter != null)
            {
                // The column width at release becomes the session editor width, which
                // ShowRightWebLayer reuses on the next open; a release after the editor has closed
                // is not recorded.
                int cw = (int)middle_right_layouter.ColumnDefinitions.Last().Width.Value;
                if (_isWebLayerVisible) // 关闭编辑器瞬间不应该记忆宽度
                    _sessionEditorWidth = cw;
                _rightWebLayer.Width = double.NaN;
            }
        }

        /// <summary>
        /// Releases a fixed width left on the open layer once no animation or drag is running, so
        /// the layer tracks its host's size again.
        /// </summary>
        private void OnRightWebLayerHostSizeChanged(object s, SizeChangedEventArgs e)
        {
            if (_isWebLayerVisible && _rightWebLayer != null && !_isResizing && !double.IsNaN(_rightWebLayer.Width))
            {
                _rightWebLayer.Width = double.NaN;
            }
        }

        /// <summary>
        /// Same end state as the show animation's Completed handler: the layer follows the column
        /// and the handicap is hidden beneath it.
        /// </summary>
        private void OnRightWebLayerShown(object s, EventArgs e)
        {
            if (!_isWebLayerVisible) return;
            _rightWebLayer.Width = double.NaN;
            if (_internalRightLayout != null)
            {
                _internalRightLayout.Visibility = Visibility.Hidden;
            }
        }

        private void OnPeriodChange(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a Period parameter rebuilds the backtest address with that period; other
            // parameters are ignored.
            if (e.Parameter != null && e.Parameter is Period p)
                UpdateBottomBrowserUrl(p);
        }

        private void OpenQuotePageRightPageCommand_command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Decision order: Hide closes; any operation other than Open is ignored; Open with the
            // same id as the visible layer (and no forced refresh) closes, so a second open of id
            // "A" toggles the layer off; Open without navigation while visible also closes;
            // otherwise the layer is shown.
            if (e.Parameter is not OpenQuotePageRightEventArgs args) return;
            if (args.Operation == OpenQuotePageRightEventArgs.Action.Hide)
            {
                HideRightWebLayer(restoreHandicap: true);
                return;
            }
            if (args.Operation != OpenQuotePageRightEventArgs.Action.Open)
                return;
            if (_isWebLayerVisible && !string.IsNullOrEmpty(args.UniqueId) && _lastId == args.UniqueId && !args.ForceRefresh)
            {
                HideRightWebLayer(restoreHandicap: true);
                return;
            }
            if (!args.ShouldNavigate && _isWebLayerVisible)
            {
                HideRightWebLayer(restoreHandicap: true);
                return;
            }
            // Without an id, the last id is passed again; _lastId changes only when a non-empty id
            // arrives.
            ShowRightWebLayer(args.UniqueId ?? _lastId, skipNavigation: !args.ShouldNavigate, forceRefresh: args.ForceRefresh);
            if (!string.IsNullOrEmpty(args.UniqueId))
            {
                _lastId = args.UniqueId;
            }
        }

        /// <summary>
        /// Id of the last strategy opened in the editor; the empty start value never matches a real
        /// id in the toggle check.
        /// </summary>
        private string _lastId = "";

        /// <summary>
        /// Size of this sub page changed, modify max value of two part.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0)
            {
                // The bottom area's maximum height is the page width minus 400, floored at 0, so a
                // width of 350 caps it at 0.
                this.bottom_layouter.MaxHeight = Math.Max(e.NewSize.Width - 400, 0);

                // 判断盘口列是否应该可见：Visibility 为 Visible 且 collapsed_button 不含 quotation_page_right_button
                string collapsedButton = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "collapsed_button");
                bool rightColumnVisible = (right_layouter.Visibility == Visibility.Visible)
                    && !(collapsedButton?.Contains("quotation_page_right_button") ?? false);

                // The handicap counts as shown only when visible and not listed in the saved
                // collapsed buttons; the guard uses this together with the editor state to decide
                // whether to restore the user's width at the new page size.
                _handicapGuard.SetMaxWidthAndTryRestore(e.NewSize.Width, _isWebLayerVisible, rightColumnVisible);
            }
        }

        private void OnL2SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0)
            {

                // Leaving 400 pixels for the other part: a page 1200 wide caps the handicap column
                // at 800, matching the chart column's 400 minimum.
                this.middle_right_layouter.ChildCell_0.RowDefinitions.Last().MaxHeight = Math.Max(e.NewSize.Height - 400, 0);
                this.middle_right_layouter.ColumnDefinitions.Last().MaxWidth = Math.Max(e.NewSize.Width - 400, 0);
            }
        }
        /// <summary>
        /// Set around height changes made by code, so Bottom_layouter_SizeChanged does not save
        /// them as the user's choice.
        /// </summary>
        bool _isResizingBottom = false;
        private void Bottom_layouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            if (!_isResizingBottom)
            {
                if (e.NewSize.Height > 100)
                {
                    // Heights of 100 or less are not saved, so a collapsed or Auto-height strip
                    // does not replace the remembered height, which is otherwise saved on every
                    // user resize.
                    Weldalio.Sdk.personal_center.instance.SetValue($"layout_set/layout_btn_state/{page_name}/level2_bottom_layout_height", ((int)e.NewSize.Height).ToString(), false);
                }
            }
        }

        private void LoadItems()
        {
            ChartGridModule = MakeChargroup();
            //MakeHeader
            FuturesLayout middle_layouter = this.middle_right_layouter.ChildCell_0;
            // The chart group goes into the top cell of the left column, over the bottom tab
            // strip.
            middle_layouter.ChildCell_0.SetContent(ChartGridModule);


            DockPanel head1 = new DockPanel();
            head1.AddChild(MakeHeader(page_name), Dock.Top);
            //其它标签区域带一条顶边
            var hr1 = new Border { Child = Makeothertags(page_name), BorderThickness = new Thickness(0, 1, 0, 0) };
            BorderExtension.SetBorderBrushKey(hr1, Weldalio.UI.BrushKeys.L2);
            head1.AddChild(hr1, Dock.Top);

            Left_HeadLayouter_part.SetContent(head1);

            Right_HeadLayouter_part.SetContent(MakeWordCloudImageWidget()); // 概念词云

            // The same cell the constructor assigned to bottom_layouter, as middle_layouter here
            // is the root's first column.
            this.bottom_layouter = middle_layouter.ChildCell_1;
            this.BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            // 收起右侧盘口按钮放在底部分栏的 Items 行右侧
            this.BottomContainer.AddRightControl(btn_lgt);

            // 创建并添加自定义编辑插件到右侧列
            this.RightLayouterChild1.Children.Add(_level2ChinaMarketCustomEditPage);



            this.Loaded += (sender1, ee1) =>
            {
                // The tab control's "contentPanel" template part is not public, so it is fetched
                // through reflection after Loaded, when the template has been applied; when it is
                // not found, the row height is never adjusted.
                Border contentPanel = typeof(TabControl).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.BottomContainer.InnerTab, new object[] { "contentPanel" }) as Border;
                if (contentPanel != null)
                {
                    contentPanel.IsVisibleChanged += (s, e) =>
                    {
                        if ((bool)e.NewValue)
                        {
                            // Content shown: the 150 minimum and the splitter return, and the
                            // saved height, 208 when missing, is reapplied.
                            middle_layouter.RowDefinitions.Last().MinHeight = 150;
                            middle_layouter.Splitter.IsEnabled = true;
                            //如果大于这个值下面的就会被撑开，如果小于这个值下面就能把他给折叠
                            if (!int.TryParse(Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "level2_bottom_layout_height"), out int hh)) hh = 208;
                            _isResizingBottom = true;    //还有别的几个地方也触发改变了高度，所以用此变量屏蔽保存.
                            middle_layouter.RowDefinitions.Last().Height = new GridLength(hh, GridUnitType.Pixel);
                            _isResizingBottom = false;
                        }
                        else
                        {
                            _isResizingBottom = true;   //避免这里把下面的高度写入配置
                            // Content hidden: the row shrinks to the header at Auto height, and
                            // the minimum drops to 0, since an Auto row could not go below 150
                            // otherwise.
                            middle_layouter.RowDefinitions.Last().Height = GridLength.Auto;
                            middle_layouter.Splitter.IsEnabled = false;
                            ///自动行高的情况下无法限制最小高度，只能将最小高度置 0
                            middle_layouter.RowDefinitions.Last().MinHeight = 0;
                            _isResizingBottom = false;
                        }
                    };
                }
            };
        }


        /// <summary>
        /// 创建走势图的组
        /// </summary>
        private Weldalio.Sdk.ModuleModel.Widget MakeChargroup()
        {
            // Indicators are loaded per page name, and the candle set is registered globally under
            // the same name before the chart container is built from these properties.
            TrendIndicator = Weldalio.Sdk.IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            CandleIndicator = Weldalio.Sdk.IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            Weldalio.Sdk.system_variable_instance.instance.DicPageNameToIndicator[page_name] = CandleIndicator;
            return MakeChartContainer();
        }

        #region 菜单项
        /// <summary>
        /// TrendComponen菜单项配置
        /// </summary>
        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            // Each menu property below reads a fixed value whatever was set; the setter only
            // forwards to the base.
            get { return TrendMenuItemsTypes.Nothing; }
            set => base.TrendMenuItemsTypes = value;
        }

        /// <summary>
        /// TrendComponen菜单类型配置
        /// </summary>
        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            get { return TrendMenuToolTypes.NoFender; }
            set => base.TrendMenuToolTypes = value;
        }


        /// <summary>
        /// K线菜单项配置
        /// </summary>
        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get { return CandleMenuItemsTypes.Nothing; }
            set => base.CandleMenuItemsTypes = value;
        }

        /// <summary>
        /// K线菜单类型配置
        /// </summary>
        public override CandleMenuToolTypes CandleMenuToolTypes
        {
            get { return CandleMenuToolTypes.Nothing; }
            set => base.CandleMenuToolTypes = value;
        }

        /// <summary>
        /// K线中最外层Frame对应组件显隐模式配置
        /// </summary>
        public override CandleComponentTypes CandleComponentTypes
        {
            get { return CandleComponentTypes.NoHeader; }
            set => base.CandleComponentTypes = value;
        }

        #endregion
        private void Right_Layouter_part_click(object obj, EventArgs e)
        {
            var window = BelongsWindow.Current.getWindow();
            window.Visibility = Visibility.Visible;

            // Fills the window with the word cloud's security before it is loaded; the Loaded
            // handler is removed and then added, so repeated clicks leave exactly one
            // subscription.
            set_belongs_header(true);
            window.Loaded -= set_belongs_header;
            window.Loaded += set_belongs_header;
            WeldalioBratenor.Current.SendActionNew(25165, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new[] { "个股", "盘口", "概念词云" });
        }

        /// <summary>
        /// Both overloads pass the word cloud widget's security with an empty name; this one also
        /// passes the exposed flag.
        /// </summary>
        private async void set_belongs_header(bool isexpose)
        {
            await BelongsWindow.Current.setContent(
                            new() { IsExposed = isexpose, securityName = "", security = (WordCloud_Image as ISecuritySettable).Security }
                        );
        }

        private async void set_belongs_header(object sender, RoutedEventArgs e)
        {
            await BelongsWindow.Current.setContent(
                            new() { securityName = "", security = (WordCloud_Image as ISecuritySettable).Security }
                        );
        }

        #region 修改下比例

        /// <summary>
        /// 盘口宽读
        /// </summary>
        private int watch_part_width = 510;

        /// <summary>
        /// 盘口列显隐状态
        /// </summary>
        private void Right_layouter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Reappearing handicap: its 400 minimum returns, and the width comes from the
                // "//level2" value when it parses to a positive number, otherwise the last
                // watch_part_width; the guard and the column both take it.
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 400;
                string _value = Weldalio.Sdk.personal_center.instance.GetValue("//level2");
                int _old_int_value = -1;
                int.TryParse(_value, out _old_int_value);
                watch_part_width = _old_int_value > 0 ? _old_int_value : watch_part_width;
                _handicapGuard.UserHandicapWidth = watch_part_width;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(watch_part_width, GridUnitType.Pixel);
            }
            else
            {
                // WebLayer 打开时右侧列已由 ShowRightWebLayer 控制，跳过折叠逻辑
                if (_isWebLayerVisible) return;
                // Collapses the handicap column to zero width and drops its minimum so the 0 can
                // take effect.
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(value: 0, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// 修改根分割器比例
        /// </summary>
        private void Right_layouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Changes caused by the guard restoring a width, or by a layer animation or drag, are
            // skipped, so they neither rebalance the head row nor get saved.
            if (_handicapGuard.IsRestoring) return; // 恢复操作触发的宽度变化，跳过
            // WebLayer 动画过程中不要执行百分比比例计算
            if (_isResizing) return;
            // 仅当盘口区域真实折叠、且编辑器未打开时将列宽置 0（只影响展示，不破坏用户配置）。
            if (!right_layouter.IsVisible && !_isWebLayerVisible)
            {
                // A hidden handicap with no editor shows at zero width with the splitter disabled,
                // while the saved width stays as it was.
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(value: 0, GridUnitType.Pixel);
                middle_right_layouter.Splitter.IsEnabled = false;
                return;
            }
            if (e.NewSize.Width >= 400)
            {
                // A width of 500 gives 350 for the header and 150 for the word cloud; below 400
                // the header gets all of it, and the word cloud gets 0.
                RightLayouterChild0.ColumnDefinitions.First().Width = new GridLength(e.NewSize.Width * 0.7, GridUnitType.Pixel);
                RightLayouterChild0.ColumnDefinitions.Last().Width = new GridLength(e.NewSize.Width * 0.3, GridUnitType.Pixel);
            }
            else
            {
                RightLayouterChild0.ColumnDefinitions.First().Width = new GridLength(e.NewSize.Width, GridUnitType.Pixel);
                RightLayouterChild0.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
            }
            // 仅当拖动由用户分隔条触发时，记录并写入配置（非拖动触发的宽度变化属加载或自动布局操作，不报）
            if (_handicapGuard.IsUserResizing)
            {
                // 先记录用户设置（尚未被自动布局压缩），再执行布局守卫
                _handicapGuard.HandleUserResize(e.NewSize.Width);

                // 若用户侧编辑器已打开则跳过写配置，避免被自动布局压缩后的宽度污染 level2_right_layout_width
                if (!_isWebLayerVisible)
                {
                    if (e.PreviousSize.IsEmpty == false)
                    {
                        Weldalio.Sdk.personal_center.instance.SetLayoutValue("layout_set/layout_btn_state//" + page_name + "/level2_right_layout_width", string.Format("{0}", (int)_handicapGuard.UserHandicapWidth), "right_layout");
                    }
                }
            }
        }
        #endregion



        /// <summary>
        /// 创建词云图像Widget
        /// </summary>
        private Weldalio.Sdk.ModuleModel.Widget MakeWordCloudImageWidget()
        {
            // Placed in the layout's group with only a bottom border; the click handlers read its
            // security for the window.
            WordCloud_Image = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewWordCloudImageWidget);
            WordCloud_Image.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            WordCloud_Image.BorderThickness = new Thickness(0, 0, 0, 1);
            return WordCloud_Image;
        }

        #region 设置下面的TAB

        /// <summary>
        /// 底部tabControl不支持自动高度调整，要实现自动调整则 按Header的可视化切换状态
        /// </summary>
        private Weldalio.Sdk.ModuleModel.WidgetContainer MakeBottomContainer()
        {
            // The tab strip is built with fixed settings; the order of the next two statements
            // matters, as the existing note says.
            var appendix_tab = new Weldalio.Sdk.ModuleModel.WidgetContainer()
            {
                TabItemMinWidth = 50,
                HeaderDefualtVisibility = Visibility.Visible,
                Margin = new Thickness(0, -1, 0, 0),
            };
            appendix_tab.UseDefaultShowHeight = false;  //注意此句必须在HeaderDefualtVisibility之后
            AddCollapseBottomBehavor(appendix_tab);

            // 排名测试功能开关
            Weldalio.Sdk.ModuleModel.Widget bid_ask_rank;
            // The feature switch picks one of two widgets for the queue tab; this tab's widget is
            // the only one built here, and the other tabs build theirs on first click.
            if (Helpers.GetSpecialConfig(Functions.Level2OneByTen, false))
            {
                bid_ask_rank = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.Level2OneByTen);
            }
            else
            {
                bid_ask_rank = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.Rank);
            }
            bid_ask_rank.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
            bid_ask_rank.Loaded += AddDefaultSecurity;
            bid_ask_rank_tag = TabItemHelp.MakeTemp("Product.Queue", bid_ask_rank, appendix_tab);
            appendix_tab.AddItem(bid_ask_rank_tag);

            info_tag = TabItemHelp.MakeTemp("Product.Info", null, appendix_tab);
            appendix_tab.AddItem(info_tag);

            info_YanBao = TabItemHelp.MakeTemp("Product.YanBao", null, appendix_tab);
            info_YanBao.Name = "研报";
            // The research-report tab is added only when the LofData switch is on (default on),
            // though its handlers below are attached either way.
            if (Helpers.GetSpecialConfig(Functions.LofData, true))
            {
                appendix_tab.AddItem(info_YanBao);
            }

            info_industry_tag = TabItemHelp.MakeTemp("Product.InfoIndustry", null, appendix_tab);
            info_industry_tag.Name = "行业资讯";
            appendix_tab.AddItem(info_industry_tag);

            relative_quotation_tag = TabItemHelp.MakeTemp("Product.RelativeQuotation", null, appendix_tab);
            relative_quotation_tag.Name = "关联报价";
            relative_quotation_tag.IsTabStop = false;
            appendix_tab.AddItem(relative_quotation_tag);

            AI_similarity_tag = TabItemHelp.MakeTemp("Product.AISimilarity", null, appendix_tab);
            var label = new Label();
            AI_similarity_tag.Header = label;
            // A Label header takes its text and tooltip as dynamic resource references, so they
            // follow resource changes; the other tabs use TabItemHelp.MakeTemp's own header.
            label.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "Product.AISimilarity");
            label.SetResourceReference(System.Windows.FrameworkElement.ToolTipProperty, "Product.AISimilarity.ToolTip");
            AI_similarity_tag.Name = "相似个股";
            appendix_tab.AddItem(AI_similarity_tag);

            StrategyTag = TabItemHelp.MakeTemp("Product.StrategyBacktesting", null, appendix_tab);
            StrategyTag.Name = "策略回测";
            // _security is read here, so it has to be set before the tab strip is built.
            StrategyTag.Visibility = _security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShanghaiCDR, Markets.ShenzhenCDR, Markets.StockOff,
                       Markets.QuitArrange, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.USHT) ? Visibility.Visible : Visibility.Collapsed;
            appendix_tab.AddItem(StrategyTag);
            // A change of the current strategy rebuilds the backtest address, or keeps it pending
            // while the bottom browser is not visible.
            CurrentStrategyContext.StrategyIdChanged += CurrentStrategyContext_StrategyIdChanged;

            // Each lazy tab builds its widget on the first press, gives it the current security,
            // keeps it as the tab's content, and then adjusts the strip height through
            // set_tag_height.
            AI_similarity_tag.PreviewMouseDown += (sender, e) =>
            {
                if (this.aiSillarity is null)
                {
                    this.aiSillarity = new AiSimilarityPage();
                    aiSillarity.Set_Security(security);
                    this.AI_similarity_tag.Content = this.aiSillarity;
                }
                this.set_tag_height(appendix_tab);
            };
            bid_ask_rank_tag.PreviewMouseDown += (sender, e) =>
            {
                this.set_tag_height(appendix_tab);
            };
            info_tag.PreviewMouseDown += (sender, e) =>
            {
                if (info_tag.Content == null)
                {
                    info_box = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewsBox);
                    info_box.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
                    info_box.IsChildWidget = true;
                    ((ISecuritySettable)info_box).Security = security;
                    info_tag.Content = info_box;
                }
                this.set_tag_height(appendix_tab);
            };
            info_YanBao.PreviewMouseDown += (sender, e) =>
            {
                if (info_YanBao.Content == null)
                {
                    var yanbao = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.ResearchReport);
                    yanbao.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
                    yanbao.IsChildWidget = true;
                    ((ISecuritySettable)yanbao).Security = security;
                    info_YanBao.Content = yanbao;
                }
                this.set_tag_height(appendix_tab);
            };
            info_industry_tag.PreviewMouseDown += (sender, e) =>
            {
                if (info_industry_tag.Content == null)
                {
                    var newsbox = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.NewsBox);
                    (newsbox as Weldalio.Sdk.ModuleModel.IInfoTypeSettable).IsIndustryNewsBox = true;
                    newsbox.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
                    newsbox.IsChildWidget = true;
                    ((ISecuritySettable)newsbox).Security = security;
                    info_industry_tag.Content = newsbox;
                }
                this.set_tag_height(appendix_tab);
            };
            relative_quotation_tag.PreviewMouseDown += (sender, e) =>
            {
                if (relative_quotation_tag.Content == null)
                {
                    stub_relative_label = new releted_page();
                    (stub_relative_label.stock_list as Weldalio.Sdk.ModuleModel.IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.SingleStockRelatedProducts;
                    (stub_relative_label.block_list as Weldalio.Sdk.ModuleModel.IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.SingleStockRelatedProducts;
                    stub_relative_label.security = security;
                    relative_quotation_tag.Content = stub_relative_label;
                }
                this.set_tag_height(appendix_tab);
            };

            info_YanBao.MouseDown += (s, e) =>
            {
                this.set_tag_height(appendix_tab);
            };
            bid_ask_rank_tag.MouseDown += (s, e) =>
            {
                this.set_tag_height(appendix_tab);
            };
            appendix_tab.SelectionChanged += OnAppendixTtabSSelectionChanged;
            appendix_tab.MouseLeftButtonDown += (s, e) =>
            {
                // When the three news-type tabs are all collapsed, which UpdateHeaderText does for
                // the markets it hides them for, a click on the strip brings back the info tab for
                // bond or fund securities.
                if (info_YanBao.Visibility == Visibility.Collapsed && info_industry_tag.Visibility == Visibility.Collapsed && relative_quotation_tag.Visibility == Visibility.Collapsed)
                {
                    if (this.pre_args.new_security.Market.IsOneofBonds() || this.pre_args.new_security.Market.IsOneOfFund())
                    {
                        info_tag.Focus();
                        info_tag.Visibility = Visibility.Visible;
                        ((Weldalio.Sdk.ModuleModel.Widget)info_tag.Content).Visibility = Visibility.Visible;
                    }
                }
            };

            appendix_tab.Loaded += (sender, e) =>
            {
                // Without an info widget yet, tab_index is reset to 0.
                if (info_box != null)
                {
                    info_box.Visibility = Visibility.Visible;
                }
                else
                {
                    tab_index = 0;
                }
                //是否显示策略回测标签根据市场判断
                if (StrategyTag != null)
                    StrategyTag.Visibility = security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShanghaiCDR, Markets.ShenzhenCDR, Markets.StockOff,
                       Markets.QuitArrange, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.USHT) ? Visibility.Visible : Visibility.Collapsed;
                ///如果市场信息未加载好之前就设置了不需要展示这些选项，则这里就需要隐藏取消不显示这些选项
                if (MarketSubPageExtention.IsHideBottomPartialTag(this.security.Market))
                {
                    this.info_YanBao.Visibility = Visibility.Collapsed;
                    this.info_industry_tag.Visibility = Visibility.Collapsed;
                    this.relative_quotation_tag.Visibility = Visibility.Collapsed;
                    this.AI_similarity_tag.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.info_YanBao.Visibility = Visibility.Visible;
                    this.info_industry_tag.Visibility = Visibility.Visible;
                    this.relative_quotation_tag.Visibility = Visibility.Visible;
                    this.AI_similarity_tag.Visibility = Visibility.Visible;
                }

                // 解决：切换市场类型（如从股票到债券）时，原先选中的Tab被隐藏，导致UI选中状态残留但内容框空白的问题
                if (this.BottomContainer.SelectedItem is TabItem selectedItem && !selectedItem.IsVisible)
                {
                    var firstVisible = this.BottomContainer.Items.Cast<TabItem>().FirstOrDefault(item => item.IsVisible);
                    if (firstVisible != null)
                    {
                        firstVisible.IsSelected = true;
                    }
                }
            };

            appendix_tab.SizeChanged += (sender2, e2) =>
            {
                // When the strip shrinks below 30 pixels, the heavier tab contents are collapsed
                // while they cannot be seen.
                if (this.BottomContainer.Height < 30 && e2.HeightChanged == true)
                {
                    if (info_box != null)
                        info_box.Visibility = Visibility.Collapsed;
                    if (stub_relative_label != null)
                    {
                        stub_relative_label.block_list.Visibility = Visibility.Collapsed;
                        stub_relative_label.stock_list.Visibility = Visibility.Collapsed;
                    }
                    if (aiSillarity != null)
                    {
                        aiSillarity.Visibility = Visibility.Collapsed;
                        aiSillarity.stock_list.Visibility = Visibility.Collapsed;
                        aiSillarity.block_list.Visibility = Visibility.Collapsed;
                    }
                }
            };

            relative_quotation_tag.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (stub_relative_label != null)
                    {
                        stub_relative_label.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    tab_index = 0;
                }
            };
            return appendix_tab;
        }

        private void OnAppendixTtabSSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Only the selected tab's widget stays visible; the info box, the related lists and
            // the AI similarity lists are collapsed whenever their tab is not selected.
            if (this.info_tag != null && this.info_tag.IsSelected)
            {
                if (this.info_box != null)
                    this.info_box.Visibility = Visibility.Visible;
            }
            else
            {
                if (this.info_box != null)
                    this.info_box.Visibility = Visibility.Collapsed;
            }
            if (this.relative_quotation_tag != null && this.relative_quotation_tag.IsSelected)
            {
                if (this.stub_relative_label != null)
                {
                    this.stub_relative_label.block_list.Visibility = Visibility.Visible;
                    this.stub_relative_label.stock_list.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (this.stub_relative_label != null)
                {
                    this.stub_relative_label.block_list.Visibility = Visibility.Collapsed;
                    this.stub_relative_label.stock_list.Visibility = Visibility.Collapsed;
                }
            }
            if (AI_similarity_tag != null && AI_similarity_tag.IsSelected)
            {
                if (this.aiSillarity != null)
                {
                    this.aiSillarity.stock_list.Visibility = Visibility.Visible;
                    this.aiSillarity.block_list.Visibility = Visibility.Visible;
                    this.aiSillarity.Visibility = Visibility.Visible;

                }
            }
            else
            {
                if (this.aiSillarity != null)
                {
                    this.aiSillarity.Visibility = Visibility.Collapsed;
                    this.aiSillarity.stock_list.Visibility = Visibility.Collapsed;
                    this.aiSillarity.block_list.Visibility = Visibility.Collapsed;
                }
            }
            // An action is reported only when the selection came from the tab control and the
            // selected tab is under the mouse; any exception here, such as from a null selection,
            // is caught and dropped.
            try
            {
                TabItem item = (sender as TabControl).SelectedItem as TabItem;
                if (item.Header != null && item.IsMouseOver && e.Source is TabControl)
                {
                    QuotationSubPage.SendActionNew(item, e.Source);
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var tabControl = (TabControl)sender;
            if (tabControl != null)
            {
                TabItem tabItem = tabControl.SelectedItem as TabItem;
                if ((tabItem != null) && (tabItem.Content == null))
                {
                    // A tab with a string Tag creates its plugin widget on first selection, then
                    // gives it the current security after adding it as content.
                    var tag = tabItem.Tag as string;
                    if (tag != null)
                    {
                        var widget = PluginInfoFactory.CreatePlugin(tag).AsWidget();
                        widget.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
                        widget.IsChildWidget = true;
                        tabItem.Content = widget;
                        (widget as ISecuritySettable).Security = this.security;
                    }
                }
            }
        }

        public override Weldalio.Core.Security security
        {
            get { return _security; }
            set
            {
                // A null value is ignored, so the page always keeps its last real security.
                if (value != null)
                {
                    _security = value;
                    // The edit page and the strategy tab get the new security before the base
                    // setter runs, and the backtest address is rebuilt last, after _security has
                    // changed.
                    _level2ChinaMarketCustomEditPage.Security = value;
                    //更新策略回测标签可见性
                    if (StrategyTag != null)
                        StrategyTag.Visibility = _security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShanghaiCDR, Markets.ShenzhenCDR, Markets.StockOff,
                   Markets.QuitArrange, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.USHT) ? Visibility.Visible : Visibility.Collapsed;
                    base.security = value;
                    UpdateBottomBrowserUrl();
                }
            }
        }

        public void DoReplyIndustryTab(string industy)
        {
            //回复的板块代码 ”sr3,880465,安防“，截取汉字部分用于详细页的展示
            string[] industyS = industy.Split(new char[] { ',' });
            // Input shaped like "code,number,name" leaves only the name; input with fewer than
            // three parts is used whole.
            if (industyS.Length >= 3)
            {
                industy = industyS[2];
            }
            foreach (var item in this.BottomContainer.Items)
            {
                TabItem tabItem = item as TabItem;
                // The first tab whose header text contains the industry caption gets the name;
                // names longer than 6 characters are cut to 6, and an empty name leaves the plain
                // caption.
                if (tabItem.Header.ToString().Contains("行业资讯"))
                {
                    if (!String.IsNullOrEmpty(industy))
                    {
                        //行业资讯[涂料]
                        if (industy.Length > 6)
                        {
                            industy = industy.Substring(0, 6);
                        }
                        (tabItem).Header = "行业资讯[" + industy + "]";
                    }
                    else
                    {
                        (tabItem).Header = "行业资讯";
                    }
                    break;
                }
            }
        }

        private void UpdateHeaderText(Weldalio.Core.Security value)
        {
            // A header update still queued is aborted, so only the latest security's update runs,
            // at Background priority after pending layout work.
            if (this.UpdateOperation != null && this.UpdateOperation.Status == DispatcherOperationStatus.Pending)
                this.UpdateOperation.Abort();
            this.UpdateOperation = this.Dispatcher.BeginInvoke(new System.Action(async () =>
            {
                foreach (var item in this.BottomContainer.Items)
                {
                    TabItem tabItem = item as TabItem;
                    if (tabItem.Header.ToString().Contains("行业资讯"))
                    {
                        // Only these four markets request an industry name; other markets reset
                        // the header and deselect the tab, except the two CDR markets, which keep
                        // their selection.
                        bool isHaveIndustyFlag = (value.Market == Markets.ShanghaiStockA || value.Market == Markets.ShenzhenStockA || value.Market == Markets.ShanghaiRisk || value.Market == Markets.QuitArrange);
                        if (!isHaveIndustyFlag)
                        {
                            if (!value.Market.IsOneOf(Markets.ShanghaiCDR, Markets.ShenzhenCDR))
                            {
                                tabItem.IsSelected = false;
                            }
                            tabItem.Header = "行业资讯";
                        }
                        if (isHaveIndustyFlag)
                        {
                            var industryName = (await Weldalio.Core.DataCenterExtension.RequestIndustryNameV2(Weldalio.Sdk.NewProtocol.DataCenter, new Weldalio.Core.Security[] { value })).AsString();
                            // A security change during the request abandons this update, skipping
                            // the visibility step; the newer update is left to do it.
                            if (!value.Equals(this.security)) return;
                            //如果返回行业名为空。就说明为新股，或者其他未知原因 不需要获取
                            if (string.IsNullOrEmpty(industryName))
                            {
                                // An empty industry name resets the header and ends the loop.
                                // The visibility step below still runs.
                                tabItem.Header = "行业资讯";
                                break;
                            }
                            else
                            {
                                DoReplyIndustryTab(industryName);
                            }
                        }
                    }
                }
                // For markets with hidden tabs, the news-type and AI tabs are collapsed while info
                // and queue are shown, and a selection on a hidden tab moves to the queue tab.
                if (MarketSubPageExtention.IsHideBottomPartialTag(value.Market))
                {
                    
                    this.info_YanBao.Visibility = Visibility.Collapsed;
                    this.info_industry_tag.Visibility = Visibility.Collapsed;
                    this.relative_quotation_tag.Visibility = Visibility.Collapsed;
                    if (stub_relative_label != null)
                    {
                        stub_relative_label.Visibility = Visibility.Collapsed;
                    }
                    this.info_tag.Visibility = Visibility.Visible;
                    this.AI_similarity_tag.Visibility = Visibility.Collapsed;
                    this.bid_ask_rank_tag.Visibility = Visibility.Visible;
                    if ((this.info_YanBao.IsSelected == true ||
                                            this.info_industry_tag.IsSelected == true ||
                                            this.relative_quotation_tag.IsSelected == true))
                    {
                        this.bid_ask_rank_tag.IsSelected = true;
                        this.bid_ask_rank_tag.Focus();
                    }

                }
                else
                {

                    // The AI similarity tab is not touched on this path; the strip's Loaded
                    // handler sets its visibility.
                    this.info_YanBao.Visibility = Visibility.Visible;
                    this.info_industry_tag.Visibility = Visibility.Visible;
                    this.relative_quotation_tag.Visibility = Visibility.Visible;
                    this.info_tag.Visibility = Visibility.Visible;
                }
            }), DispatcherPriority.Background);
        }

        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            var my_security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            // A missing or bad security ends the call before any state changes.
            if (Weldalio.Core.Security.IsNullOrBad(my_security)) return;
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            // The previous market and code are copied before the page switch, so the comparison
            // below is against the old security rather than the updated one.
            var pre_security = new Weldalio.Core.Security(security.Market, security.Code);
            this.ChangePage(pre_args);
            security = my_security;
            if (!pre_security.Equals(my_security))
            {
                WarnController.Instance.Security = my_security;
                UpdateHeaderText(my_security);
            }

            // With no selection, or a selected tab not Visible, the first tab with IsVisible is
            // selected, or index 0 when none is.
            if (BottomContainer.SelectedIndex < 0 || (BottomContainer.SelectedItem as TabItem).Visibility != Visibility.Visible)
            {
                foreach (TabItem nextitem in BottomContainer.Items.Cast<TabItem>().Where(
                        (nextitem) => nextitem.IsVisible))
                {
                    nextitem.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                {
                    BottomContainer.SelectedIndex = 0;
                }
            }

            // With the content hidden and the strip at its 26-pixel header height, the selection
            // is cleared, so nothing is selected while collapsed.
            if (BottomContainer.IsTagContentVisible() == false && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
        }
        #endregion


        #region 界面状态记忆


        /// <summary>
        /// 底部策略回测浏览器可见时加载待定地址
        /// </summary>
        private void BottomWebBrowser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On becoming visible, the stored address is loaded and cleared; without one, the
            // address is rebuilt from the current security and period.
            if ((bool)e.NewValue && _bottomWebBrowser.IsVisible)
            {
                if (!string.IsNullOrEmpty(_pendingBottomUrl))
                {
                    _bottomWebBrowser.Url = _pendingBottomUrl;
                    _pendingBottomUrl = null;
                }
                else
                {
                    UpdateBottomBrowserUrl();
                }
            }
        }

        private void CurrentStrategyContext_StrategyIdChanged(string Id)
        {
            // 使用 IsVisible 而非 Visibility：即便宿主页根布局处于 Collapsed，
            // 组件本身的 Visibility 仍然为 Visible，但渲染已为 0×0。此时不能直接设 Url，
            // 否则 CEF 将在 0 尺寸下永久拒绝渲染。
            if (_bottomWebBrowser != null && _bottomWebBrowser.IsVisible)
            {
                // The address carries the market, code, current strategy id and period in its
                // fragment; when the browser is not visible it is stored in _pendingBottomUrl
                // instead.
                _bottomWebBrowser.Url = $"https://strategy.example/platform/pinescriptstrategyfront/html/chartbacktest.html#market={security.Market.OldIdOrNewMarket}&code={security.Code.ToString()}&scriptId={CurrentStrategyContext.CurrentStrategyId}&period={GetCurrentPeriod().GetRealId()}";
            }
            else
            {
                _pendingBottomUrl = $"https://strategy.example/platform/pinescriptstrategyfront/html/chartbacktest.html#market={security.Market.OldIdOrNewMarket}&code={security.Code.ToString()}&scriptId={CurrentStrategyContext.CurrentStrategyId}&period={GetCurrentPeriod().GetRealId()}";
            }
        }

        private void UpdateBottomBrowserUrl(Period period = null)
        {
            // An explicit period, from the period command, wins over GetCurrentPeriod.
            var targetUrl = $"https://strategy.example/platform/pinescriptstrategyfront/html/chartbacktest.html#market={security.Market.OldIdOrNewMarket}&code={this.security.Code}&scriptId={CurrentStrategyContext.CurrentStrategyId}&period={(period != null ? period.GetRealId() : GetCurrentPeriod().GetRealId())}";
            // 同 CurrentStrategyContext_StrategyIdChanged：使用 IsVisible 判断渲染可用性
            if (_bottomWebBrowser != null && _bottomWebBrowser.IsVisible)
            {
                // Setting the address directly also drops any stored one, so an older pending
                // address cannot replace this one later.
                _bottomWebBrowser.Url = targetUrl;
                _pendingBottomUrl = null;
            }
            else
            {
                _pendingBottomUrl = targetUrl;
            }
        }




        #endregion

        #region 外部接口

        /// <summary>
        /// 修改右侧盘口布局显隐。
        /// </summary>
        /// <param name="visible"></param>
        /// <param name="force">强制设置，用于初始化时的布局设置。</param>
        public override void SetRightLayouterVisible(bool visible, bool force = false)
        {
            // Hiding is refused unless it is forced or the saved collapsed buttons include the
            // handicap button, so a stray call cannot collapse a column the user left open.
            if (!visible)
            {
                // 仅在用户可见性配置中包含此区域时，才允许收缩容器（强制设置除外）
                if (!force && !Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button"))
                {
                    return;
                }
                right_layouter.Visibility = Visibility.Collapsed;
                // The editor is closed without restoring the handicap, since the whole column is
                // about to be set to 0.
                if (_isWebLayerVisible) HideRightWebLayer(restoreHandicap: false);      // 收起盘口时同步折叠编辑器
                this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                this.middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
                this.middle_right_layouter.Splitter.IsEnabled = false;
                return;
            }

            right_layouter.Visibility = Visibility.Visible;
            string _value = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "level2_right_layout_width");
            if (!string.IsNullOrEmpty(_value) && !string.IsNullOrWhiteSpace(_value) && !_value.Equals("bad_value"))
            {
                // A stored value that does not parse sets the width to 0, but the 400 minimum set
                // below still wins, so the column opens at least 400 wide.
                int.TryParse(_value, out watch_part_width);
                _handicapGuard.UserHandicapWidth = watch_part_width;
            }
            this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(value: watch_part_width, GridUnitType.Pixel);
            this.middle_right_layouter.ColumnDefinitions.Last().MinWidth = 400;
            this.middle_right_layouter.Splitter.IsEnabled = true;
        }
        #endregion     

    }
}
