/*
 * Implements a two-list column picker: items move between an available list (UnselectedItems) and
 * a shown list (SelectedItems) by dragging or by clicking add and remove icons, and the shown list
 * can be reordered, with its first N entries marked as pinned. A drag starts on mouse down over an
 * item, which records it and captures the mouse on MainGrid. Throttled mouse moves find the item
 * under the pointer and put a copy (the placeholder) into the other list. Mouse up removes the
 * original from its source list, so the copy takes its place. Icon clicks play a floating
 * animation on AnimationLayer and move the item directly. After each committed change the
 * available list is re-sorted into the order set by UpdateAllAvailableFields, the titles show the
 * counts, and ConfigurationChanged is raised.
 */
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.CompositeControl.Contorls
{
    public partial class CustomHeaderDragCtl : UserControl
    {
        /// <summary>
        /// Default header texts; UpdateSelectedTitle overwrites both with count-bearing texts, so
        /// these show only until the first update.
        /// </summary>
        public static readonly DependencyProperty UnselectTitleProperty = DependencyProperty.Register("UnselectTitle", typeof(string), typeof(CustomHeaderDragCtl), new PropertyMetadata("未展示"));

        public static readonly DependencyProperty SelectTitleProperty = DependencyProperty.Register("SelectTitle", typeof(string), typeof(CustomHeaderDragCtl), new PropertyMetadata("正在展示"));

        /// <summary>
        /// Static, so both cursors are looked up once and shared by all instances; the grab cursor
        /// shows while dragging and the hand cursor is restored on drop.
        /// </summary>
        private static readonly Cursor _handCursor = Weldalio.Resource.Cursors.CursorManager.Hand;
        private static readonly Cursor _handgrabCursor = Weldalio.Resource.Cursors.CursorManager.HandGrab;

        /// <summary>
        /// Minimum gap between handled mouse-move events during a drag, about 60 per second: for
        /// moves at 0, 10 and 20 ms only those at 0 and 20 are processed.
        /// </summary>
        private const int UPDATE_INTERVAL_MS = 16;

        /// <summary>
        /// _selectedItem is the original being dragged and stays in its source list until drop;
        /// _hiddenItem is the copy placed in the other list; _needRemoveItem is non-null only while
        /// a drop should complete a cross-list move; _isSelectedHiddenItem is true when the drag
        /// started in UnselectedItems.
        /// </summary>
        private DragItemModel _selectedItem;
        private DragItemModel _hiddenItem;
        private DragItemModel _needRemoveItem;
        private bool _isSelectedHiddenItem;
        /// <summary>
        /// Pointer position in MainGrid coordinates from the last handled move, used only to place
        /// the drag popup.
        /// </summary>
        private Point _cachedMousePosition;
        /// <summary>
        /// Cached sizes of the two scroll viewers for drag hit testing; refreshed on Loaded and on
        /// the first drag move after OnRenderSizeChanged sets _needUpdateCachedSizes.
        /// </summary>
        private Size _unselectScrollViewSize;
        private Size _selectScrollViewSize;
        /// <summary>
        /// Assumed row height in pixels, used to estimate the hovered row, compute animation
        /// targets, offset the falling rows and place the pinned marker.
        /// </summary>
        private int _elementHeight = 30;
        /// <summary>
        /// Number of leading SelectedItems entries treated as pinned; defaults to 3 and is replaced
        /// by UpdateDisplayItem.
        /// </summary>
        private int _pinnedCount = 3;
        /// <summary>
        /// Extra per-row spacing, added to _elementHeight only when computing where a removed
        /// item's animation lands.
        /// </summary>
        private double _marginOffset = 2.8;
        /// <summary>
        /// MinValue lets the first move event pass the throttle.
        /// </summary>
        private DateTime _lastUpdateTime = DateTime.MinValue;
        private bool _needUpdateCachedSizes = true;

        /// <summary>
        /// 未展示区域最少保留数量
        /// </summary>
        public int UnselectMinItemsCount { get; set; }

        /// <summary>
        /// 展示区域最少保留数量
        /// </summary>
        public int SelectMinItemsCount { get; set; }

        public string UnselectTitle
        {
            get { return (string)GetValue(UnselectTitleProperty); }
            set { SetValue(UnselectTitleProperty, value); }
        }

        public string SelectTitle
        {
            get { return (string)GetValue(SelectTitleProperty); }
            set { SetValue(SelectTitleProperty, value); }
        }

        /// <summary>
        /// 配置变化事件
        /// </summary>
        public event Action ConfigurationChanged;

        /// <summary>
        /// The views bind to these collections through DataContext = this; UpdateSelectedFields
        /// clears and refills them rather than replacing them, so the bound instances stay the
        /// same.
        /// </summary>
        public ObservableCollection<DragItemModel> UnselectedItems { get; set; } = new ObservableCollection<DragItemModel>();

        public ObservableCollection<DragItemModel> SelectedItems { get; set; } = new ObservableCollection<DragItemModel>();

        /// <summary>
        /// Master field order; AdjustUnselectedFieldOrder matches against it by ID. Starts empty
        /// and is set by reference in UpdateAllAvailableFields.
        /// </summary>
        private List<DragItemModel> _allAvailableFields { get; set; } = new List<DragItemModel>();

        public CustomHeaderDragCtl()
        {
            InitializeComponent();
            DataContext = this; // ✅ 只需要这一句，不需要 binding
            InitScrollViewerStyle();
            // Cached sizes and the pinned marker need laid-out containers, so they are computed on
            // Loaded, not in the constructor.
            Loaded += CustomHeaderDragCtl_Loaded;
        }

        /// <summary>
        ///  初始化加载页面完成
        /// </summary>
        private void CustomHeaderDragCtl_Loaded(object sender, RoutedEventArgs e)
        {
            // 更新常驻列标记位置
            UpdatePinnedContainerPosition();

            // 初始化缓存的尺寸
            UpdateCachedSizes();
        }

        /// <summary>
        /// 初始化ScrollViewer样式
        /// </summary>
        private void InitScrollViewerStyle()
        {
            // Makes the application-level DiyScrollViewer style the implicit ScrollViewer style
            // inside this control; Resources.Add throws if a ScrollViewer key is already in this
            // control's resources.
            var itemsScrollViewerStyle = Application.Current.Resources["DiyScrollViewer"] as Style;
            Resources.Add(typeof(ScrollViewer), itemsScrollViewerStyle);
        }

        /// <summary>
        /// 按_allAvailableFields序列调整UnselectedFields的顺序
        /// </summary>
        private void AdjustUnselectedFieldOrder()
        {
            // 按_allAvailableFields的原始序列重新排序，只包含当前在UnselectedItems中的字段
            var sortedUnselectedFields = _allAvailableFields
                .Select(field => UnselectedItems.FirstOrDefault(o => o.ID == field.ID))
                .Where(dragItem => dragItem != null)
                .ToList();

            // 先清空UnselectedFields再重新插入顺序正确的数据
            UnselectedItems.Clear();
            // The result follows the master order: with master A,B,C,D and UnselectedItems D,B it
            // becomes B,D. An unselected item whose ID is absent from _allAvailableFields is
            // dropped, so with the master list still empty this clears the list. Refilling in
            // place keeps the bound collection.
            foreach (var dragItem in sortedUnselectedFields)
            {
                UnselectedItems.Add(dragItem);
            }
        }

        /// <summary>
        /// 未展示列表项按下（开始拖拽）
        /// </summary>
        private void UnselectItemBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both lists share one start handler; the border's DataContext identifies the item
            // whichever list it belongs to.
            ItemBorder_MouseDown(sender);
        }

        /// <summary>
        /// 已展示列表项按下（开始拖拽）
        /// </summary>
        private void SelectItemBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ItemBorder_MouseDown(sender);
        }

        /// <summary>
        /// Starts a drag: marks the item selected, fills the popup text and optional extra badge,
        /// and captures the mouse on MainGrid so move and up events keep arriving after the pointer
        /// leaves the lists. The popup is opened only by the first handled move, which is how
        /// MainGrid_MouseUp tells a click from a drag.
        /// </summary>
        private void ItemBorder_MouseDown(object sender)
        {
            if (sender is Border border)
            {
                var dragItemModel = border.DataContext as DragItemModel;
                if (dragItemModel != null)
                {
                    dragItemModel.IsSelected = true;
                    _selectedItem = dragItemModel;
                    DraggedItemTb.Text = dragItemModel.DisplayName;
                    if (!string.IsNullOrEmpty(dragItemModel.ExtraText))
                    {
                        DraggedItemExtraBd.Visibility = Visibility.Visible;
                        DraggedItemExtraTb.Text = dragItemModel.ExtraText;
                    }
                    else
                    {
                        DraggedItemExtraBd.Visibility = Visibility.Collapsed;
                    }
                    MainGrid.CaptureMouse();
                }
            }
        }

        /// <summary>
        ///  移动中的优化版本
        /// </summary>
        private void MainGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs only while the left button is held and a drag has started.
            if (e.LeftButton == MouseButtonState.Pressed && _selectedItem != null)
            {
                // 限流：避免过度更新UI
                var currentTime = DateTime.Now;
                if ((currentTime - _lastUpdateTime).TotalMilliseconds < UPDATE_INTERVAL_MS)
                    return;

                _lastUpdateTime = currentTime;

                if (!DraggedItemPopup.IsOpen)
                {
                    DraggedItemPopup.IsOpen = true;
                }
                Cursor = _handgrabCursor;
                _cachedMousePosition = Mouse.GetPosition(MainGrid);
                DraggedItemPopup.PlacementRectangle = new Rect(_cachedMousePosition.X - 98, _cachedMousePosition.Y - 10, 0, 0);
                // Hit testing and list updates run before the marker refresh so the pinned divider
                // reflects any reorder made in this step.
                DealMoveItemOptimized();
                UpdatePinnedContainerPosition();
            }
        }

        /// <summary>
        ///  鼠标抬起
        /// </summary>
        private void MainGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A closed popup means no move was handled since mouse down, so this is a click: only
            // capture and the selection flag are cleared and nothing is reported.
            if (!DraggedItemPopup.IsOpen)
            {
                MainGrid.ReleaseMouseCapture();
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }
                _selectedItem = null;
            }
            else
            {
                Cursor = _handCursor;
                DraggedItemPopup.IsOpen = false;
                MainGrid.ReleaseMouseCapture();
                MainGrid.Focus();
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }

                // A cross-list move is committed here: the original leaves its source list and the
                // copy (same ID, display text and extra text) stays in the target list as the
                // moved entry. The minimum count is checked again because the list may have
                // changed since the copy was created.
                if (_needRemoveItem != null)
                {
                    if (_isSelectedHiddenItem)
                    {
                        if (UnselectedItems.Count <= UnselectMinItemsCount)
                        {
                            MessageTipWindowShow.GlobalTipShow($"至少保留{UnselectMinItemsCount}个数据项！", "GeometryGroup.Warning", null, 3);
                        }
                        else
                        {
                            UnselectedItems.Remove(_selectedItem);
                        }
                    }
                    else
                    {
                        if (SelectedItems.Count <= SelectMinItemsCount)
                        {
                            MessageTipWindowShow.GlobalTipShow($"至少保留{SelectMinItemsCount}个数据项！", "GeometryGroup.Warning", null, 3);
                        }
                        else
                        {
                            SelectedItems.Remove(_selectedItem);
                        }
                    }
                    // The copy was created with IsSelected true; clearing it here makes it an
                    // ordinary row.
                    _hiddenItem.IsSelected = false;
                }
                _needRemoveItem = null;
                _selectedItem = null;
                _hiddenItem = null;

                // Runs after every completed drag, including in-list reorders, so the available
                // list returns to master order and ConfigurationChanged is raised even if nothing
                // moved.
                AdjustUnselectedFieldOrder();
                UpdateSelectedTitle();
                NotifyConfigurationChanged();
            }
        }

        /// <summary>
        /// 点加号图标
        /// </summary>
        private void AddIconHover_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The name check limits this to the add icon's grid; marking the preview event handled
            // in all cases stops the bubbling MouseDown from reaching the item border and starting
            // a drag.
            if (sender is Grid grid && grid.Name == "AddIconGrid")
            {
                var itemModel = grid.DataContext as DragItemModel;
                if (itemModel != null)
                {
                    // The callback performs the actual move; AnimateMove invokes it right after
                    // starting the animation, not when the animation ends.
                    AnimateMove(grid, SelectedItemControl, itemModel, true, () =>
                    {
                        HandleAddIcon(itemModel, e);
                    });
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves one item from available to shown. The minimum guards the list losing the item:
        /// with UnselectMinItemsCount 2 and two available items the click only shows a warning.
        /// </summary>
        private void HandleAddIcon(DragItemModel dragItemModel, MouseButtonEventArgs e)
        {
            if (UnselectedItems.Count <= UnselectMinItemsCount)
            {
                MessageTipWindowShow.GlobalTipShow($"至少保留{UnselectMinItemsCount}个数据项！", "GeometryGroup.Warning", null, 3);
                e.Handled = true;
                return;
            }
            if (dragItemModel != null)
            {
                UnselectedItems.Remove(dragItemModel); // 从未展示字段中移除
                if (!SelectedItems.Contains(dragItemModel))
                {
                    // New items go right after the pinned block: with _pinnedCount 3 and five
                    // shown items the item lands at index 3; with three or fewer shown items it is
                    // appended.
                    int insertIndex = _pinnedCount;
                    // 如果固定列数小于已展示数量，插入到固定列之后
                    if (insertIndex < SelectedItems.Count)
                    {
                        SelectedItems.Insert(insertIndex, dragItemModel);
                    }
                    else
                    {
                        // 否则添加到末尾
                        SelectedItems.Add(dragItemModel);
                    }
                }
            }
            UpdateSelectedTitle();
            // Forces a synchronous layout pass so a container for the inserted item exists before
            // the animation code that runs next looks containers up.
            SelectScrollView.UpdateLayout();
            e.Handled = true;
            NotifyConfigurationChanged();
        }

        /// <summary>
        /// 点减号图标
        /// </summary>
        private void RemoveIcon_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern as the add icon: restricted to the remove grid, and the animation flies
            // toward the available list before HandleRemoveIcon runs.
            if (sender is Grid grid && grid.Name == "RemoveIconGrid")
            {
                var itemModel = grid.DataContext as DragItemModel;
                if (itemModel != null)
                {
                    AnimateMove(grid, UnselectItemsControl, itemModel, false, () =>
                    {
                        HandleRemoveIcon(itemModel, e);
                    });
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// 点减号处理
        /// </summary>
        /// <param name="dragItemModel"></param>
        /// <param name="e"></param>
        private void HandleRemoveIcon(DragItemModel dragItemModel, MouseButtonEventArgs e)
        {
            // The minimum here guards the shown list, the one losing the item.
            if (SelectedItems.Count <= SelectMinItemsCount)
            {
                MessageTipWindowShow.GlobalTipShow($"至少保留{SelectMinItemsCount}个数据项！", "GeometryGroup.Warning", null, 3);
                e.Handled = true;
                return;
            }
            if (dragItemModel != null)
            {
                // The item's position in UnselectedItems does not matter, because
                // AdjustUnselectedFieldOrder re-sorts right after.
                if (!UnselectedItems.Contains(dragItemModel))
                {
                    UnselectedItems.Add(dragItemModel);
                }
                SelectedItems.Remove(dragItemModel); // 从已展示字段中移除
            }
            AdjustUnselectedFieldOrder();
            // Removing a shown row shifts later rows up, so the pinned marker is recomputed.
            UpdatePinnedContainerPosition();
            UpdateSelectedTitle();
            NotifyConfigurationChanged();
            e.Handled = true;
        }

        /// <summary>
        /// 点置顶图标
        /// </summary>
        private void MoveToTopIcon_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                var itemModel = border.DataContext as DragItemModel;
                if (itemModel != null)
                {
                    // Remove and then Insert at 0 makes the item the first column and shifts the
                    // pinned range down by one. This path then raises ConfigurationChanged.
                    SelectedItems.Remove(itemModel);
                    SelectedItems.Insert(0, itemModel);
                    UpdatePinnedContainerPosition();
                    NotifyConfigurationChanged();
                }

            }
            e.Handled = true;
        }

        /// <summary>
        /// 修改已展示，未展示标题
        /// </summary>
        private void UpdateSelectedTitle()
        {
            // With 4 available and 6 shown items these become 可添加(4) and 正在展示(6).
            UnselectTitle = $"可添加({UnselectedItems.Count})";
            SelectTitle = $"正在展示({SelectedItems.Count})";
        }

        /// <summary>
        /// 优化后的移动处理方法
        /// </summary>
        private void DealMoveItemOptimized()
        {
            // 只在需要时更新缓存的尺寸
            if (_needUpdateCachedSizes)
            {
                // Sizes are re-read lazily on the first move after a render-size change rather
                // than on every move.
                UpdateCachedSizes();
            }

            // The pointer is measured against each scroll viewer so each can be checked against
            // its own cached size.
            Point currentPointUnselect = Mouse.GetPosition(UnselectScrollView);
            Point currentPointSelect = Mouse.GetPosition(SelectScrollView);

            // 检查鼠标是否在有效区域内
            bool isUnselectValid = IsPointInBounds(currentPointUnselect, _unselectScrollViewSize);
            bool isSelectValid = IsPointInBounds(currentPointSelect, _selectScrollViewSize);

            // Outside both lists nothing changes, so a copy already placed stays and a drop there
            // still completes the move.
            if (!isUnselectValid && !isSelectValid)
                return;

            DragItemModel mouseOverItem = null;
            bool isMouseOverUnselect = false;

            // 优化后的虚拟化滚动感应
            if (isUnselectValid)
            {
                // If a point fell inside both areas the available list would win, since it is
                // tested first.
                mouseOverItem = GetMouseOverItemOptimized(currentPointUnselect, true);
                isMouseOverUnselect = true;
            }
            else if (isSelectValid)
            {
                mouseOverItem = GetMouseOverItemOptimized(currentPointSelect, false);
                isMouseOverUnselect = false;
            }

            ProcessDragOperation(mouseOverItem, isMouseOverUnselect);
        }

        /// <summary>
        /// 检查点是否在边界内
        /// </summary>
        private bool IsPointInBounds(Point point, Size bounds)
        {
            // Edges are inclusive: a point at exactly (Width, Height) counts as inside.
            return point.X >= 0 && point.X <= bounds.Width &&
                   point.Y >= 0 && point.Y <= bounds.Height;
        }

        /// <summary>
        /// 优化后的获取鼠标下方项的方法
        /// </summary>
        private DragItemModel GetMouseOverItemOptimized(Point point, bool isUnselectArea)
        {
            // Returns null only for an empty list; otherwise an item is always returned, so null
            // to callers means an empty list, not empty space.
            var items = isUnselectArea ? UnselectedItems : SelectedItems;
            if (items.Count == 0) return null;

            double scrollOffset = isUnselectArea ? UnselectScrollView.VerticalOffset : SelectScrollView.VerticalOffset;
            var itemsControl = isUnselectArea ? UnselectItemsControl : SelectedItemControl;
            var scrollView = isUnselectArea ? UnselectScrollView : SelectScrollView;
            // 按实际容器位置查找鼠标下方的项（包含边距和常驻列间隔）
            for (int i = 0; i < items.Count; i++)
            {
                // Realized containers are checked in order and the first whose bottom edge,
                // converted to scroll-viewer coordinates, is at or below the pointer wins, which
                // accounts for margins and the pinned gap; unrealized containers are skipped.
                var container = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container == null) continue;
                double bottom = container.TranslatePoint(new Point(0, container.ActualHeight), scrollView).Y;
                if (point.Y <= bottom) return items[i];
            }

            // Fallback when the pointer is below every realized container: estimate from fixed row
            // height. Example: Y 100, offset 50, height 30 gives 150 / 30 = 5, then clamped to
            // Count - 1.
            double adjustedY = point.Y + scrollOffset;

            // 计算大概的索引位置
            int estimatedIndex = Math.Max(0, (int)(adjustedY / _elementHeight));
            estimatedIndex = Math.Min(estimatedIndex, items.Count - 1);

            // 直接返回估算的项，简化逻辑
            return items[estimatedIndex];
        }

        /// <summary>
        /// 处理拖拽操作的核心逻辑
        /// </summary>
        private void ProcessDragOperation(DragItemModel targetItem, bool isTargetInUnselect)
        {
            // Direction is decided by where the original still sits, since it stays in its source
            // list until the drop.
            if (_selectedItem == null) return;

            if (UnselectedItems.Contains(_selectedItem))
            {
                ProcessFromUnselectToTarget(targetItem, isTargetInUnselect);
            }
            else
            {
                ProcessFromSelectToTarget(targetItem, isTargetInUnselect);
            }
        }

        /// <summary>
        /// 处理从未展示区域拖拽到目标区域
        /// </summary>
        private void ProcessFromUnselectToTarget(DragItemModel targetItem, bool isTargetInUnselect)
        {
            // Tells MainGrid_MouseUp which list and minimum to check on drop.
            _isSelectedHiddenItem = true;
            // Since GetMouseOverItemOptimized returns null only for an empty list, this branch
            // means the pointer is over an empty shown list; the copy is appended there.
            if (!isTargetInUnselect && targetItem == null)
            {
                // 移动到已展示区域的空余空间
                if (UnselectedItems.Count > UnselectMinItemsCount)
                {
                    CreateOrUpdateHiddenItem(false);
                    _needRemoveItem = _selectedItem;
                }
            }
            else if (isTargetInUnselect)
            {
                // 在未展示区域内移动，直接移除占位符
                RemoveHiddenItemIfExists(false);
                // Pointer back over the available list: the false argument makes
                // RemoveHiddenItemIfExists take the copy out of SelectedItems, and clearing
                // _needRemoveItem turns the drop into a plain re-sort.
                _needRemoveItem = null;
            }
            else
            {
                // 移动到已展示区域的具体项上
                if (UnselectedItems.Count > UnselectMinItemsCount)
                {
                    // An existing copy in SelectedItems is moved to the hovered index, so it
                    // follows the pointer row by row; an index of -1 from IndexOf is clamped to 0.
                    int targetIndex = SelectedItems.IndexOf(targetItem);
                    CreateOrUpdateHiddenItemAtIndex(false, targetIndex);
                    _needRemoveItem = _selectedItem;
                }
            }
        }

        /// <summary>
        /// 处理从已展示区域拖拽到目标区域
        /// </summary>
        private void ProcessFromSelectToTarget(DragItemModel targetItem, bool isTargetInUnselect)
        {
            _isSelectedHiddenItem = false;
            if (isTargetInUnselect && targetItem == null)
            {
                // 移动到未展示区域的空余空间
                if (SelectedItems.Count > SelectMinItemsCount)
                {
                    // The copy goes to the end of UnselectedItems whatever row is hovered, because
                    // the available list is re-sorted into master order on drop.
                    CreateOrUpdateHiddenItem(true);
                    _needRemoveItem = _selectedItem;
                }
            }
            else if (!isTargetInUnselect)
            {
                // 在已展示区域内移动，使用 Move 优化
                int sourceIndex = SelectedItems.IndexOf(_selectedItem);
                int targetIndex = SelectedItems.IndexOf(targetItem);
                // Reordering inside the shown list moves the original directly with no copy;
                // hovering its own row does nothing. Any copy left in UnselectedItems from an
                // earlier step is then removed.
                if (sourceIndex >= 0 && targetIndex >= 0 && sourceIndex != targetIndex)
                {
                    SelectedItems.Move(sourceIndex, targetIndex);
                }
                RemoveHiddenItemIfExists(true);
                _needRemoveItem = null;
            }
            else
            {
                // 从已展示区域移动到未展示区域的具体项上
                if (SelectedItems.Count > SelectMinItemsCount)
                {
                    CreateOrUpdateHiddenItem(true);
                    _needRemoveItem = _selectedItem;
                }
            }
        }

        /// <summary>
        /// 创建或更新占位符项
        /// </summary>
        private void CreateOrUpdateHiddenItem(bool addToUnselected)
        {
            // A copy is created and appended only when the target list does not already hold the
            // current one; otherwise nothing changes.
            var targetCollection = addToUnselected ? UnselectedItems : SelectedItems;

            if (_hiddenItem == null || !targetCollection.Contains(_hiddenItem))
            {
                _hiddenItem = CreateHiddenItemModel(_selectedItem);
                targetCollection.Add(_hiddenItem);
            }
        }

        /// <summary>
        /// 在指定索引创建或更新占位符项
        /// </summary>
        private void CreateOrUpdateHiddenItemAtIndex(bool addToUnselected, int index)
        {
            // Insert and move clamp differently: insert allows Count (append), Move allows at most
            // Count - 1 because the copy is already counted. Example: index 7 in a list of 5
            // inserts at 5 or moves to 4.
            var targetCollection = addToUnselected ? UnselectedItems : SelectedItems;

            if (_hiddenItem == null || !targetCollection.Contains(_hiddenItem))
            {
                _hiddenItem = CreateHiddenItemModel(_selectedItem);
                targetCollection.Insert(Math.Max(0, Math.Min(index, targetCollection.Count)), _hiddenItem);
            }
            else
            {
                // 如果已存在，移动到新位置
                int currentIndex = targetCollection.IndexOf(_hiddenItem);
                int newIndex = Math.Max(0, Math.Min(index, targetCollection.Count - 1));
                if (currentIndex != newIndex)
                {
                    targetCollection.Move(currentIndex, newIndex);
                }
            }
        }

        /// <summary>
        /// 移除占位符项（如果存在）
        /// </summary>
        private void RemoveHiddenItemIfExists(bool fromUnselected)
        {
            var targetCollection = fromUnselected ? UnselectedItems : SelectedItems;
            // The removal is skipped when the list, copy included, is at or below its minimum
            // count.
            int minCount = fromUnselected ? UnselectMinItemsCount : SelectMinItemsCount;

            if (_hiddenItem != null && targetCollection.Contains(_hiddenItem) && targetCollection.Count > minCount)
            {
                targetCollection.Remove(_hiddenItem);
            }
        }

        /// <summary>
        /// 创建占位符项模型
        /// </summary>
        private DragItemModel CreateHiddenItemModel(DragItemModel source)
        {
            // The copy shares the source's ID, so AdjustUnselectedFieldOrder places it by ID and
            // GetSelectedFields reports it; it starts selected, and MainGrid_MouseUp clears that
            // on drop.
            return new DragItemModel
            {
                IsSelected = true,
                DisplayName = source.DisplayName,
                ExtraText = source.ExtraText,
                ID = source.ID
            };
        }

        /// <summary>
        /// 更新缓存的尺寸信息
        /// </summary>
        private void UpdateCachedSizes()
        {
            _unselectScrollViewSize = new Size(UnselectScrollView.ActualWidth, UnselectScrollView.ActualHeight);
            _selectScrollViewSize = new Size(SelectScrollView.ActualWidth, SelectScrollView.ActualHeight);
            // Clears the flag set by OnRenderSizeChanged until the next size change.
            _needUpdateCachedSizes = false;
        }

        /// <summary>
        /// 创建悬浮动画元素所需的组件
        /// </summary>
        /// <param name="itemText"></param>
        /// <param name="extraText"></param>
        /// <returns></returns>
        private Border CreateDraggedItemComponent(string itemText, string extraText = null)
        {
            // Builds the floating element for icon animations in code; SetResourceReference makes
            // brushes and font size follow resource changes, and the extra badge reuses
            // DraggedItemExtraBd's background brush.
            var outerBorder = new Border
            {
                Height = 26,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(2),
                Width = 193,
                Margin = new Thickness(2, 0, 0, 0)
            };
            outerBorder.SetResourceReference(Border.BorderBrushProperty, "Brush.L2");
            outerBorder.SetResourceReference(Border.BackgroundProperty, "Brush.F4");

            var dockPanel = new DockPanel { LastChildFill = false };

            var textBlock = new TextBlock
            {
                Text = itemText,
                Margin = new Thickness(20, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            textBlock.SetResourceReference(TextBlock.FontSizeProperty, "FontSize.Normal");
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, "Brush.C1");
            dockPanel.Children.Add(textBlock);

            if (!string.IsNullOrEmpty(extraText))
            {
                var extraBorder = new Border
                {
                    Margin = new Thickness(2, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    CornerRadius = new CornerRadius(2),
                };
                extraBorder.Background = DraggedItemExtraBd.Background;

                var extraTextBlock = new TextBlock
                {
                    Text = extraText,
                    FontSize = 9,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(3, 2, 0, 1)
                };
                extraTextBlock.SetResourceReference(TextBlock.ForegroundProperty, "Brush.Blue6");

                extraBorder.Child = extraTextBlock;
                dockPanel.Children.Add(extraBorder);
            }

            outerBorder.Child = dockPanel;

            return outerBorder;
        }

        /// <summary>
        /// 动画效果
        /// </summary>
        private void AnimateMove(FrameworkElement element, ItemsControl itemControl, DragItemModel dragItemModel, bool isAdd, Action onCompleted)
        {
            try
            {
                // With a single shown item the move runs at once without animation.
                if (SelectedItems.Count == 1)
                {
                    onCompleted?.Invoke();
                    return;
                }

                // 1. 准备动画数据
                var animationData = PrepareAnimationData(element, isAdd);

                // 2. 创建和配置动画元素
                var floatingElement = CreateFloatingElement(dragItemModel, animationData.Start);

                // 3. 创建动画
                var storyboard = CreateAnimationStoryboard(floatingElement, animationData);

                // 4. 执行动画
                ExecuteAnimation(storyboard, floatingElement, onCompleted, isAdd, itemControl);
            }
            catch (Exception ex)
            {
                // If any step throws, the move still happens through the callback, so a failing
                // animation does not stop the list change.
                Util.APMLogger.AddQuoteExceptionAndLocal(ex, "AnimateMove failed", "");
                onCompleted?.Invoke(); // 确保回调总是被调用
            }
        }

        private AnimationData PrepareAnimationData(FrameworkElement element, bool isAdd)
        {
            // Both points go through screen coordinates because the clicked icon and the target
            // list sit in different parts of the tree; converting them into AnimationLayer
            // coordinates makes them usable as Canvas.Left/Top.
            var startPoint = element.PointToScreen(new Point(0, 0));
            var targetContainer = isAdd ? SelectScrollView : UnselectScrollView;
            var targetPoint = CalculateTargetPoint(targetContainer, isAdd);

            return new AnimationData
            {
                Start = AnimationLayer.PointFromScreen(startPoint),
                End = AnimationLayer.PointFromScreen(targetPoint),
                TargetContainer = targetContainer
            };
        }

        private Point CalculateTargetPoint(FrameworkElement targetContainer, bool isAdd)
        {
            if (isAdd)
            {
                // Adds fly toward the row just below the pinned block in the shown list; removes
                // fly toward the end of the available list.
                var totalHeight = CalculateTargetHeight();
                return targetContainer.PointToScreen(new Point(0, totalHeight));
            }
            else
            {
                var unpinnedCount = UnselectedItems.Count;
                // Example: 5 available items give 5 × 32.8 = 164; if that exceeds the viewer
                // height the landing point becomes one row above its bottom.
                double totalHeight = unpinnedCount * (_elementHeight + _marginOffset);
                if (totalHeight > targetContainer.ActualHeight)
                    totalHeight = targetContainer.ActualHeight - _elementHeight;

                return targetContainer.PointToScreen(new Point(0, totalHeight));
            }
        }

        private double CalculateTargetHeight()
        {
            // Example with 30 px rows and 3 pinned: 126, i.e. 90 plus a fixed 36. With 2 shown
            // items and 3 pinned it is 60; with 0 pinned it is 0. The scroll offset is then
            // subtracted and the result floors at 0.
            double totalHeight = _elementHeight * _pinnedCount + 36;

            if (SelectedItems.Count < _pinnedCount)
            {
                totalHeight = _elementHeight * SelectedItems.Count;
            }
            else if (_pinnedCount == 0)
            {
                totalHeight = 0;
            }

            totalHeight -= SelectScrollView.VerticalOffset;
            return Math.Max(0, totalHeight);
        }

        private FrameworkElement CreateFloatingElement(DragItemModel dragItemModel, Point startPosition)
        {
            var floatingElement = CreateDraggedItemComponent(dragItemModel.DisplayName, dragItemModel.ExtraText);
            // A centered origin makes the scale pulse grow around the middle; this ScaleTransform
            // instance is what the scale animations target.
            floatingElement.RenderTransformOrigin = new Point(0.5, 0.5);
            floatingElement.RenderTransform = new ScaleTransform(1, 1);

            Canvas.SetLeft(floatingElement, startPosition.X);
            Canvas.SetTop(floatingElement, startPosition.Y);
            // The element is removed again when the storyboard completes.
            AnimationLayer.Children.Add(floatingElement);

            return floatingElement;
        }

        private Storyboard CreateAnimationStoryboard(FrameworkElement floatingElement, AnimationData animationData)
        {
            // Motion and fade take 500 ms; the scale animations auto-reverse and so run 1000 ms,
            // which makes the storyboard and its cleanup finish after about one second.
            var duration = TimeSpan.FromMilliseconds(500);
            var storyboard = new Storyboard();

            // 添加位移动画
            AddTranslationAnimations(storyboard, floatingElement, animationData, duration);

            // 添加透明度和缩放动画
            AddVisualEffectAnimations(storyboard, floatingElement, duration);

            return storyboard;
        }

        private void AddTranslationAnimations(Storyboard storyboard, FrameworkElement element,
            AnimationData animationData, TimeSpan duration)
        {
            // One easing instance drives both axes so X and Y progress in step.
            var easing = new CubicEase { EasingMode = EasingMode.EaseOut };

            var moveXAnimation = new DoubleAnimation(animationData.Start.X, animationData.End.X, duration)
            {
                EasingFunction = easing
            };

            var moveYAnimation = new DoubleAnimation(animationData.Start.Y, animationData.End.Y, duration)
            {
                EasingFunction = easing
            };

            Storyboard.SetTarget(moveXAnimation, element);
            Storyboard.SetTarget(moveYAnimation, element);
            Storyboard.SetTargetProperty(moveXAnimation, new PropertyPath("(Canvas.Left)"));
            Storyboard.SetTargetProperty(moveYAnimation, new PropertyPath("(Canvas.Top)"));

            storyboard.Children.Add(moveXAnimation);
            storyboard.Children.Add(moveYAnimation);
        }

        private void AddVisualEffectAnimations(Storyboard storyboard, FrameworkElement element, TimeSpan duration)
        {
            // 透明度动画
            var fadeAnimation = new DoubleAnimation(0.5, 1, duration);
            // Fades from half to full opacity during the flight.
            Storyboard.SetTarget(fadeAnimation, element);
            Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeAnimation);

            // 缩放动画
            var scaleEasing = new SineEase { EasingMode = EasingMode.EaseOut };

            // Grows to 120% and, through AutoReverse, back to 100%.
            var scaleXAnimation = new DoubleAnimation(1, 1.2, duration)
            {
                AutoReverse = true,
                EasingFunction = scaleEasing
            };

            var scaleYAnimation = new DoubleAnimation(1, 1.2, duration)
            {
                AutoReverse = true,
                EasingFunction = scaleEasing
            };

            // These target the transform object, not the element, because ScaleX and ScaleY belong
            // to ScaleTransform.
            Storyboard.SetTarget(scaleXAnimation, element.RenderTransform);
            Storyboard.SetTarget(scaleYAnimation, element.RenderTransform);
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("ScaleX"));
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("ScaleY"));

            storyboard.Children.Add(scaleXAnimation);
            storyboard.Children.Add(scaleYAnimation);
        }

        private void ExecuteAnimation(Storyboard storyboard, FrameworkElement floatingElement,
            Action onCompleted, bool isAdd, ItemsControl itemControl)
        {
            // Cleanup only removes the temporary element; the list change does not wait for it.
            storyboard.Completed += (s, e) =>
            {
                try
                {
                    AnimationLayer.Children.Remove(floatingElement);
                    floatingElement.RenderTransform = null;
                }
                catch (Exception ex)
                {
                    Util.APMLogger.AddQuoteExceptionAndLocal(ex, "Animation cleanup failed", "");
                }
            };

            storyboard.Begin();
            // The callback runs right after Begin, so the lists already show the new state while
            // the floating element is still flying.
            onCompleted?.Invoke();

            if (isAdd)
            {
                // Only adds get the falling-rows effect, played on the shown list after the new
                // item is inserted.
                AnimateTetrisEffect(itemControl);
            }
        }
        /// <summary>
        /// 俄罗斯方块下落动画效果
        /// </summary>
        /// <param name="targetList"></param>
        private void AnimateTetrisEffect(ItemsControl targetList)
        {
            // Rows after index _pinnedCount are animated; when the add inserted at _pinnedCount,
            // with 3 pinned the rows from index 4 on drop in from 30 px above.
            int pinnedCount = _pinnedCount;
            if (pinnedCount < 0)
                return;

            // 先收集所有需要动画的元素，避免在动画过程中索引变化
            var animatingElements = new List<FrameworkElement>();
            int completedCount = 0;
            int totalAnimations = 0;

            // Forces layout so the just-inserted item's container exists before lookup.
            targetList.UpdateLayout();

            // 收集需要动画的元素
            for (int i = pinnedCount + 1; i < targetList.Items.Count; i++)
            {
                var listItem = targetList.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (listItem != null)
                {
                    animatingElements.Add(listItem);
                    totalAnimations++;
                }
            }

            if (totalAnimations == 0)
                return;

            // 为所有元素设置初始状态
            foreach (var element in animatingElements)
            {
                // Any non-translate RenderTransform on a row container is replaced, and the start
                // offset is set on all rows before any animation begins.
                if (element.RenderTransform == null || !(element.RenderTransform is TranslateTransform))
                {
                    element.RenderTransform = new TranslateTransform(0, 0);
                }

                var transform = element.RenderTransform as TranslateTransform;
                transform.Y = -_elementHeight;
            }

            // 为所有元素创建动画
            foreach (var element in animatingElements)
            {
                var transform = element.RenderTransform as TranslateTransform;

                // A 300 ms ease-in fall from one row height above to rest.
                var animation = new DoubleAnimation
                {
                    From = -_elementHeight,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(300),
                    EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseIn }
                };

                // 添加动画完成事件处理
                animation.Completed += (s, e) =>
                {
                    // 使用线程安全的方式更新完成计数
                    System.Threading.Interlocked.Increment(ref completedCount);

                    // 当所有动画都完成时，一次性重置所有元素的位置
                    if (completedCount == totalAnimations)
                    {
                        // Every handler shares the captured counter; when the last animation
                        // finishes, each row's local Y is set to 0.
                        foreach (var elem in animatingElements)
                        {
                            if (elem.RenderTransform is TranslateTransform trans)
                            {
                                trans.Y = 0; // 重置偏移，元素回到正常位置
                            }
                        }
                    }
                };
                // BeginAnimation on the transform replaces any earlier animation of its Y.
                transform.BeginAnimation(TranslateTransform.YProperty, animation);
            }
        }

        /// <summary>
        /// 重置两个ScrollView的滚动位置
        /// </summary>
        private void ResetScrollViewPosition()
        {
            // 将两个ScrollView滚动到顶部
            if (UnselectScrollView != null)
            {
                // Used when new data is loaded so both lists start at the top.
                UnselectScrollView.ScrollToVerticalOffset(0);
            }

            if (SelectScrollView != null)
            {
                SelectScrollView.ScrollToVerticalOffset(0);
            }
        }

        /// <summary>
        /// 在展示区域新增列划线标记
        /// </summary>
        private void UpdatePinnedContainerPosition()
        {
            double targetLeft = 0;
            double targetTop = 0;

            for (int i = 0; i < SelectedItems.Count; i++)
            {
                // Flags only the entry at index _pinnedCount - 1 as the last pinned one; with
                // _pinnedCount 0 or above the count no entry is flagged.
                SelectedItems[i].IsLastPinnedItem = i + 1 == _pinnedCount;

                // 获取对应的容器
                var container = SelectedItemControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                // Unrealized containers are skipped, so the marker can be placed only when the
                // last pinned row has a container.
                if (container != null)
                {
                    // 确保布局已更新
                    container.UpdateLayout();
                    var item = container.DataContext as DragItemModel;
                    if (item != null && item.IsLastPinnedItem)
                    {
                        // 直接使用TransformToAncestor，避免复杂的坐标转换
                        try
                        {
                            // Top-left corner of the last pinned row in MainGrid coordinates.
                            var transform = container.TransformToAncestor(MainGrid);
                            var point = transform.Transform(new Point(0, 0));

                            targetLeft = point.X;
                            targetTop = point.Y;
                        }
                        catch (InvalidOperationException)
                        {
                            // 如果TransformToAncestor失败，使用备用方法
                            var dpiScaleInner = GetDpiScale();
                            // Screen positions are physical pixels, so the difference is divided
                            // by the DPI scale to get device-independent units: at 150% a 150 px
                            // gap becomes 100.
                            var containerScreenPos = container.PointToScreen(new Point(0, 0));
                            var mainGridScreenPos = MainGrid.PointToScreen(new Point(0, 0));

                            targetLeft = (containerScreenPos.X - mainGridScreenPos.X) / dpiScaleInner;
                            targetTop = (containerScreenPos.Y - mainGridScreenPos.Y) / dpiScaleInner;
                        }
                    }
                }
            }

            // 如果没有找到目标容器，隐藏标记
            if (targetLeft == 0 || targetTop <= 0)
            {
                // Both values stay 0 when no last pinned row was found; a row scrolled to or above
                // the top, or one whose left edge is exactly 0, also hides the marker.
                PinnedCountCanvas.Visibility = Visibility.Collapsed;
                return;
            }

            PinnedCountCanvas.Visibility = Visibility.Visible;

            // 更新Canvas位置 - 在容器下方
            const double dashLength = 10;
            // The dashed line sits 1.5 rows below the row's top, 45 px with 30 px rows.
            double canvasTop = targetTop + _elementHeight * 1.5;
            double canvasLeft = targetLeft;

            // 设置Canvas位置
            Canvas.SetLeft(PinnedLeftDashLine, canvasLeft);
            Canvas.SetTop(PinnedLeftDashLine, canvasTop);

            // 计算文本高度中心，用于和线条对齐
            double textCenterY = canvasTop - (PinnedTextBlock.Height / 2);

            // 计算文本位置和宽度
            double textPositionX = canvasLeft + 60 + dashLength; // 左侧线条的宽度 + 间距
            // Text starts 70 px right of the row's left edge, vertically centered on the line.
            Canvas.SetLeft(PinnedTextBlock, textPositionX);
            Canvas.SetTop(PinnedTextBlock, textCenterY);
            // ActualWidth is current only after a layout pass; the right line then starts 15 px
            // past the text's measured end.
            PinnedTextBlock.UpdateLayout();
            double textWidth = PinnedTextBlock.ActualWidth;

            // 计算右侧线条的起始位置 (文本位置 + 文本宽度 + 间距)
            double lineRightStart = textPositionX + textWidth + dashLength + 5;

            // 设置Canvas位置
            Canvas.SetLeft(PinnedRightDashLine, lineRightStart);
            Canvas.SetTop(PinnedRightDashLine, canvasTop);

            // 更新文本内容
            PinnedTextBlock.Text = $"前{_pinnedCount}列常驻";
        }

        /// <summary>
        /// 获取当前DPI缩放比例
        /// </summary>
        private double GetDpiScale()
        {
            try
            {
                // 获取当前窗口的DPI缩放比例
                var source = PresentationSource.FromVisual(this);
                if (source?.CompositionTarget != null)
                {
                    // 获取DPI缩放比例
                    var matrix = source.CompositionTarget.TransformToDevice;
                    // M11 is the horizontal device scale: 1.0 at 96 DPI, 1.5 at 144 DPI. Without a
                    // presentation source, or on error, 1.0 is used.
                    return matrix.M11; // 对角线缩放比例
                }
            }
            catch (Exception ex)
            {
                Util.APMLogger.AddQuoteExceptionAndLocal(ex, "获取DPI缩放比例失败", "");
            }
            return 1.0; // 默认返回100%缩放
        }

        /// <summary>
        /// 展示区域滚动时更新定位线
        /// </summary>
        private void SelectScrollView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scrolling moves the last pinned row, so the marker follows it.
            UpdatePinnedContainerPosition();
        }

        /// <summary>
        /// 通知配置变化事件
        /// </summary>
        private void NotifyConfigurationChanged()
        {
            // Raised after committed changes from drag, icons or move-to-top; UpdateSelectedFields
            // and UpdateDisplayItem do not raise it.
            ConfigurationChanged?.Invoke();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Only marks the cached sizes stale; they are re-read on the next drag move.
            _needUpdateCachedSizes = true;
        }

        /// <summary>
        /// 更新常驻列数并刷新显示
        /// </summary>
        public void UpdateDisplayItem(int pinnedCount, bool isNeedResetScrollView)
        {
            // The pinned count decides where adds insert, which row is flagged and the marker
            // text.
            _pinnedCount = pinnedCount;
            UpdateSelectedTitle();
            if (isNeedResetScrollView)
            {
                ResetScrollViewPosition();
            }
            UpdatePinnedContainerPosition();
        }

        /// <summary>
        /// 同步数据 
        /// </summary>
        public void UpdateSelectedFields(List<DragItemModel> unselectItems, List<DragItemModel> selectItems, int pinnedCount)
        {
            // Lists are refilled in place so the bound collections stay the same instances; the
            // entries are the caller's item objects themselves.
            UnselectedItems.Clear();
            foreach (var item in unselectItems)
            {
                UnselectedItems.Add(item);
            }
            SelectedItems.Clear();
            foreach (var item in selectItems)
            {
                SelectedItems.Add(item);
            }
            UpdateDisplayItem(pinnedCount, true);
        }

        /// <summary>
        /// 设置全量数据 
        /// </summary>
        public void UpdateAllAvailableFields(List<DragItemModel> allAvailableFields)
        {
            // Stored by reference, so later changes to the caller's list change the order
            // AdjustUnselectedFieldOrder uses.
            _allAvailableFields = allAvailableFields;
        }

        /// <summary>
        /// 获取已展示的数据 
        /// </summary>
        public List<int> GetSelectedFields()
        {
            var selectedFields = new List<int>();
            foreach (var item in SelectedItems)
            {
                // IDs are returned in shown order, pinned entries first, each converted through
                // FieldValueExtension.ValueAsInt32New.
                selectedFields.Add(FieldValueExtension.ValueAsInt32New(item.ID));
            }
            return selectedFields;
        }
    }
}
