/*
 * Lets the user pick which ranges appear in a custom futures quotation list, with a tree of
 * candidates on the left and the chosen ranges on the right. The caller supplies the candidate
 * RangeItems. The window sorts them by Type, marks those already saved in DiyCustomSecurityConfig
 * as added, and fills the right list with copies of the saved ranges. The add, remove and restore
 * handlers keep two things in step: the IsAdded and IsChecked flags on candidates, which drive
 * check boxes and visibility through bindings, and the observable collection shown on the right.
 * Confirm hands that collection to the config and closes the window.
 */
using static Weldalio.Sdk.GridExtension;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using SystemWindows = System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 区间列表项
    /// </summary>
    public class RangeItem : Weldalio.Sdk.NotifyPropertyChanged
    {
        /// <summary>
        /// Both backing fields are set through OnPropertyChanged, so the tree bindings can follow
        /// changes to IsChecked and IsAdded; the other properties raise no notification.
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// 被选中
        /// </summary>
        public bool IsChecked { get => _isChecked; set => OnPropertyChanged(value, ref _isChecked); }

        private bool _isAdded;
        /// <summary>
        /// 已添加
        /// </summary>
        public bool IsAdded { get => _isAdded; set => OnPropertyChanged(value, ref _isAdded); }

        /// <summary>
        /// 区间类型
        /// </summary>
        public RangeType Type { get; set; }

        /// <summary>
        /// 指数区间需要存具体市场
        /// </summary>
        public Core.Market Market { get; set; }

        /// <summary>
        ///板块区间需要存具体板块
        /// </summary>
        public Core.Block Block { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// 子节点集合列表项
        /// </summary>
        public List<RangeItem> ChildItems { get; set; }

        /// <summary>
        /// 是否有孩子节点
        /// </summary>
        public bool HasChildren => ChildItems != null && ChildItems.Any();
    }
    /// <summary>
    /// 期货行情自定义
    /// 区间选择窗口
    /// </summary>
    public class DiySecurityRangeWindow : WeldalioWindow
    {
        /// <summary>
        /// 主Grid
        /// </summary>
        private Grid gridMain;
        /// <summary>
        /// 顶部栏
        /// </summary>
        private DockPanel dpTitle = new DockPanel() { LastChildFill = false };
        /// <summary>
        /// 内容Grid
        /// </summary>
        private Grid gridContent;
        /// <summary>
        /// 恢复默认按钮
        /// </summary>
        private Button btnRestore;
        /// <summary>
        /// 取消按钮
        /// </summary>
        private Button btnCancel;
        /// <summary>
        /// 确认按钮
        /// </summary>
        private OkButton btnOk;
        /// <summary>
        /// 添加按钮
        /// </summary>
        private Button btnAdd;
        /// <summary>
        /// 移除按钮
        /// </summary>
        private Button btnRemove;
        /// <summary>
        /// 可选边线边框
        /// </summary>
        private Border borderSelectable;
        /// <summary>
        /// 已选边线边框
        /// </summary>
        private Border borderSelected;
        /// <summary>
        /// 区间列表项
        /// </summary>
        private List<RangeItem> _listRangeItem;
        /// <summary>
        /// 已添加的区间列表
        /// </summary>
        private ObservableCollection<RangeItem> _observableAddedRangeItem = new ObservableCollection<RangeItem>();
        /// <summary>
        /// Call order matters. InitMain creates the borders and buttons that InitListBox,
        /// InitAddedList and the Click subscriptions below use. The two list builders are async and
        /// not awaited, so each list fills in when its GetAllRanges call completes, which can be
        /// after the window is shown.
        /// </summary>
        public DiySecurityRangeWindow( List<RangeItem> rangeItems) : base()
        {
            // OrderBy is stable, so items of equal Type keep the caller's order. The sorted list
            // is stored so that FindAllRangeItem searches the same objects the tree shows.
            rangeItems = rangeItems.OrderBy(r => r.Type).ToList();
            _listRangeItem = rangeItems;
            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            this.SetBorderBrushKey("Container.Static.BorderBrush");
            Title = "行情列表设置";
            Width = 492;
            Height = 472;
            // The built-in caption bar is hidden, and dpTitle takes its place, supplying dragging
            // and the close button.
            HideCaptionBar();
            InitTitleBar();
            InitMain();
            InitListBox(rangeItems);
            InitAddedList();
            Content = gridMain;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            btnCancel.Click += OnCancelClick;
            btnOk.Click += OnOkClick;
            btnAdd.Click += OnAddClick;
            btnRemove.Click += OnRemoveClick;
            btnRestore.Click += OnRestoreClick;
        }

        /// <summary>
        /// 初始化主界面
        /// </summary>
        private void InitMain()
        {
            gridMain = new Grid();
            gridContent = new Grid()
            {
                Margin = new Thickness(34, 10, 34, 26),
            };
            // Row 0 is the 28-pixel title bar, and row 1 holds the content grid.
            gridMain.AddRows(new GridLength(28, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Star));

            gridMain.AddChild(dpTitle, 0, 0);
            gridMain.AddChild(gridContent, 0, 1);

            // The content grid has a 36-pixel header row, a stretching list row and a 48-pixel
            // button row. Its columns are a star column for candidates, a 64-pixel column for the
            // arrow buttons and a star column for the chosen list.
            gridContent.AddRows(new GridLength(36, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Star),
                new GridLength(48, GridUnitType.Pixel));
            gridContent.AddColumns(new GridLength(1, GridUnitType.Star),
                new GridLength(64, GridUnitType.Pixel),
                new GridLength(1, GridUnitType.Star));
            var tbSelectable = new TextBlock() { Text = "可选列表", VerticalAlignment = VerticalAlignment.Center };
            var tbSelected = new TextBlock() { Text = "已选列表", VerticalAlignment = VerticalAlignment.Center };
            borderSelectable = new Border() { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(2) };
            borderSelected = new Border() { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(2) };

            borderSelectable.SetBorderBrushKey(BrushKeys.L3);
            borderSelected.SetBorderBrushKey(BrushKeys.L3);

            btnRestore = new Button()
            {
                Width = 84,
                Height = 28,
                Content = "恢复默认",
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            btnCancel = new Button() { Width = 80, Height = 28, Content = "取消" };
            btnOk = new OkButton() { Width = 80, Height = 28, Content = "确认", Margin = new Thickness(0, 0, 16, 0) };
            btnAdd = new Button() { Width = 24, Height = 24, Content = ">", Margin = new Thickness(0, 0, 0, 5) };
            btnRemove = new Button() { Width = 24, Height = 24, Content = "<", Margin = new Thickness(0, 5, 0, 0) };

            var dpBottom = new DockPanel() { LastChildFill = false, VerticalAlignment = VerticalAlignment.Bottom };
            dpBottom.AddChild(btnCancel, Dock.Right);
            dpBottom.AddChild(btnOk, Dock.Right);

            var spMiddle = new StackPanel() { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
            spMiddle.Children.Add(btnAdd);
            spMiddle.Children.Add(btnRemove);
            // Because the style is registered under the Button type, it is the implicit style only
            // for the two arrow buttons inside spMiddle.
            spMiddle.Resources.Add(typeof(Button), Application.Current.Resources["DiyCustomSecurityAddRemoveButton"] as Style);
            //传入添加左右按钮的样式
            gridContent.AddChild(tbSelectable, 0, 0);
            gridContent.AddChild(tbSelected, 2, 0);
            gridContent.AddChild(borderSelectable, 0, 1);
            gridContent.AddChild(borderSelected, 2, 1);
            gridContent.AddChild(btnRestore, 0, 2);
            gridContent.AddChild(dpBottom, 2, 2);
            gridContent.AddChild(spMiddle, 1, 1);
        }

        /// <summary>
        /// 初始化标题栏
        /// </summary>
        private void InitTitleBar()
        {
            dpTitle.SetBackgroundKey(BrushKeys.F3);
            var title = new TextBlock()
            {
                Text = "行情列表设置",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 0, 0)
            };
            dpTitle.AddChild(title, Dock.Left);
            var icon = new WeldalioIcon("GeometryGroup.CloseBtn") { SizePattern = IconSizePattern.Middle };
            var btnClose = new TransparentButton()
            {
                Width = 26,
                Height = 26,
                Content = icon,

            };
            // Pressing on any part of the title panel starts a window drag through
            // OnTitleMouseDown.
            dpTitle.MouseLeftButtonDown += OnTitleMouseDown;
            btnClose.Click += OnCloseClick;
            dpTitle.AddChild(btnClose, Dock.Right);
        }

        /// <summary>
        /// 初始化可选列表
        /// </summary>
        /// <param name="rangeItems"></param>
        /// <returns></returns>
        private async Task InitListBox(List<RangeItem> rangeItems)
        {
            // Saved ranges are matched to candidates at any depth by both Name and Type. A saved
            // range whose Name matches a candidate but whose Type differs marks nothing.
            var addedRanges = await DiyCustomSecurityConfig.Instance.GetAllRanges();
            if (addedRanges != null && addedRanges.Any())
            {
                foreach (var range in FindAllRangeItem(rangeItems,r =>addedRanges.Any(add=>add.Name==r.Name&&add.Type==r.Type)))
                {
                    range.IsAdded = true;
                }
            }
            // Only two levels get tree nodes: each top-level candidate and its direct ChildItems.
            // Deeper children are still searched by FindAllRangeItem but are never shown.
            var treeView = new TreeView() { BorderThickness = new Thickness(0) };
            treeView.Resources.Add(typeof(TreeViewItem), Application.Current.Resources["DiyCustomSecurityTreeViewItem"] as Style);
            treeView.SetBackgroundKey(BrushKeys.Transparent);
            foreach (var range in rangeItems)
            {
                var treeViewItem = new TreeViewItem()
                {
                    Tag = range,
                    Header = range.Name,
                };
                // The check box bindings wait for Loaded because the templated cbItem part is only
                // reachable once the item's template has been applied.
                treeViewItem.Loaded += OnTreeViewItemLoaded;
                if (range.ChildItems != null && range.ChildItems.Any())
                {
                    foreach (var child in range.ChildItems)
                    {
                        var childItem = new TreeViewItem()
                        {
                            Tag = child,
                            Header = child.Name,

                        };
                        childItem.Loaded += OnTreeViewItemLoaded;
                        treeViewItem.Items.Add(childItem);
                    }
                }
                treeView.Items.Add(treeViewItem);
            }
            borderSelectable.Child = treeView;
        }

        /// <summary>
        /// 初始化已选列表
        /// </summary>
        private async Task InitAddedList()
        {
            // Each saved range is copied into a new RangeItem. The right-side entries are
            // therefore separate objects from the tree candidates, start unchecked, and are linked
            // back to candidates only by Name and Type.
            var addedRanges = await DiyCustomSecurityConfig.Instance.GetAllRanges();
            if (addedRanges != null && addedRanges.Any())
            {
                foreach (var range in addedRanges)
                {
                    var rangeItem = new RangeItem()
                    {
                        Name = range.Name,
                        Market = range.Market,
                        Block = range.Block,
                        Type = range.Type,
                    };
                    _observableAddedRangeItem.Add(rangeItem);
                }
            }
            var scrollViewer = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            var itemsControl = new ItemsControl();
            itemsControl.ItemsSource = _observableAddedRangeItem;
            // The ItemsControl is bound to the observable collection, so Add, Remove and Clear in
            // the click handlers update the right list directly.
            itemsControl.SetValue(ItemsControl.ItemTemplateProperty, Application.Current.Resources["DiyAddedRangeItem"]);
            //传入已添加列表的样式
            scrollViewer.Content = itemsControl;
            borderSelected.Child = scrollViewer;
        }

        /// <summary>
        /// 标题鼠标按下拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        /// <summary>
        /// 关闭按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        /// <summary>
        /// 可选列表的CheckBox事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTreeViewItemLoaded(object sender, RoutedEventArgs e)
        {
            // The handler leaves an item alone if its Tag is no longer a RangeItem or if its
            // template has no cbItem check box.
            if (!(sender is TreeViewItem treeViewItem)) return;
            if (!(treeViewItem.Tag is RangeItem range)) return;
            if (!(treeViewItem.Template.FindName("cbItem", treeViewItem) is CheckBox checkBox)) return;
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding()
            {
                Mode= BindingMode.TwoWay,
                Path=new PropertyPath("IsChecked"),
                Source= range
            });
            // For an enabled parent, the binding below replaces this local value so that the check
            // box's enabled state follows IsAdded; every other item keeps the value set here.
            checkBox.IsEnabled = range.IsEnabled;
            if (range.HasChildren&&range.IsEnabled)
            {
                checkBox.SetBinding(UIElement.IsEnabledProperty, new Binding()
                {
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath("IsAdded"),
                    Source = range,
                    Converter=new Sdk.EnumsConverter(),
                    ConverterParameter="True:False|True"
                });
            }
            else
            {
                // Leaf items and disabled parents have their Visibility bound to IsAdded through
                // the converter's parameter mapping instead.
                treeViewItem.SetBinding(UIElement.VisibilityProperty, new Binding()
                {
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath("IsAdded"),
                    Source = range,
                    Converter = new Sdk.EnumsConverter(),
                    ConverterParameter = "True:Collapsed|Visible"
                });
            }
            // Loaded can fire more than once for the same item. Clearing Tag makes any later call
            // stop at the RangeItem check, so the bindings are set only once per item.
            treeViewItem.Tag = null;
        }

        /// <summary>
        /// 取消的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 确认的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            //将选中的添加进已添加的
            var chekedRunges = FindAllRangeItem(_listRangeItem, r => r.IsChecked);
            if (chekedRunges != null)
            {
                // The assignment inside All evaluates to true, so All never stops early and every
                // checked candidate is marked added; the result itself is discarded.
                chekedRunges.All(r => r.IsAdded=true);
            }
            // The collection saved below is the right-hand one. When it is empty it gets a 全部主力
            // entry first, so at least one range is always passed on.
            if (!_observableAddedRangeItem.Any())
            {
                //已添加的列表为空时，将全部主力加入
                var allMian = FindAllRangeItem(_listRangeItem, r => r.Name=="全部主力");
                // If no candidate has that name, a fresh default entry is added instead.
                _observableAddedRangeItem.Add(allMian.FirstOrDefault() ?? new RangeItem() { Name = "全部主力", Type = RangeType.AllMain });
            }
            // Cancel and the close button only close the window, so nothing reaches the config
            // from those paths.
            DiyCustomSecurityConfig.Instance.InsertRanges(_observableAddedRangeItem);
            Close();
        }

        /// <summary>
        /// 移除按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            // Ticked entries are removed only if at least one entry would remain. With 3 entries
            // and 3 ticked, 3 - 3 = 0 < 1, so the tip is shown and nothing is removed.
            var waitRemoveRanges=_observableAddedRangeItem.Where(r=>r.IsChecked).ToList();
            if (_observableAddedRangeItem.Count - waitRemoveRanges.Count < 1)
            {
                Sdk.TippBox.Show("FuturesDiy.MoreLessLimitByOne", this);
                return;
            }
            foreach (var item in waitRemoveRanges)
            {
                _observableAddedRangeItem.Remove(item);
                // Right-side entries are copies, so the matching candidate is found by Name and
                // Type among those still marked added. Clearing both of its flags lets it be
                // picked again.
                var range = FindAllRangeItem(_listRangeItem, r => r.IsAdded && r.Name == item.Name && r.Type == item.Type).FirstOrDefault();
                if (range != null)
                {
                    range.IsAdded = false;
                    range.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 添加按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            // Every checked candidate is flagged added, since the assignment returns true and All
            // visits each one. Each is then copied to the right list unless an entry with the same
            // Name and Type is already there, so re-adding a saved range creates no duplicate.
            var checkedRanges = FindAllRangeItem(_listRangeItem, r => r.IsChecked);
            if (checkedRanges == null)
            { return; }
            checkedRanges.All(r => r.IsAdded = true);
            foreach (var range in checkedRanges)
            {
                if (_observableAddedRangeItem.Any(r => r.Name == range.Name && r.Type == range.Type)) continue;
                var rangeItem = new RangeItem()
                {
                    Name = range.Name,
                    Market = range.Market,
                    Block = range.Block,
                    Type = range.Type,
                };
                _observableAddedRangeItem.Add(rangeItem);
            }
        }

        /// <summary>
        /// 恢复默认的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRestoreClick(object sender, RoutedEventArgs e)
        {
            // addedRanges is a lazy iterator, so each use reruns the search against the current
            // flags.
            var addedRanges = FindAllRangeItem(_listRangeItem, r => r.IsAdded||r.Name=="全部主力");
            // If the candidate list is empty the iterator yields nothing.
            foreach (var item in addedRanges)
            {
                item.IsAdded = false;
                item.IsChecked = false;
            }
            // This second pass still finds 全部主力 after its IsAdded was cleared above, because the
            // predicate also matches on the name; only the first such candidate is flagged again.
            var allMain = addedRanges?.Where(r => r.Name == "全部主力").FirstOrDefault();
            if (allMain != null)
            {
                allMain.IsAdded = true;
                allMain.IsChecked = true;
            }
            // The right list is rebuilt with a new 全部主力 entry of type AllMain rather than the
            // candidate object, whether or not a candidate with that name exists.
            _observableAddedRangeItem.Clear();
            var range = new RangeItem()
            {
                Name="全部主力",
                Type = RangeType.AllMain
            };
            _observableAddedRangeItem.Add(range);
        }

        /// <summary>
        /// 查找所有区间
        /// </summary>
        /// <param name="rangeItems"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        private IEnumerable<RangeItem> FindAllRangeItem(List<RangeItem> rangeItems, Predicate<RangeItem> match)
        {
            // A null list yields nothing.
            if (rangeItems == null)
                yield break;
            // The search is depth-first and pre-order: a parent is yielded before its children,
            // and children are searched recursively at any depth. Nothing runs until the result is
            // enumerated.
            foreach (var range in rangeItems)
            {
                if (match(range))
                    yield return range;
                if (range.HasChildren)
                {
                    foreach (var c in FindAllRangeItem(range.ChildItems, match))
                        yield return c;
                }
            }
        }
    }
}
