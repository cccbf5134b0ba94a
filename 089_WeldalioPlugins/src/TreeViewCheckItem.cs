/*
 * A tree node whose header is a checkbox holding a label, used to build a check tree. Clicking the
 * box raises a bubbling Click routed event, copies the new state to the node's direct children,
 * then recomputes the parent node from its children. Mixed child states are shown as unchecked
 * with a different background rather than as a third checkbox state. A mouse press anywhere on the
 * node selects it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class TreeViewCheckItem : TreeViewItem
    {
        public static readonly RoutedEvent Clickevent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TreeViewCheckItem));


        private CheckBox check_box;//选中框
        public Label ContentLabel;
        private string _HeaderRefKey;//当前节点的名称

        public TreeViewCheckItem()
        {
            check_box = new CheckBox();
            ContentLabel = new Label() { Margin = new Thickness(6, 2, 0, 0), VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            _HeaderRefKey = string.Empty;

            // A subclass does not match the TreeViewItem implicit style by its own type, so the
            // style is looked up by the base type's key.
            this.SetResourceReference(StyleProperty, typeof(TreeViewItem));

            // The checkbox is the header and the label is its content, so the label's click area
            // belongs to the checkbox.
            this.Header = check_box;
            check_box.Click += OnClickHandle;
            check_box.Content = ContentLabel;

            this.PreviewMouseDown += HandlePreviewMouseDown;
            ContentLabel.PreviewMouseDown += ContentLabel_PreviewMouseDown;
        }

        private void ContentLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview press handled keeps it from reaching the checkbox as a normal
            // click. The item's own preview handler runs earlier on the tunnel path, so selection
            // still happens.
            e.Handled = true;
        }

        private void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.IsSelected = true;
        }
        #region 对外接口

        public string HeaderRefKey//更改选项的名称
        {
            get { return _HeaderRefKey; }
            set { _HeaderRefKey = value; ContentLabel.Content = value; }
        }


        /// <summary>
        /// A null checkbox state reads as false.
        /// </summary>
        public bool IsChecked { set { check_box.IsChecked = value; } get { return check_box.IsChecked == true; } }

        public Label ContentLab { get { return ContentLabel; } }

        /// <summary>
        /// 自定义的点击事件
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(Clickevent, value); }
            remove { RemoveHandler(Clickevent, value); }
        }
        protected void RaiseAddClickEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(Clickevent);
            RaiseEvent(args);
        }

        #endregion

        #region 选中框点击事件处理

        protected void turn_checked()
        {
            this.check_box.IsChecked = true;
        }
        protected void turn_unchecked()
        {
            this.check_box.IsChecked = false;
        }

        protected void OnClickHandle(object sender, RoutedEventArgs e)
        {
            RaiseAddClickEvent();
            // Only direct children are set, and setting IsChecked in code raises no Click.
            // Grandchildren therefore keep their old state.
            foreach (object aItem in Items)
            {
                TreeViewCheckItem item = aItem as TreeViewCheckItem;
                if (check_box.IsChecked.Value)
                    item.turn_checked();
                else
                    item.turn_unchecked();

            }

            // Only the immediate parent is recomputed. Higher ancestors keep their previous state.
            if (Parent is TreeViewCheckItem _item)
            {
                all_items_checked(_item);
            }
        }

        #endregion

        /// <summary>
        /// 子选项被选中的情况
        /// </summary>
        public static void all_items_checked(TreeViewCheckItem treeitem)
        {
            int count_checked = 0;//选中的情况
            int count_unchecked = 0;//未选中的情况
            foreach (var item in treeitem.Items)
            {
                if ((item as TreeViewCheckItem).check_box.IsChecked.Value)
                {
                    count_checked++;
                }
                else
                {
                    count_unchecked++;
                }
            }



            // With no children, count_checked is 0, so the node is unchecked. With 3 children and
            // 1 checked, both counts are non-zero, so the node is unchecked with the T2
            // background.
            if (count_checked == 0)
            {
                treeitem.check_box.IsChecked = false;
                treeitem.check_box.SetBackgroundKey(UI.BrushKeys.F4);
            }
            else if (count_unchecked == 0)
            {
                treeitem.check_box.IsChecked = true;
                treeitem.check_box.SetBackgroundKey(UI.BrushKeys.F4);
            }
            else
            {
                treeitem.check_box.IsChecked = false;
                treeitem.check_box.SetBackgroundKey(UI.BrushKeys.T2);

            }
        }
    }
}
