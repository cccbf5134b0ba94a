/*
 * Builds an editable navigation tree and keeps it in step with the bound Groups collection.
 * First-level groups hold either leaf pages or second-level groups, and those hold leaf pages.
 * Every row is built in code and its Border Tag points at its model node, and the hit-testing,
 * drag and structure-walking helpers all rely on these Tags and on a fixed nesting of Borders and
 * StackPanels. Collection and property change handlers mirror model edits into the rows, so drops,
 * hide, show and delete change the model and let those handlers update the rows. A drag is tracked
 * in private fields through preview mouse events on _root, and deletes and restore wait on a
 * shared confirmation overlay. SaveEntry flattens the edited tree into IClawEntry when IsChanged
 * is set.
 */
using Weldalio.Context;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.Sdk.WeldalioContextHelper;
using Microsoft.Scripting.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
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
        #region Container for drag

        /// <summary>
        /// None means no press is armed. Leaf is set as soon as a draggable leaf row is pressed,
        /// before any movement, while both group kinds are set only once their header has moved
        /// past the drag threshold. SecondLevelGroup stores the dragged sub-group in
        /// _dragFirstLevelGroup, the same field used for first-level drags.
        /// </summary>
        private enum DragType { None, Leaf, FirstLevelGroup, SecondLevelGroup }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// 两级数据源 (绑定)
        /// </summary>
        public static readonly DependencyProperty GroupsProperty =
            DependencyProperty.Register(nameof(Groups),
                typeof(ObservableCollection<NavGroupItem>),
                typeof(NavPanelControl),
                new PropertyMetadata(null, OnGroupsChanged));

        /// <summary>
        /// Assigning a new collection runs OnGroupsChanged, which moves the CollectionChanged
        /// subscription to the new collection and rebuilds every row. Null is allowed, and every
        /// reader in this class checks for it.
        /// </summary>
        public ObservableCollection<NavGroupItem>? Groups
        {
            get => (ObservableCollection<NavGroupItem>)GetValue(GroupsProperty);
            set => SetValue(GroupsProperty, value);
        }

        #endregion

        #region Events

        /// <summary>
        /// 请求创建新组
        /// </summary>
        public event EventHandler? CreateGroupRequested;

        /// <summary>
        /// 叶节点被选中
        /// </summary>
        public event EventHandler<NavLeafItem>? LeafItemSelected;

        /// <summary>
        /// 叶节点被删除
        /// </summary>
        public event EventHandler<NavLeafItem>? LeafItemDeleted;
        /// <summary>
        /// 组被删除
        /// </summary>
        public event EventHandler<NavGroupItem>? GroupDeleted;

        #endregion

        #region Fields

        /// <summary>
        /// Holds one Border per first-level group, in the same order as Groups.
        /// OnGroupsCollectionChanged and FindFirstLevelGroupDropTarget treat a row's position here
        /// as the group's index in Groups. The only row that is not a group is the untagged inline
        /// "new group" row, which is appended at the end.
        /// </summary>
        private readonly StackPanel _groupsPanel;
        private ScrollViewerNonSpace _scrollViewer;

        /// <summary>
        /// Coordinate space for all drag hit testing and owner of mouse capture while a drag runs.
        /// It normally has exactly two children, the list and the overlay, and a ghost Canvas is
        /// added as a third, last child only during a drag.
        /// </summary>
        private Grid _root;
        private DragType _dragType = DragType.None;

        //  鼠标位置
        private Point _dragStartPoint;

        //  Leaf
        private NavLeafItem? _dragItem;
        /// <summary>
        /// Group whose Children held the dragged leaf when it was pressed. It decides whether a
        /// drop is a reorder within one group or a move to another group.
        /// </summary>
        private NavGroupItem? _dragSourceGroup;

        //  FirstLevelGroup
        private NavGroupItem? _dragFirstLevelGroup;
        /// <summary>
        /// First-level group that owns the dragged sub-group. Second-level drags may only reorder
        /// within this parent.
        /// </summary>
        private NavGroupItem? _dragSourceParentGroup;

        //  展开收起标记
        private NavGroupItem? _pendingExpandGroup;
        /// <summary>
        /// Header press targets. Each is set on mouse down and cleared once movement turns the
        /// press into a drag, so a release without a drag toggles IsExpanded.
        /// </summary>
        private NavGroupItem? _pendingExpandSubGroup;

        //  拖拽状态
        private bool _isDragging;

        // 高亮标记
        private Border? _ghostElement;
        /// <summary>
        /// Row Border currently painted Gray3 as the drop target. ClearGroupHighlight paints it
        /// back.
        /// </summary>
        private Border? _highlightedBorder;
        /// <summary>
        /// Model node that will receive the drop. FindDropTarget recomputes it on every mouse move.
        /// </summary>
        private NavGroupItem? _dropTargetGroup;
        /// <summary>
        /// Gap index in the target's Children, counted before the dragged item is removed. 0 means
        /// before the first child and Count means after the last, and -1 means no valid spot, which
        /// makes every Execute*Drop method return without changes.
        /// </summary>
        private int _dropInsertIndex = -1;

        // 悬浮目标组 & 自动展开
        private NavGroupItem? _hoverTargetGroup;
        /// <summary>
        /// Group and sub-group under the pointer during a leaf drag. A change in either restarts
        /// the one-second auto-expand timer.
        /// </summary>
        private NavGroupItem? _hoverTargetSubGroup;
        private Timer? _autoExpandTimer;

        // 插入线
        private DropLineAdorner? _adorner;
        /// <summary>
        /// Insertion line drawn in the adorner layer of this control. Both fields stay null until
        /// Loaded finds an adorner layer, so drop-line code returns early before then.
        /// </summary>
        private AdornerLayer? _adornerLayer;

        #region Operation

        // 操作
        private DeleteKind _pendingKind = DeleteKind.None;
        /// <summary>
        /// Leaf, owner group or group waiting for the overlay's confirm button. They are set by the
        /// delete icons and cleared by both dialog callbacks.
        /// </summary>
        private NavLeafItem? _pendingDeleteLeaf;
        private NavGroupItem? _pendingDeleteLeafGroup;
        private NavGroupItem? _pendingDeleteGroup;
        /// <summary>
        /// Full-size transparent Grid above the list. While visible it catches the mouse and shows
        /// the confirmation dialog.
        /// </summary>
        private readonly Grid _deleteOverlay;
        // 操作： 恢复、删除 
        private enum DeleteKind
        {
            None,
            Leaf,
            Group,
            /// <summary>
            /// Marks that the overlay confirms a reset to the default layout rather than a
            /// deletion.
            /// </summary>
            restore
        }

        /// <summary>
        /// Single view model shared by every confirmation. Each caller writes its texts before
        /// making the overlay visible.
        /// </summary>
        private SettingConfirmDialogViewModel _viewModel;
        #endregion
        #endregion

        #region Drag - Mouse Events

        /// <summary>
        /// Id prefix read from IClawEntry in the constructor. Nodes whose UniqueId starts with it
        /// count as user-created: restore removes them, and new groups and pages are given ids with
        /// it.
        /// </summary>
        private string _clawEntryPrefix;
        /// <summary>
        /// Set by every edit. SaveEntry returns at once while it is false, and the cancel button
        /// clears it.
        /// </summary>
        public bool IsChanged { get; set; } = false;
        /// <summary>
        /// Runs for every mouse move over _root, through PreviewMouseMove attached on Loaded. A
        /// leaf press only arms a drag, and this method starts it once movement passes the system
        /// threshold. Group drags are started by their header's MouseMove with _isDragging already
        /// true, so for them this method only moves the ghost, scrolls and retargets.
        /// </summary>
        private void OnGlobalMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragType == DragType.None)
            {
                return;
            }

            // _dragType can be set without a node only in unexpected states, and without a node
            // there is nothing to drag.
            if (_dragItem == null && _dragFirstLevelGroup == null)
            {
                return;
            }

            // Both points are taken relative to _root, so delta is the pointer travel since the
            // press.
            Point current = e.GetPosition(_root);
            Vector delta = current - _dragStartPoint;

            if (!_isDragging)
            {
                // The press stays a click while both axes are under the system minimum. For
                // example, if the minimum were 4 on each axis, a travel of (3, 2) would return
                // here and (5, 0) would start the drag.
                if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                // Capturing on _root keeps move and release events coming to these handlers after
                // the pointer leaves the row that was pressed.
                _isDragging = true;
                _root.CaptureMouse();
                CreateGhost(current);
            }

            // Keeps the ghost 12 px right of the cursor and centred on it vertically, the same
            // offset CreateGhost used.
            if (_ghostElement != null)
            {
                Canvas.SetLeft(_ghostElement, current.X + 12);
                Canvas.SetTop(_ghostElement, current.Y - _ghostElement.ActualHeight / 2);
            }

            // The target is rebuilt from scratch on each move, so a stale highlight or index never
            // survives a move.
            AutoScroll(current);
            FindDropTarget(current);
        }

        /// <summary>
        /// Runs through PreviewMouseLeftButtonUp on _root, so it sees the release before any
        /// handler on the pressed row. Without a drag the release counts as a click on a header;
        /// with a drag the stored target is applied and all drag visuals are removed.
        /// </summary>
        private void OnGlobalMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A header press that never passed the threshold still has its pending group set, and
            // the release turns it into an expand or collapse toggle.
            if (!_isDragging)
            {
                // 非拖拽模式下的点击处理
                // 第一级组：头部区域点击 -> 切换折叠状态
                if (_pendingExpandGroup != null)
                {
                    _pendingExpandGroup.IsExpanded = !_pendingExpandGroup.IsExpanded;
                    _pendingExpandGroup = null;
                }

                // 第二级组：头部区域点击 -> 切换折叠状态
                if (_pendingExpandSubGroup != null)
                {
                    _pendingExpandSubGroup.IsExpanded = !_pendingExpandSubGroup.IsExpanded;
                    _pendingExpandSubGroup = null;
                }

                // This also clears a leaf press that was armed but never moved.
                ResetDrag();
                return;
            }

            // Capture is released before the drop so the collection changes and row rebuilds run
            // with normal mouse routing.
            _root.ReleaseMouseCapture();

            // Each drag kind requires its own node to be set. A kind whose node is missing falls
            // through with no change.
            if (_dragType == DragType.Leaf && _dragItem != null)
            {
                ExecuteLeafDrop();
            }
            else if (_dragType == DragType.FirstLevelGroup && _dragFirstLevelGroup != null)
            {
                ExecuteFirstLevelGroupDrop();
            }
            else if (_dragType == DragType.SecondLevelGroup && _dragFirstLevelGroup != null)
            {
                ExecuteSecondLevelGroupDrop();
            }

            // ResetDrag clears only state fields, so the ghost, insertion line and highlight have
            // to be removed first.
            RemoveGhost();
            HideDropLine();
            ClearGroupHighlight();
            ResetDrag();
        }

        /// <summary>
        /// Applies a leaf drop using _dropInsertIndex, a gap index taken before the leaf is
        /// removed. Within one group, [A,B,C,D] with B dragged to gap 3 removes B at 1, gives
        /// newIndex 2 and yields [A,C,B,D]. Gaps 1 and 2 are B's own position and change nothing.
        /// In both the same-group and cross-group cases, the index is capped at the first child
        /// that is not a visible leaf, so visible pages stay ahead of hidden ones.
        /// </summary>
        private void ExecuteLeafDrop()
        {
            if (_dropTargetGroup == null || _dropInsertIndex < 0 || _dragItem == null)
            {
                return;
            }

            // _dragSourceGroup is always set in the same press handler as _dragItem, so it is
            // non-null here.
            NavGroupItem sourceGroup = _dragSourceGroup!;
            NavLeafItem leaf = _dragItem;
            int insertIndex = _dropInsertIndex;

            if (_dropTargetGroup == sourceGroup)
            {
                // 同组重排
                int oldIndex = sourceGroup.Children.IndexOf(leaf);

                // oldIndex and oldIndex + 1 are the gaps on either side of the leaf itself, and
                // dropping there would leave the order as it was.
                if (oldIndex != insertIndex && oldIndex + 1 != insertIndex)
                {
                    sourceGroup.Children.RemoveAt(oldIndex);
                    // Removing the leaf shifts every later gap down by one. A gap after the old
                    // position therefore loses one, and a gap before it keeps its value.
                    int newIndex = insertIndex > oldIndex ? insertIndex - 1 : insertIndex;
                    // Clamps to [0, Count] so Insert cannot go out of range.
                    newIndex = Math.Max(0, Math.Min(newIndex, sourceGroup.Children.Count));

                    // Example: after removal the children are [B, C(hidden)] and newIndex is 2.
                    // The first non-visible child is at 1, so newIndex becomes 1 and the result is
                    // [B, A, C].
                    for (int i = 0; i < sourceGroup.Children.Count; i++)
                    {
                        if ((sourceGroup.Children[i] as NavLeafItem)?.IsVisible != true)
                        {
                            newIndex = Math.Min(i, newIndex);
                            break;
                        }
                    }

                    sourceGroup.Children.Insert(newIndex, leaf);
                    // IsChanged is set only when the order changed, so a drop on its own gap
                    // leaves a later SaveEntry call with nothing to write.
                    IsChanged = true;
                }
                return;
            }

            // 跨组移动
            sourceGroup.Children.Remove(leaf);
            
            // A collapsed target or a header drop gives the target's Count, which appends unless
            // the hidden-item cap below moves the leaf earlier.
            int targetInsertIndex = Math.Max(0, Math.Min(insertIndex, _dropTargetGroup.Children.Count));

            for (int i = 0; i < _dropTargetGroup.Children.Count; i++)
            {
                if ((_dropTargetGroup.Children[i] as NavLeafItem)?.IsVisible != true)
                {
                    targetInsertIndex = Math.Min(i, targetInsertIndex);
                    break;
                }
            }

            // The target's CollectionChanged handler builds the new row. Removal from the source
            // raised the matching Remove on the source's handler.
            _dropTargetGroup.Children.Insert(targetInsertIndex, leaf);
            // Expands the target so the moved leaf is visible where it landed.
            _dropTargetGroup.IsExpanded = true;
            // If the move emptied the source group, a placeholder page is added so the group still
            // shows a row.
            UpdateEmptyHint(sourceGroup);
            IsChanged = true;
        }

        /// <summary>
        /// Moves a first-level group with the same gap rules as leaves. Groups [G0,G1,G2,G3] with
        /// G0 dropped at gap 3 give Move(0, 2) and [G1,G2,G0,G3]. Groups.Move raises a Move
        /// notification, and OnGroupsCollectionChanged moves the matching panel row.
        /// </summary>
        private void ExecuteFirstLevelGroupDrop()
        {
            if (_dropTargetGroup == null || _dropInsertIndex < 0
                || _dragFirstLevelGroup == null || Groups == null)
            {
                return;
            }

            if (_dragFirstLevelGroup == _dropTargetGroup)
            {
                return;
            }

            // The finder's gap indexes are panel row positions, which match Groups positions.
            int oldIndex = Groups.IndexOf(_dragFirstLevelGroup);
            int insertIndex = _dropInsertIndex;

            // oldIndex is -1 when the dragged group is no longer in Groups, and the other two
            // cases are the group's own gaps.
            if (oldIndex < 0 || oldIndex == insertIndex || oldIndex + 1 == insertIndex)
            {
                return;
            }

            int newIndex = insertIndex > oldIndex ? insertIndex - 1 : insertIndex;
            Groups.Move(oldIndex, newIndex);
            IsChanged = true;
        }

        /// <summary>
        /// Reorders a sub-group within its own parent. FindSecondLevelGroupDropTarget only ever
        /// names the parent as the target, and the check below refuses any other target.
        /// </summary>
        private void ExecuteSecondLevelGroupDrop()
        {
            if (_dropTargetGroup == null || _dropInsertIndex < 0
                || _dragFirstLevelGroup == null || _dragSourceParentGroup == null)
            {
                return;
            }

            if (_dropTargetGroup != _dragSourceParentGroup)
            {
                return;
            }

            // The index comes from the parent's Children. The parent row's children panel mirrors
            // that collection row for row, so the finder's panel positions match it.
            int oldIndex = _dragSourceParentGroup.Children.IndexOf(_dragFirstLevelGroup);
            int insertIndex = _dropInsertIndex;

            if (oldIndex < 0 || oldIndex == insertIndex || oldIndex + 1 == insertIndex)
            {
                return;
            }

            int newIndex = insertIndex > oldIndex ? insertIndex - 1 : insertIndex;
            // The parent's Children Move notification is picked up by the CollectionChanged
            // handler from BuildGroupRow, which moves the panel row.
            _dragSourceParentGroup.Children.Move(oldIndex, newIndex);
            IsChanged = true;
        }

        /// <summary>
        /// Called when the pointer leaves _root. It does nothing unless a drag has actually
        /// started, so an armed leaf press that never moved stays armed.
        /// </summary>
        private void CancelDrag()
        {
            if (!_isDragging)
            {
                return;
            }

            _root.ReleaseMouseCapture();
            RemoveGhost();
            HideDropLine();
            ClearGroupHighlight();
            ResetDrag();
        }

        #endregion

        #region Ghost & Highlight
        /// <summary>
        /// Builds the floating label that follows the pointer. Its text is the dragged node's
        /// title. A hidden leaf gets no ghost, and neither does a drag kind whose node is missing.
        /// </summary>
        private void CreateGhost(Point startPos)
        {
            string? displayText = null;

            if (_dragType == DragType.Leaf && _dragItem != null)
            {
                if (!_dragItem.IsVisible)
                {
                    return;
                }

                displayText = _dragItem.Title;
            }
            else if (_dragType == DragType.FirstLevelGroup && _dragFirstLevelGroup != null)
            {
                displayText = _dragFirstLevelGroup.Title;
            }
            else if (_dragType == DragType.SecondLevelGroup && _dragFirstLevelGroup != null)
            {
                displayText = _dragFirstLevelGroup.Title;
            }
            else
            {
                return;
            }

            var ghostText = new TextBlock
            {
                Text = displayText,
                FontSize = 13,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 8, 0)
            };
            ghostText.SetForegroundKey(BrushKeys.C1);

            // 32 matches the first-level header height and 30 the sub-group header height.
            double ghostHeight = _dragType == DragType.FirstLevelGroup ? 32 : 30;

            // The width follows the list's viewport minus 16 px, so the ghost looks like a row of
            // the list.
            _ghostElement = new Border
            {
                CornerRadius = new CornerRadius(4),
                BorderThickness = new Thickness(1),
                Height = ghostHeight,
                Width = _scrollViewer.ActualWidth - 16,
                Child = ghostText,
                IsHitTestVisible = true
            };
            _ghostElement.SetBackgroundKey(BrushKeys.Gray4);

            // _root normally holds two children, the list and the overlay. A Canvas in third or
            // later position is the ghost layer, and otherwise a new one is made. Because the
            // Canvas is not hit-test visible, nothing inside it (the ghost included) can take the
            // pointer away from the rows below.
            if (_root.Children.Count <= 2 || !(_root.Children[^1] is Canvas))
            {
                var canvas = new Canvas
                {
                    IsHitTestVisible = false
                };
                Grid.SetRowSpan(canvas, 2);
                _root.Children.Add(canvas);
            }

            ((Canvas)_root.Children[^1]).Children.Add(_ghostElement);
            // Starts at the same offset OnGlobalMouseMove uses, so the ghost does not jump on the
            // first move.
            Canvas.SetLeft(_ghostElement, startPos.X + 12);
            Canvas.SetTop(_ghostElement, startPos.Y - ghostHeight / 2);
        }

        /// <summary>
        /// Removes the ghost and, when it was the Canvas's last child, the Canvas too, which
        /// returns _root to two children for the next CreateGhost check.
        /// </summary>
        private void RemoveGhost()
        {
            if (_ghostElement == null)
            {
                return;
            }

            if (_root.Children.Count > 2)
            {
                if (_root.Children[^1] is Canvas canvas)
                {
                    canvas.Children.Remove(_ghostElement);
                    if (canvas.Children.Count == 0)
                    {
                        _root.Children.Remove(canvas);
                    }
                }
            }

            _ghostElement = null;
        }

        #endregion

        #region Drag - Hit Testing

        /// <summary>
        /// Scrolls while the pointer is within 60 px of the viewport's top or bottom. Each move
        /// event scrolls a fifth of how far the pointer is inside that band. Y = 20 scrolls up by
        /// (60 - 20) / 5 = 8 px. With a 400 px viewport, Y = 390 scrolls down by (390 - 340) / 5 =
        /// 10 px. A pointer beyond the edge gives a larger step.
        /// </summary>
        private void AutoScroll(Point posInRoot)
        {
            // The pointer arrives in _root coordinates, and the edge bands are measured in the
            // scroll viewer.
            Point posInScrollViewer = _root.TranslatePoint(posInRoot, _scrollViewer);
            double viewHeight = _scrollViewer.ActualHeight;
            const double threshold = 60;

            if (posInScrollViewer.Y < threshold)
            {
                _scrollViewer.ScrollToVerticalOffset(
                    _scrollViewer.VerticalOffset - (threshold - posInScrollViewer.Y) / 5.0);
            }
            else if (posInScrollViewer.Y > viewHeight - threshold)
            {
                _scrollViewer.ScrollToVerticalOffset(
                    _scrollViewer.VerticalOffset + (posInScrollViewer.Y - (viewHeight - threshold)) / 5.0);
            }
        }

        /// <summary>
        /// Clears the old highlight, line and target before dispatching on the drag kind, so a move
        /// over empty space leaves no target and a release there does nothing. Leaf drags are the
        /// default branch.
        /// </summary>
        private void FindDropTarget(Point posInRoot)
        {
            ClearGroupHighlight();
            HideDropLine();
            _dropTargetGroup = null;
            _dropInsertIndex = -1;

            if (_dragType == DragType.FirstLevelGroup)
            {
                FindFirstLevelGroupDropTarget(posInRoot);
                return;
            }

            if (_dragType == DragType.SecondLevelGroup)
            {
                FindSecondLevelGroupDropTarget(posInRoot);
                return;
            }

            FindLeafDropTarget(posInRoot);
        }

        /// <summary>
        /// Walks the first-level rows in panel order and takes the row that contains the pointer.
        /// The pointer's side of that row's middle picks the gap before (i) or after (i + 1) it.
        /// For a row at top 100 with height 40, Y = 110 gives i and Y = 130 gives i + 1.
        /// </summary>
        private void FindFirstLevelGroupDropTarget(Point posInRoot)
        {
            if (Groups == null)
            {
                return;
            }

            for (int i = 0; i < _groupsPanel.Children.Count; i++)
            {
                if (!(_groupsPanel.Children[i] is Border groupContainer))
                {
                    continue;
                }

                if (!(groupContainer.Tag is NavGroupItem targetGroup))
                {
                    continue;
                }

                // Groups that cannot be dragged and hidden groups are never drop targets, so a
                // dragged group cannot be placed among them.
                if (!targetGroup.CanDrag || !targetGroup.IsVisible)
                {
                    continue;
                }

                // Maps the row's own bounds into _root space to compare them with the pointer.
                Rect grpRect = groupContainer.TransformToAncestor(_root)
                    .TransformBounds(new Rect(0, 0, groupContainer.ActualWidth, groupContainer.ActualHeight));

                if (grpRect.Contains(posInRoot))
                {
                    // Hovering the dragged group itself gives no target, and the loop goes on to
                    // the remaining rows.
                    if (targetGroup == _dragFirstLevelGroup)
                    {
                        continue;
                    }

                    _dropTargetGroup = targetGroup;
                    _highlightedBorder = groupContainer;
                    groupContainer.SetBackgroundKey(BrushKeys.Gray3);

                    double mid = grpRect.Top + grpRect.Height / 2;

                    if (posInRoot.Y < mid)
                    {
                        _dropInsertIndex = i;
                    }
                    else
                    {
                        _dropInsertIndex = i + 1;
                    }

                    return;
                }
            }

            // Below the last row the index becomes Groups.Count, meaning after the last group. The
            // untagged inline "new group" row at the end blocks this case.
            if (_groupsPanel.Children.Count > 0)
            {
                var last = _groupsPanel.Children[^1] as Border;
                if (last != null && last.Tag is NavGroupItem)
                {
                    Rect rect = last.TransformToAncestor(_root)
                        .TransformBounds(new Rect(0, 0, last.ActualWidth, last.ActualHeight));
                    if (posInRoot.Y > rect.Bottom)
                    {
                        _dropInsertIndex = Groups.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Finds a gap among the sibling sub-groups of the dragged one, in the parent's children
        /// panel. Rows are checked top to bottom. The first row whose top lies below the pointer
        /// gives the gap before that row, and a row containing the pointer gives the gap before or
        /// after it by its midpoint. Rows entirely above the pointer push the fallback gap past
        /// themselves.
        /// </summary>
        private void FindSecondLevelGroupDropTarget(Point posInRoot)
        {
            if (_dragSourceParentGroup == null)
            {
                return;
            }

            // 查找第二级组所在的第一级组容器
            Border? parentGroupContainer = null;
            StackPanel? parentChildrenPanel = null;
            // Only the parent's row is searched, since second-level drags never leave their
            // parent.
            foreach (var child in _groupsPanel.Children)
            {
                if (child is Border groupBorder && groupBorder.Tag is NavGroupItem g &&
                    g == _dragSourceParentGroup)
                {
                    parentGroupContainer = groupBorder;
                    parentChildrenPanel = FindChildrenPanel(groupBorder, g);
                    break;
                }
            }

            // FindChildrenPanel returns null if the row layout differs from what BuildGroupRow
            // builds, and then no target is set.
            if (parentGroupContainer == null || parentChildrenPanel == null)
            {
                return;
            }

            // Holds the gap just after the last row that lies wholly above the pointer, as a
            // double. It becomes the insert index when no row above or under the pointer is found.
            double groupStartY = 0;
            bool foundTarget = false;

            for (int i = 0; i < parentChildrenPanel.Children.Count; i++)
            {
                if (!(parentChildrenPanel.Children[i] is Border row))
                {
                    continue;
                }

                if (!(row.Tag is NavGroupItem sub))
                {
                    continue;
                }

                Rect rect = row.TransformToAncestor(_root)
                     .TransformBounds(new Rect(0, 0, row.ActualWidth, row.ActualHeight));

                // 跳过正在拖拽的组本身
                if (sub == _dragFirstLevelGroup)
                {
                    continue;
                }

                // 不在行内：若在行上方，insertIndex 停在当前组之前
                if (!rect.Contains(posInRoot))
                {
                    // Rows are in vertical order, so the first row whose top is below the pointer
                    // marks the gap the pointer sits in. With the pointer above the first row, for
                    // example in the parent header, the gap is 0.
                    if (posInRoot.Y < rect.Top)
                    {
                        // 高亮当前目标组
                        _highlightedBorder = row;
                        row.SetBackgroundKey(BrushKeys.Gray3);

                        _dropTargetGroup = _dragSourceParentGroup;
                        _dropInsertIndex = i;
                        foundTarget = true;
                        return;
                    }
                    // Example: rows 0 to 3 with row 1 being dragged and the pointer below all of
                    // them. groupStartY ends at 4, and the drop moves row 1 to the end.
                    groupStartY = i + 1;
                    continue;
                }
                else
                {
                    // 高亮当前组行
                    _highlightedBorder = row;
                    row.SetBackgroundKey(BrushKeys.Gray3);

                    // 设置插入目标为第一级组
                    _dropTargetGroup = _dragSourceParentGroup;

                    // 根据鼠标位置确定插入位置（在该组之前或之后）
                    double mid = rect.Top + rect.Height / 2;
                    if (posInRoot.Y < mid)
                    {
                        _dropInsertIndex = i;
                    }
                    else
                    {
                        _dropInsertIndex = i + 1;
                    }
                    foundTarget = true;
                    return;
                }
            }

            // Reached only when no row matched, which is the case of a pointer below every
            // sibling.
            if (!foundTarget)
            {
                // 没有找到目标组，在父组中最后经过的行之后插入
                _dropTargetGroup = _dragSourceParentGroup;
                _dropInsertIndex = (int)groupStartY;
            }
        }

        /// <summary>
        /// Picks the leaf drop target in two passes over the first-level rows. The first pass
        /// tracks which group is hovered for auto-expand. The second pass resolves the exact
        /// target: the end of a collapsed group, the end of a group whose header is hovered, a
        /// sub-group, or a gap among leaf rows. Leaves with CanMoveOut false may only land in their
        /// own group; other groups show a tip and get no target.
        /// </summary>
        private void FindLeafDropTarget(Point posInRoot)
        {
            NavGroupItem? hoverGroup = null;
            // Only visible groups are considered, so hovering a hidden group never starts the
            // expand timer.
            foreach (var child in _groupsPanel.Children)
            {
                if (!(child is Border groupContainer))
                {
                    continue;
                }

                if (!(groupContainer.Tag is NavGroupItem group) || !group.IsVisible)
                {
                    continue;
                }

                Rect grpRect = groupContainer.TransformToAncestor(_root)
                    .TransformBounds(new Rect(0, 0, groupContainer.ActualWidth, groupContainer.ActualHeight));

                if (grpRect.Contains(posInRoot))
                {
                    hoverGroup = group;
                    break;
                }
            }

            // The timer restarts only when the hovered group changes. Staying on one collapsed
            // group for a second therefore expands it, while moving across groups keeps resetting
            // the wait.
            if (_hoverTargetGroup != hoverGroup)
            {
                _autoExpandTimer?.Dispose();
                _autoExpandTimer = null;
                _hoverTargetGroup = hoverGroup;
                if (_hoverTargetGroup != null)
                {
                    StartAutoExpandTimer();
                }
            }

            for (int i = 0; i < _groupsPanel.Children.Count; i++)
            {
                if (!(_groupsPanel.Children[i] is Border groupContainer))
                {
                    continue;
                }

                if (!(groupContainer.Tag is NavGroupItem targetGroup) || !targetGroup.IsVisible)
                {
                    continue;
                }

                Rect grpRect = groupContainer.TransformToAncestor(_root)
                    .TransformBounds(new Rect(0, 0, groupContainer.ActualWidth, groupContainer.ActualHeight));

                // Only the group under the pointer is examined; the method returns from inside
                // this branch in every case.
                if (grpRect.Contains(posInRoot))
                {
                    // A collapsed group has no visible rows, so the drop can only append to it.
                    if (!targetGroup.IsExpanded)
                    {
                        // The outer test already ensures CanMoveOut is false, so the tip is always
                        // shown here.
                        if (_dragItem != null && !_dragItem.CanMoveOut && targetGroup != _dragSourceGroup)
                        {
                            if (!_dragItem.CanMoveOut)
                            {
                                ClawTipManager.Show((this.IsVisible ? this : Application.Current.MainWindow)!, TipPlacement.Mouse, "Claw.CanMoveOut");
                            }
                            return;
                        }

                        // A group whose first child is a sub-group takes leaves only through its
                        // sub-groups, so it gives no target while collapsed.
                        if (targetGroup.Children.Count > 0 && targetGroup.Children[0] is NavGroupItem)
                        {
                            return;
                        }

                        // Appends at Count. ExecuteLeafDrop may still move the leaf earlier,
                        // before the group's first hidden child.
                        _dropTargetGroup = targetGroup;
                        _dropInsertIndex = targetGroup.Children.Count;
                        _highlightedBorder = groupContainer;
                        groupContainer.SetBackgroundKey(BrushKeys.Gray3);
                        return;
                    }

                    // 展开状态：检查已展开的二级组
                    StackPanel? childrenPanel = FindChildrenPanel(groupContainer, targetGroup);
                    // childrenPanel is null only if the row layout does not match BuildGroupRow.
                    // Then no target is set.
                    if (childrenPanel != null)
                    {
                        Rect childrenPanelRect = childrenPanel.TransformToAncestor(_root)
                            .TransformBounds(new Rect(0, 0, childrenPanel.ActualWidth, childrenPanel.ActualHeight));

                        // A pointer outside the children panel is on this group's header, which
                        // means append to the group.
                        if (!childrenPanelRect.Contains(posInRoot))
                        {
                            if (_dragItem != null && !_dragItem.CanMoveOut && targetGroup != _dragSourceGroup)
                            {
                                if (!_dragItem.CanMoveOut)
                                {
                                    ClawTipManager.Show((this.IsVisible ? this : Application.Current.MainWindow)!, TipPlacement.Mouse, "Claw.CanMoveOut");
                                }
                                return;
                            }

                            _dropTargetGroup = targetGroup;
                            _dropInsertIndex = targetGroup.Children.Count;
                            _highlightedBorder = groupContainer;
                            groupContainer.SetBackgroundKey(BrushKeys.Gray3);
                            return;
                        }

                        // Checks second-level group rows first, because a pointer inside a
                        // sub-group row belongs to that sub-group and not to the outer group.
                        foreach (var childChild in childrenPanel.Children)
                        {
                            if (childChild is Border row)
                            {
                                if (!(row.Tag is NavGroupItem subGroup))
                                {
                                    continue;
                                }

                                Rect subRect = row.TransformToAncestor(_root)
                                    .TransformBounds(new Rect(0, 0, row.ActualWidth, row.ActualHeight));

                                if (subRect.Contains(posInRoot))
                                {
                                    // CanMoveOut is checked against the sub-group here, so a
                                    // pinned leaf cannot enter a sub-group other than its own.
                                    if (_dragItem != null && !_dragItem.CanMoveOut && subGroup != _dragSourceGroup)
                                    {
                                        if (!_dragItem.CanMoveOut)
                                        {
                                            ClawTipManager.Show((this.IsVisible ? this : Application.Current.MainWindow)!, TipPlacement.Mouse, "Claw.CanMoveOut");
                                        }
                                        return;
                                    }

                                    // 查找二级组内部的三级组 childrenPanel（如果有）
                                    StackPanel? subChildrenPanel = null;
                                    // A sub-group row is outerBorder, then a StackPanel, then the
                                    // header Border (whose Child is a Grid) and the children
                                    // Border (whose Child is a StackPanel). The first Border with
                                    // a StackPanel child is therefore the sub-group's leaf list.
                                    if (row.Child is StackPanel subStackPanel)
                                    {
                                        foreach (var subChild in subStackPanel.Children)
                                        {
                                            if (subChild is Border subBorder)
                                            {
                                                if (subBorder.Child is StackPanel subSp)
                                                {
                                                    subChildrenPanel = subSp;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // A collapsed sub-group gets an append and a one-second
                                    // auto-expand. The timer callback opens _hoverTargetGroup
                                    // first and turns to this sub-group only because the outer
                                    // group is already expanded.
                                    if (subChildrenPanel == null || !subGroup.IsExpanded)
                                    {
                                        // 二级组折叠 → 放入二级组自身末尾
                                        if (_hoverTargetSubGroup != subGroup)
                                        {
                                            _autoExpandTimer?.Dispose();
                                            _autoExpandTimer = null;
                                            _hoverTargetSubGroup = subGroup;
                                            StartAutoExpandTimer();
                                        }

                                        _dropTargetGroup = subGroup;
                                        _dropInsertIndex = subGroup.Children.Count;
                                        _highlightedBorder = row;
                                        row.SetBackgroundKey(BrushKeys.Gray3);
                                        return;
                                    }

                                    // 二级组展开 → 检查三级组列表区域
                                    Rect subChildrenRect = subChildrenPanel.TransformToAncestor(_root)
                                        .TransformBounds(new Rect(0, 0, subChildrenPanel.ActualWidth, subChildrenPanel.ActualHeight));

                                    // The timer is also restarted for an expanded sub-group. When
                                    // it fires, it finds the sub-group already expanded and
                                    // changes nothing.
                                    if (_hoverTargetSubGroup != subGroup)
                                    {
                                        _autoExpandTimer?.Dispose();
                                        _autoExpandTimer = null;
                                        _hoverTargetSubGroup = subGroup;
                                        StartAutoExpandTimer();
                                    }

                                    // Highlight and target are set before the index, so a pointer
                                    // over the sub-group header still targets it with an append.
                                    _dropTargetGroup = subGroup;
                                    _highlightedBorder = row;
                                    row.SetBackgroundKey(BrushKeys.Gray3);

                                    if (!subChildrenRect.Contains(posInRoot))
                                    {
                                        _dropInsertIndex = subGroup.Children.Count;
                                        return;
                                    }

                                    // The raw gap comes from the leaf rows' midpoints.
                                    // ClampToAllowedRange then rejects gaps inside the protected
                                    // head or the hidden tail, and a rejected gap leaves
                                    // _dropInsertIndex at -1, so the drop is ignored while the
                                    // highlight still shows.
                                    int subLeafIndex = GetInsertIndexInPanelFromPoint(subChildrenPanel, posInRoot, subGroup);
                                    subLeafIndex = ClampToAllowedRange(subLeafIndex, subGroup);
                                    if (subLeafIndex >= 0)
                                    {
                                        _dropInsertIndex = subLeafIndex;
                                        UpdateDropLineForPanelFromPoint(subChildrenPanel, subLeafIndex, subGroup);
                                    }
                                    return;
                                }
                            }
                        }

                        // Reached with the pointer inside the children panel but on no sub-group
                        // row, which means among the group's own leaf rows.
                        if (_dragItem != null && !_dragItem.CanMoveOut && targetGroup != _dragSourceGroup)
                        {
                            if (!_dragItem.CanMoveOut)
                            {
                                ClawTipManager.Show((this.IsVisible ? this : Application.Current.MainWindow)!, TipPlacement.Mouse, "Claw.CanMoveOut");
                            }
                            return;
                        }

                        // 目标在该组之下
                        _dropTargetGroup = targetGroup;
                        // The target is set before the clamp, so a rejected gap keeps the
                        // highlight and target but leaves the index at -1, and no drop happens.
                        int leafInsertIndex = GetInsertIndexInPanelFromPoint(childrenPanel, posInRoot, targetGroup);
                        leafInsertIndex = ClampToAllowedRange(leafInsertIndex, targetGroup);
                        if (leafInsertIndex >= 0)
                        {
                            _dropInsertIndex = leafInsertIndex;
                            UpdateDropLineForPanelFromPoint(childrenPanel, leafInsertIndex, targetGroup);
                        }
                        return;
                    }
                }
            }
        }

        #endregion

        #region Visual Tree Helpers

        /// <summary>
        /// Finds a group's leaf or sub-group list through the layout BuildGroupRow creates: the
        /// row's StackPanel holds the header (a Grid) and a Border tagged with the group whose
        /// Child is the list. Returns null when no such Border exists.
        /// </summary>
        private StackPanel? FindChildrenPanel(Border groupBorder, NavGroupItem group)
        {
            if (!(groupBorder.Child is StackPanel mainStack))
            {
                return null;
            }

            foreach (var child in mainStack.Children)
            {
                if (!(child is Border bd))
                {
                    continue;
                }

                if (!(bd.Child is StackPanel cp))
                {
                    continue;
                }

                // The Tag check tells the children container apart from any other Border with a
                // StackPanel child.
                if (bd.Tag == group)
                {
                    return cp;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns a pointer Y into a leaf gap by counting leaf rows whose middle lies above the
        /// pointer. With rows at tops 0, 32 and 64 and height 32 (middles 16, 48 and 80), Y = 50
        /// passes the first two and returns 2. Sub-group rows are skipped and not counted.
        /// </summary>
        private int GetInsertIndexInPanelFromPoint(StackPanel panel, Point posInRoot, NavGroupItem group)
        {
            int index = 0;
            foreach (var child in panel.Children)
            {
                if (child is Border row)
                {
                    if (row.Tag is NavGroupItem)
                    {
                        continue; // skip sub-group headers
                    }

                    Rect rect = row.TransformToAncestor(_root)
                        .TransformBounds(new Rect(0, 0, row.ActualWidth, row.ActualHeight));

                    if (posInRoot.Y < rect.Top + rect.Height / 2)
                    {
                        return index;
                    }

                    index++;
                }
            }
            // Below every leaf row the result is the model's full Count, which means append.
            return group.Children.Count;
        }

        /// <summary>
        /// Places the insertion line in this control's coordinates, which the adorner uses, not
        /// _root's. The line starts 50 px into the panel and ends 4 px short of its right edge, and
        /// it is at least 20 px long. Its Y is the top of the leaf at insertIndex, the bottom of
        /// the last leaf for an append, or 4 px below the panel top when the panel has no leaves.
        /// Only leaf rows count, matching GetInsertIndexInPanelFromPoint.
        /// </summary>
        private void UpdateDropLineForPanelFromPoint(StackPanel panel, int insertIndex, NavGroupItem group)
        {
            if (_adorner == null || _adornerLayer == null)
            {
                return;
            }

            var leafBorders = new List<Border>();
            foreach (var child in panel.Children)
            {
                if (child is Border row)
                {
                    if (row.Tag is NavLeafItem)
                    {
                        leafBorders.Add(row);
                    }
                }
            }

            Point panelOrigin = panel.TransformToAncestor(this).Transform(new Point(0, 0));
            double x1 = panelOrigin.X + 50;
            double x2 = panelOrigin.X + panel.ActualWidth - 4;

            double y;
            if (insertIndex < leafBorders.Count)
            {
                y = leafBorders[insertIndex]
                    .TransformToAncestor(this).Transform(new Point(0, 0)).Y;
            }
            else if (leafBorders.Count > 0)
            {
                Border last = leafBorders[^1];
                y = last.TransformToAncestor(this)
                    .Transform(new Point(0, last.ActualHeight)).Y;
            }
            else
            {
                y = panelOrigin.Y + 4;
            }

            _adorner.X1 = x1;
            // On a panel narrower than 54 px, x2 would come before x1, and the 20 px minimum keeps
            // the line visible.
            _adorner.X2 = Math.Max(x1 + 20, x2);
            _adorner.Y = y;
            _adorner.Visibility = Visibility.Visible;
            // Update asks the adorner layer to redraw with the new coordinates.
            _adornerLayer.Update();
        }

        #endregion

        #region Drop Line

        /// <summary>
        /// 将插入索引夹紧到允许范围内，超出范围返回 -1
        /// 头部保护区: 不能插入到 ProtectedHeadCount 之前
        /// 尾部保护区: 不能插入到 Count - ProtectedTailCount 之后
        /// </summary>
        private static int ClampToAllowedRange(int insertIndex, NavGroupItem targetGroup)
        {
            // Example: Count 5, head 1 and tail 2 give legal gaps 1 to 3, so 0 and 4 return -1 and
            // 3 is kept. The hide and show icons move ProtectedTailCount up and down, so the tail
            // is the run of hidden pages at the end.
            int totalCount = targetGroup.Children.Count;
            int headCount = targetGroup.ProtectedHeadCount;
            int tailCount = targetGroup.ProtectedTailCount;

            // 最小合法插入位置 = ProtectedHeadCount
            int minLegal = headCount;
            int maxLegal = totalCount - tailCount;

            // When the protected regions overlap, for example Count 2, head 1 and tail 2 give min
            // 1 and max 0, no gap is legal.
            if (minLegal > maxLegal)
            {
                return -1;
            }

            if (insertIndex < minLegal || insertIndex > maxLegal)
            {
                return -1;
            }

            return insertIndex;
        }

        /// <summary>
        /// Only collapses the adorner; it stays in the layer for the next drag.
        /// </summary>
        private void HideDropLine()
        {
            if (_adorner != null)
            {
                _adorner.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Highlight & Auto Expand

        /// <summary>
        /// Paints the row back with Gray2, the background BuildGroupRow gives first-level rows,
        /// whatever kind of row was highlighted.
        /// </summary>
        private void ClearGroupHighlight()
        {
            if (_highlightedBorder != null)
            {
                _highlightedBorder.SetBackgroundKey(BrushKeys.Gray2);
            }

            _highlightedBorder = null;
        }

        /// <summary>
        /// Starts a one-shot System.Threading.Timer: 1000 ms due time and an Infinite period. Its
        /// callback runs on a pool thread, so the expansion goes through the dispatcher. The
        /// callback reads the hover fields when it fires, not when the timer starts, and it does
        /// nothing once the leaf drag has ended.
        /// </summary>
        private void StartAutoExpandTimer()
        {
            _autoExpandTimer?.Dispose();
            _autoExpandTimer = new Timer(_ =>
            {
                Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    if (!_isDragging || _dragType != DragType.Leaf)
                    {
                        return;
                    }

                    // The first-level group has priority. A sub-group is expanded only when its
                    // parent is already open or no group is hovered.
                    if (_hoverTargetGroup != null && !_hoverTargetGroup.IsExpanded)
                    {
                        _hoverTargetGroup.IsExpanded = true;
                    }
                    else if (_hoverTargetSubGroup != null && !_hoverTargetSubGroup.IsExpanded)
                    {
                        _hoverTargetSubGroup.IsExpanded = true;
                    }
                }));
            }, null, 1000, Timeout.Infinite);
        }

        #endregion

        /// <summary>
        /// Returns every drag field to idle and stops the expand timer. Visual cleanup belongs to
        /// the callers.
        /// </summary>
        private void ResetDrag()
        {
            _dragType = DragType.None;
            _dragItem = null;
            _dragSourceGroup = null;
            _dragFirstLevelGroup = null;
            _dragSourceParentGroup = null;
            _pendingExpandGroup = null;
            _pendingExpandSubGroup = null;
            _isDragging = false;
            _dropTargetGroup = null;
            _dropInsertIndex = -1;
            _hoverTargetGroup = null;
            _hoverTargetSubGroup = null;
            _autoExpandTimer?.Dispose();
            _autoExpandTimer = null;
        }

        #region UI Construction

        /// <summary>
        /// Builds the footer: restore on the left, save and cancel on the right. DockPanel places
        /// the first right-docked child outermost, so save ends up at the far right with cancel to
        /// its left. LastChildFill is false so the last button is not stretched.
        /// </summary>
        private FrameworkElement BuildTailer()
        {
            DockPanel dockPanel = new DockPanel
            {
                LastChildFill = false
            };

            var restoreButton = new WeldalioSecondaryButton();
            UiTextExtension.set_ui_text(restoreButton, "Claw.RestoreDefault");
            dockPanel.AddChild(restoreButton, Dock.Left);
            restoreButton.HorizontalAlignment = HorizontalAlignment.Left;
            restoreButton.Click += OnRestoreButtonClick;

            var saveButton = new WeldalioPrimaryButton()
            {
                Margin = new Thickness(12, 0, 12, 0),
            };
            UiTextExtension.set_ui_text(saveButton, "Claw.Save");
            dockPanel.AddChild(saveButton, Dock.Right);
            saveButton.Click += OnSaveBtnClick;

            var cancelButton = new WeldalioSecondaryButton();
            UiTextExtension.set_ui_text(cancelButton, "Claw.Cancel");
            dockPanel.AddChild(cancelButton, Dock.Right);
            cancelButton.Click += OnCancleBtnClick;


            return dockPanel;
        }

        /// <summary>
        /// 保存条目
        /// </summary>
        private void OnSaveBtnClick(object sender, RoutedEventArgs e)
        {
            // Saves only when IsChanged is set, then closes the hosting window.
            SaveEntry();
            Window.GetWindow(this).Close();
        }

        private void OnCancleBtnClick(object sender, RoutedEventArgs e)
        {
            // After this, a SaveEntry call from anywhere returns without writing, although the
            // edited Groups stay in memory.
            IsChanged = false;
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// 保存储存对应数据
        /// </summary>
        public void SaveEntry()
        {
            // Writes the edited tree to IClawEntry in two steps. First a summary of first-level
            // groups and their sub-groups, then one page collection per node that holds pages.
            // Each stored collection is followed by a ClawEntryEvent with the node's id, and Save
            // runs last.
            if (!IsChanged)
            {
                return;
            }
            // The flag is cleared before writing, so the dirty state does not outlive this call.
            IsChanged = false;
            // 将分组信息存储到context中
            IClawEntry entry = WeldalioContext.GetInterface<IClawEntry>()!;
            // SubEntries lists only second-level groups; leaf pages are left out of this summary.
            // A group holding only pages gets an empty list, and one with null Children gets null.
            entry.SetAllEntries(Groups.Select(item => new Context.EntryNode
            {
                IsVisible = item.IsVisible,
                UniqueId = item.UniqueId,
                Key = item.Title,
                SubEntries = item.Children?.OfType<NavGroupItem>().Select(subItem => new Context.EntryNode
                {
                    IsVisible = subItem.IsVisible,
                    UniqueId = subItem.UniqueId,
                    Key = subItem.Title,
                }).ToList(),
            }));
            // The second pass stores pages. A group with no children gets an empty collection
            // under its own id and title. A group holding pages gets one collection in child
            // order.
            foreach (var item in Groups)
            {
                DragTabItemCollection collection = new DragTabItemCollection();
                if (!item.Children.Any())
                {
                    entry.SetClawEntryCollection(item.UniqueId, collection, item.Title);
                    AggregatorInstance.EventAggregator.Publisher(new ClawEntryEvent() { EntryName = item.UniqueId });
                    continue;
                }
                var isInnerChildren = false;
                foreach (var childItem in item.Children)
                {
                    // For a parent of sub-groups, each sub-group's pages are stored under the
                    // sub-group's id with an empty title.
                    if (childItem is NavGroupItem multiItem)
                    {
                        DragTabItemCollection innerCollection = new DragTabItemCollection();
                        foreach (var childNode in multiItem.Children)
                        {
                            SaveEntry(childNode, ref innerCollection);
                        }
                        entry.SetClawEntryCollection(multiItem.UniqueId, innerCollection, "");
                        AggregatorInstance.EventAggregator.Publisher(new ClawEntryEvent() { EntryName = multiItem.UniqueId });
                        isInnerChildren = true;
                    }
                    else
                    {
                        SaveEntry(childItem, ref collection);
                    }
                }

                // A parent whose children include a sub-group stores nothing under its own id;
                // only its sub-groups get collections.
                if (!isInnerChildren)
                {
                    entry.SetClawEntryCollection(item.UniqueId, collection, item.Title);
                    AggregatorInstance.EventAggregator.Publisher(new ClawEntryEvent() { EntryName = item.UniqueId });
                }
            }
            WeldalioContext.GetInterface<IClawEntry>()?.Save();
        }
        /// <summary>
        /// Sorts one leaf's data model into the visible (Selected) or hidden (Unselected) list,
        /// keeping the tree order. Nodes without a DragTabItemDataModel Tag are skipped, including
        /// the placeholder pages UpdateEmptyHint adds.
        /// </summary>
        private void SaveEntry(NavNodeBase item, ref DragTabItemCollection collection)
        {
            if (item is not NavLeafItem leaf
                || leaf.Tag is not DragTabItemDataModel dataModel)
            {
                return;
            }
            // Copies the edited title into the shared model before storing, which is how renames
            // reach the saved data.
            dataModel.FullName = item.Title;
            if (leaf.IsVisible)
            {
                collection.SelectedItemKey.Add(dataModel);
            }
            else
            {
                collection.UnselectedItemKey.Add(dataModel);
            }
        }

        /// <summary>
        /// 恢复到默认状态
        /// </summary>
        private void OnRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            // Only arms the restore and opens the dialog. The work happens in the overlay's
            // confirm callback, which checks _pendingKind.
            _pendingKind = DeleteKind.restore;
            _viewModel.MainTitle = $"恢复\u201c\u76ee\u5f55\u8bbe\u7f6e\u201d\u5230\u9ed8\u8ba4\u72b6\u6001？";
            _viewModel.SubTitle = $"\u6b64\u64cd\u4f5c\u5c06\u6c38\u4e45\u5220\u9664\u6240\u6709\u81ea\u5b9a\u4e49\u76ee\u5f55和自定义页面且无法恢复，请去确认" ;
            _viewModel.ConfirmContent = $"确认卸载"; 
            // The overlay covers the list, so no other click can land until the dialog closes.
            _deleteOverlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Header row with the title on the left. The "new page" button appears on the right only
        /// when the LumiSystemSupport and PrimaryModeRuntime checks pass, and they are evaluated
        /// once, when the header is built.
        /// </summary>
        private Border BuildHeader()
        {
            var titleBlock = new TextBlock
            {
                FontSize = 14,
                FontWeight = FontWeights.SemiBold,
                VerticalAlignment = VerticalAlignment.Center
            };
            UiTextExtension.set_ui_text(titleBlock, "Claw.EntrySetting");
            titleBlock.SetForegroundKey(BrushKeys.C1);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Grid.SetColumn(titleBlock, 0);
            grid.Children.Add(titleBlock);

            if (LumiSystemSupport.IsLumiEnabledAtStartup() && PrimaryModeRuntime.IsLumiChild)
            {
                var addNewPageButton = new WeldalioPrimaryButton();
                UiTextExtension.set_ui_text(addNewPageButton, "Claw.NewPage");
                Grid.SetColumn(addNewPageButton, 1);
                grid.Children.Add(addNewPageButton);
                addNewPageButton.HorizontalAlignment = HorizontalAlignment.Right;
                addNewPageButton.Click += OnNewPageClick;
            }

            var border = new Border
            {
                Padding = new Thickness(12, 8, 12, 8)
            };
            border.Child = grid;
            border.SetBackgroundKey(BrushKeys.F1);
            return border;
        }

        /// <summary>
        /// The header button opens the inline editor for a new first-level group.
        /// </summary>
        private void OnNewPageClick(object sender, RoutedEventArgs e)
        {
            ShowInlineCreateGroup();
        }

        #region 新建组逻辑
        /// <summary>
        /// 创建新组的行内编辑
        /// </summary>
        private void ShowInlineCreateGroup()
        {
            // Shows a temporary editor row at the end of the group list for naming a new group,
            // one at a time. Confirming adds a group holding one placeholder page; cancel, Escape
            // or focus moving elsewhere removes the row. Escape-to-close on the window is turned
            // off while the editor is open.
            if (_isAddNewPage)
            {
                return;
            }
            _isAddNewPage = true;
            var folderIcon = new WeldalioIcon("DrawingGroup.Claw.EntryFolder")
            {
                IconStretch = Stretch.None,
                IconFillHoverKey = BrushKeys.C2,
                Margin = new Thickness(0, 0, 6, 0)
            };

            // Group names are limited to four characters, the same limit as renaming an existing
            // group.
            var textBox = new WeldalioStatisticsTextBox
            {
                Width = 100,
                CornerRadius = new CornerRadius(4),
                MaxLength = 4,
                PreviewText = "新建目录" 
            };
            textBox.SetBorderBrushKey(BrushKeys.Gray2);
            textBox.SetBackgroundKey(BrushKeys.L5);
            textBox.SetForegroundKey(BrushKeys.Gray10);

            // Assigned only after the row is built, further down. OnCancel and OnComfirm check it
            // because they can run before that through key or focus handlers.
            Border rowBorderRef = null;

            // Enter 确认，Escape 取消
            textBox.PreviewKeyDown += (s, e) =>
            {
                // Enter confirms and Escape cancels at the preview stage, and marking them handled
                // keeps the keys from reaching the window.
                if (e.Key == Key.Enter)
                {
                    // 确定
                    OnComfirm();
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    OnCancel();
                    e.Handled = true;
                }
            };

            textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    OnCancel();
                    e.Handled = true;
                }
            };
            // Removes the editor row, if it exists, and gives the window back its Escape-to-close
            // behaviour.
            void OnCancel()
            {
                if (rowBorderRef != null)
                {
                    _groupsPanel.Children.Remove(rowBorderRef);
                }
                _isAddNewPage = false;
                (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = true;
            }
            // Whitespace-only names are ignored, and the editor stays open. A confirmed name is
            // trimmed, and the group and its first page get separate ids made of the prefix and a
            // Guid with dashes turned into underscores. The page carries a DragTabItemDataModel
            // Tag, so SaveEntry stores it like any other page.
            void OnComfirm()
            {
                if (string.IsNullOrWhiteSpace(textBox.Text))
                {
                    return;
                }

                // The change flag is set before the model changes, so the new group is saved even
                // if nothing else is edited.
                IsChanged = true;
                // 新增目录时，生成自定义的目录，前缀和未前置目录算同一类型
                string prefix = WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
                var newGroup = new NavGroupItem
                {
                    CanDelete = true,
                    CanDrag = true,
                    CanHide = true,
                    Title = textBox.Text.Trim(),
                    IsExpanded = false,
                    UniqueId = $"{prefix}{Guid.NewGuid().ToString().Replace('-','_')}"
                };
                string uniqueId = $"{prefix}{Guid.NewGuid().ToString().Replace('-', '_')}";
                NavLeafItem content = new NavLeafItem()
                {
                    Tag = new DragTabItemDataModel() { Name = uniqueId, FullName = "新页面1" },
                    CanMoveOut = true,
                    IsEmptyPage = true,
                    CanDelete = true,
                    CanHide = true,
                    Title = $"新页面1",
                    UniqueId = uniqueId
                };
                // A new group always starts with one page, so it never shows empty.
                newGroup.Children.Add(content);
                // 找到开始隐藏的项目，将自定义目录和页面插入其前       
                var hiddenStartIndex= Groups?.FindIndex(x => !x.IsVisible);
                // Example: Groups [A, B, C(hidden)] give index 2 and [A, B, New, C], so the new
                // group stays ahead of hidden ones. No hidden group, or a null Groups, means
                // append.
                if (hiddenStartIndex == -1 || hiddenStartIndex == null)
                {
                    Groups?.Add(newGroup);
                }
                else
                {
                    Groups?.Insert( hiddenStartIndex.Value, newGroup); 
                }
                // The Groups insert already added the real row through OnGroupsCollectionChanged.
                // The editor row was last in the panel, so real rows still line up with Groups
                // positions after it is removed.
                if (rowBorderRef != null)
                {
                    _groupsPanel.Children.Remove(rowBorderRef);
                }
                _isAddNewPage = false;
                (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = true;
            }
            // The shared cancel and confirm buttons run the same actions as Escape and Enter.
            var btnTuple = CreateCancleConfirmBtn(() =>
            {
                OnCancel();
            }, () =>
            {
                OnComfirm();
            });
            var cancelBtn = btnTuple.Item1;
            var confirmBtn = btnTuple.Item2;
            // The confirm button is enabled only while the box has text, and it starts disabled
            // below.
            textBox.TextChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    confirmBtn.IsEnabled = false;
                }
                else
                {
                    confirmBtn.IsEnabled = true;
                }
            };
            cancelBtn.Visibility = Visibility.Visible;
            confirmBtn.Visibility = Visibility.Visible;
            confirmBtn.IsEnabled = false;
            var actionPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
            };
            actionPanel.Children.Add(folderIcon);
            actionPanel.Children.Add(textBox);
            actionPanel.Children.Add(cancelBtn);
            actionPanel.Children.Add(confirmBtn);

            // The 28 px first column matches the chevron column of group headers, so the editor's
            // icon lines up with existing folder icons.
            var grid = new Grid { Height = 32 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(28) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid.SetColumn(actionPanel, 1);
            grid.Children.Add(actionPanel);
            var rowBorder = new Border
            {
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(0, 0, 4, 0)
            };
            rowBorder.Child = grid;
            rowBorderRef = rowBorder;
            // The row has no Tag, so every drag hit-test loop skips it.
            _groupsPanel.Children.Add(rowBorder);

            // 自动聚焦
            textBox.Focus();
            // 焦点丢失自动取消
            textBox.LostKeyboardFocus += (s, e) => {
                // Moving focus to the confirm button keeps the editor open so the click can
                // confirm.
                if (e.NewFocus == confirmBtn)
                {
                    return;
                }
                OnCancel();
            };

            // 临时复写escape方法，不然没有输入文字就按esc会直接退出当前弹窗
            (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = false;
            // A second TextChanged handler with the same enable rule.
            textBox.TextChanged += (s, e) =>
            {
                confirmBtn.IsEnabled = textBox.Text.Length > 0;
            };
        }
        #endregion

        /// <summary>
        /// True while the inline new-group editor is on screen. ShowInlineCreateGroup returns early
        /// when it is set.
        /// </summary>
        private bool _isAddNewPage = false;

        /// <summary>
        /// 构建一个全屏的删除拦截遮罩。
        /// 放在 _root 最顶层，有删除或恢复操作时设为 Visible 并拦截后续所有鼠标事件。
        /// </summary>
        private Grid BuildDeleteOverlay()
        {
            // The view model is created here, so it exists before any row's delete icon can write
            // to it.
            _viewModel = new();
            // The transparent background makes the whole overlay hit-testable, so it blocks clicks
            // to the list below while shown.
            var overlay = new Grid
            {
                Background = Brushes.Transparent
            };

            var view = new EntryConfirmDialog()
            {
                DataContext = _viewModel,
            };
            // Cancel drops the pending request and hides the overlay without touching the model.
            view.OnCancle = () => {
               
                _pendingKind = DeleteKind.None;
                _pendingDeleteLeaf = null;
                _pendingDeleteLeafGroup = null;
                _pendingDeleteGroup = null;
                overlay.Visibility = Visibility.Collapsed; 

            };
            // Confirm hides the overlay first, then acts on _pendingKind, then clears all pending
            // fields, whichever branch ran.
            view.OnComfirm = () => {

                overlay.Visibility = Visibility.Collapsed;

                if (_pendingKind == DeleteKind.restore)
                {
                    // Walks backwards so RemoveAt never shifts a group that has not been visited
                    // yet.
                    for (int i = Groups.Count - 1; i >= 0; i--)
                    {
                        var group = Groups[i];
                        if (group != null)
                        {
                            // Groups with the user prefix are user-created and are removed
                            // outright; every other group is shown and collapsed.
                            if (group.UniqueId.StartsWith(_clawEntryPrefix))
                            {
                                Groups.RemoveAt(i);
                            }
                            else
                            {
                                group.IsVisible = true;
                                group.IsExpanded = false;
                                var leafInFirstChildren = group.Children?.FirstOrDefault();

                                // A group whose first child is a sub-group is treated as holding
                                // only sub-groups, and each of them is restored.
                                if (leafInFirstChildren is NavGroupItem)
                                {
                                    for (int j = group.Children.Count - 1; j >= 0; j--)
                                    {
                                        var subGroup = group.Children[j] as NavGroupItem;
                                        if (subGroup != null)
                                        {
                                            // Backwards again so leaf removals keep the remaining
                                            // indexes valid. User-created pages go and the others
                                            // are shown.
                                            for (int k = subGroup.Children.Count - 1; k >= 0; k--)
                                            {
                                                var leaf = subGroup.Children[k] as NavLeafItem;
                                                if (leaf != null)
                                                {
                                                    if (leaf.UniqueId.StartsWith(_clawEntryPrefix))
                                                    {
                                                        subGroup.Children.RemoveAt(k);
                                                    }
                                                    else
                                                    {
                                                        leaf.IsVisible = true;
                                                    }
                                                }
                                            }
                                            subGroup.IsExpanded = false;
                                            subGroup.IsVisible = true;
                                            // Every page is now visible, so the hidden tail is
                                            // empty. AjustGroupSort rebuilds the count from the
                                            // default config.
                                            subGroup.ProtectedTailCount = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    // Same restore for a group that holds pages directly: reset
                                    // the tail count, drop user pages and show the rest.
                                    group.ProtectedTailCount = 0;
                                    for (int j = group.Children.Count - 1; j >= 0; j--)
                                    {
                                        NavLeafItem leaf = group.Children[j] as NavLeafItem;
                                        if (leaf != null)
                                        {
                                            if (leaf.UniqueId.StartsWith(_clawEntryPrefix))
                                            {
                                                group.Children.RemoveAt(j);
                                            }
                                            else
                                            {
                                                leaf.IsVisible = true; 
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // 重排序 - 使用Move方法确保UI正确刷新
                    IClawEntry entry = WeldalioContext.GetInterface<IClawEntry>()!;
                    // Applies the default order by moving each default entry's group into slot i
                    // in turn. Groups [X, A, B] with defaults [A, B] go through Move(1, 0) to [A,
                    // X, B], then Move(2, 1) to [A, B, X]. Groups not in the defaults end up after
                    // them.
                    var defaultEntries = entry.GetDefaultEntries();
                    for (int i = 0; i < defaultEntries.Count; i++)
                    {
                        // 第一级移动：确保第一级目录顺序正确
                        var firstLevelCurrentIndex = Groups.FindIndex(item =>
                            item.UniqueId == defaultEntries[i].UniqueId);
                        // -1 means the default entry has no group left in the list, and equal
                        // indexes mean it is already in place.
                        if (firstLevelCurrentIndex != -1 && firstLevelCurrentIndex != i)
                        {
                            Groups.Move(firstLevelCurrentIndex, i);
                        }
                        // Titles are reset to the default keys together with the order.
                        Groups[i].Title = defaultEntries[i].Key;

                        // 第二级移动：确保第二级目录顺序正确
                        for (int j = 0; j < defaultEntries[i].SubEntries?.Count; j++)
                        {
                            // Sub-groups are ordered the same way inside slot i, by matching
                            // UniqueId against the default sub-entries.
                            var secondLevelCurrentIndex = Groups[i].Children.FindIndex(item =>
                                item.UniqueId == defaultEntries[i].SubEntries[j].UniqueId);
                            if (secondLevelCurrentIndex != -1 && secondLevelCurrentIndex != j)
                            {
                                Groups[i].Children.Move(secondLevelCurrentIndex, j);
                            }
                            Groups[i].Children[j].Title = defaultEntries[i].SubEntries[j].Key;
                            // The as-cast passes null for a child that is a page, and
                            // AjustGroupSort returns at once for null.
                            AjustGroupSort(Groups[i].Children[j] as NavGroupItem);
                        }

                        // For a group holding sub-groups this call changes nothing, since
                        // AjustGroupSort acts only when the first child is a page.
                        AjustGroupSort(Groups[i]);
                    }

                    // The restored tree counts as an edit, so Save writes it.
                    IsChanged = true;
                }
                else if (_pendingKind == DeleteKind.Leaf && _pendingDeleteLeaf != null && _pendingDeleteLeafGroup != null)
                {
                    // A hidden page sits in the protected tail, so removing it shrinks that tail
                    // by one.
                    if (!_pendingDeleteLeaf.IsVisible)
                    {
                        _pendingDeleteLeafGroup.ProtectedTailCount--;
                    }
                    _pendingDeleteLeafGroup.Children.Remove(_pendingDeleteLeaf);
                    // A group emptied by the delete gets a placeholder page.
                    UpdateEmptyHint(_pendingDeleteLeafGroup);
                    LeafItemDeleted?.Invoke(this, _pendingDeleteLeaf);
                    IsChanged = true;
                }else if (_pendingKind == DeleteKind.Group && _pendingDeleteGroup != null && Groups != null)
                {
                    // Removing from Groups deletes the row through OnGroupsCollectionChanged.
                    Groups.Remove(_pendingDeleteGroup);
                    GroupDeleted?.Invoke(this, _pendingDeleteGroup);
                    IsChanged = true;
                }
                _pendingKind = DeleteKind.None;
                _pendingDeleteLeaf = null;
                _pendingDeleteLeafGroup = null;
                _pendingDeleteGroup = null;
            };
            overlay.Children.Add(view);
            return overlay;
        }

        /// <summary>
        /// 按照默认配置调整组内页面的顺序、标题和显隐
        /// </summary>
        private void AjustGroupSort(NavGroupItem navGroupItem)
        {
            // Puts a page group's pages back into the default order from GetDefaultEntryConfig.
            // Selected (visible) pages come first, at positions 0 to n - 1. Unselected pages fill
            // the remaining positions from the end and are hidden, and each one raises
            // ProtectedTailCount. Groups whose first child is not a page are left as they are.
            if (navGroupItem == null)
            {
                return;
            }
            // 调整第三级目录顺序
            IClawEntry entry = WeldalioContext.GetInterface<IClawEntry>()!;
            var leafInFirstChildren = navGroupItem.Children?.FirstOrDefault();
            if (leafInFirstChildren is NavLeafItem)
            {
                var collection = entry.GetDefaultEntryConfig(navGroupItem.UniqueId);
                // 调整选中的节点: 按默认顺序移动
                for (int i = 0; i < collection.SelectedItemKey.Count; i++)
                {
                    // Each selected key's page is moved into slot i and given its default title.
                    var firstLevelCurrentIndex = navGroupItem.Children.FindIndex(item =>
                        item.UniqueId == collection.SelectedItemKey[i].Name);
                    if (firstLevelCurrentIndex != -1 && firstLevelCurrentIndex != i)
                    {
                        navGroupItem.Children.Move(firstLevelCurrentIndex, i);
                    }
                    navGroupItem.Children[i].Title = collection.SelectedItemKey[i].FullName;
                }
                // 调整未选中的节点
                for (int i = navGroupItem.Children.Count - 1; i >= collection.SelectedItemKey.Count; i--)
                {
                    // Maps a position to the unselected list. With 2 selected and 2 unselected
                    // among 4 children, i = 3 takes unselected[1] and i = 2 takes unselected[0].
                    int unselectedIndex = i - collection.SelectedItemKey.Count;
                    if (unselectedIndex >= 0 && unselectedIndex < collection.UnselectedItemKey.Count)
                    {
                        var firstLevelCurrentIndex = navGroupItem.Children.FindIndex(item =>
                            item.UniqueId == collection.UnselectedItemKey[unselectedIndex].Name);
                        if (firstLevelCurrentIndex != -1 && firstLevelCurrentIndex != i)
                        {
                            navGroupItem.Children.Move(firstLevelCurrentIndex, i);
                        }
                        navGroupItem.Children[i].Title = collection.UnselectedItemKey[unselectedIndex].FullName;
                        (navGroupItem.Children[i] as NavLeafItem).IsVisible = false;
                        // The restore path set the count to 0 earlier, so it ends equal to the
                        // number of pages hidden here.
                        navGroupItem.ProtectedTailCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Static Groups property callback. It moves the CollectionChanged subscription from the
        /// old collection to the new one, so only the current collection drives the panel, and
        /// rebuilds every row when a collection is set.
        /// </summary>
        private static void OnGroupsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (NavPanelControl)d;

            if (e.OldValue is ObservableCollection<NavGroupItem> oldGroups)
            {
                oldGroups.CollectionChanged -= panel.OnGroupsCollectionChanged;
            }

            if (e.NewValue is ObservableCollection<NavGroupItem> newGroups)
            {
                newGroups.CollectionChanged += panel.OnGroupsCollectionChanged;
                panel.RebuildGroups();
            }
        }

        /// <summary>
        /// Mirrors each Groups change onto _groupsPanel at the same index. This works because row i
        /// of the panel always shows Groups[i].
        /// </summary>
        private void OnGroupsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // The new group's row is built and inserted at the reported index.
                    foreach (NavGroupItem group in e.NewItems!)
                    {
                        _groupsPanel.Children.Insert(e.NewStartingIndex, BuildGroupRow(group));
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // The count check keeps RemoveAt in range if the panel is already shorter.
                    if (_groupsPanel.Children.Count > e.OldStartingIndex)
                    {
                        _groupsPanel.Children.RemoveAt(e.OldStartingIndex);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    // The row object itself is moved, so its handlers and visual state stay
                    // attached.
                    var movedElement = _groupsPanel.Children[e.OldStartingIndex];
                    _groupsPanel.Children.RemoveAt(e.OldStartingIndex);
                    _groupsPanel.Children.Insert(e.NewStartingIndex, movedElement);
                    break;
                // Replace, Reset and Clear rebuild every row.
                default:
                    // Clear 或 Reset，完全重建
                    RebuildGroups();
                    break;
            }

        }

        /// <summary>
        /// Clears every row, the inline editor row included, then builds one row per group in
        /// order.
        /// </summary>
        private void RebuildGroups()
        {
            _groupsPanel.Children.Clear();
            if (Groups == null)
            {
                return;
            }

            foreach (var group in Groups)
            {
                _groupsPanel.Children.Add(BuildGroupRow(group));
            }
        }

        /// <summary>
        /// Keeps the tree connectors right after children are inserted, removed or moved. Each page
        /// row's lower vertical line is hidden on the last row and shown on the others. It walks
        /// the layout from BuildLeafRow and CreateLLine: rowBorder, contentGrid, the connector grid
        /// at index 0, and its lower line at index 1. Sub-group rows do not have that layout, so
        /// they are skipped.
        /// </summary>
        private void AjustLLine(StackPanel? childrenPanel)
        {
            for (int i = 0; i < childrenPanel.Children.Count; i++)
            {
                // 外部Border
                var containerBorder = childrenPanel.Children[i] as Border;
                if (containerBorder != null)
                {
                    // Grid
                    var mainGrid = containerBorder.Child as Grid;
                    if (mainGrid != null)
                    {
                        // 左侧Grid
                        var branchGrid = mainGrid.Children[0] as Grid;
                        if (branchGrid != null)
                        {
                            // L线Border
                            var lLineBorder = branchGrid.Children[1] as Border;
                            if (lLineBorder != null)
                            {
                                lLineBorder.Visibility = i == childrenPanel.Children.Count - 1 ? Visibility.Collapsed : Visibility.Visible;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one first-level row: a Border tagged with the group that holds the header and a
        /// children container. Handlers keep the container's visibility and child rows in step with
        /// the model.
        /// </summary>
        private Border BuildGroupRow(NavGroupItem group)
        {
            var outerBorder = new Border
            {
                CornerRadius = new CornerRadius(6),
                BorderThickness = new Thickness(1),
                Opacity = group.IsVisible ? 1 : 0.45,
                Tag = group,
                Margin = new Thickness(0, 0, 0, 2),

            };
            outerBorder.SetBackgroundKey(BrushKeys.Gray2);


            var outerStack = new StackPanel();
            // The third argument says whether the group holds sub-groups, and the header hides its
            // "add page" icon when it does.
            var headerBorder = BuildGroupHeader(group, outerBorder, group.Children?.Count > 0 && group.Children[0] is NavGroupItem);

            outerStack.Children.Add(headerBorder);

            // The container and the list carry the group as Tag, which is how FindChildrenPanel
            // finds the list.
            var childrenPanel = new StackPanel
            {
                Tag = group
            };

            for (int i = 0; i < group.Children.Count; i++)
            {

                if (group.Children[i] is NavLeafItem leaf)
                {
                    // The last child gets isEnd, so its connector stops at the row's middle.
                    childrenPanel.Children.Add(BuildLeafRow(leaf, group, 8, i == group.Children.Count - 1));
                }
                else if (group.Children[i] is NavGroupItem subGroup)
                {
                    childrenPanel.Children.Add(BuildSubGroupRow(subGroup, group));
                }
            }

            // 用 Border 包裹 childrenPanel，以便整体控制展开/折叠
            var childrenContainer = new Border
            {
                Tag = group,
                Child = childrenPanel,
                Visibility = group.IsExpanded ? Visibility.Visible : Visibility.Collapsed
            };

            outerStack.Children.Add(childrenContainer);
            outerBorder.Child = outerStack;

            // 展开/折叠切换
            group.PropertyChanged += (s, e) =>
            {
                // Collapsing or expanding also runs UpdateEmptyHint, so an empty group gets its
                // placeholder page when it is opened or closed.
                if (e.PropertyName == nameof(NavGroupItem.IsExpanded))
                {
                    childrenContainer.Visibility = group.IsExpanded
                        ? Visibility.Visible : Visibility.Collapsed;
                    UpdateEmptyHint(group);
                }
            };

            // 叶节点变化时刷新
            group.Children.CollectionChanged += (s, e) =>
            {
                // Mirrors Children changes onto the list panel at the same indexes, as
                // OnGroupsCollectionChanged does for groups.
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        foreach (NavNodeBase newItem in e.NewItems!)
                        {
                            int index = (int)e.NewStartingIndex;
                            if (newItem is NavLeafItem newLeaf)
                            {
                                // The isEnd given here is checked against the panel before the
                                // insert, and AjustLLine right after resets every row's connector
                                // anyway.
                                childrenPanel.Children.Insert(index,
                                    BuildLeafRow(newLeaf, group, 8, index == childrenPanel.Children.Count - 1));
                            }
                            else if (newItem is NavGroupItem newSub)
                            {
                                childrenPanel.Children.Insert(index,
                                    BuildSubGroupRow(newSub, group));
                            }
                        }
                        AjustLLine(childrenPanel);
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        childrenPanel.Children.RemoveAt((int)e.OldStartingIndex);
                        AjustLLine(childrenPanel);
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        var moved = childrenPanel.Children[(int)e.OldStartingIndex];
                        childrenPanel.Children.RemoveAt((int)e.OldStartingIndex);
                        childrenPanel.Children.Insert((int)e.NewStartingIndex, moved);
                        AjustLLine(childrenPanel);
                        break;
                    // Replace and Reset rebuild the list from the model without AjustLLine,
                    // because each row already gets its isEnd from its position.
                    default:
                        childrenPanel.Children.Clear();
                        for (int i = 0; i < group.Children.Count; i++)
                        {
                            if (group.Children[i] is NavLeafItem leaf)
                            {
                                childrenPanel.Children.Add(
                                    BuildLeafRow(leaf, group, 8, i == group.Children.Count - 1));
                            }
                            else if (group.Children[i] is NavGroupItem subGroup)
                            {
                                childrenPanel.Children.Add(BuildSubGroupRow(subGroup, group));
                            }
                        }
                        break;
                }
            };

            return outerBorder;
        }

        /// <summary>
        /// Commits a group rename. An empty box keeps the old title and shows a tip. Any other text
        /// is applied, and the change flag is set only if the text differs.
        /// </summary>
        private void OnSaveEntryName(WeldalioStatisticsTextBox textBox, NavGroupItem group, TextBlock titleBlock)
        {
            if (!string.IsNullOrEmpty(textBox.Text))
            {
                if (textBox.Text != group.Title)
                {
                    IsChanged = true;
                }
                group.Title = textBox.Text;
                titleBlock.Text = textBox.Text;
            }
            else
            {
                ClawTipManager.Show((this.IsVisible ? this : Application.Current.MainWindow)!, TipPlacement.Mouse, "Claw.EmptyEntryName");
            }
        }

        /// <summary>
        /// Makes a cancel and confirm button pair, both collapsed at first, for the inline editors.
        /// Each click is marked handled before its action runs, so it does not bubble up to row
        /// handlers.
        /// </summary>
        private (ClawButton, ClawButton) CreateCancleConfirmBtn(Action onCancleHandle, Action onConfirmHandle)
        {
            var cancelBtn = new ClawButton
            {
                Content = "取消",
                Cursor = Cursors.Hand,
                InnerPaddding = new Thickness(6, 2, 6, 2),
                Visibility = Visibility.Collapsed,
                BackgroundOpacity = 0.5,
                ForegroundKey = BrushKeys.C2,
                HoverForegroundKey = BrushKeys.C1,
                
            };
            var confirmBtn = new ClawButton
            {
                Content = "确认",
                InnerPaddding = new Thickness(6, 2, 6, 2),
                Cursor = Cursors.Hand,
                Visibility = Visibility.Collapsed,
                BackgroundOpacity = 0.5,
                ForegroundKey = BrushKeys.T3,
                HoverForegroundKey = BrushKeys.C4,
            };
            // The pair is returned as (cancel, confirm), and callers take the items in that order.
            confirmBtn.Click += (s, e) =>
             {
                 e.Handled = true;
                 onConfirmHandle?.Invoke();
             }; cancelBtn.Click += (s, e) =>
             {
                 e.Handled = true;
                 onCancleHandle?.Invoke();
             };
            return (cancelBtn,confirmBtn);
        }
        /// <summary>
        /// 组标题行（可拖拽，支持展开/收起）
        /// </summary>
        private Grid BuildGroupHeader(NavGroupItem group, Border outerBorder, bool isShowAdd)
        {
            // Builds a first-level header: a Grid holding the clickable header Border (chevron and
            // title) with the action icons laid over its right side. A press on the header arms an
            // expand toggle. If the press then moves past the drag threshold on a draggable,
            // visible group, it becomes a first-level drag owned by _root.
            var grid = new Grid { Height = 32 };

            // ---------- 左侧区域（展开/收起图标） ----------
            var chevronDown = new WeldalioIcon("DrawingGroup.Claw.EntryExpand")
            {
                IconStretch = Stretch.None,
            };

            var chevronRight = new WeldalioIcon("DrawingGroup.Claw.EntryCollapse")
            {
                IconStretch = Stretch.None,
            };

            // 图标定位修正
            chevronDown.HorizontalAlignment = HorizontalAlignment.Center;
            chevronDown.VerticalAlignment = VerticalAlignment.Center;

            chevronRight.HorizontalAlignment = HorizontalAlignment.Center;
            chevronRight.VerticalAlignment = VerticalAlignment.Center;

            // 状态切换
            chevronDown.Visibility =
                group.IsExpanded ? Visibility.Visible : Visibility.Collapsed;

            // Only one chevron is visible at a time, and the handler below swaps them when
            // IsExpanded changes.
            chevronRight.Visibility =
                group.IsExpanded ? Visibility.Collapsed : Visibility.Visible;

            // 中心容器
            var chevronPanel = new Grid
            {
                Width = 28,
            };

            // 加入容器
            chevronPanel.Children.Add(chevronDown);
            chevronPanel.Children.Add(chevronRight);

            // 属性变化监听
            group.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(NavGroupItem.IsExpanded))
                {
                    chevronDown.Visibility =
                        group.IsExpanded ? Visibility.Visible : Visibility.Collapsed;

                    chevronRight.Visibility =
                        group.IsExpanded ? Visibility.Collapsed : Visibility.Visible;
                }
            };

            var folderIcon = new WeldalioIcon("DrawingGroup.Claw.EntryFolder")
            {
                IconFillHoverKey = BrushKeys.C2,
                IconStretch = Stretch.None,
                Margin = new Thickness(0, 0, 6, 0)
            };

            var titleBlock = new TextBlock
            {
                Text = group.Title,
                FontSize = 13,
                FontWeight = FontWeights.Medium,
                VerticalAlignment = VerticalAlignment.Center
            };
            titleBlock.SetForegroundKey(BrushKeys.C1);

            var titleStack = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };
            titleStack.Children.Add(folderIcon);
            titleStack.Children.Add(titleBlock);

            var entryType = new Border()
            {
                BorderThickness = new Thickness(1),
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 0, 0),
                CornerRadius = new CornerRadius(4),
                Child = new TextBlock
                {
                    VerticalAlignment= VerticalAlignment.Center,
                    Margin = new Thickness(4, 3 , 4, 3),
                    FontSize = 12,
                    Text = group.CanDelete ?"自定义" : "系统" ,
                },

            };
            // CanDelete chooses both the tag's label and its colours, so deletable groups look
            // different from fixed ones.
            entryType.SetBackgroundKey(group.CanDelete ? BrushKeys.Transparent : BrushKeys.Gray3);
            entryType.SetBorderBrushKey(group.CanDelete ? BrushKeys.Gold5 : BrushKeys.Gray5);
            (entryType.Child as TextBlock).SetForegroundKey(group.CanDelete ? BrushKeys.Gold5 : BrushKeys.C2);

            // ---------- 编辑区域 ----------
            var textBox = new WeldalioStatisticsTextBox
            {
                Visibility = Visibility.Collapsed,
                Width = 100,
                MaxLength = 4,
                PreviewText = ""

            };
            // The rename box reuses the four-character limit of new group names.
            textBox.SetBorderBrushKey(BrushKeys.Transparent);

            Border? rename = null;
            var actionPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 4, 0),
                Visibility = Visibility.Visible,
            };

            //===============肯定取消图标
            ClawButton? cancelBtn = null;
            ClawButton? confirmBtn = null;
            (cancelBtn, confirmBtn) = CreateCancleConfirmBtn(() =>
            {
                ExitEditMode();
            }, () =>
            {
                ExitEditMode();
                OnSaveEntryName(textBox, group, titleBlock);
            });
            // Confirm is enabled only while the box has text.
            textBox.TextChanged += (s, e) =>
             {
                 if (string.IsNullOrEmpty(textBox.Text))
                 {
                     confirmBtn.IsEnabled = false;
                 }
                 else
                 {
                     confirmBtn.IsEnabled = true;
                 }
             };

            rename = CreateIcon("DrawingGroup.Claw.Rename",
                Visibility.Collapsed,
                (e) =>
                {
                    e.Handled = true;
                    EnterEditMode();
                });
            ClawToolTipHelper.SetToolTip(rename, "Claw.Rename", "", 0);

            // Focus loss commits the rename, unless focus moved to this editor's own buttons;
            // clicking cancel therefore discards.
            textBox.LostKeyboardFocus += (s, e) =>
            {
                if (e.NewFocus == confirmBtn || e.NewFocus == cancelBtn)
                {
                    return;
                }
                ExitEditMode();
                OnSaveEntryName(textBox, group, titleBlock);
            };
            // Escape commits in this editor. Enter only leaves edit mode.
            textBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    ExitEditMode();
                    OnSaveEntryName(textBox, group, titleBlock);
                    e.Handled = true;
                }
                else if (e.Key == Key.Enter)
                {
                    ExitEditMode();
                    e.Handled = true;
                }
            };
            textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    ExitEditMode();
                    e.Handled = true;
                }
            };

            // The editor controls share the title stack with the label and are shown or hidden in
            // its place.
            titleStack.Children.Add(textBox);
            titleStack.Children.Add(cancelBtn);
            titleStack.Children.Add(confirmBtn);
            titleStack.Children.Add(entryType);

            Border? showBtn = null;
            Border? hideBtn = null;

            // 创建页面
            var addNewPage = CreateIcon("DrawingGroup.Claw.AddPage",  Visibility.Collapsed, (e) =>
            {
                // The click is marked handled so the header's press handler does not also arm a
                // toggle or drag.
                e.Handled = true;
                AddNewPage(group);
            });
            ClawToolTipHelper.SetToolTip(addNewPage, "Claw.AddPage", "", 0);

            //===============隐藏图标
            hideBtn = CreateIcon("DrawingGroup.Claw.HideItem", Visibility.Collapsed, (e) =>
            {
                // Hiding marks the change, swaps hide for show, and moves the group to the end of
                // Groups. For example, hiding A in [A, B, C] gives [B, C, A].
                IsChanged = true;
                e.Handled = true;
                group.IsVisible = false;
                hideBtn.Visibility = Visibility.Collapsed;
                showBtn.Visibility = Visibility.Visible;
                addNewPage.Visibility = Visibility.Collapsed;
                rename.Visibility = Visibility.Collapsed;
                if (Groups != null)
                {
                    var currentIndex = Groups.IndexOf(group);
                    if (currentIndex >= 0 && currentIndex< Groups.Count -1)
                    {
                        Groups.Move(currentIndex, Groups.Count - 1);
                    }
                }
            });
            ClawToolTipHelper.SetToolTip(hideBtn, "Claw.HideEntry", "", 0);
            //===============取消隐藏图标
            showBtn = CreateIcon("DrawingGroup.Claw.VisibleItem", group.CanHide && !group.IsVisible ? Visibility.Visible : Visibility.Collapsed, (e) =>
            {
                // Showing moves the group to the first hidden slot, so visible groups stay
                // together before hidden ones.
                IsChanged = true;
                e.Handled = true;
                showBtn.Visibility = Visibility.Collapsed;
                hideBtn.Visibility = Visibility.Visible;
                // The rename and add-page icons come back only if the pointer is still over the
                // header.
                rename.Visibility = grid.IsMouseOver ? Visibility.Visible : Visibility.Collapsed;
                addNewPage.Visibility = !isShowAdd && LumiSystemSupport.IsLumiEnabledAtStartup() && PrimaryModeRuntime.IsLumiChild && grid.IsMouseOver ? Visibility.Visible : Visibility.Collapsed;
                if (Groups != null)
                {
                    var currentIndex = Groups.IndexOf(group);
                    // The first hidden index is read before this group is shown, so when the group
                    // itself is the first hidden one the indexes match and nothing moves. For
                    // example, showing C in [A, B(hidden), C(hidden)] gives Move(2, 1) and [A, C,
                    // B].
                    int index = Groups.FindIndex(x => !x.IsVisible);
                    // 当前显示的是该项目
                    group.IsVisible = true;

                    // 现在能找到第一个隐藏
                    if (index >= 0
                        && index <= Groups.Count - 1
                        && currentIndex != index
                        && currentIndex >= 0
                        && currentIndex <= Groups.Count - 1)
                    {
                        Groups.Move(currentIndex, index);
                    }
                }
            });
            ClawToolTipHelper.SetToolTip(showBtn, "Claw.ShowEntry", "", 0);
            // Keeps the header in step with model changes from anywhere, such as restore,
            // ShowGroup or HideGroup.
            group.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(NavGroupItem.Title))
                {
                    titleBlock.Text = group.Title;
                }
                if (e.PropertyName == nameof(NavGroupItem.IsVisible))
                {
                    // Hidden groups are drawn at 45% opacity, matching the value BuildGroupRow
                    // starts with.
                    outerBorder.Opacity = group.IsVisible ? 1 : 0.45;
                    hideBtn.Visibility = grid.IsMouseOver ? Visibility.Visible : Visibility.Collapsed;
                    showBtn.Visibility = group.CanHide && !group.IsVisible ? Visibility.Visible : Visibility.Collapsed;

                    // 如果第一个子节点被隐藏，则将所有子节点显示
                    if (group.IsVisible)
                    {
                        // Hidden children are always moved to the end, so a hidden first child
                        // means every child is hidden. Showing the group then shows them all.
                        // Otherwise the children are left as they are.
                        var firstChild = group.Children?.FirstOrDefault();
                        if (!(firstChild is NavGroupItem firstGroup && !firstGroup.IsVisible)
                            && !(firstChild is NavLeafItem firstLeaf && !firstLeaf.IsVisible))
                        {
                            return;
                        }
                        // 显示所有子项
                        foreach (var child in group.Children)
                        {
                            if (child is NavGroupItem childGroup)
                            {
                                childGroup.IsVisible = true;
                            }
                            else if (child is NavLeafItem leafItem)
                            {
                                leafItem.IsVisible = true;
                            }
                        }
                    }
                }
            };

            //===============删除图标
            var deleteBtn = CreateIcon("DrawingGroup.Claw.DeleteItem",  Visibility.Collapsed,(e) =>
            {
                // Only arms the deletion and opens the dialog. The group is removed in the
                // overlay's confirm callback.
                e.Handled = true;
                _pendingKind = DeleteKind.Group;
                _pendingDeleteGroup = group;
                _deleteOverlay.Visibility = Visibility.Visible;
                _viewModel.MainTitle = $"删除\"{group.Title}\"目录？";
                _viewModel.SubTitle = $"\u6b64\u64cd\u4f5c\u5c06\u6c38\u4e45\u5220\u9664\u8be5\u76ee\u5f55\u4ee5\u53ca\u5305\u542b\u7684\u9875\u9762且无法修复，请去确认";
                _viewModel.ConfirmContent = $"确认删除"; 
            });
            ClawToolTipHelper.SetToolTip(deleteBtn, "Claw.DeleteEntry", "", 0);

            actionPanel.Children.Add(rename);
            actionPanel.Children.Add(deleteBtn);
            actionPanel.Children.Add(addNewPage);
            actionPanel.Children.Add(showBtn);
            actionPanel.Children.Add(hideBtn);
            var headerBorder = new Border
            {
                CornerRadius = new CornerRadius(4),
                Cursor = Cursors.Hand
            };
            headerBorder.SetBackgroundKey(BrushKeys.Transparent);
            var innerGrid = new Grid();
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(28) });
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Grid.SetColumn(chevronPanel, 0);
            Grid.SetColumn(titleStack, 1);

            innerGrid.Children.Add(chevronPanel);
            innerGrid.Children.Add(titleStack);
            headerBorder.Child = innerGrid;

            // Each header keeps its own press point in this closure, apart from the shared
            // _dragStartPoint.
            Point firstLevelDragStartPoint = new Point();
            // Capturing on the header sends it the following MouseMove events even off the row.
            // The pending toggle is applied by OnGlobalMouseUp, which sees the release first
            // through _root's tunnelling preview.
            headerBorder.MouseLeftButtonDown += (s, e) =>
            {
                firstLevelDragStartPoint = e.GetPosition(_root);
                _pendingExpandGroup = group;
                headerBorder.CaptureMouse();
            };

            // Releasing capture here leaves the toggle decision to OnGlobalMouseUp.
            headerBorder.MouseLeftButtonUp += (s, e) =>
            {
                headerBorder.ReleaseMouseCapture();
            };

            // Starts a first-level drag only while this header holds capture, so a move without a
            // press is ignored.
            headerBorder.MouseMove += (s, e) =>
            {
                if (!headerBorder.IsMouseCaptured)
                {
                    return;
                }

                if (!group.CanDrag)
                {
                    return;
                }

                if (!group.IsVisible)
                {
                    return;
                }

                Point current = e.GetPosition(_root);
                Vector delta = current - firstLevelDragStartPoint;

                if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                // Clearing the pending toggle stops the release from also folding the group.
                _pendingExpandGroup = null;
                // Capture moves from the header to _root, so OnGlobalMouseMove and OnGlobalMouseUp
                // now receive the pointer.
                headerBorder.ReleaseMouseCapture();

                _dragType = DragType.FirstLevelGroup;
                _dragFirstLevelGroup = group;
                _dragStartPoint = current;
                // _isDragging is already true, so OnGlobalMouseMove does not apply the threshold a
                // second time.
                _isDragging = true;
                _root.CaptureMouse();
                CreateGhost(current);
            };

            // Hover shows only the icons the group's flags allow. The show icon appears only for a
            // hidden group and the hide icon only for a visible one.
            grid.MouseEnter += (s, e) =>
            {
                headerBorder.SetBackgroundKey(BrushKeys.Gray3);
                hideBtn.Visibility = group.CanHide && group.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                showBtn.Visibility = group.CanHide && !group.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                deleteBtn.Visibility = group.CanDelete ? Visibility.Visible : Visibility.Collapsed;
                
                if (group.IsVisible)
                {   
                    // Groups holding sub-groups never show "add page", since pages are added
                    // through their sub-groups.
                    addNewPage.Visibility = !isShowAdd  && LumiSystemSupport.IsLumiEnabledAtStartup() && PrimaryModeRuntime.IsLumiChild ? Visibility.Visible  : Visibility.Collapsed;
                    // Rename stays hidden while the rename box is open.
                    rename.Visibility = textBox.IsVisible == false ? Visibility.Visible : Visibility.Collapsed;
                }
            };

            grid.MouseLeave += (s, e) =>
            {
                headerBorder.SetBackgroundKey(BrushKeys.Transparent);
                hideBtn.Visibility = Visibility.Collapsed;
                // A hidden group keeps its show icon after the pointer leaves, so it can always be
                // brought back.
                showBtn.Visibility = group.CanHide && !group.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                deleteBtn.Visibility = Visibility.Collapsed;
                addNewPage.Visibility = Visibility.Collapsed;
                rename.Visibility = Visibility.Collapsed;
            };

            grid.Children.Add(headerBorder);
            grid.Children.Add(actionPanel);

            // The box is made visible before Focus so it can take keyboard focus. Window
            // Escape-to-close is off until the edit ends.
            void EnterEditMode()
            {
                textBox.Visibility = Visibility.Visible;
                textBox.Focus();
                textBox.Text = group.Title;
                textBox.CaretIndex = group.Title.Length;
                titleBlock.Visibility = Visibility.Collapsed;
                rename.Visibility = Visibility.Collapsed;
                cancelBtn.Visibility = Visibility.Visible;
                confirmBtn.Visibility = Visibility.Visible;
                // Action icons are hidden during the edit so they cannot open a second operation.
                actionPanel.Visibility = Visibility.Collapsed;
                entryType.Visibility = Visibility.Collapsed;
                (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = false;
            }

            // Returns the header to display mode and turns Escape-to-close back on.
            void ExitEditMode()
            {
                textBox.Visibility = Visibility.Collapsed;
                titleBlock.Visibility = Visibility.Visible;
                rename.Visibility = Visibility.Collapsed;
                cancelBtn.Visibility = Visibility.Collapsed;
                confirmBtn.Visibility = Visibility.Collapsed;
                actionPanel.Visibility = Visibility.Visible;
                entryType.Visibility = Visibility.Visible;
                (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = true;
            }

            return grid;
        }

        /// <summary>
        /// Makes a 24 px square clickable icon that gets a Gray5 background on hover. The handler
        /// receives the MouseLeftButtonDown arguments, and callers mark them handled so the press
        /// does not reach the row's own handler, which would arm a drag or toggle.
        /// </summary>
        private Border CreateIcon(string geomeotry, Visibility visibility, Action<MouseButtonEventArgs> action)
        {
            var icon = new WeldalioIcon(geomeotry)
            {
                IsEnabled = false,
                Width = 16,
                Height = 16,
                IconStretch = Stretch.None,
            };
            var border = new Border
            {
                Visibility = visibility,
                Cursor = Cursors.Hand,
                Margin = new Thickness(2, 0, 2, 0),
                Child = icon,
                Width = 24,
                Height = 24,
                CornerRadius = new CornerRadius(6),
            };
            border.MouseEnter += (s, e) => border.SetBackgroundKey(BrushKeys.Gray5);
            border.MouseLeave += (s, e) => border.SetBackgroundKey(BrushKeys.Transparent);
            border.MouseLeftButtonDown += (s, e) => action?.Invoke(e);
            return border;
        }

        private void AddNewPage(NavGroupItem groupItem)
        {
            // 查找当前目录下页面名称为新页面{num}，且num为该目录中未被占用的最小值
            int i = 1;
            // Adds a page titled with the smallest free number after the literal "新页面" prefix.
            // Titles 新页面1 and 新页面3 give the set {1, 3} and the title 新页面2, and titles whose suffix
            // is not an integer are ignored.
            IsChanged = true;
            var intArray = groupItem.Children.Where(n => n.Title.StartsWith("新页面")).Select(n =>
            {
                var numberPart = n.Title.Substring(3); // "新页面" length in chars = 3
                return numberPart;
            }).Where(s => int.TryParse(s, out _)).Select(s => int.Parse(s)).ToHashSet();

            for (; intArray.Contains(i); i++)
            {
            }
            // Page ids made here include "pageguid_" after the prefix, so restore treats them as
            // user pages.
            string uniqueId = $"{_clawEntryPrefix}pageguid_{Guid.NewGuid().ToString().Replace('-', '_')}";
            string title = $"新页面{i}";
            // 如果最后一项是不可见，则新建的项目插入用户可见项之后
            if (groupItem.Children.Count == 0
                || (groupItem.Children.Last() is NavLeafItem leaf && leaf.IsVisible))
            {
                // When the group is empty or its last child is a visible page, appending keeps the
                // page among the visible ones.
                groupItem.Children.Add(new NavLeafItem
                {
                    CanDelete = true,
                    CanHide = true,
                    CanMoveOut = true,
                    IsDraggable = true,
                    IsVisible = true,
                    Title = title,
                    Tag = new DragTabItemDataModel
                    {
                        Name = uniqueId,
                        FullName = title,
                    },
                    UniqueId = uniqueId,
                });
                // The group is expanded so the new page is seen.
                groupItem.IsExpanded = true;
                return;
            }
            // Otherwise the page goes before the first child that is not a visible page, ahead of
            // the hidden tail. The last child failed that test above, so the loop always inserts.
            for (int j = 0; j < groupItem.Children.Count; j++)
            {
                if (groupItem.Children[j] is not NavLeafItem leaf1 || !leaf1.IsVisible)
                {
                    groupItem.Children.Insert(j, new NavLeafItem
                    {
                        CanDelete = true,
                        CanHide = true,
                        CanMoveOut = true,
                        IsDraggable = true,
                        IsVisible = true,
                        Title = title,
                        Tag = new DragTabItemDataModel
                        {
                            Name = uniqueId,
                            FullName = title,
                        },
                        UniqueId = uniqueId
                    });
                    groupItem.IsExpanded = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Hides a sub-group and moves it to the end of its parent's children, like HideGroup does
        /// for first-level groups. For example, hiding S1 in [S1, S2, S3] gives [S2, S3, S1]. Only
        /// first-level groups whose first child is a sub-group are searched for the parent.
        /// </summary>
        private void HideSubGroup(NavGroupItem group)
        {
            if (Groups == null)
            {
                return;
            }
            if (!group.IsVisible)
            {
                return;
            }
            // The sub-group is hidden before its parent is searched, so the caller's later "any
            // visible sibling" check already sees it as hidden.
            group.IsVisible = false;
            // 隐藏的组需要被挪到所在目录的最尾端
            for (int i = 0; i < Groups.Count; i++)
            {
                var innerGroup = Groups[i];
                if (innerGroup == null)
                {
                    continue;
                }
                var leafInFirstChildren = innerGroup.Children?.FirstOrDefault();
                if (leafInFirstChildren is NavGroupItem)
                {
                    var currentIndex = innerGroup.Children.IndexOf(group);
                    if (currentIndex < 0)
                    {
                        continue;
                    }
                    // Already last: nothing to move.
                    if (currentIndex >= innerGroup.Children.Count - 1)
                    {
                        break;
                    }
                    innerGroup.Children.Move(currentIndex, innerGroup.Children.Count - 1);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows a hidden sub-group and moves it to the first hidden slot of its parent. The slot
        /// is looked up after the sub-group is shown, so its own position is not counted. For
        /// example, showing S3 in [S1, S2(hidden), S3(hidden)] gives Move(2, 1) and [S1, S3, S2].
        /// </summary>
        private void ShowSubGroup(NavGroupItem group)
        {
            if (Groups == null)
            {
                return;
            }

            if (!group.IsVisible)
            {
                group.IsVisible = true;

                for (int i = 0; i < Groups.Count; i++)
                {
                    var innerGroup = Groups[i];
                    if (innerGroup == null)
                    {
                        continue;
                    }

                    var leafInFirstChildren = innerGroup.Children?.FirstOrDefault();
                    if (leafInFirstChildren is NavGroupItem)
                    {
                        var currentIndex = innerGroup.Children.IndexOf(group);
                        if (currentIndex < 0)
                        {
                            continue;
                        }
                        // 找到第一个不可见的隐藏组
                        int index = innerGroup.Children.FindIndex(x => x is NavGroupItem g && !g.IsVisible);
                        // 在目录中无隐藏节点 || 显示当前隐藏节点 || 无变化情况，不进行移动
                        if (index < 0
                        || index > innerGroup.Children.Count - 1
                        || currentIndex == index
                        || currentIndex > innerGroup.Children.Count - 1)
                        {
                            break;
                        }
                        // The parent's CollectionChanged handler moves the matching row.
                        innerGroup.Children.Move(currentIndex, index);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a second-level row: outerBorder tagged with the sub-group, holding a StackPanel
        /// with the header Border (a Grid) and then the Border holding the page list.
        /// FindLeafDropTarget finds the page list through that order. Its pages use HideSubGroup
        /// and ShowSubGroup as their group hide and show callbacks.
        /// </summary>
        private Border BuildSubGroupRow(NavGroupItem sub, NavGroupItem parentGroup)
        {


            var outerBorder = new Border
            {
                Tag = sub,
                Opacity = sub.IsVisible ? 1 : 0.45,
            };
            // Starts transparent; ClearGroupHighlight later paints it Gray2.
            outerBorder.SetBackgroundKey(BrushKeys.Transparent);
            var outerStack = new StackPanel();
            // 展开/折叠图标
            var chevronDown = new WeldalioIcon("DrawingGroup.Claw.EntryExpand")
            {
                IconStretch = Stretch.None,
            };

            var chevronRight = new WeldalioIcon("DrawingGroup.Claw.EntryCollapse")
            {
                IconStretch = Stretch.None,
            };

            // 图标定位修正
            chevronDown.HorizontalAlignment = HorizontalAlignment.Center;
            chevronDown.VerticalAlignment = VerticalAlignment.Center;

            chevronRight.HorizontalAlignment = HorizontalAlignment.Center;
            chevronRight.VerticalAlignment = VerticalAlignment.Center;

            // 状态切换
            chevronDown.Visibility =
                sub.IsExpanded ? Visibility.Visible : Visibility.Collapsed;

            chevronRight.Visibility =
                sub.IsExpanded ? Visibility.Collapsed : Visibility.Visible;

            // 中心容器
            var chevronPanel = new Grid
            {
                Width = 20,
            };

            // 加入容器
            chevronPanel.Children.Add(chevronDown);
            chevronPanel.Children.Add(chevronRight);

            // 目录icon
            var folderIcon = new WeldalioIcon("DrawingGroup.Claw.EntryFolder")
            {
                IconFillHoverKey = BrushKeys.C2,
                IconStretch = Stretch.None,
                Margin = new Thickness(0, 0, 5, 0)
            };

            // 标题文本块
            var titleBlock = new TextBlock
            {
                Text = sub.Title,
                FontSize = 12,
                VerticalAlignment = VerticalAlignment.Center
            };
            titleBlock.SetForegroundKey(BrushKeys.Gray9);

            // The "system" or "custom" tag follows CanDelete, as on first-level headers.
            var entryType = new Border()
            {
                BorderThickness = new Thickness(1),
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 0, 0),
                CornerRadius = new CornerRadius(4),
                Child = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(4, 3, 4, 3),
                    FontSize = 12,
                    Text = sub.CanDelete ? "自定义" : "系统",
                },

            };
            entryType.SetBackgroundKey(sub.CanDelete ? BrushKeys.Transparent : BrushKeys.Gray3);
            entryType.SetBorderBrushKey(sub.CanDelete ? BrushKeys.Gold5 : BrushKeys.Gray5);
            (entryType.Child as TextBlock).SetForegroundKey(sub.CanDelete ? BrushKeys.Gold5 : BrushKeys.C2);
            // 编辑态输入框
            var textBox = new WeldalioStatisticsTextBox
            {
                Visibility = Visibility.Collapsed,
                Width = 100,

                MaxLength = 4,
                PreviewText = ""
            };
            textBox.SetBorderBrushKey(BrushKeys.Transparent);

            // These are assigned after the closures that use them are written, so they are
            // declared first.
            Border? rename = null;
            ClawButton? cancelBtn = null;
            ClawButton? confirmBtn = null;

            // 行操作按钮容器
            var actionPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 4, 0),
                Visibility= Visibility.Visible,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment=VerticalAlignment.Center,
            };

            (cancelBtn, confirmBtn) = CreateCancleConfirmBtn(() =>
            {
                ExitEditMode();
            }, () =>
            {
                ExitEditMode();
                OnSaveEntryName(textBox, sub, titleBlock);
            });
           
            // Confirm is enabled only while the box has text.
            textBox.TextChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    confirmBtn.IsEnabled = false;
                }
                else
                {
                    confirmBtn.IsEnabled = true;
                }
            };
            rename = CreateIcon("DrawingGroup.Claw.Rename",  Visibility.Collapsed, (e) =>
            {
                e.Handled = true;
                EnterEditMode();
            });
            ClawToolTipHelper.SetToolTip(rename, "Claw.Rename", "", 0);
            // Focus loss commits unless focus went to this editor's own buttons.
            textBox.LostKeyboardFocus += (s, e) =>
            {
                if (e.NewFocus == confirmBtn || e.NewFocus == cancelBtn)
                {
                    return;
                }
                ExitEditMode();
                OnSaveEntryName(textBox, sub, titleBlock);
            };
            // Escape commits here. Enter only leaves edit mode.
            textBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    ExitEditMode();
                    OnSaveEntryName(textBox, sub, titleBlock);
                    e.Handled = true;
                }
                else if (e.Key == Key.Enter)
                {
                    ExitEditMode();
                    e.Handled = true;
                }
            };
            textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    ExitEditMode();
                    e.Handled = true;
                }
            };

            // 标题行：绝对布局
            var titleRow = new Grid()
            {
                Height = 30
            };
            // Seven auto columns are defined for the title row, and six are filled: folder icon,
            // label, rename box, cancel, confirm and type tag.
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            titleRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

            var titleRowStack = new StackPanel() { Height = 30, Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            titleRowStack.Children.Add(titleBlock);

            Grid.SetColumn(folderIcon, 0);
            Grid.SetColumn(titleRowStack, 1);
            Grid.SetColumn(textBox, 2);
            Grid.SetColumn(cancelBtn, 3);
            Grid.SetColumn(confirmBtn, 4);
            Grid.SetColumn(entryType, 5);
            titleRow.Children.Add(folderIcon);
            titleRow.Children.Add(titleRowStack);
            titleRow.Children.Add(textBox);
            titleRow.Children.Add(cancelBtn);
            titleRow.Children.Add(confirmBtn);
            titleRow.Children.Add(entryType);

            // 组头部区域（整体可拖拽）
            var headerGrid = new Grid
            {
                Height = 30
            };
            // Header columns: a 12 px indent, a 20 px chevron, the auto-sized title, a star spacer
            // and the auto-sized action icons.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

            Grid.SetColumn(chevronPanel, 1);
            Grid.SetColumn(titleRow, 2);

            headerGrid.Children.Add(chevronPanel);
            headerGrid.Children.Add(titleRow);

            // 子级叶节点容器
            var childrenPanel = new StackPanel
            {
                Margin = new Thickness(12, 0, 0, 2),
                Tag = sub
            };

            // Only pages are built, because sub-groups hold pages and never further groups.
            for (int i = 0; i < sub.Children.Count; i++)
            {
                if (sub.Children[i] is NavLeafItem leaf)
                {
                    // The callbacks make hiding the last visible page hide the sub-group, and
                    // showing a page bring it back, instead of acting on the first-level group.
                    childrenPanel.Children.Add(
                        BuildLeafRow(leaf, sub, 8, i == sub.Children.Count - 1,
                            () => HideSubGroup(sub),
                            () => ShowSubGroup(sub)));
                }
            }

            // 子级容器
            var childrenContainer = new Border
            {
                Child = childrenPanel,
                Visibility = sub.IsExpanded ? Visibility.Visible : Visibility.Collapsed
            };

            // 行操作按钮

            var addNewPage = CreateIcon("DrawingGroup.Claw.AddPage",  Visibility.Collapsed, (e) =>
            {
                // Adding a page expands the sub-group and shows it and its parent, so the new page
                // is on screen.
                e.Handled = true;
                sub.IsExpanded = true;
                AddNewPage(sub);
                ShowSubGroup(sub);
                if (!parentGroup.IsVisible)
                {
                    ShowGroup(parentGroup);
                }
            });
            ClawToolTipHelper.SetToolTip(addNewPage, "Claw.AddPage", "", 0);
            // Rename and add-page come first, then hide and show, in the action strip.
            actionPanel.Children.Add(rename);
            actionPanel.Children.Add(addNewPage);

            // 包装 headerGrid
            var containerBorder = new Border
            {
                CornerRadius = new CornerRadius(3),
                Cursor = Cursors.Hand,
                Child = headerGrid
            };

            // Hiding the last visible sub-group also hides the parent group.
            var hideBtn = CreateIcon("DrawingGroup.Claw.HideItem", Visibility.Collapsed, (e) =>
            {
                e.Handled = true;
                addNewPage.Visibility = Visibility.Collapsed;
                rename.Visibility = Visibility.Collapsed;
                HideSubGroup(sub);
                // 如果父组的所有项目都被隐藏，则顺带隐藏父组
                if (parentGroup.Children.Any(item => item is NavGroupItem g && g.IsVisible) == false && parentGroup.IsVisible == true)
                {
                    HideGroup(parentGroup);
                }
            });
            ClawToolTipHelper.SetToolTip(hideBtn, "Claw.HideEntry", "", 0);
            // The show icon starts visible for a hidden sub-group.
            var showBtn = CreateIcon("DrawingGroup.Claw.VisibleItem", !sub.IsVisible ? Visibility.Visible : Visibility.Collapsed, (e) =>
            {
                e.Handled = true;
                addNewPage.Visibility = headerGrid.IsVisible && LumiSystemSupport.IsLumiEnabledAtStartup() && PrimaryModeRuntime.IsLumiChild ? Visibility.Visible : Visibility.Collapsed;
                rename.Visibility = headerGrid.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                ShowSubGroup(sub);
                if (!parentGroup.IsVisible)
                {
                    ShowGroup(parentGroup);
                }
            });
            ClawToolTipHelper.SetToolTip(showBtn, "Claw.ShowEntry", "", 0);
            sub.PropertyChanged += (s, e) =>
            {
                // Folding swaps the chevrons and shows or hides the page list.
                if (e.PropertyName == nameof(NavGroupItem.IsExpanded))
                {
                    childrenContainer.Visibility = sub.IsExpanded
                        ? Visibility.Visible : Visibility.Collapsed;
                    chevronDown.Visibility = sub.IsExpanded ? Visibility.Visible : Visibility.Collapsed;
                    chevronRight.Visibility = sub.IsExpanded ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (e.PropertyName == nameof(NavGroupItem.IsVisible))
                {
                    outerBorder.Opacity = sub.IsVisible ? 1 : 0.45;
                    // The hide icon returns only while the pointer is over the header.
                    hideBtn.Visibility = containerBorder.IsMouseOver && sub.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    showBtn.Visibility = !sub.IsVisible ? Visibility.Visible : Visibility.Collapsed;

                    // 如果第一个子节点被隐藏，则将所有子节点显示
                    if (sub.IsVisible)
                    {
                        // A hidden first page means every page is hidden, because hidden pages are
                        // moved to the end, so showing the sub-group shows them all.
                        var leafInFirstChildren = sub.Children?.FirstOrDefault();
                        if (leafInFirstChildren is NavLeafItem leaf && !leaf.IsVisible)
                        {
                            foreach (var child in sub.Children)
                            {
                                if (child is NavLeafItem childLeaf)
                                {
                                    childLeaf.IsVisible = true;
                                }
                            }
                        }
                    }

                }
                else if (e.PropertyName == nameof(NavGroupItem.Title))
                {
                    titleBlock.Text = sub.Title;
                }
            };
            actionPanel.Children.Add(hideBtn);
            actionPanel.Children.Add(showBtn);

            Grid.SetColumn(actionPanel, 4);
            headerGrid.Children.Add(actionPanel);

            containerBorder.SetBackgroundKey(BrushKeys.Transparent);
            // Hover shows hide for a visible sub-group and show for a hidden one. Add-page and
            // rename appear only when it is visible.
            containerBorder.MouseEnter += (s, e) =>
            {
                containerBorder.SetBackgroundKey(BrushKeys.Gray3);
                if (sub.IsVisible)
                {   
                    // No sub-group check is needed here, because sub-groups hold only pages.
                    addNewPage.Visibility =  LumiSystemSupport.IsLumiEnabledAtStartup() && PrimaryModeRuntime.IsLumiChild ? Visibility.Visible : Visibility.Collapsed;
                    rename.Visibility = textBox.IsVisible == false ?  Visibility.Visible : Visibility.Collapsed;
                }
                hideBtn.Visibility = sub.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                showBtn.Visibility = !sub.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            };
            containerBorder.MouseLeave += (s, e) =>
            {
                addNewPage.Visibility = Visibility.Collapsed;
                hideBtn.Visibility = Visibility.Collapsed;
                // A hidden sub-group keeps its show icon after the pointer leaves.
                showBtn.Visibility = !sub.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                rename.Visibility = Visibility.Collapsed;
                containerBorder.SetBackgroundKey(BrushKeys.Transparent);
            };

            Point secondLevelDragStartPoint = new Point();
            // The press arms the expand toggle and captures the mouse, in the same way as the
            // first-level header.
            containerBorder.MouseLeftButtonDown += (s, e) =>
            {
                secondLevelDragStartPoint = e.GetPosition(_root);
                _pendingExpandSubGroup = sub;
                containerBorder.CaptureMouse();
            };

            containerBorder.MouseLeftButtonUp += (s, e) =>
            {
                containerBorder.ReleaseMouseCapture();
            };

            containerBorder.MouseMove += (s, e) =>
            {
                if (!containerBorder.IsMouseCaptured)
                {
                    return;
                }

                Point current = e.GetPosition(_root);
                Vector delta = current - secondLevelDragStartPoint;

                // This starts a drag on the first move past the threshold. Like the first-level
                // header, a hidden sub-group never starts one.
                if (!sub.IsVisible)
                {
                    return;
                }
                // Either axis at or past the system minimum starts the drag, the exact opposite of
                // OnGlobalMouseMove's "both under" test.
                if (Math.Abs(delta.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(delta.Y) >= SystemParameters.MinimumVerticalDragDistance)
                {
                    // The pending toggle is cleared, so the release does not also fold the
                    // sub-group.
                    _pendingExpandSubGroup = null;
                    containerBorder.ReleaseMouseCapture();

                    _dragType = DragType.SecondLevelGroup;
                    // The sub-group is stored in the first-level drag field and its parent in
                    // _dragSourceParentGroup, which ExecuteSecondLevelGroupDrop checks against the
                    // drop target.
                    _dragFirstLevelGroup = sub;
                    _dragSourceParentGroup = parentGroup;
                    _dragStartPoint = current;
                    _isDragging = true;
                    _root.CaptureMouse();
                    CreateGhost(current);
                }
            };

            // Same edit-mode switch as the first-level header, with Escape-to-close turned off
            // while editing.
            void EnterEditMode()
            {
                textBox.Visibility = Visibility.Visible;
                textBox.Focus();
                textBox.Text = sub.Title;
                textBox.CaretIndex = sub.Title.Length;
                titleBlock.Visibility = Visibility.Collapsed;
                rename.Visibility = Visibility.Collapsed;
                cancelBtn.Visibility = Visibility.Visible;
                confirmBtn.Visibility = Visibility.Visible;
                actionPanel.Visibility = Visibility.Collapsed;
                entryType.Visibility = Visibility.Collapsed;
                (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = false;
            }

            void ExitEditMode()
            {
                textBox.Visibility = Visibility.Collapsed;
                titleBlock.Visibility = Visibility.Visible;
                rename.Visibility = Visibility.Collapsed;
                cancelBtn.Visibility = Visibility.Collapsed;
                confirmBtn.Visibility = Visibility.Collapsed;
                actionPanel.Visibility = Visibility.Visible;
                entryType.Visibility = Visibility.Visible;
                (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = true;
            }

            // 包装 headerGrid 和 childrenContainer
            outerStack.Children.Add(containerBorder);
            outerStack.Children.Add(childrenContainer);

            // Mirrors page changes onto the list panel at the same indexes, then corrects the
            // connectors.
            sub.Children.CollectionChanged += (s, e) =>
            {
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        // OfType drops any added sub-group, so only pages get rows.
                        foreach (NavLeafItem newLeaf in e.NewItems!.OfType<NavLeafItem>())
                        {
                            childrenPanel.Children.Insert(e.NewStartingIndex,
                                BuildLeafRow(newLeaf, sub, 8, e.NewStartingIndex == childrenPanel.Children.Count - 1, () => HideSubGroup(sub), () => ShowSubGroup(sub)));
                        }
                        AjustLLine(childrenPanel);
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        childrenPanel.Children.RemoveAt(e.OldStartingIndex);
                        AjustLLine(childrenPanel);
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        var moved = childrenPanel.Children[e.OldStartingIndex];
                        childrenPanel.Children.RemoveAt(e.OldStartingIndex);
                        childrenPanel.Children.Insert(e.NewStartingIndex, moved);
                        AjustLLine(childrenPanel);
                        break;
                    // Replace and Reset rebuild the page rows in order.
                    default:
                        childrenPanel.Children.Clear();
                        for (int i = 0; i < sub.Children.Count; i++)
                        {
                            if (sub.Children[i] is NavLeafItem leaf)
                            {
                                childrenPanel.Children.Add(
                                    BuildLeafRow(leaf, sub, 8, i == sub.Children.Count - 1, () => HideSubGroup(sub), () => ShowSubGroup(sub)));
                            }
                        }
                        break;
                }
            };

            outerBorder.Child = outerStack;
            return outerBorder;
        }

        /// <summary>
        /// Builds the tree connector to the left of a page row. The grid is 20 px wide, starts 20
        /// px in, and is split into two equal rows. A vertical line fills the upper half, and a
        /// horizontal stub at the bottom of that half points at the page. The lower vertical line,
        /// child index 1, is hidden for the last page, and AjustLLine switches it later.
        /// </summary>
        private Grid CreateLLine(bool isEnd)
        {
            var lineGrid = new Grid()
            {
                Width = 20,
                Margin = new Thickness(20, 0, 0, 0)
            };
            lineGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            lineGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // 垂直线条（上半段）
            var verticalLine = new Border
            {
                Width = 1,
                Background = Brushes.Gray,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(8, 0, 0, 0)
            };
            Grid.SetRow(verticalLine, 0);
            lineGrid.Children.Add(verticalLine);
            var verticalLine2 = new Border
            {
                Width = 1,
                Background = Brushes.Gray,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(8, 0, 0, 0),
                Visibility = isEnd ? Visibility.Collapsed : Visibility.Visible,
            };
            Grid.SetRow(verticalLine2, 1);
            lineGrid.Children.Add(verticalLine2);
            // 水平线条（指向叶节点）
            var horierLine = new Border
            {
                Height = 1,
                Background = Brushes.Gray,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(8, 0, 0, 0)
            };
            Grid.SetRow(horierLine, 0);
            lineGrid.Children.Add(horierLine);

            
            return lineGrid;
        }
        /// <summary>
        /// Commits a page rename. An empty box shows a tip and keeps the old title. The change flag
        /// is set only when the text differs, and the stored FullName is updated later by
        /// SaveEntry.
        /// </summary>
        private void OnSavePageName(WeldalioStatisticsTextBox textBox, NavLeafItem leaf, TextBlock titleBlock)
        {
            if (!string.IsNullOrEmpty(textBox.Text))
            {
                if (textBox.Text != leaf.Title)
                {
                    IsChanged = true;
                }
                leaf.Title = textBox.Text;
                titleBlock.Text = textBox.Text;
            }
            else
            {
                ClawTipManager.Show((this.IsVisible ? this : Application.Current.MainWindow)!, TipPlacement.Mouse, "Claw.EmptyPageName");
            }
        }

        /// <summary>
        /// Hides a first-level group and moves it to the end of Groups, keeping hidden groups after
        /// visible ones.
        /// </summary>
        private void HideGroup(NavGroupItem group)
        {
            group.IsVisible = false;
            if (Groups == null)
            {
                return;
            }
            var currentIndex = Groups.IndexOf(group);
            // Already last, or not in Groups: no move.
            if (currentIndex >= 0 && currentIndex < Groups.Count - 1)
            {
                Groups.Move(currentIndex, Groups.Count - 1);
            }
            return;
        }

        private void ShowGroup(NavGroupItem group)
        {
            if (Groups == null)
            {
                return;
            }
            // The group is made visible before the first hidden group is searched, so the search
            // skips its own slot. For example, showing C in [A, B(hidden), C(hidden)] moves it
            // from 2 to 1.
            var currentIndex = Groups.IndexOf(group);
            // 当前显示的是该项目
            group.IsVisible = true;
            // 找到第一个不可见的隐藏组
            int index = Groups.FindIndex(x => !x.IsVisible);

            // 现在能找到第一个隐藏
            if (index >= 0
                && index <= Groups.Count - 1
                && currentIndex != index
                && currentIndex >= 0
                && currentIndex <= Groups.Count - 1)
            {
                Groups.Move(currentIndex, index);
            }
        }

        /// <summary>
        /// Builds a page row. rowBorder is tagged with the page and holds the connector and a
        /// content Border, and the content holds the icon, the title or its editor, a spacer and
        /// the action icons. hideGroup and showGroup replace HideGroup and ShowGroup when given,
        /// which BuildSubGroupRow does.
        /// </summary>
        private Border BuildLeafRow(NavLeafItem leaf, NavGroupItem ownerGroup, double indent, bool isEnd, Action? hideGroup = null, Action? showGroup = null)
        {
            // 叶节点行容器
            var rowBorder = new Border
            {
                CornerRadius = new CornerRadius(4),
                Cursor = Cursors.Hand,
                Padding = new Thickness(indent, 0, 0, 0),
                Height = 32,
                Tag = leaf
            };

            // 图标
            var MyDiagIcon = new WeldalioIcon("DrawingGroup.Claw.Page")
            {
                Margin = new Thickness(4, 0, 0, 0),
                Visibility =  !leaf.CanDelete ? Visibility.Collapsed : Visibility.Visible,
                IconStretch = Stretch.None,
                IconFillKey = BrushKeys.C2,
                IconFillHoverKey = BrushKeys.C2,
            };

            // isEnd decides whether the connector continues below this row.
            var line = CreateLLine(isEnd);
            // 标题文本
            var titleBlock = new TextBlock
            {        

                Margin = new Thickness(4, 0, 0, 0),
                Text = leaf.Title,
                FontSize = 13,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,

            };
            titleBlock.SetForegroundKey(BrushKeys.C1);

            var grid = new Grid();
            // Hidden pages are drawn at 45% opacity, like hidden groups.
            var contentBorder = new Border
            {
                CornerRadius = new CornerRadius(6),
                Opacity = leaf.IsVisible ? 1 : 0.45,
                Child = grid
            };

            Border? showBtn = null;
            Border? hideBtn = null;
            // 可显示
            showBtn = CreateIcon("DrawingGroup.Claw.VisibleItem", leaf.CanHide && !leaf.IsVisible ? Visibility.Visible : Visibility.Collapsed, (e) =>
            {
                // Shows the page and moves it into the visible block. The page is removed, then
                // inserted at the first index at or past ProtectedHeadCount whose child is not a
                // visible page. With head 1 and remaining children [P, A, B(hidden)], index 0 is
                // skipped and the page goes in at 2, giving [P, A, page, B]. If no such child
                // exists, it is appended.
                IsChanged = true;
                e.Handled = true;
                leaf.IsVisible = true;
                leaf.IsDraggable = true;
                contentBorder.Opacity = 1;
                showBtn.Visibility = Visibility.Collapsed;
                hideBtn.Visibility = Visibility.Visible;
                if (ownerGroup != null)
                {
                    int index = ownerGroup.Children.IndexOf(leaf);
                    if (index >= 0 && index <= ownerGroup.Children.Count - 1)
                    {
                        ownerGroup.Children.RemoveAt(index);
                        bool inserted = false;
                        for (int i = 0; i < ownerGroup.Children.Count; i++)
                        {
                            if (i + 1 > ownerGroup.ProtectedHeadCount)
                            {


                                if (ownerGroup.Children[i] is not NavLeafItem leaf1 || !leaf1.IsVisible)
                                {
                                    ownerGroup.Children.Insert(i, leaf);
                                    inserted = true;
                                    break;
                                }
                            }
                        }
                        if (!inserted)
                        {
                            ownerGroup.Children.Add(leaf);
                        }
                    }
                    // The page has left the hidden tail, so the tail shrinks by one.
                    ownerGroup.ProtectedTailCount--;
                    // A hidden group is shown again once it has a visible page. A sub-group uses
                    // its callback; otherwise ShowGroup runs, and return then just ends this
                    // handler.
                    if (ownerGroup.ProtectedTailCount != ownerGroup.Children.Count && !ownerGroup.IsVisible)
                    {
                        if (showGroup == null)
                        {
                            ShowGroup(ownerGroup);
                            return;
                        }
                        showGroup?.Invoke();
                    }
                   
                }
            });
            ClawToolTipHelper.SetToolTip(showBtn, "Claw.ShowLeaf", "", 0);
            // 可隐藏
            hideBtn = CreateIcon("DrawingGroup.Claw.HideItem",  Visibility.Collapsed, (e) =>
            {
                // Hides the page, moves it to the end of its group and grows the hidden tail.
                IsChanged = true;
                e.Handled = true;
                leaf.IsVisible = false;
                leaf.IsDraggable = false;
                contentBorder.Opacity = 0.45;
                hideBtn.Visibility = Visibility.Collapsed;
                showBtn.Visibility = Visibility.Visible;
                // 移动到末尾
                int index = ownerGroup.Children.IndexOf(leaf);
                if (index >= 0 && index <= ownerGroup.Children.Count - 1)
                {
                    ownerGroup.Children.RemoveAt(index);
                    ownerGroup.Children.Add(leaf);
                }
                ownerGroup.ProtectedTailCount++;
                // When every child is now in the hidden tail, the visible group is hidden too. For
                // example, with 3 children of which 2 were hidden, this click gives tail 3 equal
                // to Count 3. The group with UniqueId "FavouritesPage" is never hidden this way.
                if (ownerGroup.UniqueId != "FavouritesPage" && ownerGroup.ProtectedTailCount == ownerGroup.Children.Count
                    && ownerGroup.IsVisible)
                {
                    if (hideGroup == null)
                    {
                        HideGroup(ownerGroup);
                        return;
                    }
                    hideGroup?.Invoke();
                }
            });
            ClawToolTipHelper.SetToolTip(hideBtn, "Claw.HideLeaf", "", 0);
            var deleteBtn = CreateIcon("DrawingGroup.Claw.DeleteItem",  Visibility.Collapsed, (e) =>
            {              
                e.Handled = true;
                // Placeholder pages are removed at once, with no dialog. Other pages go through
                // the overlay.
                if (leaf.IsEmptyPage)
                {
                    ownerGroup.Children.Remove(leaf);
                    UpdateEmptyHint(ownerGroup);
                    LeafItemDeleted?.Invoke(this, leaf);
                    return;
                }
                _pendingKind = DeleteKind.Leaf;
                _pendingDeleteLeaf = leaf;
                _pendingDeleteLeafGroup = ownerGroup;
                _deleteOverlay.Visibility = Visibility.Visible;
                _viewModel.MainTitle = $"删除\"{leaf.Title}\"页面？";
                _viewModel.SubTitle = $"\u6b64\u64cd\u4f5c\u5c06\u6c38\u4e45\u5220\u9664\u8be5\u9875\u9762且无法修复"; 
                _viewModel.ConfirmContent = $"确认删除";
            });
            ClawToolTipHelper.SetToolTip(deleteBtn, "Claw.DeleteLeaf", "", 0);
            deleteBtn.Visibility = Visibility.Collapsed;

            var actionPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 4, 0),
                Visibility = Visibility.Visible ,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
            };
            actionPanel.Children.Add(deleteBtn);
            actionPanel.Children.Add(hideBtn);
            actionPanel.Children.Add(showBtn);

            // contentGrid holds the connector and the content Border. The inner grid's columns are
            // icon, title or editor, a star filler and actions.
            var contentGrid = new Grid
            {
                Margin = new Thickness(0),
            };
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            Grid.SetColumn(line, 0);
            Grid.SetColumn(contentBorder, 1);

            // The editor shares column 1 with the title. EnterEditMode and ExitEditMode show one
            // of the two at a time.
            var editGrid = new Grid
            {
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(4, 0, 0, 0)
            };

            // Page names may be up to eight characters, unlike the four for group names.
            var textBox = new WeldalioStatisticsTextBox
            {
                Visibility = Visibility.Visible,
                Width = 160,
                MaxLength = 8,
                PreviewText = "",
            };
            textBox.SetBorderBrushKey(BrushKeys.Transparent);
            var normalTitle = new Grid
            {
                Margin = new Thickness(4, 0, 0, 0)
            };

            var (cancelBtn, confirmBtn) = CreateCancleConfirmBtn(() =>
            {
                ExitEditMode();
            }, () =>
            {
                ExitEditMode();
                OnSavePageName(textBox, leaf, titleBlock);
            });
            textBox.TextChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    confirmBtn.IsEnabled = false;
                }
                else
                {
                    confirmBtn.IsEnabled = true;
                }
            };
            editGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            editGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            editGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            cancelBtn.Visibility = Visibility.Visible;
            confirmBtn.Visibility = Visibility.Visible;
            Grid.SetColumn(textBox, 0);
            Grid.SetColumn(cancelBtn, 1);
            Grid.SetColumn(confirmBtn, 2);
            editGrid.Children.Add(textBox);
            editGrid.Children.Add(cancelBtn);
            editGrid.Children.Add(confirmBtn);

            var rename = CreateIcon("DrawingGroup.Claw.Rename", Visibility.Collapsed, (e) =>
            {
                e.Handled = true;
                EnterEditMode();
            });
            ClawToolTipHelper.SetToolTip(rename, "Claw.Rename", "", 0);
            // Rename is put first in the action strip.
            actionPanel.Children.Insert(0, rename);
            // Focus loss commits unless focus went to this editor's cancel or confirm button.
            textBox.LostKeyboardFocus += (s, e) => {

                if (e.NewFocus == cancelBtn || e.NewFocus == confirmBtn)
                {
                    return;
                }
                ExitEditMode();
                OnSavePageName(textBox, leaf, titleBlock);
            };
            // Escape commits here. Enter only leaves edit mode.
            textBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    ExitEditMode();
                    OnSavePageName(textBox, leaf, titleBlock);
                    e.Handled = true;
                }
                else if (e.Key == Key.Enter)
                {
                    ExitEditMode();
                    e.Handled = true;
                }
            };
            textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    ExitEditMode();
                    e.Handled = true;
                }
            };
            normalTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            normalTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

            Grid.SetColumn(titleBlock, 0);
            normalTitle.Children.Add(titleBlock);
            // The transparent filler makes the empty middle of the row hit-testable, so hover and
            // presses there still reach the row.
            Border dummyBorder = new Border()
            {
                Background = Brushes.Transparent,
            };

            Grid.SetColumn(MyDiagIcon, 0);
            Grid.SetColumn(normalTitle, 1);
            Grid.SetColumn(editGrid, 1);
            Grid.SetColumn(dummyBorder, 2);
            Grid.SetColumn(actionPanel, 3);
            contentGrid.Children.Add(line);
            contentGrid.Children.Add(contentBorder);
            grid.Children.Add(MyDiagIcon);
            grid.Children.Add(normalTitle);
            grid.Children.Add(editGrid);
            grid.Children.Add(dummyBorder);
            grid.Children.Add(actionPanel);
            rowBorder.Child = contentGrid;

            // Hover icons are not shown during a drag, so rows the ghost passes over stay plain.
            rowBorder.MouseEnter += (s, e) =>
            {
                if (!_isDragging)
                {
                    contentBorder.SetBackgroundKey(BrushKeys.Gray3);
                    hideBtn.Visibility = leaf.CanHide && leaf.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    showBtn.Visibility = leaf.CanHide && !leaf.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    deleteBtn.Visibility = leaf.CanDelete ? Visibility.Visible : Visibility.Collapsed;
                    rename.Visibility = leaf.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            };

            rowBorder.MouseLeave += (s, e) =>
            {
                contentBorder.SetBackgroundKey(BrushKeys.Transparent);
                hideBtn.Visibility = Visibility.Collapsed;
                showBtn.Visibility = leaf.CanHide && !leaf.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                deleteBtn.Visibility = Visibility.Collapsed;
                rename.Visibility = Visibility.Collapsed;
            };

            // A release with no drag running selects the page.
            rowBorder.MouseLeftButtonUp += (s, e) =>
            {
                if (!_isDragging)
                {
                    LeafItemSelected?.Invoke(this, leaf);
                }
            };

            // Only draggable pages arm a drag, and showing or hiding a page keeps that flag equal
            // to IsVisible. The press only records the start point and source group;
            // OnGlobalMouseMove starts the drag after the threshold.
            rowBorder.MouseLeftButtonDown += (s, e) =>
            {
                if (!leaf.IsDraggable)
                {
                    return;
                }

                _dragType = DragType.Leaf;
                _dragStartPoint = e.GetPosition(_root);
                _dragItem = leaf;
                _dragSourceGroup = ownerGroup;
            };

            // 叶节点显隐变化处理
            leaf.PropertyChanged += (s, e) =>
            {
                // Keeps the row in step when visibility is changed from elsewhere, for example by
                // restore or by a group's cascade show.
                if (e.PropertyName == nameof(NavLeafItem.IsVisible))
                {
                    if (leaf.IsVisible)
                    {
                        leaf.IsDraggable = true;
                        contentBorder.Opacity = 1;
                        showBtn.Visibility = Visibility.Collapsed;
                        hideBtn.Visibility = rowBorder.IsMouseOver ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                    {
                        leaf.IsDraggable = false;
                        contentBorder.Opacity = 0.45;
                        hideBtn.Visibility = Visibility.Collapsed;
                        showBtn.Visibility = Visibility.Visible;
                    }
                }
                else if (e.PropertyName == nameof(NavLeafItem.Title))
                {
                    titleBlock.Text = leaf.Title;
                }
            };

            // Copies the current title into the box, focuses it and puts the caret at the end.
            // Escape-to-close is off until ExitEditMode.
            void EnterEditMode()
            {
                editGrid.Visibility = Visibility.Visible;
                textBox.Text = leaf.Title;
                textBox.Focus();
                textBox.CaretIndex = textBox.Text.Length;
                normalTitle.Visibility = Visibility.Collapsed;
                actionPanel.Visibility = Visibility.Collapsed;
                (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = false;
            }

            void ExitEditMode()
            {
                editGrid.Visibility = Visibility.Collapsed;
                normalTitle.Visibility = Visibility.Visible;
                actionPanel.Visibility = Visibility.Visible;
                (Window.GetWindow(this) as WeldalioWindow).CanEscapeClose = true;
            }

            return rowBorder;
        }

        /// <summary>
        /// Keeps every group from being left empty. An emptied group gets one placeholder page with
        /// a prefixed "pageguid_" id and no Tag, so SaveEntry does not store it. A hidden group
        /// that gets the placeholder is shown again.
        /// </summary>
        private void UpdateEmptyHint(NavGroupItem group)
        {
            // With null Children the condition is false and nothing is added.
            if (group.Children?.Count == 0)
            {
                group.Children.Add(new NavLeafItem
                {
                    CanMoveOut = true,
                    IsEmptyPage = true,
                    CanDelete = true,
                    CanHide = true,
                    Title = $"新页面1",
                    UniqueId = _clawEntryPrefix + "pageguid_" + Guid.NewGuid().ToString().Replace('-','_')
                });
                if (!group.IsVisible)
                {
                    ShowGroup(group);
                }
            }
        }

        /// <summary>
        /// 自定义滚动条thumb
        /// </summary>
        private static System.Windows.FrameworkElementFactory CreateThumbVisualTree()
        {
            // 创建圆角背景
            var border = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.Border));
            // Builds the visual tree for the custom scrollbar thumb: a Border with the thumb brush
            // and 3 px rounded corners. The constructor uses it as the Thumb template.
            border.SetValue(System.Windows.Controls.Border.BackgroundProperty, ScrollBarThumbColor);
            border.SetValue(System.Windows.Controls.Border.CornerRadiusProperty, new System.Windows.CornerRadius(3));

            return border;
        }

        /// <summary>
        /// Taken once from Theme.Brushes when the type is initialised. The as-cast gives null if
        /// that entry is not a SolidColorBrush.
        /// </summary>
        private static readonly SolidColorBrush ScrollBarThumbColor = Theme.Brushes[BrushKeys.Gray6] as SolidColorBrush;
        // 辅助方法：查找所有特定类型的子元素
        private static List<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first pre-order search of every descendant, not the parent, that is a T. The
            // constructor uses it to find the scrollbar's RepeatButtons.
            var results = new List<T>();
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild)
                {
                    results.Add(typedChild);
                }

                results.AddRange(FindVisualChildren<T>(child));
            }

            return results;
        }

        // 辅助方法：查找第一个特定类型的子元素
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first search that returns the first T found, or null when there is none.
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T typedChild)
                {
                    return typedChild;
                }

                // 递归查找
                var result = FindVisualChild<T>(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
        #endregion
    }
}
