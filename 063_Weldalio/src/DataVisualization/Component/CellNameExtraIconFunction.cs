/*
 * Overlays small WPF elements on the security-name column of a painted grid. These are a badge
 * after the name text and, at the cell's right edge, an alert bell plus either sticky-note content
 * or a numbered marker. Each redraw is started by a grid event or a warn-service alert. It first
 * detaches everything placed last time, returning images and badges to per-kind queues, then walks
 * the displayed securities row by row and attaches fresh elements to the parent grid. Hovering
 * sticky elements opens one shared popup filled from a per-security cache written during the
 * redraw. RemoveComponent drops the pools and the warn-service subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.Warn;
using Weldalio.UI;

using Jalsavan.Sdk;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The redraw reads DataProvider and Containers without null checks, so both must be set before
    /// any event reaches OnNotifyCustomizedEvent; SecurityGrid alone is checked for null.
    /// </summary>
    internal class CellNameExtraIconFunction : IPaintGridFunction
    {
        /// <summary>
        /// Serves as both width and height of every pooled image and as the horizontal step between
        /// right-edge icons: each right icon that is shown pushes the next one 16 units to the
        /// left.
        /// </summary>
        private static readonly double _imageWidth = 16;
        /// <summary>
        /// Added back after subtracting a sticky title's estimated width from the slot's left edge.
        /// Example: slot left 188, estimated width 22 gives a text left of 188 - 22 + 10 = 176.
        /// </summary>
        private static readonly double _stickyContentMarginOffset = 10;
        /// <summary>
        /// The drawings are static, so every instance shares them; they are looked up in the theme
        /// once, when the type is first used.
        /// </summary>
        private static readonly DrawingImage _bellEnableDrawingImage = Weldalio.UI.Theme.DrawingImages["DrawingGroup.AlertAble"];
        private static readonly DrawingImage _bellDisableDrawingImage = Weldalio.UI.Theme.DrawingImages["DrawingGroup.AlertDisAble"];
        private static readonly DrawingImage _stickyDrawingImage = Weldalio.UI.Theme.DrawingImages["DrawingGroup.Marker.T"];
        /// <summary>
        /// Static, so one popup serves every instance of this component; it is created lazily on
        /// the first hover over content and reused afterwards.
        /// </summary>
        private static DiyToolTipPopup _toolTipPopup = null;
        /// <summary>
        /// Written during each redraw for every security with sticky data and read on hover;
        /// entries are overwritten, not removed, until RemoveComponent clears the whole cache.
        /// </summary>
        private Dictionary<Security, StickyModel> _stickyCache = new Dictionary<Security, StickyModel>();
        
        /// <summary>对象池 - 重用浪费频繁的 UI 对象</summary>
        private readonly Queue<Border> _mainContractBorderPool = new Queue<Border>();
        /// <summary>
        /// Each queue holds detached, collapsed elements of one kind for reuse. Sticky title text
        /// blocks have no queue and are built anew on every redraw.
        /// </summary>
        private readonly Queue<Image> _bellImagePool = new Queue<Image>();
        private readonly Queue<Image> _stickyImagePool = new Queue<Image>();
        private readonly Queue<Image> _checkNumberImagePool = new Queue<Image>();
        
        /// <summary>活动元素列表 - 跟踪当前显示的元素</summary>
        private readonly List<Border> _activeMainContractBorders = new List<Border>();
        /// <summary>
        /// Each list holds the elements of one kind attached to the parent grid since the last
        /// recycle, so the next redraw can detach exactly those.
        /// </summary>
        private readonly List<Image> _activeBellImages = new List<Image>();
        private readonly List<Image> _activeStickyImages = new List<Image>();
        private readonly List<System.Windows.Controls.TextBlock> _activeStickyTitleTextBlocks = new List<System.Windows.Controls.TextBlock>();
        private readonly List<Image> _activeCheckNumberImages = new List<Image>();

        #region IPaintGridFunction 接口成员

        /// <summary>组件类型</summary>
        public PaintGridComponentType ComponentType => PaintGridComponentType.SecurityNameExtraIcon;

        /// <summary>数据提供器</summary>
        /// <remarks>不需实现，由表格组件将实例化的数据提供器通过此属性进行设置。</remarks>
        public IPaintGridOuterDataProvider DataProvider { get; set; }

        /// <summary>容器提供器</summary>
        /// <remarks>不需实现，由表格组件将实例化的容器提供器通过此属性进行设置。</remarks>
        public IPaintGridContainer Containers { get; set; }

        /// <summary>所需的事件</summary>
        public List<PaintGridEventType> NeededEvents { get; set; }

        /// <summary>证券数据提供器</summary>
        public ISecurityGrid SecurityGrid { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event GridNotifyHostEventHandler NotifyHostEvent;
        
        /// <summary>从对象池获取主力合约边框</summary>
        private Border GetMainContractBorderFromPool()
        {
            // The parent check detaches an element still sitting in a Panel, since WPF refuses to
            // add an element that already has a parent to a second one.
            if (_mainContractBorderPool.Count > 0)
            {
                var border = _mainContractBorderPool.Dequeue();
                if (border.Parent is Panel parent) parent.Children.Remove(border);
                return border;
            }
            
            // 创建新对象
            var newBorder = new Border
            {
                Width = 20,
                Height = 15,
                BorderThickness = new Thickness(1),
                BorderBrush = Theme.Brushes[BrushKeys.DataFieldValue],
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                IsHitTestVisible = false
            };
            // The text block is built once per badge and stays its child across reuses; later uses
            // change only the border's Margin and Visibility.
            var textBlock = new System.Windows.Controls.TextBlock
            {
                Text = "主力",
                FontSize = 8,
                Foreground = Theme.Brushes[BrushKeys.DataFieldValue],
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            newBorder.Child = textBlock;
            return newBorder;
        }
        
        /// <summary>将主力合约边框返回到对象池</summary>
        private void ReturnMainContractBorderToPool(Border border)
        {
            // 重置状态
            border.Visibility = Visibility.Collapsed;
            // Detaching here leaves the pooled badge without a parent, so the next
            // GetMainContractBorderFromPool can add it to the grid again.
            if (border.Parent is Panel parent) parent.Children.Remove(border);
            
            _mainContractBorderPool.Enqueue(border);
        }
        
        /// <summary>从对象池获取铃铛图片</summary>
        private Image GetBellImageFromPool()
        {
            if (_bellImagePool.Count > 0)
            {
                var image = _bellImagePool.Dequeue();
                if (image.Parent is Panel parent) parent.Children.Remove(image);
                return image;
            }
            
            return new Image
            {
                Height = _imageWidth,
                Width = _imageWidth,
                Stretch = Stretch.Uniform,
                Visibility = Visibility.Visible,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
        }
        
        /// <summary>将铃铛图片返回到对象池</summary>
        private void ReturnBellImageToPool(Image image)
        {
            image.Visibility = Visibility.Collapsed;
            // Pairs with the += in AddWarnBellImage. Without it, a reused image would collect one
            // handler per past use and open the warn window several times per click.
            image.PreviewMouseDown -= HandleBellImageClick;
            if (image.Parent is Panel parent) parent.Children.Remove(image);
            _bellImagePool.Enqueue(image);
        }
        
        /// <summary>从对象池获取便签图片</summary>
        private Image GetStickyImageFromPool()
        {
            if (_stickyImagePool.Count > 0)
            {
                var image = _stickyImagePool.Dequeue();
                if (image.Parent is Panel parent) parent.Children.Remove(image);
                return image;
            }
            
            return new Image
            {
                Height = _imageWidth,
                Width = _imageWidth,
                Stretch = Stretch.Uniform,
                Visibility = Visibility.Visible,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
        }
        
        /// <summary>将便签图片返回到对象池</summary>
        private void ReturnStickyImageToPool(Image image)
        {
            image.Visibility = Visibility.Collapsed;
            // Pairs with the hover handlers added in HandleStickyContent, for the same reason as
            // the bell's click handler.
            image.MouseEnter -= HandleStickyImageMouseEnter;
            image.MouseLeave -= HandleStickyImageMouseLeave;
            if (image.Parent is Panel parent) parent.Children.Remove(image);
            _stickyImagePool.Enqueue(image);
        }
        
        /// <summary>从对象池获取编号图片</summary>
        private Image GetCheckNumberImageFromPool()
        {
            if (_checkNumberImagePool.Count > 0)
            {
                var image = _checkNumberImagePool.Dequeue();
                if (image.Parent is Panel parent) parent.Children.Remove(image);
                return image;
            }
            
            return new Image
            {
                Height = _imageWidth,
                Width = _imageWidth,
                Stretch = Stretch.Uniform,
                Visibility = Visibility.Visible,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
        }
        
        /// <summary>将编号图片返回到对象池</summary>
        private void ReturnCheckNumberImageToPool(Image image)
        {
            image.Visibility = Visibility.Collapsed;
            if (image.Parent is Panel parent) parent.Children.Remove(image);
            _checkNumberImagePool.Enqueue(image);
        }
        
        /// <summary>回收所有活动元素</summary>
        private void RecycleAllActiveElements()
        {
            // Each loop returns every element to its pool before the list is cleared; clearing
            // inside the loop would break the enumeration.
            foreach (var border in _activeMainContractBorders)
            {
                ReturnMainContractBorderToPool(border);
            }
            _activeMainContractBorders.Clear();
            
            foreach (var image in _activeBellImages)
            {
                ReturnBellImageToPool(image);
            }
            _activeBellImages.Clear();
            
            foreach (var image in _activeStickyImages)
            {
                ReturnStickyImageToPool(image);
            }
            _activeStickyImages.Clear();

            // Title text blocks are unhooked, collapsed and detached, then dropped with the list,
            // because they are never pooled.
            foreach (var tb in _activeStickyTitleTextBlocks)
            {
                tb.MouseEnter -= HandleStickyImageMouseEnter;
                tb.MouseLeave -= HandleStickyImageMouseLeave;
                tb.Visibility = Visibility.Collapsed;
                if (tb.Parent is Panel parent) parent.Children.Remove(tb);
            }
            _activeStickyTitleTextBlocks.Clear();
            
            foreach (var image in _activeCheckNumberImages)
            {
                ReturnCheckNumberImageToPool(image);
            }
            _activeCheckNumberImages.Clear();
        }
        
        #endregion

        public CellNameExtraIconFunction()
        {
            // All four events lead to the same full redraw in OnNotifyCustomizedEvent.
            NeededEvents = new List<PaintGridEventType>
            {
                PaintGridEventType.LayoutUpdated,
                PaintGridEventType.SecurityGridRefreshed,
                PaintGridEventType.AfterFirstDrawGridContents,
                PaintGridEventType.SecurityListChangedWholesale
            };
            // Both alert events share one handler. The service keeps this instance referenced
            // until RemoveComponent removes the subscriptions.
            AppService.GetService<IWarnManagerService>().ResultTriggered += HandleBellTriggered;
            AppService.GetService<IWarnManagerService>().AlertFlashingTriggered += HandleBellTriggered;
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            // Event types other than these four are ignored.
            switch (type)
            {
                case PaintGridEventType.LayoutUpdated:
                case PaintGridEventType.SecurityGridRefreshed:
                case PaintGridEventType.AfterFirstDrawGridContents:
                case PaintGridEventType.SecurityListChangedWholesale:
                    HandleSecurityNameExtraIcon();
                    break;
            }
        }

        public void HandleBellTriggered(AlertEventArgsDto e)
        {
            // Invoke runs the redraw synchronously on the application's UI thread, which WPF
            // elements require, and the calling thread waits until it finishes.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                HandleSecurityNameExtraIcon();
            });
        }

        /// <summary>
        /// 获取单品铃铛提醒状态
        /// 图标查看：分笔左下角（开启）、预警窗口合约列表（关闭）
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        private ImageType GetWarnImageType(Security sec)
        {
            // Called synchronously once per displayed row on every redraw, with the security
            // converted to its DTO form; the service's answer is returned unchanged.
            var warnData = AppService.GetService<IWarnManagerService>().GetBellStatusSync(false, sec.ToDto());
            return warnData;
        }

        private void AddWarnBellImage(bool enabled, double marginLeft, double marginTop, Security sec)
        {
            var bellImage = GetBellImageFromPool();
            // The flag only chooses between the two static bell drawings. Tag keeps the security
            // so the click handler knows which one was clicked.
            bellImage.Source = enabled ? _bellEnableDrawingImage : _bellDisableDrawingImage;
            bellImage.Tag = sec;
            bellImage.Margin = new Thickness(marginLeft, marginTop, 0, 0);
            bellImage.Visibility = Visibility.Visible;
            // Added on every use of the image; ReturnBellImageToPool removes it before the image
            // can be reused.
            bellImage.PreviewMouseDown += HandleBellImageClick;
            Containers.GetParentGrid().Children.Add(bellImage);
            _activeBellImages.Add(bellImage);
        }

        private void HandleBellImageClick(object sender, MouseButtonEventArgs e)
        {
            // Clicks on an image without a valid security in its Tag do nothing.
            if (sender is Image image && image.Tag is Security sec && !Security.IsNullOrBad(sec))
            {
                var selectedTab = WarnPage.MarketWarning;
                // 优先显示云市场预警
                if (WarnHelper.IsCloudMarket(sec.Market))
                {
                    selectedTab = WarnPage.CloudMarketWarning;
                }

                // 找到最近一条该证券的分析提示
                var analysisResultData = WarnManager.GetWarnResultDataList(WarnType.AnalysisPrompt).Where(r => r.warndata?.security == sec && r.UnReaded == true).OrderByDescending(r => r.Time).FirstOrDefault();
                
                // 有未读分析提示时选中分析提示tab
                var selectedTabSub = WarnTab.WarnResult;
                if (analysisResultData != null)
                {
                    selectedTabSub = WarnTab.AnalysisPrompt;
                }

                // The cloud-market check picks the page, and the unread analysis prompt picks the
                // sub-tab inside it.
                AppService.GetService<IWarnManagerService>().ShowWarnWindow(new OpenWarnWindowArg
                {
                    SelectedPage = selectedTab,
                    SelectedTab = selectedTabSub
                });
            }
        }

        /// <summary>
        /// 预存一些UIElement,限制UI树尺寸，稳定组件在界面的显示
        /// </summary>
        private void HandleSecurityNameExtraIcon()
        {
            // 统一回收所有活动元素
            RecycleAllActiveElements();

            // Recycling runs before these checks, so a hidden grid, an empty list or a missing
            // name header leaves the column with no icons at all.
            if (SecurityGrid == null) return;
            if (Containers.GetParentGrid().IsVisible == false) return;
            if (SecurityGrid.DisplayedSecurities == null) return;
            if (SecurityGrid.DisplayedSecurities.Count == 0) return;
            // 显示区域
            if (DataProvider.HeadersDrawArea.TryGetValue(QuoteFields.security_name, out Rect headerRect) == false) return;
            // 获取有实时行情的cellmodel
            var gettable = DataProvider as IPaintGridDataGettable;
            if (gettable == null) return;

            // Left edge of the rightmost icon slot. Example: header X 100 and width 120 give 204;
            // after a bell the next slot starts at 188.
            double rightLimit = headerRect.X + headerRect.Width - _imageWidth;
            // Top of row 0. Example: HeaderHeight 24, header top 0 and RowHeight 20 put row 0 at
            // 29 and row 2 at 29 + 40 = 69.
            double topMargin = (DataProvider.HeaderHeight + headerRect.Top) + 5;
            int rowNumber = 0;
            double cellNameMargin = headerRect.X + 10;
            // Iterates over a copy, so changes to DisplayedSecurities while icons are being added
            // don't disturb the enumeration.
            var securityList = new List<Security>(SecurityGrid.DisplayedSecurities);

            foreach (var sec in securityList)
            {
                // rowNumber advances before the skip checks, so a row skipped for a bad security
                // or a missing model still takes its height and later rows stay aligned.
                double curTopMargin = topMargin + (DataProvider.RowHeight * rowNumber);
                rowNumber++;
                if (Security.IsNullOrBad(sec)) continue;

                var model = gettable.GetCellModelByField(sec, QuoteFields.security_name);
                if (model == null) continue;

                // Left position of the badge, just past the name text. Example: header X 100 gives
                // 110, and a name 48 wide puts the badge at 158.
                double titleWidth = cellNameMargin + model.SecurityNameRect.Width;

                // left icon
                HandleMainContractRect(model, titleWidth, curTopMargin);

                // right icons
                double curRightLimit = rightLimit;
                bool hasRightIcon = HandleBellImage(sec, curRightLimit, curTopMargin);
                // The bell takes the rightmost slot whenever it is shown, and sticky content or
                // the number marker moves one slot left.
                if (hasRightIcon)
                {
                    curRightLimit -= _imageWidth;
                }

                bool hasStickyContent = HandleStickyContent(sec, curRightLimit, curTopMargin, model.SecurityNameRect.Width);
                // The number marker shares its slot with sticky content and is drawn only when
                // HandleStickyContent reports nothing for this security.
                if (hasStickyContent == false)
                {
                    HandleCheckNumberImage(sec, curRightLimit, curTopMargin);
                }
            }
        }

        private bool HandleMainContractRect(IPaintGridCellModel cellModel, double marginLeft, double marginTop)
        {
            // Only cells whose model sets the flag get a badge; the Get/Return pair keeps reused
            // badges detached until this line adds one.
            if (cellModel.IsShowMainContractBorder == false) return false;
            
            var border = GetMainContractBorderFromPool();
            border.Margin = new Thickness(marginLeft, marginTop, 0, 0);
            border.Visibility = Visibility.Visible;
            Containers.GetParentGrid().Children.Add(border);
            _activeMainContractBorders.Add(border);
            return true;
        }

        /// <summary>
        /// Counts each character in the CJK Unified Ideographs range as a full fontSize and every
        /// other character as 0.6 of it. Example: "AB" plus one ideograph at size 10 gives 6 + 6 +
        /// 10 = 22. Callers only pass non-empty titles.
        /// </summary>
        private double EstimateTextWidth(string text, double fontSize = 10)
        {
            // 简单估算：中文字符约为 fontSize，英文字符约为 fontSize * 0.6
            double w = 0;
            foreach (var ch in text)
            {
                // 判断是否是中文字符
                if (ch >= 0x4E00 && ch <= 0x9FFF)
                    w += fontSize;
                else
                    w += fontSize * 0.6;
            }
            return w;
        }

        private bool HandleStickyContent(Security sec, double marginLeft, double marginTop, double cellWidth)
        {
            // Returns true whenever IsWriteContent holds, even if both title and content are empty
            // and nothing is drawn; that still hides the number marker for the row.
            if (StickyHelper.IsWriteContent(Helpers.GetCurUserName(), sec))
            {
                var contents = StickyHelper.GetSecurityContents(Helpers.GetCurUserName(), sec);
                var stickyModel = new StickyModel()
                {
                    DateTimeStr = contents.DateTime,
                    Title = contents.Title,
                    Content = contents.Content,
                };
                // Written before the branches, so the hover handler always reads the sticky data
                // of the latest redraw.
                _stickyCache[sec] = stickyModel;
                // 如果有便签标题但没有详细设置快速设置标题
                if (!string.IsNullOrEmpty(contents.Title) && string.IsNullOrEmpty(contents.Content))
                {
                    // Title-only note: the text is shifted left by its estimated width so it ends
                    // near the slot. Hit testing is off, so it never opens the popup.
                    double estWidth = EstimateTextWidth(contents.Title);
                    var titleTextBlock = new System.Windows.Controls.TextBlock
                    {
                        Text = contents.Title,
                        FontSize = 10,
                        Foreground = Theme.Brushes[BrushKeys.DataFieldValue],
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(marginLeft - estWidth + _stickyContentMarginOffset, marginTop, 0, 0),
                        Visibility = Visibility.Visible,
                        Tag = sec, // 记录对应的证券
                        IsHitTestVisible = false
                    };
                    Containers.GetParentGrid().Children.Add(titleTextBlock);
                    _activeStickyTitleTextBlocks.Add(titleTextBlock);
                }
                else if (!string.IsNullOrEmpty(contents.Title) && !string.IsNullOrEmpty(contents.Content))
                {
                    double estWidth = EstimateTextWidth(contents.Title);
                    // 如果有便签标题但有详细设置先显示便签标题
                    var titleTextBlockWithContent = new System.Windows.Controls.TextBlock
                    {
                        Text = contents.Title,
                        FontSize = 10,
                        Foreground = Theme.Brushes[BrushKeys.DataFieldValue],
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(marginLeft - estWidth + _stickyContentMarginOffset, marginTop, 0, 0),
                        Visibility = Visibility.Visible,
                        Tag = sec
                    };
                    // Title with content: hit testing stays on, so hovering the title shows the
                    // popup and the hand cursor marks it as active.
                    titleTextBlockWithContent.MouseEnter += HandleStickyImageMouseEnter;
                    titleTextBlockWithContent.MouseLeave += HandleStickyImageMouseLeave;
                    titleTextBlockWithContent.Cursor = System.Windows.Input.Cursors.Hand;
                    Containers.GetParentGrid().Children.Add(titleTextBlockWithContent);
                    _activeStickyTitleTextBlocks.Add(titleTextBlockWithContent);
                }
                else if (!string.IsNullOrEmpty(contents.Content))
                {
                    // 没有便签标题有详细设置显示便签小黑标
                    var stickyImage = GetStickyImageFromPool();
                    stickyImage.Source = _stickyDrawingImage;
                    stickyImage.Tag = sec; // 记录对应的证券
                    stickyImage.Margin = new Thickness(marginLeft, marginTop, 0, 0);
                    stickyImage.Visibility = Visibility.Visible;
                    // 增加事件
                    stickyImage.MouseEnter += HandleStickyImageMouseEnter;
                    stickyImage.MouseLeave += HandleStickyImageMouseLeave;
                    Containers.GetParentGrid().Children.Add(stickyImage);
                    _activeStickyImages.Add(stickyImage);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 鼠标移动到便签区域，显示便签详细内容窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleStickyImageMouseEnter(object sender, MouseEventArgs e)
        {
            // Both sticky images and title text blocks route here, and any other sender is
            // ignored.
            if (!(sender is Image || sender is System.Windows.Controls.TextBlock)) return;

            Security sec = null;
            Thickness margin = default;

            if (sender is Image image)
            {
                sec = image.Tag as Security;
                margin = image.Margin;
            }
            else if (sender is System.Windows.Controls.TextBlock textBlock)
            {
                sec = textBlock.Tag as Security;
                margin = textBlock.Margin;
            }

            if (Security.IsNullOrBad(sec)) return;

            // A security with no cache entry does nothing. While the popup is open the handler
            // returns early, so it is neither moved nor refilled until MouseLeave closes it.
            if (_stickyCache.TryGetValue(sec, out var stickyModel))
            {
                if (_toolTipPopup != null && _toolTipPopup.IsOpen) return;
                // Title-only entries have empty content and never open the popup.
                if (!string.IsNullOrEmpty(stickyModel.Content))
                {
                    if (_toolTipPopup == null)
                    {
                        _toolTipPopup = new DiyToolTipPopup
                        {
                            IsOpen = false,
                            Width = 331,
                            MaxHeight = 112,
                            Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                            StaysOpen = true
                        };
                    }
                    _toolTipPopup.SetPopupValue(stickyModel.DateTimeStr, stickyModel.Title, stickyModel.Content);

                    // The popup is placed against the parent grid, offset by the header's height
                    // and top and by the hovered element's margins.
                    DataProvider.HeadersDrawArea.TryGetValue(QuoteFields.security_name, out Rect headerRect);
                    var top = DataProvider.HeaderHeight + headerRect.Top + margin.Top;
                    var left = margin.Left;
                    _toolTipPopup.PlacementTarget = Containers.GetParentGrid();
                    _toolTipPopup.PlacementRectangle = new Rect(left, top, 0, 0);
                    _toolTipPopup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// 鼠标离开便签区域，隐藏便签详细内容窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleStickyImageMouseLeave(object sender, MouseEventArgs e)
        {
            if (_toolTipPopup != null)
            {
                // Any MouseLeave closes the shared popup, whichever element or instance opened it.
                _toolTipPopup.IsOpen = false;
            }
        }

        private bool HandleCheckNumberImage(Security sec, double marginLeft, double marginTop)
        {
            // 红色数字图标，值范围1到9。
            var number = Weldalio.Sdk.SelfStockManager.instance.get_number_check(sec.ToString());
            // A negative number means no marker and returns false. Otherwise the number is shown
            // one higher: 0 becomes "1", which selects the theme key "DrawingGroup.Marker.1".
            var numberStr = number >= 0 ? (number + 1).ToString() : string.Empty;
            if (string.IsNullOrEmpty(numberStr))
            {
                return false;
            }

            var drawingImage = Theme.DrawingImages["DrawingGroup.Marker." + numberStr];
            var rightImage = GetCheckNumberImageFromPool();
            rightImage.Source = drawingImage;
            rightImage.Tag = sec;
            rightImage.Margin = new Thickness(marginLeft, marginTop, 0, 0);
            rightImage.Visibility = Visibility.Visible;
            // Turning hit testing off lets mouse input pass through the marker to whatever lies
            // beneath it.
            rightImage.IsHitTestVisible = false;
            Containers.GetParentGrid().Children.Add(rightImage);
            _activeCheckNumberImages.Add(rightImage);
            return true;
        }

        private bool HandleBellImage(Security sec, double marginLeft, double marginTop)
        {
            // Returns true only when a bell was added, so the caller moves the next icon one slot
            // left.
            var imageType = GetWarnImageType(sec);
            switch (imageType)
            {
                case ImageType.Enable:
                    {
                        // 每次重绘前已回收全部铃铛，这里不会重复创建告警。
                        AddWarnBellImage(true, marginLeft, marginTop, sec);
                    }
                    break;
                case ImageType.Disable:
                    AddWarnBellImage(true, marginLeft, marginTop, sec);
                    break;
                // Task states use the disabled bell drawing; any other state adds no bell.
                case ImageType.Task:
                    AddWarnBellImage(false, marginLeft, marginTop, sec);
                    break;
                default:
                    return false;
            }

            return true;
        }

        #region RemoveComponent 清理函数

        /// <summary>
        /// Recycling first moves every attached element into its pool. Each pooled element is then
        /// removed from the grid's children before its queue is cleared.
        /// </summary>
        public void RemoveComponent()
        {
            // 清理池中的所有对象
            RecycleAllActiveElements();
            
            // 清理对象池中的剩余对象
            foreach (var border in _mainContractBorderPool)
            {
                Containers.GetParentGrid().Children.Remove(border);
            }
            _mainContractBorderPool.Clear();
            
            foreach (var image in _bellImagePool)
            {
                Containers.GetParentGrid().Children.Remove(image);
            }
            _bellImagePool.Clear();
            
            foreach (var image in _stickyImagePool)
            {
                Containers.GetParentGrid().Children.Remove(image);
            }
            _stickyImagePool.Clear();
            
            foreach (var image in _checkNumberImagePool)
            {
                Containers.GetParentGrid().Children.Remove(image);
            }
            _checkNumberImagePool.Clear();
            
            // Removing the handlers stops warn-service alerts from starting redraws on this
            // instance.
            AppService.GetService<IWarnManagerService>().ResultTriggered -= HandleBellTriggered;
            AppService.GetService<IWarnManagerService>().AlertFlashingTriggered -= HandleBellTriggered;
            _stickyCache.Clear();
        }

        #endregion
    }

    /// <summary>
    /// Snapshot of one security's sticky note, taken during a redraw and used to fill the hover
    /// popup.
    /// </summary>
    internal class StickyModel
    {
        public string DateTimeStr { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
