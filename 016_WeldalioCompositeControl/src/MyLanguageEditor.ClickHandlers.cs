/*
 * Handles the editor's mouse and menu events: creating indicators and groups, adding and removing
 * parameter rows and editing their cells, reordering tree items by drag and drop, inserting a
 * chosen color into the formula, testing the formula, and reacting to formula edits. Drag and drop
 * shares state across handlers. TreeView_PreviewMouseLeftButtonDown records _lastMouseDownPoint,
 * and TreeView_MouseMove starts the drag and sets _draggedItem. The Drop handlers check the target
 * and set _targetItem and Effects, and MoveDragItemAsync runs only when DoDragDrop returns Move.
 * The bottom tree keeps the user's own groups under _leftBottomRootVM.ChildItems[0]; the top tree
 * keeps main indicators under child 0 and the rest under child 1.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit;
using Jalsavan.Sdk;
using Weldalio.Bratenor;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using IndicatorTypeEnum = Weldalio.Sdk.IndicatorCloudEnum.IndicatorTypeEnum;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;

namespace Weldalio.CompositeControl
{
    public partial class MyLanguageEditor
        : Border, IFuncEditor
    {
        #region 右键菜单


        /// <summary>
        /// 自定义指标(本地 or 公有库)右键，新建指标
        /// </summary>
        private async void GroupRightNewIndicator_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only when the sender is a MenuItem whose DataContext is a tree node view model;
            // that node is the group that was right-clicked.
            if (sender is MenuItem menuItem)
            {
                if (menuItem.DataContext is LeftTreeViewItemViewModel leftTreeViewItemViewModel)
                {
                    if (leftTreeViewItemViewModel != null)
                    {
                        // Opens the rename dialog with an empty current value and
                        // DefaultNewIndicatorName; the third argument is false for indicators and
                        // true in the group handlers below.
                        MyLanguageRenameViewModel dialogModel = new MyLanguageRenameViewModel(string.Empty, DefaultNewIndicatorName, false);
                        // GetDialogWindowResult returns a nullable bool; only an explicit true
                        // continues, so a false or null result creates nothing.
                        bool? flag = GetDialogWindowResult(dialogModel);

                        if (flag.HasValue && flag.Value == true)
                        {
                            var curName = dialogModel.CurrentName;
                            var category = leftTreeViewItemViewModel;
                            //允许用户单个指标右键出来的菜单最终分组显示为【我的自编指标】
                            if (leftTreeViewItemViewModel.NodeName == SelfIndicatorGroupName)
                            {
                                // The node named SelfIndicatorGroupName is a container, so the
                                // indicator goes into its first child; that node must have at
                                // least one child or ChildItems[0] throws.
                                category = leftTreeViewItemViewModel.ChildItems[0];
                            }
                            // The action call below runs after the creation task completes,
                            // whatever TryCreateNewIndicatorAsync did; its result is not checked.
                            await TryCreateNewIndicatorAsync(category.NodeName, curName);

                            // Every new-indicator entry point in this file passes action code
                            // 25079 and the same leading labels; only the final string argument
                            // differs between them.
                            BratenorControl.SendActionAnywhere(25079, _pageName, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                                BratenorBurying.None, null, "同花顺指标", "分组右键", "新建指标");

                        }
                    }
                }
            }
        }

        /// <summary>
        /// 自定义指标(本地 or 公有库)右键，新建分组
        /// </summary>
        private void GroupNewGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                if (menuItem.DataContext is LeftTreeViewItemViewModel leftTreeViewItemViewModel)
                {
                    if (leftTreeViewItemViewModel != null)
                    {
                        // The group dialog passes true as the third argument and uses "新建分组" as
                        // the default name.
                        MyLanguageRenameViewModel dialogModel = new MyLanguageRenameViewModel(string.Empty, "新建分组", true);
                        bool? flag = GetDialogWindowResult(dialogModel);

                        if (flag.HasValue && flag.Value == true)
                        {
                            
                                // The group node is built locally: its id is
                                // IndicatorConfig.TempIndicatorId followed by the chosen name, so
                                // two groups with the same name get the same id, and IsCloudSync
                                // starts at 0.
                                var tempItem = new LeftTreeViewItemViewModel(dialogModel.CurrentName, false, IndicatorTypeEnum.MyIndicator.GetDescription(), true, IndicatorConfig.TempIndicatorId + dialogModel.CurrentName)
                                {
                                    IsCloudSync = 0

                                };
                                // The group is always appended under
                                // _leftBottomRootVM.ChildItems[0], whichever node was
                                // right-clicked; the clicked node only decides whether the handler
                                // runs at all.
                                _leftBottomRootVM.ChildItems[0].ChildItems.Add(tempItem);

                            // The name is also added to the singleton
                            // IndicatorConfig.Instance.IndicatorTempCategorySet, so it is stored
                            // outside the tree as well.
                            IndicatorConfig.Instance.IndicatorTempCategorySet.Add(dialogModel.CurrentName);

                        }
                    }
                }
            }
        }

        #endregion

        #region moreOption右键菜单

        /// <summary>
        /// Same flow as GroupNewGroup_PreviewMouseLeftButtonDown, but started from the more-options
        /// menu, so there is no data context to check; _leftBottomRootVM must already have at least
        /// one child.
        /// </summary>
        private void AddGroupMenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MyLanguageRenameViewModel dialogModel = new MyLanguageRenameViewModel(string.Empty, "新建分组", true);
            bool? flag = GetDialogWindowResult(dialogModel);

            if (flag.HasValue && flag.Value == true)
            {
                var tempItem = new LeftTreeViewItemViewModel(dialogModel.CurrentName, false, IndicatorTypeEnum.MyIndicator.GetDescription(), true, IndicatorConfig.TempIndicatorId + dialogModel.CurrentName)
                {
                    IsCloudSync = 0

                };
                _leftBottomRootVM.ChildItems[0].ChildItems.Add(tempItem);

                IndicatorConfig.Instance.IndicatorTempCategorySet.Add(dialogModel.CurrentName);

            }

        }

        /// <summary>
        /// Needs no group selection: the indicator goes into the first own group,
        /// _leftBottomRootVM.ChildItems[0].ChildItems[0], so both levels must be non-empty.
        /// </summary>
        private async void NewIndicatorMenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the indicator dialog with the same arguments as the group context-menu
            // handler, and again only an explicit true result continues.
            MyLanguageRenameViewModel dialogModel = new MyLanguageRenameViewModel(string.Empty, DefaultNewIndicatorName, false);
            bool? flag = GetDialogWindowResult(dialogModel);

            if (flag.HasValue && flag.Value == true)
            {
                await TryCreateNewIndicatorAsync(_leftBottomRootVM.ChildItems[0].ChildItems[0].NodeName, dialogModel.CurrentName);

                BratenorControl.SendActionAnywhere(25079, _pageName, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                    BratenorBurying.None, null, "同花顺指标", "更多选项", "新建指标");

            }
        }


        /// <summary>
        /// 左下角“自定义指标”ICON
        /// </summary>
        private void manualIndicatorMenuIcon_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is used only as the menu's placement target; if it is not a WeldalioIcon,
            // the target becomes null.
            WeldalioIcon weldalioIcon = sender as WeldalioIcon;

            // The new-indicator item is enabled only when the bottom tree has a root child,
            // because NewIndicatorMenuItem indexes into it. Every entry in _moreOptionMenu.Items
            // is cast to MenuItem, so the menu must hold only MenuItem objects.
            if (_leftBottomRootVM.ChildItems.Count == 0)
            {
                foreach (MenuItem item in _moreOptionMenu.Items)
                {
                    // The item is found by comparing its header with the "MyLanguage.NewIndicator"
                    // resource; if that resource is missing, header is null, no Equals call
                    // matches, and no item changes state.
                    string header = (string)Application.Current.TryFindResource("MyLanguage.NewIndicator");
                    if (item.Header.ToString().Equals(header))
                    {
                        item.IsEnabled = false;
                    }
                }
            }
            else
            {
                foreach (MenuItem item in _moreOptionMenu.Items)
                {
                    string header = (string)Application.Current.TryFindResource("MyLanguage.NewIndicator");
                    if (item.Header.ToString().Equals(header))
                    {
                        item.IsEnabled = true;
                    }
                }
            }

            // Opens the menu to the right of the clicked icon; marking the event handled keeps
            // this mouse-down from reaching later handlers on the route.
            _moreOptionMenu.PlacementTarget = weldalioIcon;
            _moreOptionMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            _moreOptionMenu.IsOpen = true;
            e.Handled = true;
        }

        #endregion

        #region 变量赋值右侧部分+添加预览缩略图
        /// <summary>
        /// 变量赋值行的【加号】icon
        /// </summary>
        #region 变量赋值右边部分事件

        private void propertyAddNewRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Caps the grid at 20 parameter rows; at the cap a warning tip is shown and no row is
            // added.
            if (PropertySettingViewModels.Count >= 20) 
            {
                MessageTipWindowShow.GlobalTipShow("参数添加达最大上限", TipIconKeys.Warning, null, 2);
                return;
            }
            // A new row starts with four empty strings.
            PropertySettingViewModels.Add(new PropertySettingViewModel(string.Empty, string.Empty, string.Empty, string.Empty));

            // Focus is deferred to Render priority so the grid can generate a container for the
            // new row first; run immediately, ContainerFromIndex may return null and
            // SetDataGridRowFocus would return early.
            Dispatcher.BeginInvoke((Action)(() => SetDataGridRowFocus(PropertySettingViewModels.Count - 1)), DispatcherPriority.Render);
        }

        /// <summary>
        /// 变量赋值行的【-】icon
        /// </summary>
        private void propertyDeleteRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Works on the grid's CurrentItem, not its SelectedItem; when there is no current
            // PropertySettingViewModel, nothing happens.
            var currentItem = formulaPropertySettingGrid.CurrentItem as PropertySettingViewModel;
            if (currentItem != null)
            {
                // 移除列表前先设置焦点
                var currentIndex = formulaPropertySettingGrid.SelectedIndex;
                // Focus moves before removal, so the index refers to the list as it still is. With
                // rows 0..2, deleting row 1 focuses the item at 2, which becomes row 1 afterwards.
                // Deleting row 2 focuses row 1. With one row the index becomes -1, and
                // SetDataGridRowFocus finds no row or logs the exception.
                var count = PropertySettingViewModels.Count;
                // 默认选中下一条
                var focusIndex = currentIndex + 1;
                if (currentIndex == count - 1)
                {
                    // 选中上一条
                    focusIndex = currentIndex - 1;
                }
                if (focusIndex > count - 1)
                {
                    focusIndex = 0;
                }
                SetDataGridRowFocus(focusIndex);

                // Removal is by reference, so the first occurrence of this view model is removed.
                PropertySettingViewModels.Remove(currentItem);

                // Called after the collection has changed, the same as after a cell commit in
                // GridCellCommit.
                UpdateCurrentParams();
            }
        }
        #endregion

        #endregion

        #region 左下角“变量赋值”表格
        /// <summary>
        /// 驱动 grid 单元格编辑
        /// </summary>
        private void GridCellEdit(object sender, MouseButtonEventArgs e)
        {
            // HaveAccess gates editing; without access, clicks on the grid do nothing.
            if (!HaveAccess()) { return; }
            // 双击可编辑
            if (e.ClickCount == 2)
            {
                // On a double click, the row container of the grid's CurrentItem and its
                // CurrentColumn go to ShowCellsEditingTemplate; the row is null when the current
                // item has no generated container.
                DataGridRow row = (DataGridRow)formulaPropertySettingGrid.ItemContainerGenerator.ContainerFromItem(formulaPropertySettingGrid.CurrentItem);
                DataGridColumn col = formulaPropertySettingGrid.CurrentColumn;
                ShowCellsEditingTemplate(row, col);
            }
        }

        private void GridCellCommit(object sender, RoutedEventArgs e)
        {
            // Only a TextBox sender counts as a commit. The current cell returns to its normal
            // template, then UpdateCurrentParams runs; a missing row container or current column
            // ends the method before either step.
            var txtBox = sender as TextBox;
            if (txtBox is null) { return; }

            DataGridRow row = (DataGridRow)formulaPropertySettingGrid.ItemContainerGenerator.ContainerFromItem(formulaPropertySettingGrid.CurrentItem);
            DataGridColumn col = formulaPropertySettingGrid.CurrentColumn;

            if (row is null || col is null) { return; }
            ShowCellsNormalTemplate(row, col);

            UpdateCurrentParams();
        }

        // 定位焦点到指定行[该表单参数设置的第一列]
        private void SetDataGridRowFocus(int index)
        {
            try
            {
                // ContainerFromIndex returns null for an index with no generated container,
                // including an out-of-range index, and the method then leaves selection and focus
                // unchanged.
                DataGridRow row = (DataGridRow)formulaPropertySettingGrid.ItemContainerGenerator.ContainerFromIndex(index);

                if (row is null) { return; }

                // 选中指定行的item
                formulaPropertySettingGrid.SelectedItem = formulaPropertySettingGrid.Items[index];
                // The column used is the grid's CurrentColumn, so focus lands in the same column
                // of the target row; with no current column, only the selection changes.
                DataGridColumn col = formulaPropertySettingGrid.CurrentColumn;
                if (col is null)
                {
                    return;
                }
                // 定位到指定行的列
                DependencyObject obj = VisualTreeHelper.GetParent(col.GetCellContent(row));

                while (obj.GetType().Name != "DataGridCell")
                {
                    obj = VisualTreeHelper.GetParent(obj);
                }
                ((DataGridCell)obj).Focus();
            }
            catch (Exception ex)
            {
                // Any failure while focusing is logged and swallowed, so callers such as the add
                // and delete handlers never see an exception.
                APMLogger.AddQuoteExceptionAndLocal(ex, "MyLanguageEditor.SetDataGridRowFocus", "");
            }
        }

        #endregion


        #region MyLanguageTree1 TreeView

        /// <summary>
        /// Both trees share _lastMouseDownPoint, measured relative to the pressed tree; MouseMove
        /// and DragOver compare against it to tell a drag from a click.
        /// </summary>
        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                _lastMouseDownPoint = e.GetPosition(sender as TreeView);
            }
        }

        private async void TreeView_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                TreeView parent = sender as TreeView;
                if (parent == null)
                {
                    return;
                }

                Point point = e.GetPosition(parent);
                // A drag starts only with the left button held and the pointer more than
                // MouseMoveOffset away from the press point on either axis.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // 只要右键菜单有一个为可见，直接结束当前事件
                    if (_groupMenu.IsVisible || _indicatorMenu.IsVisible)
                    {
                        // While the group or indicator context menu is visible, the move is
                        // consumed so no drag starts under an open menu.
                        e.Handled = true;
                        return;
                    }

                    // 拖动
                    if (Math.Abs(point.X - _lastMouseDownPoint.X) > MouseMoveOffset
                        || Math.Abs(point.Y - _lastMouseDownPoint.Y) > MouseMoveOffset)
                    {
                        // Hit-tests under the pointer, and GetNearestContainer maps the hit
                        // element to its tree node view model; a null result means the pointer is
                        // not over a node.
                        IInputElement element = parent.InputHitTest(point);
                        _draggedItem = GetNearestContainer(element);

                        if (_draggedItem != null)
                        {
                            // 收起父节点
                            _draggedItem.CurrentIsExpanded = false;
                            // The collapse above happens first, so a system-indicator group still
                            // collapses even though it is then refused as a drag source.
                            if (IndicatorConfig.IsSystemIndicator(_draggedItem.IndicatorTypeVM) && _draggedItem.IsGroup)
                            {
                                e.Handled = true;
                                return;
                            }

                            // The popup's text block shows the dragged node's name during the
                            // drag.
                            _textBlock.Text = _draggedItem.NodeName;

                            // DoDragDrop blocks until the drop or cancel, and DragOver and the
                            // Drop handlers run inside it and may set _targetItem. The move
                            // happens only when the result is Move, a target was accepted, and it
                            // differs from the dragged item. The last argument is true when the
                            // source tree is named "LeftTopTreeView".
                            if (DragDrop.DoDragDrop(parent, _draggedItem, DragDropEffects.Move) == DragDropEffects.Move
                                && _targetItem != null && _draggedItem != _targetItem)
                            {
                                await MoveDragItemAsync(_draggedItem, _targetItem, parent.Name == "LeftTopTreeView");

                                _targetItem = null;
                                _draggedItem = null;
                            }
                            else
                            {
                                // When nothing is moved, the highlight adorner and the preview
                                // popup are cleaned up here instead.
                                RemoveAdorner(parent);
                                _previewPopup.IsOpen = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This is an async void handler, so exceptions from the drag or from
                // MoveDragItemAsync are logged here instead of escaping to the dispatcher.
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        // 进入目标范围
        private void TreeView_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                TreeView parent = sender as TreeView;

                // Two positions are taken: point is relative to the tree, and pointPopup is
                // relative to this editor, which is the popup's placement target.
                Point point = e.GetPosition(parent);
                Point pointPopup = e.GetPosition(this);
                // Move is allowed only past the same threshold used to start the drag; otherwise
                // Effects is None and the cursor shows no drop.
                if (Math.Abs(point.X - _lastMouseDownPoint.X) > MouseMoveOffset
                    || Math.Abs(point.Y - _lastMouseDownPoint.Y) > MouseMoveOffset)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;

                    _previewPopup.IsOpen = true;
                    // The popup sits 30 to the right of the tree X and 6 below the editor Y; a
                    // pointer at tree X 100 and editor Y 200 gives offsets (130, 206).
                    _previewPopup.HorizontalOffset = point.X + 30;
                    _previewPopup.VerticalOffset = pointPopup.Y + 6;

                    // parent.Tag gets a Point of the tree container's width and the pointer Y plus
                    // 5. The old adorners are removed just before a new
                    // TreeViewItemHighLightAdorner is added, so the tree carries one highlight at
                    // a time.
                    parent.Tag = new Point(LeftTreeViewContainer.ActualWidth, point.Y + 5);
                    var layer = RemoveAdorner(parent);
                    layer?.Add(new TreeViewItemHighLightAdorner(parent));
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Removes every adorner the tree has on its adorner layer and returns that layer so the
        /// caller can add a fresh one; returns null when the sender is not a TreeView.
        /// </summary>
        private AdornerLayer RemoveAdorner(object sender)
        {
            TreeView parent = sender as TreeView;
            if (parent != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(parent);
                Adorner[] adorners = layer.GetAdorners(parent);
                if (adorners != null)
                {
                    foreach (Adorner adorner in adorners)
                    {
                        layer.Remove(adorner);
                    }
                }
                return layer;
            }
            return null;
        }

        /// <summary>
        /// The drop moves nothing itself. It only decides whether the target is allowed by setting
        /// _targetItem and Effects to Move, and that becomes DoDragDrop's result in
        /// TreeView_MouseMove. Handled is set in finally on every path.
        /// </summary>
        private void LeftBottomTreeView_Drop(object sender, DragEventArgs e)
        {
            try
            {
                RemoveAdorner(sender);
                _previewPopup.IsOpen = false;

                LeftTreeViewItemViewModel targetItem = GetNearestContainer(e.OriginalSource);
                if (targetItem != null && _draggedItem != null)
                {
                    // 只能指标拖动到分组位置
                    if (_draggedItem.IsGroup)
                    {
                        // A dragged group must be a direct child of the own-groups node; a group
                        // from anywhere else is never accepted.
                        if (_leftBottomRootVM.ChildItems[0].ChildItems.Contains(_draggedItem))
                        {
                            // 自己本身自有的分组 拖动的是 分组
                            if (targetItem.IsGroup)
                            {
                                // A group target is accepted only when it is also one of the own
                                // groups, compared by reference.
                                if (_leftBottomRootVM.ChildItems[0].ChildItems.Contains(targetItem))
                                {
                                    _targetItem = targetItem;
                                    e.Effects = DragDropEffects.Move;
                                }
                            }
                            else
                            {
                                // 自己本身自有的分组 目标是 自己本身的自有的指标
                                foreach (var item in _leftBottomRootVM.ChildItems[0].ChildItems)
                                {
                                    // A group may also be dropped on an indicator that sits inside
                                    // one of the own groups.
                                    if (item.ChildItems.Contains(targetItem))
                                    {
                                        _targetItem = targetItem;
                                        e.Effects = DragDropEffects.Move;

                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // 1.被拖指标是自有指标
                        // 2.拖拽目标是指标或分组 自有指标
                        bool draggedIsOwn = false;
                        // A dragged indicator counts as own only when some own group contains it.
                        foreach (var item in _leftBottomRootVM.ChildItems[0].ChildItems)
                        {
                            if (item.ChildItems.Contains(_draggedItem))
                            {
                                draggedIsOwn = true;
                                break;
                            }
                        }

                        bool targetIsOwn = false;
                        if (targetItem.IsGroup)
                        {
                            foreach (var item in _leftBottomRootVM.ChildItems[0].ChildItems)
                            {
                                // 是分组
                                if (item.NodeName == targetItem.NodeName)
                                {
                                    targetIsOwn = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (var item in _leftBottomRootVM.ChildItems[0].ChildItems)
                            {
                                // 目标是自己本身的自有的指标
                                if (item.ChildItems.Contains(targetItem))
                                {
                                    targetIsOwn = true;
                                    break;
                                }
                            }
                        }

                        // Both sides must be own; otherwise _targetItem is left unchanged and
                        // Effects is not set to Move.
                        if (draggedIsOwn && targetIsOwn)
                        {
                            _targetItem = targetItem;
                            e.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
            finally
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Top-tree drops accept only indicator onto indicator in the same section. Both must be
        /// main (section 0) or both non-main (section 1), and both must be in that section's list.
        /// Mixing main and non-main leaves index at -1, and nothing is accepted.
        /// </summary>
        private void LeftTopTreeView_Drop(object sender, DragEventArgs e)
        {
            try
            {
                RemoveAdorner(sender);
                _previewPopup.IsOpen = false;

                LeftTreeViewItemViewModel targetItem = GetNearestContainer(e.OriginalSource);
                if (targetItem != null && _draggedItem != null)
                {
                    int index = -1;
                    if(_draggedItem.IsGroup || targetItem.IsGroup)
                    {
                        // This early return still runs the finally block, so the event is marked
                        // handled even when groups are involved.
                        return;
                    }
                    // 被拖动的是 主图指标 
                    if (_draggedItem.IsMainIndicator && targetItem.IsMainIndicator)
                    {
                        index = 0;
                    }
                    else if (!_draggedItem.IsMainIndicator && !targetItem.IsMainIndicator)
                    {
                        index = 1;
                    }

                    if (index != -1)
                    {
                        if (_leftTopRootVM.ChildItems[index].ChildItems.Contains(targetItem)
                                    && _leftTopRootVM.ChildItems[index].ChildItems.Contains(_draggedItem))
                        {
                            _targetItem = targetItem;
                            e.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
            finally
            {
                e.Handled = true;
            }
        }
        #endregion

        private void InitPreviewPopup()
        {
            // Builds the drag preview once: an 80 by 20 border at 0.8 opacity with the centered
            // name text, placed relative to this editor.
            _previewPopup.SetResourceReference(BackgroundProperty, BrushKeys.F2);
            var borderPopup = new Border();
            borderPopup.Height = 20;
            borderPopup.Width = 80;
            borderPopup.VerticalAlignment = VerticalAlignment.Center;
            borderPopup.HorizontalAlignment = HorizontalAlignment.Left;
            borderPopup.SetBackgroundKey(BrushKeys.T2);
            borderPopup.Opacity = 0.8;
            _textBlock.SetFontSizeKey(FontKeys.Small);
            _textBlock.VerticalAlignment = VerticalAlignment.Center;
            _textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            borderPopup.Child = _textBlock;
            _previewPopup.Placement = PlacementMode.Relative;
            _previewPopup.PlacementTarget = this;
            _previewPopup.AllowsTransparency = true;
            _previewPopup.IsOpen = false;
            // StaysOpen is true, so the popup closes only when the drag and drop handlers set
            // IsOpen to false.
            _previewPopup.StaysOpen = true;
            _previewPopup.Child = borderPopup;
        }





        private async void formulaAddNewIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Creates an indicator without a dialog, using GetNextNewIndicatorName, in the first
            // own group; the count check covers only the root level, so that first group must also
            // exist.
            if(_leftBottomRootVM.ChildItems.Count > 0)
            {
                await TryCreateNewIndicatorAsync(_leftBottomRootVM.ChildItems[0].ChildItems[0].NodeName, GetNextNewIndicatorName());

                BratenorControl.SendActionAnywhere(25079, _pageName, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown,
                    BratenorBurying.None, null, "同花顺指标", "加号ICON", "新建指标");
            }
        }


        private void colorIcon_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A new modal window is created on every click, and the same _colorDockPanel instance
            // becomes its content each time.
            if (!HaveAccess()) { return; }
            _colorWindow = new Weldalio.UI.Controls.WeldalioWindow(false, false);
            _colorWindow.Height = 440;
            _colorWindow.Width = 275;
            _colorWindow.Content = this._colorDockPanel;
            _colorWindow.SetTitleContent("颜色库");
            _colorWindow.HideMaxAndMinBtn();
            _colorWindow.Owner = this._parentWindow;
            _colorWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // _colorPopup_Closed is attached to Closing, not Closed, so it runs as the window
            // begins to close.
            _colorWindow.Closing += _colorPopup_Closed;
            _colorWindow.ShowDialog();

            // ShowDialog blocks, so this selection start is recorded only after the color window
            // has closed, which is after ConfirmBtn has already inserted any text.
            this._lastMouseUpSelectionIndex = this._currentFormulaEditor.SelectionStart;
        }

        private void ConfirmBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Text is inserted only when the palette's brush key or opacity changed since the last
            // insert, and the flag is cleared afterwards; the window closes either way.
            if (this._brushKeyOrOpacityChanged)
            {
                string brushKey = this._colorPalette.BrushKey;
                double brushOpacity = this._colorPalette.BrushOpacity;
                Color color;
                if (brushOpacity == 1.0)
                {
                    // Full opacity uses the theme brush's color directly; any other opacity builds
                    // a derived brush with MakeOpacityBrush and takes its color.
                    color = Weldalio.UI.Theme.SolidColorBrushes[brushKey].Color;
                }
                else
                {
                    color = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(brushKey, brushOpacity).Color;
                }
                // Color.ToString gives "#AARRGGBB", and the '#' is trimmed, so opaque red
                // #FFFF0000 becomes "COLORFFFF0000".
                string insertText = $"COLOR{color.ToString().TrimStart('#')}";
                InsertColorToEditor(insertText);
                this._brushKeyOrOpacityChanged = false;
            }
            this._colorWindow.Close();
        }

        private async void indicatorTest_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The chart group and its close icon are shown only when parsing and calculation
            // report success.
            if (!await GetIndicatorParseAndCalResultAsync(e))
            {
                return;
            }

            chartGroupContainerGrid.Visibility = Visibility.Visible;
            formulaChartGroupCloseIcon.Visibility = Visibility.Visible;
        }

        //执行公式验证后，再执行测试功能
        private async Task<bool> GetIndicatorParseAndCalResultAsync(MouseButtonEventArgs e = null)
        {
            // The previous result is cleared first, so a failed test leaves no stale chart. The
            // steps then need a current view model and a passing validation, in that order.
            ClearPreviousTestResult();
            // 获取KLine公式代码编辑器的焦点
            _currentFormulaEditor.Focus();

            if (!TryGetCurrentViewModel(out var lefTreeViewItemViewModel))
            {
                return false;
            }

            if (!IsValidationSuccess(this, e, true))
            {
                return false;
            }

            // The action is sent after validation but before the empty-code check, so it is sent
            // even when the test then stops as empty.
            BratenorControl.SendActionAnywhere(25080, _pageName, BratenorKeyInput.NoneKey,
                BratenorMouseInput.LeftButtonDown,
                BratenorBurying.None, null, "同花顺指标", "测试");
            // Code counts as empty when it is null, empty, or equal to
            // IndicatorFileHelper.DefaultSource after trimming; HandlePlotResult receives false
            // and the message.
            if (string.IsNullOrEmpty(_currentFormulaEditor.Text) || _currentFormulaEditor.Text.Trim() == IndicatorFileHelper.DefaultSource)
            {
                HandlePlotResult(false, "指标代码为空", 0);
                return false;
            }
            RefreshNoticeList(lefTreeViewItemViewModel);
            // The notice list is refreshed for this indicator before the run, and the run is
            // tagged as coming from the test button.
            return await RunIndicatorParseAndCalResultAsync(lefTreeViewItemViewModel, EditorClickFrom.FromTestBtn);
        }

        private void currentFormulaEditor_TextChanged(object sender, EventArgs e)
        {

            // Acts only when a current view model exists and the editor text differs from its
            // SourceCode, so text set programmatically to the stored source is ignored.
            if (TryGetCurrentViewModel(out var viewModel))
            {
                var editor = sender as TextEditor;
                if (editor != null && editor.Text != viewModel.SourceCode)
                {
                    // Only the first edit calls RemoveCustomIndicatorFromCollection, because
                    // SourceCodeHasChanged stays true afterwards.
                    if (!viewModel.SourceCodeHasChanged)
                    {
                        RemoveCustomIndicatorFromCollection(viewModel);
                    }
                    viewModel.SourceCodeHasChanged = true;
                    // _tempCache keeps each edited indicator id once.
                    if (!this._tempCache.Contains(viewModel.IndicatorId))
                    {
                        this._tempCache.Add(viewModel.IndicatorId);
                    }
                    // Any edit discards the previous test output and hides the chart group, so a
                    // shown result always matches the tested code.
                    RemoveIndicatorResultContainer();

                    this.chartGroupContainerGrid.Visibility = Visibility.Collapsed;
                    this.formulaChartGroupCloseIcon.Visibility = Visibility.Collapsed;


                    // When the user pack dictionary holds this indicator and its source differs,
                    // the model drops its LineStyles, becomes a draft, and takes the new text. The
                    // view model's SourceCode also takes the new text, so the next comparison
                    // above uses the latest text.
                    IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic.TryGetValue(viewModel.IndicatorId, out var temIndicatorModel);
                    if (temIndicatorModel != null && temIndicatorModel.SourceCode != editor.Text)
                    {
                        temIndicatorModel.LineStyles = string.Empty;
                        temIndicatorModel.IsDraft = true;
                        temIndicatorModel.SourceCode = editor.Text;

                        viewModel.SourceCode = editor.Text;
                        viewModel.IsDraft = true;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first top-tree entry in the main (0) or other (1) section with this id; the
        /// break is required because changing the collection mid-foreach would throw on the next
        /// iteration.
        /// </summary>
        private void RemoveFromTopCollection(string indicatorId, bool isMain)
        {
            int index = isMain ? 0 : 1;
            foreach (var item in _leftTopRootVM.ChildItems[index].ChildItems)
            {
                if (item.IndicatorId == indicatorId)
                {
                    _leftTopRootVM.ChildItems[index].ChildItems.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Acts only on a non-draft and ends by marking it a draft, so it runs once per indicator
        /// until something clears IsDraft.
        /// </summary>
        private void RemoveCustomIndicatorFromCollection(LeftTreeViewItemViewModel viewModel)
        {
            int index = 0;
            if (!viewModel.IsMainIndicator)
            {
                index = 1;
            }

            if (!viewModel.IsDraft)
            {
                // An indicator on the chart is removed from its top section with its flag cleared;
                // the break after Remove keeps the enumerator from running over a changed
                // collection.
                if (viewModel.IsAddedToChart)
                {
                    foreach (var item in _leftTopRootVM.ChildItems[index].ChildItems)
                    {
                        if (item.IndicatorId == viewModel.IndicatorId)
                        {
                            item.IsAddedToChart = false;
                            _leftTopRootVM.ChildItems[index].ChildItems.Remove(item);
                            break;
                        }
                    }

                    foreach (var categoryItem in _leftBottomRootVM.ChildItems[0].ChildItems)
                    {
                        // The bottom copy is found through its group, matched by Category name
                        // among the own groups, and its IsAddedToChart flag is cleared.
                        if (categoryItem.NodeName == viewModel.Category)
                        {
                            int originalIndex = -1;
                            foreach (var item in categoryItem.ChildItems)
                            {
                                if (item.IndicatorId == viewModel.IndicatorId)
                                {
                                    item.IsAddedToChart = false;
                                    originalIndex = categoryItem.ChildItems.IndexOf(item);
                                    break;
                                }
                            }

                            // If the group has no item with this id, the group search stops
                            // without moving anything.
                            if (originalIndex == -1)
                            {
                                break;
                            }

                            // The indicator is moved to the end of its group, for example from
                            // index 1 to 3 in a group of 4, and then brought into view at that
                            // index.
                            int bottomListIndicatorIndex = categoryItem.ChildItems.Count - 1;
                            categoryItem.ChildItems.Move(originalIndex, bottomListIndicatorIndex);
                            BringCurrentIndicatorToView(categoryItem.ChildItems[bottomListIndicatorIndex], bottomListIndicatorIndex);

                            break;
                        }
                    }
                }

                viewModel.IsDraft = true;
            }
        }

        #region 自定义指标-当前指标定位

        private void BringCurrentIndicatorToView(LeftTreeViewItemViewModel currentItem, int bottomIndicatorIndex)
        {
            // Queued at Render priority so that tree containers reflect earlier collection
            // changes, such as the Move in RemoveCustomIndicatorFromCollection, before they are
            // looked up.
            Dispatcher.InvokeAsync(() =>
            {
                //定位于左下角区域
                if (IndicatorConfig.IsSystemIndicator(currentItem.IndicatorTypeVM))
                {
                    // System indicators are located in two steps: the type node by
                    // IndicatorTypeVM, then the group inside it by Category; either index stays -1
                    // when not found.
                    int typeIndex = -1;
                    int groupIndex = -1;
                    foreach (var typeItem in _leftBottomRootVM.ChildItems)
                    {
                        if (typeItem.IndicatorTypeVM == currentItem.IndicatorTypeVM)
                        {
                            typeIndex = _leftBottomRootVM.ChildItems.IndexOf(typeItem);
                            foreach (var group in typeItem.ChildItems)
                            {
                                if (group.NodeName == currentItem.Category)
                                {
                                    groupIndex = typeItem.ChildItems.IndexOf(group);
                                    break;
                                }
                            }
                            break;
                        }
                    }

                    if (typeIndex != -1 && groupIndex != -1 && bottomIndicatorIndex != -1)
                    {
                        // Walks the container chain type, then group, then indicator.
                        // ContainerFromIndex returns null for items without a generated container,
                        // for example inside a collapsed parent, and then nothing is selected.
                        if (LeftBottomTreeView.ItemContainerGenerator.ContainerFromIndex(typeIndex) is TreeViewItem categoryContainer && categoryContainer.ItemContainerGenerator.ContainerFromIndex(groupIndex) is TreeViewItem groupContainer && groupContainer.ItemContainerGenerator.ContainerFromIndex(bottomIndicatorIndex) is TreeViewItem indicatorContainer)
                        {
                            indicatorContainer.BringIntoView();
                            indicatorContainer.IsSelected = true;
                        }
                    }
                }
                else
                {
                    int groupIndex = -1;
                    // Custom indicators live under root child 0, so an empty bottom tree ends the
                    // whole callback, including the top-tree step below.
                    if(_leftBottomRootVM.ChildItems.Count == 0)
                    {
                        return;
                    }
                    foreach (var groupItem in _leftBottomRootVM.ChildItems[0].ChildItems)
                    {
                        if (groupItem.NodeName == currentItem.Category)
                        {
                            groupIndex = _leftBottomRootVM.ChildItems[0].ChildItems.IndexOf(groupItem);
                            break;
                        }
                    }

                    if (groupIndex != -1 && bottomIndicatorIndex != -1)
                    {
                        // Same chain as for system indicators, but the first level is always
                        // container 0.
                        if (LeftBottomTreeView.ItemContainerGenerator.ContainerFromIndex(0) is TreeViewItem categoryContainer && categoryContainer.ItemContainerGenerator.ContainerFromIndex(groupIndex) is TreeViewItem groupContainer && groupContainer.ItemContainerGenerator.ContainerFromIndex(bottomIndicatorIndex) is TreeViewItem indicatorContainer)
                        {
                            indicatorContainer.BringIntoView();
                            indicatorContainer.IsSelected = true;
                        }
                    }
                }

                // When the indicator is also on the chart, its entry in the matching top section
                // is scrolled into view and selected; indexing by reference means only this exact
                // instance is found.
                if (currentItem.IsAddedToChart)
                {
                    int index = currentItem.IsMainIndicator ? 0 : 1;
                    int indicatorIndex = this._leftTopRootVM.ChildItems[index].ChildItems.IndexOf(currentItem);
                    if (LeftTopTreeView.ItemContainerGenerator.ContainerFromIndex(index) is TreeViewItem container && indicatorIndex != -1)
                    {
                        if (container.ItemContainerGenerator.ContainerFromIndex(indicatorIndex) is TreeViewItem leftTopIndicatorContainer)
                        {
                            leftTopIndicatorContainer.BringIntoView();
                            leftTopIndicatorContainer.IsSelected = true;
                        }
                    }
                }
            }, DispatcherPriority.Render);
        }
        #endregion
    }
}
