/*
 * Shows a three-state check-box tree for a monitoring scope, loaded by key from
 * FuturesWatchAssistManager. The head node is bound once. Later loads copy into that same object,
 * so anything bound to HeadCBItem keeps working, while the list is rebuilt from the node's
 * children. Child_ItemCheckedEvent keeps the two levels consistent: checking a leaf recomputes the
 * head's state, and checking a node that has children pushes its value down. Because every
 * IsChecked assignment fires the event, each programmatic set is wrapped in an unsubscribe and
 * resubscribe so the sync doesn't recurse.
 */
using Weldalio.Widgets.FuturesWatchAssist.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets.FuturesWatchAssist
{
    /// <summary>
    /// MonitorScopeCtl.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorScopeCtl : UserControl
    {

        public static readonly DependencyProperty ColumnNumberProperty
            = DependencyProperty.Register("ColumnNumber", typeof(int), typeof(MonitorScopeCtl),
            new PropertyMetadata(5));
        public int ColumnNumber
        {
            get { return (int)GetValue(ColumnNumberProperty); }
            set { SetValue(ColumnNumberProperty, value); }
        }
        public CheckBoxItemModel HeadCBItem { get; set; }
        public ObservableCollection<CheckBoxItemModel> HomeFuturesItems { get; set; } = new ObservableCollection<CheckBoxItemModel>();
        public event Action<CheckBoxItemModel> ItemCheckedEventHandler;
        public event Action<string> ItemClickEventHandler;

        #region Constructors

        public MonitorScopeCtl()
        {
            this.InitializeComponent();
            this.expanderHeader.IsExpanded = true;
            // The list is bound once to the same ObservableCollection, so later Clear and Add
            // calls show up without rebinding.
            this.CheckedItemList.ItemsSource = this.HomeFuturesItems;
        }

        #endregion

        public void InitItemsData(string key)
        {
            var model = FuturesWatchAssistManager.Instance.GetTargetNode(key);
            if (model != null)
            {
                if (HeadCBItem == null)
                {
                    HeadCBItem = model;
                    this.HeadCBItem.ItemCheckedEvent += Child_ItemCheckedEvent;
                }
                else
                {
                    // The handler is detached while copying the check state so the copy doesn't
                    // cascade onto the children.
                    HeadCBItem.ItemCheckedEvent -= Child_ItemCheckedEvent;
                    HeadCBItem.IsChecked = model.IsChecked;
                    HeadCBItem.ItemCheckedEvent += Child_ItemCheckedEvent;
                    HeadCBItem.Name = model.Name;
                    HeadCBItem.Content = model.Content;
                    HeadCBItem.Children = model.Children;
                }
                // If the node has no children, the previous list items and their handlers stay as
                // they were.
                if (model.Children != null)
                {
                    // Clears the list before refilling it, after detaching the handlers added by
                    // earlier calls from the earlier children.
                    foreach (var oldChild in HomeFuturesItems)
                    {
                        oldChild.ItemCheckedEvent -= Child_ItemCheckedEvent;
                    }
                    HomeFuturesItems.Clear();
                    foreach (var child in model.Children)
                    {
                        HomeFuturesItems.Add(child);
                        child.ItemCheckedEvent += Child_ItemCheckedEvent;
                    }
                }
            }
        }
        private void Child_ItemCheckedEvent(CheckBoxItemModel cbItem)
        {
            // Both outward events fire for every change this handler sees, including changes to
            // the head itself.
            ItemCheckedEventHandler?.Invoke(cbItem);
            ItemClickEventHandler?.Invoke(cbItem.Name);
            // For a leaf, the head becomes true when all items are checked, false when none are,
            // and null when they are mixed. For example, two of three checked gives null. An empty
            // list also gives true.
            if (cbItem.Children == null)
            {
                bool hasReverseChecked = false;
                bool hasIsChecked = false;
                foreach (var item in this.HomeFuturesItems)
                {
                    if (item.IsChecked != true)
                    {
                        hasReverseChecked = true;
                    }
                    else
                    {
                        hasIsChecked = true;
                    }
                }
                // The head's handler is detached so setting its state doesn't push that state back
                // down and overwrite the mixed children.
                HeadCBItem.ItemCheckedEvent -= Child_ItemCheckedEvent;
                if (hasIsChecked && hasReverseChecked)
                {
                    HeadCBItem.IsChecked = null;
                }
                else if (hasReverseChecked && !hasIsChecked)
                {
                    HeadCBItem.IsChecked = false;
                }
                else
                {
                    HeadCBItem.IsChecked = true;
                }
                HeadCBItem.ItemCheckedEvent += Child_ItemCheckedEvent;
            }
            else
            {
                // A node with children copies only a definite true or false down; null leaves the
                // children alone. The children are set with the handler detached, so no per-child
                // events or head recount occur.
                if (cbItem.IsChecked != null)
                {
                    foreach (var item in cbItem.Children)
                    {
                        item.ItemCheckedEvent -= Child_ItemCheckedEvent;
                        item.IsChecked = cbItem.IsChecked;
                        item.ItemCheckedEvent += Child_ItemCheckedEvent;
                    }
                }
            }

        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A Tag that is not a string is forwarded as null.
            if (sender is TextBlock textBlock)
                ItemClickEventHandler?.Invoke(textBlock.Tag as string);
        }

        public void CheckAllNode()
        {
            // Needs InitItemsData to have found a node first. The head's handler is attached, so
            // this also checks every child and raises the outward events.
            HeadCBItem.IsChecked = true;
        }
    }
}
