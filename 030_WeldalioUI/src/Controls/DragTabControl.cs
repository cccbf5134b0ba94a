using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.UI.Controls.Windows;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A tab control whose tabs (DragTabItem) are dragged into a new order along a DragTabPanel,
    /// with an add button and content slots left and right of the tabs. A tab's menu renames it
    /// (RenamePageDialog), deletes it or resets it (a tab that offers them also removes it from the
    /// strip or moves its page to another section); each is told through the On...Item events,
    /// and so is a move. The panel's Sort (item indexes in display order) follows the items.
    /// </summary>
    public class DragTabControl : TabControl
    {
        public static readonly DependencyProperty NewItemsMinWidthProperty =
            DependencyProperty.Register(nameof(NewItemsMinWidth), typeof(double), typeof(DragTabControl), new PropertyMetadata(60d));

        public static readonly DependencyProperty NewItemsMaxWidthProperty =
            DependencyProperty.Register(nameof(NewItemsMaxWidth), typeof(double), typeof(DragTabControl), new PropertyMetadata(150d));

        public static readonly DependencyProperty LeftSettingCtrlContentProperty =
            DependencyProperty.Register(nameof(LeftSettingCtrlContent), typeof(FrameworkElement), typeof(DragTabControl));

        public static readonly DependencyProperty RightSettingContentProperty =
            DependencyProperty.Register(nameof(RightSettingContent), typeof(FrameworkElement), typeof(DragTabControl));

        static DragTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DragTabControl), new FrameworkPropertyMetadata(typeof(DragTabControl)));
        }

        public DragTabControl()
        {
            var add = new Command();
            add.OnExecute += AddItemCommand_OnExecute;
            AddItemCommand = add;
            RenameItemCommand = ItemCommand(RenameItem);
            DeleteItemCommand = ItemCommand(item =>
            {
                RemoveItem(item);
                OnDeleteItem?.Invoke(item);
            });
            ResetItemCommand = ItemCommand(item => OnResetItem?.Invoke(item));
            RemoveItemCommand = ItemCommand(item =>
            {
                RemoveItem(item);
                OnRemoveItem?.Invoke(item);
            });
            AdjustItemCommand = ItemCommand(item => OnAdjustItem?.Invoke(item));
        }

        public event Action<TabItem> OnDeleteItem;
        public event Action<TabItem> OnRenameItem;
        public event Action<TabItem> OnItemMoved;
        public event Action<TabItem> OnResetItem;

        /// <summary>A tab taken off the strip; unlike a deleted one its page stays, to be shown again.</summary>
        public event Action<TabItem> OnRemoveItem;

        /// <summary>A tab whose page is to be moved to another section.</summary>
        public event Action<TabItem> OnAdjustItem;

        public ICommand AddItemCommand { get; }

        public ICommand RenameItemCommand { get; }

        public ICommand DeleteItemCommand { get; }

        public ICommand ResetItemCommand { get; }

        public ICommand RemoveItemCommand { get; }

        public ICommand AdjustItemCommand { get; }

        /// <summary>
        /// The panel the tabs stand in (template part HeaderPanel).
        /// </summary>
        public DragTabPanel HeaderPanel { get; private set; }

        /// <summary>
        /// The add button beside the tabs (template part AddButton).
        /// </summary>
        public FrameworkElement AddButton { get; private set; }

        public double NewItemsMinWidth
        {
            get => (double)GetValue(NewItemsMinWidthProperty);
            set => SetValue(NewItemsMinWidthProperty, value);
        }

        public double NewItemsMaxWidth
        {
            get => (double)GetValue(NewItemsMaxWidthProperty);
            set => SetValue(NewItemsMaxWidthProperty, value);
        }

        public FrameworkElement LeftSettingCtrlContent
        {
            get => (FrameworkElement)GetValue(LeftSettingCtrlContentProperty);
            set => SetValue(LeftSettingCtrlContentProperty, value);
        }

        public FrameworkElement RightSettingContent
        {
            get => (FrameworkElement)GetValue(RightSettingContentProperty);
            set => SetValue(RightSettingContentProperty, value);
        }

        public void AddItems(TabItem item)
        {
            Items.Add(item);
        }

        public void InsertItems(int index, TabItem item)
        {
            Items.Insert(Math.Max(0, Math.Min(index, Items.Count)), item);
        }

        public void RemoveItem(TabItem item)
        {
            Items.Remove(item);
        }

        public void ClearItems()
        {
            Items.Clear();
        }

        /// <summary>
        /// Called by a tab dropped at a new place.
        /// </summary>
        internal void ItemMoved(DragTabItem item)
        {
            OnItemMoved?.Invoke(item);
        }

        /// <summary>
        /// The add button: a new tab, selected.
        /// </summary>
        protected virtual void AddItemCommand_OnExecute(object sender, EventArgs e)
        {
            var item = new DragTabItem { Header = "新建标签", MinWidth = NewItemsMinWidth, MaxWidth = NewItemsMaxWidth };
            AddItems(item);
            item.IsSelected = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            HeaderPanel = GetTemplateChild("HeaderPanel") as DragTabPanel;
            AddButton = GetTemplateChild("AddButton") as FrameworkElement;
            ResetSort();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DragTabItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DragTabItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Tabs take the drag tab look (and its named parts) unless they bring a style.
            if (element is DragTabItem tab && tab.Style == null)
                tab.SetValue(DefaultStyleKeyProperty, typeof(DragTabItem));
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var sort = HeaderPanel?.Sort;
            if (sort == null)
                return;
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1 && sort.Count == Items.Count - 1)
            {
                var index = e.NewStartingIndex;
                for (var i = 0; i < sort.Count; i++)
                    if (sort[i] >= index)
                        sort[i]++;
                sort.Insert(Math.Min(index, sort.Count), index);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count == 1 && sort.Count == Items.Count + 1)
            {
                var index = e.OldStartingIndex;
                sort.Remove(index);
                for (var i = 0; i < sort.Count; i++)
                    if (sort[i] > index)
                        sort[i]--;
            }
            else
            {
                ResetSort();
            }
            HeaderPanel.InvalidateMeasure();
        }

        private void ResetSort()
        {
            if (HeaderPanel != null)
                HeaderPanel.Sort = Enumerable.Range(0, Items.Count).ToList();
        }

        private static ICommand ItemCommand(Action<TabItem> act)
        {
            var command = new Command();
            command.OnExecute += (parameter, e) =>
            {
                if (parameter is TabItem item)
                    act(item);
            };
            return command;
        }

        /// <summary>
        /// Asks for the new name in a RenamePageDialog; a confirmed, changed name becomes the
        /// header and is told through OnRenameItem.
        /// </summary>
        private void RenameItem(TabItem item)
        {
            var old = item.Header?.ToString() ?? "";
            var dialog = new RenamePageDialog { PageName = old };
            var window = new WeldalioWindow
            {
                Title = Theme.Languages.GetCurrentLanguageText("重命名 标签名称", true),
                Content = dialog,
                Owner = Window.GetWindow(this),
                Width = 320,
                Height = 150,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            if (window.ShowDialog() == true && dialog.PageName != old)
            {
                item.Header = dialog.PageName;
                OnRenameItem?.Invoke(item);
            }
        }
    }
}
