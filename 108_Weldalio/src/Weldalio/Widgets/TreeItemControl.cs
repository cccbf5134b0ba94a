/*
 * Builds a tri-state checkbox tree. Each TreeViewCheckItem's header is a check box that contains a
 * label, and a click on that box raises the item's bubbling Click event. The click then sets the
 * item's direct children to match the box and recomputes the state of the item's direct parent.
 * all_items_checked derives a parent's state from its children: unchecked, checked, or
 * indeterminate with a highlight brush. TreeItemData pairs an item with a string key.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    public class TreeViewCheckItem : TreeViewItem
    {
        private CheckBox check_box;
        public Label ContentLabel;
        private string _HeaderRefKey;
        public TreeViewCheckItem()
        {
            check_box = new CheckBox();
            ContentLabel = new Label() {
                Margin=new Thickness(6,2,0,0),
                VerticalContentAlignment= VerticalAlignment.Center,
                VerticalAlignment= VerticalAlignment.Center,
            };
            _HeaderRefKey = "";
            // FindResource throws if no style is registered under the TreeViewItem type, so that
            // style must be reachable from this element's resources at construction.
            this.Style = FindResource(typeof(TreeViewItem)) as Style;
            this.Header = check_box;
            check_box.Click += OnClickHandle;
            check_box.Content = ContentLabel;
            this.PreviewMouseDown += HandlePreviewMouseDown;
            this.Selected += HandleSelected;
            this.Unselected += HandleUnselected;

            this.ContentLabel.PreviewMouseDown += ContentLabel_PreviewMouseDown;
        }

        /// <summary>
        /// Marking the tunnelling mouse-down handled at the label also marks the paired bubbling
        /// event handled, so the label text does not toggle the box. The item's own preview handler
        /// runs earlier in the tunnel, so the row is still selected.
        /// </summary>
        void ContentLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The preview event tunnels through every ancestor item first. Clicking a child therefore
        /// selects each ancestor in turn, and the child, handled last, ends up selected.
        /// </summary>
        void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.IsSelected = true;
        }

        void HandleUnselected(object sender, RoutedEventArgs e)
        {
        }

        void HandleSelected(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The key is shown as the label's literal content, not looked up as a resource.
        /// </summary>
        public string HeaderRefKey {
            get { return _HeaderRefKey;}
            set { _HeaderRefKey = value;
                ContentLabel.Content = value;
            }
        }
        
        /// <summary>
        /// An indeterminate box (null) reads as false.
        /// </summary>
        public bool IsChecked
        {
            get {
                if (check_box.IsChecked == true)
                    return true;
                else
                    return false;
            }
            set
            {
                check_box.IsChecked = value;
            }
        }
        
        public Label ContentLab
        {
            get {
                return ContentLabel;
            }
            
        }

        public event RoutedEventHandler Click
        {
            add { this.AddHandler(Clickevent, value); }
            remove { this.RemoveHandler(Clickevent, value); }
        }

        public static readonly RoutedEvent Clickevent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
       typeof(RoutedEventHandler), typeof(TreeViewCheckItem));
        

        /// <summary>
        /// Raised before children or parent are updated, so handlers see the clicked box's new
        /// state but the old state of its relatives.
        /// </summary>
        protected void RaiseAddClickEvent()
        {
            RoutedEventArgs newargs = new RoutedEventArgs(TreeViewCheckItem.Clickevent);
            RaiseEvent(newargs);
        }

        protected void turn_checked()
        {
            check_box.IsChecked = true;
        }
        protected void turn_unchecked()
        {
            check_box.IsChecked = false;
        }
        /// <summary>
        /// By the time Click fires, the box has already toggled. An indeterminate box toggles to
        /// false, so clicking a partly checked parent unchecks it and its children.
        /// </summary>
        protected void OnClickHandle(object sender, RoutedEventArgs e)
        {
            this.RaiseAddClickEvent();
            // Every item must be a TreeViewCheckItem, or the cast yields null. Setting IsChecked
            // in code raises no Click, so grandchildren keep their state.
            foreach (Object item in this.Items)
            {
                var tree_item = item as TreeViewCheckItem;
                if (check_box.IsChecked == true)
                    tree_item.turn_checked();
                else
                    tree_item.turn_unchecked();
            }
            // Parent is the logical parent, set only when this item sits directly in another
            // TreeViewCheckItem's Items. Only that one level is recomputed, not the grandparent.
            var parent_item = this.Parent as TreeViewCheckItem;
            if (parent_item != null)
            {
                all_items_checked(parent_item);
            }
        }
        /// <summary>
        /// 父子统一
        /// </summary>
        /// <param name="treeitem"></param>
        public static void all_items_checked(TreeViewCheckItem treeitem)
        {
            // Example: three children, two checked, gives checkCount 2 and unCheckCount 1, so the
            // parent becomes null with the T2 background. An indeterminate child counts as
            // unchecked. An item with no children ends up unchecked.
            int unCheckCount = 0;
            int checkCount = 0;
            foreach (Object item in treeitem.Items)
            {
                if ((item as TreeViewCheckItem).check_box.IsChecked == true)
                    checkCount++;
                else
                    unCheckCount++;

            }
            if (checkCount == 0)//如果全都没勾
            {
                treeitem.check_box.IsChecked = false;
                treeitem.check_box.SetBackgroundKey(BrushKeys.F4);
                
            }
            else if (unCheckCount == 0)//如果全都勾
            {
                treeitem.check_box.IsChecked = true;
                treeitem.check_box.SetBackgroundKey(BrushKeys.F4);
            }
            else//如果有勾有没勾
            {
                treeitem.check_box.IsChecked = null;
                treeitem.check_box.SetBackgroundKey(BrushKeys.T2);
            }
                
        }
    }

    /// <summary>
    /// Holds references to the item and its key.
    /// </summary>
    public class TreeItemData
    {
        public TreeViewCheckItem treeviewitem;
        public string ItemKey;

        public TreeItemData(TreeViewCheckItem treeviewitem, String ItemKey)
        {
            this.treeviewitem = treeviewitem;
            this.ItemKey = ItemKey;
        }
    }

}
