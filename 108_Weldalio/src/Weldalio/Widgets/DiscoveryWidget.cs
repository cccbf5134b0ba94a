/*
 * Shows saved web apps as tiles in a 7-column by 3-row grid, with a plus button that opens and
 * closes a borderless window holding the web-app picker control. CreateDefaultLayout builds
 * everything once: it loads one tile per entry in WebAppsData.appList, placing each tile by its
 * list index, and wires the plus button, window and tile-grid events. Pressing the plus button
 * toggles is_add_open, and reset_animation then drives both the icon rotation and the window's own
 * storyboard; Storyboard_Completed hides or focuses the window when that storyboard ends. On mouse
 * up over the tile grid, a click is told from a drag by comparing it with the mouse-down point:
 * clicks open or remove a tile, and drags rewrite appList in grid order and submit it.
 * RefreshDefault and RefreshControl let outside callers add, remove, refresh or rebuild tiles and
 * update the picker.
 */
using LightweightJsonConverter;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets
{
    public class DiscoveryWidget : Sdk.ModuleModel.Widget, IDiscoveryModifyRec, IWeekEventLanguage
    {
        private Grid grid;
        private Label AddNewWebImage;
        /// <summary>
        /// Tile grid size. col also turns a list index into a cell: index 9 with col 7 lands at row
        /// 1, column 2.
        /// </summary>
        private int row = 3;
        private int col = 7;
        /// <summary>
        /// Borderless window used as the add panel; it is created once and reused for every open
        /// and close.
        /// </summary>
        private WeldalioWindow Add_Pop = new WeldalioWindow(false, false) { Name = "WebApp", AllowsTransparency = true, WindowStyle = WindowStyle.None, Focusable = true };
        private WebAppControl control = new WebAppControl();
        /// <summary>
        /// Popup carrying the plus icon, centred over ImagePanel; its IsOpen follows the visibility
        /// of this widget and of ImagePanel.
        /// </summary>
        private TopMostPopup Add_Button = new TopMostPopup() { StaysOpen = true, IsOpen = false, Topmost = false, IsActiovePop = true };
        private Weldalio.CompositeControl.DragDiyBriefHeadMoveBehavior dragHandler = new Weldalio.CompositeControl.DragDiyBriefHeadMoveBehavior();
        /// <summary>
        /// Last mouse-down position in SingWebGrid coordinates. A mouse up at exactly this point
        /// counts as a click; any other point counts as a drag.
        /// </summary>
        private Point DownPoint = new Point(0, 0);
        private Grid SingWebGrid = new Grid()
        {
            Background = Brushes.Green,
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        private RotateTransform trans = new RotateTransform();
        /// <summary>
        /// Rotation of the plus label over 300 ms. reset_animation rewrites From and To on every
        /// toggle: 0→135 when opening and 135→0 when closing.
        /// </summary>
        private DoubleAnimation animation = new DoubleAnimation(0, 135, new Duration(TimeSpan.FromMilliseconds(300)));
        private Storyboard storyboard = new Storyboard();
        /// <summary>
        /// Whether the add window is meant to be open. The plus button flips it, deactivation
        /// clears it, and Storyboard_Completed reads it to choose between hiding and focusing.
        /// </summary>
        bool is_add_open = false;
        /// <summary>
        /// Set when a close is started through reset_animation. It tells HandleAddButtonDeactive
        /// that the closing animations are already running, so they are not started twice. That
        /// handler clears it again.
        /// </summary>
        bool is_click_handler_hidden_raise = false;
        double window_width = 580;
        double window_height = 362;
        /// <summary>
        /// diameter is static, so it already holds 60 when this instance field is initialised, even
        /// though it is declared further down.
        /// </summary>
        private DockPanel ImagePanel = new DockPanel()
        {
            Width = diameter,
            Height = diameter
        };
        /// <summary>
        /// True from Opening_Animation until the window storyboard completes. While it is set,
        /// HandleAddButtonDeactive returns at once, so losing focus while the window is still
        /// appearing does not close it.
        /// </summary>
        private bool isAnimationStarting;
        WeldalioWindow Parent_WeldalioWindow;

        /// <summary>
        /// Builds the layout first. The picker's max_count equals the grid's capacity, 3 * 7 = 21.
        /// </summary>
        public DiscoveryWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            this.Child = CreateDefaultLayout();
            this.WidgetKey = WidgetKeys.Discovery;
            control.max_count = row * col;
        }

        /// <summary>
        /// Always reports true; the setter ignores any value.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Called from the constructor. It attaches the drag behaviour to the tile grid, builds the
        /// panels and the add window, and then hooks the mouse events used to tell clicks from
        /// drags.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            this.dragHandler.Attach(this.SingWebGrid);
            InitMainPanel();
            initAddPop();
            // The position is taken relative to SingWebGrid. The mouse-up handler measures
            // relative to its sender, which is the same grid, so the two points are directly
            // comparable.
            this.SingWebGrid.MouseLeftButtonDown += (sender, e) => { DownPoint = e.GetPosition(this.SingWebGrid); };
            this.SingWebGrid.MouseLeftButtonUp += SingWebGrid_MouseLeftButtonUp;
            UserControl defaultLayout = new UserControl();
            defaultLayout.Content = this.grid;
            defaultLayout.SetDefaultFontConfig();
            return defaultLayout;
        }

        private void InitMainPanel()
        {
            // Guard so the panels, event handlers and tiles are set up only once.
            if (this.grid == null)
            {
                //外面Panel
                this.grid = new Grid { VerticalAlignment = VerticalAlignment.Center };
                int rotate = 45;
                this.control.MinWidth = this.window_width;
                this.control.MinHeight = this.window_height;
                WeldalioIconConst weldalioIcon_img = new WeldalioIconConst("DrawingGroup.CloseAndOpen")
                {
                    Height = 60,
                    Width = 60
                };
                this.AddNewWebImage = new Label
                {
                    Content = weldalioIcon_img,
                    Width = diameter,
                    Height = diameter,
                    Padding = ThickNessHelper.zero
                };
                //旋转图片
                weldalioIcon_img.RenderTransform = new System.Windows.Media.RotateTransform(rotate, diameter / 2, diameter / 2);
                //Panel添加Button的容器
                this.ImagePanel.Children.Add(this.Add_Button);
                // Centre the plus popup on ImagePanel, so moving that panel moves the icon with
                // it.
                this.Add_Button.PlacementTarget = this.ImagePanel;
                this.Add_Button.Placement = PlacementMode.Center;
                this.Add_Button.Child = this.AddNewWebImage;
                this.Add_Button.AllowsTransparency = true;
                //WebAPP容器设置
                //===外面的
                this.grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(15, GridUnitType.Star) });
                this.grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(70, GridUnitType.Star) });
                this.grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(15, GridUnitType.Star) });
                ColumnDefinition column1 = new ColumnDefinition() { Width = new GridLength(15, GridUnitType.Star) };
                ColumnDefinition column2 = new ColumnDefinition() { Width = new GridLength(70, GridUnitType.Star) };
                ColumnDefinition column3 = new ColumnDefinition() { Width = new GridLength(15, GridUnitType.Star) };
                //===里面的
                Grid parentSingWebGrid= new Grid()
                {
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    MinWidth = 800,
                    MinHeight = 440
                };
                parentSingWebGrid.Children.Add(this.SingWebGrid);
                this.grid.ColumnDefinitions.Add(column1);
                this.grid.ColumnDefinitions.Add(column2);
                this.grid.ColumnDefinitions.Add(column3);
                // The outer grid is 3×3 with 15/70/15 star sizes. Tiles fill the centre cell and
                // the plus panel sits in the bottom-right cell.
                this.grid.AddElement(parentSingWebGrid, 1, 1, 1, 1);
                this.grid.AddElement(this.ImagePanel, 2, 2, 1, 1);
                //绑定加号按钮位置
                Application.Current.MainWindow.LocationChanged += this.MovePopup;
                // The plus popup is a separate top-level window, so it is opened only while this
                // widget is visible.
                this.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e) { Add_Button.IsOpen = (bool)e.NewValue; };
                this.SizeChanged += this.MovePopup;
                ImagePanel.IsVisibleChanged += ImagePanel_IsVisibleChanged;
                // The storyboard targets "RenderTransform.Angle" on this label, so its
                // RenderTransform must stay this RotateTransform. The origin of 0.5, 0.5 spins it
                // in place. The icon inside carries its own fixed 45° turn, so the two add up; at
                // the open end, for example, 45 + 135 = 180.
                this.AddNewWebImage.RenderTransform = this.trans;
                this.AddNewWebImage.RenderTransformOrigin = new Point(0.5, 0.5);
                storyboard.Children.Add(this.animation);
                Storyboard.SetTarget(this.animation, this.AddNewWebImage);
                Storyboard.SetTargetProperty(this.animation, new PropertyPath("RenderTransform.Angle"));
                //加号按钮注册事件
                this.AddNewWebImage.PreviewMouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
                {
                    // clean() runs on every press, whether the press opens or closes.
                    control.clean();
                    this.is_add_open = !this.is_add_open;
                    if (this.is_add_open)
                    {
                        //打开
                        this.reset_animation(0, 135, true);
                        this.storyboard.Begin();
                    }
                    else
                    {
                        //关闭
                        this.reset_animation(135, 0, false);
                        this.storyboard.Begin();
                    }
                    // Marks the tunnelling press as handled, so it goes no further down to the
                    // label's content and no bubbling handler sees it.
                    e.Handled = true;
                    return;
                };
                //WebApp组件加载
                foreach (WebAppItem item in WebAppsData.appList)
                {
                    // Each tile's cell comes from the item's position in appList, so list order
                    // decides the layout.
                    this.AddSingleWidget(item);
                }
                Sdk.Controls.ControlsHelper.set_grid_column_row(this.SingWebGrid, col, row);
                this.SingWebGrid.SetBackgroundKey(BrushKeys.F1);
                this.grid.SetBackgroundKey(BrushKeys.F1);
            }
        }

        private void ImagePanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.Add_Button.IsOpen = (bool)e.NewValue;
        }

        /// <summary>
        /// Sets the icon rotation's range; the caller begins the icon storyboard afterwards. When
        /// opening, it positions and shows the add window and reports the action. When closing, it
        /// turns Aero off, restores the background, reverses the window storyboard and sets
        /// is_click_handler_hidden_raise. The Completed handler is removed before it is added, so
        /// it stays attached once no matter how many toggles occur.
        /// </summary>
        private void reset_animation(Double start, Double end, bool is_opening)
        {
            Add_Pop.storyboard.Completed -= this.Storyboard_Completed;
            Add_Pop.storyboard.Completed += this.Storyboard_Completed;
            this.animation.From = start;
            this.animation.To = end;
            if (is_opening)
            {
                this.Opening_Animation(null, null);
                WeldalioBratenor.Current.SendActionInPage(24891, BratenorInputDevice.Default, BratenorUserInput.Default, BratenorBurying.Default, "添加");
            }
            else
            {
                this.Add_Pop.DisableEaro();
                this.Add_Pop.SetBackgroundKey(BrushKeys.F3);
                this.Closing_Animation(null, null);// 关闭小动画效果
                this.is_click_handler_hidden_raise = true;
            }
        }

        /// <summary>
        /// Begins the window storyboard with AutoReverse on, then seeks to offset zero from its
        /// Duration. That is the end of the forward pass, so only the reverse half plays.
        /// </summary>
        private void Closing_Animation(object sender, EventArgs e)
        {
            this.Add_Pop.storyboard.AutoReverse = true;
            this.Add_Pop.storyboard.Begin(this.Add_Pop, true);
            this.Add_Pop.storyboard.Seek(this.Add_Pop, new TimeSpan(0, 0, 0), TimeSeekOrigin.Duration);
        }

        /// <summary>
        /// Runs when the add window's storyboard ends. A closed state hides the window; an open
        /// state turns Aero on and focuses the picker.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            this.isAnimationStarting = false;
            if (!this.is_add_open)
            {
                this.Add_Pop.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Add_Pop.EnableAero();
                this.control.focus();
            }
        }

        /// <summary>
        /// Places the add window so its bottom-right corner sits one pixel short of the centre of
        /// the plus panel. Example: the panel is at (900, 500) inside a parent whose Left and Top
        /// are 100 and 50. Then Left = 900 − 580 + 30 + 100 − 1 = 449 and Top = 500 − 362 + 30 + 50
        /// − 1 = 217. When the main window is maximised, the working-area origin of the screen
        /// under the cursor replaces the parent's Left and Top.
        /// </summary>
        public void LocationWindowLikePopup()
        {
            Point p_img = this.ImagePanel.TranslatePoint(new Point(0, 0), this.Parent_WeldalioWindow);
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                //全屏的情况
                System.Windows.Forms.Screen cur_sc = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                int left_toppest_x = cur_sc.WorkingArea.X;
                int left_toppest_y = cur_sc.WorkingArea.Y;
                this.Add_Pop.Left = p_img.X - this.window_width + (diameter / 2) + (double)left_toppest_x - 1;
                this.Add_Pop.Top = p_img.Y - this.window_height + (diameter / 2) + (double)left_toppest_y - (double)1;
            }
            else
            {
                //基于App父窗口运动
                this.Add_Pop.Left = p_img.X - this.window_width + (diameter / 2) + (double)this.Parent_WeldalioWindow.Left - (double)1;
                this.Add_Pop.Top = p_img.Y - this.window_height + (diameter / 2) + (double)this.Parent_WeldalioWindow.Top - (double)1;
            }
        }

        /// <summary>
        /// Positions the window before starting the forward storyboard. isAnimationStarting is set
        /// before Activate and Show, so deactivation is ignored from then until the storyboard
        /// completes. Visibility is reset because Storyboard_Completed leaves the window Hidden
        /// after a close.
        /// </summary>
        private void Opening_Animation(object sender, EventArgs e)
        {
            //定位窗口
            this.LocationWindowLikePopup();
            this.Add_Pop.storyboard.AutoReverse = false;
            this.Add_Pop.storyboard.Begin(this.Add_Pop, true);
            isAnimationStarting = true;
            this.Add_Button.UpdateWindow(IntPtr.Zero, -1);
            this.Add_Pop.Activate();
            this.Add_Pop.Show();
            this.Add_Pop.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 跟随类的目标窗口一起移动
        /// </summary>
        private void MovePopup(object sender, EventArgs e)
        {
            try
            {
                if (this.Add_Button != null && this.Add_Button.IsOpen)
                {
                    MethodInfo mi = typeof(System.Windows.Controls.Primitives.Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);
                    mi?.Invoke(this.Add_Button, null);
                }
                LocationWindowLikePopup();
            }
            catch 
            { }
        }

        /// <summary>
        /// 单项WebApp组件添加
        /// </summary>
        private void AddSingleWidget(WebAppItem item)
        {
            var single_web_widget = new SingleWebWidget(item);
            int row_index = WebAppsData.appList.IndexOf(item) / col;
            int col_index = WebAppsData.appList.IndexOf(item) % col;
            Grid.SetRow(single_web_widget, row_index);
            Grid.SetColumn(single_web_widget, col_index);
            this.SingWebGrid.Children.Add(single_web_widget);
        }

        /// <summary>
        /// Linear search by item id over the grid's children; the first match wins.
        /// </summary>
        private SingleWebWidget FindWidget(WebAppItem item)
        {
            foreach (var child in this.SingWebGrid.Children)
            {
                if (child is SingleWebWidget && (child as SingleWebWidget)._Item.id == item.id)
                {
                    return child as SingleWebWidget;
                }
            }
            // When no tile has the item's id, null is returned. Removing null from the grid does
            // nothing.
            return null;
        }

        /// <summary>
        /// Registers the window's fade-in and opacity animations and takes the main window as the
        /// parent. Content, owner and resources are assigned only once this widget has loaded.
        /// Deactivated is hooked to close the panel, and any exception during setup is swallowed.
        /// </summary>
        private void initAddPop()
        {
            try
            {
                this.Add_Pop.regist_gradually_flow_in(new LinearGradientBrush { StartPoint = new System.Windows.Point(0, 0), EndPoint = new System.Windows.Point(1, 1) }, 300, 0);
                this.Add_Pop.registe_opacity_animation(0.8, true);
                this.Parent_WeldalioWindow = Application.Current.MainWindow as WeldalioWindow;
                this.Loaded += delegate (object s, RoutedEventArgs args)
                {
                    this.Add_Pop.SetBackgroundKey(BrushKeys.F3);
                    this.Add_Pop.SizeToContent = SizeToContent.WidthAndHeight;
                    this.Add_Pop.HideCaptionBar();//隐藏标题栏
                    this.Add_Pop.ShowInTaskbar = false;
                    this.Add_Pop.Topmost = false;
                    this.Add_Pop.Content = this.control;
                    this.Add_Pop.Owner = this.Parent_WeldalioWindow;
                    // Shares this widget's resources with the window, so the picker resolves the
                    // same resource keys. LanguageChangedEvent copies them again.
                    this.Add_Pop.Resources = this.Resources;
                };
                this.Add_Pop.Deactivated += this.HandleAddButtonDeactive;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 添加按钮失去焦点
        /// </summary>
        private void HandleAddButtonDeactive(object sender, EventArgs e)
        {
            if (this.isAnimationStarting)
            {
                return;
            }
            this.is_add_open = false;
            if (!this.is_click_handler_hidden_raise)
            {//点其它按钮失去焦点
                this.reset_animation(135, 0, false);
                this.storyboard.Begin();
            }
            if ((sender as WeldalioWindow).IsLoaded)
            {
                IntPtr ptr = new WindowInteropHelper(this.Add_Pop).Handle;
                this.Add_Button.UpdateWindow(ptr, -2);
            }
            this.is_click_handler_hidden_raise = false;
        }

        /// <summary>
        /// No market or data feed is used; these overrides do nothing.
        /// </summary>
        public override void MarketChanged(string market)
        {

        }

        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// 标准刷新
        /// </summary>
        public void RefreshDefault(RefreshType type, object data)
        {
            switch (type)
            {
                case RefreshType.Single:
                    {
                        //单独增加
                        WebAppItem item = data as WebAppItem;
                        AddSingleWidget(item);
                        break;
                    }
                case RefreshType.Remove:
                    {
                        //单独删除
                        WebAppItem item = data as WebAppItem;
                        SingleWebWidget removed_widget = FindWidget(item);
                        this.SingWebGrid.Children.Remove(removed_widget);
                        // Re-flow example: after the child at index 3 is removed, the child that
                        // was at index 7 (row 1, column 0) moves to index 6 (row 0, column 6).
                        this.UpdateSingleRow();
                        break;
                    }
                case RefreshType.Update:
                    {
                        WebAppItem item = data as WebAppItem;
                        SingleWebWidget updating_widget = FindWidget(item);
                        updating_widget?.Refresh();//刷新默认
                        break;
                    }
                case RefreshType.Banch:
                    {
                        //批量调整
                        List<WebAppItem> item = data as List<WebAppItem>;
                        this.UpdateBanchRow(item);
                        break;
                    }
            }
        }

        /// <summary>
        /// Forwards the item to the picker to set or restore its default-app status; other
        /// operations are ignored.
        /// </summary>
        public void RefreshControl(OpType type, object data)
        {
            WebAppItem item = data as WebAppItem;
            switch (type)
            {
                case OpType.Set_default:
                    {
                        control.set_system_app_status(item);
                        break;
                    }
                case OpType.Del_default:
                    {
                        control.recovery_system_app_status(item);
                        break;
                    }
            }
        }

        /// <summary>
        /// 添加类的修改序列
        /// </summary>
        public void RefreshWebAppList()
        {
            Dictionary<int, WebAppItem> dic = new Dictionary<int, WebAppItem>();
            foreach (var child in this.SingWebGrid.Children)
            {
                int index = Grid.GetRow(child as SingleWebWidget) * col + Grid.GetColumn(child as SingleWebWidget);
                dic[index] = (child as SingleWebWidget)._Item;
            }
            WebAppsData.appList = dic.OrderBy(q => q.Key).ToDictionary(q => q.Key, q => q.Value).Values.ToList();
        }

        /// <summary>
        /// 更新一行的
        /// </summary>
        public void UpdateSingleRow()
        {
            foreach (var child in this.SingWebGrid.Children)
            {
                int r = this.SingWebGrid.Children.IndexOf(child as UIElement) / col;
                int c = this.SingWebGrid.Children.IndexOf(child as UIElement) % col;
                Grid.SetRow(child as UIElement, r);
                Grid.SetColumn(child as UIElement, c);
            }
        }

        /// <summary>
        /// 批量刷新
        /// </summary>
        public void UpdateBanchRow(List<WebAppItem> WebAppList)
        {
            this.SingWebGrid.Children.Clear();
            foreach (var child in WebAppList)
            {
                this.AddSingleWidget(child);
            }
        }

        public void SetPopupTopMost(bool TopMost)//if false then topmost
        {
            this.Add_Button.Topmost = !TopMost;
            this.Add_Button.Topmost = !this.Add_Pop.Topmost;
        }

        /// <summary>
        /// Copies the resources to the add window again so language-dependent resources reach the
        /// picker, then reports the event as handled.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            //窗口Resource资源加载
            this.Add_Pop.Resources = this.Resources;
            return true;
        }

        /// <summary>
        /// Size of the plus panel and label. Half of it centres the icon's rotation and offsets the
        /// window placement.
        /// </summary>
        private static double diameter = 60;
        /// <summary>
        /// Hit-tests the release point and looks for the tile's top panel above the hit element.
        /// Releasing at the press point opens the tile's URL, or deletes the tile if it is in
        /// closing mode. Releasing elsewhere counts as a drag; if the resulting index differs from
        /// the item's appList index, the list is rebuilt from grid positions and submitted.
        /// </summary>
        private void SingWebGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            Point ptMouse = e.GetPosition(grid);
            //确保是点击的图片区域
            var hit = grid.InputHitTest(ptMouse) as DependencyObject;
            if (hit != null)
            {
                var widget = hit.get_nearest_parent_with_type<SingleUpWebWidget>();
                if (widget != null)
                {
                    // Exact equality: any movement between press and release, however small, is
                    // treated as a drag.
                    if (DownPoint.Equals(ptMouse))
                    {
                        //开始跳转
                        if (widget.IsClickClosing)
                        {
                            //点击删除图片
                            widget.CloseThis();
                        }
                        else
                        {
                            widget.GoToUrl();
                            if (widget._Item.IsDefault)
                            {
                                //BRATENOR
                                WeldalioBratenor.Current.SendActionInPage(24953, BratenorInputDevice.Default, BratenorUserInput.Default, BratenorBurying.Default, widget._Item.name);
                            }
                        }
                    }
                    else
                    {
                        //拖拽操作使得影响调整
                        var index = grid.Children.IndexOf(widget);
                        if (index != WebAppsData.appList.IndexOf(widget._Item))
                        {
                            //更新数据
                            this.RefreshWebAppList();
                            //提交数据
                            Weldalio.Sdk.WebAppManager.instance.BatchUpdate(WebAppsData.appList);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One tile: an image panel above a 30-pixel name row. It implements IDragMoveAble so the
    /// grid's drag behaviour can move it.
    /// </summary>
    class SingleWebWidget : UserControl,IDragMoveAble
    {
        public Grid MainContentPanel;
        public SingleUpWebWidget TopContentPanel;
        public SingleBottomWidget BottomContentPanel;
        bool is_can_draged = true;
        public WebAppItem _Item;
        public SingleWebWidget(WebAppItem item)
        {
            this._Item = item;
            this.InitDefault();
        }

        /// <summary>
        /// Re-runs InitDefault. Existing panels are kept, so only the name text is taken again from
        /// _Item.
        /// </summary>
        public void Refresh()
        {
            this.InitDefault();
        }

        /// <summary>
        /// Panels and the container grid are created only on the first call. The top panel is given
        /// a Z-index of 200, so it draws over the name row wherever they overlap.
        /// </summary>
        private void InitDefault()
        {
            //TopContentPanel初始化
            if (TopContentPanel == null)
                TopContentPanel = new SingleUpWebWidget(this._Item);
            if (BottomContentPanel == null)
                BottomContentPanel = new SingleBottomWidget(this._Item);
            else
                BottomContentPanel.txt_Name.Text = this._Item.name;
            if (this.MainContentPanel == null)
            {
                //初始化主PANEL容器
                this.MainContentPanel = new Grid()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center
                };
                Grid.SetColumn(this.TopContentPanel, 0);
                Grid.SetColumn(this.BottomContentPanel, 0);
                Grid.SetRow(this.BottomContentPanel, 1);
                Panel.SetZIndex(TopContentPanel, 200);
                this.MainContentPanel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
                this.MainContentPanel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30, GridUnitType.Pixel) });
                this.MainContentPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
                this.MainContentPanel.Children.Add(this.TopContentPanel);
                this.MainContentPanel.Children.Add(this.BottomContentPanel);
                this.Content = this.MainContentPanel;
            }
        }

        /// <summary>
        /// Nearest UserControl ancestor of this tile.
        /// </summary>
        public UserControl ParentLayout
        {
            get
            {
                return this.get_nearest_parent_with_type<UserControl>();
            }
        }

        /// <summary>
        /// 支持元素移动
        /// </summary>
        public FrameworkElement DragControl
        {
            // Each read builds a new tile of the same item, sized to this tile's current actual
            // size. The nested initializer sets MainImage on the new tile's own top panel, which
            // its constructor has already created.
            get
            {
                return new SingleWebWidget(this._Item)
                {
                    Width = this.ActualWidth,
                    Height = this.ActualHeight,
                    TopContentPanel = { MainImage = this.TopContentPanel.MainImage }
                };
            }
        }

        /// <summary>
        /// 是否可拖拽
        /// </summary>
        public bool dragable { get { return is_can_draged; } set { this.IsEnabled = value;is_can_draged = value; } }
    }
}
