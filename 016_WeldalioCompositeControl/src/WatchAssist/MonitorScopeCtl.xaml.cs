using Weldalio.Core.DataModel;
using Weldalio.Interface;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl.WatchAssist
{
    /// <summary>
    /// MonitorScopeCtl.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorScopeCtl : UserControl
    {
        /// <summary>
        /// Raised when the head box or a child is checked or unchecked on its own; children that the
        /// head box sets raise none.
        /// </summary>
        public event Action<CheckBoxItemModel> ItemCheckedEventHandler;
        public event Action<string> ItemClickEventHandler;

        public static readonly DependencyProperty ColumnNumberProperty =
           DependencyProperty.Register("ColumnNumber", typeof(int), typeof(MonitorScopeCtl),
           new PropertyMetadata(5));//默认值是5

        public int ColumnNumber
        {
            get { return (int)GetValue(ColumnNumberProperty); }
            set { SetValue(ColumnNumberProperty, value); }
        }
        public CheckBoxItemModel HeadCBItem { get; set; }

        public ObservableCollection<CheckBoxItemModel> CheckBoxItems { get; set; } = new ObservableCollection<CheckBoxItemModel>();

        public MonitorScopeCtl()
        {
            InitializeComponent();
            this.expanderHeader.IsExpanded = true;
            CheckedItemList.ItemsSource = CheckBoxItems;
        }
        /// <summary>
        /// 根据key，对数据进行填充
        /// </summary>
        /// <param name="key"></param>
        public void InitItemsData(string key, WatchRange watchRange)
        {
            // A null node leaves the control unchanged, keeping any earlier head and children.
            CheckBoxItemModel item = WatchAssistManager.Instance.GetTargetNode(key, watchRange);
            if (item != null)
            {
                if (HeadCBItem == null)
                {
                    HeadCBItem = item;
                    HeadCBItem.ItemCheckedEvent += Child_ItemCheckedEvent;
                }
                else
                {
                    // The first head object is kept and only its fields are copied, so the
                    // subscription made on the first call stays attached and is not added twice.
                    // It is detached while the state is copied, so the previous group's children
                    // are not set.
                    HeadCBItem.ItemCheckedEvent -= Child_ItemCheckedEvent;
                    HeadCBItem.IsChecked = item.IsChecked;
                    HeadCBItem.ItemCheckedEvent += Child_ItemCheckedEvent;
                    HeadCBItem.Name = item.Name;
                    HeadCBItem.Content = item.Content;
                    HeadCBItem.Children = item.Children;
                }
                if (item.Children != null)
                {
                    // Children are replaced only when the node has some; a node without children
                    // keeps the previous list on screen. The previous children are detached first.
                    foreach (var oldItem in CheckBoxItems)
                    {
                        oldItem.ItemCheckedEvent -= Child_ItemCheckedEvent;
                    }
                    CheckBoxItems.Clear();
                    foreach (var cbItem in item.Children)
                    {
                        CheckBoxItems.Add(cbItem);
                        cbItem.ItemCheckedEvent += Child_ItemCheckedEvent;
                    }
                }
            }
        }

        private void Child_ItemCheckedEvent(CheckBoxItemModel cbItem)
        {
            string name = cbItem.Name;
            this.ItemCheckedEventHandler?.Invoke(cbItem);
            this.ItemClickEventHandler?.Invoke(name);
            // A leaf changed, so the head is recomputed from all children: some checked gives null
            // (indeterminate), none gives false, all gives true. An empty list also gives true.
            if (cbItem.Children == null)
            {
                bool isNodeNotAllSelected = false;
                bool isOneNodeSelected = false;
                foreach (var item in CheckBoxItems)
                {
                    if (item.IsChecked == true)
                    {
                        isOneNodeSelected = true;
                    }
                    else
                    {
                        isNodeNotAllSelected = true;
                    }
                }
                // Unhooked while it is set, so the head change does not come back here and push
                // its state down onto every child.
                HeadCBItem.ItemCheckedEvent -= Child_ItemCheckedEvent;
                if (isNodeNotAllSelected && isOneNodeSelected)
                {
                    HeadCBItem.IsChecked = null;

                }
                else if (isNodeNotAllSelected == true && isOneNodeSelected == false)
                {
                    HeadCBItem.IsChecked = false;
                }
                else
                {
                    HeadCBItem.IsChecked = true;
                }
                HeadCBItem.ItemCheckedEvent += Child_ItemCheckedEvent;
            }
            else if (cbItem.IsChecked != null)
            {
                foreach (var item in cbItem.Children)
                {
                    // Each child is unhooked while it is set, so it does not trigger a head
                    // recompute halfway through the loop.
                    item.ItemCheckedEvent -= Child_ItemCheckedEvent;
                    item.IsChecked = cbItem.IsChecked;
                    item.ItemCheckedEvent += Child_ItemCheckedEvent;
                }
            }
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var block = sender as TextBlock;
            if (block != null)
            {
                string tag = block.Tag as string;
                if (tag != null)
                {
                    this.ItemClickEventHandler?.Invoke(tag);
                
                }
            }
        }

        /// <summary>
        /// 全部选中子节点
        /// </summary>
        public void CheckAllNode()
        {
            // Throws if no node has been loaded yet, since the head is set only in InitItemsData.
            HeadCBItem.IsChecked = true;
        }
    }
}
