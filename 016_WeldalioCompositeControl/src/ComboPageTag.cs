/*
 * Provides a page tag that shows a title with a drop-down menu of pages. Each menu item carries a
 * page key in its Tag and a header as its text. A left-button release on the tag opens the menu
 * when the tag is already checked or the drop-down button was pressed. Otherwise it re-fires the
 * click of the item whose header matches the title. Menu clicks raise MenuItemClick and then
 * update the title. TitleBarSelectableItem compares items by PageKey alone, which InitMenuItems
 * and UpdateSelectedItem rely on when matching a given item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Two items are equal when their PageKey strings are equal. Header is ignored, so Contains
    /// finds an item even if its header differs.
    /// </summary>
    public class TitleBarSelectableItem: IEquatable<TitleBarSelectableItem>
    {
        /// <summary>
        /// 显示文字
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// 使用PageManager切换页面的PageKey
        /// </summary>
        public string PageKey { get; set; }

        public override bool Equals(object x)
        {
            return Equals(x as TitleBarSelectableItem);
        }

        public bool Equals(TitleBarSelectableItem x)
        {
            //先看x是否为null
            if (x == null)
            {
                return false;
            }

            //最后判断需要的属性相等才返回真
            return x.PageKey == this.PageKey;
        }

        /// <summary>
        /// The hash matches Equals by using PageKey only.
        /// </summary>
        public override int GetHashCode()
        {
            return PageKey.GetHashCode();
        }
    }

    public class ComboPageTag : PageTag
    {
        private WeldalioCustomComboBox _combo;
        /// <summary>
        /// 菜单
        /// </summary>
        private ContextMenu _menu;
        /// <summary>
        /// 菜单项点击
        /// </summary>
        public event RoutedEventHandler MenuItemClick;

        public ComboPageTag(string nameKey, List<TitleBarSelectableItem> collapsedItems = null)
        {
            // An implicit style keyed by PageTag does not apply to this derived type on its own,
            // so it is fetched and assigned explicitly.
            var style = Application.Current.FindResource(typeof(PageTag)) as Style;
            base.Style = style;
            _combo = new WeldalioCustomComboBox { NameKey = nameKey };
            _combo.TitleBlock.SetResourceReference(TextBlock.FontSizeProperty, Weldalio.UI.FontKeys.Normal);
            _menu = new ContextMenu();
            _menu.Opened += OnMenuCollapsedOpend;
            Content = _combo;
            InitMenuItems(collapsedItems);
            base.PreviewMouseLeftButtonUp += _tagForeignGold_PreviewMouseLeftButtonUp;
            // handledEventsToo is true so the press is seen even when the drop-down button marks
            // it handled. The flag it sets is read by the tag's following release.
            _combo.DropDownButton.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(DropDownButtonMouseLeftButtonDown), true);
        }

        /// <summary>
        ///MenuItem.Tag 是页面的PageKey，
        ///MenuItem.Header 是显示的文字
        /// </summary>
        public void InitMenuItems(List<TitleBarSelectableItem> selectableItems,TitleBarSelectableItem selected=null)
        {
            // The menu is cleared even when the new list is null or empty, in which case the title
            // text keeps its previous value.
            _menu.Items.Clear();

            if (selectableItems == null || !selectableItems.Any())
            {
                return;
            }

            // Contains uses PageKey equality. If selected is absent, the first item's header
            // becomes the title.
            if (selected != null && selectableItems.Contains(selected))
            {
                _combo.TitleBlock.Text = selected.Header;
            }
            else
            {
                _combo.TitleBlock.Text = selectableItems.First().Header;
            }


            foreach (var item in selectableItems)
            {
                MenuItem citem = new MenuItem();
                citem.Header = item.Header;
                citem.Tag = item.PageKey;
                citem.Click += OnCollapsedMenuItemClick;
                _menu.Items.Add(citem);
            }


        }

        /// <summary>
        /// 获取所有菜单项目
        /// </summary>
        public List<TitleBarSelectableItem> GetItems()
        {
            // Items are rebuilt from the menu's Header and Tag values, so the returned objects are
            // new instances, not the ones passed to InitMenuItems.
            var items = new List<TitleBarSelectableItem>();
            if (_menu.Items != null && _menu.Items.Count > 0)
            {
                foreach (MenuItem item in _menu.Items)
                {
                    TitleBarSelectableItem ci = new TitleBarSelectableItem()
                    {
                        Header = item.Header.ToString(),
                        PageKey = item.Tag.ToString(),
                    };
                    items.Add(ci);
                }
            }
            return items;
        }

        /// <summary>
        /// 通过传入的SelectableItem 进行更新显示
        /// </summary>
        /// <param name="selectedItem">选中的item</param>
        public void UpdateSelectedItem(TitleBarSelectableItem selectedItem)
        {
            // The match is by PageKey, but the title shows the header of the passed item, which
            // may differ from the menu's header.
            if (GetItems().Contains(selectedItem))
            {
                _combo.TitleBlock.Text = selectedItem.Header;
            }
        }

        /// <summary>
        /// Set when the drop-down button is pressed, and cleared at the end of every release on the
        /// tag.
        /// </summary>
        private bool _isDropDownButtonClick;

        private void DropDownButtonMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDropDownButtonClick = true;
        }

        void _tagForeignGold_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_menu == null)
            {
                return;
            }
            // Opens the menu under the combo when the tag is already checked or the press started
            // on the drop-down button, and marks the release handled.
            if (this.IsChecked.Value || _isDropDownButtonClick)
            {
                _menu.PlacementTarget = _combo;
                _menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                _menu.IsOpen = true;
                e.Handled = true;
            }
            else
            {
                // Otherwise the tag acts as a shortcut: the item whose header equals the current
                // title gets a synthetic Click. That click runs OnCollapsedMenuItemClick and so
                // raises MenuItemClick. If no header matches, nothing is raised.
                var item = _menu.Items.Cast<MenuItem>().FirstOrDefault(r => r.Header.ToString() == _combo.TitleBlock.Text);
                if (item == null) return;
                MouseButtonEventArgs arg = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                {
                    RoutedEvent = MenuItem.ClickEvent,
                    Source = item
                };
                item.RaiseEvent(arg);
            }
            // Reset on both paths so a later plain release on the tag is not treated as a
            // drop-down press.
            _isDropDownButtonClick = false;
        }

        /// <summary>
        /// Checks only the items whose header equals the title, so the open menu marks the current
        /// page. Matching is by text, not by PageKey.
        /// </summary>
        private void OnMenuCollapsedOpend(object sender, RoutedEventArgs e)
        {
            foreach (MenuItem mi in (sender as ContextMenu).Items)
            {
                if ((string)mi.Header == _combo.TitleBlock.Text)
                {
                    mi.IsChecked = true;
                }
                else
                {
                    mi.IsChecked = false;
                }
            }
        }

        private void OnCollapsedMenuItemClick(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;

            // MenuItemClick is raised before the title changes, so handlers still see the previous
            // title text.
            MenuItemClick?.Invoke(sender, e);
            _combo.TitleBlock.Text = item.Header.ToString();
        }
    }
}
