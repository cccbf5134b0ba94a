/*
 * Shows one ItemMenu either as a single selectable entry, when it has no sub-items, or as an
 * expander holding a list of its SubItems. Choosing an entry raises ItemSelected with this
 * control, the item header and the sub-item name (empty for a single entry), and navigates the
 * given Frame to the chosen screen. The owner can clear or set the selection and open the expander
 * through Reset, Select, SetSelectItem and Expand. Opening the expander clears the item's red
 * point and raises MenuExpanded.
 */
using Flight.Sdk;
using Weldalio.CompositeControl;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// UserControlMenuItem.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMenuItem : UserControl
    {
        private ItemMenu itemMenu;
        private Frame frame;
        /// <summary>
        /// 选中了一个选项
        /// </summary>
        public event Action<UserControlMenuItem, string, string> ItemSelected;
        /// <summary>
        /// 菜单展开
        /// </summary>
        public event Action<UserControlMenuItem, string> MenuExpanded;
        public UserControlMenuItem(ItemMenu itemMenu, Frame frame)
        {
            InitializeComponent();
            // A null SubItems list decides the mode: the expander is shown only with sub-items,
            // the single entry only without.
            ExpanderMenu.Visibility = itemMenu.SubItems == null ? Visibility.Collapsed : Visibility.Visible;
            ListViewItemMenu.Visibility = itemMenu.SubItems == null ? Visibility.Visible : Visibility.Collapsed;
            // Bindings in the markup resolve against the ItemMenu.
            this.DataContext = itemMenu;
            this.itemMenu = itemMenu;
            this.frame = frame;
            // A left press marks the entry selected, which raises Selected only if it was not
            // already selected, so a second click on a selected entry does nothing until Reset
            // clears it.
            ListViewItemMenu.PreviewMouseLeftButtonDown += ListViewItemMenu_PreviewMouseDown;
            ListViewItemMenu.Selected += ListViewItemMenu_Selected;
            ListViewMenu.SelectionChanged += ListViewMenu_SelectionChanged;
            ExpanderMenu.SetResourceReference(Control.ForegroundProperty, Weldalio.UI.BrushKeys.C1);
            ListViewItemMenu.SetResourceReference(Control.ForegroundProperty, Weldalio.UI.BrushKeys.C1);
            ListViewMenu.SetResourceReference(Control.ForegroundProperty, Weldalio.UI.BrushKeys.C1);

            ExpanderMenu.Expanded += OnExpanded;
        }

        public void Reset()
        {
            // Setting -1 raises SelectionChanged, which returns early, so Reset raises no
            // ItemSelected.
            ListViewMenu.SelectedIndex = -1;
            ListViewItemMenu.IsSelected = false;
        }

        public void Select()
        {
            if (itemMenu.SubItems == null)
            {
                ListViewItemMenu.IsSelected = true;
            }
            else
            {
                // Index 0 raises SelectionChanged, which reports and navigates to the first
                // sub-item.
                ListViewMenu.SelectedIndex = 0;
            }
        }

        private void ListViewItemMenu_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItemMenu.IsSelected = true;
        }

        private void ListViewItemMenu_Selected(object sender, RoutedEventArgs e)
        {
            ItemSelected(this, itemMenu.Header, "");
            if (frame != null && itemMenu.Screen != null)
            {
                frame.Navigate(itemMenu.Screen);
            }
            BratenorCenter.SendBratenor(324, FKeyInput.Click, FMouseInput.None, new string[] { "键盘下单", "打开键盘下单设置" });
        }

        private void ListViewMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListViewMenu.SelectedIndex < 0)
            {
                return;
            }
            // The list index is used directly on SubItems, so the list must show the sub-items in
            // the same order.
            var item = itemMenu.SubItems[ListViewMenu.SelectedIndex];
            ItemSelected(this, itemMenu.Header, item.Name);
            if (frame != null && item != null)
            {
                frame.Navigate(item.Screen);
            }
            item.RedPointVisible = false;
        }

        public void Expand()
        {
            // Raises Expanded when the expander was collapsed, so OnExpanded runs just as for a
            // user click.
            ExpanderMenu.IsExpanded = true;
        }

        public void SetSelectItem(string name)
        {
            // Selects the first sub-item whose Name equals name, compared case-sensitively, which
            // raises SelectionChanged; with no match nothing changes.
            for (int i = 0; i < itemMenu.SubItems.Count; i++)
            {
                if (itemMenu.SubItems[i].Name.Equals(name))
                {
                    ListViewMenu.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// 展开菜单
        /// </summary>
        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            itemMenu.RedPointVisible = false;
            if (null != MenuExpanded)
                MenuExpanded(this, itemMenu.Header);
        }
    }
}
