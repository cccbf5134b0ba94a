/*
 * A tab control built by hand: a header row of equal-width toggle buttons above a content grid in
 * which all tab contents are stacked and only the selected one is Visible. Each UniformGridTabItem
 * owns a button, its Border and a content element. AddItem, InsertItem and RemoveItem keep the
 * header grid, the content grid, the item list and the button-to-item map in step. After every
 * count change, the header separators are redrawn and an optional tip icon is shown only while
 * there is exactly one tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 一个灵活可自动时伸缩的tab控件
    /// </summary>
    public class UniformGridTabControl : UserControl
    {
        #region 实现获取值-设置-通知机制

        private UniformGridTabItem _selectedItem;
        /// <summary>
        /// The setter unchecks and hides the previous item, then checks and shows the new one, and
        /// raises SelectedItemChanged on every set. Setting the same item again runs both steps, so
        /// it ends checked and visible. Setting null hides the old item and selects nothing.
        /// </summary>
        public UniformGridTabItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                    _selectedItem.Control.Visibility = Visibility.Hidden;
                }
                _selectedItem = value;
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = true;
                    _selectedItem.Control.Visibility = Visibility.Visible;
                }
                OnSelectedItemChanged(EventArgs.Empty);
            }
        }

        public event EventHandler SelectedItemChanged;

        protected virtual void OnSelectedItemChanged(EventArgs e)
        {
            SelectedItemChanged?.Invoke(this, e);
        }

        #endregion

        /// <summary>
        /// LastChildFill makes _tabContent, added last, take all the space below the header despite
        /// its Dock.Bottom.
        /// </summary>
        private DockPanel _mainPanel = new DockPanel() { LastChildFill = true };

        /// <summary>
        /// Holds only tab Borders. Columns is reset to the child count on each change, so every tab
        /// gets an equal share of the width.
        /// </summary>
        public UniformGrid TabItemsGrid = new UniformGrid() { Height = 23 };
        private List<UniformGridTabItem> _listTabItems = new List<UniformGridTabItem>();
        private Grid _tabContent = new Grid();

        public UniformGridTabControl()
        {
            InitLayout();
        }

        /// <summary>
        /// Holds the tip icon at the right of the header row; it stays empty until InitTipIcon
        /// runs.
        /// </summary>
        Border borderTipIcon = new Border();

        private void InitLayout()
        {
            var border = new Border() { BorderThickness = new Thickness(0, 1, 0, 1) };
            var dockPanel = new DockPanel();
            DockPanelExtension.SetBackgroundKey(dockPanel, "Brush.F3");
            dockPanel.Children.Add(borderTipIcon);
            // TabItemsGrid is added last, so the DockPanel's default LastChildFill gives it the
            // width left of borderTipIcon.
            dockPanel.Children.Add(TabItemsGrid);
            DockPanel.SetDock(TabItemsGrid, Dock.Left);
            border.Child = dockPanel;
            border.SetBorderBrushKey("Brush.L2");
            _mainPanel.Children.Add(border);
            _mainPanel.Children.Add(_tabContent);
            DockPanel.SetDock(border, Dock.Top);
            DockPanel.SetDock(_tabContent, Dock.Bottom);

            Content = _mainPanel;
        }

        public WeldalioIcon TipIcon { get; set; }

        /// <summary>
        /// The icon starts Collapsed, and HandleShowTip runs only on count changes, so calling this
        /// after the tabs are added leaves the icon hidden until the next add or remove. The
        /// tooltip shows the tipKey resource in a label up to 400 wide, for 20000 ms.
        /// </summary>
        public void InitTipIcon(string iconKey, string tipKey)
        {
            TipIcon = new WeldalioIcon(iconKey)
            {
                Margin = new Thickness(4, 0, 8, 0),
                Visibility = Visibility.Collapsed,
                Width = 16,
                Height = 16,
                IconStretch = Stretch.None
            };

            TipIcon.SizePattern = IconSizePattern.Control;

            DockPanel.SetDock(borderTipIcon, Dock.Right);
            var tipLabel = new Label
            {
                MaxWidth = 400
            };
            ContentControlExtension.SetContentKey(tipLabel, tipKey);
            TipIcon.ToolTip = tipLabel;
            ToolTipService.SetShowDuration(TipIcon, 20000);
            borderTipIcon.Child = TipIcon;
        }

        /// <summary>
        /// The new tab starts unselected with hidden content; nothing is selected until a click or
        /// a SelectedItem set.
        /// </summary>
        public void AddItem(UniformGridTabItem tabItem)
        {
            TabItemsGrid.Children.Add(tabItem.Border);
            TabItemsGrid.Columns = TabItemsGrid.Children.Count;
            _tabContent.Children.Add(tabItem.Control);
            tabItem.Control.Visibility = Visibility.Hidden;

            DicButtonToTabItem[tabItem.Button] = tabItem;
            tabItem.Button.Click += Button_Click;

            if (TabItemsGrid.Children.Count > 0)
            {
                if (TabItemsGrid.Children[0] is Border border)
                {
                    border.BorderThickness = new Thickness(0);
                }
            }
            _listTabItems.Add(tabItem);
            OnItemsCountChange();
        }

        private Dictionary<WeldalioTextToggleButton, UniformGridTabItem> DicButtonToTabItem = new Dictionary<WeldalioTextToggleButton, UniformGridTabItem>();
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is WeldalioTextToggleButton btn && DicButtonToTabItem.TryGetValue(btn, out var item))
            {
                this.SelectedItem = item;
            }
        }

        public void RemoveItem(UniformGridTabItem item)
        {
            TabItemsGrid.Children.Remove(item.Border);
            TabItemsGrid.Columns = TabItemsGrid.Children.Count;
            _tabContent.Children.Remove(item.Control);
            item.Button.Click -= Button_Click;
            DicButtonToTabItem.Remove(item.Button);
            _listTabItems.Remove(item);
            // If the removed tab was selected and others remain, the first remaining tab is
            // selected; if none remain, the selection is cleared. Removing an unselected tab keeps
            // the current selection.
            if (_listTabItems.Count == 0)
            {
                SelectedItem = null;
            }
            else if (SelectedItem == item)
            {
                SelectedItem = _listTabItems[0];
            }
            OnItemsCountChange();
        }

        /// <summary>
        /// index places the header and the list entry. The content element is simply appended,
        /// since all contents share one grid cell and only the selected one is visible.
        /// </summary>
        public void InsertItem(int index, UniformGridTabItem item)
        {
            TabItemsGrid.Children.Insert(index, item.Border);
            TabItemsGrid.Columns = TabItemsGrid.Children.Count;
            _listTabItems.Insert(index, item);
            _tabContent.Children.Add(item.Control);
            item.Control.Visibility = Visibility.Hidden;
            DicButtonToTabItem[item.Button] = item;
            item.Button.Click += Button_Click;
            OnItemsCountChange();
        }

        private void OnItemsCountChange()
        {
            HandleTabItemsBorder();
            HandleShowTip();
        }

        /// <summary>
        /// One tab shows the icon, two hide it, and removing back to one shows it again.
        /// </summary>
        private void HandleShowTip()
        {
            if (TipIcon is null)
            {
                return;
            }
            if (GetItemsCount() == 1)
            {
                TipIcon.Visibility = Visibility.Visible;
            }
            else
            {
                TipIcon.Visibility = Visibility.Collapsed;
            }
        }

        public bool ContainsItem(UniformGridTabItem item)
        {
            return _listTabItems.Contains(item);
        }

        /// <summary>
        /// Header children that are WeldalioIcon are not counted. Tab headers are Borders, so every
        /// tab counts.
        /// </summary>
        public int GetItemsCount()
        {
            return TabItemsGrid.Children.OfType<FrameworkElement>().Count(element => !(element is WeldalioIcon));
        }

        /// <summary>
        /// Every tab border except the first gets a 1-unit left edge as a separator: with three
        /// tabs the thicknesses are 0, left 1 and left 1. index counts Borders only.
        /// </summary>
        private void HandleTabItemsBorder()
        {
            var index = 0;
            foreach (var child in TabItemsGrid.Children)
            {
                if (child is Border border)
                {
                    if (index == 0)
                    {
                        border.BorderThickness = new Thickness(0);
                    }
                    else
                    {
                        border.BorderThickness = new Thickness(1, 0, 0, 0);
                    }
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Pairs a header toggle button, wrapped in a Border, with the content element it shows. Tag
    /// and the button's Tag both hold the header key.
    /// </summary>
    public class UniformGridTabItem
    {
        public string HeaderKey;
        public readonly WeldalioTextToggleButton Button;
        public readonly FrameworkElement Control;
        public Border Border;
        public object Tag;

        /// <summary>
        /// Reads and writes the button's IsChecked; a null IsChecked reads as false.
        /// </summary>
        public bool IsSelected
        {
            get => Button.IsChecked == true;
            set => Button.IsChecked = value;
        }

        public UniformGridTabItem(string headerKey, FrameworkElement control)
        {
            HeaderKey = headerKey;
            Control = control;
            this.Tag = headerKey;
            this.Button = new WeldalioTextToggleButton();
            this.Button.Size = Weldalio.UI.Attach.WidgetSize.Normal;
            this.Button.Tag = headerKey;
            ContentControlExtension.SetBackgroundKey(this.Button, "Brush.F3");

            var textBlock = new TextBlock() { TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
            textBlock.SetResourceReference(TextBlock.TextProperty, headerKey);
            this.Button.Content = textBlock;

            // The owning control's border pass resets this left edge once the item is added.
            this.Border = new Border() { BorderThickness = new Thickness(1, 0, 0, 0) };
            this.Border.SetBorderBrushKey("Brush.L2");
            this.Border.Child = Button;
            this.Button.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.Button.VerticalAlignment = VerticalAlignment.Stretch;
            this.Border.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.Border.VerticalAlignment = VerticalAlignment.Stretch;
        }

        /// <summary>
        /// Rebinds the header text to another resource key; HeaderKey and both Tags keep the
        /// constructor's key. Does nothing if the button's content is no longer a TextBlock.
        /// </summary>
        public void SetHeaderKey(string headerKey)
        {
            if (this.Button.Content is TextBlock textBlock)
            {
                textBlock.SetResourceReference(TextBlock.TextProperty, headerKey);
            }
        }
        /// <summary>
        /// A local Text value replaces the resource reference, so the header stays fixed until
        /// SetHeaderKey is called again.
        /// </summary>
        public void SetHeaderText(string text)
        {
            if (this.Button.Content is TextBlock textBlock)
            {
                textBlock.Text = text;
            }
        }
    }
}
