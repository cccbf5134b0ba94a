/*
 * Builds a tree node whose header is a check box wrapping a label, and moves check state one level
 * down and one level up on each click. A click raises a bubbling Click routed event, copies the
 * new state to each direct child, then has the parent item recompute itself from its children. An
 * item whose parent is not a TreeViewCheckItem instead resets its box background when it ends up
 * unchecked. Children are set in code, which raises no Click, so grandchildren and grandparents
 * are not updated.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Module.WatchAssist
{
    public class TreeViewCheckItem : TreeViewItem
    {
        //选择属性
        CheckBox check_box = new CheckBox();
        //鼠标按下时头部背景色
        Brush press_brush = Theme.ResourceBrush("Brush.Selected");
        Brush default_brush = Theme.ResourceBrush("OptionMark.MouseOver.Background");
        //展示的label
        public Label ContentLabel = new Label()
        {
            Margin = new Thickness(6, -3, 0, 0),
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment=VerticalAlignment.Center
        };

        private string _HeaderRefKey = String.Empty;

        public TreeViewCheckItem()
        {
            // Takes the style keyed by the TreeViewItem type through a resource reference, so the
            // item looks like a plain TreeViewItem and follows changes to that resource.
            this.SetResourceReference(TreeViewCheckItem.StyleProperty, typeof(TreeViewItem));
            this.Header = check_box;
            check_box.Click += new RoutedEventHandler(OnClickHandle);
            check_box.Content = ContentLabel;
            // The preview event tunnels, so the item sees a press before the check box or label
            // does, and any press inside the item selects it.
            this.PreviewMouseDown +=new MouseButtonEventHandler(HandlePreviewMouseDown);
            this.Selected += new RoutedEventHandler(HandleSelected);
            this.Unselected += new RoutedEventHandler(HandleUnselected);
        }

        private void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.IsSelected = true;
        }

        private void HandleUnselected(object sender, RoutedEventArgs e)
        {
        }

        private void HandleSelected(object sender, RoutedEventArgs e)
        {
        }

        public string HeaderRefKey
        {
            get { return _HeaderRefKey; }
            set
            {
                _HeaderRefKey = value;
                ContentLabel.SetContentKey(value);
                
            }
        }


        public bool IsChecked
        {
            // An indeterminate (null) state reads as false.
            get { return (check_box.IsChecked == true) ? true : false; }
            set { check_box.IsChecked = value; }
        }

        public Label ContentLab
        {
            get { return ContentLabel; }
        }

        /// <summary>
        /// Bubbling routing means a handler attached to an ancestor, such as the containing tree,
        /// hears Click from any nested item.
        /// </summary>
        public static readonly RoutedEvent Clickevent = EventManager.RegisterRoutedEvent
            ("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TreeViewCheckItem));

        public event RoutedEventHandler Click
        {
            add { AddHandler(Clickevent, value); }
            remove { RemoveHandler(Clickevent, value); }
        }

        protected void RaiseAddClickEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(TreeViewCheckItem.Clickevent);
            RaiseEvent(args);
        }

        protected void turn_checked()
        {
            check_box.IsChecked = true;
        }

        protected void turn_unchecked()
        {
            check_box.IsChecked = false;
        }

        protected void OnClickHandle(object sender, RoutedEventArgs e)
        {
            // The event is raised after the check box has toggled but before children and parent
            // are updated, so handlers see this item's new state alongside the old states of its
            // neighbours.
            RaiseAddClickEvent();
            foreach (Object item in this.Items)
            {
                // Items must hold only TreeViewCheckItem instances; any other item makes tvci_item
                // null and the call below throws.
                TreeViewCheckItem tvci_item = item as TreeViewCheckItem;
                if (check_box.IsChecked.Value)
                {
                    tvci_item.turn_checked();
                }
                else
                {
                    tvci_item.turn_unchecked();
                }
            }

            TreeViewCheckItem parentNode = this.Parent as TreeViewCheckItem;
            if (parentNode != null)

                all_items_checked(parentNode);
            else
            {
                if (check_box.IsChecked.Value == false)
                    check_box.SetBackgroundKey("OptionMark.MouseOver.Background");
            }
        }

        /// <summary>
        /// Counts checked and unchecked children and sets the given item from the tally. For
        /// example, 3 checked and 0 unchecked makes it checked, while 2 and 1 leaves it unchecked
        /// with the pressed background. An item with no children has yes = 0 and ends unchecked.
        /// </summary>
        public static void all_items_checked(TreeViewCheckItem treeitem)
        {
            int yes = 0;
            int no = 0;
            foreach (Object item in treeitem.Items)
            {
                bool ischecked = (item as TreeViewCheckItem).check_box.IsChecked.Value;

                if (ischecked)
                {
                    yes++;
                }
                else
                {
                    no++;
                }
            }
            if (yes == 0)
            {
                treeitem.check_box.IsChecked = false;
                treeitem.check_box.SetBackgroundKey("OptionMark.MouseOver.Background");
            }
            else if (no == 0)
            {
                treeitem.check_box.IsChecked = true;
                treeitem.check_box.SetBackgroundKey("OptionMark.MouseOver.Background");
            }
            else
            {
                treeitem.check_box.IsChecked = false;
                treeitem.check_box.SetBackgroundKey("OptionMark.Pressed.Background");
            }
        }
    }
}
