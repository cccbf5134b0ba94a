/*
 * A WPF tab header that the user can drag sideways to reorder within its DragTabPanel, and that
 * carries its own right-click menu with rename, reset and delete entries. A left press on the
 * template's MainBorder captures the mouse. Moves past a 20-pixel dead zone become a horizontal
 * RenderTransform on this tab, while the neighbours it passes shift by one tab width. On release
 * or lost focus, those shifts are read back to move this tab's entry in the panel's Sort list.
 * Sort holds Items indices in display order and is shared with the panel, so the positions used
 * here are positions in Sort. The menu is built in the constructor, but its bindings, brushes and
 * mouse hooks are set in OnApplyTemplate, which throws when a named template part is missing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.Generic;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand so that the menu-item bindings made in
    /// OnApplyTemplate follow the Enabled and Visibility properties below.
    /// </summary>
    public class DragTabItem : TabItem, INotifyPropertyChanged
    {
        #region 滑鼠按下時取得點之資訊
        /// <summary>
        /// 是否等待
        /// </summary>
        private bool _isWaiting;
        /// <summary>
        /// 滑鼠按下時, 按下的位置 
        /// </summary>
        private Point _dragPoint;
        #endregion
        #region OnRender 所需用屬性
        /// <summary>
        /// Backing fields for the menu visibility properties; the default enum value is
        /// Visibility.Visible, so all three entries start visible.
        /// </summary>
        private Visibility _renameVisibility;
        private Visibility _deletedVisibility;
        private Visibility _resetVisibility;
        #endregion
        #region Property Getter Setter
        /// <summary>
        /// Finds this tab's index in Items, then where that index sits in TabPanel.Sort. With Items
        /// index 2 and Sort [0, 2, 1] the result is 1. Without a parent or Items it is 0. The
        /// TabPanel getter throws rather than yielding null when no panel can be found, so the
        /// null-conditional after it does not cover that case.
        /// </summary>
        private int mouseDownIndex
        {
            get
            {
                if (TabControlParent?.Items == null)
                    return 0;
                return TabPanel?.Sort?.IndexOf(this.TabControlParent.Items.IndexOf(this)) ?? 0;
            }
        }
        /// <summary>
        /// Where the tab stands in the order shown (after drags), as a press reads it: the DIY
        /// container lists its widgets in this order.
        /// </summary>
        public int CurrentIndex => mouseDownIndex;
        /// <summary>
        /// Whether the divider at the tab's right edge is drawn; the DIY container hides it beside
        /// the selected tab. Its tab style binds the divider's visibility to it.
        /// </summary>
        public static readonly DependencyProperty ShowRightLineProperty =
            DependencyProperty.Register(nameof(ShowRightLine), typeof(bool), typeof(DragTabItem), new PropertyMetadata(true));
        public bool ShowRightLine
        {
            get { return (bool)GetValue(ShowRightLineProperty); }
            set { SetValue(ShowRightLineProperty, value); }
        }
        /// <summary>
        /// 可以讓滑動的等待長度
        /// </summary>
        private const double WaitLength = 20;
        /// <summary>
        /// 是否正在被移動
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// 是否已經被拉動
        /// </summary>
        private bool _isDragged;
        /// <summary>
        /// 沿用的是TabPanel 內有佈列資訊
        /// </summary>
        private DragTabPanel _tabPanel;
        /// <summary>
        /// TabItem 的Template 控制參數項目
        /// </summary>
        private System.Windows.Controls.Border LeftBorder;
        private System.Windows.Controls.Border RightBorder;
        private System.Windows.Controls.Border MiddleBorder;
        /// <summary>
        /// MainBorder takes every mouse hook (press, move, release and right-press), and the
        /// context menu is placed against it.
        /// </summary>
        private System.Windows.Controls.Border MainBorder;
        private System.Windows.Controls.Border StateLogoBorder;
        /// <summary>
        /// MenuIcon and StateLogoBorder are collapsed whenever the tab is unselected or its Width
        /// is below 120.
        /// </summary>
        private WeldalioIcon MenuIcon;
        /// <summary>
        /// TabItem 的Template 右鍵選單項目
        /// </summary>
        private System.Windows.Controls.ContextMenu TabContextMenu;
        /// <summary>
        /// Created in MakeMenuContext during construction; the two separators are the anchors that
        /// AddMenuItem and AddMenuItemDown insert against.
        /// </summary>
        private System.Windows.Controls.MenuItem _renameMenuItem;
        private System.Windows.Controls.MenuItem _deleteMenuItem;
        private System.Windows.Controls.MenuItem _resetMenuItem;
        private System.Windows.Controls.Separator _menuSeparatorTop;
        private System.Windows.Controls.Separator _menuSeparatorBottom;
        /// <summary>
        /// 目前TabItem 的 TabControl parent
        /// </summary>
        private DragTabControl _tabControlParent;

        /// <summary>
        /// Looks up the hosting DragTabControl and caches the first non-null result; yields null
        /// while the tab is not hosted in a DragTabControl.
        /// </summary>
        private DragTabControl TabControlParent
        {
            get
            {
                if (_tabControlParent == null)
                {
                    _tabControlParent =
                        ItemsControl.ItemsControlFromItemContainer(this) as DragTabControl;
                }

                return _tabControlParent;
            }
        }
        /// <summary>
        /// 小結為什麼需要使用TabPanel， 是因為ItemControl 在這次 .net core 使用中找不到Generator
        /// 需要直接上朔ItemsPresenter 找到TabPanel 間接獲得佈列資訊
        /// </summary>
        internal DragTabPanel TabPanel
        {
            // Takes the parent's HeaderPanel on first use and keeps it. It throws
            // InvalidOperationException if neither a set value nor a parent panel is available, so
            // callers reaching this before the tab is hosted will throw.
            get
            {
                // Try to get the matching DragTabPanel
                if (_tabPanel == null && TabControlParent != null)
                {
                    _tabPanel = TabControlParent.HeaderPanel;
                }

                if (_tabPanel == null)
                {
                    throw new InvalidOperationException("DragTabPanel is null");
                }

                return _tabPanel;
            }
            // A value set here is used as is, and the parent lookup is then skipped.
            set => _tabPanel = value;
            
        }
        #endregion
        #region OnRender 所需Property  菜單功能項目提示功能布林<可使用性>
        private bool _renameEnabled = true;
        /// <summary>
        /// Each setter here raises PropertyChanged even when the value is unchanged. The bindings
        /// from OnApplyTemplate copy the value to the matching menu item's IsEnabled or Visibility.
        /// </summary>
        public bool RenameEnabled
        {
            get { return _renameEnabled; }
            set
            {
                _renameEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RenameEnabled)));
            }
        }
        /// <summary>
        /// ContextMenu_Opened also reads this and collapses the rename item only when it is
        /// Collapsed; Hidden is treated as shown there.
        /// </summary>
        public Visibility RenameVisibility
        {
            get { return _renameVisibility; }
            set
            {
                _renameVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RenameVisibility)));
            }
        }
        private bool _deleteEnabled = true;
        public bool DeleteEnabled
        {
            get { return _deleteEnabled; }
            set
            {
                _deleteEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DeleteEnabled)));
            }
        }
        public Visibility DeleteVisibility
        {
            get { return _deletedVisibility; }
            set
            {
                _deletedVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DeleteVisibility)));
            }
        }
        private bool _resetEnable = true;
        public bool ResetEnable
        {
            get { return _resetEnable; }
            set
            {
                _resetEnable = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResetEnable)));
            }
        }
        public Visibility ResetVisibility
        {
            get { return _resetVisibility; }
            set
            {
                _resetVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResetVisibility)));
            }
        }
        #endregion
        #region OnRender 所需Property 圖標<可見性>
        private double _itemWidth;
        /// <summary>
        /// Used in all drag arithmetic: the decoration sizes, the clamp on the offset and the
        /// distance neighbours shift. Nothing in this class assigns it, so it must be set from
        /// outside before a drag, otherwise everything is computed from zero.
        /// </summary>
        public double ItemWidth
        {
            get => _itemWidth;
            set
            {
                _itemWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ItemWidth)));
            }
        }
        #endregion
        #region 成員變數
        /// <summary>
        /// 用於TabItem 已經被移置位置
        /// 使得當TabItem 不會受上層Panel 規定而收到改變
        /// </summary>
        public bool IsDragged => _isDragged;

        /// <summary>
        /// 用於TabItem 已經被移置位置 以及重置位置已經被設定值
        /// 使得上層Panel 的Arrange 控制本身位置
        /// </summary>
        public bool IsDragging => _isDragging;
        #endregion
        #region 公開事件代理
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised from the matching menu item's Click, alongside the Command bound in
        /// OnApplyTemplate, which receives this tab as its parameter.
        /// </summary>
        public event RoutedEventHandler ResetHandle;
        public event RoutedEventHandler DeletedHandle;
        public event RoutedEventHandler RenameHandle;
        #endregion
        // 不知道為何DrawTabControl 中更改主題無法修正DrawTabItem 的顏色資訊 以防萬一 ==
        #region 動態Theme Brush
        private System.Windows.Media.Brush _brushL2 = Theme.Brushes["Brush.L2"];
        /// <summary>
        /// Snapshots of the theme brushes used for the drag gradients; UpdateBrush compares the
        /// live theme against them and rebuilds the gradients only when they differ.
        /// </summary>
        private System.Windows.Media.Brush _brushL3 = Theme.Brushes["Brush.L3"];
        #endregion
        /// <summary>
        /// Builds the menu before any template exists, so AddMenuItem and AddMenuItemDown can be
        /// called right after construction.
        /// </summary>
        public DragTabItem()
        {
            TabContextMenu = MakeMenuContext();
        }
        /// <summary>
        /// 提供給用戶添加在頂部選單
        /// </summary>
        /// <param name="menuItems"></param>
        public void AddMenuItem(params MenuItem[] menuItems)
        {
            if (null == menuItems)
                return;
            // Items go just above the top separator. Inserting from last to first at the same
            // index keeps their given order: for [A, B] at index k, B lands at k, then A at k
            // pushes B to k+1. Nothing is added for a null array or a missing separator.
            int index = TabContextMenu.Items.IndexOf(_menuSeparatorTop);
            if (index < 0)
                return;
            for (int i = menuItems.Length - 1; i >= 0; i--)
            {
                var menuItem = menuItems[i];
                TabContextMenu.Items.Insert(index, menuItem);
            }
        }
        /// <summary>
        /// 提供給用戶添加在底部選單
        /// </summary>
        /// <param name="menuItems"></param>
        public void AddMenuItemDown(params MenuItem[] menuItems)
        {
            if (null == menuItems)
                return;
            // Same reversed insertion, but into the slot right after the bottom separator, so the
            // added items appear between it and the reset entry, in the order given.
            int index = TabContextMenu.Items.IndexOf(_menuSeparatorBottom);
            if (index < 0)
                return;
            for (int i = menuItems.Length - 1; i >= 0; i--)
            {
                var menuItem = menuItems[i];
                TabContextMenu.Items.Insert(index + 1, menuItem);
            }
        }
        /// <summary>
        /// 控制是否顯示狀態是示燈
        /// </summary>
        /// <param name="visiblity"></param>
        public void SetStateLogoVisible(Visibility visiblity)
        {
            // Width is the Width property, not the rendered size; below 120 the logo is collapsed
            // whatever is asked. An unset Width is NaN, which fails this comparison and so lets
            // the logo show.
            if (Width < 120)
            {
                this.StateLogoBorder.Visibility = Visibility.Collapsed;
                return;
            }
            else
                this.StateLogoBorder.Visibility = Visibility.Visible;
            // Showing is an instant jump to opacity 1; hiding fades from 1 to 0 over half a
            // second. In both cases Visibility stays Visible and only Opacity changes.
            DoubleAnimation DA = new DoubleAnimation();
            if (visiblity.Equals(Visibility.Visible))
            {
                DA.From = 0;
                DA.To = 1;
                DA.Duration = new Duration(TimeSpan.FromSeconds(0));
            }
            else
            {
                DA.From = 1;
                DA.To = 0;
                DA.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            }
            Storyboard.SetTarget(DA, StateLogoBorder);
            Storyboard.SetTargetProperty(DA, new PropertyPath(OpacityProperty));
            Storyboard SB = new Storyboard();
            SB.Children.Add(DA);
            SB.Begin();
        }
        /// <summary>
        /// Ends a press or a drag. It reorders only when the pointer left the dead zone. In every
        /// case it hides the drag decorations, clears both flags, drops the z-index back to 1 and
        /// releases MainBorder's capture. With no drag under way, only that reset part runs.
        /// </summary>
        public void LeftMouseUpHandle()
        {
            if (_isDragged)
            {
                int currentMoveIndex = mouseDownIndex;
                // Reads the landing position from the shifts MainBorder_MouseMove left on the
                // other tabs. Scanning Sort from the left, the first tab shifted right marks the
                // landing for a leftward drag and stops the scan. Each tab shifted left moves the
                // landing to its own position, so the last one wins for a rightward drag. With no
                // shifts, the tab keeps its position.
                for (int i = 0; i < TabPanel.Sort.Count; i++)
                {
                    // Skips Sort entries that have no matching child.
                    if (TabPanel.Children.Count > TabPanel.Sort[i])
                    {
                        DragTabItem drag =
                            TabPanel.Children[TabPanel.Sort[i]] as DragTabItem;
                        if (i != currentMoveIndex && drag != null)
                        {
                            // 理論上來來說不會有2個transform 但是沒打釘子時, 有一支上下2支, 在這裡釘上一個推著走的釘子 以後在用
                            if (drag.RenderTransform.Value.OffsetX > 0)
                            {
                                currentMoveIndex = i;
                                break;
                            }
                            else if (drag.RenderTransform.Value.OffsetX < 0)
                            {
                                currentMoveIndex = i;
                            }
                        }
                        // Clears each visited tab's shift; tabs after a break are cleared by the
                        // loop further down.
                        if (drag != null)
                            drag.RenderTransform = new TranslateTransform(0, 0);
                    }
                }
                if (TabControlParent != null)
                {
                    // Moves this tab's Items index inside Sort. Rightward: with Sort [0,1,2,3] and
                    // the tab at position 0 having shifted positions 1 and 2, the landing is 2;
                    // taking out 0 gives [1,2,3], and inserting at 2 gives [1,2,0,3]. Leftward:
                    // tab 3 passing positions 1 and 2 lands at 1, giving [0,3,1,2].
                    int index = TabControlParent.Items.IndexOf(this);
                    TabPanel.Sort.Remove(index);
                    TabPanel.Sort.Insert(currentMoveIndex, index);
                }
                // Clears every shift, this tab's own included. Rewire, OnReSort and the parent's
                // ItemMoved run only after Sort holds the new order.
                foreach (object child in TabPanel.Children)
                {
                    DragTabItem drag = child as DragTabItem;
                    if (drag != null)
                        drag.RenderTransform = new TranslateTransform(0, 0);
                }
                TabPanel.Rewire();
                TabPanel.OnReSort();
                TabControlParent?.ItemMoved(this);
            }
            this.LeftBorder.Visibility = Visibility.Collapsed;
            this.RightBorder.Visibility = Visibility.Collapsed;
            this.MiddleBorder.Visibility = Visibility.Collapsed;
            _isDragging = false;
            _isDragged = false;
            // Restores normal stacking after the press raised this tab to 999.
            Panel.SetZIndex(this, 1);
            MainBorder.ReleaseMouseCapture();
        }
        /// <summary>
        /// Each GetTemplateChildSafe call throws if its part is missing, so a template must name
        /// LeftBorder, RightBorder, MiddleBorder, MainBorder, StateLogo and MenuIcon.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            LeftBorder =
                this.GetTemplateChildSafe<System.Windows.Controls.Border>("LeftBorder");
            RightBorder =
                this.GetTemplateChildSafe<System.Windows.Controls.Border>("RightBorder");
            MiddleBorder =
                this.GetTemplateChildSafe<System.Windows.Controls.Border>("MiddleBorder");
            MainBorder =
                this.GetTemplateChildSafe<System.Windows.Controls.Border>("MainBorder");
            StateLogoBorder =
                this.GetTemplateChildSafe<System.Windows.Controls.Border>("StateLogo");
            MenuIcon =
                this.GetTemplateChildSafe<WeldalioIcon>("MenuIcon");
            // The side decorations fade horizontally between the two theme levels: L2 to L3 on the
            // left, L3 to L2 on the right.
            if (this.LeftBorder != null)
                this.LeftBorder.BorderBrush = new LinearGradientBrush(
                  Theme.SolidColorBrushes["Brush.L2"].Color,
                  Theme.SolidColorBrushes["Brush.L3"].Color,
                  new System.Windows.Point(0, 0), new System.Windows.Point(1, 0));
            if (this.RightBorder != null)
                this.RightBorder.BorderBrush = new LinearGradientBrush(
                  Theme.SolidColorBrushes["Brush.L3"].Color,
                  Theme.SolidColorBrushes["Brush.L2"].Color,
                  new System.Windows.Point(0, 0), new System.Windows.Point(1, 0));
            TabContextMenu.PlacementTarget = MainBorder;

            #region OnRender 滑鼠右鍵選單項目顯現事件註冊
            // A binding with a source and no path yields the source itself, so each menu command
            // receives this tab as its parameter.
            Binding DataSource = new Binding() { Source = this };

            Binding RenameEnabled = new Binding(nameof(this.RenameEnabled)) { Source = this };
            Binding RenameVisiable = new Binding(nameof(this.RenameVisibility)) { Source = this };
            // The command is read through the path Parent.RenameItemCommand on this tab; while
            // that path resolves to nothing the item has no command, and only the Click event
            // acts. The same holds for delete and reset below.
            Binding RenameCommand = new Binding("Parent.RenameItemCommand") { Source = this };
            _renameMenuItem.SetBinding(MenuItem.IsEnabledProperty, RenameEnabled);
            _renameMenuItem.SetBinding(MenuItem.VisibilityProperty, RenameVisiable);
            _renameMenuItem.SetBinding(MenuItem.CommandProperty, RenameCommand);
            _renameMenuItem.SetBinding(MenuItem.CommandParameterProperty, DataSource);

            Binding DeleteEnabled = new Binding(nameof(this.DeleteEnabled)) { Source = this };
            Binding DeletedVisiable = new Binding(nameof(this.DeleteVisibility)) { Source = this };
            Binding DeleteCommand = new Binding("Parent.DeleteItemCommand") { Source = this };
            _deleteMenuItem.SetBinding(MenuItem.IsEnabledProperty, DeleteEnabled);
            _deleteMenuItem.SetBinding(MenuItem.VisibilityProperty, DeletedVisiable);
            _deleteMenuItem.SetBinding(MenuItem.CommandProperty, DeleteCommand);
            _deleteMenuItem.SetBinding(MenuItem.CommandParameterProperty, DataSource);

            Binding ResetEnabled = new Binding(nameof(this.ResetEnable)) { Source = this };
            Binding ResetVisiable = new Binding(nameof(this.ResetVisibility)) { Source = this };
            Binding ResetCommand = new Binding("Parent.ResetItemCommand") { Source = this };
            _resetMenuItem.SetBinding(MenuItem.IsEnabledProperty, ResetEnabled);
            _resetMenuItem.SetBinding(MenuItem.VisibilityProperty, ResetVisiable);
            _resetMenuItem.SetBinding(MenuItem.CommandProperty, ResetCommand);
            _resetMenuItem.SetBinding(MenuItem.CommandParameterProperty, DataSource);
            #endregion

            #region OnRender 滑鼠事件註冊
            // MenuIcon's left press and MainBorder's right press both toggle the menu.
            // MainBorder's left press, moves and any button release drive the drag.
            MenuIcon.MouseLeftButtonDown += MenuOpenHandle;
            MainBorder.MouseRightButtonDown += MenuOpenHandle;
            MainBorder.MouseLeftButtonDown += MainBorder_MouseLeftButtonDown;
            MainBorder.MouseUp += MainBorder_MouseUp;
            MainBorder.MouseMove += MainBorder_MouseMove;
            this.SizeChanged += DragTabItem_SizeChanged;
            this.LostFocus += DragTabItem_LostFocus;
            #endregion
        }
        /// <summary> 將獲取模板來源轉換為具體類型屬性</summary>
        private T GetTemplateChildSafe<T>(string childName) where T : DependencyObject
        {
            // A missing part and a part of the wrong type both come back as null from the cast,
            // and both throw.
            var child = this.GetTemplateChild(childName) as T;
            if (child == null)
                throw new InvalidOperationException(
                    "DragTabItem Ensure the template contains a control with name '"
                        + childName + "'.");
            return child;
        }
        #region OnRender 區塊
        private void DragTabItem_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus mid-drag finishes the drag as if the button were released, so the mouse
            // does not stay captured.
            LeftMouseUpHandle();
        }
        private void DragTabItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The menu icon shows only on a selected tab with Width 120 or more; otherwise the
            // icon and state logo collapse. An unset Width is NaN, so both stay collapsed.
            if (IsSelected && Width >= 120)
                this.MenuIcon.Visibility = Visibility.Visible;
            else
            {
                this.MenuIcon.Visibility = Visibility.Collapsed;
                this.StateLogoBorder.Visibility = Visibility.Collapsed;
            }
        }
        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            // Selection can change before the template is applied, while these parts are still
            // null.
            if (MenuIcon == null || StateLogoBorder == null)
                return;
            // Same width rule as the size handler; when wide enough, the state logo is left as it
            // is.
            if (Width >= 120)
                this.MenuIcon.Visibility = Visibility.Visible;
            else
            {
                this.MenuIcon.Visibility = Visibility.Collapsed;
                this.StateLogoBorder.Visibility = Visibility.Collapsed;
            }
        }
        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            if (MenuIcon != null)
                this.MenuIcon.Visibility = Visibility.Collapsed;
            if (StateLogoBorder != null)
                this.StateLogoBorder.Visibility = Visibility.Collapsed;
        }
        private void MainBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press only arms the drag. It records the point in the parent's coordinates, marks
            // the dead zone as pending, lifts this tab above its neighbours and captures the
            // mouse, so moves and the release keep reaching MainBorder outside its bounds. A press
            // while already armed does nothing.
            var itemsControl = TabControlParent;
            if (!_isDragging)
            {
                _isDragging = true;
                _isWaiting = true;
                // 按下滑鼠時，取得滑鼠在目前拖移控制項內位置
                _dragPoint = e.GetPosition(itemsControl);
                _dragPoint = new Point(_dragPoint.X, _dragPoint.Y);
                Panel.SetZIndex(this, 999);
                MainBorder.CaptureMouse();
            }
        }
        /// <summary>
        /// 不處理 MainBorder 傳遞上來的 MouseLeftButtonDown 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // 一定要隔離開 MainBorder MouseLeftButtonDown 事件 PreMovePointer 會指向0 0點
        }
        private void MainBorder_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs only while armed. The X distance from the stored point is ignored while inside
            // the 20-pixel dead zone. Once past it, the tab counts as dragged, and the dead zone
            // no longer applies for this press.
            if (_isDragging)
            {
                #region 取得上層Parent
                var itemsControl = TabControlParent;
                if (itemsControl == null)
                    return;
                #endregion
                #region 滑鼠移動後，取得目前滑鼠相對位置及和一開始按下何時的偏移差
                // 目前滑鼠相對位置
                var dragPoint = e.GetPosition(itemsControl);
                dragPoint = new Point(dragPoint.X, dragPoint.Y);
                // 和最初按下時偏移差
                double val = (dragPoint.X - _dragPoint.X);
                // Example: press at X 100, then move to 115; the distance of 15 is within 20, so
                // nothing happens. A move to 125 starts the drag with a delta of 25.
                if (Math.Abs(val) <= WaitLength && _isWaiting)
                    return;
                _isWaiting = false;
                _isDragged = true;
                #endregion
                #region 視覺及相對項目 調整 --- TabItem
                this.LeftBorder.Visibility = Visibility.Visible;
                this.RightBorder.Visibility = Visibility.Visible;
                this.MiddleBorder.Visibility = Visibility.Visible;

                // Picks up a theme change since the last drag frame.
                UpdateBrush();

                // The side borders are a quarter of ItemWidth and are pushed outside the tab by
                // negative margins; with ItemWidth 120 each is 30 wide and reaches 31 plus padding
                // beyond its edge.
                LeftBorder.Margin =
                    new Thickness(-Padding.Left - /* 負左邊*/
                    ItemWidth / 4 - 1, -1, 0, -1); /* 0上0右 不動*/
                LeftBorder.Width = ItemWidth / 4; /* 1/4 大小*/
                RightBorder.Margin = new Thickness(/* 0左不動*/ 0, -1 /* 負上*/,
                    -ItemWidth / 4 - Padding.Right /* 負右*/, -1 /* 不動下*/);
                RightBorder.Width = ItemWidth / 4; /* 1/4 大小*/
                MiddleBorder.Width = ItemWidth;/* 視覺調白 */
                MiddleBorder.Margin = new Thickness(
                    -Padding.Left - 2, -1,
                    -Padding.Right - 1, -1);
                #endregion
                #region 根據滑鼠 與上一次偏移量 計算新的偏移量
                // The stored point moves to the pointer at the end of every move, so val is the
                // change since the last move, and adding the current transform offset accumulates
                // the total. The clamp below keeps the tab inside the panel: with VisualOffset.X
                // 240, ItemWidth 120 and a panel 600 wide, the offset stays between -240 and 240.
                double offset = val;
                // 考慮兩個矩陣合併值
                offset += RenderTransform.Value.OffsetX;
                /** 1.-this.VisualOffset.X 代碼
                        當被移動到0 位的情況、MainBorder 實際計算會扣掉 MainBorder padding 格
                        使得最終移動量為0 為零。
                    2.TabPanel ActualWidth - (this.ItemWidth + this.VisualOffset.X) 代碼
                        同理 ~~
                 */
                offset = Math.Min(Math.Max(-this.VisualOffset.X, offset),
                   TabPanel.ActualWidth - this.ItemWidth - this.VisualOffset.X);
                #endregion
                #region 滑鼠移過或縮後項目後 推著前後項目
                // All other shifts are cleared and recomputed from scratch on every move, so a
                // neighbour returns to its place as soon as the pointer backs off.
                foreach (object child in TabPanel.Children)
                {
                    DragTabItem other = child as DragTabItem;
                    if (other != null && other != this)
                        other.RenderTransform = new TranslateTransform(0, 0);
                }
                // Dragging right walks the tabs after this one in Sort, summing their widths; a
                // tab shifts left by this tab's ItemWidth once the offset passes its midpoint.
                // With neighbours 100 wide, offset 60 shifts the first (60 > 50), and the second
                // needs more than 150. An offset of exactly 0 takes the other branch and shifts
                // nothing.
                if (offset > 0)
                {
                    double currentPushed = 0;
                    for (int currentMoveIndex = mouseDownIndex + 1;
                            currentMoveIndex < TabPanel.Sort.Count;
                            currentMoveIndex++)
                    {
                        DragTabItem drag =
                            TabPanel.Children[TabPanel.Sort[currentMoveIndex]] as DragTabItem;
                        if (drag != null)
                        {
                            if (offset > currentPushed + drag.ItemWidth / 2)
                                // 如果偏移量  大於被動者的長度
                                drag.RenderTransform = new TranslateTransform(-ItemWidth, 0);
                            currentPushed += drag.ItemWidth;
                        }
                    }
                }
                else
                {
                    // Mirror image for leftward drags: tabs before this one shift right by
                    // ItemWidth once -offset passes their midpoints, counted outward from this
                    // tab.
                    double currentPushed = 0;
                    for (int currentMoveIndex = mouseDownIndex - 1; currentMoveIndex >= 0; currentMoveIndex--)
                    {
                        DragTabItem drag = TabPanel.Children[TabPanel.Sort[currentMoveIndex]] as DragTabItem;
                        if (drag != null)
                        {
                            if (-offset > currentPushed + drag.ItemWidth / 2)
                                drag.RenderTransform = new TranslateTransform(ItemWidth, 0);
                            currentPushed += drag.ItemWidth;
                        }
                    }
                }
                #endregion
                #region RenderTransform 實作移動
                // Only the RenderTransform moves; the tab's layout slot stays where it was until
                // release rewrites Sort. The stored point is then clamped to the panel's width, so
                // after the pointer leaves the panel the next delta is measured from the panel
                // edge.
                TranslateTransform trans = new TranslateTransform(offset, 0);
                /// 要求 MainBorder DragTabItem 設定 偏移方法 (拉鎖) 用於要求TabPanel DragTabPanel 抑制是否
                /// 重新佈局Price
                RenderTransform = trans;
                /// 要求 MainBorder DragTabItem 去要求 ItemControl 阻止不要亂亂移動了 先搬下
                _dragPoint = new Point(Math.Min(Math.Max(0, dragPoint.X), TabPanel.ActualWidth), dragPoint.Y);
                #endregion
            }
        }
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Runs TabItem's own left-press handling at release, since the empty
            // OnMouseLeftButtonDown override withholds it on press. MouseUp fires for any button,
            // so a right or middle release also ends the drag.
            base.OnMouseLeftButtonDown(e); // 釋放滑鼠結算
            LeftMouseUpHandle();
        }
        private void MenuOpenHandle(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;// 阻止引發上層 MainBorder 事件
            // Toggles rather than only opening, so a second press on the icon closes the menu.
            if (TabContextMenu.IsOpen)
                TabContextMenu.IsOpen = false;
            else
                TabContextMenu.IsOpen = true;
        }
        /// <summary>
        /// 頂部重命名、底部 重置/刪除、  單存 刪除 
        /// </summary>
        /// <returns></returns>
        private ContextMenu MakeMenuContext()
        {
            // Fixed order: top separator, rename, bottom separator, reset, delete. The top
            // separator starts collapsed, and ContextMenu_Opened shows it only when AddMenuItem
            // has put items above it.
            ContextMenu menuContext = new ContextMenu();

            _menuSeparatorTop = new Separator() { Visibility = Visibility.Collapsed, Margin = new Thickness(0, 1, 0, 1) };
            _menuSeparatorTop.SetBorderBrushKey("Brush.L2");

            _renameMenuItem = new MenuItem() { Padding = new Thickness(2), Tag = this, Header = new TextBlock() { Text = Theme.Languages.GetCurrentLanguageText("重命名 标签名称", true)}, Style = MakeMenuItemStyle() };
            _renameMenuItem.Click += RenameMenuItem_Click;

            _menuSeparatorBottom = new Separator() { Margin = new Thickness(0, 1, 0, 1) };
            _menuSeparatorBottom.SetBorderBrushKey("Brush.L2");

            // The reset and delete headers are each three runs: a localized prefix, the tab's
            // Header bound live, and a localized suffix, so renaming the tab updates the menu
            // text.
            _resetMenuItem = new MenuItem() { Padding = new Thickness(2), Tag = this };
            TextBlock resetHeaderBlock = new TextBlock();
            Run Reset = new Run() { Text = Theme.Languages.GetCurrentLanguageText("重置 ", true) };
            Run TabName = new Run();
            Run Page = new Run() { Text = Theme.Languages.GetCurrentLanguageText(" 页面", true)};
            resetHeaderBlock.Inlines.Add(Reset);
            resetHeaderBlock.Inlines.Add(TabName);
            resetHeaderBlock.Inlines.Add(Page);
            _resetMenuItem.Header = resetHeaderBlock;
            _resetMenuItem.Style = MakeMenuItemStyle();
            _resetMenuItem.Click += ResetMenuItem_Click;
            Binding resetMenuHeader = new Binding(nameof(Header)) { Source = this };
            TabName.SetBinding(Run.TextProperty, resetMenuHeader);

            _deleteMenuItem = new MenuItem() { Padding = new Thickness(2), Tag = this };
            TextBlock deleteHeaderBlock = new TextBlock();
            Run Delete = new Run() { Text = Theme.Languages.GetCurrentLanguageText("删除 ", true) };
            Run TabName1 = new Run();
            Run Page1 = new Run() { Text = Theme.Languages.GetCurrentLanguageText(" 页面", true)};
            deleteHeaderBlock.Inlines.Add(Delete);
            deleteHeaderBlock.Inlines.Add(TabName1);
            deleteHeaderBlock.Inlines.Add(Page1);
            _deleteMenuItem.Header = deleteHeaderBlock;
            _deleteMenuItem.Style = MakeMenuItemStyle();
            _deleteMenuItem.Click += DeleteMenuItem_Click;
            Binding deleteMenuHeader = new Binding(nameof(Header)) { Source = this };
            TabName1.SetBinding(Run.TextProperty, deleteMenuHeader);

            menuContext.Opened += ContextMenu_Opened;
            menuContext.Items.Add(_menuSeparatorTop);
            menuContext.Items.Add(_renameMenuItem);
            menuContext.Items.Add(_menuSeparatorBottom);
            menuContext.Items.Add(_resetMenuItem);
            menuContext.Items.Add(_deleteMenuItem);

            return menuContext;
        }
        /// <summary>
        /// 右鍵選單呼出之前需求布林判斷是否選擇中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // On a selected tab every menu item is shown, user-added ones included, except the
            // built-ins whose Visibility property is Collapsed.
            if (IsSelected)
            {
                foreach (var item in TabContextMenu.Items)
                {
                    MenuItem menu = item as MenuItem;
                    if (menu != null)
                    {
                        if (menu == this._renameMenuItem && RenameVisibility.Equals(Visibility.Collapsed))
                        { menu.Visibility = Visibility.Collapsed; continue; }
                        if (menu == this._resetMenuItem && ResetVisibility.Equals(Visibility.Collapsed))
                        { menu.Visibility = Visibility.Collapsed; continue; }
                        if (menu == this._deleteMenuItem && DeleteVisibility.Equals(Visibility.Collapsed))
                        { menu.Visibility = Visibility.Collapsed; continue; }
                        menu.Visibility = Visibility.Visible;
                    }
                }
                // The top separator shows only if something sits above it, meaning AddMenuItem was
                // used. The bottom one always has the top separator and rename before it, so it
                // shows whenever the tab is selected.
                int resetindex = TabContextMenu.Items.IndexOf(this._menuSeparatorTop);
                int ClosedIndex =
                TabContextMenu.Items.IndexOf(this._menuSeparatorBottom);
                if (resetindex > 0)
                    _menuSeparatorTop.Visibility = Visibility.Visible;
                else
                    _menuSeparatorTop.Visibility = Visibility.Collapsed;
                if (ClosedIndex > 0)
                    _menuSeparatorBottom.Visibility = Visibility.Visible;
                else
                    _menuSeparatorBottom.Visibility = Visibility.Collapsed;
            }
            else
            {
                // An unselected tab offers only delete: every other item, added ones too, and both
                // separators are collapsed.
                foreach (var item in TabContextMenu.Items)
                {
                    MenuItem menu = item as MenuItem;
                    if (menu != null && menu != this._deleteMenuItem)
                        menu.Visibility = Visibility.Collapsed;
                }
                this._menuSeparatorTop.Visibility = Visibility.Collapsed;
                this._menuSeparatorBottom.Visibility = Visibility.Collapsed;
            }
        }
        private void RenameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item, not the tab, is the sender; its Tag holds this tab.
            RenameHandle?.Invoke(sender, e);
        }
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeletedHandle?.Invoke(sender, e);
        }
        private void ResetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ResetHandle?.Invoke(sender, e);
        }
        /// <summary>
        /// Each call builds a fresh style whose only rule greys out disabled items with the
        /// Brush.Gray6 resource, looked up dynamically so theme switches apply.
        /// </summary>
        private Style MakeMenuItemStyle()
        {
            Style currentStyle = new Style() { TargetType = typeof(MenuItem) };
            Trigger IsEnabled = new Trigger() { Property = UIElement.IsEnabledProperty, Value = false };
            Setter IsEnableForeground = new Setter() { Property = Control.ForegroundProperty, Value = new DynamicResourceExtension("Brush.Gray6") };
            IsEnabled.Setters.Add(IsEnableForeground);
            currentStyle.Triggers.Add(IsEnabled);
            return currentStyle;
        }
        private void UpdateBrush()
        {
            // Rebuilds the two gradients only when either live theme brush fails EqualsRGB against
            // its snapshot, then takes new snapshots. It is called on every drag move, so the
            // comparison alone is the usual path.
            if (!_brushL2.EqualsRGB(Theme.Brushes["Brush.L2"]) || !_brushL3.EqualsRGB(Theme.Brushes["Brush.L3"]))
            {
                if (this.LeftBorder != null)
                    this.LeftBorder.BorderBrush = new LinearGradientBrush(
                      Theme.SolidColorBrushes["Brush.L2"].Color,
                      Theme.SolidColorBrushes["Brush.L3"].Color,
                      new System.Windows.Point(0, 0), new System.Windows.Point(1, 0));
                if (this.RightBorder != null)
                    this.RightBorder.BorderBrush = new LinearGradientBrush(
                      Theme.SolidColorBrushes["Brush.L3"].Color,
                      Theme.SolidColorBrushes["Brush.L2"].Color,
                      new System.Windows.Point(0, 0), new System.Windows.Point(1, 0));
                _brushL2 = Theme.Brushes["Brush.L2"];
                _brushL3 = Theme.Brushes["Brush.L3"];
            }
        }
        #endregion
    }
}
